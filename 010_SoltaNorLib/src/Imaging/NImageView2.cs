/*
 * Shows up to two images side by side in a viewport and turns rectangle selections made in them
 * into out-port values. Work converts each image input (ARGBImage, RGBImage or byte Matrix) into a
 * Bitmap and hands both bitmaps to the UI thread through ThreadHelper.SaveInvoke. When a selection
 * changes in either ZoomPictureBox, the SelectionChanged handlers record it, set a flag and call
 * Activate. The next Work call then publishes the selection on the point and rectangle ports.
 * Zoom, visible region, selection and the binding of the second view to the first are kept in
 * fields, so they survive while no viewport exists and can be stored. BeforeUseExtension and
 * OnRestore copy these fields into the controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;
using SoltaNor.Model;
using SoltaNor.Persistence;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;
using de.torriren.controls;

namespace SoltaNor.Lib.Imaging
{
	/// <summary>
	/// Zeigt ein ARGBImage, RGBImage oder eine <see cref="Matrix"/> als Graubild (Typ byte) an.
	/// Auch Kombinationen der beiden Datentypen sind möglich.
	/// </summary>
	[StaticNodeInfo(typeof(NImageView2), "GetNodeInfo")]
	public class NImageView2: VisualNode
	{
		/// <summary>
		/// Static and shared by all instances, so each new node draws the next number for its
		/// default caption.
		/// </summary>
		private static int counter = 1;

		public static NodeInfoAttribute GetNodeInfo()
		{
			return new NodeInfoAttribute(Resources.NImageView2_Caption,
				Resources.Group_Imaging, Resources.NImageView2_Description);
		}

		/// <summary>
		/// Post-increment returns the current value and then raises it, so the first node created
		/// gets 1 and the second gets 2.
		/// </summary>
		private static int GetNumber()
		{
			return counter++;
		}

		/// <summary>
		/// Fixed at construction. It is used for the initial caption, as the fallback when the
		/// caption token has no value, and when a stored caption is missing.
		/// </summary>
		private readonly string defCaption;

		private string caption;

		#region Ports

		private readonly InPort captionIP;

		private readonly InPort inP1;
		private readonly InPort inP2;

		private readonly OutPort sel1RectOP;
		private readonly OutPort sel1P1OP;
		private readonly OutPort sel1P2OP;
		private readonly OutPort sel2RectOP;
		private readonly OutPort sel2P1OP;
		private readonly OutPort sel2P2OP;

		#endregion

		/// <summary>
		/// Initialisiert <see cref="NImageView2"/>.
		/// </summary>
		public NImageView2()
			: base(true, false)
		{
			// For example, the third node created gets the default caption text followed by " 3".
			defCaption = Resources.NImageView2_DefCaption + " " + GetNumber();

			// Zoom starts at 1, so a viewport built before any view change or restore shows the
			// images unscaled.
			imgZoom1 = 1.0f;
			imgZoom2 = 1.0f;

			#region Ports anlegen

			captionIP = new InPort(this, "caption", typeof(string));

			// All three types are accepted. Work branches on SupportedDataType to choose the
			// matching conversion to Bitmap.
			inP1 = new InPort(this, "image1",
				typeof (ARGBImage), typeof (RGBImage), typeof (Matrix<byte>));

			sel1RectOP = new OutPort(this, "selection1", typeof (Rectangle));
			sel1P1OP = new OutPort(this, "point11", typeof (Point));
			sel1P2OP = new OutPort(this, "point12", typeof (Point));

			inP2 = new InPort(this, "image2",
				typeof (ARGBImage), typeof (RGBImage), typeof(Matrix<byte>));

			sel2RectOP = new OutPort(this, "selection2", typeof (Rectangle));
			sel2P1OP = new OutPort(this, "point21", typeof(Point));
			sel2P2OP = new OutPort(this, "point22", typeof(Point));

			// Both image inputs are optional, so the node can run with one image or none
			// connected.
			inP1.IsMandatory = inP2.IsMandatory = false;
			RegisterStreamInPorts(inP1, inP2);

			#endregion

			// User kann für diesen Knoten einstellen, ob das Repaint synchron oder 
			// asynchron angefordert wird
			IsSynchronizationModeChangeable = true;
			// Dieser Knoten wird asynchron repainted
			SynchronizationMode = SynchronizationMode.No;
		}

		/// <summary>
		/// Resets the caption to the numbered default and pushes it onto the caption port as a
		/// token.
		/// </summary>
		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();
			caption = defCaption;
			captionIP.UpdateToken(new Token(caption));
		}
		
		/// <summary>
		/// Initialisiert die grafische Darstellung des Knotens.
		/// </summary>
		protected override void InitVisualization(NodeVisualization nVis)
		{
			// Höhe und Breite vom Nutzbereich
			nVis.ClientHeight = 16f;
			nVis.ClientWidth = 96f;

			nVis.UseCaptionWidth = true;

			// Caption Port
			captionIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 0));

			// Selektion 1
			sel1RectOP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM,1));
			// These are the positions along the bottom edge. Selection 1 uses slots 1 to 3 and
			// selection 2 uses slots 11 to 13, which leaves a gap between the two groups.
			sel1P1OP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM,2));
			sel1P2OP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM,3));

			// Selektion 2
			sel2RectOP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 11));
			sel2P1OP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 12));
			sel2P2OP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 13));
		}

		/// <summary>
		/// Fügt die Extension für den Viewport hinzu.
		/// </summary>
		protected override void BeforeUseExtension(Type type)
		{
			// The controls are built lazily and only once. The viewPort null check stops a later
			// request for the extension from creating a second set.
			if ((type == typeof(ViewPortExtension)) && (viewPort == null))
			{
				// Three columns: two equal 50 percent columns for the views and a fixed 5-pixel
				// column between them.
				splitContainer = new TableLayoutPanel();
				splitContainer.Dock = DockStyle.Fill;
				splitContainer.ColumnCount = 3;
				splitContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
				splitContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 5f));
				splitContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
				splitContainer.RowCount = 1;
				splitContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

				view1 = new ZoomPictureBox();
				view1.BorderStyle = BorderStyle.None;
				view1.Dock = DockStyle.Fill;
				view1.ShowSelectionTools = true;
				view1.Padding = new Padding(6);
				view1.Margin = new Padding(0);
				view1.SelectionChanged += NotifySelectionChanged1;
				// Applies the zoom, region and selection already held in the fields, so a viewport
				// opened after a restore shows the saved state.
				view1.Zoom = imgZoom1;
				view1.ImageRegion = imgRegion1;
				view1.SetSelection(sel1P1, sel1P2, selState1);
				view1.ViewChanged += NotifyViewChanged1;
				splitContainer.Controls.Add(view1);

				// Spacer
				Button sp = new Button();
				sp.Enabled = false;
				sp.Text = "";
				sp.Padding = new Padding(0);
				sp.Margin = new Padding(0);
				sp.Dock = DockStyle.Fill;
				splitContainer.Controls.Add(sp);

				view2 = new ZoomPictureBox();
				view2.BorderStyle = BorderStyle.None;
				view2.Dock = DockStyle.Fill;
				view2.ShowSelectionTools = true;
				view2.Padding = new Padding(6);
				view2.Margin = new Padding(0);
				view2.SelectionChanged += NotifySelectionChanged2;
				view2.Zoom = imgZoom2;
				view2.ImageRegion = imgRegion2;
				view2.SetSelection(sel2P1, sel2P2, selState2);
				view2.ViewChanged += NotifyViewChanged2;
				// view1 is the master of view2. Whether view2 follows it comes from the stored
				// flag, and later changes are tracked through IsBoundToMasterChanged.
				view2.Master = view1;
				view2.IsBoundToMaster = view2IsBoundToMaster;
				view2.IsBoundToMasterChanged += view2_IsBoundToMasterChanged;
				splitContainer.Controls.Add(view2);

				viewPort = new ViewPortExtension("ViewPort", caption);
				viewPort.Icon = Resources.ImageViewPort;
				viewPort.ViewPortControl = splitContainer;
				AttachExtension(viewPort);

				// Lets the message loop process pending window messages before returning.
				Application.DoEvents();
			}
		}

		#region Fields zur Verwaltung des Viewpors

		private ViewPortExtension viewPort;
		private TableLayoutPanel splitContainer;

		private ZoomPictureBox view1;
		private Bitmap bmp1;
		private Rectangle imgRegion1;
		private float imgZoom1;
		private bool newSelection1;
		private Point sel1P1;
		private Point sel1P2;
		private ZoomPictureBox.SelectionStates selState1;

		private ZoomPictureBox view2;
		private Bitmap bmp2;
		private Rectangle imgRegion2;
		private float imgZoom2;
		private bool newSelection2;
		private Point sel2P1;
		private Point sel2P2;
		private ZoomPictureBox.SelectionStates selState2;
		private bool view2IsBoundToMaster;

		#endregion

		#region Zeichnung, Zoom, Selektion

		/// <summary>
		/// Draws the current caption inside the node body, offset slightly from the top-left corner
		/// of the area.
		/// </summary>
		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
		{
			// Text zeichnen
			Brush b = SystemBrushes.ControlText;
			g.DrawString(caption, SystemFonts.DefaultFont, b, area.X + 0.1f, area.Y + 0.075f);
		}

		/// <summary>
		/// The event arguments are ignored. Zoom and region are read back from the control so
		/// OnStore and a rebuilt viewport see the current view.
		/// </summary>
		private void NotifyViewChanged1(float zoom, Point center)
		{
			imgRegion1 = view1.ImageRegion;
			imgZoom1 = view1.Zoom;
		}

		private void NotifyViewChanged2(float zoom, Point center)
		{
			imgRegion2 = view2.ImageRegion;
			imgZoom2 = view2.Zoom;
		}

		/// <summary>
		/// The points are copied only while a selection exists, so clearing a selection leaves the
		/// last points in the fields. The flag together with Activate makes the next Work publish
		/// the change.
		/// </summary>
		private void NotifySelectionChanged1(object sender, EventArgs e)
		{
			selState1 = view1.SelectionState;
			if(selState1!=ZoomPictureBox.SelectionStates.None)
			{
				sel1P1 = view1.SelectionPoint1;
				sel1P2 = view1.SelectionPoint2;
			}
			newSelection1 = true;
			Activate();
		}

		private void NotifySelectionChanged2(object sender, EventArgs e)
		{
			selState2 = view2.SelectionState;
			if(selState2!=ZoomPictureBox.SelectionStates.None)
			{
				sel2P1 = view2.SelectionPoint1;
				sel2P2 = view2.SelectionPoint2;
			}
			newSelection2 = true;
			Activate();
		}

		/// <summary>
		/// Mirrors the control's binding flag into a field so that OnStore can write it.
		/// </summary>
		private void view2_IsBoundToMasterChanged(object sender, EventArgs e)
		{
			view2IsBoundToMaster = view2.IsBoundToMaster;
		}

		#endregion

		#region Anzeigelogik

		/// <summary>
		/// Läd die aktuelle Eingabe in die Anzeige.
		/// </summary>
		public override void Work(TokenSet ts)
		{
			# region caption

			// The caption is applied only for a Valid token; in any other state the current
			// caption stays.
			Token capTok = ts[captionIP];
			if (capTok.State == TokenState.Valid)
			{
				caption = capTok.GetValue(defCaption);
				if (viewPort!=null)
				{
					viewPort.Caption = caption;
					// Only runs when the viewport already exists. Otherwise BeforeUseExtension
					// later creates the viewport with the current caption.
					SaveRepaintCustomArea();
				}
			}

			#endregion

			#region image1
			Token tok = ts[inP1];

			// Berechnen des Bitmaps für die Eingabe 1
			if (tok.State != TokenState.NotSet)
			{
				// Cleared first, so a null value or an unmatched type leaves view 1 empty instead
				// of keeping the previous image.
				bmp1 = null;

				if (inP1.SupportedDataType == typeof (ARGBImage))
				{
					// ARGBImage
					ARGBImage img = tok.GetValue((ARGBImage) null);
					if (img != null)
					{
						bmp1 = img.ToBitmap();
					}
				} else if (inP1.SupportedDataType == typeof (RGBImage))
				{
					// RGBImage
					RGBImage img = tok.GetValue((RGBImage) null);
					if (img != null)
					{
						bmp1 = img.ToBitmap();
					}
				} else if (inP1.SupportedDataType == typeof(Matrix<byte>))
				{
					// Matrix
					Matrix<byte> m = tok.GetValue((Matrix<byte>)null);
					if (m != null)
					{
						// A byte matrix is turned into a bitmap by ColorTools.BitmapFromMatrix.
						bmp1 = ColorTools.BitmapFromMatrix(m);
					}
				}
			}
			else
			{
				// A NotSet token empties view 1.
				bmp1 = null;
			}
			#endregion

			#region image 2
			Token tok2 = ts[inP2];

			// Berechnen des Bitmaps für die Eingabe 2
			if (tok2.State != TokenState.NotSet)
			{
				// Cleared for the same reason as bmp1: no usable value means an empty view 2.
				bmp2 = null;

				if (inP2.SupportedDataType == typeof (ARGBImage))
				{
					ARGBImage img2 = tok2.GetValue((ARGBImage) null);
					if (img2 != null)
					{
						bmp2 = img2.ToBitmap();
					}
				} else if (inP2.SupportedDataType == typeof (RGBImage))
				{
					RGBImage img2 = tok2.GetValue((RGBImage) null);
					if (img2 != null)
					{
						bmp2 = img2.ToBitmap();
					}
				} else if (inP2.SupportedDataType == typeof (Matrix<byte>))
				{
					Matrix<byte> m = tok2.GetValue((Matrix<byte>) null);
					if (m != null)
					{
						bmp2 = ColorTools.BitmapFromMatrix(m);
					}
				}
			}
			else
			{
				bmp2 = null;
			}
			#endregion

			#region Selection Output

			// Pending selections go to the out ports before the bitmaps are handed to the UI
			// thread.
			UpdateSelectionOutPorts();
			#endregion
			
			// Thread-safe anzeigen
			ThreadHelper.SaveInvoke(splitContainer, new SimpleMethod(UpdateViews));
		}

		#region Selection

		/// <summary>
		/// Each side touches its ports only when its flag is set, so Work calls without a new
		/// selection leave the outputs unchanged. With a selection, both points and the rectangle
		/// from ControlTools.CalcRectangle are sent. Without one, all three ports become NotSet.
		/// The flag is cleared afterwards.
		/// </summary>
		private void UpdateSelectionOutPorts()
		{
			// Selection 1
			if (newSelection1)
			{
				if (selState1!=ZoomPictureBox.SelectionStates.None)
				{
					sel1P1OP.UpdateToken(new Token(sel1P1));
					sel1P2OP.UpdateToken(new Token(sel1P2));
					sel1RectOP.UpdateToken(new Token(
						ControlTools.CalcRectangle(sel1P1, sel1P2)));
				} else
				{ // in keiner selektion
					sel1RectOP.UpdateTokenNotSet();
					sel1P1OP.UpdateTokenNotSet();
					sel1P2OP.UpdateTokenNotSet();
				}
				newSelection1 = false;
			}
			// Selection 2
			if (newSelection2)
			{
				if (selState2!=ZoomPictureBox.SelectionStates.None)
				{
					sel2P1OP.UpdateToken(new Token(sel2P1));
					sel2P2OP.UpdateToken(new Token(sel2P2));
					sel2RectOP.UpdateToken(new Token(
						ControlTools.CalcRectangle(sel2P1, sel2P2)));
				} else
				{ // in keiner selektion
					sel2RectOP.UpdateTokenNotSet();
					sel2P1OP.UpdateTokenNotSet();
					sel2P2OP.UpdateTokenNotSet();
				}
				newSelection2 = false;
			}
		}
		#endregion

		// Bitmap im Thread-safe-Modus anzeigen
		private void UpdateViews()
		{
			// Without a viewport the bitmaps stay only in bmp1 and bmp2. Nothing is displayed
			// until Work runs again after the viewport has been created.
			if ((view1 == null) || (view2 == null))
			{
				return;
			}
			try
			{
				view1.Image = bmp1;
				view2.Image = bmp2;
			} catch (Exception e)
			{
				// Any exception raised while assigning the images is shown in a message box
				// instead of propagating.
				MessageBox.Show(e.ToString());
			}
		}
		#endregion

		#region Persistenz

		// Speichern
		public override void OnStore(IPropertyWriter pw)
		{
			// Selection points are written only when a selection exists, and region and zoom only
			// when that view has a bitmap. OnRestore supplies defaults for any missing key.
			base.OnStore(pw);
			pw.WriteProperty("caption", caption);

			pw.WritePropertyEnum("selectionState1", selState1);
			if (selState1!=ZoomPictureBox.SelectionStates.None)
			{
				pw.WriteProperty("selection1_p1_x", sel1P1.X);
				pw.WriteProperty("selection1_p1_y", sel1P1.Y);
				pw.WriteProperty("selection1_p2_x", sel1P2.X);
				pw.WriteProperty("selection1_p2_y", sel1P2.Y);
			}
			if (bmp1 != null)
			{
				pw.WriteProperty("view1_region_x", imgRegion1.X);
				pw.WriteProperty("view1_region_y", imgRegion1.Y);
				pw.WriteProperty("view1_region_w", imgRegion1.Width);
				pw.WriteProperty("view1_region_h", imgRegion1.Height);
				pw.WriteProperty("view1_zoom", imgZoom1);
			}
			
			pw.WritePropertyEnum("selectionState2", selState2);
			if (selState2!=ZoomPictureBox.SelectionStates.None)
			{
				pw.WriteProperty("selection2_p1_x", sel2P1.X);
				pw.WriteProperty("selection2_p1_y", sel2P1.Y);
				pw.WriteProperty("selection2_p2_x", sel2P2.X);
				pw.WriteProperty("selection2_p2_y", sel2P2.Y);
			}
			// The binding flag is always written, unlike the view 2 region, which depends on bmp2.
			pw.WriteProperty("view2_bound", view2IsBoundToMaster);
			if (bmp2 != null)
			{
				pw.WriteProperty("view2_region_x", imgRegion2.X);
				pw.WriteProperty("view2_region_y", imgRegion2.Y);
				pw.WriteProperty("view2_region_w", imgRegion2.Width);
				pw.WriteProperty("view2_region_h", imgRegion2.Height);
				pw.WriteProperty("view2_zoom", imgZoom2);
			}
		}

		// Laden
		public override void OnRestore(IPropertyReader pr)
		{
			base.OnRestore(pr);

			// The caption is pushed onto the port right away, so it matches the restored value.
			caption = pr.ReadPropertyAsString("caption",defCaption);
			captionIP.UpdateToken(new Token(caption));
	
			selState1 = pr.ReadPropertyAsEnum("selectionState1",
				ZoomPictureBox.SelectionStates.None);
			if(selState1!=ZoomPictureBox.SelectionStates.None)
			{
				sel1P1 = new Point(pr.ReadPropertyAsInt32("selection1_p1_x", 0),
					pr.ReadPropertyAsInt32("selection1_p1_y", 0));
				sel1P2 = new Point(pr.ReadPropertyAsInt32("selection1_p2_x", 0),
					pr.ReadPropertyAsInt32("selection1_p2_y", 0));
				
			}
			// Forces the next Work to republish the restored selection, or NotSet when there is
			// none.
			newSelection1 = true;
			// Missing keys give an empty rectangle at 0,0 and a zoom of 1.
			imgRegion1 = new Rectangle(pr.ReadPropertyAsInt32("view1_region_x", 0),
				pr.ReadPropertyAsInt32("view1_region_y", 0),
				pr.ReadPropertyAsInt32("view1_region_w", 0),
				pr.ReadPropertyAsInt32("view1_region_h", 0));
			imgZoom1 = pr.ReadPropertyAsSingle("view1_zoom", 1.0f);

			selState2 = pr.ReadPropertyAsEnum("selectionState2",
				ZoomPictureBox.SelectionStates.None);
			if(selState2!=ZoomPictureBox.SelectionStates.None)
			{
				sel2P1 = new Point(pr.ReadPropertyAsInt32("selection2_p1_x", 0),
					pr.ReadPropertyAsInt32("selection2_p1_y", 0));
				sel2P2 = new Point(pr.ReadPropertyAsInt32("selection2_p2_x", 0),
					pr.ReadPropertyAsInt32("selection2_p2_y", 0));
				
			}
			newSelection2 = true;
			// Defaults to an unbound view 2 when the key is absent.
			view2IsBoundToMaster = pr.ReadPropertyAsBoolean("view2_bound", false);
			imgRegion2 = new Rectangle(pr.ReadPropertyAsInt32("view2_region_x", 0),
				pr.ReadPropertyAsInt32("view2_region_y", 0),
				pr.ReadPropertyAsInt32("view2_region_w", 0),
				pr.ReadPropertyAsInt32("view2_region_h", 0));
			imgZoom2 = pr.ReadPropertyAsSingle("view2_zoom", 1.0f);

			// When the controls already exist, the restored values are pushed into them here.
			// Otherwise BeforeUseExtension applies them when it builds the viewport.
			if (viewPort!=null)
			{
				view1.Zoom = imgZoom1;
				view1.ImageRegion = imgRegion1;
				view1.SetSelection(sel1P1, sel1P2, selState1);
				view2.Zoom = imgZoom2;
				view2.ImageRegion = imgRegion2;
				view2.SetSelection(sel2P1, sel2P2, selState2);
				view2.IsBoundToMaster = view2IsBoundToMaster;
			}
		}

		#endregion
	}
}
