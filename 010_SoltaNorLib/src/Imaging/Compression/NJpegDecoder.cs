/*
 * Decodes an image held as a byte array into an RGBImage. Work parses the bytes with
 * Image.FromStream, wraps the Bitmap, and forwards the input token's state, stream and index. A
 * null array gives a not-set output at the same stream and index instead.
 */
using System.Drawing;
using System.IO;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Imaging;
using SoltaNor.Types.Base;


namespace SoltaNor.Lib.Imaging.Compression
{
	[StaticNodeInfo(typeof (NJpegDecoder), "GetNodeInfo")]
	public class NJpegDecoder : VisualNode
	{
		public static NodeInfoAttribute GetNodeInfo()
		{
			return new NodeInfoAttribute(
				Properties.Resources.NJpegDecoder_Caption,
				Properties.Resources.Group_Imaging_Compression,
				Properties.Resources.NJpegDecoder_Description);
		}

		private readonly InPort ipData;
		private readonly OutPort opBmp;

		public NJpegDecoder()
			: base(true, false)
		{
			ipData = new InPort(this, "data", new [] { typeof(byte[]) });
			opBmp = new OutPort(this, "bmp", typeof(RGBImage));

			AttachExtension(new InPortPersistenceExt());
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{					
			ipData.AttachExtension(new PortVisualization(PortOrientation.TOP));
			opBmp.AttachExtension(new PortVisualization(PortOrientation.BOTTOM));
		}
		
		public override void Work(TokenSet ts)
		{		
			Token t = ts[ipData];

			// The fallback passed here is null, so whenever GetValue falls back to it, the else
			// branch runs.
			byte[] data = t.GetValue<byte[]>(null);
			if (data != null)
			{
				MemoryStream stream = new MemoryStream(data);
				// Image.FromStream detects the format from the bytes themselves, and it requires
				// the stream to stay open for the lifetime of the image it returns.
				Bitmap bmp = (Bitmap)Image.FromStream(stream);    
				opBmp.UpdateToken(new RGBImage(bmp), t.State, t.Stream, t.Index);
			}
			else
			{
				opBmp.UpdateTokenNotSet(t.Stream, t.Index);
			}
		}
	}
}
