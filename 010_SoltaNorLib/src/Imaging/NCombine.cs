/*
 * Combines two images pixel by pixel into one result, using one of several arithmetic or
 * comparison rules chosen through the method input. The constructor builds two stream inputs and
 * an output over one shared group of image types. Work reads the chosen rule and checks that both
 * inputs carry values, then dispatches on the type resolved on the first input. Grayscale matrices
 * are combined directly, while RGB and ARGB images are split into channels that each go through
 * CalcCombination and are then reassembled. The current rule is kept in a field so PaintCustomArea
 * can show its name and OnStore can persist it, and OnRestore feeds the saved rule back through
 * the method input so the next Work call picks it up.
 */
using System;
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;

namespace SoltaNor.Lib.Imaging
{
    /// <summary>
    ///     Knoten zum Kombinieren von Bildern
    /// </summary>
    [StaticNodeInfo(typeof(NCombine), "GetNodeInfo")]
    public class NCombine : VisualNode
    {
        #region Constants

        /// <summary>
        /// Rule used when nothing else is configured; OnInitPortDefaults puts it on both the field
        /// and the method input.
        /// </summary>
        const CombineMethod METHOD_DEF = CombineMethod.Difference;

        #endregion

        #region Fields

        readonly InPort src1IP;
        readonly InPort src2IP;
        readonly InPort methodIP;
        readonly OutPort resOP;

        /// <summary>
        /// Last rule seen by Work. CalcCombination reads it to pick its pixel loop and
        /// PaintCustomArea reads it for the label, so it must be set before either runs.
        /// </summary>
        CombineMethod method;

        #endregion

        #region SoltaNor required Members

        /// <summary>
        ///     Gibt verschiedene Infos über den Knoten zurück
        /// </summary>
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(Resources.NCombine_Caption, Resources.Group_Imaging,
                                         Resources.NCombine_Description);
        }

        /// <summary>
        ///     Konstruktor zum Erstellen der Knotenklasse
        /// </summary>
        public NCombine()
            : base(true, false)
        {
            // One type group object is handed to both inputs and the output. Work later reads the
            // resolved type only from src1IP and then reads source2 as that same type.
            var imageTypes = new InPortDataTypeGroup(new[] {typeof (ARGBImage), typeof (RGBImage), typeof (Matrix<byte>)});
            AttachExtension(imageTypes);

            methodIP = new InPort(this, "method", typeof (CombineMethod));

            src1IP = new InPort(this, "source1", imageTypes);
            src2IP = new InPort(this, "source2", imageTypes);

            resOP = new OutPort(this, "result", imageTypes);

            AttachExtension(new InPortPersistenceExt());

            IsSynchronizationModeChangeable = true;

            // Only the two image inputs are registered as stream ports, and the method input stays
            // a plain setting; IndexGroup is the starting synchronization mode, which the flag
            // above marks as changeable.
            RegisterStreamInPorts(src1IP, src2IP);
            SynchronizationMode = SynchronizationMode.IndexGroup;
        }

        /// <summary>
        ///     Setzt Default-Eingangsports, falls nicht anders konfiguriert.
        /// </summary>
        public override void OnInitPortDefaults()
        {
            // Setting the field as well as the token makes the painted label show the default
            // before the first Work call.
            method = METHOD_DEF;
            methodIP.UpdateToken(new Token(METHOD_DEF));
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
            nVis.ClientWidth = 80;
            nVis.ClientHeight = 16;

            nVis.UseCaptionWidth = true;

            methodIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
        }

        /// <summary>
        ///     Zeigt die aktuell eingestellte Verrechnung im Knoten an
        /// </summary>
        /// <param name="g">Abzeichnungssurface</param>
        /// <param name="area">Zu zeichnender Bereich</param>
        /// <param name="pp">Darstellungseigenschaften</param>
        protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
        {
            Brush brush = SystemBrushes.ControlText;
            // Prints the enum member name of the current rule, e.g. "Difference" for the default.
            g.DrawString(Enum.GetName(typeof (CombineMethod), method), SystemFonts.DefaultFont, brush, area);
        }

