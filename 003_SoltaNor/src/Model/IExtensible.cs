using System;
using System.Collections.Generic;
using SoltaNor.Persistence;

namespace SoltaNor.Model
{
	/// <summary>
	/// Provides extension usages.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public interface IExtensible<T> : IDisposable
	{
		/// <summary>
		/// Attaches an extension to the object.
		/// </summary>
		/// <param name="extension">The extension.</param>
		void AttachExtension(IExtension<T> extension);

		/// <summary>
		/// Detaches an extension of an object.
		/// </summary>
		/// <param name="extension">The extension.</param>
		void DetachExtension(IExtension<T> extension);

		/// <summary>
		/// Determines whether the specified ext identifier has extension.
		/// </summary>
		/// <param name="extId">The ext identifier.</param>
		/// <returns>
		/// 	<c>true</c> if the specified ext identifier has extension; otherwise, <c>false</c>.
		/// </returns>
		bool HasExtension(string extId);

		/// <summary>
		/// Gets the extension.
		/// </summary>
		/// <param name="extId">The ext identifier.</param>
		/// <returns></returns>
		IExtension<T> GetExtension(string extId);

		/// <summary>
		/// Gets the extensions by type.
		/// </summary>
		/// <param name="extType">Type of the ext.</param>
		/// <returns></returns>
		IEnumerable<IExtension<T>> GetExtensions(Type extType);

		/// <summary>
		/// Gets all extensions.
		/// </summary>
		/// <returns></returns>
		IEnumerable<IExtension<T>> GetAllExtensions();

		/// <summary>
		/// Gets a value indicating whether this instance is disposed.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is disposed; otherwise, <c>false</c>.
		/// </value>
		bool IsDisposed { get; }

		/// <summary>
		/// Occurs when disposing.
		/// </summary>
		event EventHandler Disposing;
	}
}
