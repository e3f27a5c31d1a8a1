namespace SoltaNor.Core
{
	/// <summary>
	/// A basic method without parameters and result.
	/// </summary>
	public delegate void SimpleMethod();
}
