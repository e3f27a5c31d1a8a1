namespace SoltaNor.Ext.Visual
{
	/// <summary>
	/// Specify how to query pin position
	/// </summary>
	public enum PinPositionMode
	{
		/// <summary>
		/// Pin position relative to node area
		/// </summary>
		ABSOLUTE,
		/// <summary>
		/// Pin position relative to inport
		/// </summary>
		INPORT,
		/// <summary>
		/// Pin position relative to outport
		/// </summary>
		OUTPORT
	}
}
