/*
 * Checks the cockpit nodes end to end: each test loads nodes from the node library into one graph,
 * and a shown form's CockpitPanel displays their controls. Add wires every cockpit node's "value"
 * out-port to an ExtSink and hands the graph to the panel again. Tests then either change a
 * control and read what reached the sink, or send tokens to property in-ports and read the
 * controls back. Part finds a named child control through the node's CockpitExtension. Threading
 * is switched off, so a control change or a Send has already reached the sink or the control by
 * the next line. Two tests store the graph to XML, restore it and point the panel at the restored
 * copy.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Cockpit;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>The cockpit nodes of bin/nodelibs/SoltaNor.Lib.Cockpit, their extensions and their controls in a shown cockpit view.</summary>
	public class CockpitTests : IDisposable {
		/// <summary>
		/// Built per test instance over the bin folder, and disposed in Dispose after the form.
		/// </summary>
		readonly Runtime runtime;
		readonly Graph graph = new Graph();
		/// <summary>
		/// The panel fills this client area, so the form's 260 by 600 size is the room the stacked
		/// cockpit controls are laid out in.
		/// </summary>
		readonly Form form = new Form { ClientSize = new System.Drawing.Size(260, 600) };
		readonly CockpitPanel panel = new CockpitPanel { Dock = DockStyle.Fill };

		public CockpitTests() {
			BinFolder.Init();
			// BinFolder.Init runs first because the configuration is built from BinFolder.Path.
			runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, null), MessageBus.DefaultInstance);
			// With multithreading off, a node's work happens inside the call that triggered it,
			// which is what lets each assertion read results straight after a control change or
			// Send.
			runtime.ThreadManager.UseMultiThreading = false;
			// Loads every node type found in the bin folder, so LoadNode can find the
			// SoltaNor.Lib.Cockpit types by name.
			runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
			runtime.Children.Add(graph);
			form.Controls.Add(panel);
			// The form is shown so the controls get handles and layout; the position check in the
			// first test depends on that.
			form.Show();
		}

		public void Dispose() {
			form.Dispose();
			runtime.Dispose();
		}

		/// <summary>A cockpit node, added as the editor adds a dropped one, with a node receiving its value.</summary>
		INode Add(string type, out ExtSink sink) {
			INode n = runtime.NodeFactory.LoadNode("SoltaNor.Lib.Cockpit." + type);
			// Gives the new node's ports their default values before it joins the graph.
			n.OnInitPortDefaults();
			graph.Children.Add(n);
			sink = new ExtSink();
			// TryConnect must succeed; a false here means the node's "value" port and the sink's
			// in-port were refused as a pair.
			Assert.True(((OutPort)n["value"]).TryConnect(sink.In));
			graph.Children.Add(sink);
			// The panel is assigned again after each addition so it also shows the node just
			// added. The first test relies on the panel then holding one control per node, in the
			// order the nodes were added.
			panel.Graph = graph;
			return n;
		}

		/// <summary>
		/// Fails with an invalid cast if the node carries no cockpit extension.
		/// </summary>
		static CockpitExtension Ext(INode n) { return (CockpitExtension)n.GetExtension(CockpitExtension.EXT_ID); }

		/// <summary>
		/// Searches the whole control tree, including nested children, and takes the first match;
		/// it throws if no control has that name.
		/// </summary>
		static T Part<T>(INode n, string name) where T : Control { return (T)Ext(n).CockpitControl.Controls.Find(name, true)[0]; }

		static string Caption(INode n) { return Part<Label>(n, "lblCaption").Text; }

		/// <summary>A token arriving at a property in-port of the node.</summary>
		static void Send(INode n, string inPort, object value) {
			((InPort)n[inPort]).UpdateToken(new Token(value));
			// Updating the token alone does not run the node; Activate makes it handle the new
			// input, which then reaches its extension's property.
			n.Activate();
		}

		[Fact]
		public void EachNodeShowsItsControlWithItsCaptionInTheCockpitView() {
			var types = new[] { "NTrigger", "NDirectory", "NFile", "NNumeric", "NBoolean", "NString" };
			ExtSink sink;
			var nodes = types.Select(t => Add(t, out sink)).ToArray();
			// TypeCaption is the resource caption of the node type, independent of the caption
			// shown on the control.
			Assert.Equal(new[] { "Trigger", "Directory", "File", "Numeric Value", "Boolean", "Text" }, nodes.Select(n => n.TypeCaption));
			Assert.Equal(nodes.Select(n => Ext(n).CockpitControl), panel.Controls.Cast<Control>());
			// Consecutive controls are stacked with a 6 pixel gap: the second one's Top is the
			// first one's Bottom plus 6.
			Assert.Equal(panel.Controls[0].Bottom + 6, panel.Controls[1].Top);
			// The caption label shows the extension's Name property.
			Assert.All(nodes, n => Assert.Equal(Ext(n).Name.Value, Caption(n)));
		}

		[Fact]
		public void ChangingAControlSendsTheValueOutOfTheNode() {
			ExtSink sink;
			// A trigger button sends the ControlTrigger singleton, and sends exactly one value per
			// click.
			Part<Button>(Add("NTrigger", out sink), "btnTrigger").PerformClick();
			Assert.Same(ControlTrigger.Instance, sink.Values.Single());

			Part<TrackBar>(Add("NNumeric", out sink), "trackBar").Value = 40;
			Assert.Equal(40.0, sink.Values.Last());

			Part<CheckBox>(Add("NBoolean", out sink), "chkValue").Checked = true;
			Assert.Equal(true, sink.Values.Last());

			Part<TextBox>(Add("NString", out sink), "txtValue").Text = "abc";
			Assert.Equal("abc", sink.Values.Last());

			// The trailing separator is removed so the string can be compared with
			// DirectoryInfo.FullName, which has none for a path given without one.
			string dir = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
			Part<TextBox>(Add("NDirectory", out sink), "txtPath").Text = dir;
			// The directory node turns the typed path into a DirectoryInfo, and the file node
			// below turns it into a FileInfo.
			Assert.Equal(dir, ((DirectoryInfo)sink.Values.Last()).FullName);

			string file = Path.Combine(dir, "cockpit.txt");
			Part<TextBox>(Add("NFile", out sink), "txtPath").Text = file;
			Assert.Equal(file, ((FileInfo)sink.Values.Last()).FullName);
		}

		[Fact]
		public void ValuesArrivingAtPropertyInPortsUpdateTheControls() {
			ExtSink sink;
			INode numeric = Add("NNumeric", out sink);
			// The double 50.0 sent to "max" ends up as the integer maximum 50 of the track bar.
			Send(numeric, "max", 50.0);
			Assert.Equal(50, Part<TrackBar>(numeric, "trackBar").Maximum);
			Send(numeric, "name", "Speed");
			Assert.Equal("Speed", Caption(numeric));

			INode text = Add("NString", out sink);
			Send(text, "multiline", true);
			// Several property tokens can be sent one after another; each is applied as it
			// arrives.
			Send(text, "maxLength", 3);
			Assert.True(Part<TextBox>(text, "txtValue").Multiline);
			Assert.Equal(3, Part<TextBox>(text, "txtValue").MaxLength);
		}

		[Fact]
		public void SettingsAreStoredWithTheGraphAndRestoredOnLoad() {
			ExtSink sink;
			INode numeric = Add("NNumeric", out sink);
			Send(numeric, "max", 50.0);
			Part<TrackBar>(numeric, "trackBar").Value = 40;
			INode text = Add("NString", out sink);
			Send(text, "multiline", true);
			Part<TextBox>(text, "txtValue").Text = "abc";
			INode check = Add("NBoolean", out sink);
			// AutoPublish is switched off before the value is checked, so the store must keep both
			// the unpublished value and the switch itself.
			Part<CheckBox>(check, "chkAutoPublish").Checked = false;
			Part<CheckBox>(check, "chkValue").Checked = true;

			string file = Path.Combine(Path.GetTempPath(), "soltanor-cockpit.xml");
			new XmlGraphStorage(runtime, file).Store(graph);
			IGraph loaded = new XmlGraphStorage(runtime, file).Restore();
			// The panel now shows the restored nodes' controls, which Part looks up through their
			// own extensions.
			panel.Graph = loaded;
			// The restored nodes come back in the order they were added: numeric, text, boolean.
			// The sinks carry no cockpit extension and are filtered out.
			INode[] nodes = loaded.Children.Where(n => n.HasExtension(CockpitExtension.EXT_ID)).ToArray();
			Assert.Equal(3, nodes.Length);
			Assert.Equal(40, Part<TrackBar>(nodes[0], "trackBar").Value);
			Assert.Equal(50, Part<TrackBar>(nodes[0], "trackBar").Maximum);
			Assert.Equal("abc", Part<TextBox>(nodes[1], "txtValue").Text);
			Assert.True(Part<TextBox>(nodes[1], "txtValue").Multiline);
			Assert.True(Part<CheckBox>(nodes[2], "chkValue").Checked);
			Assert.False(Part<CheckBox>(nodes[2], "chkAutoPublish").Checked);
		}

		[Fact]
		public void ANumberBoxAtItsMaximumIsRestoredAtItsMaximum() {
			ExtSink sink;
			INode numeric = Add("NNumeric", out sink);
			// The style enum type is only known through the port, so it is read from the port's
			// first supported type; "Textbox" swaps the track bar for the number box.
			Send(numeric, "style", Enum.Parse(((InPort)numeric["style"]).SupportedTypes[0], "Textbox"));
			Send(numeric, "min", 10.0);
			Send(numeric, "max", 30.0);
			// The value is set to the maximum itself, which is the boundary case this test checks
			// on restore.
			Part<NumericUpDown>(numeric, "numUpDown").Value = 30;

			string file = Path.Combine(Path.GetTempPath(), "soltanor-numeric.xml");
			new XmlGraphStorage(runtime, file).Store(graph);
			IGraph loaded = new XmlGraphStorage(runtime, file).Restore();
			panel.Graph = loaded;
			INode node = loaded.Children.Single(n => n.HasExtension(CockpitExtension.EXT_ID));
			// After restore the box must still show 30, and the node's value port must also hold
			// 30.0. Both have to come back, not only the control.
			Assert.Equal(30m, Part<NumericUpDown>(node, "numUpDown").Value);
			Assert.Equal(30.0, ((Port)node["value"]).ReadCopy.Value);
		}

		[Fact]
		public void WrongEntriesAreCaughtByTheControls() {
			ExtSink sink;
			INode numeric = Add("NNumeric", out sink);
			Type style = ((InPort)numeric["style"]).SupportedTypes[0];
			Send(numeric, "style", Enum.Parse(style, "Textbox"));
			var box = Part<NumericUpDown>(numeric, "numUpDown");
			// 500 lies above the box's default range, so the control clamps it to 100, and 100.0
			// is what leaves the node.
			box.Text = "500";
			Assert.Equal(100m, box.Value);
			Assert.Equal(100.0, sink.Values.Last());

			INode file = Add("NFile", out sink);
			// A relative name is still turned into a FileInfo rather than rejected.
			Part<TextBox>(file, "txtPath").Text = "cockpit.txt";
			Assert.IsType<FileInfo>(sink.Values.Last());
			Part<TextBox>(file, "txtPath").Text = "";
			// An empty path gives a null value on the port instead of a FileInfo.
			Assert.Null(((Port)file["value"]).ReadCopy.Value);
		}
	}
}
