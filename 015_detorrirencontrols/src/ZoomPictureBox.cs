/*
 * Displays an image in a Panel at an adjustable zoom, with a toolbar of commands painted over the
 * image while the pointer is inside the control. The shared view state is imgRegion (where the
 * image lies, in control coordinates) and zoom. Zoom, SetView, ViewFit, MoveView, the resize
 * handler and the tools all pass a requested rectangle to the ImageRegion setter, which clamps and
 * positions it, repaints and raises ViewChanged. Mouse input goes either to a toolbar command or
 * to the active tool. Another instance can follow this view through Master and ViewChanged.
 */
namespace de.torriren.controls
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using System;
    using System.Drawing.Drawing2D;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// <para>Zoombare Anzeige von Bildern mit Anpassung auf den verfügbaren Platz.</para>
    /// </summary>
    public class ZoomPictureBox : Panel
    {

        #region Style Ressources

        /// <summary>
        /// Color matrix that PaintButton applies through ImageAttributes when it draws the icon of
        /// a disabled command.
        /// </summary>
        private readonly ColorMatrix grayColorMatrix = new ColorMatrix(
            new float[][] { 
                new float[] { 0.3f, 0.3f, 0.3f, 0, 0 }, 
                new float[] { 0.6f, 0.6f, 0.6f, 0, 0 },
                new float[] { 0.1f, 0.1f, 0.1f, 0, 0 },
                new float[] { 0, 0, 0, 0.6f, 0 },
                new float[] { 0, 0, 0, 0, 1 } });

        /// <summary>
        /// Gets or sets the brush, which is used to fill the background of the control.
        /// </summary>
        public Brush BackgroundBrush { get; set; }

        /// <summary>
        /// Gets or sets the color of the first gradient stop for the background of large buttons.
        /// </summary>
        public Color ButtonBack1 { get; set; }

        /// <summary>
        /// Gets or sets the color of the second gradient stop for the background of large buttons.
        /// </summary>
        public Color ButtonBack2 { get; set; }

        /// <summary>
        /// Gets or sets the color of the first gradient stop for the background of hovered large buttons.
        /// </summary>
        public Color ButtonBackHover1 { get; set; }

        /// <summary>
        /// Gets or sets the color of the second gradient stop for the background of hovered large buttons.
        /// </summary>
        public Color ButtonBackHover2 { get; set; }

        /// <summary>
        /// Gets or sets the color of the first gradient stop for the background of disabled large buttons.
        /// </summary>
        public Color ButtonBackDisabled1 { get; set; }

        /// <summary>
        /// Gets or sets the color of the second gradient stop for the background of disabled large buttons.
        /// </summary>
        public Color ButtonBackDisabled2 { get; set; }

        /// <summary>
        /// Gets or sets the color of the first gradient stop for the background of selected large buttons.
        /// </summary>
        public Color ButtonBackSwitched1 { get; set; }

        /// <summary>
        /// Gets or sets the color of the second gradient stop for the background of selected large buttons.
        /// </summary>
        public Color ButtonBackSwitched2 { get; set; }

        /// <summary>
        /// Gets or sets the color of the border of large buttons.
        /// </summary>
        public Color ButtonBorder { get; set; }

        /// <summary>
        /// Gets or sets the color of the border of hovered large buttons.
        /// </summary>
        public Color ButtonBorderHover { get; set; }

        /// <summary>
        /// Gets or sets the color of the border of disabled large buttons.
        /// </summary>
        public Color ButtonBorderDisabled { get; set; }

        /// <summary>
        /// Gets or sets the color of the border of selected large buttons.
        /// </summary>
        public Color ButtonBorderSwitched { get; set; }

        /// <summary>
        /// Gets or sets the interpolation mode, which is used to render the image.
        /// </summary>
        public InterpolationMode InterpolationMode { get; set; }

        /// <summary>
        /// Sets the default hatched background brush, the button colors and the interpolation mode,
        /// so these values exist before any painting.
        /// </summary>
        private void InitializeStyleRessources()
        {
            BackgroundBrush = new HatchBrush(
                HatchStyle.Percent20, 
                Color.DarkGray, 
                Color.LightGray);
            ButtonBack1 = SystemColors.Control;
            ButtonBack2 = SystemColors.ControlDark;
            ButtonBackHover1 = SystemColors.ControlLightLight;
            ButtonBackHover2 = SystemColors.ControlDark;
            ButtonBackDisabled1 = SystemColors.ControlLight;
            ButtonBackDisabled2 = SystemColors.Control;
            ButtonBackSwitched1 = SystemColors.ControlDark;
            ButtonBackSwitched2 = SystemColors.ControlLight;
            ButtonBorder = SystemColors.ControlDark;
            ButtonBorderDisabled = SystemColors.ControlDark;
            ButtonBorderHover = SystemColors.ControlDarkDark;
            ButtonBorderSwitched = SystemColors.ControlDarkDark;
            InterpolationMode = InterpolationMode.HighQualityBilinear;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Represents the command list of the control.
        /// </summary>
        [Browsable(false)]
        public CommandList Commands { get; private set; }

        /// <summary>
        /// Hooks the list and command events, then adds the fixed commands. The list starts with a
        /// separator because UpdateTools treats everything before the first separator as tool
        /// buttons and inserts the tool commands there. The Tag of each zoom preset holds the
        /// factor that Command_Action assigns to Zoom.
        /// </summary>
        private void InitializeCommands()
        {
            Commands = new CommandList();
            Commands.ListChanged += Commands_ListChanged;
            Commands.CommandAction += Command_Action;
            Commands.CommandSwitchedChanged += Command_SwitchedChanged;
            Commands.CommandEnabledChanged += Command_EnabledChanged;
            Commands.CommandVisibleChanged += Command_VisibleChanged;

            cmd400 = new Command
            {
                Text = "400%",
                Description = "Zeigt das Bild mit 4-facher Vergrößerung an.",
                Image = Properties.Resources.pic_400,
                Tag = 4f
            };
            cmd200 = new Command
            {
                Text = "200%",
                Description = "Zeigt das Bild mit 2-facher Vergrößerung an.",
                Image = Properties.Resources.pic_200,
                Tag = 2f
            };
            cmd100 = new Command
            {
                Text = "100%",
                Description = "Zeigt das Bild in originaler Größe an.",
                Image = Properties.Resources.pic_100,
                Tag = 1f
            };
            cmd50 = new Command
            {
                Text = "50%",
                Description = "Zeigt das Bild in der Hälfte der Größe an.",
                Image = Properties.Resources.pic_50,
                Tag = 0.5f
            };
            cmd25 = new Command
            {
                Text = "25%",
                Description = "Zeigt das Bild in einem Viertel der Größe an.",
                Image = Properties.Resources.pic_25,
                Tag = 0.25f
            };
            cmdFit = new Command
            {
                Text = "Einpassen",
                Description = "Passt das Bild in die Darstellungsfläche ein.",
                Image = Properties.Resources.pic_Fit,
            };
            // OnPaint reads this switch: when switched on, the image is drawn with the
            // InterpolationMode property, otherwise with nearest-neighbor.
            cmdInterpolation = new Command
            {
                Text = "Interpolation",
                Description = "Zeigt das Bild interpoliert an.",
                Image = Properties.Resources.pic_InterpolationOff,
                ImageSwitched = Properties.Resources.pic_InterpolationOn,
                IsSwitch = true
            };
            // Hidden until ShowSelectionTools is set. Command_SwitchedChanged copies its switched
            // state into SelectionTool.UseLine.
            cmdSelectMode = new Command
            {
                Text = "Auswahlmodus",
                Description = "Schaltet zwischen Linien- und Rechteckauswahl um.",
                Image = Properties.Resources.pic_Rectangle,
                ImageSwitched = Properties.Resources.pic_Line,
                IsSwitch = true,
                Visible = false
            };
            cmdDelSelection = new Command
            {
                Text = "Auswahl entfernen",
                Description = "Löscht die aktuelle Auswahl.",
                Image = Properties.Resources.pic_DeleteSelection,
                Visible = false
            };
            // Shown only while Master is set (see the Master setter). Its switched state is the
            // IsBoundToMaster value.
            cmdLock = new Command
            {
                Text = "Binden",
                Description = "Bindet die Darstellung an die übergeordnete Darstellungsfläche.",
                Image = Properties.Resources.pic_LockOpen,
                ImageSwitched = Properties.Resources.pic_Lock,
                IsSwitch = true,
                Visible = false
            };
            Commands.AddRange(new Command[] {
                new CommandSeparator(),
                cmd400, 
                cmd200, 
                cmd100, 
                cmd50, 
                cmd25, 
                cmdFit, 
                cmdInterpolation,
                new CommandSeparator(),
                cmdSelectMode,
                cmdDelSelection,
                new CommandSeparator(),
                cmdLock
            });
        }

        /// <summary>
        /// Button rectangles are cached in buttonRegions, and GetButtonRegion looks commands up by
        /// key, so every list change has to rebuild them before the next hit test or paint.
        /// </summary>
        private void Commands_ListChanged(object sender, EventArgs e)
        {
            UpdateButtonRegions();
        }

        /// <summary>
        /// Zoom presets cast their Tag to float, so a preset command needs a float Tag.
        /// DeleteSelection raises no event itself, so SelectionChanged is raised here directly.
        /// </summary>
        private void Command_Action(object sender, CommandEventArgs e)
        {
            if (e.Command == cmdFit) ViewFit();
            if (e.Command == cmd400 || e.Command == cmd200 || e.Command == cmd100 || e.Command == cmd50 || e.Command == cmd25)
                Zoom = (float)e.Command.Tag;
            if (e.Command == cmdDelSelection)
            {
                selectionTool.DeleteSelection();
                Refresh();
                if (SelectionChanged != null) SelectionChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Tool commands are skipped here because toolGroup_Switched handles their switching. For
        /// the lock command this is the only place IsBoundToMasterChanged is raised.
        /// </summary>
        private void Command_SwitchedChanged(object sender, CommandEventArgs e)
        {
            if (toolGroup.Contains(e.Command)) return;
            if (e.Command == cmdSelectMode)
                selectionTool.UseLine = cmdSelectMode.Switched;
            if (e.Command == cmdLock)
                if (IsBoundToMasterChanged != null) IsBoundToMasterChanged(this, new EventArgs());
            Refresh();
        }

        private void Command_EnabledChanged(object sender, CommandEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Visibility changes the toolbar layout, so the regions are rebuilt before the repaint.
        /// </summary>
        private void Command_VisibleChanged(object sender, CommandEventArgs e)
        {
            UpdateButtonRegions();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the value indicating whether the drawing area is synchronized with the parented <see cref="Master"/>.
        /// </summary>
        public bool IsBoundToMaster
        {
            // Backed by the lock command's switch state, so a toolbar click and this property
            // change the same value.
            get { return cmdLock.Switched; }
            set { cmdLock.Switched = value; }
        }

        private Command cmd400;
        private Command cmd200;
        private Command cmd100;
        private Command cmd50;
        private Command cmd25;
        private Command cmdFit;
        private Command cmdDelSelection;
        private Command cmdInterpolation;
        private Command cmdSelectMode;
        private Command cmdLock;

        /// <summary>
        /// Occurs when <see cref="IsBoundToMaster"/> property is changed.
        /// </summary>
        public event EventHandler IsBoundToMasterChanged;

        #endregion

        #region Tools

        /// <summary>
        /// Represents the tool list of the control.
        /// </summary>
        [Browsable(false)]
        public ToolList Tools { get; private set; }

        /// <summary>
        /// Holds the tool commands. Its Switched event handler is the only place where activeTool
        /// is assigned.
        /// </summary>
        private CommandSwitchGroup toolGroup;
        private SelectionTool selectionTool;
        private ITool activeTool;

        /// <summary>
        /// Gets or sets the active tool of the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITool ActiveTool
        {
            get { return activeTool; }
            set
            {
                // The field is not assigned here. Switching the tool's command makes
                // toolGroup_Switched set activeTool, update the cursor and repaint. The value must
                // be a tool whose command is in toolGroup.
                if (activeTool != value)
                {
                    toolGroup.SwitchTo(value.Command);
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Must run after InitializeCommands, because the Tools handlers call UpdateTools, which
        /// edits Commands. The selection tool is kept in a field so the selection API and the
        /// commands can reach it. Its button stays hidden until ShowSelectionTools is set.
        /// </summary>
        private void InitializeTools()
        {
            toolGroup = new CommandSwitchGroup();
            toolGroup.Switched += toolGroup_Switched;

            Tools = new ToolList();
            Tools.ItemAdded += Tools_ItemAdded;
            Tools.ItemRemoved += Tools_ItemRemoved;

            selectionTool = new SelectionTool();
            selectionTool.Command.Visible = false;
            selectionTool.SelectionChanged += selectionTool_SelectionChanged;
            Tools.AddRange(new ITool[] { new MoveTool(), new ZoomTool(), selectionTool });
        }

        /// <summary>
        /// Maps the switched command back to its tool by comparing commands. If no tool owns the
        /// command, activeTool keeps its previous value.
        /// </summary>
        private void toolGroup_Switched(object sender, CommandEventArgs e)
        {
            foreach (var t in Tools)
                if (t.Command == e.Command)
                {
                    activeTool = t;
                    break;
                }
            UpdateCursor();
            Refresh();
        }

        private void Tools_ItemRemoved(object sender, ItemEventArgs<ITool> e)
        {
            UpdateTools();
        }

        private void Tools_ItemAdded(object sender, ItemEventArgs<ITool> e)
        {
            UpdateTools();
        }

        /// <summary>
        /// Rebuilds the tool buttons at the front of the command list. Every command before the
        /// first separator is removed from both toolGroup and Commands. The current tools' commands
        /// are then inserted at index 0 in Tools order, and the first one is switched on. Example:
        /// with [Move, Zoom, Selection, separator, 400%, …] and one tool removed, the three leading
        /// commands go and the two remaining ones are put back before the separator. With no tools
        /// left, nothing is switched and activeTool keeps its last value.
        /// </summary>
        private void UpdateTools()
        {
            int i = 0;
            for (; i < Commands.Count; i++)
            {
                if (Commands[i] is CommandSeparator) break;
                toolGroup.Remove(Commands[i]);
            }
            Commands.RemoveRange(0, i);
            if (Tools.Count > 0)
            {
                var cmds = new Command[Tools.Count];
                for (int j = 0; j < Tools.Count; j++)
                {
                    var cmd = Tools[j].Command;
                    cmds[j] = cmd;
                    toolGroup.Add(cmd);
                }
                Commands.InsertRange(0, cmds);
                toolGroup.SwitchTo(Commands[0]);
            }
        }

        /// <summary>
        /// Pans the image with the left button. The new position is the position at mouse down plus
        /// the total offset from the down point, not a sum of per-event deltas, so rounding in the
        /// ImageRegion setter does not accumulate. The setter still centers or pins the result, so
        /// the image cannot be dragged past the edges of the inner region.
        /// </summary>
        internal class MoveTool : BaseTool
        {

            private Point orgImgLocation;

            public MoveTool()
                : base("Verschieben", "Bewegt die Darstellungsfläche mit der Maus.", Properties.Resources.pic_Hand)
            {
                Cursor = Cursors.Hand;
            }

            public override void NotifyMouseDown(ZoomPictureBox box, Point point, MouseButtons buttons, ref bool refreshView)
            {
                base.NotifyMouseDown(box, point, buttons, ref refreshView);
                if (buttons == MouseButtons.Left)
                    orgImgLocation = box.ImageRegion.Location;
            }

            public override void NotifyMouseMove(ZoomPictureBox box, Point point, Point downPoint, Point delta, MouseButtons buttons, ref bool refreshView)
            {
                if (buttons == MouseButtons.Left)
                {
                    Rectangle r = box.ImageRegion;
                    r.X = orgImgLocation.X + point.X - downPoint.X;
                    r.Y = orgImgLocation.Y + point.Y - downPoint.Y;
                    box.ImageRegion = r;
                }
            }
        }

        internal class ZoomTool : BaseSelectTool
        {

            public ZoomTool()
                : base("Zoomen", "Vergrößert oder verkleinert die Darstellung des Bildes.", Properties.Resources.pic_Zoom)
            { }

            /// <summary>
            /// Ends a zoom drag. A drag under 3 pixels in both directions counts as a click and
            /// doubles the zoom. Otherwise the dragged rectangle is converted to image coordinates
            /// and the smaller fit ratio is used, so the whole rectangle stays visible. The
            /// rectangle's top-left corner is placed at control position 0,0. Example: inner
            /// 400×300 and a 100×50 image-pixel rectangle at (50,20) give z1 4, z2 6 and z 4, so
            /// the region is (-200, -80, width×4, height×4). The ImageRegion setter then pins it.
            /// </summary>
            protected override void FinishInteraction(ZoomPictureBox box)
            {
                Rectangle fr = box.InnerRegion;
                Rectangle mr = MouseRectangle;
                if (Math.Max(mr.Width, mr.Height) < 3)
                    box.Zoom *= 2;
                else
                {
                    Rectangle cr = box.TranslateControlToImage(mr);
                    float z1 = (float)fr.Width / cr.Width;
                    float z2 = (float)fr.Height / cr.Height;
                    float z = z1 < z2 ? z1 : z2;
                    Rectangle r = new Rectangle(
                        -(int)Math.Round(cr.X * z),
                        -(int)Math.Round(cr.Y * z),
                        (int)Math.Round(box.Image.Width * z),
                        (int)Math.Round(box.Image.Height * z));
                    box.ImageRegion = r;
                }
            }

            /// <summary>
            /// A right-button release halves the zoom and skips the base handling, so no
            /// interaction is finished for it. Other buttons go through the base class.
            /// </summary>
            public override void NotifyMouseUp(ZoomPictureBox box, Point point, Point downPoint, MouseButtons buttons, ref bool refreshView)
            {
                if (buttons == MouseButtons.Right)
                    box.Zoom /= 2;
                else
                    base.NotifyMouseUp(box, point, downPoint, buttons, ref refreshView);
            }
        }

        /// <summary>
        /// Keeps one selection in image coordinates: a rectangle in Selection and a line from
        /// Point1 to Point2. Every finished drag fills both, and UseLine decides which one counts
        /// and is drawn.
        /// </summary>
        internal class SelectionTool : BaseSelectTool
        {

            public event EventHandler SelectionChanged;

            public Rectangle Selection { get; set; }

            public Point Point1 { get; set; }

            public Point Point2 { get; set; }

            public bool UseLine { get; set; }

            public SelectionStates SelectionState
            {
                get
                {
                    // A line counts once its end points differ. A rectangle needs at least one
                    // image pixel in each direction, so a clipped rectangle of width 0 leaves the
                    // state at None in rectangle mode.
                    if (UseLine)
                    {
                        if (!Point1.Equals(Point2))
                            return SelectionStates.Line;
                    }
                    else
                    {
                        if (Selection.Width >= 1 && Selection.Height >= 1)
                            return SelectionStates.Rectangle;
                    }
                    return SelectionStates.None;
                }
            }

            /// <summary>
            /// A wide black pen drawn under a thin white one keeps the outline visible on both dark
            /// and light parts of the image.
            /// </summary>
            private readonly Pen pen1 = new Pen(Color.Black, 3);
            private readonly Pen pen2 = new Pen(Color.White, 1.5f);

            public SelectionTool()
                : base("Auswahl", "Auswahl eines Rechtecks oder einer Linie.", Properties.Resources.pic_RectSelection)
            { }

            /// <summary>
            /// Resets both shapes to zero. It raises no event, so callers such as Command_Action
            /// raise SelectionChanged themselves.
            /// </summary>
            public void DeleteSelection()
            {
                Point1 = new Point(0, 0);
                Point2 = new Point(0, 0);
                Selection = new Rectangle(0, 0, 0, 0);
            }

            /// <summary>
            /// Draws the selection in progress in control coordinates, only while a button is held.
            /// The caller's smoothing mode is restored afterwards.
            /// </summary>
            public override void PaintOverlay(ZoomPictureBox box, Graphics g)
            {
                if (!IsMouseDown) return;
                SmoothingMode m = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.HighQuality;
                if (UseLine)
                {
                    g.DrawLine(pen1, MouseDownPoint, MousePoint);
                    g.DrawLine(pen2, MouseDownPoint, MousePoint);
                }
                else
                {
                    g.DrawRectangle(pen1, MouseRectangle);
                    g.DrawRectangle(pen2, MouseRectangle);
                }
                g.SmoothingMode = m;
            }

            /// <summary>
            /// Converts the stored selection from image to control coordinates, so it follows zoom
            /// and panning. In rectangle mode nothing is drawn when the converted rectangle has no
            /// width or height. In both modes nothing is drawn when the converted end points
            /// coincide.
            /// </summary>
            public override void PaintPermanentOverlay(ZoomPictureBox box, Graphics g)
            {
                var r = box.TranslateImageToControl(Selection);
                var pt1 = box.TranslateImageToControl(Point1);
                var pt2 = box.TranslateImageToControl(Point2);
                if (!UseLine)
                    if (r.Width == 0 || r.Height == 0) return;
                if (pt1.Equals(pt2)) return;
                SmoothingMode m = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.HighQuality;
                if (UseLine)
                {
                    g.DrawLine(pen1, pt1, pt2);
                    g.DrawLine(pen2, pt1, pt2);
                }
                else
                {
                    g.DrawRectangle(pen1, r);
                    g.DrawRectangle(pen2, r);
                }
                g.SmoothingMode = m;
            }

            /// <summary>
            /// Converts the finished drag to image coordinates and clips the rectangle to the
            /// image. Example with a 100×80 image: (-10, 5, 50, 20) becomes (0, 5, 40, 20), and
            /// (90, 5, 30, 20), whose Right is 120, becomes (90, 5, 10, 20). End points are clamped
            /// to 0…width and 0…height inclusive. Both shapes are stored regardless of UseLine,
            /// then the view is repainted and SelectionChanged is raised.
            /// </summary>
            protected override void FinishInteraction(ZoomPictureBox box)
            {
                Rectangle r = box.TranslateControlToImage(MouseRectangle);
                Point down = box.TranslateControlToImage(MouseDownPoint);
                Point up = box.TranslateControlToImage(MousePoint);
                Size s = box.Image.Size;
                if (r.X < 0)
                {
                    r.Width += r.X;
                    r.X = 0;
                }
                if (r.Right >= s.Width)
                    r.Width = s.Width - r.X;
                if (r.Y < 0)
                {
                    r.Height += r.Y;
                    r.Y = 0;
                }
                if (r.Bottom >= s.Height)
                    r.Height = s.Height - r.Y;
                down.X = Math.Max(Math.Min(down.X, s.Width), 0);
                down.Y = Math.Max(Math.Min(down.Y, s.Height), 0);
                up.X = Math.Max(Math.Min(up.X, s.Width), 0);
                up.Y = Math.Max(Math.Min(up.Y, s.Height), 0);
                Selection = r;
                Point1 = down;
                Point2 = up;
                box.Refresh();
                if (SelectionChanged != null) SelectionChanged(this, new EventArgs());
            }
        }

        #endregion

        /// <summary>
        /// Current zoom factor. The ImageRegion setter and ViewOriginal write it, and the Zoom
        /// setter writes it directly while no image is set.
        /// </summary>
        private float zoom = 1;
        /// <summary>
        /// Gets or sets the zoom factor of the image.
        /// </summary>
        [Browsable(false)]
        public float Zoom
        {
            get { return zoom; }
            set
            {
                // With an image, the new factor goes through SetView with the image point at the
                // middle of the inner region, so the view zooms around its center. The ImageRegion
                // setter may still clamp the factor. Without an image the value is only stored.
                if (img != null)
                    SetView(value, CalcCenterPoint());
                else
                    zoom = value;
            }
        }

        private Image img;
        /// <summary>
        /// Gets or sets the image wich is to be displayed in the control.
        /// </summary>
        public Image Image
        {
            get { return img; }
            set
            {
                // Setting the same non-null image again only repaints.
                if (img == value && value != null)
                {
                    // Bild nur neu im Darstellungsbereich einpassen
                    Refresh();
                    return;
                }

                img = value;
                if (img != null)
                {
                    if (lastImgSize.Equals(img.Size))
                    {
                        // Bild ist gleich groß, also nur neu zeichnen
                        Refresh();
                    }
                    else
                    {
                        // OnPaint clears repaintFlag. Refresh paints at once when the control is
                        // shown, so the Refresh below runs only if nothing in between painted, for
                        // example when the ImageRegion setter returned early because the rectangle
                        // stayed the same.
                        repaintFlag = true;
                        // lastImgSize is updated only at the end, so here it still holds the
                        // previous image's size. z is the zoom of the previous image, and SetView
                        // builds its rectangle from the old dimensions before the ImageRegion
                        // setter reapplies its rules to the new image. For the first image, a Zoom
                        // other than 1 reapplies the stored region; otherwise the image is shown
                        // at 100%.
                        if (lastImgSize.Width > 0)
                        {
                            // Bildansicht wird an die Veränderung angepasst
                            float z = (float)imgRegion.Width / lastImgSize.Width;
                            Point cp = CalcCenterPoint(imgRegion);
                            SetView(z, cp);
                        }
                        else if (Zoom != 1)
                            ImageRegion = ImageRegion;
                        else
                            ViewOriginal();
                        if (repaintFlag) Refresh();
                    }
                    lastImgSize = img.Size;
                }
                else
                {
                    // Kein Bild mehr -> nur Hintergrund anzeigen
                    Refresh();
                }
                // Runs on every path, because the cursor depends on whether an image is present.
                UpdateCursor();
            }
        }

        private Rectangle imgRegion;
        /// <summary>
        /// Gets or sets the rectangle in which the image is displayed.
        /// </summary>
        [Browsable(false)]
        public Rectangle ImageRegion
        {
            get { return imgRegion; }
            set
            {
                // Without an image the rectangle is stored without checks. With an image, a
                // rectangle narrower or lower than 2 pixels is ignored.
                if (img == null)
                {
                    imgRegion = value;
                    return;
                }
                if (value.Width < 2 || value.Height < 2) return;
                Rectangle inner = InnerRegion;
                bool changed = false;
                // z is the requested zoom, taken from the width. cp is the image point that would
                // sit at the middle of the inner region, so later adjustments can keep that point
                // centered.
                float z = (float)value.Width / img.Width;
                Point cp = CalcCenterPoint(value);
                // Below 1/8 the image may shrink only until it fits: z becomes the smaller of the
                // fit zoom and 0.125. Example with inner 400×300: a 4000×3000 image requested at
                // 0.05 gets 0.1, and a 1000×800 image requested at 0.1 gets 0.125.
                if (z < 0.125f && img.Width * z < inner.Width && img.Height * z < inner.Height)
                {
                    z = Math.Min(Math.Min((float)inner.Width / img.Width, (float)inner.Height / img.Height), 0.125f);
                    changed = true;
                }
                // An aspect ratio that differs from the image's, or either clamp, triggers a
                // rebuild. The size comes from z and the position from cp, so the view keeps its
                // center point.
                if ((float)img.Width / img.Height != (float)value.Width / value.Height)
                    changed = true;
                if (z > 16)
                {
                    z = 16;
                    changed = true;
                }
                if (changed)
                {
                    value.Width = (int)Math.Round(img.Width * z);
                    value.Height = (int)Math.Round(img.Height * z);
                    value.Location = CalcOffsetFromCenterPoint(z, cp);
                }
                // On each axis, a region smaller than the inner region is centered in it. A larger
                // one is pinned so no gap shows between an image edge and the inner edge. Example
                // with inner (0,0,400,300) and width 800: X 50 becomes 0, and X -500 (right edge
                // 300) becomes -400.
                if (value.Width < inner.Width)
                    value.X = (inner.Width - value.Width) / 2 + inner.X;
                else
                {
                    if (value.Left > inner.Left)
                        value.X = inner.Left;
                    if (value.Right < inner.Right)
                        value.X = inner.Right - value.Width;
                }
                if (value.Height < inner.Height)
                    value.Y = (inner.Height - value.Height) / 2 + inner.Y;
                else
                {
                    if (value.Top > inner.Top)
                        value.Y = inner.Top;
                    if (value.Bottom < inner.Bottom)
                        value.Y = inner.Bottom - value.Height;
                }
                // An unchanged result ends here with no repaint and no ViewChanged, so the
                // repeated ImageRegion = ImageRegion calls in the resize handler cost nothing when
                // the view already fits.
                if (value.Equals(imgRegion)) return;
                zoom = z;
                imgRegion = value;
                Refresh();
                OnViewChanged();
            }
        }

        /// <summary>
        /// Occurs when the zoom or the center point changes.
        /// </summary>
        public event ViewChangeHandler ViewChanged;
        /// <summary>
        /// Calls the external ViewChanged function.
        /// </summary>
        protected void OnViewChanged()
        {
            // Passes the zoom and the image point at the middle of the inner region. Neither
            // depends on this control's size or position, so a follower can apply them with
            // SetView.
            if (ViewChanged != null)
                ViewChanged(zoom, CalcCenterPoint());
        }

        private ZoomPictureBox masterPicBox = null;
        /// <summary>
        /// Gets or sets the parent control from which the bounded views are taken.
        /// </summary>
        public ZoomPictureBox Master
        {
            get { return masterPicBox; }
            set
            {
                // Unhooks the previous master before hooking the new one, so only one master
                // drives this view. The lock button is shown only while a master is set.
                if (masterPicBox != null)
                    masterPicBox.ViewChanged -= masterPicBox_ViewChanged;
                masterPicBox = value;
                if (masterPicBox != null)
                    masterPicBox.ViewChanged += masterPicBox_ViewChanged;
                cmdLock.Visible = masterPicBox != null;
            }
        }

        private void masterPicBox_ViewChanged(float newZoom, Point centerPoint)
        {
            // Followed only while the lock command is switched on. SetView then applies this
            // control's own clamps and centering.
            if (cmdLock.Switched)
                SetView(newZoom, centerPoint);
        }

        #region Transformation

        /// <summary>
        /// Transforms a rectangle from image precision to window precision.
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public Rectangle TranslateImageToControl(Rectangle r)
        {
            // Converts both corners and takes the difference instead of scaling the size, so
            // rectangles that share an edge in the image still share it on screen.
            Point p = TranslateImageToControl(r.Location);
            return new Rectangle(p.X, p.Y, TranslateImageToControlX(r.Right) - p.X, TranslateImageToControlY(r.Bottom) - p.Y);
        }

        /// <summary>
        /// Transforms a point from image precision to window precision.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Point TranslateImageToControl(Point p)
        {
            return new Point(TranslateImageToControlX(p.X), TranslateImageToControlY(p.Y));
        }

        /// <summary>
        /// Transforms a size from image precision to the draw plane precision.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public Size TranslateImageToControl(Size s)
        {
            // Scales only and adds no region offset, unlike the point overloads.
            return new Size((int)Math.Round(s.Width * zoom), (int)Math.Round(s.Height * zoom));
        }

        /// <summary>
        /// Transforms the x component of a point from image precision to window precision.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public int TranslateImageToControlX(int x)
        {
            // Scales the image x by zoom, rounds it and shifts it by the region's left edge.
            // Example: zoom 2 and imgRegion.X 10 turn image x 5 into 20.
            return (int)Math.Round(x * zoom) + imgRegion.X;
        }

        /// <summary>
        /// Transforms the y component of a point from image precision to window precision.
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public int TranslateImageToControlY(int y)
        {
            return (int)Math.Round(y * zoom) + imgRegion.Y;
        }

        /// <summary>
        /// Transforms a rectangle from alterd image precision to image precision.
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public Rectangle TranslateControlToImage(Rectangle r)
        {
            Point p = TranslateControlToImage(r.Location);
            return new Rectangle(p.X, p.Y, TranslateControlToImageX(r.Right) - p.X, TranslateControlToImageY(r.Bottom) - p.Y);
        }

        /// <summary>
        /// Transforms a point from alterd image precision to image precision.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Point TranslateControlToImage(Point p)
        {
            return new Point(TranslateControlToImageX(p.X), TranslateControlToImageY(p.Y));
        }

        /// <summary>
        /// Transforms a size from alterd image precision to image precision.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public Size TranslateControlToImage(Size s)
        {
            // Divides by zoom and ignores the region offset.
            return new Size((int)Math.Round(s.Width / zoom), (int)Math.Round(s.Height / zoom));
        }

        /// <summary>
        /// Transforms the x component of a point from alterd image precision to image precision.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public int TranslateControlToImageX(int x)
        {
            // Inverse of TranslateImageToControlX, rounded to the nearest image pixel. Example:
            // zoom 2 and imgRegion.X 10 turn control x 24 into 7.
            return (int)Math.Round((x - imgRegion.X) / zoom);
        }

        /// <summary>
        /// Transforms the y component of a point from alterd image precision to image precision.
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public int TranslateControlToImageY(int y)
        {
            return (int)Math.Round((y - imgRegion.Y) / zoom);
        }

        #endregion

        #region View Control

        /// <summary>
        /// Gets the center point of the image.
        /// </summary>
        /// <returns></returns>
        public Point GetImageCenter()
        {
            // Returns the middle of ImageRegion in control coordinates, not image coordinates.
            Rectangle r = ImageRegion;
            return new Point(r.X + ImageRegion.Width / 2, ImageRegion.Y + ImageRegion.Height / 2);
        }

        /// <summary>
        /// Moves the view.
        /// </summary>
        /// <param name="x">Horizontal translation in Pixel</param>
        /// <param name="y">Vertical translation in Pixel</param>
        public void MoveView(int x, int y)
        {
            // The ImageRegion setter pins the shifted region, so a move past the edges is cut
            // short, and a move that changes nothing is ignored.
            Rectangle r = ImageRegion;
            ImageRegion = new Rectangle(r.X + x, r.Y + y, r.Width, r.Height);
        }

        /// <summary>
        /// The Image setter sets this before changing the view, and each OnPaint clears it, so the
        /// setter can tell whether a repaint already happened.
        /// </summary>
        bool repaintFlag = false;
        /// <summary>
        /// Size of the image last set. SetView scales from it and the Image setter compares against
        /// it. It is empty until the first image.
        /// </summary>
        Size lastImgSize;

        /// <summary>
        /// Sets the zoom factor and the center point.
        /// </summary>
        /// <param name="newZoom">new zoom factor</param>
        /// <param name="centerPoint">display center point of the image</param>
        public void SetView(float newZoom, Point centerPoint)
        {
            // Builds the target rectangle from lastImgSize and the zoom, capped at 16. Each side
            // is raised to at least 2 pixels, with the other side scaled by the aspect ratio,
            // because the ImageRegion setter ignores smaller rectangles. Example: a 1000×10 image
            // at 0.1 gives 100×1, which becomes 200×2. The location then puts centerPoint in the
            // middle of the inner region.
            if (newZoom > 16) newZoom = 16;
            Size siz = lastImgSize;
            Rectangle r = new Rectangle();
            r.Width = (int)Math.Round(newZoom * siz.Width);
            r.Height = (int)Math.Round(newZoom * siz.Height);
            if (r.Width < 2)
            {
                r.Width = 2;
                r.Height = (int)Math.Round(r.Width * ((float)siz.Height / siz.Width));
            }
            if (r.Height < 2)
            {
                r.Height = 2;
                r.Width = (int)Math.Round(r.Height * ((float)siz.Width / siz.Height));
            }
            r.Location = CalcOffsetFromCenterPoint(newZoom, centerPoint);
            ImageRegion = r;
        }

        /// <summary>
        /// Image point now at the middle of the inner region, converted with the rounding
        /// translation methods.
        /// </summary>
        private Point CalcCenterPoint()
        {
            Rectangle r = InnerRegion;
            return new Point(TranslateControlToImageX(r.X + r.Width / 2), TranslateControlToImageY(r.Y + r.Height / 2));
        }

        /// <summary>
        /// Same point for a candidate region r instead of the current one, using r's own per-axis
        /// scale and a fractional center. Example: inner (0,0,400,300), image 400×300 and r
        /// (-100,-50,800,600) give scales 2 and 2, center (200,150) and result (150,100).
        /// </summary>
        private Point CalcCenterPoint(Rectangle r)
        {
            Rectangle inner = InnerRegion;
            float xr = (float)r.Width / img.Width;
            float yr = (float)r.Height / img.Height;
            float ix = inner.X + inner.Width / 2f;
            float iy = inner.Y + inner.Height / 2f;
            return new Point((int)Math.Round((ix - r.X) / xr), (int)Math.Round((iy - r.Y) / yr));
        }

        /// <summary>
        /// Inverse of CalcCenterPoint: the top-left position that puts image point cp in the middle
        /// of the inner region. Example: cp (150,100), zoom 2 and inner 400×300 give (-100,-50).
        /// </summary>
        private Point CalcOffsetFromCenterPoint(float zoom, Point cp)
        {
            Rectangle r = InnerRegion;
            return new Point(r.X + r.Width / 2 - (int)Math.Round(cp.X * zoom), r.Y + r.Height / 2 - (int)Math.Round(cp.Y * zoom));
        }

        /// <summary>
        /// Gets the internal inner region in which the image is drawn, excluding the border.
        /// </summary>
        private Rectangle InnerRegion
        {
            get
            {
                // Client area minus padding, and minus 1 pixel per side for FixedSingle or 2 for
                // Fixed3D. All clamping and centering works against this rectangle.
                int borderWidth = 0;
                if (BorderStyle == BorderStyle.FixedSingle)
                    borderWidth = 1;
                else if (BorderStyle == BorderStyle.Fixed3D)
                    borderWidth = 2;
                var b = ClientRectangle;
                var p = Padding;
                return new Rectangle(
                    b.X + p.Left + borderWidth,
                    b.Y + p.Top + borderWidth,
                    b.Width - p.Size.Width - 2 * borderWidth,
                    b.Height - p.Size.Height - 2 * borderWidth);
            }
        }

        #endregion

        #region View Modes

        /// <summary>
        /// Changes to fit view mode.
        /// </summary>
        public void ViewFit()
        {
            // Fits along the tighter axis: that side takes the inner region's size and the other
            // side is scaled by the same ratio. Example: inner 400×300 and an 800×400 image give
            // z1 0.5, z2 0.75, so the region is 400×200. The position stays at 0,0 for the
            // ImageRegion setter to place, and the setter's 16× cap still applies to small images.
            if (img != null)
            {
                Rectangle r = InnerRegion;
                int ih = img.Height;
                int iw = img.Width;
                float z1 = (float)r.Width / iw;
                float z2 = (float)r.Height / ih;
                Rectangle newr = new Rectangle();
                if (z1 < z2)
                {
                    newr.Width = r.Width;
                    newr.Height = (int)Math.Round(ih * z1);
                }
                else
                {
                    newr.Width = (int)Math.Round(iw * z2);
                    newr.Height = r.Height;
                }
                ImageRegion = newr;
            }
        }

        /// <summary>
        /// Changes to original zoom factor mode.
        /// </summary>
        public void ViewOriginal()
        {
            // Bypasses the ImageRegion setter. It sets zoom 1, centers on the client rectangle
            // (not the inner region) with no pinning, and raises ViewChanged even if nothing
            // changed. Example: client 400×300 and a 1000×800 image give (-300,-250,1000,800).
            // Without an image it only repaints.
            if (img != null)
            {
                Rectangle r = ClientRectangle;
                zoom = 1;
                imgRegion.X = (int)Math.Round(r.Width / 2d) - (int)Math.Round(img.Width / 2d);
                imgRegion.Y = (int)Math.Round(r.Height / 2d) - (int)Math.Round(img.Height / 2d);
                imgRegion.Width = img.Width;
                imgRegion.Height = img.Height;
                OnViewChanged();
            }
            Refresh();
        }

        #endregion

        #region Mouse

        /// <summary>
        /// What the current press started on. MouseUp resets it to None.
        /// </summary>
        private MouseDownMode mouseDownMode = MouseDownMode.None;
        /// <summary>
        /// Button rectangle for each command, rebuilt by UpdateButtonRegions. Every command in
        /// Commands needs an entry, because GetButtonRegion indexes the dictionary directly.
        /// </summary>
        private readonly Dictionary<Command, Rectangle> buttonRegions = new Dictionary<Command, Rectangle>();
        /// <summary>
        /// Toolbar layout in pixels: 22×22 buttons starting at 8,8, and separators 4 wide.
        /// </summary>
        private const int SEPERATOR_WIDTH = 4;
        private const int TOOLBAR_LEFT = 8;
        private const int TOOLBAR_TOP = 8;
        private const int BUTTON_WIDTH = 22;
        private const int BUTTON_HEIGHT = 22;
        /// <summary>
        /// Bounds of the laid-out toolbar. MouseMove uses it to tell whether the pointer is over
        /// the toolbar.
        /// </summary>
        private Rectangle toolbarRegion;

        /// <summary>
        /// Lays out visible commands from left to right. A separator gets no space when it follows
        /// another laid-out separator with only hidden commands between them. Hidden commands and
        /// skipped separators get an empty rectangle, which hit tests never contain and PaintButton
        /// skips. Example: Move, Zoom, hidden Selection, a separator and 400% land at x 8, 30, 52
        /// (4 wide) and 56.
        /// </summary>
        private void UpdateButtonRegions()
        {
            buttonRegions.Clear();
            int x = TOOLBAR_LEFT;
            bool lastSep = false;
            foreach (Command cmd in Commands)
            {
                var r = new Rectangle(TOOLBAR_LEFT, TOOLBAR_TOP, 0, 0);
                if (cmd.Visible)
                {
                    if (cmd is CommandSeparator)
                    {
                        if (!lastSep)
                        {
                            r = new Rectangle(x, TOOLBAR_TOP, SEPERATOR_WIDTH, BUTTON_HEIGHT);
                            x += SEPERATOR_WIDTH;
                            lastSep = true;
                        }
                    }
                    else
                    {
                        r = new Rectangle(x, TOOLBAR_TOP, BUTTON_WIDTH, BUTTON_HEIGHT);
                        x += BUTTON_WIDTH;
                        lastSep = false;
                    }
                }
                // Dictionary.Add throws on a duplicate key, so a command may appear only once in
                // the list.
                buttonRegions.Add(cmd, r);
            }
            toolbarRegion = new Rectangle(TOOLBAR_LEFT, TOOLBAR_TOP, x - TOOLBAR_LEFT, BUTTON_HEIGHT);
        }

        private Rectangle GetButtonRegion(Command command)
        {
            return buttonRegions[command];
        }

        private Command TestForCommandButton(Point p)
        {
            // No hit while the pointer is outside the control, because the toolbar is painted only
            // then. Separators also have non-empty rectangles, so a point on one returns the
            // separator.
            if (!mouseOverControl) return null;
            foreach (Command c in Commands)
                if (GetButtonRegion(c).Contains(p)) return c;
            return null;
        }

        private void ZoomPictureBox_MouseEnter(object sender, EventArgs e)
        {
            // mouseOverControl gates both toolbar painting and hit testing. The repaint shows or
            // hides the toolbar.
            mouseOverControl = true;
            Refresh();
        }

        private bool mouseOverControl;
        private bool mouseOverToolbar;

        private void ZoomPictureBox_MouseLeave(object sender, EventArgs e)
        {
            mouseOverControl = false;
            Refresh();
        }

        private Point mouseDownPoint;
        private Point lastMousePoint;
        /// <summary>
        /// Toolbar command pressed with the left button. Its action runs on release.
        /// </summary>
        private Command mouseDownCommand;

        private void ZoomPictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Without an image, no mouse input is handled. A left press on a button only records
            // the command, and other buttons pressed on the toolbar are ignored. A press elsewhere
            // goes to the active tool, which can ask for a repaint through refresh.
            if (img == null) return;
            bool refresh = false;
            mouseDownPoint = e.Location;
            Command cmd = TestForCommandButton(e.Location);
            if (cmd != null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    mouseDownMode = MouseDownMode.Toolbar;
                    mouseDownCommand = cmd;
                }
            }
            else
            {
                mouseDownMode = MouseDownMode.Workspace;
                if (activeTool != null)
                    activeTool.NotifyMouseDown(this, e.Location, e.Button, ref refresh);
            }
            lastMousePoint = e.Location;
            if (refresh) Refresh();
        }

        /// <summary>
        /// Button under the pointer, which PaintButton highlights.
        /// </summary>
        Command lastHoverCommand;

        private void ZoomPictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (img == null) return;
            bool refresh = false;

            // Hover tracking runs only between presses. Over a button the cursor becomes an arrow.
            // A repaint is requested when the hovered button changes or the pointer crosses the
            // toolbar border, because buttons are drawn translucent outside it.
            if (mouseDownMode == MouseDownMode.None)
            {
                Command cmd = TestForCommandButton(e.Location);
                if (cmd != null)
                {
                    Cursor = Cursors.Arrow;
                    if (cmd != lastHoverCommand)
                    {
                        lastHoverCommand = cmd;
                        refresh = true;
                    }
                }
                else
                {
                    UpdateCursor();
                    lastHoverCommand = null;
                }
                if (toolbarRegion.Contains(e.Location))
                {
                    if (!mouseOverToolbar)
                    {
                        mouseOverToolbar = true;
                        refresh = true;
                    }
                }
                else
                {
                    if (mouseOverToolbar)
                    {
                        mouseOverToolbar = false;
                        refresh = true;
                    }
                }
            }
            // The active tool sees every move that did not start on the toolbar, plain hovering
            // included. delta is relative to the previous event, and downPoint lets the tool
            // compute totals.
            if (mouseDownMode != MouseDownMode.Toolbar && activeTool != null)
            {
                activeTool.NotifyMouseMove(
                    this,
                    e.Location,
                    mouseDownPoint,
                    new Point(e.Location.X - lastMousePoint.X, e.Location.Y - lastMousePoint.Y),
                    e.Button,
                    ref refresh);
            }
            lastMousePoint = e.Location;
            if (refresh) Refresh();
        }

        private void ZoomPictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            // Focus is requested before the image check, so even an empty control takes the focus
            // when clicked.
            Focus();
            if (img == null) return;
            bool refresh = false;

            if (mouseDownMode == MouseDownMode.Toolbar)
            {
                // The command's action runs on release, wherever the pointer is at that moment.
                mouseDownCommand.NotifyAction();
                mouseDownCommand = null;
            }
            else if (activeTool != null)
            {
                activeTool.NotifyMouseUp(
                    this,
                    e.Location,
                    mouseDownPoint,
                    e.Button,
                    ref refresh);
            }
            mouseDownMode = MouseDownMode.None;

            lastMousePoint = e.Location;
            if (refresh) Refresh();
        }

        private void ZoomPictureBox_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!ClientRectangle.Contains(e.Location)) return;
            // Each wheel step multiplies or divides by √2, so two steps double or halve the zoom.
            // Only the sign of Delta counts. The Zoom setter keeps the view's center fixed, not
            // the pointer position.
            double newZoom = e.Delta > 0 ? Math.Sqrt(2) : 1 / Math.Sqrt(2);
            Zoom = (float)(zoom * newZoom);
        }

        #endregion

        #region Helper

        /// <summary>
        /// Tests a point (in control precision) included in the <see cref="ImageRegion"/>.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool ImageHitTest(Point point)
        {
            return imgRegion.Contains(point);
        }

        /// <summary>
        /// Transforms a point form control precision to image precision.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point PointToImage(Point point)
        {
            // Truncates instead of rounding, so results can differ by one from
            // TranslateControlToImage. For points left of or above the image, truncation goes
            // toward zero.
            return new Point((int)((point.X - imgRegion.X) / zoom), (int)((point.Y - imgRegion.Y) / zoom));
        }

        /// <summary>
        /// Transforms a point from image precision to control precision.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point ImagePointToControl(Point point)
        {
            // Truncates like PointToImage, instead of rounding like TranslateImageToControl.
            return new Point((int)(point.X * zoom) + imgRegion.X, (int)(point.Y * zoom) + imgRegion.Y);
        }

        #endregion

        #region Selection

        /// <summary>
        /// Gets or sets a value indicating that the tools for rectangle- and line-selection are visible.
        /// </summary>
        public bool ShowSelectionTools
        {
            get { return selectionTool.Command.Visible; }
            set
            {
                // Shows or hides the tool button together with the mode and delete commands. Each
                // visibility change rebuilds the toolbar layout through the command list's
                // visibility event.
                selectionTool.Command.Visible = value;
                cmdSelectMode.Visible = value;
                cmdDelSelection.Visible = value;
                Refresh();
            }
        }

        /// <summary>
        /// Gets the rectangular selection in image precision.
        /// </summary>
        public Rectangle Selection { get { return selectionTool.Selection; } }

        /// <summary>
        /// Gets the first point of the line selection in image precision.
        /// </summary>
        public Point SelectionPoint1 { get { return selectionTool.Point1; } }

        /// <summary>
        /// Gets the second point of the line selection in image precision.
        /// </summary>
        public Point SelectionPoint2 { get { return selectionTool.Point2; } }

        /// <summary>
        /// Gets the current selection state.
        /// </summary>
        public SelectionStates SelectionState { get { return selectionTool.SelectionState; } }

        /// <summary>
        /// Sets the selection.
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="state"></param>
        public void SetSelection(Point p1, Point p2, SelectionStates state)
        {
            // Stores both points and the rectangle derived from them, then applies state: None
            // clears all three, while Rectangle and Line set the mode. No SelectionChanged is
            // raised.
            selectionTool.Point1 = p1;
            selectionTool.Point2 = p2;
            selectionTool.Selection = ControlTools.CalcRectangle(p1, p2);
            switch (state)
            {
                case SelectionStates.None:
                    selectionTool.DeleteSelection();
                    break;
                case SelectionStates.Rectangle:
                    selectionTool.UseLine = false;
                    break;
                case SelectionStates.Line:
                    selectionTool.UseLine = true;
                    break;
            }
            Refresh();
        }

        /// <summary>
        /// Occurs when the user changes the menu bound selection.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Defines the possible states of the selection.
        /// </summary>
        public enum SelectionStates
        {
            /// <summary>
            /// no selection
            /// </summary>
            None = 0,
            /// <summary>
            /// rectangular selection
            /// </summary>
            Rectangle = 1,
            /// <summary>
            /// line selection
            /// </summary>
            Line = 2
        }

        private void selectionTool_SelectionChanged(object sender, EventArgs e)
        {
            // Forwards the tool's event with this control as the sender.
            if (SelectionChanged != null)
                SelectionChanged(this, new EventArgs());
        }

        #endregion

        /// <summary>
        /// Records where a press began: Toolbar sends the release to a command, Workspace sends it
        /// to the active tool, and None applies between presses.
        /// </summary>
        private enum MouseDownMode
        {
            Toolbar,
            Image,
            Workspace,
            None
        }

        private void UpdateCursor()
        {
            // Uses an arrow when there is no image or no active tool, otherwise the tool's cursor.
            Cursor = img != null && activeTool != null ? activeTool.Cursor : Cursors.Arrow;
        }

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <b>ZoomPictureBox</b> class.
        /// </summary>
        public ZoomPictureBox()
        {
            // UserPaint with AllPaintingInWmPaint sends all drawing through OnPaint, ResizeRedraw
            // repaints on every size change, and Selectable marks the control as selectable.
            // Commands must exist before tools, because adding tools rebuilds the front of
            // Commands.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            InitializeStyleRessources();
            InitializeComponent();
            InitializeCommands();
            InitializeTools();
        }

        private IContainer components;
        private ToolTip toolTip;
        /// <summary>
        /// Designer-style setup that wires this instance's own mouse and resize events to its
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // ZoomPictureBox
            // 
            this.TabStop = true;
            this.MouseWheel += new MouseEventHandler(ZoomPictureBox_MouseWheel);
            this.MouseLeave += new EventHandler(ZoomPictureBox_MouseLeave);
            this.MouseMove += new MouseEventHandler(ZoomPictureBox_MouseMove);
            this.MouseDown += new MouseEventHandler(ZoomPictureBox_MouseDown);
            this.Resize += new EventHandler(ZoomPictureBox_Resize);
            this.MouseUp += new MouseEventHandler(ZoomPictureBox_MouseUp);
            this.MouseEnter += new EventHandler(ZoomPictureBox_MouseEnter);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Reapplies the ImageRegion rules to the current rectangle, so centering and pinning
        /// follow the new inner size.
        /// </summary>
        private void ZoomPictureBox_Resize(object sender, EventArgs e)
        {
            ImageRegion = ImageRegion;
        }

        #region Painting

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself. Skipping the separate
        /// erase avoids flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Clears repaintFlag so the Image setter can tell that a paint happened. Everything is
            // drawn into an off-screen buffer that is created and disposed on each paint and
            // copied to the screen at once by Render.
            repaintFlag = false;
            BufferedGraphicsContext context = new BufferedGraphicsContext();
            var bufferG = context.Allocate(e.Graphics, this.ClientRectangle);
            var g = bufferG.Graphics;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;

            g.FillRectangle(BackgroundBrush, ClientRectangle);

            if (img != null)
            {
                // Rahmen zeichnen
                g.DrawRectangle(Pens.Black, imgRegion.X - 1, imgRegion.Y - 1, imgRegion.Width + 1, imgRegion.Height + 1);

                // Bild zeichnen
                g.PixelOffsetMode = PixelOffsetMode.Half;
                // PixelOffsetMode.Half is set just above so scaled pixels line up with the region.
                // The interpolation mode is saved here and restored after the image is drawn.
                var imode = g.InterpolationMode;
                if (cmdInterpolation.Switched)
                {
                    g.InterpolationMode = InterpolationMode;
                    g.DrawImage(this.img, imgRegion);
                }
                else
                {
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.DrawImage(this.img, imgRegion);
                }
                g.InterpolationMode = imode;
                g.PixelOffsetMode = PixelOffsetMode.Default;

                // All tools' permanent overlays are drawn first, so the active tool's live overlay
                // lies on top. The toolbar is drawn last, and only while the pointer is inside the
                // control.
                foreach (var t in Tools)
                    t.PaintPermanentOverlay(this, g);
                if (activeTool != null)
                    activeTool.PaintOverlay(this, g);

                // Werkzeugleiste zeichnen
                if (mouseOverControl)
                    Commands.ForEach(c => PaintButton(g, c));
            }
            bufferG.Render();
            bufferG.Dispose();
            context.Dispose();
            base.OnPaint(e);
        }

        private void PaintButton(Graphics g, Command command)
        {
            // Separators, and commands with an empty rectangle (hidden or collapsed), draw
            // nothing.
            if (command is CommandSeparator) return;
            Rectangle r = GetButtonRegion(command);
            if (r.Width == 0) return;

            bool hover = lastHoverCommand == command;
            // Color precedence is disabled, then hovered, then switched, then normal.
            Color ca = command.Enabled ? hover ? ButtonBackHover1 : command.Switched ? ButtonBackSwitched1 : ButtonBack1
                : ButtonBackDisabled1;
            Color cb = command.Enabled ? hover ? ButtonBackHover2 : command.Switched ? ButtonBackSwitched2 : ButtonBack2
                : ButtonBackDisabled2;
            Color cd = command.Enabled ? hover ? ButtonBorderHover : command.Switched ? ButtonBorderSwitched : ButtonBorder
                : ButtonBorderDisabled;
            // Outside the toolbar the colors get alpha 192, so the image shows through the
            // buttons.
            if (!mouseOverToolbar)
            {
                ca = Color.FromArgb(192, ca);
                cb = Color.FromArgb(192, cb);
                cd = Color.FromArgb(192, cd);
            }

            using (var b = new LinearGradientBrush(r, ca, cb, LinearGradientMode.Vertical))
            {
                g.FillRectangle(b, r.Left + 1, r.Top + 1, r.Width - 2, r.Height - 2);
            }

            using (Pen p = new Pen(cd))
            {
                // The border is four lines, each one pixel short at both ends, so the corners stay
                // open and look rounded.
                g.DrawLine(p, r.Left, r.Top + 1, r.Left, r.Bottom - 2);
                g.DrawLine(p, r.Right - 1, r.Top + 1, r.Right - 1, r.Bottom - 2);
                g.DrawLine(p, r.Left + 1, r.Top, r.Right - 2, r.Top);
                g.DrawLine(p, r.Left + 1, r.Bottom - 1, r.Right - 2, r.Bottom - 1);
            }

            // The 16×16 icon sits 3 pixels in from the edge of the 22-pixel button, which centers
            // it.
            r.Offset(3, 3);
            r.Width = 16;
            r.Height = 16;

            // Disabled commands draw their icon through grayColorMatrix. The three points map the
            // icon's 16×16 source rectangle onto r.
            ImageAttributes atrib = new ImageAttributes();
            if (!command.Enabled)
            {
                atrib.SetColorMatrix(grayColorMatrix);
            }
            g.DrawImage(
                command.GetCurrentImage(),
                new[] { new Point(r.Left, r.Top), 
                        new Point(r.Right, r.Top), 
                        new Point(r.Left, r.Bottom) },
                new Rectangle(0, 0, 16, 16),
                GraphicsUnit.Pixel,
                atrib);
        }

        #endregion
    }
}
