using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// cvSmooth implementation
    /// </summary>
    [NodeInfo("cvSmooth", "OpenCV", "Berechnet eine Weichzeichnung.")]
    public class NcvSmooth : VisualNode
    {
        /// <summary>
        /// Gaussian smoothing with p1 = p2 = 1 acts as a 1x1 kernel, so with the defaults the
        /// output matches the input.
        /// </summary>
        private const SMOOTH_TYPE METHOD_DEF = SMOOTH_TYPE.CV_GAUSSIAN;                 // method (default)
        private const int P1_DEF = 1,              // param1 (default)
                          P2_DEF = 1;              // param2 (default)
        /// <summary>
        /// Zero here is used when p3 or p4 cannot be read.
        /// </summary>
        private const double P3_DEF = 0, // param3 (default)
                             P4_DEF = 0;             // param4 (default)

        /// <summary>
        /// Five parameter inputs sit in front of the image; p1 to p4 are handed to cvSmooth by
        /// position, so their order matters.
        /// </summary>
        private readonly SoltaNor.Core.InPort iP,            // img
                                                 methodIP,      // method
                                                 p1IP,          // param1
                                                 p2IP,          // param2
                                                 p3IP,          // param3
                                                 p4IP;          // param4
        /// <summary>
        /// The result takes its type from iP through the constructor link.
        /// </summary>
        private readonly SoltaNor.Core.OutPort oP;           // result

        /// <summary>
        /// Initializes the whole static class, e.g. with often converted image types
        /// </summary>
        static NcvSmooth()
        {
            // Initialises the converters once per type, before any instance exists.
            ImageConverter.Initialize();
        }

        /// <summary>
        /// Creates a soltanor with ports and visualization
        /// </summary>
        public NcvSmooth()
            : base(true, false)
        {
            // create ports and visualization
            iP = new SoltaNor.Core.InPort(this, "img", ImageTypeHelper.allTypes);
            // method decides how cvSmooth reads p1 to p4, so one set of values can mean different
            // things for each method.
            methodIP = new SoltaNor.Core.InPort(this, "method", typeof(SMOOTH_TYPE));
            p1IP = new SoltaNor.Core.InPort(this, "p1", typeof(int));
            p2IP = new SoltaNor.Core.InPort(this, "p2", typeof(int));
            p3IP = new SoltaNor.Core.InPort(this, "p3", typeof(double));
            p4IP = new SoltaNor.Core.InPort(this, "p4", typeof(double));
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
            methodIP.UpdateToken(new Token(METHOD_DEF));
            p1IP.UpdateToken(new Token(P1_DEF));
            p2IP.UpdateToken(new Token(P2_DEF));
            // p3 and p4 start with an Invalid token instead of a value. Work therefore falls back
            // to P3_DEF and P4_DEF for them.
            p3IP.UpdateToken(new Token(TokenState.Invalid));
            p4IP.UpdateToken(new Token(TokenState.Invalid));
        }

        /// <summary>
        /// Initializes the visualization and docks the parameter ports on the left side of the node
        /// </summary>
        /// <param name="nVis">node visualization</param>
        protected override void InitVisualization(NodeVisualization nVis)
        {
            // Base visualization must exist before the port extensions are attached.
            base.InitVisualization(nVis);

            // add ds visualization for all ports
            methodIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            // The dock indices 0 to 4 follow the order of the parameters in the cvSmooth call.
            p1IP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            p2IP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
            p3IP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 3));
            p4IP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 4));
        }

        /// <summary>
        /// Algorithm of a ds to define how output ports should be respond to their incoming tokens
        /// </summary>
        /// <param name="ts">token set</param>
        public override void Work(SoltaNor.Core.TokenSet ts)
        {
            // p3 and p4 start Invalid and fall back to their defaults, so they do not count here.
            ts.ExcludeFromMinMaxCalculation("p3", "p4");
            // use LOWEST state for exploited work
            SoltaNor.Core.TokenState state = ts.MinTokenState;

            // Work with IF BOTH are larger than BASE AND IF ALL INs-DATA-TYPES ARE
            // EXPLOITED CORRECTLY
            // always write a null value if an incoming value is null or wrong formatted

            // read in values and default values if anything is invalid
            IImage img = ts[iP].GetValue<IImage>(null);
            // Every parameter falls back to its constant if its token holds no readable value.
            SMOOTH_TYPE method = ts[methodIP].GetValue<SMOOTH_TYPE>(METHOD_DEF);
            int param1 = ts[p1IP].GetValue<int>(P1_DEF);
            int param2 = ts[p2IP].GetValue<int>(P2_DEF);
            double param3 = ts[p3IP].GetValue<double>(P3_DEF);
            double param4 = ts[p4IP].GetValue<double>(P4_DEF);

            // compute and then put out
            if (state != TokenState.Invalid &&
                img != null)
            {
                // create result image
                IImage output = ImageTypeHelper.CreateImage(img);

                // compute
                CvInvoke.cvSmooth(img.Ptr, output.Ptr, method, param1, param2, param3, param4);

                // put result
                oP.UpdateToken(output, state, ts.StreamOfSet, ts.IndexOfSet);
            }
            else // no valid img inserted
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
