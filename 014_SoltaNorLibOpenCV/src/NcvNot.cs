/*
 * Writes the bitwise negation of each incoming image into a new image and keeps the input token's
 * state, stream and index. When no image arrives, a not-set token with the same stream and index
 * is emitted instead.
 */
using System;
using Emgu.CV;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// NOT logical operation on input array.
	/// </summary>
	[NodeInfo("cvNot", "OpenCV", "Berechnet die bitweise Negation jedes Pixels.")]
	public class NcvNot : StreamNode
	{
		#region Static Members

		static NcvNot() { ImageConverter.Initialize(); }

		#endregion
		#region Private Members
		 
		private readonly InPort iP;
		private readonly OutPort oP;

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NcvNot"/> class.
		/// </summary>
		public NcvNot()
		{
			iP = new InPort(this, "img", ImageTypeHelper.allTypes);
			oP = new OutPort(this, "result", iP);
		}

		#endregion
		#region Public Members

		public override void Work(TokenSet ts)
		{
			Token img = ts[iP];

			IImage iImg = img.GetValue<IImage>(null);

			if (iImg != null)
			{
				IImage oImg = ImageTypeHelper.CreateImage(iImg);
				// cvNot writes its result into oImg, not into the input image.
				CvInvoke.cvNot(iImg.Ptr, oImg.Ptr);
				oP.UpdateToken(oImg, img.State, img.Stream, img.Index);
			}
			else
			{
				oP.UpdateTokenNotSet(img.Stream, img.Index);
			}
		}

		#endregion
	}
}
