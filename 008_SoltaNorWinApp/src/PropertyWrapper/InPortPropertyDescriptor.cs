namespace SoltaNor.WinApp.PropertyWrapper
{
	using System;
	using System.ComponentModel;
	using SoltaNor.Core;
	using SoltaNor.WinApp.Properties;

	/// <summary>
	/// PropertyDescriptor, der Informationen und den Wert einer Eigenschaft liefert.
	/// </summary>
	class InPortPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// Der zugrunde liegende InPort.
		/// </summary>
		readonly InPort iP;

		/// <summary>
		/// Holt den zugrunde liegenden Port.
		/// </summary>
		public InPort InPort
		{
			get { return iP; }
		}

		/// <summary>
		/// Ruft den Konstruktor der Basisklasse auf und lässt die Attribute von der
		/// Port-Klasse erben.
		/// </summary>
		/// <param name="iP"></param>
		public InPortPropertyDescriptor(InPort iP)
			: base(iP.Name, attr)
		{
			// Every in-port shares the same attribute array, with the InPort category.
			this.iP = iP;
		}


		/// <summary>
		/// Zeigt an, dass der Wert zurückgesetzt werden kann.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public override bool CanResetValue(object component)
		{
			// Reset is offered for every in-port. It writes a NotSet token.
			return true;
		}

		/// <summary>
		/// Gibt den Typ der Parentklasse zurück.
		/// </summary>
		public override Type ComponentType
		{
			// The parent node's type is reported, not the wrapper's.
			get { return iP.Parent.GetType(); }
		}

		/// <summary>
		/// Liest den Wert des Ports unabhängig von der Komponente aus.
		/// </summary>
		/// <param name="component">Komponente, zu der die Property gehört.</param>
		/// <returns>TokenState Value.</returns>
		public override object GetValue(object component)
		{
			// This works on a copy of the token. Invalid and NotSet show as localized text, so the
			// grid gets a string even for non-string port types. Unknown states show empty.
			Token t = iP.ReadCopy;
			switch (t.State) {
				case TokenState.Invalid: return Resources.Invalid;
				case TokenState.NotSet: return Resources.NotSet;
				case TokenState.Valid: return t.Value;
				default: return null;
			}
		}

		/// <summary>
		/// Ist die Porteigenschaft schreibgeschützt?
		/// </summary>
		public override bool IsReadOnly
		{
			// A connected port gets its value through the link, so it is read-only in the grid.
			get { return iP.IsConnected(); }
		}

		/// <summary>
		/// Der Typ der Eigenschaft, d.h. der Typ des Ports bei Nichtverbindung, bzw.
		/// der vom InPort nach außen getragene Typ bei verbundenem Port.
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				// An unconnected port shows as its first supported type. With none, the type is
				// null; NodePortWrapper never builds a descriptor for such a port.
				if (!iP.IsConnected()) {
					if (iP.SupportedTypes.Length > 0)
						return (iP.SupportedTypes[0]);
					else
						return null;
				} else
					return iP.SupportedDataType;
			}
		}

		/// <summary>
		/// Setzt den Wert zurück. Diesen Wert unabhängig von der Komponente.
		/// </summary>
		/// <param name="component">Komponente.</param>
		public override void ResetValue(object component)
		{
			// Unlike SetValue, this neither activates the parent node nor marks the graph dirty.
			iP.UpdateToken(new Token(TokenState.NotSet));
		}

		/// <summary>
		/// Setzt den Wert unabhängig von der Komponente.
		/// </summary>
		/// <param name="component">Komponente.</param>
		/// <param name="value">Wert.</param>
		public override void SetValue(object component, object value)
		{
			// The token is updated before the parent is activated, so the activation runs with the
			// new value.
			iP.UpdateToken(new Token(value));
			iP.Parent.Activate();
			// The graph is marked dirty only for nodes with the DNCore:InPortPersistence
			// extension. For other nodes a manual value leaves the graph unchanged.
			if (iP.Parent.HasExtension("DNCore:InPortPersistence"))
			{
				iP.Parent.Graph.Dirty = true;
			}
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
			get { return iP.Name; }
		}

		/// <summary>
		/// Fügt Attribute hinzu.
		/// </summary>
		static readonly Attribute[] attr = { new DNCategoryAttribute(DNCategoryTyp.InPort) };
	}
}
