using System.Linq;
using SoltaNor.Core;
using Emgu.CV;
using SoltaNor.Ext.Visual;
using Emgu.CV.CvEnum;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Berechnet den Quotienten je Pixel.
	/// </summary>
	[NodeInfo("cvDiv", "OpenCV",
		"Berechnet den Quotienten je Pixel.")]
	public class NcvDiv : VisualNode
	{
		/// <summary>
		/// Use this to load the ImageConverter class in prior to using Emgu.CV.Bitmap or Emgu.CV.Image
		/// </summary>
		static NcvDiv()
		{
			ImageConverter.Initialize();
		}

		#region Static stuff

		#endregion Static stuff

		#region Private Fields

		private readonly InPort img1IP;
		private readonly InPort img2IP;
		private readonly InPort scaleIP;
		private readonly OutPort oP;
		private readonly InPortDataTypeGroup dtg;

		#endregion Private Fields

		public NcvDiv()
			: base(true, false)
		{
			dtg = new InPortDataTypeGroup(
				ImageTypeHelper.allTypes);
			img1IP = new InPort(this, "img1",
				dtg) { IsMandatory = false };
			img2IP = new InPort(this, "img2",
				dtg) { IsMandatory = false };
			scaleIP = new InPort(this, "scale",
				typeof(double));

			oP = new OutPort(this, "result", dtg);

			AttachExtension(new InPortPersistenceExt());

			// The shared type group is attached as an extension, so the inputs and output stay
			// tied to one image type.
			AttachExtension(dtg);
		}

		#region Extensions

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			// A scale of 1.0 is neutral: the quotient stays unscaled and a single image passes
			// through unchanged.
			scaleIP.UpdateToken(new Token(1.0));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			scaleIP.AttachExtension(
			  new PortVisualization(PortOrientation.TOP, 0));
		}
		#endregion Extensions

		#region Work

		public override void Work(TokenSet ts)
		{
			TokenState tokenState;
			IImage calc;

			// Work always writes a token, even a null image with state NotSet when neither input
			// is set.
			calc = Calc(ts, out tokenState);
			oP.UpdateToken(calc,
			  tokenState, ts.StreamOfSet, ts.IndexOfSet);

		}

		private IImage Calc(TokenSet ts, out TokenState minTS)
		{
			Token img1, img2, scale;
			IImage i1, i2;
			double s;

			img1 = ts[img1IP];
			img2 = ts[img2IP];
			scale = ts[scaleIP];

			i1 = img1.GetValue<IImage>(null);
			i2 = img2.GetValue<IImage>(null);
			s = scale.GetValue(1.0);

			if (i1 != null && i2 != null)
			{
				// The scale's state is not included here, unlike in the single-image branches.
				minTS = Token.MinOfAll(img1.State, img2.State);
				IImage result;
				// The result has the type and size of i1; cvDiv computes s*i1/i2 per pixel.
				result = ImageTypeHelper.CreateImage(i1);

				CvInvoke.cvDiv(
					i1.Ptr, i2.Ptr, result.Ptr, s);

				return result;
			}
			else if (i1 != null)
			{
				// nur das erste Bild ist gesetzt
				if (s != 1.0)
				{
					minTS = Token.Min(img1.State, scale.State);

					// Skalieren
					IImage result;
					result = ImageTypeHelper.CreateImage(i1);
					CvInvoke.cvConvertScale(i1.Ptr, result.Ptr, s, 0);
					return result;
				}
				else
				{
					minTS = img1.State;
					// The input object is returned as is, without a copy.
					return i1;
				}
			}
			else if (i2 != null)
			{
				// nur das zweite Bild ist gesetzt
				if (s != 1.0)
				{
					minTS = Token.Min(img2.State, scale.State);

					// Skalieren
					IImage result;
					result = ImageTypeHelper.CreateImage(i2);
					CvInvoke.cvConvertScale(i2.Ptr, result.Ptr, s, 0);
					return result;
				}
				else
				{
					minTS = img2.State;
					return i2;
				}
			}
			else
			{
				// With no image present, the state is NotSet and the result is null.
				minTS = TokenState.NotSet;
				return null;
			}

		}

		#endregion Work

	}

}
