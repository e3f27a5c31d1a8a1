using System;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Ext.Visual.Properties;

namespace SoltaNor.Ext.Visual
{
	/// <summary>
	/// Editor surface: a tool bar with one button per tool and the zoom buttons, and a view that is
	/// scrolled by OffsetX/OffsetY (0..MaxOffsetX/MaxOffsetY) and drawn at Zoom.
	/// </summary>
	public class EditorControl : ExtendedUserControl
	{
		#region Attribute
		private readonly ToolStrip toolStrip = new ToolStrip();
		private readonly ViewPanel view = new ViewPanel();
		private readonly HScrollBar hScroll = new HScrollBar();
		private readonly VScrollBar vScroll = new VScrollBar();
		private readonly ToolStripSeparator zoomSeparator = new ToolStripSeparator();
		private float zoom = 1.0f;
		private int maxOffsetX;
		private int maxOffsetY;
		#endregion

		#region Ereignisse
		public event EventHandler<ToolButtonEventArgs> ToolButtonClick;
		public event EventHandler ZoomChanged;
		public event EventHandler ViewSizeChanged;
		public event EventHandler ViewMouseHover;
		public event PaintEventHandler ViewPaint;
		public event DragEventHandler ViewDragEnter;
		public event DragEventHandler ViewDragDrop;
		public event MouseEventHandler ViewMouseClick;
		public event MouseEventHandler ViewMouseDoubleClick;
		public event MouseEventHandler ViewMouseDown;
		public event MouseEventHandler ViewMouseMove;
		public event MouseEventHandler ViewMouseUp;
		#endregion

		public EditorControl()
		{
			toolStrip.Dock = DockStyle.Top;
			toolStrip.Items.Add(zoomSeparator);
			AddZoomButton(0.5f, Resources.Zoom_50);
			AddZoomButton(0.75f, Resources.Zoom_75);
			AddZoomButton(1.0f, Resources.Zoom_100);
			AddZoomButton(1.5f, Resources.Zoom_150);
			AddZoomButton(2.0f, Resources.Zoom_200);

			hScroll.Dock = DockStyle.Bottom;
			vScroll.Dock = DockStyle.Right;
			hScroll.Maximum = vScroll.Maximum = 0;
			hScroll.ValueChanged += delegate { view.Invalidate(); };
			vScroll.ValueChanged += delegate { view.Invalidate(); };

			view.Dock = DockStyle.Fill;
			view.AllowDrop = true;
			view.BackColor = Color.White;
			view.Paint += delegate(object s, PaintEventArgs e) { if (ViewPaint != null) ViewPaint(this, e); };
			view.SizeChanged += delegate(object s, EventArgs e) { if (ViewSizeChanged != null) ViewSizeChanged(this, e); };
			view.MouseHover += delegate(object s, EventArgs e) { if (ViewMouseHover != null) ViewMouseHover(this, e); };
			view.DragEnter += delegate(object s, DragEventArgs e) { if (ViewDragEnter != null) ViewDragEnter(this, e); };
			view.DragDrop += delegate(object s, DragEventArgs e) { if (ViewDragDrop != null) ViewDragDrop(this, e); };
			view.MouseClick += delegate(object s, MouseEventArgs e) { if (ViewMouseClick != null) ViewMouseClick(this, e); };
			view.MouseDoubleClick += delegate(object s, MouseEventArgs e) { if (ViewMouseDoubleClick != null) ViewMouseDoubleClick(this, e); };
			view.MouseDown += delegate(object s, MouseEventArgs e) { view.Focus(); if (ViewMouseDown != null) ViewMouseDown(this, e); };
			view.MouseMove += delegate(object s, MouseEventArgs e) { if (ViewMouseMove != null) ViewMouseMove(this, e); };
			view.MouseUp += delegate(object s, MouseEventArgs e) { if (ViewMouseUp != null) ViewMouseUp(this, e); };
			view.MouseWheel += delegate(object s, MouseEventArgs e) { OffsetY -= e.Delta; };

			Controls.Add(view);
			Controls.Add(hScroll);
			Controls.Add(vScroll);
			Controls.Add(toolStrip);
		}

