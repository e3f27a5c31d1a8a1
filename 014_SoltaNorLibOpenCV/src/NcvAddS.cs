/*
 * Adds a per-channel scalar color to the pixels of an image, optionally limited by a gray byte
 * mask, and emits the sum as a new image. The constructor declares the ports. Work reads the
 * current token set, allocates a matching output through ImageTypeHelper.CreateImage and passes
 * the native pointers to cvAddS.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using Emgu.CV;

namespace SoltaNor.Lib.OpenCV
{
  /// <summary>
  /// Addiert eine Farbe zu einem Bild.
  /// </summary>  
  [NodeInfo("cvAddS", "OpenCV", "Addiert eine Farbe zu einem Bild.")]
  public class NcvAddS : VisualNode
  {
    /// <summary>
    /// The runtime runs this once, before the first NcvAddS instance is created, so
    /// ImageConverter.Initialize has already run when any instance exists.
    /// </summary>
    static NcvAddS()
    {
      ImageConverter.Initialize();
    }
    
    private readonly InPort imgIP;
    private readonly InPort maskIP;
    private readonly InPort valueIP;
    private readonly OutPort oP;

    public NcvAddS()
      : base(true, false)
    {
      // The same group object is given to both the input port and the result port, so both declare
      // the same 36 image types.
      InPortDataTypeGroup imgTypes = new InPortDataTypeGroup(ImageTypeHelper.allTypes);
      imgIP = new InPort(this, "img", imgTypes);

      maskIP = new InPort(this, "mask", typeof(Image<Gray, Byte>)) { IsMandatory = false };
      valueIP = new InPort(this, "value", typeof(ColorType));

      oP = new OutPort(this, "result", imgTypes);
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      base.InitVisualization(nVis);
      valueIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
    }

    public override void Work(TokenSet ts)
    {
      // The mask is optional, so its state must not pull the overall state down to NotSet.
      ts.ExcludeFromMinMaxCalculation("mask");

      TokenState state = ts.MinTokenState;
      IImage img = ts[imgIP].GetValue<IImage>(null);
      Image<Gray, Byte> mask = ts[maskIP].GetValue<Image<Gray, Byte>>(null);
      ColorType value = ts[valueIP].GetValue<ColorType>(null);

      if (img != null && value != null)
      {
        IImage res = ImageTypeHelper.CreateImage(img);
        // The value's MCvScalar supplies one addend per channel. A null mask becomes IntPtr.Zero,
        // which means no mask, so the whole image is processed.
        CvInvoke.cvAddS(img.Ptr, value.MCvScalar, res.Ptr, mask != null ? mask.Ptr : IntPtr.Zero);
        // The output token takes the lowest input state, so a degraded input state carries over to
        // the result.
        oP.UpdateToken(res, state, ts.StreamOfSet, ts.IndexOfSet);
      }
      else
      {
        oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
      }
    }
  }
}
