/*
 * Tests the cockpit and object-member extensions directly, without the node library's controls.
 * TextExtension is a string cockpit extension with no control, and CockpitSourceNode wraps it into
 * a node. NewRuntime builds a runtime with its own message bus and a graph holding the given
 * nodes. Nodes work on other threads here, so the tests wait on ExtSink.Arrived or on their own
 * events with timeouts rather than reading results at once. The last test registers a creator in
 * the shared ObjectNodeRegistry, which is why the class joins the "ObjectNodeRegistry" collection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using SoltaNor.Core;
using SoltaNor.Ext.Cockpit;
using SoltaNor.Ext.Objects;
using SoltaNor.Persistence;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>A node recording each valid value that arrives at its in-port.</summary>
	class ExtSink : Node {
		/// <summary>
		/// The single in-port named "in"; other nodes connect their out-ports to it.
		/// </summary>
		public readonly InPort In;
		/// <summary>
		/// Work may run on a graph thread while a test reads, so additions are made under a lock on
		/// the list.
		/// </summary>
		public readonly List<object> Values = new List<object>();
		/// <summary>
		/// Set once per recorded value; being auto-reset, each WaitOne consumes one arrival.
		/// </summary>
		public readonly AutoResetEvent Arrived = new AutoResetEvent(false);
		public ExtSink() { In = new InPort(this, "in"); }
		public override void Work() {
			// Only a token that is new and valid is recorded, so repeated activations with the
			// same token and invalid tokens leave Values unchanged.
			if (In.IsCurrentTokenNew && In.CurrentToken.State == TokenState.Valid) { lock (Values) Values.Add(In.CurrentToken.Value); Arrived.Set(); }
		}
	}

	// The object node registry is shared with ObjectsTests (SoltaNor.Lib.Objects registers its creators there).
	[Collection("ObjectNodeRegistry")]
	public class ExtTests {
		/// <summary>
		/// Returns no control, which is enough for tests that only use the extension's values and
		/// properties.
		/// </summary>
		class TextExtension : TypedCockpitExtension<string> {
			public override BaseCockpitControl CockpitControl { get { return null; } }
		}

		static Runtime NewRuntime(out IGraph graph, params INode[] nodes) {
			// Each runtime gets its own named message bus; the caller disposes the runtime, as the
			// using blocks do.
			var runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, null), new MessageBus("ext-tests"));
			graph = new Graph();
			runtime.Children.Add(graph);
			foreach (var n in nodes) graph.Children.Add(n);
			return runtime;
		}

		/// <summary>
		/// Throws an invalid cast if the node is not a CockpitNode.
		/// </summary>
		static OutPort ValuePort(INode node) { return (OutPort)((CockpitNode)node)["value"]; }

		[Fact]
		public void CockpitSourceNodeSendsEachPublishedValueToTheConnectedNode() {
			var ext = new TextExtension();
			var source = new CockpitSourceNode<string>(ext);
			var sink = new ExtSink();
			// Connected before the graph runs, so the connection's own activation of the sink is over.
			Assert.True(ValuePort(source).TryConnect(sink.In));
			IGraph graph;
			using (NewRuntime(out graph, source, sink)) {
				ext.UpdateValue("hello");
				// The five second timeout only bounds a failing run; a passing run returns as soon
				// as the value arrives.
				Assert.True(sink.Arrived.WaitOne(5000));
				Assert.Equal("hello", sink.Values[0]);

				// With AutoPublish off a change stays in the extension until it is published.
				ext.AutoPublish.Value = false;
				ext.UpdateValue("quiet");
				// 500 ms without an arrival is taken as proof that the unpublished value stayed in
				// the extension.
				Assert.False(sink.Arrived.WaitOne(500));
				ext.AutoPublish.Value = true;
				ext.UpdateValue("loud");
				Assert.True(sink.Arrived.WaitOne(5000));
				// Switching AutoPublish back on did not send the held "quiet" value; only values
				// updated while it is on go out.
				Assert.Equal(new object[] { "hello", "loud" }, sink.Values.ToArray());
			}
		}

		[Fact]
		public void ValueArrivingAtAPropertyInPortUpdatesTheProperty() {
			var namer = new TextExtension();
			var ext = new TextExtension();
			var target = new CockpitSourceNode<string>(ext);
			int connectionChanges = 0;
			// Counts every change of the Name property's connection state, so a duplicate
			// notification would show as a count above 1.
			ext.Name.IsInPortConnectedChanged += (s, e) => connectionChanges++;
			var renamed = new ManualResetEvent(false);
			ext.Name.ValueChanged += (s, e) => renamed.Set();
			IGraph graph;
			using (NewRuntime(out graph, new CockpitSourceNode<string>(namer), target)) {
				Assert.False(ext.Name.IsInPortConnected);
				Assert.True(ValuePort(namer.Node).TryConnect(ext.Name.PropertyInPort));
				Assert.True(ext.Name.IsInPortConnected);
				// Connecting raised exactly one connection change.
				Assert.Equal(1, connectionChanges);

				namer.UpdateValue("Pressure");
				Assert.True(renamed.WaitOne(5000));
				// The value reaches Name through the property in-port on another thread; the event
				// set by ValueChanged is waited on before reading.
				Assert.Equal("Pressure", ext.Name.Value);
			}
		}

		[Fact]
		public void CockpitPropertiesAreStoredAndRestoredByName() {
			var ext = new TextExtension();
			ext.Name.Value = "Speed";
			ext.AutoPublish.Value = false;
			var pw = new XmlPropertyWriter();
			ext.OnStore(pw);

			var restored = new TextExtension();
			// A fresh extension starts with AutoPublish on, so reading false after restore proves
			// the stored value was applied.
			Assert.True(restored.AutoPublish.Value);
			// Properties are matched by name when read back, so the reader only needs the writer's
			// property list.
			restored.OnRestore(new XmlPropertyReader(pw.Properties));
			Assert.Equal("Speed", restored.Name.Value);
			Assert.False(restored.AutoPublish.Value);
		}

		[Fact]
		public void MemberFactoryOffersTheMembersInteractionsAndCreatesTheRegisteredNode() {
			Func<MemberInfo, string> captions = m => {
				var list = new List<string>();
				// Each variation is one way to use the member, and its caption is what the factory
				// offers for it.
				foreach (var v in new ObjectMemberNodeFactory(m).GetVariations()) list.Add(v.Caption);
				return string.Join(", ", list);
			};
			Assert.Equal("Statisches Feld lesen", captions(typeof(string).GetField("Empty")));
			Assert.Equal("Eigenschaft lesen, Eigenschaft schreiben", captions(typeof(List<int>).GetProperty("Capacity")));
			Assert.Equal("Konstruktor", captions(typeof(Version).GetConstructor(Type.EmptyTypes)));
			Assert.Equal("Methode aufrufen", captions(typeof(object).GetMethod("ToString")));

			EventInfo cancelKey = typeof(Console).GetEvent("CancelKeyPress");
			var factory = new ObjectMemberNodeFactory(cancelKey);
			// A static event offers at least one variation; the first is used to create the node.
			var variation = new List<CustomNodeFactoryVariation>(factory.GetVariations())[0];

			MemberInfo given = null;
			INode announced = null;
			// Registering a creator for static events makes CreateNode call it with the event's
			// MemberInfo. The ExtSink returned stands for the created node.
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticEvent, m => { given = m; return new ExtSink(); });
			factory.NodeCreated += (s, e) => announced = e.Node;
			INode node = factory.CreateNode(variation);
			Assert.IsType<ExtSink>(node);
			Assert.Same(cancelKey, given);
			// NodeCreated carries the very node that CreateNode returned.
			Assert.Same(node, announced);
		}
	}
}
