/*
 * Slides a template image (img2) over a search image (img1) with cvMatchTemplate. It writes one
 * float score per placement into a Gray/float map and emits the map with the lowest input state.
 * If either image is missing, it emits a NotSet token. The match method comes from a port seeded
 * with cross-correlation and drawn on the top edge.
 */
using System.Drawing;
using SoltaNor.Core;
using Emgu.CV;
using SoltaNor.Ext.Visual;
using Emgu.CV.CvEnum;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Vergleicht ein Bild mit einem anderen Bild.
	/// Findet Übereinstimmungen zwischen zwei Bildern.
	/// </summary>
	[NodeInfo("cvMatchTemp", "OpenCV",
		"Findet Übereinstimmungen zwischen zwei Bildern.")]
	public class NcvMatchTemplate : VisualNode
	{
		/// <summary>
		/// Use this to load the ImageConverter class in prior to using Emgu.CV.Bitmap or Emgu.CV.Image
		/// </summary>
		static NcvMatchTemplate()
		{
			ImageConverter.Initialize();
		}

		#region Static stuff

		/// <summary>
		/// With cross-correlation, larger scores mean a better match. Other TM_TYPE methods may
		/// change the scale or direction of the scores.
		/// </summary>
		private const TM_TYPE METHOD_DEF = TM_TYPE.CV_TM_CCORR;

		#endregion Static stuff

		#region Private Fields

		private readonly InPort img1IP;
		private readonly InPort img2IP;
		private readonly InPort methodIP;
		private readonly OutPort oP;

		#endregion Private Fields

		public NcvMatchTemplate()
			: base(true, false)
		{
			InPortDataTypeGroup imgGroup = new InPortDataTypeGroup(ImageTypeHelper.allTypes);
			img1IP = new InPort(this, "img1",
				imgGroup);
			img2IP = new InPort(this, "img2",
				imgGroup);
			methodIP = new InPort(this, "method",
				typeof(TM_TYPE));
			// The map is always single-channel float, whatever the input image type.
			oP = new OutPort(this, "result",
				typeof(Image<Gray, float>));

			AttachExtension(new InPortPersistenceExt());
		}

		#region Extensions

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			methodIP.UpdateToken(new Token(METHOD_DEF));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			methodIP.AttachExtension(
			  new PortVisualization(PortOrientation.TOP, 0));
		}
		#endregion Extensions

		#region Work

		public override void Work(TokenSet ts)
		{
			TokenState tokenState = ts.MinTokenState;
			IImage img1;
			IImage img2;
			TM_TYPE method;
			IImage calcImg;

			img1 = ts[img1IP].GetValue<IImage>(null);
			img2 = ts[img2IP].GetValue<IImage>(null);
			method = ts[methodIP].GetValue(METHOD_DEF);

			if (img1 != null && img2 != null)
			{
				// There is one score for each position where the template fits wholly inside the
				// search image. For example, a 640x480 image and a 32x32 template give (640-32+1)
				// x (480-32+1) = 609x449. This assumes img2 is no larger than img1 in either
				// dimension.
				Size s = new Size(
				  img1.Size.Width - img2.Size.Width + 1, img1.Size.Height - img2.Size.Height + 1);

				calcImg = new Image<Gray, float>(s);

				// The map must be preallocated at the size above, because cvMatchTemplate writes
				// into calcImg rather than returning a new image.
				CvInvoke.cvMatchTemplate(
					img1.Ptr, img2.Ptr, calcImg.Ptr, method);

				oP.UpdateToken(calcImg,
				  tokenState, ts.StreamOfSet, ts.IndexOfSet);
			}
			else
			{
				oP.UpdateTokenNotSet(
				  ts.StreamOfSet, ts.IndexOfSet);
			}

		}

		#endregion Work

	}

}
