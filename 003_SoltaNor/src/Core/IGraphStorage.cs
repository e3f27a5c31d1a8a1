using System;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
	/// <summary>
	/// Since the view is collecting the functionality of the grpahs persistence,
	/// this interface is implemented by the view. It provides the concrete file path(s).
	/// </summary>
	public interface IGraphStorage
	{
		// storage
		void Store(IGraph graph);
		/// <summary>
		/// Each call builds a new graph from storage; the given graph extensions are attached to it
		/// as part of the restore.
		/// </summary>
		IGraph Restore(params IExtension<IGraph>[] extensions);
		void RestoreGraphExtension(IGraph graph, IExtension<IGraph> extension);
		/// <summary>
		/// Node extensions can be picked by type or by id string; both overloads restore into an
		/// existing graph.
		/// </summary>
		void RestoreNodeExtensions(IGraph graph, params Type[] nodeExtensionTypes);
		void RestoreNodeExtensions(IGraph graph, params string[] nodeExtensionIds);
		void RestorePortExtensions(IGraph graph, params Type[] portExtensionTypes);
		void RestorePortExtensions(IGraph graph, params string[] portExtensionIds);
	}
}
