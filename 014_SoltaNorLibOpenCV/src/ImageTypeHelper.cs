/*
 * Provides the fixed lists of Emgu CV image types that node ports accept, and turns runtime
 * choices into actual color and image objects. The type arrays are handed to port constructors as
 * accepted-type lists. BuildColorType and BuildColor turn a COLOR_TYPE value into an Emgu color
 * struct type or instance. CreateImage allocates a new image whose color and depth are picked at
 * run time by comparing Type objects, and the operator nodes use it to get an output buffer that
 * matches their input. All members are static, and the arrays are built once by static field
 * initialisation.
 */
using System;
using Emgu.CV;

namespace SoltaNor.Lib.OpenCV
{
  internal static class ImageTypeHelper
  {
    /// <summary>
    /// Every combination of the nine color structs with the four depths Byte, Single, Double and
    /// SByte, which makes 36 types in depth-major order, nine per depth. NcvAddS and NcvAndS accept
    /// any of these.
    /// </summary>
    public static readonly Type[] allTypes = {
      typeof(Image<Gray, Byte>),      typeof(Image<Bgr, Byte>),      typeof(Image<Bgra, Byte>),
      typeof(Image<Hls, Byte>),       typeof(Image<Hsv, Byte>),      typeof(Image<Lab, Byte>),
      typeof(Image<Luv, Byte>),       typeof(Image<Xyz, Byte>),      typeof(Image<Ycc, Byte>),
      typeof(Image<Gray, Single>),    typeof(Image<Bgr, Single>),    typeof(Image<Bgra, Single>),
      typeof(Image<Hls, Single>),     typeof(Image<Hsv, Single>),    typeof(Image<Lab, Single>),
      typeof(Image<Luv, Single>),     typeof(Image<Xyz, Single>),    typeof(Image<Ycc, Single>),
      typeof(Image<Gray, Double>),    typeof(Image<Bgr, Double>),    typeof(Image<Bgra, Double>),
      typeof(Image<Hls, Double>),     typeof(Image<Hsv, Double>),    typeof(Image<Lab, Double>),
      typeof(Image<Luv, Double>),     typeof(Image<Xyz, Double>),    typeof(Image<Ycc, Double>),
      typeof(Image<Gray, SByte>),     typeof(Image<Bgr, SByte>),     typeof(Image<Bgra, SByte>),
      typeof(Image<Hls, SByte>),      typeof(Image<Hsv, SByte>),     typeof(Image<Lab, SByte>),
      typeof(Image<Luv, SByte>),      typeof(Image<Xyz, SByte>),     typeof(Image<Ycc, SByte>)
    };

    /// <summary>
    /// Image types whose depth is Single or Double, grouped by depth in the same color order as
    /// allTypes.
    /// </summary>
    public static readonly Type[] floatingTypes = {
      typeof(Image<Gray, Single>),    typeof(Image<Bgr, Single>),    typeof(Image<Bgra, Single>),
      typeof(Image<Hls, Single>),     typeof(Image<Hsv, Single>),    typeof(Image<Lab, Single>),
      typeof(Image<Luv, Single>),     typeof(Image<Xyz, Single>),    typeof(Image<Ycc, Single>),
      typeof(Image<Gray, Double>),    typeof(Image<Bgr, Double>),    typeof(Image<Bgra, Double>),
      typeof(Image<Hls, Double>),     typeof(Image<Hsv, Double>),    typeof(Image<Lab, Double>),
      typeof(Image<Luv, Double>),     typeof(Image<Xyz, Double>)
    };

    /// <summary>
    /// The nine Single-depth image types, one per color struct, in the same color order as
    /// allTypes.
    /// </summary>
    public static readonly Type[] floatTypes = {
      typeof(Image<Gray, Single>),    typeof(Image<Bgr, Single>),    typeof(Image<Bgra, Single>),
      typeof(Image<Hls, Single>),     typeof(Image<Hsv, Single>),    typeof(Image<Lab, Single>),
      typeof(Image<Luv, Single>),     typeof(Image<Xyz, Single>),    typeof(Image<Ycc, Single>)
    };

