using System;

namespace SoltaNor.Core
{
	/// <summary>
	/// Marks a node field that describes an output port by display name and data type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class OutPortInfoAttribute : Attribute
	{
		#region Private Felder

		private readonly string name;
		private readonly Type dataType;

		#endregion Private Felder

		#region Konstruktoren

		/// <summary>
		/// Initialisiert die Klasse.
		/// </summary>
		/// <param name="portName">Der Anzeigename für den OutPort.</param>
		/// <param name="dataType">Der Datentype des OutPort.</param>
		public OutPortInfoAttribute(string portName, Type dataType)
		{
			name = portName;
			this.dataType = dataType;
		}

		#endregion Konstruktoren

		#region Öffentliche Eigenschaften

		/// <summary>
		/// Ermittelt den Anzeigenamen für den OutPort.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Ermittelt den Datentypen des OutPorts.
		/// </summary>
		public Type DataType
		{
			get { return dataType; }
		}

		#endregion Öffentliche Eigenschaften
	}
}
