/*
 * Shows a string inside the node. The stringIn token is passed unchanged to stringOut, and its
 * string value is kept for drawing. Setting Value triggers a resize. With AutoSize, the client
 * area is measured from the text in the minor label font; otherwise FixedWidth and FixedHeight are
 * used. Either way the ports are arranged again and a repaint is requested, and PaintCustomArea
 * then draws the text with ellipsis trimming.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.Basic
{
    [ResourceNodeInfo("Basis")]
    public class NString : VisualNode
    {
        private InPort valueIp;
        private OutPort valueOp;

        private string stringValue;

        /// <summary>
        /// The setter skips equal strings (ordinal and null-safe), so resizing and repainting
        /// happen only when the text really changes.
        /// </summary>
        private string Value
        {
            get
            {
                return stringValue;
            }
            set
            {
                if (string.Equals(stringValue, value))
                {
                    return;
                }
                stringValue = value;
                UpdateDisplaySize();
            }
        }

        public bool AutoSize
        {
            get;
            set;
        }

        public float FixedWidth
        {
            get;
            set;
        }

        public float FixedHeight
        {
            get;
            set;
        }
        
        public NString()
            : base(true, false)
        {
            valueIp = new InPort(this, "stringIn", new Type[] { typeof(string) });
            valueOp = new OutPort(this, "stringOut", typeof(string));

            AttachExtension(new InPortPersistenceExt());

            AutoSize = true;
            FixedWidth = 200;
            FixedHeight = 20;
        }

        public override void Work(TokenSet ts)
        {
            Token t = ts[valueIp];
            // A null or empty value shrinks the node to the 8 by 8 placeholder size.
            Value = t.GetValue<string>(null);
            // The incoming token itself is passed on rather than a new one built from Value.
            valueOp.UpdateToken(t);
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);
            nVis.ShowName = false;

            valueIp.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            valueOp.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 0));

            // Sizing is applied here because Value may have been set before a visualization
            // existed, when the parameterless overload does nothing.
            UpdateDisplaySize(nVis);
        }

        /// <summary>
        /// Called from the Value setter; without a visualization there is nothing to size.
        /// </summary>
        private void UpdateDisplaySize()
        {
            if (NodeVisualization != null)
            {
                UpdateDisplaySize(NodeVisualization);
            }
        }

        private void UpdateDisplaySize(NodeVisualization nVis)
        {
            if (AutoSize)
            {
                // Empty text still gets a small 8 by 8 area so the node stays visible.
                if (string.IsNullOrEmpty(Value))
                {
                    nVis.ClientWidth = 8;
                    nVis.ClientHeight = 8;
                }
                else
                {
                    Font pf = nVis.GraphVisualization.PaintProperties.GetFont(ThemeFont.MinorLabel);
                    SizeF size = SoltaNor.Ext.Visual.NodeVisualization.MeasureString(Value, pf);
                    // Width gets 2 pixels of padding on each side, matching the Inflate(-2, 0) in
                    // PaintCustomArea, while height gets none. Example: text measured at 40 by 13
                    // gives a 44 by 13 area.
                    nVis.ClientWidth = size.Width + 2 * 2;
                    nVis.ClientHeight = size.Height + 0 * 2;
                }
            }
            else
            {
                nVis.ClientWidth = FixedWidth;
                nVis.ClientHeight = FixedHeight;
            }
            nVis.ArrangePorts();
            SaveRepaintNode();
        }

        protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
        {
            if (string.IsNullOrEmpty(Value))
            {
                return;
            }
            StringFormat strF = new StringFormat();
            {
                strF.Alignment = StringAlignment.Near;
                strF.LineAlignment = StringAlignment.Near;
                // Text longer than the area, for instance under a fixed size, is cut with an
                // ellipsis.
                strF.Trimming = StringTrimming.EllipsisCharacter;
            }
            // Removes the 2-pixel horizontal padding added in UpdateDisplaySize, so the text
            // starts inside it.
            area.Inflate(-2, 0);
            area.Y = area.Y;
            g.DrawString(Value, pp.GetFont(ThemeFont.MinorLabel), pp.GetBrush(ThemeColor.NodeClientText), area, strF);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
        }
    }
}
