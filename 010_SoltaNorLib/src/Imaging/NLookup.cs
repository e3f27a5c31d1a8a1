/*
 * Graph node that remaps every pixel value of a byte matrix, RGB image or ARGB image through a
 * 256-entry lookup table supplied as an optional byte vector. Work first rebuilds the table into
 * the transfer field with BuildTransfer, then calls CalculateResult once per channel. transfer is
 * therefore shared state that must be set before any channel is mapped. Without a table, the
 * source token is passed through unchanged.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Model;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;
using SoltaNor.Lib.Properties;


namespace SoltaNor.Lib.Imaging
  {
  [StaticNodeInfo(typeof(NLookup), "GetNodeInfo")]
  public class NLookup : VisualNode
      {
    public static NodeInfoAttribute GetNodeInfo()
      {
      return new NodeInfoAttribute(Resources.NLookup_Caption, Resources.Group_Imaging, Resources.NLookup_Description);
      }
    private readonly InPort srcIP;
    private readonly InPort transIP;
    private readonly OutPort resOP;
    /// <summary>
    /// Table read by CalculateResult; it is replaced on each Work call that has a function.
    /// </summary>
    private byte[] transfer;



    public NLookup() : base(true, false)
      {
        transIP = new InPort(this, "transferFunction", typeof (Vector<byte>)) { IsMandatory = false };
        srcIP = new InPort(this, "source", typeof (ARGBImage), typeof (RGBImage), typeof (Matrix<byte>));
        // The output port is created from srcIP instead of from a fixed type.
        resOP = new OutPort(this, "result", srcIP);
        }
      protected override void InitVisualization(NodeVisualization nVis)
        {
        transIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 0));
        }
      public override void Work(TokenSet ts)
        {
        TokenState ss = ts.MinTokenState;
        Token srcToken = ts[srcIP];
        // An unset source, or a set source with a null value, produces a not-set output for the
        // same stream and index.
        if(srcToken.State == TokenState.NotSet)
          {
          resOP.UpdateTokenNotSet(srcToken.Stream, srcToken.Index);
          }
        else
          {
          Vector<byte> function = ts[transIP].GetValue<Vector<byte>>(null);
          if (srcToken.Value != null)
            {
            if (function != null)
              {
              BuildTransfer(function);
              // Dispatch uses the type reported by srcIP.SupportedDataType. For ARGB images the
              // alpha channel is remapped too.
              if (srcIP.SupportedDataType == typeof (Matrix<byte>))
                {
                resOP.UpdateToken(CalculateResult(srcToken.GetValue<Matrix<byte>>(null)), ss, srcToken.Stream, srcToken.Index);
                }
              else if (srcIP.SupportedDataType == typeof (RGBImage))
                {
                RGBImage rgb = srcToken.GetValue<RGBImage>(null);
                resOP.UpdateToken(
                    new RGBImage(CalculateResult(rgb.R), CalculateResult(rgb.G), CalculateResult(rgb.B)),
                    ss, srcToken.Stream, srcToken.Index);
                }
              else if (srcIP.SupportedDataType == typeof (ARGBImage))
                {
                ARGBImage rgb = srcToken.GetValue<ARGBImage>(null);
                resOP.UpdateToken(
                    new ARGBImage(CalculateResult(rgb.A), CalculateResult(rgb.R), CalculateResult(rgb.G), CalculateResult(rgb.B)),
                    ss, srcToken.Stream, srcToken.Index);
                }
              //else - type not allowed, just ignore it.
              }
            else
              {
              // With no table connected, the source token is forwarded as is.
              resOP.UpdateToken(srcToken);
              }
            }
          else
            {
            resOP.UpdateTokenNotSet(srcToken.Stream, srcToken.Index);
            }
          }
        }

    private void BuildTransfer(Vector<byte> func)
      {
      // A vector of 256 or more entries is used directly. Only indexes 0–255 are ever read, since
      // each pixel value is a byte.
      if(func.Length >= 256)
        {
        transfer = func;
        return;
        }
      byte[] buf = new byte[256];
      byte[] src = func;
      // Shorter tables are copied and padded with 0. A 100-entry vector fills indexes 0–99, the
      // loop writes zeros up to 254, and index 255 keeps the array's initial 0.
      for (int i = 0; i < 255; i++)
        {
        if(i < func.Length)
          {
          buf[i] = src[i];
          }
        else
          {
          buf[i] = 0;
          }
        }
      transfer = buf;      
      }

    private Matrix<byte> CalculateResult(Matrix<byte> source)
      {
      int w = source.Width;
      int h = source.Height;

      Matrix<byte> result = new Matrix<byte>(source.Width, source.Height, 0);
      byte[,] src = source;
      byte[,] dest = result;
      for (int y = 0; y < h; y++)
        {
        for (int x = 0; x < w; x++)
          {
          // Each output pixel is the table entry at the input pixel's value, so with
          // transfer[10]=200 every 10 becomes 200.
          dest[x, y] = transfer[src[x, y]];
          }
        }


      return result;
      }
    }
 }
