using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using SoltaNor.Core;

namespace SoltaNor.Ext.Visual
{
	/// <summary>
	/// Stellt eine Zeichenumgebung dar, die die Knotenflächen mit weichem Schatten und die Verknüpfungen abgerundet darstellt
	/// </summary>
	public class RoundedTheme : DefaultTheme
	{
		#region Attribute
		/// <summary>
		/// The five shadow tiles are built once in the constructor and reused for every node;
		/// top-left, left and top edges get no shadow.
		/// </summary>
		private readonly Bitmap edgeBL;
		private readonly Bitmap edgeB;
		private readonly Bitmap edgeBR;
		private readonly Bitmap edgeR;
		private readonly Bitmap edgeTR;
		/// <summary>
		/// Bitmaps are sSize + 1 pixels wide so pixel index sSize, the fully transparent end of the
		/// gradient, exists.
		/// </summary>
		private readonly int sSize; //Schattengröße
		/// <summary>
		/// Drawn size of the shadow tiles on screen, independent of the bitmap size.
		/// </summary>
		private readonly float rS; //Schattendurchmesser (Ecken)
		#endregion

		#region Konstruktoren
		/// <summary>
		/// Initialisiert den RoundedTheme-Zeichengenerator
		/// </summary>
		/// <param name="ps">PaintSettings</param>
		public RoundedTheme(PaintSettings ps) : base(ps)
		{
			rS = 8.0f;
			// Half-opaque shadow colour next to the node edge, fading to fully transparent
			// outward.
			Color endColor = Color.FromArgb(127, ps.NodeShaddow);
			Color startColor = Color.FromArgb(0, ps.NodeShaddow);
			sSize = 8;
			edgeBL = new Bitmap(sSize + 1, sSize + 1);
			edgeB = new Bitmap(2, sSize + 1);
			edgeBR = new Bitmap(sSize + 1, sSize + 1);
			edgeR = new Bitmap(sSize + 1, 2);
			edgeTR = new Bitmap(sSize + 1, sSize + 1);
			for(int x = 0; x <= sSize; ++x) 
			{
				// Normalised 0..1 across the tile; with sSize 8, x = 4 gives 0.5.
				double xd = x * (1.0 / sSize);
				for(int y = 0; y <= sSize; ++y) 
				{
					double yd = y * (1.0 / sSize);
					//das folgende kann natürlich nur im ersten Quadranten gelten, von links unten aus gesehen
					double blend = Math.Sqrt(Math.Pow(1.0 - xd, 2.0) + Math.Pow(yd, 2.0));
					double blendR = Math.Sqrt(Math.Pow(xd, 2.0) + Math.Pow(yd, 2.0));
					double blendT = Math.Sqrt(Math.Pow(xd, 2.0) + Math.Pow(1.0 - yd, 2.0));
					// Clamped so pixels beyond the unit circle stay fully transparent instead of
					// extrapolating past startColor.
					if(blend > 1.0) blend = 1.0;
					if(blendR > 1.0) blendR = 1.0;
					if(blendT > 1.0) blendT = 1.0;
					edgeBL.SetPixel(x, y, BlendColor(endColor, startColor, blend));
					edgeBR.SetPixel(x, y, BlendColor(endColor, startColor, blendR));
					edgeTR.SetPixel(x, y, BlendColor(endColor, startColor, blendT));
				}
				// Straight edges fade only across their thickness; the 2-pixel long side is
				// stretched to the node length when drawn.
				Color col = BlendColor(endColor, startColor, xd);
				edgeR.SetPixel(x, 0, col);
				edgeR.SetPixel(x, 1, col);
				edgeB.SetPixel(0, x, col);
				edgeB.SetPixel(1, x, col);
			}
		}

		/// <summary>
		/// Interpolates every channel including alpha from c1 (blend 0) to c2 (blend 1); blend must
		/// be in 0..1.
		/// </summary>
		private Color BlendColor(Color c1, Color c2, double blend)
		{
			// Square root makes the fade drop faster near the node: blend 0.25 becomes 0.5.
			blend = Math.Pow(blend, 0.5);
			double I = 1.0 - blend;
			return Color.FromArgb((int)(c1.A * I + c2.A * blend), (int)(c1.R * I + c2.R * blend), (int)(c1.G * I + c2.G * blend), (int)(c1.B * I + c2.B * blend));
		}
		#endregion

