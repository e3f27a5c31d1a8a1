/*
 * Runs node-type tests from a TestBench and shows their messages in a filterable log. The
 * constructor restores the window geometry from the property storage, wires the bench events and
 * fills the node list from a NodeFactory. Each test button resets the counters and the log, runs
 * bench.Test for every chosen type and then reports totals. Each TestMessage event becomes an
 * EventItem kept in items, which holds the full history; the visible list is only a filtered view
 * of it, rebuilt from items whenever a filter or grouping checkbox changes. Closing the form
 * writes the geometry back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using SoltaNor.Core;
using SoltaNor.Test;
using SoltaNor.Persistence;

namespace SoltaNor.WinApp
{
	public partial class TestForm : Form
	{
		/// <summary>
		/// Holds the TestForm_* window settings read in the constructor and written in
		/// TestForm_FormClosing.
		/// </summary>
		private readonly IPropertyStorage ps;
		private readonly TestBench bench;
		private readonly NodeFactory factory;
		/// <summary>
		/// Every message since the last StartNewTest, whether or not its type is currently shown;
		/// FilterItems rebuilds the visible list from here.
		/// </summary>
		private readonly IList<EventItem> items = new List<EventItem>();
		/// <summary>
		/// Per-type message counts since the last StartNewTest, used for the status icon and the
		/// summary box.
		/// </summary>
		private int infoCnt, warningCnt, errorCnt;
		
		public TestForm(string basePath, string userPath, IPropertyStorage ps)
		{
			this.ps = ps;
			// InitializeComponent must run first, since it sets the designer ClientSize of 724x392
			// that the stored values then override; without stored values the form starts at
			// 100,100 with a 640x400 client area.
			InitializeComponent();
			Disposed += this.TestForm_Disposed;
			Location = new Point(ps.ReadPropertyAsInt32("TestForm_X", 100), ps.ReadPropertyAsInt32("TestForm_Y", 100));
			ClientSize = new Size(ps.ReadPropertyAsInt32("TestForm_Width", 640), ps.ReadPropertyAsInt32("TestForm_Height", 400));
			WindowState = ps.ReadPropertyAsEnum<FormWindowState>("TestForm_WindowState", FormWindowState.Normal);
			// The bench gets panelVisualTest, which exists only after InitializeComponent.
			bench = new TestBench(basePath, userPath, panelVisualTest);
			bench.TestStart += new EventHandler<TestEventArgs>(bench_TestStart);
			bench.TestFinished += new EventHandler<TestEventArgs>(bench_TestFinished);
			bench.TestMessage += new EventHandler<TestEventArgs>(bench_TestMessage);
			bench.AddDefaultTestCases();
			
			// The factory uses the bench runtime, so it is built after the bench; the wrappers it
			// registers fill lstNodes, which sorts them.
			factory = new NodeFactory(bench.Runtime);
			factory.RegisterAllAvailableNodes(new string[0], new string[0], true, true);
			ShowNodeTypes();
		}
		
		void TestForm_Disposed(object sender, EventArgs e)
		{
			// The bench is released when the form is disposed, not when it is closing.
			bench.Dispose();
		}
		
		private void ShowNodeTypes()
		{
			foreach (NodeFactory.NodeTypeWrapper t in factory.NodeTypeWrappers)
			{
				lstNodes.Items.Add(t);
			}
		}
		
		void bench_TestMessage(object sender, TestEventArgs tea)
		{
			// The item is kept even if its type is filtered out, so it appears once its checkbox
			// is turned on again.
			EventItem li = new EventItem(this, tea);
			items.Add(li);
			FilteredAddLogItem(li);
			switch (tea.EventType)
			{
			case TestEventTyp.Info:
				infoCnt++; break;
			case TestEventTyp.Warning:
				warningCnt++; break;
			case TestEventTyp.Error:
				errorCnt++; break;
			}
		}
		
		void bench_TestFinished(object sender, TestEventArgs tea)
		{
			// Errors take precedence over warnings: with 1 error and 3 warnings the icon is error;
			// it is ok only with no errors and no warnings.
			if (errorCnt > 0) lblStatus.ImageKey = "error";
			else if (warningCnt > 0) lblStatus.ImageKey = "warn";
			else lblStatus.ImageKey = "ok";
		}
		
		void bench_TestStart(object sender, TestEventArgs tea)
		{
			lblStatus.ImageKey = "run";
		}
		
		void btnAll_Click(object sender, EventArgs e)
		{
			// StartNewTest clears the previous log and counters, so the summary below counts only
			// this run.
			StartNewTest();
			int i = 0;
			// Tests every listed type, selected or not; i ends as the number of types tested.
			foreach (NodeFactory.NodeTypeWrapper t in lstNodes.Items)
			{
				bench.Test(t.Type);
				i++;
			}
			MessageBox.Show(i + " Knoten getestet.\n\n"
			                + bench.CountTypeTestCases + " Typentests\n"
			                + bench.CountInstanceTestCases + " Instanztests\n\n"
			                + infoCnt + " Infomeldungen\n"
			                + warningCnt + " Warnmeldungen\n"
			                + errorCnt + " Fehlermeldungen",
			                "Tests abgeschlossen", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			
		}
		
		void btnTest_Click(object sender, EventArgs e)
		{
			StartNewTest();
			int i = 0;
			// Only the selected types are tested; with nothing selected the summary reports 0
			// nodes.
			foreach (NodeFactory.NodeTypeWrapper t in lstNodes.SelectedItems)
			{
				bench.Test(t.Type);
				i++;
			}
			MessageBox.Show(i + " Knoten getestet.\n\n"
			                + bench.CountTypeTestCases + " Typentests\n"
			                + bench.CountInstanceTestCases + " Instanztests\n\n"
			                + infoCnt + " Infomeldungen\n"
			                + warningCnt + " Warnmeldungen\n"
			                + errorCnt + " Fehlermeldungen",
			                "Tests abgeschlossen", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}
		
		void chkGroup_CheckedChanged(object sender, EventArgs e)
		{
			// The rebuild in FilterItems re-adds each visible item and assigns its group again.
			logListView.Items.Clear();
			logListView.ShowGroups = chkGroup.Checked;
			FilterItems();
		}
		
		void Filter_CheckedChanged(object sender, EventArgs e)
		{
			FilterItems();
		}
		
		private void FilterItems()
		{
			logListView.Items.Clear();
			foreach (EventItem li in items)
			{
				FilteredAddLogItem(li);
			}
		}
		
		public class EventItem
		{
			/// <summary>
			/// Shared by all items and reset to 0 by StartNewTest, so the first message of a run
			/// gets number 0, the next 1.
			/// </summary>
			public static int idCounter = 0;
			private readonly TestForm parent;
			private readonly string testName;
			private readonly TestEventTyp typ;
			private readonly Type nodeType;
			private readonly int id;
			private readonly string message;
			private readonly Exception e;
			private readonly ListViewItem i;
			
			public EventItem(TestForm parent, string testName, Type nodeType, TestEventTyp type, string message, Exception e)
			{
				this.parent = parent;
				id = idCounter++;
				this.testName = testName;
				this.nodeType = nodeType;
				typ = type;
				this.message = message;
				this.e = e;
				// Messages without a node type show an empty node type column.
				string nodeTypeName = nodeType != null ? nodeType.ToString() : "";
				i = new ListViewItem(new string[] { id.ToString(), testName, nodeTypeName, message });
				// Types other than Info, Warning and Error get no image and no group.
				switch (type)
				{
				case TestEventTyp.Info:
					i.ImageKey = "info";
					i.Group = parent.logListView.Groups[0];
					break;
				case TestEventTyp.Warning:
					i.ImageKey = "warn";
					i.Group = parent.logListView.Groups[1];
					break;
				case TestEventTyp.Error:
					i.ImageKey = "error";
					i.Group = parent.logListView.Groups[2];
					break;
				}
				// The Tag links the list row back to this item; logListView_DoubleClick reads it.
				i.Tag = this;
			}
			
			public EventItem(TestForm parent, TestEventArgs args) : this(parent, args.TestName, args.NodeType, args.EventType, args.Message, args.Exception)
			{
			}
			
			public ListViewItem ListViewItem
			{
				get { return i; }
			}
			
			public TestEventTyp Typ
			{
				get { return typ; }
			}
			
			public string TestName
			{
				get { return testName; }
			}
			
			public Type NodeType
			{
				get { return nodeType; }
			}

			public string Message
			{
				get { return message; }
			}

			public Exception Exception
			{
				get { return e; }
			}
		}
		
		/// <summary>
		/// Event types other than Info, Warning and Error are stored but never shown. The group is
		/// set again once the item is in the list, as clearing the list drops it.
		/// </summary>
		private void FilteredAddLogItem(EventItem li)
		{
			ListViewItem i = li.ListViewItem;
			switch (li.Typ)
			{
			case TestEventTyp.Info:
				if (chkInfo.Checked)
				{
					logListView.Items.Add(i);
					i.Group = logListView.Groups[0];
				}
				break;
			case TestEventTyp.Warning:
				if (chkWarning.Checked)
				{
					logListView.Items.Add(i);
					i.Group = logListView.Groups[1];
				}
				break;
			case TestEventTyp.Error:
				if (chkError.Checked)
				{
					logListView.Items.Add(i);
					i.Group = logListView.Groups[2];
				}
				break;
			}
		}
		
		private void StartNewTest()
		{
			EventItem.idCounter = 0;
			items.Clear();
			logListView.Items.Clear();
			infoCnt = 0;
			warningCnt = 0;
			errorCnt = 0;
		}
		
		void TestForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The window state is not stored while minimized, so the form never reopens minimized.
			if (WindowState != FormWindowState.Minimized)
			{
				ps.WritePropertyEnum("TestForm_WindowState", WindowState);
			}
			// Size and position are stored only in the normal state, so a maximized form keeps the
			// last restored bounds for next time.
			if (WindowState == FormWindowState.Normal)
			{
				ps.WriteProperty("TestForm_Width", ClientSize.Width);
				ps.WriteProperty("TestForm_Height", ClientSize.Height);
				ps.WriteProperty("TestForm_X", Location.X);
				ps.WriteProperty("TestForm_Y", Location.Y);
			}
		}
		
		void logListView_DoubleClick(object sender, EventArgs e)
		{
			// MultiSelect is off, so at most one row is selected; its Tag holds the EventItem set
			// when that row was created.
			if (this.logListView.SelectedItems.Count > 0)
			{
				ListViewItem item = logListView.SelectedItems[0];
				TestResultDialog dialog = new TestResultDialog((EventItem)item.Tag);
				dialog.ShowDialog(this);
			}
		}
		
		void panelVisualTest_Paint(object sender, PaintEventArgs e)
		{
			
		}
	}
}