    /// <summary>
    /// Single-channel Gray images at each of the four depths; NcvInRangeS limits its input to
    /// these.
    /// </summary>
    public static readonly Type[] grayTypes = {
      typeof(Image<Gray, Byte>),      typeof(Image<Gray, Single>),
      typeof(Image<Gray, Double>),    typeof(Image<Gray, SByte>)
    };

    /// <summary>
    /// Maps a COLOR_TYPE value to the matching Emgu color struct Type, so BGR gives typeof(Bgr),
    /// and the result can be passed as tColor to CreateImage. Any value not listed, including an
    /// undefined numeric enum value, throws ArgumentException whose message is just the parameter
    /// name.
    /// </summary>
    public static Type BuildColorType(COLOR_TYPE ct)
    {      
      switch (ct)
      {
        case COLOR_TYPE.Gray: return typeof(Gray);
        case COLOR_TYPE.BGR:  return typeof(Bgr);
        case COLOR_TYPE.BGRA: return typeof(Bgra);
        case COLOR_TYPE.HLS:  return typeof(Hls);
        case COLOR_TYPE.HSV:  return typeof(Hsv);
        case COLOR_TYPE.Lab:  return typeof(Lab);
        case COLOR_TYPE.Luv:  return typeof(Luv);
        case COLOR_TYPE.XYC:  return typeof(Xyz);
        case COLOR_TYPE.YCrCb:return typeof(Ycc);
        default: throw new ArgumentException("ct");
      }
    }

    /// <summary>
    /// Builds a color instance of the kind chosen by ct and feeds the values to its constructor by
    /// position. Gray uses only v1, BGRA uses all four, and every other kind uses v1 to v3 and
    /// ignores v4. For example BuildColor(COLOR_TYPE.BGR, 255, 0, 0, 0) yields new Bgr(255, 0, 0),
    /// whose first value is blue in Emgu's Bgr order. Values not listed throw ArgumentException, as
    /// in BuildColorType.
    /// </summary>
    public static ColorType BuildColor(COLOR_TYPE ct, double v1, double v2, double v3, double v4)
    {      
      switch (ct)
      {
        case COLOR_TYPE.Gray: return new Gray(v1);
        case COLOR_TYPE.BGR:  return new Bgr(v1, v2, v3);
        case COLOR_TYPE.BGRA: return new Bgra(v1, v2, v3, v4);
        case COLOR_TYPE.HLS:  return new Hls(v1, v2, v3);
        case COLOR_TYPE.HSV:  return new Hsv(v1, v2, v3);
        case COLOR_TYPE.Lab:  return new Lab(v1, v2, v3);
        case COLOR_TYPE.Luv:  return new Luv(v1, v2, v3);
        case COLOR_TYPE.XYC:  return new Xyz(v1, v2, v3);
        case COLOR_TYPE.YCrCb:return new Ycc(v1, v2, v3);
        default: throw new ArgumentException("ct");
      }
    }    

    /// <summary>
    /// Allocates a new image with the same color struct, depth, width and height as img. Pixel data
    /// is not copied, so the result serves as the destination buffer for OpenCV calls that write
    /// into it.
    /// </summary>
    public static IImage CreateImage(IImage img)
    {
      return CreateImage(img.TypeOfColor, img.TypeOfDepth, img.Width, img.Height);
    }