		#region IPainter Members
		/// <summary>
		/// Zeichnet eine Verknüpfung, verbindet also zwei Ports
		/// </summary>
		/// <param name="g">Grafik</param>
		/// <param name="iPVis">Visualisierungskomponente des Port in</param>
		/// <param name="oPVis">Visualisierungskomponente des Port out</param>
		/// <param name="selected">ist ausgewählt?</param>
		public override void DrawConnection(Graphics g, PortVisualization iPVis, PortVisualization oPVis, bool selected)
		{ 
			// The caller's smoothing mode is restored at the end so other drawing is not forced
			// into antialiasing.
			SmoothingMode sm = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// The pen is created on every call and not disposed here.
			Pen conPen = new Pen(selected ? ps.SelectedConnection : ps.Connection, ps.ConnectionWidth);
			conPen.StartCap = LineCap.Round;
			conPen.EndCap = LineCap.Round;
			// Each port first gets a straight stub of half PortDistance; the curves start at the
			// stub ends.
			DrawPortDistLine(iPVis, g, conPen, ps);
			DrawPortDistLine(oPVis, g, conPen, ps);
			PointF[] bzPts = BuildPointChain(iPVis, oPVis, ps); //alle zu verbindenden Pins in eine Liste umladen
			// The point chain always has a multiple of four entries, one group per Bezier segment.
			for(int i = 0; i < bzPts.Length; i += 4)
			{
				g.DrawBezier(conPen, bzPts[i], bzPts[i + 1], bzPts[i + 2], bzPts[i + 3]);
			}
			g.SmoothingMode = sm;
		}

		/// <summary>
		/// Erstellt eine offene Verknüpfung, zieht also eine Verknüpfung von einem Port
		/// zu einem bestimmten Punkt in der Zeichenfläche
		/// </summary>
		/// <param name="g">Grafik</param>
		/// <param name="pVis">Visualisierungskomponente des Port out</param>
		/// <param name="x">x-Koordinate der Endung</param>
		/// <param name="y">y-Koordinate der Endung</param>
		public override void DrawConnection(Graphics g, PortVisualization pVis, float x, float y)
		{
			SmoothingMode sm = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// An open connection being dragged always uses the selected colour.
			Pen conPen = new Pen(ps.SelectedConnection, ps.ConnectionWidth);
			conPen.StartCap = LineCap.Round;
			conPen.EndCap = LineCap.Round;
			DrawPortDistLine(pVis, g, conPen, ps);
			PointF[] points = BuildPointChain(pVis, x, y, ps);
			// Last control point equals the end point, so the curve arrives at the cursor without
			// an overshoot.
			g.DrawBezier(conPen, points[0], points[1], points[2], points[2]);
			g.SmoothingMode = sm;
		}

		/// <summary>
		/// Zeichnet die vom Benutzdfnten neu zu definierende Länge des Ports, die Standardlänge kann er per Menü ändern
		/// </summary>
		/// <param name="pVis">PortVisualization</param>
		/// <param name="g">Grafik</param>
		/// <param name="pen">Stift</param>
		/// <param name="ps">PaintSetting aus Theme</param>
		private void DrawPortDistLine(PortVisualization pVis, Graphics g, Pen pen, PaintSettings ps)
		{
			PointF bP = GetPortPoint(pVis, ps);	//merken
			// Only LEFT, TOP, RIGHT and BOTTOM move the point; any other orientation yields the
			// origin (0,0).
			PointF dP = GetDistPortPoint(pVis, bP, ps.PortDistance / 2.0f);
			g.DrawLine(pen, bP, dP);
		}

		/// <summary>
		/// Ermittelt die Koordinaten des Ports
		/// </summary>
		/// <param name="portVis">betrachteter Port</param>
		/// <param name="ps">PaintSetting des Themes</param>
		/// <returns>Punkt am Originalort</returns>
		private PointF GetPortPoint(PortVisualization portVis, PaintSettings ps)
		{
			return new PointF(portVis.PosX, portVis.PosY);
		}

		/// <summary>
		/// Ermittelt den alternativ anpassbaren Endpunkt des Ports
		/// </summary>
		/// <param name="portVis">betrachteter Port, mit korrektem Bezug zur Theme</param>
		/// <param name="bP">einfachsten Endpunkt ermitteln</param>
		/// <param name="dist">vom Benutzer definierter Abstand zum festgelegten Endpunkt</param>
		/// <returns>alternativer Punkt des Ports</returns>
		private PointF GetDistPortPoint(PortVisualization portVis, PointF bP, float dist)
		{
			switch(portVis.Orientation)
			{
				case PortOrientation.LEFT: return new PointF(bP.X - dist, bP.Y);
				case PortOrientation.TOP: return new PointF(bP.X, bP.Y - dist);
				case PortOrientation.RIGHT: return new PointF(bP.X + dist, bP.Y);
				case PortOrientation.BOTTOM: return new PointF(bP.X, bP.Y + dist);
				default: return new PointF();
			}
		}

