// Stands in for Emgu CV's enumerations (Emgu CV is not served here): the ones 014 offers as port
// values or passes on, each value acted on by CvInvoke or Image.
namespace Emgu.CV.CvEnum
{
    public enum CMP_TYPE { CV_CMP_EQ, CV_CMP_GT, CV_CMP_GE, CV_CMP_LT, CV_CMP_LE, CV_CMP_NE }

    /// <summary>Bit 1: inverse transform; bit 2: scale the result by 1/(width*height).</summary>
    public enum CV_DXT { CV_DXT_FORWARD = 0, CV_DXT_INVERSE = 1, CV_DXT_SCALE = 2, CV_DXT_INV_SCALE = 3 }

    public enum CV_DCT_TYPE { CV_DXT_FORWARD = 0, CV_DXT_INVERSE = 1 }

    public enum INTER { CV_INTER_NN, CV_INTER_LINEAR, CV_INTER_CUBIC, CV_INTER_AREA }

    public enum SMOOTH_TYPE { CV_BLUR_NO_SCALE, CV_BLUR, CV_GAUSSIAN, CV_MEDIAN, CV_BILATERAL }

    public enum THRESH { CV_THRESH_BINARY, CV_THRESH_BINARY_INV, CV_THRESH_TRUNC, CV_THRESH_TOZERO, CV_THRESH_TOZERO_INV }

    public enum TM_TYPE { CV_TM_SQDIFF, CV_TM_SQDIFF_NORMED, CV_TM_CCORR, CV_TM_CCORR_NORMED, CV_TM_CCOEFF, CV_TM_CCOEFF_NORMED }

    /// <summary>The pyramid filter: the 5x5 Gaussian (1 4 6 4 1)/16 in each direction.</summary>
    public enum FILTER_TYPE { CV_GAUSSIAN_5x5 = 7 }
}