		#region Eigenschaften
		/// <summary>
		/// The control the graph is drawn on; mouse and drag positions are relative to it.
		/// </summary>
		public Control ViewControl
		{
			get { return view; }
		}

		public float Zoom
		{
			get { return zoom; }
			set
			{
				if (value <= 0 || value == zoom) return;
				zoom = value;
				foreach (ToolStripItem item in toolStrip.Items)
					if (item.Tag is float)
						((ToolStripButton)item).Checked = (float)item.Tag == zoom;
				if (ZoomChanged != null) ZoomChanged(this, EventArgs.Empty);
				view.Invalidate();
			}
		}

		public int OffsetX
		{
			get { return hScroll.Value; }
			set { hScroll.Value = Math.Max(0, Math.Min(value, MaxOffsetX)); }
		}

		public int OffsetY
		{
			get { return vScroll.Value; }
			set { vScroll.Value = Math.Max(0, Math.Min(value, MaxOffsetY)); }
		}

		/// <summary>
		/// Largest offset; a smaller one pulls the offset back within it.
		/// </summary>
		public int MaxOffsetX
		{
			get { return maxOffsetX; }
			set { maxOffsetX = Math.Max(0, value); SetMaximum(hScroll, maxOffsetX, view.Width); }
		}

		public int MaxOffsetY
		{
			get { return maxOffsetY; }
			set { maxOffsetY = Math.Max(0, value); SetMaximum(vScroll, maxOffsetY, view.Height); }
		}
		#endregion

		#region Werkzeuge
		/// <summary>
		/// Shows one button per tool in front of the zoom buttons, replacing earlier tool buttons.
		/// </summary>
		public void RegisterUserToolButtons(IEditorTool[] tools)
		{
			while (toolStrip.Items[0] != zoomSeparator)
				toolStrip.Items.RemoveAt(0);
			for (int i = 0; i < tools.Length; i++)
			{
				IEditorTool tool = tools[i];
				ToolStripButton b = new ToolStripButton(tool.Caption, tool.Icon);
				b.ToolTipText = tool.Description;
				b.Tag = tool;
				b.Click += delegate { if (ToolButtonClick != null) ToolButtonClick(this, new ToolButtonEventArgs(tool)); };
				toolStrip.Items.Insert(i, b);
			}
		}

		/// <summary>
		/// Checks the button of the tool's type (the editor passes fresh instances) and unchecks the others.
		/// </summary>
		public void SelectUserToolButton(IEditorTool tool)
		{
			foreach (ToolStripItem item in toolStrip.Items)
				if (item.Tag is IEditorTool)
					((ToolStripButton)item).Checked = tool != null && item.Tag.GetType() == tool.GetType();
		}
		#endregion

		private void AddZoomButton(float factor, Image image)
		{
			ToolStripButton b = new ToolStripButton((int)(factor * 100) + " %", image);
			b.DisplayStyle = ToolStripItemDisplayStyle.Text;
			b.Tag = factor;
			b.Checked = factor == zoom;
			b.Click += delegate { Zoom = factor; };
			toolStrip.Items.Add(b);
		}

		/// <summary>
		/// A scroll bar reaches Maximum - LargeChange + 1, so the page is added to the maximum.
		/// </summary>
		private static void SetMaximum(ScrollBar bar, int max, int page)
		{
			if (bar.Value > max) bar.Value = max;
			page = Math.Max(1, page);
			bar.Maximum = max + page - 1;
			bar.LargeChange = page;
		}

		/// <summary>
		/// A selectable, double-buffered panel, so it takes the keyboard focus and paints without flicker.
		/// </summary>
		private class ViewPanel : Panel
		{
			public ViewPanel()
			{
				SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			}

			/// <summary>Arrow keys move the selected node, so they must not move the focus.</summary>
			protected override bool IsInputKey(Keys keyData)
			{
				switch (keyData & Keys.KeyCode)
				{
				case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
					return true;
				}
				return base.IsInputKey(keyData);
			}
		}
	}
}