		/// <summary>
		/// Erstellt eine Punktreihenfolge, 4 + 4 * i Punkte
		/// </summary>
		/// <param name="pVis">zu verbindender Port</param>
		/// <param name="x">zu verbindender x-Koordinate</param>
		/// <param name="y">zu verbindender y-Koordinate</param>
		/// <param name="ps">Anzeigeeinstellungen</param>
		/// <returns>Punkteliste</returns>
		private PointF[] BuildPointChain(PortVisualization pVis, float x, float y, PaintSettings ps)
		{
			PointF[] bzPts = new PointF[4];
			bzPts[0] = GetPortPoint(pVis, ps);
			// The start is moved to the stub end so the curve joins the straight line drawn by
			// DrawPortDistLine.
			bzPts[0] = GetDistPortPoint(pVis, bzPts[0], ps.PortDistance / 2.0f);		//physisch unsichtbar, bleibt für die Vollständigkeit

			// Control point a further PortDistance out along the port direction, so the curve
			// leaves the port straight.
			bzPts[1] = GetDistPortPoint(pVis, bzPts[0], ps.PortDistance);	//immer gleich den Stil beibehalten (eckige bzw. runde Knoten unterstützen!)

			bzPts[2] = new PointF(x, y);			//Endpunkte
			bzPts[3] = new PointF(x, y);
			return bzPts;
		}

		/// <summary>
		/// Erstellt eine Punktreihenfolge, 4 + 4 * i Punkte
		/// </summary>
		/// <param name="iPVis">PortVisualization für den Port in</param>
		/// <param name="oPVis">PortVisualization für den Port out</param>
		/// <param name="ps">Ausgabeeinstellungen des Themes</param>
		/// <returns>Punkteliste für alle im Port in</returns>
		private PointF[] BuildPointChain(PortVisualization iPVis, PortVisualization oPVis, PaintSettings ps)
		{
			PointF iP = GetPortPoint(iPVis, ps);
			// Pins are stored on the in-port, so the chain runs from the in-port through each pin
			// to the out-port.
			iP = GetDistPortPoint(iPVis, iP, ps.PortDistance / 2.0f);	//physisch unsichtbar, wird gebraucht bei der Fallunterscheidung unten

			PointF iP2 = GetDistPortPoint(iPVis, iP, ps.PortDistance);

			PointF oP = GetPortPoint(oPVis, ps);
			oP = GetDistPortPoint(oPVis, oP, ps.PortDistance / 2.0f);	//physisch unsichtbar
			PointF oP2 = GetDistPortPoint(oPVis, oP, ps.PortDistance);

			List<PointF> points = new List<PointF>();
			int pCnt = iPVis.Pins.Count;
			// No pins: a single segment from in-stub to out-stub, both control points pushed
			// outward along the port directions.
			if(pCnt == 0)
			{
				points.Add(iP);
				points.Add(iP2);
				points.Add(oP2);
				points.Add(oP);
			}
			else {
				PointF p1;
				PointF bzm0;
				PointF bzm1;
				PointF pm = new PointF(0.0f, 0.0f);
				PointF bzm2 = new PointF(0.0f, 0.0f);
				// Each pin ends one segment; the second control point of pin i is reused as the
				// first control point of the next segment, keeping the curve tangent continuous
				// through the pin.
				for (int i = 0; i < pCnt; ++i) //Punkte auffüllen
				{
					if(i == 0) {p1 = iP; bzm0 = iP2; }
					else { p1 = iPVis.Pins[i - 1].GetPos(); bzm0 = bzm2; }
					pm = iPVis.Pins[i].GetPos();
					PointF p2;
					if(i < pCnt - 1) p2 = iPVis.Pins[i + 1].GetPos();
					else p2 = oP;
					BuildBezierPoints(p1, pm, p2, out bzm1, out bzm2, ps.PortDistance / 2.0f);
					points.Add(p1);
					points.Add(bzm0);
					points.Add(bzm1);
					points.Add(pm);
				}
				// Closing segment from the last pin to the out-port stub.
				points.Add(pm);
				points.Add(bzm2);
				points.Add(oP2);
				points.Add(oP);
			}
			return points.ToArray();
		}

