namespace SoltaNor.Core
{
	/// <summary>
	/// Represents the event handler for token changes.
	/// </summary>
	public delegate void TokenUpdateHandler(Port port, Token token);
}
