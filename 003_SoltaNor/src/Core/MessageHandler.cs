using SoltaNor.Persistence;

namespace SoltaNor.Core
{
	/// <summary>
	/// The handler type.
	/// </summary>
	public delegate void MessageHandler(Message msg);
}
