using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// cvLaplace implementation
    /// </summary>
    [NodeInfo("cvLaplace", "OpenCV", "Wendet den Laplace-Filter auf ein Bild an.")]
    public class NcvLaplace : VisualNode
    {
        /// <summary>
        /// An aperture of 1 selects OpenCV's 3x3 Laplacian kernel variant. Other sizes must be odd,
        /// which is not checked here.
        /// </summary>
        private const int APERTURE_SIZE = 1;            // apertureSize (default)

        /// <summary>
        /// The img port accepts only floatTypes, so the output of the second derivative, which can
        /// be negative, is kept in the same float type.
        /// </summary>
        private readonly SoltaNor.Core.InPort iP,            // img
                                                 apertureSzIP;  // apertureSize
        /// <summary>
        /// The output type follows iP.
        /// </summary>
        private readonly SoltaNor.Core.OutPort oP;           // result

        /// <summary>
        /// Initializes the whole static class, e.g. with often converted image types
        /// </summary>
        static NcvLaplace()
        {
            // Converters are set up once per type before first use.
            ImageConverter.Initialize();
        }

        /// <summary>
        /// Creates a soltanor with ports and visualization
        /// </summary>
        public NcvLaplace()
            : base(true, false)
        {
            // create ports and visualization
            iP = new SoltaNor.Core.InPort(this, "img", ImageTypeHelper.floatTypes);
            // Aperture values reach cvLaplace unchanged; an invalid size is passed to OpenCV as it
            // is.
            apertureSzIP = new SoltaNor.Core.InPort(this, "apertureSize", typeof(int));
            // Linking to iP makes the result the same float type as the input.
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
            apertureSzIP.UpdateToken(new Token(APERTURE_SIZE));
        }

        /// <summary>
        /// Initializes the visualization and docks the parameter ports on the left side of the node
        /// </summary>
        /// <param name="nVis">node visualization</param>
        protected override void InitVisualization(NodeVisualization nVis)
        {
            // The base visualization is created before the aperture port is docked at index 0.
            base.InitVisualization(nVis);

            // add ds visualization for all ports
            apertureSzIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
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
            // If no readable int arrives, the fallback is APERTURE_SIZE.
            int apertureSz = ts[apertureSzIP].GetValue<int>(APERTURE_SIZE);

            // compute and then put out
            if (state != TokenState.Invalid &&
                img != null)
            {
                // create out img
                IImage output = ImageTypeHelper.CreateImage(img);

                // compute
                CvInvoke.cvLaplace(img.Ptr, output.Ptr, apertureSz);

                // put out
                oP.UpdateToken(output, state, ts.StreamOfSet, ts.IndexOfSet);
            }
            else // no valid img inserted
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
