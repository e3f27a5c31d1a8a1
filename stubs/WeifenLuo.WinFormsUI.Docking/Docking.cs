// Stand-in for DockPanelSuite (WeifenLuo.WinFormsUI.Docking). The served package shows nothing
// under Mono (it ships no theme), so this plain replacement docks DockContent windows left, right,
// top, bottom and as document tabs, with only the members the editor calls, and saves and loads
// the layout as XML.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace WeifenLuo.WinFormsUI.Docking
{
	public enum DockState
	{
		Unknown, Float, DockTopAutoHide, DockLeftAutoHide, DockBottomAutoHide, DockRightAutoHide,
		Document, DockTop, DockLeft, DockBottom, DockRight, Hidden
	}

	public enum DockAlignment { Left, Right, Top, Bottom }

	public interface IDockContent
	{
		string GetPersistString();
	}

	public delegate IDockContent DeserializeDockContent(string persistString);

	/// <summary>A tab group on one side of the panel, or the document area.</summary>
	public class DockPane : TabControl
	{
		// Closes the active content: a button over the right end of the tab strip, in the pane's
		// parent (a TabControl takes only tab pages).
		internal readonly Button close = new Button { Text = "x", Size = new Size(22, 22) };

		internal DockPane(DockState state)
		{
			DockState = state;
			SelectedIndexChanged += (s, e) => { if (SelectedTab != null && SelectedTab.HasChildren) SelectedTab.Controls[0].Focus(); };
			close.Click += (s, e) => { if (SelectedTab != null) ((DockContent)SelectedTab.Controls[0]).Close(); };
			ParentChanged += (s, e) => { if (Parent != null) { Parent.Controls.Add(close); close.BringToFront(); } };
			LocationChanged += (s, e) => close.Location = new Point(Right - close.Width, Top);
			SizeChanged += (s, e) => close.Location = new Point(Right - close.Width, Top);
			Disposed += (s, e) => close.Dispose();
		}

		public DockState DockState { get; }

		internal void Add(DockContent content)
		{
			var page = new TabPage(content.TabText ?? content.Text);
			content.Dock = DockStyle.Fill;
			content.Visible = true;
			TabPages.Add(page);
			SelectedTab = page;
			// Under Mono a content shown before and hidden again waits in the parking window; it
			// joins its page once the page is shown, so that its window is moved there.
			page.Controls.Add(content);
		}

		internal void Remove(DockContent content)
		{
			var page = content.Parent as TabPage;
			if (page == null) return;
			page.Controls.Remove(content);
			TabPages.Remove(page);
			page.Dispose();
		}
	}

	public class DockPanel : Panel
	{
		readonly Dictionary<DockState, Panel> sides = new Dictionary<DockState, Panel>();
		readonly DockPane documents = new DockPane(DockState.Document) { Dock = DockStyle.Fill };
		readonly List<DockContent> contents = new List<DockContent>();

		public DockPanel()
		{
			Controls.Add(documents);
			Add(DockState.DockLeft, DockStyle.Left);
			Add(DockState.DockRight, DockStyle.Right);
			Add(DockState.DockTop, DockStyle.Top);
			Add(DockState.DockBottom, DockStyle.Bottom);
		}

		void Add(DockState state, DockStyle dock)
		{
			var side = new Panel { Dock = dock, Width = 230, Height = 160, Visible = false };
			// The panes keep their shares when the side's size changes; they were sized against
			// the side's size (Place).
			side.Resize += (s, e) =>
			{
				var last = (Size)side.Tag;
				foreach (DockPane p in side.Controls.OfType<DockPane>().Where(c => c.Dock != DockStyle.Fill))
				{
					if (dock == DockStyle.Left || dock == DockStyle.Right) p.Height = p.Height * side.Height / last.Height;
					else p.Width = p.Width * side.Width / last.Width;
				}
				side.Tag = side.Size;
			};
			side.Tag = Size;
			var splitter = new Splitter { Dock = dock };
			Controls.Add(splitter);
			Controls.Add(side);
			sides[state] = side;
		}

		static DockState Docked(DockState state)
		{
			switch (state)
			{
				case DockState.DockTopAutoHide: return DockState.DockTop;
				case DockState.DockLeftAutoHide: return DockState.DockLeft;
				case DockState.DockBottomAutoHide: return DockState.DockBottom;
				case DockState.DockRightAutoHide: return DockState.DockRight;
				default: return state;
			}
		}

		internal DockPane Place(DockContent content, DockState state, DockPane beside, double proportion)
		{
			Remove(content);
			if (!contents.Contains(content)) contents.Add(content);
			DockState docked = Docked(state);
			if (docked == DockState.Document)
			{
				documents.Add(content);
				return documents;
			}
			Panel side;
			if (!sides.TryGetValue(docked, out side)) return null;
			DockPane pane = beside != null && beside.Parent != side ? null : beside;
			if (pane == null || proportion > 0)
			{
				bool vertical = docked == DockState.DockLeft || docked == DockState.DockRight;
				var newPane = new DockPane(docked) { Dock = vertical ? DockStyle.Bottom : DockStyle.Right };
				if (side.Controls.Count == 0)
					newPane.Dock = DockStyle.Fill;
				else
				{
					// The pane beside takes what the other panes leave of the side (with layout
					// suspended, of its last size; its Resize keeps the shares); the new pane gets
					// the given share of it, or without one an even share, below or right of a splitter.
					var others = side.Controls.OfType<DockPane>().Where(c => c.Dock != DockStyle.Fill);
					if (beside != null && beside.Dock != DockStyle.Fill)
					{
						if (vertical) beside.Height -= newPane.Height = (int)(beside.Height * proportion);
						else beside.Width -= newPane.Width = (int)(beside.Width * proportion);
					}
					else if (beside != null)
					{
						if (vertical) newPane.Height = (int)((side.Height - others.Sum(c => c.Height)) * proportion);
						else newPane.Width = (int)((side.Width - others.Sum(c => c.Width)) * proportion);
					}
					else
					{
						// An even share of the side, the panes there giving up room in proportion.
						int n = others.Count() + 2;
						foreach (DockPane other in others)
							if (vertical) other.Height -= other.Height / n;
							else other.Width -= other.Width / n;
						if (vertical) newPane.Height = side.Height / n;
						else newPane.Width = side.Width / n;
					}
					var splitter = new Splitter { Dock = newPane.Dock };
					newPane.Tag = splitter;
					side.Controls.Add(splitter);
				}
				side.Controls.Add(newPane);
				side.Tag = side.Size;
				pane = newPane;
			}
			side.Visible = true;
			pane.Add(content);
			return pane;
		}

		internal void Remove(DockContent content)
		{
			DockPane pane = content.Pane;
			if (pane == null) return;
			bool focused = content.ContainsFocus || pane.close.Focused;
			pane.Remove(content);
			if (pane != documents && pane.TabCount == 0)
			{
				Control side = pane.Parent;
				side.Controls.Remove(pane);
				if (pane.Tag is Splitter) ((Splitter)pane.Tag).Dispose();
				pane.Dispose();
				var rest = side.Controls.OfType<DockPane>().ToList();
				if (rest.Count == 0) side.Visible = false;
				else if (rest.All(c => c.Dock != DockStyle.Fill))
				{
					rest[0].Dock = DockStyle.Fill;
					if (rest[0].Tag is Splitter) ((Splitter)rest[0].Tag).Dispose();
					rest[0].Tag = null;
				}
			}
			if (focused) (pane.SelectedTab != null ? pane.SelectedTab.Controls[0] : FindForm()).Focus();
		}

		/// <summary>Writes each content's persist string, dock state and pane.</summary>
		public void SaveAsXml(string fileName)
		{
			var panes = contents.Select(c => c.Pane).Where(p => p != null).Distinct().ToList();
			new XElement("DockPanel",
				contents.Select(c => new XElement("Content",
					new XAttribute("PersistString", c.GetPersistString()),
					new XAttribute("DockState", c.DockState),
					new XAttribute("Pane", panes.IndexOf(c.Pane))))).Save(fileName);
		}

		/// <summary>Shows each stored content again in its state and pane; unknown ones are skipped.</summary>
		public void LoadFromXml(string fileName, DeserializeDockContent deserializeContent)
		{
			var panes = new Dictionary<string, DockPane>();
			foreach (var e in XElement.Load(fileName).Elements("Content"))
			{
				var content = deserializeContent((string)e.Attribute("PersistString")) as DockContent;
				if (content == null) continue;
				var state = (DockState)Enum.Parse(typeof(DockState), (string)e.Attribute("DockState"));
				string key = (string)e.Attribute("Pane");
				DockPane pane;
				panes.TryGetValue(key, out pane);
				content.DockPanel = this;
				content.SetState(state, pane, 0);
				if (content.Pane != null) panes[key] = content.Pane;
			}
		}
	}

	/// <summary>
	/// A dockable window. It is a UserControl (Mono cannot lay out forms embedded as child controls),
	/// with the Form members the editor uses: Icon, Shown, Closed, FormClosing, Close and Activate; a
	/// floating content is shown in a tool window of its own.
	/// </summary>
	public class DockContent : UserControl, IDockContent
	{
		DockState dockState = DockState.Unknown;
		Form floatWindow;

		public event EventHandler DockStateChanged;
		public event FormClosingEventHandler FormClosing;
		public event EventHandler Closed;
		public event EventHandler Shown;
		bool shown;

		public DockContent()
		{
			ShowHint = DockState.Document;
			Visible = false;
		}

		public DockPanel DockPanel { get; set; }

		public DockPane Pane
		{
			get { return Parent == null ? null : Parent.Parent as DockPane; }
		}

		public Icon Icon { get; set; }

		public bool HideOnClose { get; set; }

		public DockState ShowHint { get; set; }

		string tabText;
		public string TabText
		{
			get { return tabText ?? Text; }
			set
			{
				tabText = value;
				if (Parent is TabPage) Parent.Text = TabText;
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (tabText == null && Parent is TabPage) Parent.Text = Text;
			if (floatWindow != null) floatWindow.Text = Text;
		}

		public DockState DockState
		{
			get { return dockState; }
			set { SetState(value, null, 0); }
		}

		public virtual string GetPersistString()
		{
			return GetType().ToString();
		}

		internal void SetState(DockState state, DockPane beside, double proportion)
		{
			if (DockPanel == null) return;
			if (floatWindow != null && state != DockState.Float)
			{
				floatWindow.Controls.Remove(this);
				floatWindow.Dispose();
				floatWindow = null;
			}
			if (state == DockState.Hidden || state == DockState.Unknown)
			{
				DockPanel.Remove(this);
				Visible = false;
			}
			else if (state == DockState.Float)
			{
				DockPanel.Remove(this);
				if (floatWindow == null)
				{
					floatWindow = new Form { Text = Text, Icon = Icon, FormBorderStyle = FormBorderStyle.SizableToolWindow, ClientSize = Size };
					floatWindow.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Close(); } };
					Dock = DockStyle.Fill;
					floatWindow.Controls.Add(this);
				}
				Visible = true;
				floatWindow.Show(DockPanel.FindForm());
			}
			else
			{
				DockPanel.Place(this, state, beside, proportion);
			}
			if (!shown && Visible)
			{
				// As with a Form, Shown comes once the window is displayed: posted to the
				// message loop, not raised while the layout is still being built.
				shown = true;
				if (IsHandleCreated) BeginInvoke(new MethodInvoker(OnShown));
				else HandleCreated += (s, e) => BeginInvoke(new MethodInvoker(OnShown));
			}
			if (dockState != state)
			{
				dockState = state;
				if (DockStateChanged != null) DockStateChanged(this, EventArgs.Empty);
			}
		}

		public void Show(DockPanel dockPanel)
		{
			DockPanel = dockPanel;
			SetState(dockState == DockState.Unknown || dockState == DockState.Hidden ? ShowHint : dockState, null, 0);
			Activate();
		}

		public void Show(DockPane previousPane, DockAlignment alignment, double proportion)
		{
			DockPanel = FindPanel(previousPane);
			SetState(previousPane.DockState, previousPane, proportion);
		}

		static DockPanel FindPanel(Control c)
		{
			while (c != null && !(c is DockPanel)) c = c.Parent;
			return (DockPanel)c;
		}

		public void Activate()
		{
			var page = Parent as TabPage;
			if (page != null) ((TabControl)page.Parent).SelectedTab = page;
			else if (floatWindow != null) floatWindow.Activate();
			Focus();
		}

		void OnShown()
		{
			if (Shown != null) Shown(this, EventArgs.Empty);
		}

		public new void Hide()
		{
			DockState = DockState.Hidden;
		}

		/// <summary>
		/// Closes the window: with HideOnClose it is only hidden, else it leaves the panel and is
		/// disposed. A FormClosing handler may cancel.
		/// </summary>
		public void Close()
		{
			var e = new FormClosingEventArgs(CloseReason.UserClosing, false);
			if (FormClosing != null) FormClosing(this, e);
			if (e.Cancel) return;
			if (HideOnClose)
			{
				Hide();
				return;
			}
			if (DockPanel != null) DockPanel.Remove(this);
			if (Closed != null) Closed(this, EventArgs.Empty);
			Dispose();
		}
	}
}
