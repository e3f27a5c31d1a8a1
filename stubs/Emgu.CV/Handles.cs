// Stands in for the pointer side of Emgu CV (Emgu CV is not served here): an image's Ptr is a
// GCHandle of the managed image, and this turns it back into the image.
using System;
using System.Runtime.InteropServices;
using Emgu.CV;

namespace Emgu.Util
{
    internal static class Handles
    {
        internal static IPixels Image(IntPtr ptr)
        {
            IPixels image = GCHandle.FromIntPtr(ptr).Target as IPixels;
            if (image == null)
                throw new ArgumentException("The pointer leads to no image");
            return image;
        }
    }
}
