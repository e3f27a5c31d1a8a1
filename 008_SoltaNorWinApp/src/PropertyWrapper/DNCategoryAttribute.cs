namespace SoltaNor.WinApp.PropertyWrapper
{
	using SoltaNor.WinApp.Properties;
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Definiert Eigenschaftenkategorien.
	/// </summary>
	class DNCategoryAttribute : CategoryAttribute
	{
		/// <summary>
		/// Kategorietyp.
		/// </summary>
		private readonly DNCategoryTyp typ;

		/// <summary>
		/// Erzeugt ein Kategorieattribut für den Typ.
		/// </summary>
		/// <param name="typ">Kategorietyp.</param>
		public DNCategoryAttribute(DNCategoryTyp typ)
		{
			this.typ = typ;
		}

		/// <summary>
		/// Bestimmt den Namen einer Kategorie.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>String für den Kategorienamen.</returns>
		protected override string GetLocalizedString(string value)
		{
			// The name comes from the enum value alone. An enum member without a case here falls
			// back to the base category text passed in as value.
			switch (typ) {
				case DNCategoryTyp.Default: return Resources.DNCategory_Default;
				case DNCategoryTyp.Info: return Resources.DNCategory_Info;
				case DNCategoryTyp.Configuration: return Resources.DNCategory_Configuration;
				case DNCategoryTyp.InPort: return Resources.DNCategory_InPort;
				case DNCategoryTyp.OutPort: return Resources.DNCategory_OutPort;
				case DNCategoryTyp.Colors: return Resources.DNCategory_Colors;
				case DNCategoryTyp.Fonts: return Resources.DNCategory_Fonts;
				case DNCategoryTyp.Others: return Resources.DNCategory_Others;
				case DNCategoryTyp.Global: return Resources.DNCategory_Global;
				case DNCategoryTyp.User: return Resources.DNCategory_User;
				// This is the text given to the base attribute, so an unknown member still gets a
				// category.
				default: return value;
			}
		}
	}
}
