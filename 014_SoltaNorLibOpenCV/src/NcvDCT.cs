/*
 * Node that applies Emgu's forward discrete cosine transform to single-channel float gray images.
 * Its input and output ports are both typed Image<Gray,float>, and Work passes on the transformed
 * image with the token set's combined state, stream and index. The static constructor registers
 * the shared image converters before the first instance exists.
 */
using SoltaNor.Core;
using Emgu.CV;
using Emgu.CV.CvEnum;

namespace SoltaNor.Lib.OpenCV
{
    [NodeInfo("cvDCT", "OpenCV",
    "Führt eine diskrete Cosinus-Transformation auf einem Bild aus.")]
    public class NcvDCT : StreamNode
    {
        readonly InPort iP;
        readonly OutPort oP;

        static NcvDCT()
        {
            ImageConverter.Initialize();
        }

        public NcvDCT()
        {
            iP = new InPort(this, "img", typeof(Emgu.CV.Image<Gray, float>));
            oP = new OutPort(this, "cosSpec", typeof(Emgu.CV.Image<Gray, float>)); 
        }

        public override void Work(TokenSet ts)
        {
            // Computes only when every input token is past NotSet; otherwise the output
            // is marked not set for the same stream and index.
            if(ts.MinTokenState>TokenState.NotSet)
            {
                Image<Gray, float> im = ts[iP].GetValue<Image<Gray, float>>(null);
                Image<Gray, float> res;
                // A set token that holds no image, read with null as its default, also gives a
                // not-set output and no DCT call.
                if(im!=null)
                {
                    res = im.DCT(CV_DCT_TYPE.CV_DXT_FORWARD);
                    oP.UpdateToken(res, ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
                }
                else
                    oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
            else
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
