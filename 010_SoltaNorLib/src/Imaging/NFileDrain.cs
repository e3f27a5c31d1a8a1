/*
 * Writes each incoming image to a file through GDI+ and reports on the finished output whether the
 * save worked. Work takes the target file from its input and keeps it in a field for persistence.
 * It turns whichever of the three image types arrived into a Bitmap, looks up a GDI+ encoder by
 * the MIME type of the chosen format, and saves with a quality parameter. The encoder list is read
 * once and shared. OnStore writes the last file path seen, and OnRestore feeds it back into the
 * file input.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;

namespace SoltaNor.Lib.Imaging
{
    /// <summary>
    ///     Senkt Bilder auf einem Datti ab.
    /// </summary>
    [StaticNodeInfo(typeof (NFileDrain), "GetNodeInfo")]
    public class NFileDrain : VisualNode
    {
        #region Constants

        /// <summary>
        /// Default format and quality that OnInitPortDefaults pushes to the inputs; QUALITY is also
        /// the fallback in Work.
        /// </summary>
        const FileTyp TYP = FileTyp.PNG;
        const int QUALITY = 95;

        #endregion

        #region Fields

        readonly InPort fileIP;
        readonly InPort typIP;
        readonly InPort qualityIP;
        readonly InPort imageIP;

        readonly OutPort finishedIP;

        /// <summary>
        /// Last file read in Work, kept so OnStore can write its path. It is null until a file
        /// token arrives.
        /// </summary>
        FileInfo file;

        #endregion

        #region SoltaNor required Members

        /// <summary>
        ///     Gibt verschiedene Infos über den Knoten zurück
        /// </summary>
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(Resources.NFileDrain_Caption, Resources.Group_Imaging,
                                         Resources.NFileDrain_Description);
        }

        /// <summary>
        ///     Konstruktor zum Erstellen der Knotenklasse
        /// </summary>
        public NFileDrain()
            : base(true, false)
        {
            fileIP = new InPort(this, "file", typeof (FileInfo));
            typIP = new InPort(this, "typ", typeof (FileTyp));
            qualityIP = new InPort(this, "quality", typeof (int));

            imageIP = new InPort(this, "image", new[] {typeof (ARGBImage), typeof (RGBImage), typeof (Matrix<byte>)});

            // Carries true or false for each processed set, telling whether the save succeeded.
            finishedIP = new OutPort(this, "finished", typeof (bool));

            AttachExtension(new InPortPersistenceExt());
        }

        /// <summary>
        ///     Setzt Default-Eingangsports, falls nicht anders konfiguriert.
        /// </summary>
        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();

            typIP.UpdateToken(new Token(TYP));
            qualityIP.UpdateToken(new Token(QUALITY));
        }

        /// <summary>
        ///     Visuelle Beschreibung des Knotens erstellen
        /// </summary>
        /// <param name="nVis">
        ///     DieVisualisierungseigenschaften des Knotens.<br/>
        ///     Der Parameter wird von der Basiseklasse erstellt und beinhaltet die Vorgabewerte
        ///     des Basis-Knotens.
        /// </param>
        protected override void InitVisualization(NodeVisualization nVis)
        {
            fileIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            typIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
            qualityIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 3));

            // The image input sits on the right, apart from the three settings on the left.
            imageIP.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 1));
        }

        #region ImageSnd

        /// <summary>
        ///     Abarbeitung des Knotens
        /// </summary>
        public override void Work(TokenSet ts)
        {
            TokenState tsResult = ts.MinTokenState;

            // The file is read before the state check, so the field follows the input even when no
            // image is saved.
            file = ts[fileIP].GetValue(default(FileInfo));

            if (tsResult != TokenState.NotSet)
            {
                // PNG and QUALITY are the fallbacks when typ or quality carry no value.
                FileTyp typ = ts[typIP].GetValue(FileTyp.PNG);
                int quality = ts[qualityIP].GetValue(QUALITY);

                // The image value is offered as each of the three types, and GetBitmapFromImage
                // takes the first non-null in the order ARGB, RGB, gray. The using block disposes
                // the Bitmap after the save and also accepts a null Bitmap, which then falls
                // through to the false result.
                using (Bitmap img = GetBitmapFromImage(ts[imageIP].Value as ARGBImage, ts[imageIP].Value as RGBImage,
                                                ts[imageIP].Value as Matrix<byte>))
                if (file != null && img != null)
                {
                    ImageCodecInfo info = GetCodecInfo(GetMIME(typ));
                    // The quality parameter is built for every format, e.g. PNG too, and
                    // GetEncParams clamps it to 0..100.
                    EncoderParameters encParams = GetEncParams(quality);

                    if (info != null)
                    {
                        try
                        {
                            img.Save(file.FullName, info, encParams);
                            // Returning here keeps the false token below from following a success.
                            // Success reports true with Valid. Every failure reports false with
                            // Invalid: no input state, no file, no image, no codec, or an exception.
                            finishedIP.UpdateToken(true, TokenState.Valid, ts.StreamOfSet, ts.IndexOfSet);
                            return;
                        }
                        catch (System.Exception ex)
                        {
                            // The exception is logged and control falls through to the false,
                            // Invalid result.
                            TraceError(424, Resources.NFileDrain_SaveError, ex);
                        }
                    }
                    else
                    {
                        // Reached when no installed encoder matches the MIME string, or when
                        // GetMIME returned null for an unknown format; the MIME text is appended
                        // to the message.
                        TraceError(425, Resources.NFileDrain_CodecFailure + "\n" +
                                        Resources.MIMEType + ": " + GetMIME(typ));
                    }
                }
            }

            finishedIP.UpdateToken(false, TokenState.Invalid, ts.StreamOfSet, ts.IndexOfSet);
        }

        /// <summary>
        /// Returns null when all three are null, e.g. when the image value is absent or of another
        /// type.
        /// </summary>
        static Bitmap GetBitmapFromImage(ARGBImage argb, RGBImage rgb, Matrix<byte> gray)
        {
            if (argb != null)
            {
                return argb.ToBitmap();
            }
            else if (rgb != null)
            {
                return rgb.ToBitmap();
            }
            else if (gray != null)
            {
                return BuildGrayBitmap(gray);
            }

            return null;
        }

        static Bitmap BuildGrayBitmap(Matrix<byte> gray)
        {
            // An 8-bit indexed bitmap stores one byte per pixel, so once the palette is a gray
            // ramp the gray values can be copied row by row without conversion.
            var dest = new Bitmap(gray.Width, gray.Height, PixelFormat.Format8bppIndexed);

            // In GDI+ the Palette property returns a copy, so it is edited and then assigned back.
            // Entry i becomes the gray (i, i, i), which makes each byte its own gray level.
            ColorPalette palette = dest.Palette;
            Color[] grayscale = palette.Entries;
            for (int i = 0; i < grayscale.Length; i++)
                grayscale[i] = Color.FromArgb(i, i, i);
            dest.Palette = palette;

            int destWidth = gray.Width;
            int destHeight = gray.Height;

            var destData = new BitmapData();
            dest.LockBits(new Rectangle(0, 0, destWidth, destHeight), ImageLockMode.WriteOnly,
                          PixelFormat.Format8bppIndexed, destData);
            IntPtr p = destData.Scan0;

            // GDI+ rows are padded to a multiple of 4 bytes, so row i starts at i times this
            // padded width, e.g. width 10 gives 12 bytes per row.
            int line = gray.Width;
            if (line%4 > 0)
                line += 4 - line%4;
            // Only destWidth bytes are copied per row, so the padding bytes are left untouched.
            for (int i = 0; i < gray.Height; i++)
                System.Runtime.InteropServices.Marshal.Copy((byte[]) gray.CopyXVector(i), 0, new IntPtr(p.ToInt64() + (long) i*line),
                                                destWidth);
            dest.UnlockBits(destData);
            return dest;
        }

        /// <summary>
        /// Fetched once when the class is initialised and shared by all instances for the codec
        /// lookup.
        /// </summary>
        static readonly ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

        /// <summary>
        /// Unknown enum values return null, and GetCodecInfo turns that into a null codec.
        /// </summary>
        static string GetMIME(FileTyp typ)
        {
            switch (typ)
            {
                case FileTyp.JPG:
                    return "image/jpeg";
                case FileTyp.PNG:
                    return "image/png";
                case FileTyp.BMP:
                    return "image/bmp";
                case FileTyp.TIF:
                    return "image/tiff";
                case FileTyp.GIF:
                    return "image/gif";
                default:
                    return null;
            }
        }

        static ImageCodecInfo GetCodecInfo(string mime)
        {
            if (mime != null)
            {
                foreach (ImageCodecInfo codec in codecs)
                {
                    // Exact, case-sensitive string match against the encoder's MIME type.
                    if (codec.MimeType.Equals(mime))
                    {
                        return codec;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Out-of-range quality is clamped, e.g. 150 becomes 100 and -5 becomes 0.
        /// </summary>
        static EncoderParameters GetEncParams(int quality)
        {
            if (quality < 0)
            {
                quality = 0;
            }
            if (quality > 100)
            {
                quality = 100;
            }

            var rval = new EncoderParameters(1);
            rval.Param[0] = new EncoderParameter(Encoder.Quality, quality);

            return rval;
        }

        #endregion

        /// <summary>
        ///     Dateiformate zum Speichern
        /// </summary>
        public enum FileTyp
        {
            /// <summary>
            ///     for the JPEG image format
            /// </summary>
            JPG,

            /// <summary>
            ///     for the PNG image format
            /// </summary>
            PNG,

            /// <summary>
            ///     for the BMP image format
            /// </summary>
            BMP,

            /// <summary>
            ///     TIF-File
            /// </summary>
            TIF,

            /// <summary>
            ///     for the GIF image format
            /// </summary>
            GIF
        }

        #endregion

        #region DnLib Handling

        /// <summary>
        /// Schreibt die Knotendaten
        /// </summary>
        public override void OnStore(SoltaNor.Persistence.IPropertyWriter pw)
        {
            base.OnStore(pw);

            // Nothing is written while no file has reached Work.
            if (file != null)
            {
                pw.WriteProperty("file", file.FullName);
            }
        }


        /// <summary>
        /// Liest die Knotendaten
        /// </summary>
        public override void OnRestore(SoltaNor.Persistence.IPropertyReader pr)
        {
            base.OnRestore(pr);

            // When no path was saved, the file input is left as it is.
            string fName = pr.ReadPropertyAsString("file", null);
            if (fName != null)
            {
                fileIP.UpdateToken(new Token(new FileInfo(fName)));
            }

        }
        #endregion
    }
}
