/*
 * Drives the editor's main window in-process. Each test builds a single-threaded runtime, a
 * GUICore with XML property storage and a shown MainForm, then works through documents, views,
 * keys and dialogs. Private key handlers and window procedures are reached through reflection, so
 * keys take the same path as real key presses. Nodes go straight into the current document's
 * graph, and Dispose closes the window, the core and the runtime in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;
using SoltaNor.WinApp;
using SoltaNor.WinApp.Tools;
using SoltaNor.WinApp.Views;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>The editor's main window on its GUICore, with library nodes from bin/nodelibs, as the editor starts.</summary>
	public class EditorTests : IDisposable {
		const string Pi = "SoltaNor.Lib.Mathematics.NPi";
		const string Round = "SoltaNor.Lib.Mathematics.Operators.NRound";
		readonly Runtime runtime;
		readonly GUICore core;
		readonly MainForm main;

		public EditorTests() {
			BinFolder.Init();
			runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, null), MessageBus.DefaultInstance);
			// Single-threaded, so ActivateNodes has finished when it returns; the run test reads
			// the round node's value right after it without waiting.
			runtime.ThreadManager.UseMultiThreading = false;
			runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
			core = new GUICore(runtime, new XmlPropertyStorage(), new Dictionary<string, object>());
			main = new MainForm(core);
			// Showing the window gives it a handle, which the key messages built below are
			// addressed to.
			main.Show();
		}

		public void Dispose() {
			main.Dispose();
			core.Dispose();
			runtime.Dispose();
		}

		/// <summary>
		/// Port defaults are set before the node is added to the document's graph.
		/// </summary>
		INode Add(Document doc, string type) {
			INode n = runtime.NodeFactory.LoadNode(type);
			n.OnInitPortDefaults();
			doc.Graph.Children.Add(n);
			return n;
		}

		/// <summary>A pi node connected to a round node in the current document.</summary>
		INode PiToRound(out INode pi) {
			pi = Add(core.CurrentDoc, Pi);
			INode round = Add(core.CurrentDoc, Round);
			// The round node has a single in-port, so Single picks it as the target of pi's
			// out-port.
			Assert.True(((OutPort)pi["pi"]).TryConnect(round.Children.OfType<InPort>().Single()));
			return round;
		}

		static void Key(Document doc, Keys keys) {
			// The canvas key handler is private, so it is called by reflection with the editor
			// control as the sender.
			typeof(Document).GetMethod("EditorControl_ExtPreviewKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(doc, new object[] { doc.EditorControl, new KeyEventArgs(keys) });
		}

		[Fact]
		public void EditorStartsWithANewGraphAndItsDockedViews() {
			Assert.NotNull(core.CurrentDoc);
			Assert.True(core.CurrentDoc.View.Visible);
			foreach (string id in new[] { "View.NodeLibrary", "View.Info", "View.Ports", "View.NodeControlPanel" })
				Assert.True(core.GetView(id).Visible, id);
			// ProcessCmdKey is protected on Form; invoking it with a built key message runs the
			// menu shortcuts as a real key press would.
			MethodInfo processCmdKey = typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (string id in new[] { ViewCockpit.ID, ViewObjectLibrary.ID, ViewLog.ID, ViewPerformance.ID }) {
				AbstractView view = core.GetView(id);
				Assert.False(view.Visible, id);
				// The view menu's shortcut key, as the main window gets it.
				Keys key = core.GetViewDescriptor(id).Shortcut;
				// The message goes to the main window's handle with the key as its word parameter,
				// matching the key data passed alongside it.
				processCmdKey.Invoke(main, new object[] { System.Windows.Forms.Message.Create(main.Handle, 0x100, (IntPtr)key, IntPtr.Zero), key });
				Assert.True(view.Visible, id);
				// A view that has been shown must also be docked somewhere, not just visible.
				Assert.NotEqual(ViewPosition.Hidden, view.ViewPosition);
			}
			// The command line as the program reads it: a graph file, then a switch.
			var settings = new StartupSettings(new[] { "a.dn", "-log" });
			// With the file first and the switch after it, the file name is read as given and Log
			// is set.
			Assert.Equal("a.dn", settings.StartupFile);
			Assert.True(settings.Log);
		}

		[Fact]
		public void LeftViewsShownAfterTheLogAllKeepAShareOfTheirSide() {
			// The log at the bottom, then F6, F7 and F9, as the view menu shows them.
			string[] left = { "View.NodeLibrary", ViewCockpit.ID, ViewObjectLibrary.ID, ViewPerformance.ID };
			// The log is shown first, then every left view except the node library, which is
			// already visible at start.
			foreach (string id in new[] { ViewLog.ID }.Concat(left.Skip(1)))
				core.GetView(id).Show(main.DockPanel);
			// Each left view, the node library included, must keep some height after the others
			// have joined its side.
			foreach (string id in left)
				Assert.True(core.GetView(id).Height > 0, id);
		}

		[Fact]
		public void GraphIsSavedClosedAndReopenedAsItWas() {
			INode pi;
			INode round = PiToRound(out pi);
			Document doc = core.CurrentDoc;
			// A unique temp file, deleted in finally whether or not the asserts pass.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dyn");
			try {
				doc.FileName = file;
				// Saving writes the file and clears the graph's Dirty flag; Close then succeeds
				// and leaves no current document.
				doc.Save();
				Assert.False(doc.Graph.Dirty);
				Assert.True(core.Close(doc));
				Assert.Null(core.CurrentDoc);

				core.Open(file);
				Document reopened = core.CurrentDoc;
				Assert.Equal(file, reopened.FileName);
				// The type names are sorted, so the check does not depend on the order in which
				// the nodes come back.
				Assert.Equal(new[] { Pi, Round }, reopened.Graph.Children.Select(n => n.GetType().FullName).OrderBy(t => t));
				InPort value = reopened.Graph.Children.Single(n => n.GetType().FullName == Round).Children.OfType<InPort>().Single();
				// The connection survives: the round input again points at pi's out-port.
				Assert.Equal("pi", value.ConnectedOutPort.Name);
			}
			finally {
				File.Delete(file);
			}
		}

		[Fact]
		public void ConnectedGraphRunsAndTheInfoAndPortsViewsShowTheValue() {
			INode pi;
			INode round = PiToRound(out pi);
			core.CurrentDoc.Graph.ActivateNodes();
			InPort value = round.Children.OfType<InPort>().Single();
			// Round of pi gives 3, which is checked below on the result port.
			Assert.Equal(Math.PI, value.CurrentToken.Value);

			var info = new InPortInfoPanel();
			info.ShowInPort(value);
			// The info panel shows the value as Math.PI.ToString() formats it in the current
			// culture.
			Assert.Contains(info.Controls[0].Controls.Cast<Control>(), c => c.Text == Math.PI.ToString());

			core.CurrentDoc.SelectedNode = round;
			var grid = core.GetView("View.Ports").Controls.OfType<PropertyGrid>().Single();
			// Selecting the node fills the ports view's grid; among its browsable properties is
			// one named result, holding 3.0.
			PropertyDescriptor result = TypeDescriptor.GetProperties(grid.SelectedObject, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>().Single(p => p.DisplayName == "result");
			Assert.Equal(3.0, result.GetValue(grid.SelectedObject));
		}

		[Fact]
		public void CanvasKeysAndTheNodeMenuDoWhatTheySay() {
			Document doc = core.CurrentDoc;
			INode pi = Add(doc, Pi);
			NodeVisualization nv = NodeVisualization.GetFrom(pi);
			// A known start position, so the arrow key's move can be seen as PosX growing past 40.
			nv.SetPosition(40, 40);
			doc.SelectedNode = pi;

			// Ctrl+D adds a copy of the selected node, which makes two.
			Key(doc, Keys.Control | Keys.D);
			Assert.Equal(2, doc.Graph.Children.Count);
			// Selection is set back to pi before it is moved.
			doc.SelectedNode = pi;
			// An arrow key as the canvas gets it: past the dialog keys, then to the window.
			Control view = doc.EditorControl.Controls.OfType<Panel>().Single();
			var right = System.Windows.Forms.Message.Create(view.Handle, 0x100, (IntPtr)Keys.Right, IntPtr.Zero);
			// PreProcessMessage must return false, so the arrow is not used up as a dialog key;
			// WndProc then delivers it to the canvas.
			Assert.False(view.PreProcessMessage(ref right));
			typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { right });
			Assert.True(nv.PosX > 40);
			Key(doc, Keys.Escape);
			Assert.Null(doc.SelectedNode);
			doc.SelectedNode = pi;
			Key(doc, Keys.Delete);
			// Delete removes pi and leaves only the copy.
			Assert.Single(doc.Graph.Children);

			INode copy = doc.Graph.Children.Single();
			ContextMenuStrip menu = ContextMenuFactory.GenerateNodeMenu(doc, copy);
			// Menu items are found by their resource text, so the test follows the captions the
			// user sees.
			menu.Items.Cast<ToolStripItem>().Single(i => i.Text == SoltaNor.WinApp.Properties.Resources.NodeMenu_Moveable_off).PerformClick();
			Assert.False(NodeVisualization.GetFrom(copy).IsMoveable);
			menu.Items.Cast<ToolStripItem>().Single(i => i.Text == SoltaNor.WinApp.Properties.Resources.NodeMenu_Delete).PerformClick();
			Assert.Empty(doc.Graph.Children);
		}

		[Fact]
		public void PropertyDialogShowsAndEditsANodesProperties() {
			INode pi = Add(core.CurrentDoc, Pi);
			object shown = null;
			// A Windows Forms timer ticks on the UI thread's message loop, so it runs while the
			// dialog is up and finds it among the open forms.
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) => {
				timer.Stop();
				PropertyDialog dlg = Application.OpenForms.OfType<PropertyDialog>().Single();
				var grid = dlg.Controls.OfType<PropertyGrid>().Single();
				shown = grid.SelectedObject;
				TypeDescriptor.GetProperties(shown)["Name"].SetValue(shown, "renamed");
				dlg.Close();
			};
			timer.Start();
			// The asserts after this call expect it to return only once the timer's handler has
			// closed the dialog.
			core.ShowPropertyDialog(new SoltaNor.WinApp.PropertyWrapper.NodeWrapper(pi));
			Assert.IsType<SoltaNor.WinApp.PropertyWrapper.NodeWrapper>(shown);
			// The rename made in the grid went through the wrapper to the node itself.
			Assert.Equal("renamed", pi.Name);
		}
	}
}
