using System;
using SoltaNor.Persistence;

namespace SoltaNor.Model
{
	/// <summary>
	/// General dirty class.
	/// </summary>
	public interface IBaseObject : IIdentifiable, IStorable
	{
		/// <summary>
		/// A flag to describe if the node is dirty.
		/// </summary>
		bool Dirty { get; set; }

		/// <summary>
		/// Occurs when dirty state changed.
		/// </summary>
		event EventHandler DirtyChanged;
	}
}