        /// <summary>
        ///     Abarbeitung des Knotens
        /// </summary>
        public override void Work(TokenSet ts)
        {
            // An unset method token falls back to Difference. The label is repainted only when the
            // rule actually changes, not on every token set.
            var newMethod = ts[methodIP].GetValue(CombineMethod.Difference);
            if (method != newMethod)
            {
                method = newMethod;
                SaveRepaintCustomArea();
            }

            // MinTokenState is the lowest state across the token set, and it is also handed on as
            // the state of the result token.
            TokenState tsResult = ts.MinTokenState;
            if (tsResult == TokenState.NotSet) // Nur Ergebnis liefern falls alle Eingänge != TokenState.NotSet
            {
                resOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                return;
            }

            Token src1Token = ts[src1IP];
            Token src2Token = ts[src2IP];

            // A set state with a null value on either input also yields a NotSet result, through
            // the else branch at the end.
            if (src1Token.Value != null && src2Token.Value != null)
            {
                // The branch is chosen by the type resolved on source1. Colour images are combined
                // channel by channel, so a red result depends only on the two red inputs.
                if (src1IP.SupportedDataType == typeof (Matrix<byte>))
                {
                    resOP.UpdateToken(
                        CalcCombination(src1Token.GetValue(default(Matrix<byte>)),
                                        src2Token.GetValue(default(Matrix<byte>))), tsResult, ts.StreamOfSet,
                        ts.IndexOfSet);
                }
                else if (src1IP.SupportedDataType == typeof (RGBImage))
                {
                    RGBImage rgb1 = src1Token.GetValue(default(RGBImage));
                    RGBImage rgb2 = src2Token.GetValue(default(RGBImage));

                    resOP.UpdateToken(new RGBImage(
                                          CalcCombination(rgb1.R, rgb2.R),
                                          CalcCombination(rgb1.G, rgb2.G),
                                          CalcCombination(rgb1.B, rgb2.B)), tsResult, ts.StreamOfSet, ts.IndexOfSet);
                }
                else if (src1IP.SupportedDataType == typeof (ARGBImage))
                {
                    ARGBImage argb1 = src1Token.GetValue(default(ARGBImage));
                    ARGBImage argb2 = src2Token.GetValue(default(ARGBImage));

                    // Alpha goes through the same rule as the colours, so with Addition two alpha
                    // values of 128 saturate to 255 like any channel.
                    resOP.UpdateToken(new ARGBImage(
                                          CalcCombination(argb1.A, argb2.A),
                                          CalcCombination(argb1.R, argb2.R),
                                          CalcCombination(argb1.G, argb2.G),
                                          CalcCombination(argb1.B, argb2.B)), tsResult, ts.StreamOfSet, ts.IndexOfSet);
                }
            }
            else
                resOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }

