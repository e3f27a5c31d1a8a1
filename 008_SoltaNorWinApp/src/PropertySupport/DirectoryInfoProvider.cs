namespace SoltaNor.WinApp.PropertySupport
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Globalization;
	using System.IO;
	using System.Windows.Forms;

	/// <summary>
	/// Bietet Editoren für Eigenschaften vom Typ System.IO.DirectoryInfo an.
	/// </summary>
	public class DirectoryInfoProvider : TypeDescriptionProvider
	{
		/// <summary>
		/// Liefert den Descriptor für <see cref="DirectoryInfo"/>, sonst den der Basisklasse.
		/// </summary>
		/// <param name="objectType">Typ des Objekts.</param>
		/// <param name="instance">Instanz.</param>
		/// <returns>Der Descriptor.</returns>
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			// Only DirectoryInfo gets the custom descriptor. Every other type gets whatever the
			// base provider returns.
			if (objectType == typeof(DirectoryInfo))
				return descriptor;
			return base.GetTypeDescriptor(objectType, instance);
		}

		/// <summary>
		/// Descriptor für <see cref="DirectoryInfo"/>.
		/// </summary>
		static readonly Descriptor descriptor = new Descriptor();

		/// <summary>
		/// Interne Descriptorklasse.
		/// </summary>
		internal class Descriptor : CustomTypeDescriptor
		{
			/// <summary>
			/// Lifetimelevel.
			/// </summary>
			public Descriptor()
			{
			}

			/// <summary>
			/// Converter für diese Klasse.
			/// </summary>
			/// <returns>Der Converter.</returns>
			public override TypeConverter GetConverter()
			{
				// One shared converter serves every DirectoryInfo property. It has no fields, so
				// sharing carries no state between properties.
				return converter;
			}

			/// <summary>
			/// Editor für diese Klasse.
			/// </summary>
			/// <param name="editorBaseType"></param>
			/// <returns></returns>
			public override object GetEditor(Type editorBaseType)
			{
				// Only the UITypeEditor lookup gets the folder picker. Other editor kinds fall
				// through to the base descriptor.
				if (editorBaseType == typeof(UITypeEditor))
					return editor;
				return base.GetEditor(editorBaseType);
			}

			/// <summary>
			/// Converter für <see cref="DirectoryInfo"/>.
			/// </summary>
			static readonly Converter converter = new Converter();
			/// <summary>
			/// Editor für <see cref="DirectoryInfo"/>.
			/// </summary>
			static readonly Editor editor = new Editor();
		}

		#region Editor
		/// <summary>
		/// Editor für <see cref="DirectoryInfo"/>.
		/// </summary>
		internal class Editor : UITypeEditor
		{
			/// <summary>
			/// FolderBrowserDialog.
			/// </summary>
			readonly FolderBrowserDialog fbd;

			/// <summary>
			/// Lifetimelevel, Objekterzeugung und Konfiguration des FolderBrowserDialog.
			/// </summary>
			public Editor()
			{
				// The dialog is built once and kept by the shared static editor, so all
				// DirectoryInfo properties use the same dialog instance.
				fbd = new FolderBrowserDialog();
				// This lets the user create the target folder from inside the picker.
				fbd.ShowNewFolderButton = true;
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
			/// Zeigt den FolderBrowserDialog an, falls ein valides value übergeben
			/// wird.
			/// </summary>
			/// <param name="context">Kontext.</param>
			/// <param name="provider">Provider.</param>
			/// <param name="value">Alter Wert: bei <see cref="DirectoryInfo"/>.</param>
			/// <returns>
			/// Der Neue Wert oder der Übergebene bei ungültigem Wert oder Abbruch.
			/// </returns>
			public override object EditValue(
				ITypeDescriptorContext context,
				IServiceProvider provider,
				object value)
			{
				// For a null or non-DirectoryInfo value, SelectedPath is left as the previous
				// pick, so the dialog opens where the last edit ended.
				DirectoryInfo di = value as DirectoryInfo;
				if (di != null) {
					fbd.SelectedPath = di.FullName;
				}

				// On Cancel the old value is returned unchanged, so the grid sees no edit.
				if (fbd.ShowDialog() == DialogResult.OK) {
					// A new instance for the chosen path. The folder is not checked here.
					return new DirectoryInfo(fbd.SelectedPath);
				}

				return value;
			}
		}

		#endregion

		#region Converter
		/// <summary>
		/// Converter für <see cref="DirectoryInfo"/>.
		/// </summary>
		internal class Converter : TypeConverter
		{
			/// <summary>
			/// Lässt das Konvertieren von string zu DirectoryInfo zu.
			/// </summary>
			/// <param name="context">Kontext.</param>
			/// <param name="sourceType">Kontext.</param>
			/// <returns>True für Konvertierung von string zu DirectoryInfo.</returns>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				// Accepting strings lets the grid's text box take a typed path.
				if (sourceType == typeof(string)) {
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			/// <summary>
			/// Konvertiert von string zu DirectoryInfo.
			/// </summary>
			/// <param name="context">Kontext.</param>
			/// <param name="culture">Locale.</param>
			/// <param name="value">Objekt vom Typ <see cref="string"/>.</param>
			/// <returns>
			/// Objekt vom Typ <see cref="DirectoryInfo"/> bei gültigem Wert, 
			/// oder null bei einem leeren String.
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
					// gives null and "Temp" gives a DirectoryInfo for that name. The folder need
					// not exist.
					return (name != null && name.Length > 0) ?
						(new DirectoryInfo(name)) : null;
				}

				// Das sollte eigentlich nicht passieren.
				return base.ConvertFrom(context, culture, value);
			}

			/// <summary>
			/// Konvertiert ein <see cref="DirectoryInfo"/> Objekt zu einem String.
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
				if (value is DirectoryInfo) {
					// FullName is shown, so a relative path typed in comes back absolute, resolved
					// against the current directory.
					return ((DirectoryInfo)value).FullName;
				}
				// Values that are not DirectoryInfo are left to the base converter.
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
		#endregion
	}
}
