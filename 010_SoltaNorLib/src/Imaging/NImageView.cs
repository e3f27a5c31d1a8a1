/*
 * Shows an incoming ARGB, RGB or byte-matrix image in a zoomable view and publishes the user's
 * selection as a rectangle and two points. Work turns the input into a Bitmap, hands it to the
 * view through ThreadHelper.SaveInvoke and publishes any pending selection. The view and its
 * viewport extension are created lazily in BeforeUseExtension. Until then, caption, zoom, visible
 * region and selection live in fields, which the view's event handlers keep current and which
 * OnStore and OnRestore persist. The newSelection flag links a selection event or a restore to the
 * next Work, the only place the selection out-ports are written.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using de.torriren.controls;

using SoltaNor.Core;

using SoltaNor.Model;
using SoltaNor.Persistence;

using SoltaNor.Ext.Visual;

using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;


using BasePictureBox = System.Windows.Forms.PictureBox;
using ResultView = de.torriren.controls.ZoomPictureBox;

namespace SoltaNor.Lib.Imaging
{
    [StaticNodeInfo(typeof(NImageView), "GetNodeInfo")]
    public class NImageView : VisualNode
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                Properties.Resources.NImageView_Caption,
                Properties.Resources.Group_Imaging,
                Properties.Resources.NImageView_Description);
        }

        /// <summary>
        /// Shared by all instances and incremented once per construction, so default captions are
        /// numbered 1, 2, 3 in creation order.
        /// </summary>
        private static int counter = 1;
        private readonly string defCaption;

        private readonly InPort inP;
        private readonly InPort captionIP;

        private readonly OutPort selRectOP;
        private readonly OutPort selP1OP;
        private readonly OutPort selP2OP;

        // Persisted state
        private string caption;
        /// <summary>
        /// imgRegion and imgZoom mirror the view's visible part and zoom, and they are stored only
        /// while a bitmap is shown.
        /// </summary>
        private Rectangle imgRegion;
        private float imgZoom;
        private Point selP1;
        private Point selP2;
        private ResultView.SelectionStates selState;

        // Unpersisted state
        private ViewPortExtension viewPort;
        private ResultView view;
        private Bitmap bmp;
        /// <summary>
        /// Set when the selection changes or is restored, and cleared once the out-ports have been
        /// updated.
        /// </summary>
        private bool newSelection;

        private static int GetNumber()
        {
            return counter++;
        }

        public NImageView()
            : base(true, false)
        {
            // This numbered caption is fixed per instance and serves as the fallback when the
            // caption token or stored property has no value.
            defCaption = Properties.Resources.NImageView_DefCaption + " " + GetNumber();
            imgZoom = 1;

            // 'image'
            inP = new InPort(this, "image", typeof(ARGBImage), typeof(RGBImage), typeof(Matrix<byte>));
            // 'caption'
            captionIP = new InPort(this, "caption", typeof(string));

            // 'selection'
            selRectOP = new OutPort(this, "selection", typeof(Rectangle));
            // 'point1'
            selP1OP = new OutPort(this, "point1", typeof(Point));
            // 'point2'
            selP2OP = new OutPort(this, "point2", typeof(Point));

            RegisterStreamInPorts(inP);

            IsSynchronizationModeChangeable = true;
            SynchronizationMode = SynchronizationMode.IndexGroup;
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            caption = defCaption;
            // Pushing the default into the caption port keeps the port and the caption field in
            // agreement.
            captionIP.UpdateToken(new Token(defCaption));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            nVis.ClientHeight = 16;
            nVis.ClientWidth = 64;
            nVis.UseCaptionWidth = true;

            captionIP.AttachExtension(
                new PortVisualization(PortOrientation.LEFT, 0));

            selRectOP.AttachExtension(
                new PortVisualization(PortOrientation.RIGHT, 0));
            selP1OP.AttachExtension(
                new PortVisualization(PortOrientation.RIGHT, 1));
            selP2OP.AttachExtension(
                new PortVisualization(PortOrientation.RIGHT, 2));
        }

        protected override void BeforeUseExtension(Type type)
        {
            // Builds the view only on the first request for a ViewPortExtension. Zoom and region
            // are applied before ViewChanged is subscribed, so applying them does not call
            // NotifyViewChanged.
            if (type == typeof(ViewPortExtension) && viewPort == null)
            {
                view = new ResultView();
                view.Dock = DockStyle.Fill;
                view.ShowSelectionTools = true;
                view.Padding = new Padding(6);
                view.SelectionChanged += NotifySelectionChanged;
                view.Zoom = imgZoom;
                view.ImageRegion = imgRegion;
                view.SetSelection(selP1, selP2, selState);
                view.ViewChanged += NotifyViewChanged;

                viewPort = new ViewPortExtension("ViewPort", caption);
                viewPort.Icon = Properties.Resources.ImageViewPort;
                viewPort.ViewPortControl = view;

                AttachExtension(viewPort);
            }
        }

        private void NotifyViewChanged(float zoom, Point center)
        {
            // Takes the values from the view's own properties rather than from the event
            // arguments.
            imgRegion = view.ImageRegion;
            imgZoom = view.Zoom;
        }

        private void NotifySelectionChanged(object sender, EventArgs e)
        {
            selState = view.SelectionState;
            // When the selection is cleared, the previous points stay in the fields but are
            // neither published nor stored.
            if (selState != ResultView.SelectionStates.None)
            {
                selP1 = view.SelectionPoint1;
                selP2 = view.SelectionPoint2;
            }
            newSelection = true;
            Activate();
        }

        protected override void PaintCustomArea(
            Graphics g, RectangleF area, IPaintProperties pp)
        {
            Brush b = SystemBrushes.ControlText;
            g.DrawString(caption, SystemFonts.DefaultFont, b,
               area.X + 0.1f, area.Y + 0.075f);
        }

        public override void Work(TokenSet ts)
        {
            Token captionToken = ts[captionIP];
            // Only a Valid caption token changes the caption; any other state keeps the current
            // one.
            if (captionToken.State == TokenState.Valid)
            {
                caption = captionToken.GetValue<string>(defCaption);
                if (viewPort != null)
                {
                    viewPort.Caption = caption;
                    SaveRepaintCustomArea();
                }
            }

            Token sourceToken = ts[inP];
            // bmp is rebuilt on every call and stays null when the input is NotSet, the type is
            // unsupported or the value is null. UpdateView then passes that null to the view.
            if (sourceToken.State == TokenState.NotSet)
            {
                bmp = null;
            }
            else
            {
                bmp = null;
                if (inP.SupportedDataType == typeof(ARGBImage))
                {
                    ARGBImage img = sourceToken.GetValue<ARGBImage>(null);
                    if (img != null)
                    {
                        bmp = img.ToBitmap();
                    }
                }
                else if (inP.SupportedDataType == typeof(RGBImage))
                {
                    RGBImage img = sourceToken.GetValue<RGBImage>(null);
                    if (img != null)
                    {
                        bmp = img.ToBitmap();
                    }
                }
                else if (inP.SupportedDataType == typeof(Matrix<byte>))
                {
                    Matrix<byte> img = sourceToken.GetValue<Matrix<byte>>(null);
                    if (img != null)
                    {
                        bmp = Types.Imaging.ColorTools.BitmapFromMatrix(img);
                    }
                }
            }

            UpdateSelectionOutPorts();

            // UpdateView checks viewPort itself, because the view may not have been created yet.
            ThreadHelper.SaveInvoke(view, UpdateView);
        }

        private void UpdateSelectionOutPorts()
        {
            if (newSelection)
            {
                if (selState != ResultView.SelectionStates.None)
                {
                    selP1OP.UpdateToken(new Token(selP1));
                    selP2OP.UpdateToken(new Token(selP2));
                    // The rectangle is derived from the two corner points by
                    // ControlTools.CalcRectangle.
                    selRectOP.UpdateToken(new Token(ControlTools.CalcRectangle(selP1, selP2)));
                }
                else
                {
                    // A cleared selection sets all three selection out-ports to NotSet.
                    selRectOP.UpdateTokenNotSet();
                    selP1OP.UpdateTokenNotSet();
                    selP2OP.UpdateTokenNotSet();
                }
                newSelection = false;
            }
        }

        private void UpdateView()
        {
            if (viewPort == null) return;

            view.Image = bmp;
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);
            pw.WriteProperty("caption", caption);
            pw.WritePropertyEnum("selectionState", selState);
            if (selState != ResultView.SelectionStates.None)
            {
                pw.WriteProperty("selection_p1_x", selP1.X);
                pw.WriteProperty("selection_p1_y", selP1.Y);
                pw.WriteProperty("selection_p2_x", selP2.X);
                pw.WriteProperty("selection_p2_y", selP2.Y);
            }
            // The view region and zoom are written only while an image is shown.
            if (bmp != null)
            {
                pw.WriteProperty("view_region_x", imgRegion.X);
                pw.WriteProperty("view_region_y", imgRegion.Y);
                pw.WriteProperty("view_region_w", imgRegion.Width);
                pw.WriteProperty("view_region_h", imgRegion.Height);
                pw.WriteProperty("view_zoom", imgZoom);
            }
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
            caption = pr.ReadPropertyAsString("caption", defCaption);
            captionIP.UpdateToken(new Token(caption));
            // Points are read only for a selection state other than None, matching what OnStore
            // wrote.
            selState = pr.ReadPropertyAsEnum("selectionState", ResultView.SelectionStates.None);
            if (selState != ResultView.SelectionStates.None)
            {
                selP1 = new Point(
                      pr.ReadPropertyAsInt32("selection_p1_x", 0),
                      pr.ReadPropertyAsInt32("selection_p1_y", 0));
                selP2 = new Point(
                      pr.ReadPropertyAsInt32("selection_p2_x", 0),
                      pr.ReadPropertyAsInt32("selection_p2_y", 0));
            }
            // Marks the restored selection so that the next Work publishes it on the out-ports.
            newSelection = true;
            // Missing keys give an empty region and a zoom of 1.
            imgRegion = new Rectangle(pr.ReadPropertyAsInt32("view_region_x", 0),
                                      pr.ReadPropertyAsInt32("view_region_y", 0),
                                      pr.ReadPropertyAsInt32("view_region_w", 0),
                                      pr.ReadPropertyAsInt32("view_region_h", 0));
            imgZoom = pr.ReadPropertyAsSingle("view_zoom", 1);

            // If the view already exists, the restored values go straight to it; otherwise
            // BeforeUseExtension applies them when it creates the view.
            if (viewPort != null)
            {
                view.Zoom = imgZoom;
                view.ImageRegion = imgRegion;
                view.SetSelection(selP1, selP2, selState);
            }
        }

    }
}
