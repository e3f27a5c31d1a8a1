using System;
using SoltaNor.Core;
using SoltaNor.Model;

namespace SoltaNor.WinApp
{
	/// <summary>
	/// Beobachtet die Graphen der Laufzeitumgebung und übergibt jeden hinzugefügten Knoten dem
	/// ViewPortManager, der für dessen Viewport-Erweiterungen Fenster öffnet.
	/// </summary>
	internal class GraphListener
	{
		private readonly GUICore core;

		public GraphListener(GUICore core)
		{
			this.core = core;
			core.Runtime.GraphAffected += runtime_GraphAffected;
			foreach (IGraph graph in core.Runtime.Children)
				Listen(graph);
		}

		private void Listen(IGraph graph)
		{
			graph.ChildAdded += graph_ChildAdded;
			foreach (INode node in graph.Children)
				core.ViewPortManager.CheckNode(node);
		}

		private void runtime_GraphAffected(object sender, GraphEventArgs e)
		{
			if (e.Typ == Affection.Added)
				Listen(e.Graph);
			else if (e.Typ == Affection.Removed)
				e.Graph.ChildAdded -= graph_ChildAdded;
		}

		private void graph_ChildAdded(object sender, ChildEventArgs<IGraph, INode> e)
		{
			core.ViewPortManager.CheckNode(e.Child);
		}
	}
}
