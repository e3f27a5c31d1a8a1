using System;
using System.Linq;

using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// cvExp implementation
    /// </summary>
    [NodeInfo("cvExp", "OpenCV", "Berechnet den Exponenten jedes Pixels.")]
    public class NcvExp : StreamNode
    {
        /// <summary>
        /// This node has a single image input and no parameter ports, persistence or dock
        /// visualization.
        /// </summary>
        private readonly SoltaNor.Core.InPort iP;            // img
        /// <summary>
        /// The result type follows iP.
        /// </summary>
        private readonly SoltaNor.Core.OutPort oP;           // result

        /// <summary>
        /// Initializes the whole static class, e.g. with often converted image types
        /// </summary>
        static NcvExp()
        {
            // Converters are initialised once per type.
            ImageConverter.Initialize();
        }

        /// <summary>
        /// Creates a cv node with input IN and output OUT
        /// </summary>
        public NcvExp()
        {
            // create ports
            iP = new SoltaNor.Core.InPort(this, "img", ImageTypeHelper.floatingTypes);
            // Only floatingTypes are accepted; exp of pixel values grows quickly, and integer
            // depths would saturate.
            oP = new SoltaNor.Core.OutPort(this, "result", iP); // use iP for data type of OP
        }

        /// <summary>
        /// Algorithm of a ds to define how output ports should be respond to their incoming tokens
        /// </summary>
        /// <param name="ts">token set</param>
        public override void Work(SoltaNor.Core.TokenSet ts)
        {
            // read in the complete token
            SoltaNor.Core.Token token = ts[iP];
            // Unlike the parameter nodes, the token state is not checked here; any non-null image
            // is processed, and the token's own state is passed on.
            IImage img = token.GetValue<IImage>(null);

            // compute and then put out
            if (img != null)
            {
                // create out img
                IImage output = ImageTypeHelper.CreateImage(img);

                // compute
                CvInvoke.cvExp(img.Ptr, output.Ptr);

                // put out
                oP.UpdateToken(output, token.State, token.Stream, token.Index);
            }
            else // no img inserted
                oP.UpdateTokenNotSet(token.Stream, token.Index);
        }
    }
}
