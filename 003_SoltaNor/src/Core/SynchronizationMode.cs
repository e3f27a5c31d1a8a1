namespace SoltaNor.Core
{
	/// <summary>
	/// Describes the synchronization mode to ensure a synchron execution
	/// in multi threaded environments.
	/// </summary>
	public enum SynchronizationMode
	{
		/// <summary>
		/// No sychronization mode, no guarantees.
		/// </summary>
		No = 0,

		/// <summary>
		/// The index should be synchronized.
		/// </summary>
		IndexGroup = 1,

		/// <summary>
		/// The index should be synchronized and the result's order is the same
		/// at the in port connections.
		/// </summary>
		IndexGroupAndSort = 2,
	}
}
