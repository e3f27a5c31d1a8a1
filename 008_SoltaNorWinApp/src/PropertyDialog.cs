namespace SoltaNor.WinApp
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Zeigt Properties in einem eigenem Dialog an.
	/// </summary>
	public partial class PropertyDialog : Form
	{
		/// <summary>
		/// Standardkonstruktor.
		/// </summary>
		public PropertyDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Zeigt den Dialog zu einem Fenster an und zeigt die Properties eines Objekts.
		/// </summary>
		/// <param name="win">Parent Window.</param>
		/// <param name="obj">Objekt, dessen Properties angezeigt werden sollen.</param>
		public void ShowFor(IWin32Window win, object obj)
		{
			// PropertyGrid mit Objekt verbinden
			propertyGrid.SelectedObject = obj;

			// Dialog modal anzeigen
			ShowDialog(win);
		}

		/// <summary>
		/// Schließt den Dialog und löst das Objekt vom PropertyGrid.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void btnClose_Click(object sender, EventArgs e)
		{
			Close();
			// Detaching after Close drops the grid's reference to the shown object. The modal
			// dialog is only hidden, so the next ShowFor reuses it.
			propertyGrid.SelectedObject = null;
		}
	}
}
