using SoltaNor.Persistence;

namespace SoltaNor.Model
{
	/// <summary>
	/// Describes the base type of an extension.
	/// </summary>
	public interface IExtension<T> : IStorable
	{
		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>The id.</value>
		string Id { get; }

		/// <summary>
		/// Is thrown after attaching to provided object.
		/// </summary>
		/// <param name="g">The g.</param>
		void AfterAttaching(T g);

		/// <summary>
		/// Is thrown after detaching to provided object.
		/// </summary>
		/// <param name="o">The o.</param>
		void AfterDetaching(T o);

		/// <summary>
		/// Is thrown after restoring.
		/// </summary>
		void AfterRestoring();

		/// <summary>
		/// Gets a value indicating whether this instance is using storage.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is using storage; otherwise, <c>false</c>.
		/// </value>
		bool IsUsingStorage { get; }
	}
}
