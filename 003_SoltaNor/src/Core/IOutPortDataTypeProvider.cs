using System;

namespace SoltaNor.Core
{
	/// <summary>
	/// Describes an out port which could determine its data type.
	/// </summary>
	public interface IOutPortDataTypeProvider
	{
		/// <summary>
		/// Will be thrown if the supported data type has been changed.
		/// </summary>
		event EventHandler SupportedDataTypeChanged;

		/// <summary>
		/// Gets the supported data type.
		/// </summary>
		/// <value>The supported data type.</value>
		Type SupportedDataType { get; }
	}
}