        /// <summary>
        /// The result size is the overlap of both inputs, e.g. 640x480 and 320x600 give 320x480, so
        /// no pixel outside either input is read. Each case walks rows y, then columns x, over that
        /// area and keeps the value within 0..255.
        /// </summary>
        Matrix<byte> CalcCombination(Matrix<byte> src1, Matrix<byte> src2)
        {
            var dst = new Matrix<byte>(Math.Min(src1.Width, src2.Width), Math.Min(src1.Height, src2.Height), 0);

            int width = dst.Width;
            int height = dst.Height;

            var src1Array = (byte[,]) src1;
            var src2Array = (byte[,]) src2;
            var dstArray = (byte[,]) dst;

            switch (method)
            {
                case CombineMethod.Addition:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            int res = src1Array[x, y] + src2Array[x, y];
                            // Sums above 255 are clipped, e.g. 200 + 100 = 300 becomes 255.
                            dstArray[x, y] = (byte) (res <= 255 ? res : 255);
                        }
                    }
                    break;
                case CombineMethod.Subtraction:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // The difference is shifted by 127 so that equal pixels land at
                            // mid-gray. Results are clipped, e.g. 10 - 200 + 127 = -63 becomes 0,
                            // and 200 - 10 + 127 = 317 becomes 255.
                            int res = src1Array[x, y] - src2Array[x, y] + 127;
                            dstArray[x, y] = (byte) ((res < 0) ? 0 : (res <= 255) ? res : 255);
                        }
                    }
                    break;
                case CombineMethod.Subtraction2:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            int res = src1Array[x, y] - src2Array[x, y];
                            // Unlike Subtraction, the full range -255..255 is halved into 0..255
                            // rather than clipped, e.g. 10 - 200 = -190 gives 65 >> 1 = 32, and
                            // equal pixels give 127.
                            dstArray[x, y] = (byte) ((res + 255) >> 1);
                        }
                    }
                    break;
                case CombineMethod.Difference:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            int res = src1Array[x, y] - src2Array[x, y];
                            // Absolute difference, so the order of the inputs does not matter and
                            // the result always fits a byte.
                            dstArray[x, y] = (byte) ((res < 0) ? -res : res);
                        }
                    }
                    break;
                case CombineMethod.Maximum:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            dstArray[x, y] = (byte) ((src1Array[x, y] >= src2Array[x, y]) ? src1Array[x, y] : src2Array[x, y]);
                        }
                    }
                    break;
                case CombineMethod.Minimum:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            dstArray[x, y] = (byte) ((src1Array[x, y] <= src2Array[x, y]) ? src1Array[x, y] : src2Array[x, y]);
                        }
                    }
                    break;
                case CombineMethod.Meanvalue:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // The sum is formed as an int before the shift, so it cannot wrap, and
                            // the shift truncates, e.g. 3 and 4 give 3.
                            dstArray[x, y] = (byte) ((src1Array[x, y] + src2Array[x, y]) >> 1);
                        }
                    }
                    break;
                case CombineMethod.Product:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // A zero on either side gives black directly.
                            if ((src1Array[x, y] == 0) || (src2Array[x, y] == 0))
                            {
                                dstArray[x, y] = 0;
                            }
                            else
                            {
                                // Scales the product back to a byte. Adding 1 to each factor maps
                                // 255 and 255 to (65536 - 1) >> 8 = 255, while 128 and 128 give
                                // 16640 >> 8 = 65.
                                dstArray[x, y] =
                                    (byte) ((((src1Array[x, y] + 1)*(src2Array[x, y] + 1)) - 1) >> 8);
                            }
                        }
                    }
                    break;
                case CombineMethod.Threshold:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // The second input acts as a per-pixel threshold map: white where
                            // source1 is strictly greater and black otherwise, so equal values
                            // give 0.
                            dstArray[x, y] = (byte) (src1Array[x, y] > src2Array[x, y] ? 255 : 0);
                        }
                    }
                    break;
            }

            return dst;
        }

        #endregion

        #region DnLib Handling

        /// <summary>
        /// Schreibt die Knotendaten
        /// </summary>
        public override void OnStore(SoltaNor.Persistence.IPropertyWriter pw)
        {
            base.OnStore(pw);

            // Only the rule field is written here, under the key "method" that OnRestore reads
            // back.
            pw.WritePropertyEnum("method", method);
        }


        /// <summary>
        /// Liest die Knotendaten
        /// </summary>
        public override void OnRestore(SoltaNor.Persistence.IPropertyReader pr)
        {
            base.OnRestore(pr);

            // The saved rule goes into the method input token, not the field, so the field and the
            // label catch up on the next Work call. A missing entry restores Difference.
            methodIP.UpdateToken(new Token((CombineMethod)pr.ReadPropertyAsEnum("method", CombineMethod.Difference, typeof(CombineMethod)))); 
        }
        #endregion
    }
}
