/*
 * Computes the per-pixel absolute difference of two images. Work reads both image tokens, writes
 * |img1 - img2| into a new image made by ImageTypeHelper.CreateImage from img1, and emits it with
 * the lowest input state. If either image is missing, it emits a NotSet token instead.
 */
using SoltaNor.Core;
using Emgu.CV;
using SoltaNor.Ext.Visual;
using Emgu.CV.CvEnum;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Berechnet die absolute Differenz je Pixel.
	/// </summary>
	[NodeInfo("cvAbsDiff", "OpenCV",
		"Berechnet die absolute Differenz je Pixel.")]
	public class NcvAbsDiff : StreamNode
	{
		/// <summary>
		/// Use this to load the ImageConverter class in prior to using Emgu.CV.Bitmap or Emgu.CV.Image
		/// </summary>
		static NcvAbsDiff()
		{
			ImageConverter.Initialize();
		}

		#region Static stuff

		#endregion Static stuff

		#region Private Fields

		private readonly InPort img1IP;
		private readonly InPort img2IP;
		private readonly OutPort oP;

		#endregion Private Fields

		public NcvAbsDiff()
		{
			InPortDataTypeGroup idg;
			idg = new InPortDataTypeGroup(
				ImageTypeHelper.allTypes);

			img1IP = new InPort(this, "img1",
				idg);
			img2IP = new InPort(this, "img2",
				idg);
			// All three ports share one type group, so the result port offers the same image types
			// as the two inputs.
			oP = new OutPort(this, "result", idg);
		}

		#region Extensions
		#endregion Extensions

		#region Work

		public override void Work(TokenSet ts)
		{
			TokenState tokenState = ts.MinTokenState;
			IImage img1;
			IImage img2;
			IImage calcImg;

			img1 = ts[img1IP].GetValue<IImage>(null);
			img2 = ts[img2IP].GetValue<IImage>(null);

			// Only missing images skip the calculation. A lower input state is still passed on to
			// the result through tokenState.
			if (img1 != null && img2 != null)
			{
				calcImg = ImageTypeHelper.CreateImage(img1);
				CvInvoke.cvAbsDiff(
					img1.Ptr, img2.Ptr, calcImg.Ptr);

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
