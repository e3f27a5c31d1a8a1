using System;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
	/// <summary>
	/// Represents an interface point.
	/// </summary>
	public interface IPort : IChild<INode, IPort>, IExtensible<IPort>
	{
		/// <summary>
		/// Occurs when port connection changes.
		/// </summary>
		event ConnectionChangedHandler ConnectionChange;

		/// <summary>
		/// Gets the node.
		/// </summary>
		/// <value>The node.</value>
		INode Node { get; }

		/// <summary>
		/// Count of connections (only for in ports).
		/// </summary>
		/// <value>The connection count.</value>
		int ConnectionCount { get; }

		/// <summary>
		/// Attempts to create a copy of the read.
		/// If this does not succeed or is not available, this is null.
		/// This property can be used when the node does operations on the token.
		/// </summary>
		/// <value>The read copy.</value>
		Token ReadCopy { get; }

		/// <summary>
		/// Determines if this port is connectable to the specified port.
		/// If the port is an in port and the result is true an additional
		/// restricted type selection will be provided.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="possibleTypeSelection">The type selection.</param>
		/// <returns>
		/// <c>true</c> if port is connectable to the specifien port; otherwise, <c>false</c>.
		/// </returns>
		bool IsConnectableTo(IPort port, out Type possibleTypeSelection);

		/// <summary>
		/// Tries the connect this port to the port specified.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <returns><c>true</c> if success, otherwise <c>false</c>.</returns>
		bool TryConnect(IPort port);

		/// <summary>
		/// Gets the address of this port.
		/// </summary>
		/// <returns></returns>
		string GetAddress();

		/// <summary>
		/// Gets a value indicating whether this port is super port.
		/// Super ports identifies their string contents as fixed and
		/// readonly short name. If the string is null or empty, the
		/// value will automatically reverted to false. 
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is super port; otherwise, <c>false</c>.
		/// </value>
		bool IsSuperPort { get; set; }

		/// <summary>
		/// Gets or sets the name of the super port.
		/// </summary>
		/// <value>The name of the super.</value>
		string SuperName { get; set; }
	}
}
