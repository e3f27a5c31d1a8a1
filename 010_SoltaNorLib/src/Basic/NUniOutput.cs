/*
 * Shows the token currently arriving on the node's single input, both on the node face and in a
 * control-panel label. Work repaints the custom area and, if a control panel exists, passes the
 * token text to the label through ThreadHelper.SaveInvoke. The painted area stays empty until the
 * input is connected; once it is, the area shows the source port's name underlined with the token
 * text below it.
 */
using SoltaNor.Types.Base;
using System.Drawing;
using SoltaNor.Core;
using System;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;
using System.Windows.Forms;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic {
	/// <summary>
	/// UniOutput - just a debug-helper node
	/// </summary>
	[StaticNodeInfo(typeof(NUniOutput), "GetNodeInfo")]
	public class NUniOutput : VisualNode {
		readonly InPort iP;

		Label lbl;

		public static NodeInfoAttribute GetNodeInfo() {
			return new NodeInfoAttribute(Resources.NUniOutput_Caption, Resources.Group_Basis, Resources.NUniOutput_Description);
		}

		public NUniOutput()
			: base(true, true) {
			iP = new InPort(this, "input");
		}

		/// <summary>
		/// Maps the input's token state to text: resource strings for Invalid and NotSet, the value
		/// through Convert.ToString for Valid, and null for any other state.
		/// </summary>
		string GetCurrentTokenString() {
			TokenState si = iP.CurrentTokenState;
			switch (si) {
				case TokenState.Invalid: return Resources.TokenState_Invalid;
				case TokenState.NotSet: return Resources.TokenState_NotSet;
				case TokenState.Valid: return Convert.ToString(iP.CurrentTokenValue);
			}
			return null;
		}

		protected override void InitVisualization(NodeVisualization nVis) {
			nVis.ClientWidth = 100;
			nVis.ClientHeight = 30;
			nVis.ShowName = false;
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp) {
			if (!iP.IsConnected()) return;

			using (Font f = new Font(pp.GetFont(ThemeFont.Normal), FontStyle.Underline)) {
				g.DrawString(iP.ConnectedOutPort.Name, f, pp.GetBrush(ThemeColor.Text), area.Left, area.Top);
			}

			// Drawn 14 pixels lower so the value sits beneath the underlined port name.
			g.DrawString(GetCurrentTokenString(), pp.GetFont(ThemeFont.Normal), pp.GetBrush(ThemeColor.Text), area.Left, area.Top + 14);
		}

		protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt) {
			lbl = new Label();
			lbl.Dock = DockStyle.Fill;
			lbl.TextAlign = ContentAlignment.TopLeft;
			ctrlPanelExt.Control = lbl;
		}

		public override void Work(TokenSet ts) {
			SaveRepaintCustomArea();

			// lbl is only created by InitControlPanel, so the label is updated only when a control
			// panel extension is present.
			if (NodeControlPanelExtension != null) {
				ThreadHelper.SaveInvoke(lbl, UpdateLabel, GetCurrentTokenString());
			}
		}

		void UpdateLabel(string txt) {
			lbl.Text = txt;
		}
	}
}
