using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>
	/// A graph of nodes from bin/nodelibs/SoltaNor.Lib, built and run through the runtime as the editor does
	/// (a graph with its visualization, nodes from the NodeFactory, values typed into unconnected in-ports).
	/// </summary>
	public abstract class LibraryGraph : IDisposable {
		protected readonly MessageBus bus;
		protected readonly Runtime runtime;
		protected readonly Graph graph = new Graph();
		protected readonly PaintSettings paint = new PaintSettings();

		protected LibraryGraph(MessageBus bus) {
			BinFolder.Init();
			this.bus = bus;
			runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, null), bus);
			runtime.ThreadManager.UseMultiThreading = false;
			runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
			graph.AttachExtension(new GraphVisualization(paint));
			runtime.Children.Add(graph);
		}

		public virtual void Dispose() {
			runtime.Dispose();
		}

		/// <summary>A node of the library, added as the editor adds a dropped one.</summary>
		protected INode Add(string type) {
			INode n = runtime.NodeFactory.LoadNode("SoltaNor.Lib." + type);
			Assert.NotNull(n);
			n.OnInitPortDefaults();
			graph.Children.Add(n);
			if (n.IsActivationRequired) n.Activate();
			return n;
		}

		protected static void Connect(INode from, string outPort, INode to, string inPort) {
			Assert.True(((OutPort)from[outPort]).TryConnect(to[inPort]), outPort + " -> " + inPort);
		}

		/// <summary>A value typed into an unconnected in-port, as the editor's property grid sets it.</summary>
		protected static void Set(INode n, string inPort, object value) {
			((InPort)n[inPort]).UpdateToken(new Token(value));
			n.Activate();
		}
	}
}
