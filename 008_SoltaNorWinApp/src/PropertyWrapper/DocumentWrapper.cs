namespace SoltaNor.WinApp.PropertyWrapper
{
	using SoltaNor.WinApp.Properties;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Property-Wrapper für Informationen über ein Dokument.
	/// </summary>
	internal class DocumentWrapper : AbstractWrapper
	{
		/// <summary>
		/// Dokument, dessen Informationen wir extrahieren.
		/// </summary>
		private readonly Document doc;

		/// <summary>
		/// Konstruktor des PropertyWrappers.
		/// </summary>
		/// <param name="doc">Document.</param>
		public DocumentWrapper(Document doc)
		{
			this.doc = doc;
		}

		/// <summary>
		/// Liefert den Namen des Dokuments.
		/// </summary>
		[DNCategory(DNCategoryTyp.Info)]
		public string FileName
		{
			get { return doc.FileName; }
		}

		/// <summary>
		/// Liefert die Graphid.
		/// </summary>
		[DNCategory(DNCategoryTyp.Info)]
		public int GraphId
		{
			// Read through doc.Graph on every call, so the current graph of the document is always
			// the one shown.
			get { return doc.Graph.Id; }
		}

		/// <summary>
		/// Liefert die Information, wie der Graph heißt.
		/// </summary>
		[DNCategory(DNCategoryTyp.Default)]
		[DefaultValue("Unbenannt")]
		public string GraphName
		{
			// DefaultValue("Unbenannt") tells the grid which name counts as unchanged. It does not
			// name the graph.
			get { return doc.Graph.Name; }
			set { doc.Graph.Name = value; }
		}

		/// <summary>
		/// Liefert die Information, wie der Graph beschrieben ist.
		/// </summary>
		[DNCategory(DNCategoryTyp.Default)]
		[DefaultValue("Keine Beschreibung")]
		public string GraphDescription
		{
			get { return doc.Graph.Description; }
			set { doc.Graph.Description = value; }
		}
	}
}
