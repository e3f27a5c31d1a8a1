/*
 * Compares two single-channel images pixel by pixel. Work reads both images and the comparison
 * method, and writes a byte mask the size of img1 with cvCmp. It emits the mask with the lowest
 * input state, or a NotSet token when either image is missing. The method port is seeded with
 * equality by OnInitPortDefaults and drawn on the node's top edge.
 */
using SoltaNor.Core;
using Emgu.CV;
using SoltaNor.Ext.Visual;
using Emgu.CV.CvEnum;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Vergleicht zwei Bilder.
	/// </summary>
	[NodeInfo("cvCmp", "OpenCV",
		"Vergleicht zwei Bilder.")]
	public class NcvCmp : VisualNode
	{
		/// <summary>
		/// Use this to load the ImageConverter class in prior to using Emgu.CV.Bitmap or Emgu.CV.Image
		/// </summary>
		static NcvCmp()
		{
			ImageConverter.Initialize();
		}

		#region Static stuff

		/// <summary>
		/// Used both as the seeded port value and as the fallback when the method token carries no
		/// value.
		/// </summary>
		private const CMP_TYPE METHOD_DEF = CMP_TYPE.CV_CMP_EQ;

		#endregion Static stuff

		#region Private Fields

		private readonly InPort img1IP;
		private readonly InPort img2IP;
		private readonly InPort methodIP;
		private readonly OutPort oP;

		#endregion Private Fields

		public NcvCmp()
			: base(true, false)
		{
			InPortDataTypeGroup imgGroup;
			// Only gray single-channel types are accepted, since cvCmp compares one channel.
			imgGroup = new InPortDataTypeGroup(
				typeof(Image<Gray, byte>),
				typeof(Image<Gray, float>),
				typeof(Image<Gray, double>),
				typeof(Image<Gray, sbyte>));

			img1IP = new InPort(this, "img1",
				imgGroup);
			img2IP = new InPort(this, "img2",
				imgGroup);
			methodIP = new InPort(this, "method",
				typeof(CMP_TYPE));
			oP = new OutPort(this, "result",
				typeof(Image<Gray, byte>));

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
			CMP_TYPE method;
			IImage calcImg;

			img1 = ts[img1IP].GetValue<IImage>(null);
			img2 = ts[img2IP].GetValue<IImage>(null);
			method = ts[methodIP].GetValue(METHOD_DEF);

			if (img1 != null && img2 != null)
			{
				// The mask is always Gray/byte, whatever the input depth. OpenCV's cvCmp sets each
				// pixel to 255 where the comparison holds and 0 where it does not.
				calcImg = new Image<Gray, byte>(img1.Size);
				// For example, with CV_CMP_EQ, pixels 7 and 7 give 255, and 7 and 8 give 0.
				CvInvoke.cvCmp(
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
