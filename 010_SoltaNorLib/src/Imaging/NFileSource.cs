/*
 * Loads the image file named by the incoming FileInfo and sends it out as an ARGB image, an RGB
 * image, a gray plane, and its width and height. Work first discards the previous bitmap,
 * thumbnail and pixel data. It then loads the new file, builds a thumbnail for the node face and
 * updates every output, or marks them all NotSet if nothing loaded. The thumbnail is shared
 * between Work and PaintCustomArea under thumbLock. OnStore keeps the file path, and OnRestore
 * pushes it back into the input port so that the next Work reloads it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;
using SoltaNor.Persistence;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Imaging {

	[StaticNodeInfo(typeof(NFileSource), "GetNodeInfo")]
	public class NFileSource : VisualNode {

		/// <summary>
		/// Side length of the square client area and of the thumbnail, so the thumbnail fills the
		/// node face.
		/// </summary>
		private const int CLIENT_SIZE = 64;

		private readonly InPort fileIP;
		private readonly OutPort argbOP, rgbOP, gOP, widthOP, heightOP;

		private FileInfo file;
		private Bitmap bitmap;
		private Image thumb;
		/// <summary>
		/// Guards thumb, which Work replaces and PaintCustomArea draws.
		/// </summary>
		private readonly object thumbLock = new object();
		private ARGBImage data;
		private int bitmapWidth, bitmapHeight;

		public static NodeInfoAttribute GetNodeInfo() {
			return new NodeInfoAttribute(Resources.NFileSource_Caption, Resources.Group_Imaging, Resources.NFileSource_Description);
		}

		public NFileSource()
			: base(true, false) { //Immedate Visualisierung
			//Initialisiere Ports
			fileIP = new InPort(this, "file", new Type[] { typeof(FileInfo) });
			argbOP = new OutPort(this, "ARGB", typeof(ARGBImage));
			rgbOP = new OutPort(this, "RGB", typeof(RGBImage));
			gOP = new OutPort(this, "Gray", typeof(Matrix<byte>));
			widthOP = new OutPort(this, "width", typeof(int));
			heightOP = new OutPort(this, "height", typeof(int));
		}

		protected override void InitVisualization(NodeVisualization nVis) {
			//Client-Size Größe setzen
			nVis.ClientWidth = CLIENT_SIZE;
			nVis.ClientHeight = CLIENT_SIZE;

			//Output-Spacing in Pixel angeben
			fileIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
			argbOP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 0));
			rgbOP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 1));
			gOP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 2));
			widthOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 0));
			heightOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 1));
		}

		public override void Work(TokenSet ts) {
			// The lowest state in the token set is used for every output token.
			TokenState ts2 = ts.MinTokenState;

			//Bitmap und BufferedSources löschen
			if (bitmap != null) {
				bitmap.Dispose();
				bitmap = null;
				bitmapWidth = 0;
				bitmapHeight = 0;
				if (thumb != null) {
					lock (thumbLock) {
						thumb.Dispose();
						thumb = null;
					}
				}
				data = null;
			}

			//FileInput abholen und testen ob es vorhanden ist
			Token fileToken = ts[fileIP];
			if (fileToken.State != TokenState.NotSet) {
				file = fileToken.GetValue<FileInfo>(null);
				if (file != null) {
					//RAW-Datei
					if (file.Extension.Equals(".raw", StringComparison.CurrentCultureIgnoreCase)) {
						bitmap = RAWReaderForm.ReadRAWFile(file.FullName);
					} else {
						//Ansonsten wie gewohnt mit den einfachen .Net Funktionen öffnen
						try {
							// A load failure is only traced, and only when the node sits in a
							// graph with a runtime. Bitmap stays null, so the outputs below go
							// NotSet.
							bitmap = (Bitmap)Image.FromFile(file.FullName);
						} catch (Exception e) {
							if (Graph != null && Graph.Runtime != null) {
								TraceWarning(426, Resources.NFileSource_ImageLoadError, e);
							}
						}
					}
				}

				if (bitmap != null) {

					bitmapWidth = bitmap.Width;
					bitmapHeight = bitmap.Height;

					if (NodeVisualization != null) {
						// The thumbnail is built outside the lock and only swapped in under it, so
						// painting waits just for the assignment.
						Image newThumb = bitmap.GetThumbnailImage(CLIENT_SIZE, CLIENT_SIZE, new Image.GetThumbnailImageAbort(ThumbnailImageAbort), IntPtr.Zero);
						lock (thumbLock) {
							thumb = newThumb;
						}
					}

					data = new ARGBImage(bitmap);
					argbOP.UpdateToken(data, ts2);
					rgbOP.UpdateToken(new RGBImage(data.R, data.G, data.B), ts2);
					// The gray output is the G plane, reached by casting data to RGBImage.
					gOP.UpdateToken(((RGBImage)data).G, ts2);
					widthOP.UpdateToken(bitmapWidth, ts2);
					heightOP.UpdateToken(bitmapHeight, ts2);
				} else { //Kein Bild gefunden? - dann nichts senden
					argbOP.UpdateTokenNotSet();
					rgbOP.UpdateTokenNotSet();
					gOP.UpdateTokenNotSet();
					widthOP.UpdateTokenNotSet();
					heightOP.UpdateTokenNotSet();
				}

			}

			// A repaint is requested on every call, including when the file token is NotSet.
			SaveRepaintCustomArea();
		}

		/// <summary>
		/// Callback that GetThumbnailImage requires; returning false never cancels thumbnail
		/// creation.
		/// </summary>
		private static bool ThumbnailImageAbort() {
			return false;
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp) {

			lock (thumbLock) {
				if (thumb != null) {
					try {
						// Besides thumbLock, the thumbnail object itself is held while drawing.
						Monitor.Enter(thumb);
						g.DrawImage(thumb, area);
					} finally {
						Monitor.Exit(thumb);
					}
				} else {
					// With no thumbnail, a red cross over the whole area shows that no image is
					// loaded.
					Pen p = new Pen(Color.Red, 1);
					g.DrawLine(p, area.Left, area.Top, area.Right, area.Bottom);
					g.DrawLine(p, area.Right, area.Top, area.Left, area.Bottom);
					p.Dispose();
				}
			}
		}

		public override void OnStore(IPropertyWriter pw) {
			base.OnStore(pw);

			if (file != null) {
				pw.WriteProperty("file", file.FullName);
			}
		}

		public override void OnRestore(IPropertyReader pr) {
			base.OnRestore(pr);

			string _fileName = pr.ReadPropertyAsString("file", null);
			if (_fileName != null) {
				// Feeding a token into the node's own input port makes the restored path reach
				// Work like any incoming file.
				fileIP.UpdateToken(new Token(new FileInfo(_fileName)));
			}
		}
	}
}
