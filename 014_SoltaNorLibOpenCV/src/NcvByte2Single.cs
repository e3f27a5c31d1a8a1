/*
 * Converts each incoming 8-bit gray image into a float gray image, scaling every pixel from 0..255
 * down to 0..1, and passes on the input token's stream and index. If the input token is NotSet or
 * holds no such image, a not-set token with the same stream and index is emitted instead.
 */
using System;
using Emgu.CV;
using SoltaNor.Core;
using System.Drawing;

namespace SoltaNor.Lib.OpenCV
{
	[NodeInfo("cvByte2Single", "OpenCV", "Wandelt Byte-Bilder in Single-Bilder um.")]
	public class NcvByte2Single : Node
	{
		#region Static Members

		static NcvByte2Single() { ImageConverter.Initialize(); }

		#endregion
		#region Private Members


		private InPort iP;
		private OutPort oP;

		#endregion
		#region Constructors

		public NcvByte2Single()
		{
			iP = new InPort(this, "in", typeof(Image<Gray, Byte>));
			oP = new OutPort(this, "out", typeof(Image<Gray, float>));

		}

		#endregion
		#region Public Members

		public override void Work()
		{
			Token inToken = iP.CurrentToken;

			if (inToken.State == TokenState.NotSet)
			{
				oP.UpdateTokenNotSet(inToken.Stream, inToken.Index);
				return;
			}

			
			Image<Gray, Byte> inImage = inToken.GetValue<Image<Gray, Byte>>(null);
			if (inImage == null)
			{
				oP.UpdateTokenNotSet(inToken.Stream, inToken.Index);
				return;
			}

			Image<Gray, float> outImage;
			outImage = inImage.Convert<float>(Converter);

			oP.UpdateToken(outImage, inToken.Stream, inToken.Index);
		}

		#endregion
		#region Private Members

		private static float Converter(Byte x)
		{
			// Divides by 255 as a float, so 255 becomes 1.0 and 128 becomes about 0.502.
			return x / 255f;
		}

		#endregion
	}
}
