using SoltaNor.Model;

namespace SoltaNor.Core
{
	/// <summary>
	/// Represents the event handler of out port states.
	/// </summary>
	public delegate void OutPortHandler(Token newToken);
}
