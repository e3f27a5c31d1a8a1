/*
 * Stretches the value range of an image linearly from an input range onto an output range, pixel
 * by pixel and channel by channel. Work first copies all six settings from the token set into
 * fields through GrabInput, then dispatches on the type resolved on the image input. A grayscale
 * matrix is mapped once, while RGB and ARGB images are split and each channel is mapped separately
 * by CalculateMatrix. When automatic minimum or maximum is on, the input range is measured from
 * each channel itself, so the channels of one colour image can be stretched by different amounts.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;

namespace SoltaNor.Lib.Imaging
{
    /// <summary>
    ///     Knoten zum Dynamik-Umbau eines Bildes
    /// </summary>
    [StaticNodeInfo(typeof (NDynamic), "GetNodeInfo")]
    public class NDynamic : VisualNode
    {
        #region Constants

        /// <summary>
        /// Both auto flags are on by default, so the input range comes from the image and the
        /// inMin/inMax defaults only matter once a flag is turned off.
        /// </summary>
        const bool AUTO_MIN_DEF = true;
        const bool AUTO_MAX_DEF = true;

        const byte IN_MIN_DEF = 0;
        const byte IN_MAX_DEF = 255;
        const byte OUT_MIN_DEF = 0;
        const byte OUT_MAX_DEF = 255;

        #endregion

        #region Fields

        readonly InPort srcIP;
        readonly OutPort resOP;

        readonly InPort autoMinIP;
        readonly InPort autoMaxIP;

        readonly InPort inMinIP;
        readonly InPort inMaxIP;

        readonly InPort outMinIP;
        readonly InPort outMaxIP;

        /// <summary>
        /// These fields mirror the latest inputs. CalculateMatrix reads them, so GrabInput must run
        /// before it in each Work call.
        /// </summary>
        bool autoMin = AUTO_MIN_DEF;
        bool autoMax = AUTO_MAX_DEF;

        byte inMin = IN_MIN_DEF;
        byte inMax = IN_MAX_DEF;

        byte outMin = OUT_MIN_DEF;
        byte outMax = OUT_MAX_DEF;

        #endregion

        #region SoltaNor required Members

        /// <summary>
        ///     Gibt verschiedene Infos über den Knoten zurück
        /// </summary>
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(Resources.NDynamic_Caption, Resources.Group_Imaging,
                                         Resources.NDynamic_Description);
        }

        /// <summary>
        ///     Konstruktor zum Erstellen der Knotenklasse
        /// </summary>
        public NDynamic()
            : base(true, false)
        {
            srcIP = new InPort(this, "input", new[] {typeof (ARGBImage), typeof (RGBImage), typeof (Matrix<byte>)});
            resOP = new OutPort(this, "output", srcIP);

            autoMinIP = new InPort(this, "autoMin", typeof (bool));
            autoMaxIP = new InPort(this, "autoMax", typeof (bool));

            inMinIP = new InPort(this, "inMin", typeof (byte));
            inMaxIP = new InPort(this, "inMax", typeof (byte));

            outMinIP = new InPort(this, "outMin", typeof (byte));
            outMaxIP = new InPort(this, "outMax", typeof (byte));

            AttachExtension(new InPortPersistenceExt());
        }

        /// <summary>
        ///     Setzt Default-Eingangsports, falls nicht anders konfiguriert.
        /// </summary>
        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();

            // Defaults are pushed with state Valid, so the settings inputs carry values before
            // anything is connected.
            autoMinIP.UpdateToken(new Token(AUTO_MIN_DEF, TokenState.Valid));
            autoMaxIP.UpdateToken(new Token(AUTO_MAX_DEF, TokenState.Valid));

            inMinIP.UpdateToken(new Token(IN_MIN_DEF, TokenState.Valid));
            inMaxIP.UpdateToken(new Token(IN_MAX_DEF, TokenState.Valid));

            outMinIP.UpdateToken(new Token(OUT_MIN_DEF, TokenState.Valid));
            outMaxIP.UpdateToken(new Token(OUT_MAX_DEF, TokenState.Valid));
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
            // Positions 1 to 6 on the left stack the settings in the order auto flags, input
            // range, output range.
            autoMinIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            autoMaxIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));

            inMinIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 3));
            inMaxIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 4));

            outMinIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 5));
            outMaxIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 6));
        }

        void GrabInput(TokenSet ts)
        {
            // Each field is overwritten on every call, and the constant passed to GetValue serves
            // as the fallback value.
            autoMin = ts[autoMinIP].GetValue(AUTO_MIN_DEF);
            autoMax = ts[autoMaxIP].GetValue(AUTO_MAX_DEF);

            inMin = ts[inMinIP].GetValue(IN_MIN_DEF);
            inMax = ts[inMaxIP].GetValue(IN_MAX_DEF);

            outMin = ts[outMinIP].GetValue(OUT_MIN_DEF);
            outMax = ts[outMaxIP].GetValue(OUT_MAX_DEF);
        }

        /// <summary>
        ///     Abarbeitung des Knotens
        /// </summary>
        public override void Work(TokenSet ts)
        {
            GrabInput(ts);

            // The minimum state over all inputs becomes the state of the output token, but stream
            // and index are taken from the image token.
            TokenState tsResult = ts.MinTokenState;
            Token srcToken = ts[srcIP];

            // If the input has resolved to none of the three types, no output token is written in
            // this call.
            if (srcIP.SupportedDataType == typeof (Matrix<byte>))
            {
                // A null image produces a NotSet output at the image's stream and index instead of
                // a computed result.
                if (srcToken.Value != null)
                {
                    resOP.UpdateToken(
                        CalculateMatrix(srcToken.GetValue(default(Matrix<byte>))),
                        tsResult, srcToken.Stream, srcToken.Index);
                }
                else
                {
                    resOP.UpdateTokenNotSet(srcToken.Stream, srcToken.Index);
                }
            }
            else if (srcIP.SupportedDataType == typeof (RGBImage))
            {
                if (srcToken.Value != null)
                {
                    RGBImage img = srcToken.GetValue(default(RGBImage));

                    // Each channel is passed separately, so with auto range a dim blue channel is
                    // stretched more than a bright red one.
                    resOP.UpdateToken(new RGBImage(CalculateMatrix(img.R), CalculateMatrix(img.G), CalculateMatrix(img.B)),
                                      tsResult, srcToken.Stream, srcToken.Index);
                }
                else
                {
                    resOP.UpdateTokenNotSet(srcToken.Stream, srcToken.Index);
                }
            }
            else if (srcIP.SupportedDataType == typeof (ARGBImage))
            {
                if (srcToken.Value != null)
                {
                    ARGBImage img = srcToken.GetValue(default(ARGBImage));

                    resOP.UpdateToken(
                        new ARGBImage(CalculateMatrix(img.A), CalculateMatrix(img.R), CalculateMatrix(img.G),
                                      CalculateMatrix(img.B)), tsResult, srcToken.Stream, srcToken.Index);
                }
                else
                {
                    resOP.UpdateTokenNotSet(srcToken.Stream, srcToken.Index);
                }
            }
        }

        Matrix<byte> CalculateMatrix(Matrix<byte> source)
        {
            // With auto on, min and max are the extremes of this channel. Otherwise the configured
            // bytes are used as given, even when inMin exceeds inMax, which gives a negative
            // factor.
            byte min = autoMin ? NumericTools.Min(source) : inMin;
            byte max = autoMax ? NumericTools.Max(source) : inMax;

            float factor;

            // A flat range, e.g. a uniform image in auto mode, would divide by zero; a factor of 0
            // instead maps every pixel to outMin.
            if (max != min)
            {
                // Float division keeps fractional gains, e.g. input 50..150 onto 0..255 gives 255
                // / 100 = 2.55.
                factor = ((float) outMax - outMin)/(max - min);
            }
            else
            {
                factor = 0;
            }

            int width = source.Width;
            int height = source.Height;

            var target = new Matrix<byte>(width, height, 0);

            var sourceArray = (byte[,]) source;
            var targetArray = (byte[,]) target;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Continuing that example, pixel 100 gives (int)(50 * 2.55) + 0 = 127, because
                    // the cast truncates toward zero before outMin is added.
                    int v = (int) ((sourceArray[x, y] - min)*factor) + outMin;

                    // With a fixed input range, pixels outside inMin..inMax can map beyond the
                    // byte range. They are clipped to 0 or 255 here, not to outMin..outMax.
                    if (v > 255)
                    {
                        targetArray[x, y] = 255;
                    }
                    else if (v < 0)
                    {
                        targetArray[x, y] = 0;
                    }
                    else
                    {
                        targetArray[x, y] = (byte) v;
                    }
                }
            }

            return target;
        }

        #endregion
    }
}
