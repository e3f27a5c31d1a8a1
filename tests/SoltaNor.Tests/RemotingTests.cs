/*
 * Serves a runtime over .NET Remoting and drives it from a second AppDomain. The test builds a
 * graph holding a flag node and a sub-graph node, and wires an extra out-port on the sub-graph to
 * the flag's in-port. It then publishes SoltaNorsServer as a singleton on a TCP channel bound to a
 * free localhost port. A Client created in the other domain reaches graphs, nodes and ports
 * through proxies. Every Client method looks nodes up by id through the GraphService that Connect
 * stores, so Connect must run first.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using SoltaNor.Core;
using SoltaNor.Core.Nodes;
using SoltaNor.Remoting;
using Xunit;

namespace SoltaNor.Tests {
	public class RemotingTests {
		/// <summary>
		/// The client, in an AppDomain of its own so that every call crosses the TCP channel.
		/// </summary>
		public class Client : MarshalByRefObject {
			/// <summary>
			/// Set by Connect; every other member reads it through Node or GraphStateFlags.
			/// </summary>
			GraphService graph;

			public string Connect(string url) {
				// Channels are registered per AppDomain, so the client domain needs its own client
				// channel before it can reach the server's URL.
				ChannelServices.RegisterChannel(new TcpClientChannel(), false);
				var runtime = ((SoltaNorsServer)Activator.GetObject(typeof(SoltaNorsServer), url)).Runtime;
				// Single throws unless the served runtime holds exactly one graph.
				graph = runtime.Graphs.Single();
				// Packs the proxy check, runtime name, graph count and graph name into one string,
				// e.g. "True <name> 1 remote", so the test checks them in one assertion.
				return RemotingServices.IsTransparentProxy(graph) + " " + runtime.Name + " " + runtime.CountGraphs + " " + graph.Name;
			}

			NodeService Node(int id) { return graph.Nodes.Single(n => n.Id == id); }
			public int[] Nodes() { return graph.Nodes.Select(n => n.Id).ToArray(); }
			public string[] InPorts(int node) { return Node(node).InPorts.Select(p => p.Name).ToArray(); }
			public RemoteTokenState ReadCopy(int node, string port) { return Node(node).InPorts.Single(p => p.Name == port).ReadCopy.State; }
			/// <summary>
			/// Single throws unless the node has exactly one out-port; the returned count tells how
			/// many in-ports the fired value went to.
			/// </summary>
			public int Fire(int node) { var port = Node(node).OutPorts.Single(); port.Fire(); return port.ConnectionCount; }
			public void Activate(int node) { Node(node).Activate(); }
			public RemoteTokenState Flag(string name) { return graph.GraphStateFlags[name]; }
			public void Command(int node, string command) { Node(node).OnCommand(command); }
		}

		static INode AddNode(Runtime runtime, IGraph graph, Type type) {
			var node = runtime.NodeFactory.LoadNode(type);
			node.OnInitPortDefaults();
			graph.Children.Add(node);
			return node;
		}

		/// <summary>
		/// A client reaches a runtime through SoltaNorsServer over a TCP channel on localhost: its
		/// graphs, nodes and ports, a port's value, firing an out-port, activating a node, a command.
		/// </summary>
		[Fact]
		public void AClientWorksTheRuntimeOverTcp() {
			var ws = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "soltanor-remoting-ws")).FullName;
			// ApplicationBase is the test assembly's folder so the new domain can load Client's
			// assembly for CreateInstanceAndUnwrap.
			var domain = AppDomain.CreateDomain("client", null, new AppDomainSetup {
				ApplicationBase = Path.GetDirectoryName(new Uri(typeof(Client).Assembly.CodeBase).LocalPath) });
			var channel = new TcpChannel(new Hashtable { ["port"] = 0, ["machineName"] = "localhost" }, null, null);
			ChannelServices.RegisterChannel(channel, false);
			try {
				using (var runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, ws), MessageBus.DefaultInstance)) {
					var graph = new Graph { Name = "remote" };
					runtime.Children.Add(graph);
					var flag = (NFlag)AddNode(runtime, graph, typeof(NFlag));
					var sub = (NSubGraph)AddNode(runtime, graph, typeof(NSubGraph));
					// An extra out-port on the sub-graph node, connected to the flag's in-port and
					// given a value, which the client fires later.
					var value = new OutPort(sub, "value", typeof(string));
					value.Connect((InPort)flag["flag"], typeof(string));
					value.UpdateToken("on");
					var opened = false;
					sub.Open += (s, e) => opened = true;
					var died = new ManualResetEvent(false);
					graph.Death += (s, e) => died.Set();

					// The runtime is handed to the server before the service type is registered
					// under the name the URL below ends in.
					SoltaNorsServer.InitServer(null, runtime);
					RemotingConfiguration.RegisterWellKnownServiceType(typeof(SoltaNorsServer), "SoltaNors", WellKnownObjectMode.Singleton);
					var url = ((ChannelDataStore)channel.ChannelData).ChannelUris[0] + "/SoltaNors";
					Assert.StartsWith("tcp://localhost:", url);
					var client = (Client)domain.CreateInstanceAndUnwrap(typeof(Client).Assembly.FullName, typeof(Client).FullName);

					Assert.Equal("True " + runtime.Name + " 1 remote", client.Connect(url));
					// Ids are sorted because the order in which the service lists nodes is not
					// asserted.
					Assert.Equal(new[] { flag.Id, sub.Id }, client.Nodes().OrderBy(i => i));
					Assert.Equal(new[] { "name", "flag" }, client.InPorts(flag.Id));
					Assert.Equal(RemoteTokenState.NotSet, client.ReadCopy(flag.Id, "flag"));

					// One connection, the flag's in-port, which now reads Valid.
					Assert.Equal(1, client.Fire(sub.Id));
					Assert.Equal(RemoteTokenState.Valid, client.ReadCopy(flag.Id, "flag"));

					client.Activate(flag.Id);
					// Waits on the graph's Death event, set up above, for at most ten seconds.
					Assert.True(died.WaitOne(10000), "the activated node did not finish");
					Assert.Equal(RemoteTokenState.Valid, client.Flag(flag.FlagName));

					client.Command(sub.Id, "open");
					// The command crossed the channel and raised the sub-graph's Open event.
					Assert.True(opened);
				}
			} finally {
				ChannelServices.UnregisterChannel(channel);
				AppDomain.Unload(domain);
			}
		}
	}
}
