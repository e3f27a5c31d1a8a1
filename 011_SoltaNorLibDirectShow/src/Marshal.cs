using System;
using System.Runtime.InteropServices;

namespace SoltaNor.Lib.DirectShow {
    /// <summary>
    /// The Marshal members this library calls. DirectShow objects are released as COM objects;
    /// the DirectShow stand-in's objects are managed ones, which Marshal.ReleaseComObject refuses,
    /// and they need no release.
    /// </summary>
    static class Marshal {
        public static int ReleaseComObject(object o) {
            return System.Runtime.InteropServices.Marshal.IsComObject(o) ? System.Runtime.InteropServices.Marshal.ReleaseComObject(o) : 0;
        }

        public static void PtrToStructure(IntPtr ptr, object structure) {
            System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, structure);
        }

        public static IntPtr AllocCoTaskMem(int cb) {
            return System.Runtime.InteropServices.Marshal.AllocCoTaskMem(cb);
        }

        public static int ReadInt32(IntPtr ptr) {
            return System.Runtime.InteropServices.Marshal.ReadInt32(ptr);
        }

        public static IntPtr GetIUnknownForObject(object o) {
            return System.Runtime.InteropServices.Marshal.GetIUnknownForObject(o);
        }

        public static object GetUniqueObjectForIUnknown(IntPtr unknown) {
            return System.Runtime.InteropServices.Marshal.GetUniqueObjectForIUnknown(unknown);
        }

        public static int Release(IntPtr pUnk) {
            return System.Runtime.InteropServices.Marshal.Release(pUnk);
        }

        public static void FreeCoTaskMem(IntPtr ptr) {
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
        }
    }
}
