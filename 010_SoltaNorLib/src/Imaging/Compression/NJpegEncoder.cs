/*
 * Compresses an image to JPEG bytes. Work accepts a Bitmap or an RGBImage on the bmp port,
 * converting an RGBImage with ToBitmap. It saves the image into memory with the JPEG codec at the
 * quality from the quality port, which defaults to 75. The codec is looked up once per type into a
 * static field, and the single EncoderParameters array from the constructor is refilled on every
 * run. A null or unsupported input value produces a not-set output.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Imaging;


namespace SoltaNor.Lib.Imaging.Compression
{
	[StaticNodeInfo(typeof(NJpegEncoder), "GetNodeInfo")]
	public class NJpegEncoder : VisualNode
	{
		public static NodeInfoAttribute GetNodeInfo()
		{
			return new NodeInfoAttribute(
				Properties.Resources.NJpegEncoder_Caption,
				Properties.Resources.Group_Imaging_Compression,
				Properties.Resources.NJpegEncoder_Description);
		}

		private readonly InPort ipBmp;
		private readonly InPort ipQuality;
		private readonly OutPort opData;

		private readonly Encoder qualityEncoder;
		private readonly EncoderParameters encoderParameters;

		public NJpegEncoder()
			: base(true, false)
		{
			ipBmp = new InPort(this, "bmp", new [] { typeof(Bitmap), typeof(RGBImage) });
			ipQuality = new InPort(this, "quality", new[] { typeof(int) });
			opData = new OutPort(this, "data", typeof(byte[]));

			AttachExtension(new InPortPersistenceExt());

			qualityEncoder = Encoder.Quality;
			// Holds one slot; Work overwrites Param[0] each run instead of allocating a new array.
			encoderParameters = new EncoderParameters(1);
		}

		public override void OnInitPortDefaults()
		{			
			ipQuality.UpdateToken(new Token(75));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{					
			ipBmp.AttachExtension(new PortVisualization(PortOrientation.TOP));
			ipQuality.AttachExtension(new PortVisualization(PortOrientation.LEFT));
			opData.AttachExtension(new PortVisualization(PortOrientation.BOTTOM));
		}
		
		public override void Work(TokenSet ts)
		{		
			Token tm = ts[ipBmp];
			Bitmap input = null;

			// IsAssignableFrom also admits types derived from RGBImage; any other type leaves
			// input null and falls through to the not-set branch.
			if (tm.Value != null)
			{
				var t = tm.Value.GetType();
				if (typeof(Bitmap).IsAssignableFrom(t))
				{
					input = (Bitmap)tm.Value;
				}
				else if (typeof(RGBImage).IsAssignableFrom(t))
				{
					input = ((RGBImage)tm.Value).ToBitmap();
				}
			}

			if (input != null)
			{
				// For GDI+ JPEG, quality runs 0 to 100; 75 is also the fallback when the token
				// holds no value.
				int quality = ts[ipQuality].GetValue(75);
				var qualityParam = new EncoderParameter(qualityEncoder, quality);
				encoderParameters.Param[0] = qualityParam;
				
				MemoryStream stream = new MemoryStream();
				input.Save(stream, jpegCodec, encoderParameters);	    
				// The output token's state, stream and index come from the image token, not from
				// the quality token.
				opData.UpdateToken(stream.ToArray(), tm.State, tm.Stream, tm.Index);
			}
			else
			{
				opData.UpdateTokenNotSet(tm.Stream, tm.Index);
			}
		}


		/// <summary>
		/// Compares each codec's FormatID with the JPEG format GUID; if none matches, jpegCodec
		/// stays null.
		/// </summary>
		private static readonly ImageCodecInfo jpegCodec = GetEncoder(ImageFormat.Jpeg);	
		private static ImageCodecInfo GetEncoder(ImageFormat format)
		{
			var codecs = ImageCodecInfo.GetImageDecoders();
			foreach (var codec in codecs)
			{
				if (codec.FormatID == format.Guid)
				{
					return codec;
				}
			}
			
			return null;
		}
	}
}
