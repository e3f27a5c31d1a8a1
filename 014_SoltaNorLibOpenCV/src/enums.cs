/*
 * Declares plain enumerations of colour types, colour depths and flip modes, whose members take
 * declaration-order values starting at 0.
 */
namespace SoltaNor.Lib.OpenCV
{
    public enum COLOR_TYPE
    {
        Gray,
        BGR,
        BGRA,
        HLS,
        HSV,
        Lab,
        Luv,
        XYC,
        YCrCb
    }

    public enum COLOR_DEPTH
    {
        Byte,
        Single,
        Double,
        SByte
    }

    public enum FLIP_METHOD
    {
        NONE,
        HORIZONTAL,
        VERTICAL,
        BOTH
    }
}
