namespace SoltaNor.WinApp.PropertyWrapper
{
	using System;
	using System.ComponentModel;
	using SoltaNor.Core;
	using SoltaNor.WinApp.Properties;

	/// <summary>
	/// PropertyDescriptor, der Informationen und den Wert einer Eigenschaft liefert.
	/// </summary>
	class OutPortPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// Der zugrunde liegende OutPort.
		/// </summary>
		readonly OutPort oP;

		/// <summary>
		/// Hohlt den zugrunde liegenden Port.
		/// </summary>
		public OutPort OutPort
		{
			get { return oP; }
		}

		/// <summary>
		/// Ruft den Reflektions-Konstruktor der Basisklasse auf, die Attribute sind
		/// denen von <see cref="OutPort"/>.
		/// </summary>
		/// <param name="oP">Port.</param>
		public OutPortPropertyDescriptor(OutPort oP)
			: base(oP.Name, attr)
		{
			// Every out-port shares the same attribute array, with the OutPort category.
			this.oP = oP;
		}

		/// <summary>
		/// Zurücksetzen nicht angeboten.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// Gibt den Typ der Parentklasse zurück.
		/// </summary>
		public override Type ComponentType
		{
			get { return oP.Parent.GetType(); }
		}

		/// <summary>
		/// Liest den Wert des Ports unabhängig von der Komponente aus.
		/// </summary>
		/// <param name="component">Komponente, zu der die Property gehört.</param>
		/// <returns>TokenState Value.</returns>
		public override object GetValue(object component)
		{
			// Same mapping as for in-ports. Invalid and NotSet show as localized text, Set shows
			// the token's value, and any other state shows empty.
			Token t = oP.ReadCopy;
			switch (t.State) {
				case TokenState.Invalid: return Resources.Invalid;
				case TokenState.NotSet: return Resources.NotSet;
				case TokenState.Valid: return t.Value;
				default: return null;
			}
		}

		/// <summary>
		/// Die Properties sind immer readonly.
		/// </summary>
		public override bool IsReadOnly
		{
			// Out-port values are never written from the grid, which is why SetValue and
			// ResetValue below do nothing.
			get { return true; }
		}

		/// <summary>
		/// Der Typ der Eigenschaft.
		/// </summary>
		public override Type PropertyType
		{
			// NodePortWrapper creates this descriptor only for out-ports whose SupportedType was
			// non-null at that moment.
			get { return oP.SupportedType; }
		}

		/// <summary>
		/// Wird angeboten, macht aber nichts.
		/// </summary>
		/// <param name="component"></param>
		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Wird angeboten, macht aber nichts - es sind ja alle Properties Readonly.
		/// </summary>
		/// <param name="component"></param>
		/// <param name="value"></param>
		public override void SetValue(object component, object value)
		{
		}

		/// <summary>
		/// Nicht serialisieren.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		/// <summary>
		/// Anzeigenname.
		/// </summary>
		public override string DisplayName
		{
			get { return oP.Name; }
		}

		/// <summary>
		/// Kurzbeschreibung.
		/// </summary>
		public override string Description
		{
			// An empty string rather than a resource lookup, so the help pane stays blank for
			// out-ports.
			get { return ""; }
		}

		/// <summary>
		/// Fügt Attribute hinzu.
		/// </summary>
		static readonly Attribute[] attr = { new DNCategoryAttribute(DNCategoryTyp.OutPort) };
	}
}