		/// <summary>
		/// Berechnet die Eckpunkte eines einzelnen Bezier-Segmentes, dass zwei Pins durch einen gemeineasmen Punkt verknüpft
		/// </summary>
		/// <param name="p1">erste Knotenpunkt</param>
		/// <param name="pm">Mittelpunkt</param>
		/// <param name="p2">zweiten Knotenpunkt</param>
		/// <param name="pmbz1">korrigierter erster Bezierpunkt</param>
		/// <param name="pmbz2">korrigierter zweiter Bezierpunkt</param>
		/// <param name="minDist">Mindestabstand des Bezierpunktes zum vorgegebenen Punkt</param>
		private void BuildBezierPoints(PointF p1, PointF pm, PointF p2, out PointF pmbz1, out PointF pmbz2, float minDist)
		{
			pmbz1 = new PointF(pm.X - 2.0f, pm.Y - 2.0f);	//y invertiert
			pmbz2 = new PointF(pm.X + 2.0f, pm.Y + 2.0f);	
			// Angles of the two neighbours as seen from the middle pin; the tangent is
			// perpendicular to their bisector.
			double s = Math.Atan2(pm.Y - p1.Y, pm.X - p1.X);
			double m = Math.Atan2(pm.Y - p2.Y, pm.X - p2.X);
			double r = (s + m) / 2.0;
			// Rotates the bisector by a quarter turn toward the side that gives the incoming
			// direction, so pmbz1 points back toward p1.
			if(s < m ) r += Math.PI / 2.0; else r -= Math.PI / 2.0;
			float d = Distance(p1, pm);
			// Handle length is a third of the neighbour distance but never below minDist; e.g.
			// distance 60 with minDist 10 gives 20.
			d = d > 0.0f ? d / 3.0f : 0.0f;
			if(d < minDist) d = minDist;
			float e = Distance(p2, pm);
			e = e > 0.0f ? e / 3.0f : 0.0f;
			if(e < minDist) e = minDist;
			pmbz1 = new PointF((float)(pm.X + Math.Cos(r) * d), (float)(pm.Y + Math.Sin(r) * d));
			// The second handle points exactly opposite, keeping the curve smooth through pm.
			r += Math.PI;
			pmbz2 = new PointF((float)(pm.X + Math.Cos(r) * e), (float)(pm.Y + Math.Sin(r) * e));
		}

		/// <summary>
		/// Berechnet den Abstand zwischen zwei 2D-Punkten
		/// </summary>
		/// <param name="p1">Punkt 1</param>
		/// <param name="p2">Punkt 2</param>
		/// <returns>Abstand</returns>
		private float Distance(PointF p1, PointF p2)
		{
			return Convert.ToSingle(Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2)));
		}

		/// <summary>
		/// Zeichnet den Schatten des Knotens und danach den Knoten selbst über die Zeichenfunktion aus DefaultTheme
		/// </summary>
		/// <param name="g">Grafik</param>
		/// <param name="nodeVis">Visualisierungskomponente des Knotens</param>
		/// <param name="selected">ist ausgewählt?</param>
		public override void DrawNode(Graphics g, NodeVisualization nodeVis, bool selected)
		{
			// Shadow is drawn before the node so the node covers its inner edge; it starts 4 units
			// in from the left and top corners.
			RectangleF rBorder = nodeVis.Rectangle;
			RectangleF rSource = new RectangleF(0.0f, 0.0f, sSize, sSize);
			g.DrawImage(edgeBL, new RectangleF(rBorder.Left + 4.0f, rBorder.Bottom, rS, rS), rSource, GraphicsUnit.Pixel);
			// Only one source column and sSize rows are sampled so stretching does not blend in
			// the transparent last row or neighbouring column.
			g.DrawImage(edgeB, new RectangleF(rBorder.Left + 4.0f + rS, rBorder.Bottom, rBorder.Width - 4.0f - rS, rS), new RectangleF(0.0f, 0.0f, 1, sSize), GraphicsUnit.Pixel);
			g.DrawImage(edgeBR, new RectangleF(rBorder.Right, rBorder.Bottom, rS, rS), rSource, GraphicsUnit.Pixel);
			g.DrawImage(edgeR, new RectangleF(rBorder.Right, rBorder.Top + 4.0f + rS, rS, rBorder.Height - 4.0f - rS), new RectangleF(0.0f, 0.0f, sSize, 1), GraphicsUnit.Pixel);
			g.DrawImage(edgeTR, new RectangleF(rBorder.Right, rBorder.Top + 4f, rS, rS), rSource, GraphicsUnit.Pixel);
			base.DrawNode(g, nodeVis, selected);
		}

		/// <summary>
		/// Zeichnet den 3D-Rahmen
		/// </summary>
		/// <param name="g">Grafik</param>
		/// <param name="r">Zeichenfläche</param>
		/// <param name="back">Hintergrundfarbe</param>
		/// <param name="c1">Farbe für den Rahmen oben/links</param>
		/// <param name="c2">Farbe für den rahmen unten/rechts</param>
		/// <param name="width">Breite des 3D-Rahmens</param>
		protected override void Draw3DBorder(Graphics g, RectangleF r, Color back, Color c1, Color c2, float width)
		{
			base.Draw3DBorder(g, r, back, c1, c2, width);
		}

		/// <summary>
		/// Zeichnet den Hintergrund
		/// </summary>
		/// <param name="g">Grafikkontext</param>
		public override void DrawBackground(Graphics g)
		{
			// Fills only the current clip region, not the whole control.
			RectangleF r = g.ClipBounds;
			Brush b = new SolidBrush(this.ps.Background);
			g.FillRectangle(b, r);
			b.Dispose();
		}
		#endregion
	}
}
