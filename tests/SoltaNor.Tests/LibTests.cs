using System;
using System.Linq;
using SoltaNor.Core;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>Graphs of nodes from bin/nodelibs/SoltaNor.Lib, run through the runtime as the editor runs them.</summary>
	public class LibTests {
		readonly Runtime runtime;
		readonly Graph graph = new Graph();

		public LibTests() {
			BinFolder.Init();
			runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, null), MessageBus.DefaultInstance);
			runtime.ThreadManager.UseMultiThreading = false;
			runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
			runtime.Children.Add(graph);
		}

		/// <summary>A node of the library, added as the editor adds a dropped one.</summary>
		INode Add(string type) {
			INode n = runtime.NodeFactory.LoadNode("SoltaNor.Lib." + type);
			Assert.NotNull(n);
			n.OnInitPortDefaults();
			graph.Children.Add(n);
			if (n.IsActivationRequired) n.Activate();
			return n;
		}

		static void Connect(INode from, string outPort, INode to, string inPort) {
			Assert.True(((OutPort)from[outPort]).TryConnect(to[inPort]));
		}

		/// <summary>A value entered for an unconnected in-port, as the editor's property grid sets it.</summary>
		static void Set(INode n, string inPort, object value) {
			((InPort)n[inPort]).UpdateToken(new Token(value));
			n.Activate();
		}

		static Token Out(INode n, string outPort) {
			return ((Port)n[outPort]).ReadCopy;
		}

		[Fact]
		public void NodesAreFoundWithTheirCaptions() {
			var lib = runtime.NodeFactory.NodeTypeWrappers.Where(w => w.Type.Assembly.GetName().Name == "SoltaNor.Lib").ToList();
			Assert.True(lib.Count > 60, "found " + lib.Count);
			Assert.DoesNotContain(lib, w => w.Caption.StartsWith("#"));
			Assert.Contains(lib, w => w.Caption == "Division" && w.Group == "Mathematics/Operators");
		}

		[Fact]
		public void Division() {
			INode div = Add("Mathematics.Operators.NDivision");
			Set(div, "a", 7.0);
			Set(div, "b", 2.0);
			Assert.Equal(3.5, Out(div, "result").Value);
			Set(div, "b", 0.0);
			Assert.Equal(TokenState.Invalid, Out(div, "result").State);
		}
	}
}
