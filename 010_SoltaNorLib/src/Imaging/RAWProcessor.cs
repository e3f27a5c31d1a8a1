/*
 * Decodes a raw 8-bit image file into a 24-bit Bitmap. Callers set the geometry and interpretation
 * through the properties, then call Read. Read checks the file size, moves the stream past the
 * header and hands it to the color or gray decoder. When Read returns null, ErrMsg holds the
 * reason.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace SoltaNor.Lib.Imaging
{

	internal class RAWProcessor
	{
		long headerLength;
		int width;
		int height;
		int channels;

		bool interleaved;
		bool autoHeader;
		bool inverted;

		ColorModes colorMode;

		string errMsg;

		public RAWProcessor()
		{
			// Related properties
			headerLength = 0;
			width = 1;
			height = 1;
			channels = 1;

			interleaved = true;
			autoHeader = true;
			inverted = false;

			colorMode = ColorModes.RGB;
		}

		public Bitmap Read(String file)
		{
			FileInfo fInfo = new FileInfo(file);
			if (!fInfo.Exists) { errMsg = "Datei nicht gefunden."; return null; }

			// Payload size in bytes; 512x512 with 3 channels gives 786432. Without auto header the
			// fixed header is added, so the length check covers both.
			long totLength = (width * height) * channels;

			if (!autoHeader)
				totLength += headerLength;

			if (fInfo.Length < totLength) { errMsg = "Datei zu kurz: " + fInfo.Length + "<" + totLength; return null; }

			FileStream fStr = fInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);

			// Auto header takes the payload as the last totLength bytes: a 786500-byte file
			// holding a 786432-byte payload skips 68 leading bytes. Otherwise reading starts right
			// after HeaderLength.
			if (autoHeader)
				fStr.Seek(-totLength, SeekOrigin.End);	// Auto-Header
			else
				fStr.Seek(headerLength, SeekOrigin.Begin);	// Harte Länge


			Bitmap bitmap;
			// Only a channel count of exactly 3 is decoded as color; any other value reads one
			// byte per pixel as gray.
			if (channels == 3)
				bitmap = CreateRGBBitmap(fStr);
			else
				bitmap = CreateSWBitmap(fStr);

			fStr.Close();

			if (bitmap != null)
				return bitmap;

			errMsg = "Lesen der Datei fehlgeschlagen.";
			return null;
		}

		private Bitmap CreateRGBBitmap(FileStream fStr)
		{
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);

			long planeLength = width * height;

			int r, g, b;

			for (int y = 0, x = 0; y < height; y++)
			{
				for (x = 0; x < width; x++)
				{
					if (interleaved)
					{
						r = fStr.ReadByte();
						g = fStr.ReadByte();
						b = fStr.ReadByte();
					}
					else
					{
						// Planar layout: from red at offset p, skipping planeLength-1 reaches
						// green at p+planeLength and blue at p+2*planeLength. The final seek lands
						// on p+1, the next pixel's red. For a 4x2 image planeLength is 8.
						r = fStr.ReadByte(); fStr.Seek(planeLength - 1, SeekOrigin.Current);
						g = fStr.ReadByte(); fStr.Seek(planeLength - 1, SeekOrigin.Current);
						b = fStr.ReadByte(); fStr.Seek(-2 * planeLength, SeekOrigin.Current);
					}

					// Inversion maps each byte v to 255-v, so 0 becomes 255.
					if (inverted)
					{
						r = 255 - r;
						g = 255 - g;
						b = 255 - b;
					}

					// BGR swaps the first and third stored byte when the color is built.
					if (colorMode == ColorModes.RGB)
						bitmap.SetPixel(x, y, Color.FromArgb(r, g, b));
					else if (colorMode == ColorModes.BGR)
						bitmap.SetPixel(x, y, Color.FromArgb(b, g, r));
				}
			}

			return bitmap;
		}

		private Bitmap CreateSWBitmap(FileStream fStr)
		{
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);

			int b;

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					// One byte per pixel is copied into all three channels, giving a gray value.
					b = fStr.ReadByte();

					if (inverted)
						b = 255 - b;

					bitmap.SetPixel(x, y, Color.FromArgb(b, b, b));
				}
			}

			return bitmap;
		}

		public String ErrMsg { get { return errMsg; } }

		public long HeaderLength { get { return headerLength; } set { headerLength = value; } }
		public int Width { get { return width; } set { width = value; } }
		public int Height { get { return height; } set { height = value; } }
		public int Channels { get { return channels; } set { channels = value; } }

		public bool Interleaved { get { return interleaved; } set { interleaved = value; } }
		public bool AutoHeader { get { return autoHeader; } set { autoHeader = value; } }
		public bool Inverted { get { return inverted; } set { inverted = value; } }

		public ColorModes ColorMode { get { return colorMode; } set { colorMode = value; } }
	}
}
