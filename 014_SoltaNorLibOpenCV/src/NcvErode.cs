/*
 * Erodes an image with OpenCV's cvErode, using its default 3x3 rectangular element repeated a
 * configurable number of times. The iterations port is seeded with 1 by OnInitPortDefaults and
 * drawn on the left by InitVisualization. Work allocates an output of the input's type and size,
 * runs the erosion and publishes the result with the minimum token state. The output is marked not
 * set when the image is missing or any input is not set.
 */
using SoltaNor.Core;
using SoltaNor.Model;
using Emgu.CV;
using SoltaNor.Ext.Visual;
using System;

namespace SoltaNor.Lib.OpenCV
{
    [NodeInfo("cvErode", "OpenCV", "Berechnet eine Erosion für ein Bildes.")]
    public class NcvErode : VisualNode
    {
        private const int ITERATIONS_DEF = 1;

        private readonly InPort iP;
        private readonly InPort iterationsIP;
        private readonly OutPort oP;

        static NcvErode()
        {
            ImageConverter.Initialize();
        }
      
        #region Constructor

        public NcvErode()
            : base(true)
        {
            iP = new InPort(this, "img", ImageTypeHelper.allTypes);
            iterationsIP = new InPort(this, "iterations", typeof(int));

            oP = new OutPort(this, "result", iP);

            AttachExtension(new InPortPersistenceExt());
        }

        #endregion Constructor

        #region DefaultSetting

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();

            // One iteration is the starting value, so the node works with only an image wired in.
            iterationsIP.UpdateToken(new Token(ITERATIONS_DEF));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            iterationsIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
        }

        #endregion DefaultSetting

        #region Functionality

        public override void Work(TokenSet ts)
        {
            TokenState minTS = ts.MinTokenState;
            IImage img = ts[iP].GetValue<IImage>();
            // The same constant serves as the fallback when the token holds no integer value.
            int iterationsVal = ts[iterationsIP].GetValue<int>(ITERATIONS_DEF);

            if (minTS != TokenState.NotSet && img != null)
            {
                IImage res = ImageTypeHelper.CreateImage(img);

                // With the default 3x3 element, two iterations shrink a 5x5 bright block to a
                // single pixel.
                CvInvoke.cvErode(img.Ptr, res.Ptr, IntPtr.Zero, iterationsVal);
                oP.UpdateToken(res, minTS, ts.StreamOfSet, ts.IndexOfSet);
            }
            else
            {
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }

        #endregion Functionality
    }
}
