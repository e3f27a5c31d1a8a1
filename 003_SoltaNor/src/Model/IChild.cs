using SoltaNor.Persistence;
using System;

namespace SoltaNor.Model
{
	/// <summary>
	/// Represents a child of a parent.
	/// </summary>
	public interface IChild<TParent, TSelf> : IBaseObject
		where TParent : class
		where TSelf : class, IChild<TParent, TSelf>
	{
		/// <summary>
		/// Gets or sets the parent.
		/// NULL is not allowed.
		/// </summary>
		/// <value>The parent.</value>
		TParent Parent { get; set; }

		/// <summary>
		/// Occurs when Parent changed.
		/// </summary>
		event EventHandler ParentChanged;

		/// <summary>
		/// Makes the name unique.
		/// </summary>
		void MakeNameUnique();
	}
}
