/*
 * A node that adds two integer inputs and sends the sum out on its output port. The host calls
 * BeforeUseExtension before it uses an extension, and the node then builds and attaches the
 * matching visual node, control panel or view port the first time only. Work computes the sum,
 * emits it, and refreshes whichever of those extensions already exist. The fields for the paint
 * area, text box and animation are set up only when their extension is created, so later code
 * checks for null first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;

namespace SoltaNor.Examples
{
    
    [StaticNodeInfo(typeof(NSampleNode), "GetNodeInfo")]
    public class NSampleNode : Node
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("Addition", "Beispiele", "Addiert zwei Int32 Werte.");
        }

        /// <summary>
        /// Ports "a" and "b" feed these fields, and port "c" is fired through the resultUpdate
        /// delegate. InitVisualization looks up the same names with the indexer.
        /// </summary>
        [InPortInfo("a")]
        public int valueA;
        [InPortInfo("b")]
        public int valueB;
        [OutPortInfo("c", typeof(int))]
        public OutPortHandler resultUpdate;



        NodeVisualization nodeVisualization;
        ViewPortExtension viewPortExtension;
        NodeControlPanelExtension nodeControlPanelExtension;

        TextBox textBox;
        Animation demoAnimation;

        public NSampleNode()
        {
            this.AttachExtension(new InPortPersistenceExt());
        }

        /// <summary>
        /// Ids other than these two are ignored, so no extension is attached for them.
        /// </summary>
        protected override void BeforeUseExtension(string id)
        {
            switch (id)
            {
                case "DNVisual:VisualNode":
                    InitVisualization();
                    break;

                case "DNVisual:NodeControlPanel":
                    InitControlPanel();
                    break;
            }
        }

        protected override void BeforeUseExtension(Type type)
        {
            if (type == typeof(ViewPortExtension))
            {
                InitViewPort();
                return;
            }
        }

        void InitVisualization()
        {
            // This guard keeps the setup idempotent, so repeated requests still attach only one
            // visualization and subscribe the paint handler only once.
            if (nodeVisualization != null)
                return;

            nodeVisualization = new NodeVisualization();
            nodeVisualization.ClientHeight = 32;
            nodeVisualization.ClientWidth = 64;

            nodeVisualization.CustomAreaPaint += new PaintEventHandler(CustomAreaPaint);
            // Inputs a and b are placed on the left edge and output c on the right.
            this["a"].AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
            this["b"].AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            this["c"].AttachExtension(new PortVisualization(PortOrientation.RIGHT, 1));
            this.AttachExtension(nodeVisualization);
        }

        void InitControlPanel()
        {
            if (nodeControlPanelExtension != null)
                return;

            nodeControlPanelExtension = new NodeControlPanelExtension();
            demoAnimation = new Animation();
            demoAnimation.Dock = DockStyle.Fill;
            nodeControlPanelExtension.Control = demoAnimation;
            // The animation runs only while the panel is shown.
            nodeControlPanelExtension.Show += delegate(object d, EventArgs e) { demoAnimation.AnimationEnabled = true; };
            nodeControlPanelExtension.Hide += delegate(object d, EventArgs e) { demoAnimation.AnimationEnabled = false; };
            this.AttachExtension(nodeControlPanelExtension);
        }

        void InitViewPort()
        {
            if (viewPortExtension != null)
                return;

            viewPortExtension = new ViewPortExtension("DemoView", "Additionsergebnisse");

            textBox = new TextBox();
            textBox.Dock = DockStyle.Fill;
            textBox.Multiline = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.WordWrap = false;

            viewPortExtension.ViewPortControl = textBox;
            this.AttachExtension(viewPortExtension);
        }

        void CustomAreaPaint(object sender, PaintEventArgs e)
        {
            RectangleF world = nodeVisualization.ClientRectangle;

            // The seed is the current millisecond (0 to 999), so each repaint usually draws new
            // colours. Two paints in the same millisecond value repeat the same gradient.
            // Next(255) gives channels from 0 to 254.
            Random rand = new Random(DateTime.Now.Millisecond);
            Color c1 = Color.FromArgb(rand.Next(255), rand.Next(255), rand.Next(255));
            Color c2 = Color.FromArgb(rand.Next(255), rand.Next(255), rand.Next(255));
            LinearGradientBrush lgb = new LinearGradientBrush(
                world.Location,
                new Point((int)(world.Left + world.Width), (int)(world.Top + world.Height)),
                c1,
                c2);

            e.Graphics.FillRectangle(lgb, nodeVisualization.ClientRectangle);
            // The brush is created on every paint, so it is disposed here.
            lgb.Dispose();
        }
        int result;

        public override void Work()
        {
            // In the default unchecked context, int.MaxValue + 1 wraps to int.MinValue.
            result = valueA + valueB;
            resultUpdate(new Token(result));

            // The text box exists only after InitViewPort, which also sets viewPortExtension, so
            // this check covers the text box too.
            if(viewPortExtension != null)
            ThreadHelper.SaveInvoke<string>(textBox, delegate(string text) { textBox.Text += text; }, "Ergebnis = " + result + Environment.NewLine);

            if(nodeVisualization != null)
                nodeVisualization.RepaintCustomArea();
        }


        /// <summary>
        /// The node stores no properties of its own here, only what the base class writes.
        /// </summary>
        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
        }
    }
}
