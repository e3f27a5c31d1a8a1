using Emgu.CV;
using SoltaNor.Ext.Visual;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Calculates the per-element scaled product of the input arrays.
	/// </summary>
	[NodeInfo("cvMul", "OpenCV", "Berechnet das Produkt je Pixel.")]
	public class NcvMul : VisualNode
	{
		#region Static Members

		static NcvMul() { ImageConverter.Initialize(); }

		#endregion
		#region Private Members

		private readonly InPort img1IP, img2IP, scaleIP;
		private readonly OutPort oP;
		private readonly InPortDataTypeGroup dtg;

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NcvMul"/> class.
		/// </summary>
		public NcvMul() : base(true, false)
		{
			// Both image inputs and the output share one type group, so the result has the same
			// pixel type as the inputs.
			dtg = new InPortDataTypeGroup(ImageTypeHelper.allTypes);
			img1IP = new InPort(this, "img1", dtg) { IsMandatory = false };
			img2IP = new InPort(this, "img2", dtg) { IsMandatory = false };
			scaleIP = new InPort(this, "scale", typeof(double));
			oP = new OutPort(this, "result", dtg);

			AttachExtension(new InPortPersistenceExt());
			AttachExtension(dtg);
		}

		#endregion
		#region Public Members

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();
			
			scaleIP.UpdateToken(new Token(1d));
		}
		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			scaleIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
		}
		public override void Work(TokenSet ts)
		{
			TokenState ms;
			IImage img = Calc(ts, out ms);
			oP.UpdateToken(img, ms, ts.StreamOfSet, ts.IndexOfSet);
		}

		#endregion
		#region Private Members
		/// <summary>
		/// Picks the output from whichever inputs hold an image. With both images it multiplies
		/// them per pixel; with one it only scales it, and returns that same image untouched when
		/// the scale is 1. With none, the result is null and the state NotSet.
		/// </summary>
		private IImage Calc(TokenSet ts, out TokenState minTS)
		{
			Token img1 = ts[img1IP];
			Token img2 = ts[img2IP];
			Token scale = ts[scaleIP];

			IImage v1 = img1.GetValue<IImage>(null);
			IImage v2 = img2.GetValue<IImage>(null);
			double s = scale.GetValue(1d);

			if (v1 != null && v2 != null)
			{
				// Only the image states count here, so a changed scale alone never lowers the
				// state of the product.
				minTS = Token.MinOfAll(img1.State, img2.State);

				// The result is allocated with the type and size of the first image, and cvMul
				// writes into it.
				IImage img = ImageTypeHelper.CreateImage(v1);
				CvInvoke.cvMul(v1.Ptr, v2.Ptr, img.Ptr, s);
				return img;
			}
			else if (v1 != null)
			{
				if (s != 1d)
				{
					minTS = Token.Min(img1.State, scale.State);

					IImage img = ImageTypeHelper.CreateImage(v1);
					CvInvoke.cvConvertScale(v1.Ptr, img.Ptr, s, 0);
					return img;
				}
				minTS = img1.State;
				return v1;
			}
			else if (v2 != null)
			{
				if (s != 1d)
				{
					minTS = Token.Min(img2.State, scale.State);

					IImage img = ImageTypeHelper.CreateImage(v2);
					CvInvoke.cvConvertScale(v2.Ptr, img.Ptr, s, 0);
					return img;
				}
				minTS = img2.State;
				return v2;
			}
			// Neither input holds an image, so the output token is updated with a null value.
			minTS = TokenState.NotSet;
			return null;
		}

		#endregion
	}
}
