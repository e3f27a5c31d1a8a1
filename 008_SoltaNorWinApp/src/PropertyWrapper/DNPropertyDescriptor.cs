namespace SoltaNor.WinApp.PropertyWrapper
{
	using SoltaNor.WinApp.Properties;
	using System;
	using System.ComponentModel;
	using System.Reflection;

	/// <summary>
	/// PropertyDescriptor, der Informationen zu einer Eigenschaft liefert.
	/// </summary>
	class DNPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// Zugrunde liegende PropertyInfo.
		/// </summary>
		readonly PropertyInfo pi;

		/// <summary>
		/// Construktor, bedient sich der Informationen aus dem PropertyInfo.
		/// </summary>
		/// <param name="pi"></param>
		public DNPropertyDescriptor(PropertyInfo pi)
			: base(pi.Name, Attribute.GetCustomAttributes(pi))
		{
			// The reflected property's attributes are handed to the base class, so the grid sees
			// DNCategory and DefaultValue.
			this.pi = pi;
		}

		/// <summary>
		/// Wert kann nicht zurückgesetzt werden.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public override bool CanResetValue(object component)
		{
			// Reset is never offered, so ResetValue stays empty.
			return false;
		}

		/// <summary>
		/// Diese PropertyInfo-Klasse besitzt die Property.
		/// </summary>
		public override Type ComponentType
		{
			get { return pi.DeclaringType; }
		}

		/// <summary>
		/// Holt den Wert der Eigenschaft indirekt über PropertyInfo und das Objekt.
		/// </summary>
		/// <param name="component">Objekt, das die Property hat.</param>
		/// <returns></returns>
		public override object GetValue(object component)
		{
			// This is a reflection get with no index. An exception from the getter arrives wrapped
			// in a TargetInvocationException.
			return pi.GetValue(component, null);
		}

		/// <summary>
		/// Ist die Eigenschaft Readonly in der PropertyInfo?
		/// </summary>
		public override bool IsReadOnly
		{
			// A property without a setter shows read-only.
			get { return !pi.CanWrite; }
		}

		/// <summary>
		/// Typ der Eigenschaft.
		/// </summary>
		public override Type PropertyType
		{
			get { return pi.PropertyType; }
		}

		/// <summary>
		/// Soll zurückgesetzt werden.
		/// </summary>
		/// <param name="component">Objekt, das die Property hat.</param>
		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Setzt die Eigenschaft des angegebenen Objekts direkt über PropertyInfo.
		/// </summary>
		/// <param name="component">Objekt, das die Property hat.</param>
		/// <param name="value">Wert.</param>
		public override void SetValue(object component, object value)
		{
			pi.SetValue(component, value, null);
		}

		/// <summary>
		/// Nicht serialisieren.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public override bool ShouldSerializeValue(object component)
		{
			// Returning false means the grid never shows the value in bold.
			return false;
		}

		/// <summary>
		/// Sucht in der ResourceManager-Datei nach einem Label für diesen Wert.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				// The key is DNLabel_<declaring type>_<property>, for example
				// DNLabel_InPortWrapper_QueueCapacity. An inherited property uses its declaring
				// class name. A missing key shows the plain property name.
				return Resources.ResourceManager.GetString("DNLabel_"
					+ pi.DeclaringType.Name + "_"
					+ pi.Name) ?? pi.Name;
			}
		}

		/// <summary>
		/// Sucht in der ResourceManager-Datei nach einer Beschreibung für diesen Wert.
		/// </summary>
		public override string Description
		{
			get
			{
				// The key is DNDescr_<declaring type>_<property>, for example
				// DNDescr_DocumentWrapper_GraphName. A missing key shows the NoDescription text.
				return Resources.ResourceManager.GetString("DNDescr_"
					+ pi.DeclaringType.Name + "_"
					+ pi.Name) ?? Resources.NoDescription;
			}
		}
	}
}
