using System;

using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// cvResize implementation
    /// </summary>
    [NodeInfo("cvResize", "OpenCV", "Ändert die Größe eines Bildes.")]
    public class NcvResize : VisualNode
    {
        /// <summary>
        /// Used as fallback when the width or height token carries no readable int, and as the
        /// initial port value.
        /// </summary>
        private const int WIDTH_DEF = 256,              // width (default)
                          HEIGHT_DEF = 256;             // height (default)
        /// <summary>
        /// Nearest-neighbour is the default; it copies pixels rather than blending them, so no new
        /// intensity values appear.
        /// </summary>
        private const INTER METHOD_DEF = INTER.CV_INTER_NN; // Interpolation Type (default)

        /// <summary>
        /// Only iP is image data; the other three inputs are parameters that carry editable
        /// defaults and are docked on the left.
        /// </summary>
        private readonly SoltaNor.Core.InPort iP,            // img
                                                 widthIP,       // width
                                                 heightIP,      // height
                                                 methodIP;      // method
        /// <summary>
        /// The output port takes its data type from iP, so the result has whatever image type
        /// arrived on img.
        /// </summary>
        private readonly SoltaNor.Core.OutPort oP;           // result

        /// <summary>
        /// Initializes the whole static class, e.g. with often converted image types
        /// </summary>
        static NcvResize()
        {
            // Runs once per type before the first instance is built, so the converters are ready
            // before any port is created.
            ImageConverter.Initialize();
        }

        /// <summary>
        /// Creates a soltanor with ports and visualization
        /// </summary>
        public NcvResize()
            : base(true, false)
        {
            // create ports and visualization
            iP = new SoltaNor.Core.InPort(this, "img", ImageTypeHelper.allTypes);
            // Width and height are passed straight to image creation; zero or negative values are
            // not checked here.
            widthIP = new SoltaNor.Core.InPort(this, "width", typeof(int));
            heightIP = new SoltaNor.Core.InPort(this, "height", typeof(int));
            methodIP = new SoltaNor.Core.InPort(this, "method", typeof(INTER));
            // Linking to iP keeps the output type in step with the connected input type.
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
            widthIP.UpdateToken(new Token(WIDTH_DEF));
            // Default tokens are set after the base call so they replace whatever the base put
            // into these ports.
            heightIP.UpdateToken(new Token(HEIGHT_DEF));
            methodIP.UpdateToken(new Token(METHOD_DEF));
        }

        /// <summary>
        /// Initializes the visualization and docks the parameter ports on the left side of the node
        /// </summary>
        /// <param name="nVis">node visualization</param>
        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            // add ds visualization for all ports
            widthIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            // The index fixes the docking order on the left edge: width 0, height 1, method 2.
            heightIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            methodIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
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
            // If the port value is missing or not an int, the constant default is used instead of
            // failing.
            int width = ts[widthIP].GetValue<int>(WIDTH_DEF);
            int height = ts[heightIP].GetValue<int>(HEIGHT_DEF);
            INTER method = ts[methodIP].GetValue<INTER>(METHOD_DEF);

            // compute and then put out
            if (state != TokenState.Invalid &&
                img != null)
            {
                // create img with new size based on type of input image
                IImage output = ImageTypeHelper.CreateImage(img.TypeOfColor, img.TypeOfDepth, width, height);
                // The output is created with the requested size but with the input's color and
                // depth, so cvResize only scales and never converts. For example, a 640x480 image
                // with the defaults becomes 256x256.
                CvInvoke.cvResize(img.Ptr, output.Ptr, method);

                // put new img
                oP.UpdateToken(output, state, ts.StreamOfSet, ts.IndexOfSet);
            }
            else // no valid img inserted
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
