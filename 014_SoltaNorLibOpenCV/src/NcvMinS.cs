using System;

using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// cvMinS implementation
    /// </summary>
    [NodeInfo("cvMinS", "OpenCV", "Berechnet das Minimum zwischen einem Bild und einem Skalar.")]
    public class NcvMinS : VisualNode
    {
        /// <summary>
        /// For byte images, every pixel is clamped to at most 0.5, so with the default the output
        /// becomes all zero.
        /// </summary>
        private const double VALUE_DEF = 0.5;           // value (default)

        /// <summary>
        /// Only single-channel Gray images are accepted, so one scalar applies to every pixel.
        /// </summary>
        private readonly SoltaNor.Core.InPort iP,            // img
                                                 valueIP;       // value
        /// <summary>
        /// The output type follows iP.
        /// </summary>
        private readonly SoltaNor.Core.OutPort oP;           // result

        /// <summary>
        /// Initializes the whole static class, e.g. with often converted image types
        /// </summary>
        static NcvMinS()
        {
            // Converters are initialised once per type.
            ImageConverter.Initialize();
        }

        /// <summary>
        /// Creates a soltanor with ports and visualization
        /// </summary>
        public NcvMinS()
            : base(true, false)
        {
            // create ports and visualization
            iP = new SoltaNor.Core.InPort(this, "img",
                typeof(Image<Gray, byte>), typeof(Image<Gray, float>), typeof(Image<Gray, double>), typeof(Image<Gray, SByte>));
            // The value is a double for every depth; OpenCV converts it to the pixel depth.
            valueIP = new SoltaNor.Core.InPort(this, "value", typeof(double));
            // The output has the input's depth. For example, float 0.8 with value 0.5 gives 0.5.
            oP = new SoltaNor.Core.OutPort(this, "result", iP); // use iP for data type of OP

            // add every extension that is required and always members in different extensions
            AttachExtension(new InPortPersistenceExt());
        }

        /// <summary>
        /// A port value for each input port is initialized with its default value
        /// </summary>
        public override void OnInitPortDefaults()
        {
            // first init in base
            base.OnInitPortDefaults();

            // put tokens into input ports
            valueIP.UpdateToken(new Token(VALUE_DEF));
        }

        /// <summary>
        /// Initializes the visualization and docks the parameter ports on the left side of the node
        /// </summary>
        /// <param name="nVis">node visualization</param>
        protected override void InitVisualization(NodeVisualization nVis)
        {
            // The base is set up before the value port is docked at index 0.
            base.InitVisualization(nVis);

            // add ds visualization for all ports
            valueIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
        }

        /// <summary>
        /// Algorithm of a ds to define how output ports should be respond to their incoming tokens
        /// </summary>
        /// <param name="ts">token set</param>
        public override void Work(SoltaNor.Core.TokenSet ts)
        {
            // use LOWEST state for exploited work
            SoltaNor.Core.TokenState state = ts.MinTokenState;

            // Work with IF BOTH are larger than BASE AND IF ALL INs-DATA-TYPES ARE
            // EXPLOITED CORRECTLY
            // always write a null value if an incoming value is null or wrong formatted

            // read in values
            IImage img = ts[iP].GetValue<IImage>(null);
            // The fallback is VALUE_DEF if the token is missing or unreadable.
            double value = ts[valueIP].GetValue<double>(VALUE_DEF);

            // compute and then put out
            if (state != TokenState.Invalid &&
                img != null)
            {
                // create out img
                IImage output = ImageTypeHelper.CreateImage(img);

                // compute
                CvInvoke.cvMinS(img.Ptr, value, output.Ptr);

                // put out
                oP.UpdateToken(output, state, ts.StreamOfSet, ts.IndexOfSet);
            }
            else // no valid img inserted
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