    /// <summary>
    /// Picks the generic Image&lt;,&gt; instantiation by matching the depth Type first and then the
    /// color Type against fixed lists, because a runtime Type value cannot be used directly as a
    /// generic argument without reflection. Any combination not listed, such as a color struct
    /// outside the nine or an Int32 depth, leaves res null, and null is returned instead of an
    /// exception.
    /// </summary>
    public static IImage CreateImage(Type tColor, Type tDepth, int width, int height)
    {
      IImage res = null;
      // The C# keywords byte, float, double and sbyte are aliases of Byte, Single, Double and
      // SByte, so these tests match the depths used in allTypes.
      if (tDepth == typeof(byte))
      {
        if (tColor == typeof(Gray))
          res = new Image<Gray, Byte>(width, height);
        else if (tColor == typeof(Bgr))
          res = new Image<Bgr, Byte>(width, height);
        else if (tColor == typeof(Bgra))
          res = new Image<Bgra, Byte>(width, height);
        else if (tColor == typeof(Hls ))
          res = new Image<Hls , Byte>(width, height);
        else if (tColor == typeof(Hsv ))
          res = new Image<Hsv, Byte>(width, height);
        else if (tColor == typeof(Lab ))
          res = new Image<Lab, Byte>(width, height);
        else if (tColor == typeof(Luv ))
          res = new Image<Luv, Byte>(width, height);
        else if (tColor == typeof(Xyz ))
          res = new Image<Xyz  , Byte>(width, height);
        else if (tColor == typeof(Ycc ))
          res = new Image<Ycc , Byte>(width, height);
      }
      else if (tDepth == typeof(float))
      {
        if (tColor == typeof(Gray))
          res = new Image<Gray, Single>(width, height);
        else if (tColor == typeof(Bgr))
          res = new Image<Bgr, Single>(width, height);
        else if (tColor == typeof(Bgra))
          res = new Image<Bgra, Single>(width, height);
        else if (tColor == typeof(Hls ))
          res = new Image<Hls , Single>(width, height);
        else if (tColor == typeof(Hsv ))
          res = new Image<Hsv, Single>(width, height);
        else if (tColor == typeof(Lab ))
          res = new Image<Lab, Single>(width, height);
        else if (tColor == typeof(Luv ))
          res = new Image<Luv, Single>(width, height);
        else if (tColor == typeof(Xyz ))
          res = new Image<Xyz  , Single>(width, height);
        else if (tColor == typeof(Ycc ))
          res = new Image<Ycc , Single>(width, height);
      }
      else if (tDepth == typeof(double))
      {
        if (tColor == typeof(Gray))
          res = new Image<Gray, Double>(width, height);
        else if (tColor == typeof(Bgr))
          res = new Image<Bgr, Double>(width, height);
        else if (tColor == typeof(Bgra))
          res = new Image<Bgra, Double>(width, height);
        else if (tColor == typeof(Hls ))
          res = new Image<Hls , Double>(width, height);
        else if (tColor == typeof(Hsv ))
          res = new Image<Hsv, Double>(width, height);
        else if (tColor == typeof(Lab ))
          res = new Image<Lab, Double>(width, height);
        else if (tColor == typeof(Luv ))
          res = new Image<Luv, Double>(width, height);
        else if (tColor == typeof(Xyz ))
          res = new Image<Xyz  , Double>(width, height);
        else if (tColor == typeof(Ycc ))
          res = new Image<Ycc , Double>(width, height);
      }
      else if (tDepth == typeof(sbyte))
      {
        if (tColor == typeof(Gray))
          res = new Image<Gray, SByte>(width, height);
        else if (tColor == typeof(Bgr))
          res = new Image<Bgr, SByte>(width, height);
        else if (tColor == typeof(Bgra))
          res = new Image<Bgra, SByte>(width, height);
        else if (tColor == typeof(Hls ))
          res = new Image<Hls , SByte>(width, height);
        else if (tColor == typeof(Hsv ))
          res = new Image<Hsv, SByte>(width, height);
        else if (tColor == typeof(Lab ))
          res = new Image<Lab, SByte>(width, height);
        else if (tColor == typeof(Luv ))
          res = new Image<Luv, SByte>(width, height);
        else if (tColor == typeof(Xyz ))
          res = new Image<Xyz  , SByte>(width, height);
        else if (tColor == typeof(Ycc ))
          res = new Image<Ycc , SByte>(width, height);
      }
      // res is still null here when either the depth or the color failed to match.
      return res;
    }
  }
}
