/*
 * Converts a float gray image into an 8-bit gray image. Each pixel is optionally mapped through
 * log(x+1) first, then multiplied by the "scale" value, clamped to 0..1 and stretched to 0..255.
 * The output state merges the image, log and scale token states through Token.MinOfAll. If that
 * result is NotSet or no image arrives, a not-set token with the input's stream and index is
 * emitted instead. Log defaults to false and scale to 1, and both ports keep their values through
 * persistence.
 */
using System;
using Emgu.CV;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Konvertiert ein Single-Bild in ein Byte-Grau-Bild.
	/// </summary>
	[NodeInfo("cvSingle2Byte", "OpenCV", "Wandelt Single-Bilder in Byte-Bilder um.")]
	public class NcvSingle2Byte : Node
	{
		#region Static Members

		static NcvSingle2Byte() { ImageConverter.Initialize(); }

		#endregion
		#region Private Members
		 
		private InPort iP, logIP, factorIP;
		private OutPort oP;

		/// <summary>
		/// Set in Work before Convert runs, because both converters read it for every pixel.
		/// </summary>
		private float factor = 1f;

		#endregion
		#region Constructors

		public NcvSingle2Byte()
		{
			iP = new InPort(this, "in", typeof(Image<Gray, float>));
			logIP = new InPort(this, "log", typeof(bool));
			factorIP = new InPort(this, "scale", typeof(float));
			oP = new OutPort(this, "out", typeof(Image<Gray, Byte>));

			AttachExtension(new InPortPersistenceExt());
		}

		#endregion
		#region Public Members

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			logIP.UpdateToken(new Token(false));
			factorIP.UpdateToken(new Token(1f));
		}
		public override void Work()
		{
			Token inToken = iP.CurrentToken;
			Token logToken = logIP.CurrentToken;
			Token factorToken = factorIP.CurrentToken;

			TokenState minTS = Token.MinOfAll(inToken.State, logToken.State, factorToken.State);
			
			if (minTS == TokenState.NotSet)
			{
				oP.UpdateTokenNotSet(inToken.Stream, inToken.Index);
				return;
			}

			bool log = logToken.GetValue(false);
			factor = factorToken.GetValue(1f);

			Image<Gray, float> inImage = inToken.GetValue<Image<Gray, float>>(null);
			if (inImage == null)
			{
				oP.UpdateTokenNotSet(inToken.Stream, inToken.Index);
				return;
			}

			Image<Gray, Byte> outImage;
			if (log)
				outImage = inImage.Convert<Byte>(LogConverter);
			else
				outImage = inImage.Convert<Byte>(Converter);

			oP.UpdateToken(outImage, minTS, inToken.Stream, inToken.Index);
		}

		#endregion
		#region Private Members

		private Byte Converter(float x)
		{
			x *= factor;
			if (x < 0)
				x = 0;
			if (x > 1)
				x = 1;

			// The cast truncates, so with factor 1 an input of 0.5 becomes 127, not 128.
			return (Byte)(x * 255f);
		}
		private Byte LogConverter(float x)
		{
			x = (float)Math.Log(x + 1);

			x *= factor;
			if (x < 0)
				x = 0;
			if (x > 1)
				x = 1;

			return (Byte)(x * 255f);
		}

		#endregion
	}
}
