// Stands in for DirectShowLib's enums, structs, media type classes, GUID tables, DsError and
// DsUtils (DirectShow is a Windows host and not served here): the members 011 calls.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public enum PinDirection { Input, Output }

    public enum VfwCompressDialogs { Config = 1 }

    public enum AMSeekingSeekingFlags { NoPositioning = 0, AbsolutePositioning = 1 }

    public struct PinInfo
    {
        public IBaseFilter filter;
        public PinDirection dir;
        public string name;
    }

    public struct FilterInfo
    {
        public string achName;
        public IFilterGraph pGraph;
    }

    /// <summary>A counted array of property page ids in task memory.</summary>
    public struct DsCAUUID
    {
        public int cElems;
        public IntPtr pElems;
    }

    /// <summary>A media type; the format block (formatPtr) is task memory that DsUtils.FreeAMMediaType frees.</summary>
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public Guid formatType;
        public int formatSize;
        public IntPtr formatPtr;

        /// <summary>The format the stand-in's own pins describe, written to formatPtr when a connected type is asked for.</summary>
        internal VideoInfoHeader header;

        internal static AMMediaType Rgb24(int width, int height, int imageSize)
        {
            AMMediaType type = new AMMediaType();
            type.majorType = MediaType.Video;
            type.subType = MediaSubType.RGB24;
            type.formatType = FormatType.VideoInfo;
            type.header = new VideoInfoHeader();
            type.header.BmiHeader.Width = width;
            type.header.BmiHeader.Height = height;
            type.header.BmiHeader.ImageSize = imageSize;
            return type;
        }

        /// <summary>Copies this type into another, with its format in a newly allocated block.</summary>
        internal void CopyTo(AMMediaType target)
        {
            target.majorType = majorType;
            target.subType = subType;
            target.formatType = formatType;
            target.formatSize = Marshal.SizeOf(typeof(VideoInfoHeader));
            target.formatPtr = Marshal.AllocCoTaskMem(target.formatSize);
            Marshal.StructureToPtr(header, target.formatPtr, false);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public BitmapInfoHeader BmiHeader;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BitmapInfoHeader
    {
        public int Width;
        public int Height;
        public int ImageSize;
    }

    /// <summary>A 64-bit position in 100 ns units.</summary>
    public class DsLong
    {
        private readonly long value;

        public DsLong(long value)
        {
            this.value = value;
        }

        public long ToInt64()
        {
            return value;
        }
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("2020183a-3838-4afc-a42c-aee8770cfeaf");
    }

    public static class MediaSubType
    {
        public static readonly Guid RGB24 = new Guid("4d08cd8b-e407-4aea-b4b9-32c539f95f78");
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = new Guid("d6422201-1224-4992-baeb-e36fee4b7c26");
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid("2a9b132e-97b4-40c4-88f3-daf6c9aa2ca2");
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("eb6b5200-7b63-4cd5-9f46-3706c321b7c1");
    }

    public static class DsError
    {
        internal const int S_FALSE = 1;
        internal const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
        internal const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
        internal const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);
        internal const int VFW_E_CANNOT_RENDER = unchecked((int)0x80040218);
        internal const int VFW_E_NO_ACCEPTABLE_TYPES = unchecked((int)0x8004022A);
        internal const int VFW_E_UNKNOWN_FILE_TYPE = unchecked((int)0x80040240);

        private static readonly Dictionary<int, string> texts = new Dictionary<int, string>
        {
            { VFW_E_ALREADY_CONNECTED, "The pin is already connected." },
            { VFW_E_NOT_CONNECTED, "The pin is not connected." },
            { VFW_E_NOT_FOUND, "The object or name was not found." },
            { VFW_E_CANNOT_RENDER, "No combination of filters renders this stream." },
            { VFW_E_NO_ACCEPTABLE_TYPES, "The pins have no media type in common." },
            { VFW_E_UNKNOWN_FILE_TYPE, "The media type of this file is not recognized." },
        };

        /// <summary>Throws a COMException carrying hr when hr is a failure code (negative).</summary>
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
            {
                string text;
                throw new COMException(texts.TryGetValue(hr, out text) ? text : "DirectShow error 0x" + hr.ToString("X8"), hr);
            }
        }
    }

    public static class DsUtils
    {
        /// <summary>Frees the type's format block.</summary>
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(mediaType.formatPtr);
                mediaType.formatPtr = IntPtr.Zero;
            }
            mediaType.formatSize = 0;
        }
    }
}
