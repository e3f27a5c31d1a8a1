using System;

namespace SoltaNor.Core
{
	/// <summary>
	/// Describes an in port that considers the connected out port.
	/// </summary>
	public interface IInPortDataTypeProvider
	{
		/// <summary>
		/// Registers the specified port while connecting.
		/// </summary>
		/// <param name="iP">The port.</param>
		void RegisterInPort(InPort iP);

		/// <summary>
		/// Unregisters the specified port while disconnecting.
		/// </summary>
		/// <param name="iP">The port.</param>
		void UnregisterInPort(InPort iP);

		/// <summary>
		/// Will be thrown when the supported data types were changed (by one of the providing out ports).
		/// </summary>
		event EventHandler SupportedDataTypesChanged;

		/// <summary>
		/// The types supported by all providng ports.
		/// </summary>
		Type[] SupportedDataTypes { get; }
	}
}
