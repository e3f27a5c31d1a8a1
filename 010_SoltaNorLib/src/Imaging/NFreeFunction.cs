/*
 * Provides an editable 256-entry byte lookup table as a node output, starting as the identity
 * mapping. Edits in the control-panel editor activate the node, and Work then republishes the
 * table and repaints a 64x64 preview of its curve. The table is persisted as semicolon-separated
 * decimal values and is sent on the output again after restore.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using SoltaNor.Core;
using SoltaNor.Types.Base;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.Imaging
{
    [StaticNodeInfo(typeof(NFreeFunction), "GetNodeInfo")]
    public class NFreeFunction : VisualNode
    {
        private readonly OutPort transOP;
        private readonly Vector<byte> trans;
        private TransferFunctionEditor editor;

        #region Static Methods

        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(Properties.Resources.NFreeFunction_Caption,
                Properties.Resources.Group_Imaging,
                Properties.Resources.NFreeFunction_Description); 
        }

        #endregion

        public NFreeFunction()
            : base(true, true)
        {
            transOP = new OutPort(this, "function", typeof(Vector<byte>));
            AttachExtension(new InPortPersistenceExt());

            // Index i maps to value i, so an unedited table passes values through unchanged.
            trans = new Vector<byte>(256);
            for (int i = 0; i < 256; ++i)
                trans[i] = (byte)i;
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            transOP.UpdateToken(trans);
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            nVis.ClientWidth = 64;
            nVis.ClientHeight = 64;

            // Output rechts neben dem Knoten anzeigen
            transOP.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 0));
        }

        protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt)
        {
            base.InitControlPanel(ctrlPanelExt);

            editor = new TransferFunctionEditor();
            editor.Values = trans;
            editor.ValuesChanged += editor_ValuesChanged;
            editor.Dock = DockStyle.Fill;
            // The editor scrolls in a control panel smaller than its buttons reach.
            editor.MinimumSize = Size.Empty;
            editor.AutoScroll = true;
            ctrlPanelExt.Control = editor;
        }

        private void editor_ValuesChanged(object sender, EventArgs e)
        {
            // Activation leads to Work, which pushes the current table to the output and redraws
            // the preview.
            Activate();
        }

        public override void Work(TokenSet ts)
        {
            transOP.UpdateToken(trans);
            SaveRepaintCustomArea();
        }

        protected override void PaintCustomArea(Graphics g, 
            RectangleF area, IPaintProperties pp)
        {
            SmoothingMode m = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            g.FillRectangle(Brushes.White, area);

            // The shape has 64 curve points plus a right-edge point, two bottom corners and a
            // left-edge point that close the filled polygon.
            PointF[] bp = new PointF[64 + 4];
            int i;
            for (i = 0; i < 64; ++i)
            {
                // Every fourth entry is sampled, and values are quartered so that 0..255 fits the
                // 64-pixel height. For example, entry 128 of the identity table plots 32 pixels
                // above the bottom.
                float v = trans.GetValue(i*4)/4.0f;
                bp[i] = new PointF(area.Left + i, area.Bottom - v);
            }
            bp[i++] = new PointF(area.Right, area.Bottom - trans.GetValue(255) / 4.0f);
            bp[i++] = new PointF(area.Right, area.Bottom);
            bp[i++] = new PointF(area.Left, area.Bottom);
            bp[i] = new PointF(area.Left, area.Bottom - trans.GetValue(0) / 4.0f);
            g.FillPolygon(Brushes.Black, bp);

            // Restores the caller's smoothing mode so the antialias setting does not carry into
            // later painting.
            g.SmoothingMode = m;
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            // The identity table is stored as "0;1;2;...;255".
            pw.WriteProperty("transfer", String.Join(";", 
                Array.ConvertAll<byte, string>((byte[])trans, delegate(byte v) { return v.ToString(); })));
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            string sTrans = pr.ReadPropertyAsString("transfer", null);
            if (sTrans != null)
            {
                string[] vals = sTrans.Split(';');
                // Byte.Parse throws on any entry that is not a number in 0..255.
                byte[] transV = Array.ConvertAll<string, byte>(vals, delegate(string s) { return Byte.Parse(s); });
                // Copies only as many entries as both arrays hold; a shorter stored list leaves
                // the remaining entries as they were.
                for (int i=0; i < Math.Min(transV.Length, trans.Length); ++i)
                    trans[i] = transV[i];

                transOP.UpdateToken(trans);
            }
        }
    }
}
