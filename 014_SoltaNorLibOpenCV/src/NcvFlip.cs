/*
 * Mirrors an image. Work reads the image and a flip method, and calls cvFlip into a new image from
 * ImageTypeHelper.CreateImage. It emits the result with the lowest input state. FLIP_METHOD.NONE
 * passes the input image object straight through. A NotSet state or a missing image yields a
 * NotSet output.
 */
using SoltaNor.Core;
using Emgu.CV;
using SoltaNor.Ext.Visual;
using Emgu.CV.CvEnum;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Spiegelt ein Bild.
	/// </summary>
	[NodeInfo("cvFlip", "OpenCV",
		"Spiegelt ein Bild.")]
	public class NcvFlip : VisualNode
	{
		/// <summary>
		/// Use this to load the ImageConverter class in prior to using Emgu.CV.Bitmap or Emgu.CV.Image
		/// </summary>
		static NcvFlip()
		{
			ImageConverter.Initialize();

		}

		#region Static stuff

		/// <summary>
		/// Horizontal is the default: the image is mirrored left to right.
		/// </summary>
		private const FLIP_METHOD METHOD_DEF = FLIP_METHOD.HORIZONTAL;

		#endregion Static stuff

		#region Private Fields

		private readonly InPort iP;
		private readonly InPort methodIP;
		private readonly OutPort oP;

		#endregion Private Fields

		public NcvFlip()
			: base(true, false)
		{
			iP = new InPort(this, "img",
				ImageTypeHelper.allTypes);
			methodIP = new InPort(this, "method",
				typeof(FLIP_METHOD));
			// The result port is created from the input port, not from a fixed type.
			oP = new OutPort(this, "result", iP);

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
			IImage img;
			FLIP_METHOD method;
			IImage calcImg;

			img = ts[iP].GetValue<IImage>(null);
			method = ts[methodIP].GetValue(METHOD_DEF);

			// Unlike the two-image nodes, this one also stops on a NotSet state even when an image
			// value is present.
			if (tokenState != TokenState.NotSet && img != null)
			{
				if (method == FLIP_METHOD.NONE)
				{
					// No new image is made here, so the downstream token refers to the same IImage
					// instance as the input.
					calcImg = img;
				}
				else
				{
					calcImg = ImageTypeHelper.CreateImage(img);

					switch (method)
					{
						case FLIP_METHOD.VERTICAL:
							// OpenCV flip code 0 mirrors around the horizontal axis, turning the
							// image upside down.
							CvInvoke.cvFlip(img.Ptr, calcImg.Ptr, 0);
							break;
						case FLIP_METHOD.HORIZONTAL:
							// Flip code 1 mirrors around the vertical axis, swapping left and
							// right.
							CvInvoke.cvFlip(img.Ptr, calcImg.Ptr, 1);
							break;
						case FLIP_METHOD.BOTH:
							// A negative flip code mirrors around both axes, which equals a
							// 180-degree rotation.
							CvInvoke.cvFlip(img.Ptr, calcImg.Ptr, -1);
							break;
					}
				}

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
