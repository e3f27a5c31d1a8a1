using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Objects;
using SoltaNor.Ext.Visual;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>A type whose fields, static property and static event the object nodes reach.</summary>
	public class ObjectsProbe {
		public int Count;
		public static string Label;
		public static int Level { get; set; }
		public static event EventHandler Pinged;
		/// <summary>Raises Pinged; gives the number of handlers reached.</summary>
		public static int Ping() {
			if (Pinged == null) return 0;
			Pinged(null, EventArgs.Empty);
			return Pinged.GetInvocationList().Length;
		}
	}

	/// <summary>
	/// .NET members as nodes (bin/nodelibs/SoltaNor.Lib.Objects): the runtime loads the library, whose
	/// descriptor registers the node creators; nodes come from ObjectMemberNodeFactory as the object
	/// library's drag and an out-port's member menu make them.
	/// </summary>
	[Collection("ObjectNodeRegistry")]
	public class ObjectsTests {
		readonly Runtime runtime;
		readonly Graph graph = new Graph();

		public ObjectsTests() {
			BinFolder.Init();
			runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, null), MessageBus.DefaultInstance);
			runtime.ThreadManager.UseMultiThreading = false;
			runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
			graph.AttachExtension(new GraphVisualization(new PaintSettings()));
			runtime.Children.Add(graph);
		}

		/// <summary>A member dragged from the object library and dropped on the canvas.</summary>
		INode Drop(MemberInfo member) {
			INode node = null;
			var data = new DataObject(DataFormats.StringFormat, DragAndDropHelper.StartDragAndDrop(new ObjectMemberNodeFactory(member)));
			DragAndDropHelper.EndDragAndDrop(data, (n, info) => node = n, null);
			return Add(node);
		}

		/// <summary>A member whose drop offers several interactions: the one chosen from the menu.</summary>
		INode Drop(MemberInfo member, string caption) {
			var factory = new ObjectMemberNodeFactory(member);
			return Add(factory.CreateNode(factory.GetVariations().Single(v => v.Caption == caption)));
		}

		/// <summary>The node added to the graph as the editor adds a dropped one.</summary>
		INode Add(INode node) {
			node.OnInitPortDefaults();
			graph.Children.Add(node);
			if (node.IsActivationRequired) node.Activate();
			return node;
		}

		/// <summary>The node's "work" command, as a double click gives it.</summary>
		static INode Run(INode node) {
			node.OnDefaultCommand();
			return node;
		}

		/// <summary>A member picked from an out-port's member menu: the new node is wired to the port.</summary>
		INode Pick(OutPort from, MemberInfo member, string caption = null) {
			INode node = caption == null ? Drop(member) : Drop(member, caption);
			var inp = (InPort)node["instance"];
			Type type;
			Assert.True(from.IsConnectableTo(inp, out type));
			from.Connect(inp, type);
			return node;
		}

		static void Set(INode n, string inPort, object value) {
			((InPort)n[inPort]).UpdateToken(new Token(value));
			n.Activate();
		}

		static object Out(INode n, string outPort) {
			return ((Port)n[outPort]).ReadCopy.Value;
		}

		[Fact]
		public void ConstructorMakesAnObjectAndAMethodPickedFromItsPortIsCalledOnIt() {
			INode ctor = Drop(typeof(StringBuilder).GetConstructor(new[] { typeof(string) }));
			Assert.Equal("NConstructor", ctor.GetType().Name);
			var port = (OutPort)ctor["instance"];
			// The port's member menu lists the instance methods of the type the port carries.
			INode call = Pick(port, ClrTools.GetMethods(port.SupportedType, false).Single(m => m.Name == "ToString" && m.GetParameters().Length == 2));
			Assert.Equal("NMethod", call.GetType().Name);
			Set(call, "in_startIndex", 1);
			Set(call, "in_length", 2);

			Set(ctor, "in_value", "abc");

			Assert.Equal("abc", Out(ctor, "instance").ToString());
			Assert.Equal("bc", Out(call, "return"));
		}

		[Fact]
		public void MethodsGiveTheirResultAndTheirRefAndOutParameters() {
			INode parse = Drop(typeof(int).GetMethod("TryParse", new[] { typeof(string), typeof(int).MakeByRefType() }));
			Set(parse, "in_s", "42");
			Assert.Equal(true, Out(parse, "return"));
			Assert.Equal(42, Out(parse, "out_02"));

			INode add = Drop(typeof(Interlocked).GetMethod("Add", new[] { typeof(int).MakeByRefType(), typeof(int) }));
			Set(add, "in_value", 3);
			Set(add, "in_location1", 4);
			Assert.Equal(7, Out(add, "return"));
			Assert.Equal(7, Out(add, "out_location1"));

			INode lookup = Drop(typeof(Dictionary<string, int>).GetMethod("TryGetValue"));
			Set(lookup, "in_key", "b");
			Set(lookup, "instance", new Dictionary<string, int> { { "a", 1 }, { "b", 2 } });
			Assert.Equal(true, Out(lookup, "return"));
			Assert.Equal(2, Out(lookup, "out_02"));

			INode enter = Drop(typeof(Monitor).GetMethod("TryEnter", new[] { typeof(object), typeof(bool).MakeByRefType() }));
			Set(enter, "in_lockTaken", false);
			Set(enter, "in_obj", new object());
			Assert.Equal(true, Out(enter, "out_lockTaken"));
			// A void method that throws (lockTaken must come in false) leaves its ref parameter not set.
			Set(enter, "in_lockTaken", true);
			Assert.Equal(TokenState.NotSet, ((Port)enter["out_lockTaken"]).ReadCopy.State);
		}

		[Fact]
		public void PropertiesAreReadAndSet() {
			var text = new StringBuilder("abc");
			PropertyInfo length = typeof(StringBuilder).GetProperty("Length");
			INode set = Drop(length, "Eigenschaft schreiben"), get = Drop(length, "Eigenschaft lesen");
			Set(set, "value", 1);
			Set(set, "instance", text);
			Assert.Equal("a", text.ToString());
			Set(get, "instance", text);
			Assert.Equal(1, Out(get, "value"));

			// A component is not thread-safe: its property nodes run synchronously.
			Assert.Equal(Parallelizing.Synchron, ((Node)Drop(typeof(System.Windows.Forms.Timer).GetProperty("Interval"), "Eigenschaft schreiben")).Parallelizing);

			PropertyInfo level = typeof(ObjectsProbe).GetProperty("Level");
			Set(Drop(level, "Statische Eigenschaft schreiben"), "value", 5);
			Assert.Equal(5, ObjectsProbe.Level);
			Assert.Equal(5, Out(Run(Drop(level, "Statische Eigenschaft lesen")), "value"));
		}

		[Fact]
		public void FieldsAreReadAndWritten() {
			var probe = new ObjectsProbe();
			FieldInfo count = typeof(ObjectsProbe).GetField("Count");
			INode write = Drop(count, "Feld schreiben"), read = Drop(count, "Feld lesen");
			Set(write, "value", 3);
			Set(write, "instance", probe);
			Assert.Equal(3, probe.Count);
			Set(read, "instance", probe);
			Assert.Equal(3, Out(read, "value"));

			FieldInfo label = typeof(ObjectsProbe).GetField("Label");
			Set(Drop(label, "Statisches Feld schreiben"), "value", "on");
			Assert.Equal("on", ObjectsProbe.Label);
			Assert.Equal("on", Out(Run(Drop(label, "Statisches Feld lesen")), "value"));
			Assert.Equal(string.Empty, Out(Run(Drop(typeof(string).GetField("Empty"))), "value"));
		}

		[Fact]
		public void AnEventOfAnObjectAndAStaticEventFireTheEventNode() {
			var component = new Component();
			INode disposed = Drop(typeof(Component).GetEvent("Disposed"));
			var fired = new List<object>();
			((Port)disposed["triggerOut"]).TokenUpdate += (p, t) => { if (t.State == TokenState.Valid) fired.Add(t.Value); };
			Set(disposed, "instance", component);
			Assert.Empty(fired);
			component.Dispose();
			Assert.Equal(new object[] { ControlTrigger.Instance }, fired);
			Assert.Same(component, Out(disposed, "sender"));

			INode pinged = Drop(typeof(ObjectsProbe).GetEvent("Pinged"));
			Assert.Equal("NEvent", pinged.GetType().Name);
			Assert.Equal(1, ObjectsProbe.Ping());
			Assert.Same(EventArgs.Empty, Out(pinged, "eventArgs"));
			Assert.Same(ControlTrigger.Instance, Out(pinged, "triggerOut"));
			// A disposed node (its document closed) no longer listens.
			pinged.Dispose();
			Assert.Equal(0, ObjectsProbe.Ping());

			// An event with its own handler type; another event chosen in the panel takes over on the same instance.
			var list = new BindingList<StringBuilder>();
			INode changed = Drop(typeof(BindingList<StringBuilder>).GetEvent("ListChanged"));
			Set(changed, "instance", list);
			list.Add(new StringBuilder());
			Assert.IsType<ListChangedEventArgs>(Out(changed, "eventArgs"));
			changed.GetType().GetProperty("EventInfo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(changed, typeof(BindingList<StringBuilder>).GetEvent("AddingNew"));
			Set(changed, "instance", list);
			list.AddNew();
			Assert.IsType<AddingNewEventArgs>(Out(changed, "eventArgs"));
		}

		[Fact]
		public void CSharpCodeCompilesAndRunsAndShowsTheCompilerErrorInItsPanel() {
			var code = (NCode)runtime.NodeFactory.LoadNode("SoltaNor.Lib.Objects.NCSharpCode");
			Add(code);
			code.CodeSource = code.CodeSource;
			Set(code, "in_a", 2);
			Set(code, "in_b", 3);
			Assert.Equal(5, Out(code, "result"));

			var panel = new CodeControlPanel();
			code.CodeSource = "static class SoftNode { static public int Work(int a) { return a +; } }";
			panel.Node = code;
			Assert.Contains("CS1525", panel.Controls.OfType<TextBox>().Single(t => t.ReadOnly).Text);
			// The last method that compiled still runs.
			Set(code, "in_a", 4);
			Assert.Equal(7, Out(code, "result"));
			// A warning (an unused variable) does not keep the code from running.
			code.CodeSource = "static class SoftNode { static public int Work(int a, int b) { int unused; return a * b; } }";
			Set(code, "in_b", 3);
			Set(code, "in_a", 5);
			Assert.Equal(15, Out(code, "result"));
		}
	}
}
