namespace SoltaNor.WinApp.PropertySupport
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Globalization;
	using System.IO;
	using System.Windows.Forms;

	/// <summary>
	/// Bietet Editoren für Eigenschaften vom Typ System.IO.FileInfo an.
	/// </summary>
	public class FileInfoProvider : TypeDescriptionProvider
	{
		/// <summary>
		/// Liefert den Descriptor für <see cref="FileInfo"/>, sonst den der Basisklasse.
		/// </summary>
		/// <param name="objectType">Typ des Objekts.</param>
		/// <param name="instance">Instanz.</param>
		/// <returns>Der Descriptor.</returns>
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			// Only FileInfo gets the custom descriptor. Every other type gets whatever the base
			// provider returns.
			if (objectType == typeof(FileInfo))
				return descriptor;
			return base.GetTypeDescriptor(objectType, instance);
		}

		/// <summary>
		/// Descriptor für <see cref="FileInfo"/>.
		/// </summary>
		static readonly Descriptor descriptor = new Descriptor();

		/// <summary>
		/// Interne Descriptorklasse.
		/// </summary>
		internal class Descriptor : CustomTypeDescriptor
		{
			/// <summary>
			/// Converter für diese Klasse.
			/// </summary>
			/// <returns>Der Converter.</returns>
			public override TypeConverter GetConverter()
			{
				// One shared converter serves every FileInfo property. It has no fields, so
				// nothing carries between properties.
				return converter;
			}

			/// <summary>
			/// Editor für diese Klasse.
			/// </summary>
			/// <param name="editorBaseType"></param>
			/// <returns></returns>
			public override object GetEditor(Type editorBaseType)
			{
				// Only the UITypeEditor lookup gets the file picker. Other editor kinds fall
				// through to the base descriptor.
				if (editorBaseType == typeof(UITypeEditor))
					return editor;
				return base.GetEditor(editorBaseType);
			}

			/// <summary>
			/// Converter für <see cref="FileInfo"/>.
			/// </summary>
			static readonly Converter converter = new Converter();

			/// <summary>
			/// Editor für <see cref="FileInfo"/>.
			/// </summary>
			static readonly Editor editor = new Editor();
		}

		#region Editor
		/// <summary>
		/// Editor für <see cref="FileInfo"/>.
		/// </summary>
		internal class Editor : UITypeEditor
		{
			/// <summary>
			/// Datei wählen.
			/// </summary>
			readonly SaveFileDialog sfd;

			/// <summary>
			/// Lifetimelevel.
			/// </summary>
			public Editor()
			{
				// A save dialog lets the user name a file that does not exist yet. It is built
				// once and shared by all FileInfo properties through the static editor.
				sfd = new SaveFileDialog();
				sfd.Title = "Datei wählen...";
				// Existence checks are off because the editor only names a path. It never opens or
				// writes the file.
				sfd.CheckFileExists = false;
				sfd.CheckPathExists = false;
				// Überschreiben trotzdem machen
				sfd.OverwritePrompt = false;
			}

			/// <summary>
			/// Modaler Dialog.
			/// </summary>
			/// <param name="context">Kontext.</param>
			/// <returns>Edit-Style.</returns>
			public override UITypeEditorEditStyle GetEditStyle(
				ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.Modal;
			}

			/// <summary>
			/// Zeigt den SaveFileDialog an, falls ein valides value übergeben
			/// wird.
			/// </summary>
			/// <param name="context">Kontext.</param>
			/// <param name="provider">Provider.</param>
			/// <param name="value">Alter Wert: bei FileInfo.</param>
			/// <returns>
			/// Der Neue Wert oder der Übergebene bei ungültigem Wert oder Abbruch.
			/// </returns>
			public override object EditValue(
				ITypeDescriptorContext context,
				IServiceProvider provider,
				object value)
			{
				// For a null or non-FileInfo value, the shared dialog keeps the directory from its
				// previous use.
				FileInfo fi = value as FileInfo;
				if (fi != null) {
					// Verzeichnis einstellen
					sfd.InitialDirectory = fi.Directory.FullName;
				}

				// On Cancel the old value is returned unchanged, so the grid records no edit.
				if (sfd.ShowDialog() == DialogResult.OK) {
					// A new instance for the chosen name. The file may not exist.
					return new FileInfo(sfd.FileName);
				}

				return value;
			}
		}

		#endregion
		#region Converter

		/// <summary>
		/// Converter für <see cref="FileInfo"/>.
		/// </summary>
		internal class Converter : TypeConverter
		{

			/// <summary>
			/// Lässt das Konvertieren von string zu FileInfo zu.
			/// </summary>
			/// <param name="context">Kontext.</param>
			/// <param name="sourceType">Kontext.</param>
			/// <returns>True für Konvertierung von string zu FileInfo.</returns>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				// Accepting strings lets the grid's text box take a typed file name.
				if (sourceType == typeof(string)) {
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			/// <summary>
			/// Konvertiert von string zu FileInfo.
			/// </summary>
			/// <param name="context">Kontext.</param>
			/// <param name="culture">Locale.</param>
			/// <param name="value">Objekt vom Typ <see cref="string"/>.</param>
			/// <returns>
			/// Objekt vom Typ <see cref="FileInfo"/> bei gültigem Wert, oder null bei einem
			/// leeren String.
			/// </returns>
			public override object ConvertFrom(
				ITypeDescriptorContext context,
				CultureInfo culture,
				object value)
			{
				// Valider Wert
				if (value is string) {
					string name = (string)value;
					// An empty string maps to null, which clears the property. For example, ""
					// gives null and "data.txt" gives a FileInfo resolved against the current
					// directory.
					return ((name.Length > 0) ?
						(new FileInfo(name)) : null);
				}

				// Das sollte eigentlich nicht passieren.
				return base.ConvertFrom(context, culture, value);
			}

			/// <summary>
			/// Konvertiert ein <see cref="FileInfo"/>-Objekt zu einem String.
			/// </summary>
			/// <param name="context">Kontext.</param>
			/// <param name="culture">Locale.</param>
			/// <param name="value">Objekt.</param>
			/// <param name="destinationType">Typ der Zielklasse.</param>
			/// <returns>String.</returns>
			public override object ConvertTo(
				ITypeDescriptorContext context,
				CultureInfo culture,
				object value,
				Type destinationType)
			{
				if (value is FileInfo) {
					// FullName is shown, so a relative name typed in comes back as an absolute
					// path.
					return ((FileInfo)value).FullName;
				}
				// Values that are not FileInfo are left to the base converter.
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
		#endregion
	}
}
