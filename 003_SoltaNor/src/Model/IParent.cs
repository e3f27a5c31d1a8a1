using System;
using System.Collections.Generic;
using SoltaNor.Persistence;

namespace SoltaNor.Model
{
	/// <summary>
	/// Represents a parent of n childs.
	/// </summary>
	public interface IParent<TSelf, TChild> : IBaseObject where TSelf : class, IParent<TSelf, TChild>
		where TChild : class
	{
		/// <summary>
		/// Gets the children.
		/// </summary>
		/// <value>The children.</value>
		ICollection<TChild> Children { get; }

		/// <summary>
		/// Occurs when a child was added.
		/// </summary>
		event EventHandler<ChildEventArgs<TSelf, TChild>> ChildAdded;

		/// <summary>
		/// Occurs when a child was removed.
		/// </summary>
		event EventHandler<ChildEventArgs<TSelf, TChild>> ChildRemoved;

		/// <summary>
		/// Determines whether this instance contains a child with the specified id.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// 	<c>true</c> if this instance contains a child with the specified id; otherwise, <c>false</c>.
		/// </returns>
		bool ContainsChildWithId(int id);
		
		/// <summary>
		/// Gets the child with the specified name.
		/// </summary>
		/// <value>The child.</value>
		TChild this[string name] { get; }

		/// <summary>
		/// Determines whether this instance [can add child with unique name] the specified name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>
		/// 	<c>true</c> if this instance [can add child with unique name] the specified name; otherwise, <c>false</c>.
		/// </returns>
		bool ContainsChildWithName(string name);

		/// <summary>
		/// Toes the array.
		/// </summary>
		/// <returns></returns>
		TChild[] ToArray();

		/// <summary>
		/// Gets the children by type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		IEnumerable<T> GetChildrenByType<T>() where T : TChild;

		/// <summary>
		/// Counts the children by type.
		/// </summary>
		/// <param name="filterType">Type of the filter.</param>
		/// <returns></returns>
		int CountChildrenByType(Type filterType);
	}


}
