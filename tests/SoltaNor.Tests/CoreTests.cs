/*
 * Exercises the core runtime end to end in a temporary workspace. Each test gets a fresh runtime
 * configured from the bin folder with the node libraries registered, builds graphs from
 * factory-loaded nodes, wires their ports, activates them and polls until values arrive. Graphs
 * join the runtime before nodes are added, and nodes get their port defaults before they join a
 * graph. Persistence tests write XML through XmlGraphStorage into the workspace and read it back.
 * Settings tests rebuild the configuration and a second runtime from the stored groups.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using SoltaNor.Core;
using SoltaNor.Core.Nodes;
using SoltaNor.Persistence;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>The core's jobs, joined as the console program and the editor join them.</summary>
	public class CoreTests : IDisposable {
		/// <summary>
		/// A unique folder per test instance, so runs do not share stored files; Dispose deletes it
		/// with everything in it.
		/// </summary>
		readonly string ws = Path.Combine(Path.GetTempPath(), "sn-core-" + Guid.NewGuid().ToString("N"));
		readonly MessageBus bus = new MessageBus("test");
		readonly Runtime rt;

		/// <summary>As the console program starts: configuration on bin/, runtime, node libraries.</summary>
		public CoreTests() {
			var config = new DefaultConfiguration(BinFolder.Path, ws);
			// The configuration is checked and fixed before the runtime is built on it.
			config.CheckFixConfiguration(bus);
			rt = new Runtime(config, bus);
			rt.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, true);
			// Variable configuration is checked only after the node libraries are registered.
			config.CheckVariableConfiguration(bus);
		}

		public void Dispose() {
			// The runtime goes before the bus it was built on, and the workspace goes last,
			// recursively.
			rt.Dispose();
			bus.Dispose();
			Directory.Delete(ws, true);
		}

		Graph NewGraph(params INode[] nodes) {
			// The graph joins the runtime's children first, then the given nodes are added in
			// order; later tests rely on that order through ElementAt.
			var g = new Graph();
			rt.Children.Add(g);
			foreach (var n in nodes) g.Children.Add(n);
			return g;
		}

		/// <summary>A node as the editor adds one: from the factory, port defaults, into the graph.</summary>
		INode Add(Graph g, string type) {
			var n = rt.NodeFactory.LoadNode(type);
			n.OnInitPortDefaults();
			g.Children.Add(n);
			return n;
		}

		/// <summary>
		/// Full type names from the mathematics node library; the factory's NodeIDs must contain
		/// them.
		/// </summary>
		const string Pi = "SoltaNor.Lib.Mathematics.NPi", Sum = "SoltaNor.Lib.Mathematics.Operators.NAddition";

		/// <summary>pi -> (a + b=1) -> sum2.a</summary>
		Graph PiPlusOne() {
			var g = NewGraph();
			// Children are pi, add and sum2 in that order, and other tests read them back by
			// index. With b fixed at 1, sum2.a receives pi + 1 (about 4.14159) once the graph
			// runs.
			INode pi = Add(g, Pi), add = Add(g, Sum), sum2 = Add(g, Sum);
			((InPort)add["b"]).UpdateToken(new Token(1.0));
			Assert.True(pi["pi"].TryConnect(add["a"]));
			Assert.True(add["result"].TryConnect(sum2["a"]));
			return g;
		}

		/// <summary>
		/// Writes the graph as XML under the workspace and returns the full path, so a test can
		/// edit the file or restore from it.
		/// </summary>
		string Store(IGraph g, string file) {
			file = Path.Combine(ws, file);
			new XmlGraphStorage(rt, file).Store(g);
			return file;
		}

		[Fact]
		public void RuntimeRegistersTheCoreNodeTypes() {
			// NFlag and NSubGraph belong to the core, while the addition node is listed only
			// because registration scanned the node libraries.
			Assert.Contains(typeof(NFlag).FullName, rt.NodeFactory.NodeIDs);
			Assert.Contains(typeof(NSubGraph).FullName, rt.NodeFactory.NodeIDs);
			Assert.IsType<NFlag>(rt.NodeFactory.LoadNode(typeof(NFlag).FullName));
			Assert.Contains(Sum, rt.NodeFactory.NodeIDs); // from bin/nodelibs
		}

		[Fact]
		public void GraphRunsAndValuesArriveDownstream() {
			var g = PiPlusOne();
			INode add = g.Children.ElementAt(1), sum2 = g.Children.ElementAt(2);
			var box = Add(g, "SoltaNor.Lib.Mathematics.NMatrixBox3x3");
			Assert.False(box["matrix"].TryConnect(sum2["b"])); // a matrix is no double
			Assert.False(add["result"].TryConnect(add["b"])); // nor is a node wired to itself
			// A handler that detaches itself while the activation raises it.
			EventHandler once = null;
			// The handler removes itself from BeforeActivation while that event is being raised,
			// and the activation must still complete and deliver its value.
			once = (s, e) => add.BeforeActivation -= once;
			add.BeforeActivation += once;
			((InPort)add["b"]).UpdateToken(new Token(2.0));
			// Activation may run on other threads, so the value is polled for up to five seconds;
			// it is pi + 2 because b was changed from 1 to 2 just before.
			g.ActivateNodes();
			Assert.True(SpinWait.SpinUntil(() => (Math.PI + 2).Equals(((Port)sum2["a"]).CurrentTokenValue), 5000));
			// sum2.b stays unconnected because the matrix connection above was refused.
			Assert.False(((InPort)sum2["b"]).IsConnected());
			// Disposed once, even when a Disposing handler disposes it again.
			int disposings = 0;
			// The handler calls Dispose again from inside Disposing, up to twice. A count of one
			// shows that those nested calls raised nothing.
			g.Disposing += (s, e) => { if (++disposings < 3) g.Dispose(); };
			g.Dispose();
			Assert.Equal(1, disposings);
		}

		/// <summary>
		/// Add -> two parallel branches, run multi-threaded as the console program runs a
		/// graph (activations blocked while it is built, then ActivateNodes), with AfterActivation
		/// handlers that take a moment (as the console program's Death handler does); Death comes
		/// once and only after both branches have worked.
		/// </summary>
		[Fact]
		public void DeathComesOnceAfterParallelBranchesWorked() {
			// Fifty rounds, since thread timing differs from run to run and a single run could
			// pass by chance.
			for (int run = 0; run < 50; run++) {
				var g = NewGraph();
				// Blocking activations while wiring keeps the token updates below from starting
				// work before both branches are connected.
				g.BlockActivations = true;
				INode add = Add(g, Sum), left = Add(g, Sum), right = Add(g, Sum);
				foreach (var n in new[] { add, left, right }) {
					((InPort)n["b"]).UpdateToken(new Token(1.0));
					// A short sleep in every AfterActivation widens the window in which Death
					// could come before a branch has finished.
					n.AfterActivation += (s, e) => Thread.Sleep(1);
				}
				((InPort)add["a"]).UpdateToken(new Token(1.0));
				Assert.True(add["result"].TryConnect(left["a"]) && add["result"].TryConnect(right["a"]));
				// add gives 1 + 1 = 2, and each branch adds its own b of 1, so a finished run
				// shows 3 on both results.
				Func<bool> worked = () => 3.0.Equals(((Port)left["result"]).CurrentTokenValue) && 3.0.Equals(((Port)right["result"]).CurrentTokenValue);
				var deaths = new System.Collections.Concurrent.ConcurrentQueue<bool>();
				// Each Death records whether both branches had already produced 3 at that moment.
				g.Death += (s, e) => deaths.Enqueue(worked());
				g.BlockActivations = false;
				g.ActivateNodes();
				Assert.True(SpinWait.SpinUntil(() => deaths.Count > 0 && worked(), 5000));
				// The pause after the first Death lets a late second one arrive, so a single true
				// entry shows that Death came once and after the work.
				Thread.Sleep(20);
				Assert.Equal(new[] { true }, deaths.ToArray());
			}
		}

		[Fact]
		public void ConnectionChoosesATypeAndConvertsValues() {
			var g = NewGraph();
			INode pi = Add(g, Pi), text = Add(g, "SoltaNor.Lib.Basic.NString"), log = Add(g, "SoltaNor.Lib.Basic.NLog");
			// Connecting the double out-port to the string in-port sets that port's type to
			// string, and the value it holds is already a string.
			Assert.True(pi["pi"].TryConnect(text["stringIn"]));
			Assert.Equal(typeof(string), ((InPort)text["stringIn"]).SupportedDataType);
			Assert.IsType<string>(((Port)text["stringIn"]).CurrentTokenValue);
			Assert.True(pi["pi"].TryConnect(log["in"])); // an untyped in-port takes the out-port's type
			Assert.Equal(typeof(double), ((InPort)log["in"]).SupportedDataType);
		}

		[Fact]
		public void GraphStoredAndRestoredKeepsNodesConnectionsAndValues() {
			var g = PiPlusOne();
			g.Name = "g1";
			// Stores to g1.xml in the workspace and restores through a second storage object on
			// the same file.
			var back = new XmlGraphStorage(rt, Store(g, "g1.xml")).Restore();
			Assert.NotNull(back);
			Assert.Equal("g1", back.Name);
			Assert.Equal(new[] { Pi, Sum, Sum }, back.Children.Select(n => n.GetType().FullName));
			INode pi = back.Children.ElementAt(0), add = back.Children.ElementAt(1), sum2 = back.Children.ElementAt(2);
			// Assert.Same shows that the restored in-ports point at the restored out-port objects
			// themselves.
			Assert.Same(pi["pi"], ((InPort)add["a"]).ConnectedOutPort);
			Assert.Same(add["result"], ((InPort)sum2["a"]).ConnectedOutPort);
			// b's stored value of 1.0 comes back, so the restored graph again gives pi + 1.
			Assert.Equal(1.0, ((Port)add["b"]).CurrentTokenValue);
			back.ActivateNodes(); // and it runs as it did: pi's value is its port default
			Assert.True(SpinWait.SpinUntil(() => (Math.PI + 1).Equals(((Port)sum2["a"]).CurrentTokenValue), 5000));
		}

		[Theory]
		[InlineData("nodeID=\"0\"", "nodeID=\"zero\"")] // fails the schema
		[InlineData("version=\"2.1\"", "version=\"2.0\"")] // older file format
		[InlineData("SoltaNor, Version=1.0.0.0", "SoltaNor, Version=2.0.0.0")] // other core version
		[InlineData("</dn:dependencies>", "<dn:assembly>Missing.Lib, Version=1.0.0.0</dn:assembly></dn:dependencies>")]
		public void RestoreRefusesAFileItCannotTrust(string find, string replace) {
			// A graph with a single flag node gives a small file; each case edits one piece of its
			// XML.
			var file = Store(NewGraph(new NFlag()), "bad.xml");
			var xml = File.ReadAllText(file);
			// Guards each case: if the text were absent, Replace would change nothing and the test
			// would check an unchanged file.
			Assert.Contains(find, xml);
			File.WriteAllText(file, xml.Replace(find, replace));
			// Restore answers null for each of the edits, rather than a graph.
			Assert.Null(new XmlGraphStorage(rt, file).Restore());
		}

		[Fact]
		public void SettingsGroupsAreReadBackAfterARestart() {
			// Two settings are changed from their defaults and written through the runtime's
			// group; they must survive a restart.
			rt.Configuration.HelpPath = Path.Combine(ws, "myhelp");
			rt.ThreadManager.UseMultiThreading = false;
			var sm = new SettingsManager(rt.Configuration.SettingsPath);
			sm.RegisterGroup("runtime");
			rt.OnStore(sm.GetWriter("runtime"));
			sm.WriteAllGroups();

			// A fresh configuration on the same workspace stands for the restarted program and
			// finds the settings file written above.
			var config = new DefaultConfiguration(BinFolder.Path, ws);
			var sm2 = new SettingsManager(config.SettingsPath);
			sm2.RegisterGroup("runtime");
			sm2.ReadAllGroups();
			// The configuration is restored before a runtime is built on it, and the runtime's own
			// settings come back through its reader afterwards.
			config.OnRestore(sm2.GetStorage("runtime"));
			Assert.Equal(Path.Combine(ws, "myhelp"), config.HelpPath);
			using (var rt2 = new Runtime(config, bus)) { // as the console program restores its runtime
				rt2.OnRestore(sm2.GetReader("runtime"));
				Assert.False(rt2.ThreadManager.UseMultiThreading);
			}
			// Registering a group name that is already registered throws.
			Assert.Throws<InvalidOperationException>(() => sm2.RegisterGroup("runtime"));
		}

		[Fact]
		public void MessagesReachSubscribersHistoryAndWriter() {
			var text = new StringWriter();
			// Without time stamps the output can be compared as text, and verbose messages are
			// dropped from the writer's output.
			var writer = new MessageWriter(text) { WriteTimeStamp = false, SuppressVerbose = true };
			var got = new ManualResetEvent(false);
			bus.Message += writer.WriteMessage;
			// The test waits for id 42 instead of reading at once, because it does not assume
			// delivery on the calling thread.
			bus.Message += m => { if (m.Id == 42) got.Set(); };
			bus.SendVerbose(41, "hidden");
			// The null element in the data array must not keep the message from reaching the
			// history and the writer.
			bus.SendWarning(42, "disk full", new object[] { null }); // a null datum, e.g. a cleared path
			Assert.True(got.WaitOne(5000));
			Assert.Contains(bus.History, m => m.Id == 42 && m.Text == "disk full");
			Assert.Contains("[Warning] disk full", text.ToString());
			Assert.DoesNotContain("hidden", text.ToString());
		}

		[Fact]
		public void FlagNodeChangesTheGraphsStateFlags() {
			var flag = new NFlag();
			var g = NewGraph(flag);
			// The flag node was made directly rather than through the factory, so its port
			// defaults are set after it has joined the graph.
			flag.OnInitPortDefaults();
			var changed = new ManualResetEvent(false);
			g.FlagChanged += (s, e) => changed.Set();
			flag.InPorts.First(p => p.Name == "flag").UpdateToken(new Token(TokenState.Valid));
			g.ActivateNodes();
			Assert.True(changed.WaitOne(5000));
			// The graph's state flags are keyed by the node's FlagName and hold the token state
			// that the flag port received.
			Assert.Equal(TokenState.Valid, g.GraphStateFlags[flag.FlagName]);
		}

		[Fact]
		public void SubGraphNodeLoadsAStoredGraphAndOffersItsSuperPorts() {
			var inner = NewGraph();
			var s = Add(inner, Sum);
			((InPort)s["b"]).UpdateToken(new Token(10.0));
			Port x = (Port)s["a"], y = (Port)s["result"];
			// Marking a and result as super ports named x and y makes them appear as ports of a
			// sub-graph node built from this graph.
			x.IsSuperPort = y.IsSuperPort = true;
			x.SuperName = "x";
			y.SuperName = "y";
			// The library folder may not exist yet in a fresh workspace.
			Directory.CreateDirectory(rt.Configuration.SubGraphLibraryPath);
			new XmlGraphStorage(rt, Path.Combine(rt.Configuration.SubGraphLibraryPath, "sub.xml")).Store(inner);

			var g = NewGraph();
			var pi = Add(g, Pi);
			var sub = (NSubGraph)Add(g, typeof(NSubGraph).FullName);
			var sum = Add(g, Sum);
			// Setting SubGraphFile loads sub.xml from the library folder by its bare name and
			// gives the node the ports x and y.
			sub.SubGraphFile = "sub.xml";
			Assert.Equal(new[] { "x", "y" }, sub.Children.Select(p => p.Name));
			Assert.True(pi["pi"].TryConnect(sub["x"]) && sub["y"].TryConnect(sum["a"]));
			g.ActivateNodes();
			// pi enters as x, the inner node adds its fixed b of 10, and y carries pi + 10 to
			// sum.a.
			Assert.True(SpinWait.SpinUntil(() => (Math.PI + 10).Equals(((Port)sum["a"]).CurrentTokenValue), 5000));
		}
	}
}
