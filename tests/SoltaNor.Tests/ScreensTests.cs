/*
 * Tests the editor's screens against one runtime per test, built from the bin folder with every
 * node library registered and disposed through IDisposable. Tests that need the main window go
 * through StartEditor, which builds a GUICore and shows a MainForm. Other tests create panels,
 * dialogs or a TestBench directly. Pump lets Windows Forms messages run while a test waits for
 * something that happens later, such as a log row, a timer sample or an external editor process.
 * Texts gathers every text in a control tree. NBroken and NSlow are node types that exist only for
 * the test bench cases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using de.torriren.shell;
using SoltaNor.Core;
using SoltaNor.Core.Nodes;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;
using SoltaNor.Shell;
using SoltaNor.Test;
using SoltaNor.WinApp;
using SoltaNor.WinApp.PropertyWrapper;
using SoltaNor.WinApp.Views;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>
	/// The editor's other screens, each through its own classes as the editor joins them, on the
	/// runtime of bin/ (its help folder, its node libraries).
	/// </summary>
	public class ScreensTests : IDisposable {
		/// <summary>
		/// xUnit makes one class instance per test, so each test gets a fresh runtime, which
		/// Dispose releases.
		/// </summary>
		readonly Runtime runtime;

		public ScreensTests() {
			BinFolder.Init();
			runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, null), MessageBus.DefaultInstance);
			runtime.ThreadManager.UseMultiThreading = false;
			runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
		}

		public void Dispose() {
			runtime.Dispose();
		}

		/// <summary>The editor's main window on its GUICore, as the program starts it.</summary>
		GUICore StartEditor(out Form main, IPropertyStorage ps = null, Dictionary<string, object> assets = null, string file = null) {
			// Missing property storage and assets default to empty ones, so callers pass only what
			// a test varies.
			var core = new GUICore(runtime, ps ?? new XmlPropertyStorage(), assets ?? new Dictionary<string, object>());
			main = new MainForm(core) { StartupFile = file };
			main.Show();
			return core;
		}

		/// <summary>Runs the message loop until the condition holds or the time is up.</summary>
		static bool Pump(Func<bool> done, int ms = 5000) {
			// The condition is checked before each 10 ms pass and once more at the end, so a
			// condition that turns true on the last pass still counts; with ms 1500 the loop runs
			// at most about 150 passes.
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return done();
		}

		static IEnumerable<string> Texts(Control c) {
			// Depth first: the control's own text, then each child's texts recursively, so nested
			// labels and text boxes are all searched.
			return new[] { c.Text }.Concat(c.Controls.Cast<Control>().SelectMany(Texts));
		}

		/// <summary>A node type whose constructor throws, for the test bench.</summary>
		public class NBroken : Node {
			public NBroken() {
				// Throws in the constructor so the bench's instance-creation test reports an error
				// for this type.
				throw new InvalidOperationException("broken");
			}

			public override void Work() {
			}
		}

		/// <summary>A node type whose work takes a while, for the test bench.</summary>
		public class NSlow : Node {
			/// <summary>
			/// Static and never reset, so it stays true once any NSlow has finished its work.
			/// </summary>
			public static bool WorkDone;

			public override void Work() {
				Thread.Sleep(200);
				// Set only after the 200 ms sleep, so a test that ends before the work is done
				// still sees false.
				WorkDone = true;
			}
		}

		[Fact]
		public void HelpListsTheShippedContentAndAGeneratedNodePage() {
			// A unique temp folder keeps runs from seeing each other's help files.
			string dir = Path.Combine(Path.GetTempPath(), "help-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			string content = File.ReadAllText(Path.Combine(BinFolder.Path, "help", "nodes", "content.xml"));
			// Inserts an NFlag entry under the System group; the replaced text must match the
			// shipped file exactly, or nothing is inserted and Single below throws.
			File.WriteAllText(Path.Combine(dir, "content.xml"), content.Replace("<group caption=\"System\" description=\"index.html\"/>",
				"<group caption=\"System\" description=\"index.html\"><node>" + typeof(NFlag).FullName + "</node></group>"));
			new NodeHelpFileGenerator(typeof(NFlag)).WriteFile(Path.Combine(dir, typeof(NFlag).FullName + ".xml"));

			var reader = new HelpContentReader(dir);
			Assert.False(reader.Error);
			Assert.Equal(new[] { "Binary", "Logic", "Operators", "Trigonometry" },
				reader.Libraries.Single(l => l.Name == "SoltaNor.Lib").Groups.Single(g => g.Name == "Mathematics").Groups.Select(g => g.Name));
			// Libraries[0].Groups[0] is expected to be the edited System group, holding only the
			// inserted node.
			NodeDescriptor node = reader.Libraries[0].Groups[0].Nodes.Single();
			Assert.Equal(NodeInfoAttribute.FromNode(typeof(NFlag)).Caption, node.Name);
			Assert.Equal(typeof(NFlag).FullName + ".xml", node.File);
		}

		[Fact]
		public void StandaloneHelpListsTheFolderThatTheSettingsName() {
			string ws = Path.Combine(Path.GetTempPath(), "ws-" + Guid.NewGuid()), help = Path.Combine(ws, "myhelp");
			// The app subfolder's own folder, which the tree must show as the only child of its
			// second root node.
			Directory.CreateDirectory(Path.Combine(help, "app", "Eigene Seiten"));
			// HelpPath set and stored as the editor stores it on exit.
			var config = new DefaultConfiguration(BinFolder.Path, ws) { HelpPath = help };
			Directory.CreateDirectory(config.SettingsPath);
			var sm = new SettingsManager(config.SettingsPath);
			sm.RegisterGroup("runtime");
			config.OnStore(sm.GetWriter("runtime"));
			sm.WriteAllGroups();
			// As "-h -wsp <ws>" starts the help browser.
			typeof(Program).GetProperty("AppContext").SetValue(null, new SoltaNor.WinApp.ApplicationContext(new[] { "-h", "-sp", BinFolder.Path, "-wsp", ws }));
			using (var form = new HelpForm(new XmlPropertyStorage())) {
				TreeView tree = form.Controls[0].Controls.OfType<TreeView>().Single();
				Assert.Equal("Eigene Seiten", tree.Nodes[1].Nodes.Cast<TreeNode>().Single().Text);
			}
		}

		[Fact]
		public void TestBenchRunsTheDefaultTestsAndReportsAThrowingTypeAsError() {
			var events = new List<TestEventArgs>();
			using (var bench = new TestBench(BinFolder.Path, null, null)) {
				bench.TestMessage += (s, e) => events.Add(e);
				bench.AddDefaultTestCases();
				bench.Test(typeof(NFlag));
				bench.Test(typeof(NBroken));
			}
			// Every event for NFlag is informational; the only error comes from NBroken.
			Assert.All(events.Where(e => e.NodeType == typeof(NFlag)), e => Assert.Equal(TestEventTyp.Info, e.EventType));
			TestEventArgs error = events.Single(e => e.EventType == TestEventTyp.Error);
			Assert.Equal(typeof(NBroken), error.NodeType);
			Assert.Equal("Instanz erzeugen", error.TestName);
		}

		[Fact]
		public void TestBenchLivesThroughEveryRegisteredNodeTypeAndEndsEachActivationFirst() {
			var finished = new List<Type>();
			using (var form = new Form())
			using (var bench = new TestBench(BinFolder.Path, null, form)) {
				form.Show();
				// A slow node reports null if its test finished before its work.
				bench.TestFinished += (s, e) => finished.Add(e.NodeType != typeof(NSlow) || NSlow.WorkDone ? e.NodeType : null);
				bench.AddDefaultTestCases();
				var factory = new NodeFactory(bench.Runtime);
				// A separate factory on the bench's runtime collects the types to test, with NSlow
				// added to all registered ones.
				factory.RegisterAllAvailableNodes(new string[0], new string[0], true, true);
				factory.RegisterNode(typeof(NSlow));
				// In the order of the editor's test bench list; the Message loop: see README.
				Type[] types = factory.NodeTypeWrappers.OrderBy(t => t.ToString()).Select(t => t.Type).Where(t => t != typeof(SoltaNor.Lib.Basic.NAppMsgLoop)).ToArray();
				foreach (Type t in types)
					bench.Test(t);
				// Each type must report finished once, in test order, and NSlow only after its
				// work.
				Assert.Equal(types, finished);
			}
		}
	
		[Fact]
		public void LogListShowsBusMessagesAsTheyAreSent() {
			using (var bus = new MessageBus("log"))
			using (var form = new Form()) {
				var list = new LogList { Dock = DockStyle.Fill, MessageBus = bus };
				form.Controls.Add(list);
				form.Show();
				DataGridView grid = list.Controls.OfType<DataGridView>().Single();
				// The grid fills later, so Pump waits for the row; its fourth cell starts with the
				// message's first line.
				bus.SendError(1, "broken\nsecond line");
				Assert.True(Pump(() => grid.Rows.Count == 1));
				Assert.StartsWith("broken", (string)grid.Rows[0].Cells[3].FormattedValue);
			}
		}

		[Fact]
		public void InPortInfoShowsThePortsCurrentValue() {
			INode round = runtime.NodeFactory.LoadNode("SoltaNor.Lib.Mathematics.Operators.NRound");
			round.OnInitPortDefaults();
			((InPort)round["value"]).UpdateToken(new Token(2.5));
			var panel = new InPortInfoPanel();
			panel.ShowInPort((InPort)round["value"]);
			Assert.Contains("value", Texts(panel));
			Assert.Contains(2.5.ToString(), Texts(panel));
		}

		[Fact]
		public void PerformancePanelSamplesOnlyWhileActive() {
			using (var form = new Form()) {
				var panel = new CPUUsagePanel();
				form.Controls.Add(panel);
				form.Show();
				Label usage = panel.Controls.OfType<Label>().Single();
				panel.Active = true;
				// While active, the label fills with a line starting with "System:".
				Assert.True(Pump(() => usage.Text.StartsWith("System:")));
				panel.Active = false;
				usage.Text = "";
				// After deactivation the cleared label must stay empty for the whole 1.5 s.
				Assert.False(Pump(() => usage.Text != "", 1500));
			}
		}

		[Fact]
		public void SettingsChangedInTheDialogPersistAfterRestart() {
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid())).FullName;
			Form main;
			using (GUICore core = StartEditor(out main))
			using (main)
			using (var dlg = new SettingsDialog(core)) {
				TreeView tree = dlg.Controls.OfType<TreeView>().Single();
				((ThreadManagerWrapper)tree.Nodes[0].Nodes[2].Tag).UseMultiThreading = false;
				((PSWrapper)tree.Nodes[1].Tag).Info = Color.FromArgb(255, 0, 0);
				// Stored as the editor stores them on exit.
				var sm = new SettingsManager(dir);
				sm.RegisterGroup("runtime");
				sm.RegisterGroup("paintsettings");
				runtime.OnStore(sm.GetWriter("runtime"));
				core.PaintSettings.OnStore(sm.GetWriter("paintsettings"));
				sm.WriteAllGroups();
			}
			var sm2 = new SettingsManager(dir);
			sm2.RegisterGroup("runtime");
			sm2.RegisterGroup("paintsettings");
			sm2.ReadAllGroups();
			// A new runtime and new paint settings, restored from the same folder, take the place
			// of the restarted editor.
			using (var rt = new Runtime(new DefaultConfiguration(BinFolder.Path, null), MessageBus.DefaultInstance)) {
				rt.OnRestore(sm2.GetReader("runtime"));
				Assert.False(rt.ThreadManager.UseMultiThreading);
			}
			var ps = new PaintSettings();
			ps.OnRestore(sm2.GetReader("paintsettings"));
			// Compared as ARGB values, since Color equality also compares how a color was made.
			Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), ps.Info.ToArgb());
		}

		[Fact]
		public void NodeTypeInfoShowsTheReportAndEditsWithTheXmlEditorSetting() {
			string help = Path.Combine(Path.GetTempPath(), "help-" + Guid.NewGuid());
			Directory.CreateDirectory(Path.Combine(help, "nodes"));
			runtime.Configuration.HelpPath = help;
			var ps = new XmlPropertyStorage();
			// The xmlEditor setting names rm, so editing runs it on the created page and the page
			// disappears.
			ps.WriteProperty("xmlEditor", "rm");
			var core = new GUICore(runtime, ps, new Dictionary<string, object>());
			using (var form = new NodeTypeInfoForm(core)) {
				form.ShowFor(typeof(NFlag));
				string report = form.Controls.OfType<TextBox>().Single().Text;
				Assert.Contains("Node:        " + typeof(NFlag).FullName, report);
				Assert.Contains("- Name:         flag", report);
				// Edit makes the missing page and opens it in the editor, here one that removes it.
				form.Controls.OfType<Button>().Single(b => b.Text.Contains("b&earbeiten")).PerformClick();
				string page = Path.Combine(help, "nodes", typeof(NFlag).FullName + ".xml");
				// The editor runs outside this process, so Pump waits until the file is gone.
				Assert.True(Pump(() => !File.Exists(page)));
			}
		}

		[Fact]
		public void ShellViewHostsTheCoreShell() {
			var shell = new GraphicalShell();
			shell.StartShell(typeof(DNShell).Assembly);
			Form main;
			using (GUICore core = StartEditor(out main, null,
				new Dictionary<string, object> { { APDevelopmentEnvironment.APP_CORE_SHELL_ASSET, shell } }))
			using (main) {
				// The shell passed as an asset ends up hosted in the shell view.
				Assert.Same(core.GetView(ViewShell.ID), shell.Parent);
			}
		}

		[Fact]
		public void EditorStartsWithAMissingFileGiven() {
			Form main;
			using (GUICore core = StartEditor(out main, file: Path.Combine(BinFolder.Path, "no-such-file.dyn")))
			using (main) {
				Assert.True(main.Visible);
				// A missing startup file still shows the window and leaves the core empty.
				Assert.Empty(core);
			}
		}

		[Fact]
		public void ViewPortWindowDocksAndCloses() {
			Form main;
			using (GUICore core = StartEditor(out main))
			using (main) {
				INode log = runtime.NodeFactory.LoadNode("SoltaNor.Lib.Basic.NLog");
				log.OnInitPortDefaults();
				core.CurrentDoc.Graph.Children.Add(log);
				var ext = (ViewPortExtension)log.GetExtensions(typeof(ViewPortExtension)).Single();
				NodeViewPort window = core.ViewPortManager.Single();
				// Adding the log node gives one view-port window, docked at the bottom.
				Assert.Equal(ViewPosition.Bottom, window.ViewPosition);
				window.Close();
				// Closing the window hides the node's view-port extension.
				Assert.False(ext.Visible);
				core.CurrentDoc.Graph.Children.Remove(log);
				log.Dispose();
				// Removing and disposing the node removes its window from the manager.
				Assert.Empty(core.ViewPortManager);
			}
		}
	}
}
