using System;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
	/// <summary>
	/// Represents the global instance of a runtime. This supports a client server architecture
	/// and isolates runtime behavior.
	/// </summary>
	public interface IRuntime : IParent<IRuntime, IGraph>, IExtensible<IRuntime>
	{
		/// <summary>
		/// Will be thrown when a graph is added or removed.
		/// </summary>
		event EventHandler<GraphEventArgs> GraphAffected;

		/// <summary>
		/// Gets the message bus.
		/// </summary>
		/// <value>The MSG bus.</value>
		MessageBus MsgBus { get; }

		/// <summary>
		/// Gets the node factory.
		/// </summary>
		/// <value>The node factory.</value>
		NodeFactory NodeFactory { get; }

		/// <summary>
		/// Gets the thread manager.
		/// </summary>
		/// <value>The thread manager.</value>
		IThreadManager ThreadManager { get; }

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		/// <value>The configuration.</value>
		IConfiguration Configuration { get; }

		/// <summary>
		/// Gets the address of this node.
		/// </summary>
		/// <returns></returns>
		string GetAddress();
	}
}
