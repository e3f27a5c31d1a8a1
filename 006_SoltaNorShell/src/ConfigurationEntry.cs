using System;
using System.Reflection;


namespace SoltaNor.Shell
{
	/// <summary>
	/// Stellt einen Konfigurationseintrag dar.
	/// </summary>
	public class ConfigurationEntry
	{
		private readonly PropertyInfo property;


		/// <summary>
		/// Ruft die Konfiguration ab.
		/// </summary>
		public SoltaNor.Core.IConfiguration Configuration { get; private set; }

		/// <summary>
		/// Ruft den Namen des Eintrages ab.
		/// </summary>
		public string Name { get; private set; }


		/// <summary>
		/// Initialisiert die Instanz.
		/// </summary>
		/// <param name="configuration">Die Konfiguration des Eintrages.</param>
		/// <param name="name">Der Name des Eintrages.</param>
		public ConfigurationEntry(SoltaNor.Core.IConfiguration configuration, string name)
		{
			Configuration = configuration;
			Name = name;

			// The property is resolved once by name; if the configuration type has no public
			// property of that name, it stays null and every later access to Value, ValueType or
			// IsWriteable throws.
			property = configuration.GetType().GetProperty(name);
		}


		/// <summary>
		/// Ruft den Wert des Eintrages ab oder legt ihn fest.
		/// </summary>
		public object Value
		{
			// The empty index array marks a non-indexed property.
			get { return property.GetValue(Configuration, new object[0]); }
			set { property.SetValue(Configuration, value, new object[0]); }
		}

		/// <summary>
		/// Ruft die Art des Wertes des Eintrages ab.
		/// </summary>
		public Type ValueType
		{
			get { return property.PropertyType; }
		}

		/// <summary>
		/// Ruft einen Wert ab, der angibt, ob der Eintrag beschreibbar ist.
		/// </summary>
		public bool IsWriteable
		{
			// True when the property has a setter, even a non-public one that SetValue cannot
			// reach.
			get { return property.CanWrite; }
		}
	}
}
