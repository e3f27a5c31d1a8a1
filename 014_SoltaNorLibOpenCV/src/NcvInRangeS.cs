/*
 * Tests each pixel of a single-channel gray image against a lower and an upper threshold and
 * outputs an image marking the pixels inside the range. The thresholds come from two double ports
 * seeded with 96 and 160, and the same values serve as fallbacks in Work. Each threshold is
 * wrapped in a Gray value so that its first scalar channel reaches cvInRangeS, which writes into
 * an image allocated by ImageTypeHelper.CreateImage.
 */
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using Emgu.CV;

namespace SoltaNor.Lib.OpenCV
{
  /// <summary>
  /// Prüft für die Pixel eines Bildes, ob sie sich in einem Wertebereich befinden.
  /// </summary>  
  [NodeInfo("cvInRangeS", "OpenCV", "Prüft für die Pixel eines Bildes, ob sie sich in einem Wertebereich befinden.")]
  public class NcvInRangeS : VisualNode
  {
    static NcvInRangeS()
    {
      ImageConverter.Initialize();
    }
    /// <summary>
    /// Default bounds, used for the initial port tokens and as fallbacks when a threshold token has
    /// no value.
    /// </summary>
    private const double LOW_DEF = 96.0;
    private const double HIGH_DEF = 160.0;

    private readonly InPort iP;
    private readonly InPort lowIP;
    private readonly InPort highIP;
    private readonly OutPort oP;

    public NcvInRangeS()
      : base(true, false)
    {
      // Only the four Gray image types are accepted, so the comparison always runs on a single
      // channel.
      iP = new InPort(this, "img", ImageTypeHelper.grayTypes);
      lowIP = new InPort(this, "lowThresh", typeof(double));
      highIP = new InPort(this, "highThresh", typeof(double));

      // The result port is built from the input port itself rather than from a list of types.
      oP = new OutPort(this, "result", iP);

      this.AttachExtension(new InPortPersistenceExt());
    }

    public override void OnInitPortDefaults()
    {
      base.OnInitPortDefaults();

      lowIP.UpdateToken(new Token(LOW_DEF, TokenState.Valid));
      highIP.UpdateToken(new Token(HIGH_DEF, TokenState.Valid));
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      base.InitVisualization(nVis);
      lowIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
      highIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
    }

    public override void Work(TokenSet ts)
    {
      TokenState state = ts.MinTokenState;
      IImage img = ts[iP].GetValue<IImage>(null);

      double lt = ts[lowIP].GetValue<double>(LOW_DEF);
      double ht = ts[highIP].GetValue<double>(HIGH_DEF);

      // A null image yields NotSet even when the state is valid, because cvInRangeS needs a source
      // buffer.
      if (state != TokenState.NotSet && img != null)
      {
        // With the defaults, a byte pixel of 100 lies between 96 and 160 and is marked in the
        // result, while a pixel of 200 is not.
        Gray l = new Gray(lt);
        Gray h = new Gray(ht);

        // The result buffer has the same Gray color and depth as the input image.
        IImage res = ImageTypeHelper.CreateImage(img);

        CvInvoke.cvInRangeS(img.Ptr, l.MCvScalar, h.MCvScalar, res.Ptr);

        oP.UpdateToken(res, state, ts.StreamOfSet, ts.IndexOfSet);
      }
      else
      {
        oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
      }
    }
  }
}
