/*
 * Wraps common DirectShow chores: listing a filter's pins and their ids or infos, creating a
 * capture filter by category and friendly name, finding a free pin by direction and an optional
 * predicate, connecting filters through a graph builder, showing property pages, and copying a raw
 * 24-bit frame into an RGBImage. GetPins feeds GetPinBySelector, which GetUnconnectedPin narrows
 * and both ConnectFilters overloads rely on. Pins returned to callers are COM references the
 * caller then holds; the selector path releases every pin it does not return.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using SoltaNor.Types.Imaging;
using DirectShowLib;

namespace SoltaNor.Lib.DirectShow
{
    static class DsTools
    {
        /// <summary>
        /// Shows a modal OLE property sheet; both callers pass a single object by reference with
        /// cObjects 1, and the page CLSID array pointer and count from
        /// ISpecifyPropertyPages.GetPages.
        /// </summary>
        [DllImport("olepro32.dll", EntryPoint = "OleCreatePropertyFrame")]
        public static extern int OleCreatePropertyFrame(
            IntPtr hwndOwner,
            int x,
            int y,
            [MarshalAs(UnmanagedType.LPWStr)] string lpszCaption,
            int cObjects,
            [MarshalAs(UnmanagedType.Interface)] ref object ppUnk,
            int cPages,
            IntPtr lpPageClsID,
            int lcid,
            int dwReserved,
            IntPtr lpvReserved
            );
        
        /// <summary>
        /// Ids come back in the same order as the pins; the first failing QueryId throws, and an
        /// empty pin array yields an empty result.
        /// </summary>
        public static string[] GetPinIds(IPin[] pins)
        {
            string[] pinIDs = new string[pins.Length];
            for (int i = 0; i < pinIDs.Length; i++)
            {
                int hr = pins[i].QueryId(out pinIDs[i]);
                DsError.ThrowExceptionForHR(hr);
            }
            return pinIDs;
        }
        public static string[] GetPinIds(IBaseFilter filter)
        {
            return DsTools.GetPinIds(DsTools.GetPins(filter));
        }

        /// <summary>
        /// Same shape as GetPinIds; each PinInfo is filled in place in the result array.
        /// </summary>
        public static PinInfo[] GetPinInfos(IPin[] pins)
        {
            PinInfo[] pinInfos = new PinInfo[pins.Length];
            for (int i = 0; i < pinInfos.Length; i++)
            {
                int hr = pins[i].QueryPinInfo(out pinInfos[i]);
                DsError.ThrowExceptionForHR(hr);
            }
            return pinInfos;
        }
        public static PinInfo[] GetPinInfos(IBaseFilter filter)
        {
            return DsTools.GetPinInfos(DsTools.GetPins(filter));
        }

        /// <summary>
        /// Pulls one pin per call through a reused one-element buffer and stops when a call reports
        /// zero fetched, so a filter without pins gives an empty array.
        /// </summary>
        public static IPin[] GetPins(IBaseFilter filter)
        {
            IEnumPins pinEnum;
            int hr = filter.EnumPins(out pinEnum);
            DsError.ThrowExceptionForHR(hr);
            // The buffer length 1 is what RetrieveNextPin passes to Next as the requested count.
            IPin[] pins = new IPin[1];
            List<IPin> pinList = new List<IPin>();
            int fetched = DsTools.RetrieveNextPin(pinEnum, pins);
            while (fetched > 0)
            {
                pinList.Add(pins[0]);
                fetched = DsTools.RetrieveNextPin(pinEnum, pins);
            }
            return pinList.ToArray();
        }
        /// <summary>
        /// Next reports its fetched count through a pointer, so four bytes of task memory hold that
        /// int and are freed in the finally block even when a failed HRESULT throws. At the end of
        /// the list Next returns S_FALSE, which ThrowExceptionForHR does not treat as an error, and
        /// the count read back is 0.
        /// </summary>
        private static int RetrieveNextPin(IEnumPins pinEnum, IPin[] pins)
        {
            int fetched;
            IntPtr num = Marshal.AllocCoTaskMem(4);
            try
            {
                int hr = pinEnum.Next(pins.Length, pins, num);
                DsError.ThrowExceptionForHR(hr);
                fetched = Marshal.ReadInt32(num);
            }
            finally
            {
               Marshal.FreeCoTaskMem(num);
            }
            return fetched;
        }
        /// <summary>
        /// Binds the first device in the category whose Name compares equal to friendlyname; if
        /// none matches, src stays null and the method returns null.
        /// </summary>
        public static IBaseFilter CreateFilter(Guid category, string friendlyname)
        {
            object src = null;
            Guid iid = typeof(IBaseFilter).GUID;
            foreach (DsDevice device in DsDevice.GetDevicesOfCat(category))
            {
                if (device.Name.CompareTo(friendlyname) == 0)
                {
                    device.Mon.BindToObject(null, null, ref iid, out src);
                    break;
                }
            }
            return (IBaseFilter)src;
        }
        /// <summary>
        /// Returns the first pin the selector accepts, or null when none does; every other
        /// enumerated pin is released, so the selector must not keep pins it rejects.
        /// </summary>
        public static IPin GetPinBySelector( IBaseFilter filter, PinSelector selector )
        {
            IPin[] pins = DsTools.GetPins(filter);
            IPin matchedPin = null;
            foreach (IPin pin in pins)
            {
                if (selector(pin))
                {
                    matchedPin = pin;
                    break;
                }
            }
            // ReferenceEquals keeps the matched pin alive; with no match, matchedPin is null and
            // every pin is released.
            foreach (IPin pin in pins)
            {
                if (ReferenceEquals(matchedPin, pin) == false)
                    Marshal.ReleaseComObject(pin);
            }
            return matchedPin;
        }
        public delegate bool PinSelector(IPin pin);
        /// <summary>
        /// Accepts a pin only if its direction equals pinDir and ConnectedTo does not return S_OK,
        /// then applies selector if one is given.
        /// </summary>
        public static IPin GetUnconnectedPin(IBaseFilter filter, PinDirection pinDir, PinSelector selector)
        {
            return DsTools.GetPinBySelector(filter, delegate(IPin p)
            {
                PinDirection pinDirection;
                int hr = p.QueryDirection(out pinDirection);
                DsError.ThrowExceptionForHR(hr);
                if (pinDirection == pinDir)
                {
                    IPin ppin;
                    hr = p.ConnectedTo(out ppin);
                    // A connected pin hands back its peer, which is released before the pin is
                    // rejected.
                    if (hr == 0)
                    {
                        Marshal.ReleaseComObject(ppin);
                    }
                    else
                    {
                        return ((selector == null) || selector(p));
                    }
                }
                return false;
            });
        }
        public static IPin GetUnconnectedPin(IBaseFilter filter, PinDirection pinDir)
        {
            return DsTools.GetUnconnectedPin(filter, pinDir, null);
        }
        /// <summary>
        /// Walks the pin's media types one at a time and returns true at the first one whose major
        /// type equals majorType; the loop ends as soon as Next returns anything other than S_OK.
        /// </summary>
        public static bool MatchPinMajorMediaType(IPin pin, Guid majorType)
        {
            IEnumMediaTypes mediaTypesEnum;
            int hr = pin.EnumMediaTypes(out mediaTypesEnum);
            DsError.ThrowExceptionForHR(hr);
            AMMediaType[] mediaTypes = new AMMediaType[1];
            while (mediaTypesEnum.Next(1, mediaTypes, IntPtr.Zero) == 0)
            {
                AMMediaType mediaType = mediaTypes[0];
                if (mediaType.majorType == majorType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the first unconnected input pin of dest; IGraphBuilder.Connect may insert
        /// intermediate filters to make the connection.
        /// </summary>
        public static void ConnectFilters(IGraphBuilder graph, IPin pinOut, IBaseFilter dest)
        {
            if (graph == null)
                throw new ArgumentNullException("graph");
            if (pinOut == null)
                throw new ArgumentNullException("pinOut");
            if (dest == null)
                throw new ArgumentNullException("dest");

            IPin pinIn = DsTools.GetUnconnectedPin(dest, PinDirection.Input);
            if (pinIn == null)
                throw new Exception("No unconnected input pin found.");

            int hr = graph.Connect(pinOut, pinIn);
            // The input pin is released before the HRESULT check, so it is let go whether or not
            // Connect succeeded.
            Marshal.ReleaseComObject(pinIn);
            DsError.ThrowExceptionForHR(hr);
        }
        /// <summary>
        /// Takes the first unconnected output pin of src and hands it to the pin-based overload,
        /// releasing it afterwards.
        /// </summary>
        public static void ConnectFilters(IGraphBuilder graph, IBaseFilter src, IBaseFilter dest)
        {
            if (graph == null)
                throw new ArgumentNullException("graph");
            if (src == null)
                throw new ArgumentNullException("src");
            if (dest == null)
                throw new ArgumentNullException("dest");

            IPin pinOut = DsTools.GetUnconnectedPin(src, PinDirection.Output);
            if (pinOut == null)
                throw new Exception("No unconnected output pin found.");

            DsTools.ConnectFilters(graph, pinOut, dest);
            Marshal.ReleaseComObject(pinOut);
        }
        /// <summary>
        /// Tries three routes in order: an OLE property frame for ISpecifyPropertyPages, the VfW
        /// compressor configuration dialog, and finally a message box saying there is no page.
        /// </summary>
        public static void DisplayPropertyPage(IBaseFilter dev, Control parent)
        {
            ISpecifyPropertyPages page = dev as ISpecifyPropertyPages;
            if (page == null)
            {
                IAMVfwCompressDialogs compressDialog = dev as IAMVfwCompressDialogs;
                if (compressDialog != null)
                {
                    int hr = compressDialog.ShowDialog(VfwCompressDialogs.Config, IntPtr.Zero);
                    DsError.ThrowExceptionForHR(hr);
                }
                else
                {
                    MessageBox.Show("Item has no property page", "No Property Page", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                FilterInfo filterInfo;
                int hr = dev.QueryFilterInfo(out filterInfo);
                DsError.ThrowExceptionForHR(hr);
                DsCAUUID cauuid;
                hr = page.GetPages(out cauuid);
                DsError.ThrowExceptionForHR(hr);
                // The IUnknown round trip produces a separate wrapper for the frame; Release
                // balances the reference added by GetIUnknownForObject.
                IntPtr unk = Marshal.GetIUnknownForObject(dev);
                object obj = Marshal.GetUniqueObjectForIUnknown(unk);
                Marshal.Release(unk);
                hr = DsTools.OleCreatePropertyFrame(parent.Handle, 0, 0, filterInfo.achName, 1, ref obj, cauuid.cElems, cauuid.pElems, 0, 0, IntPtr.Zero);
                DsError.ThrowExceptionForHR(hr);
                Marshal.ReleaseComObject(obj);
                // QueryFilterInfo adds a reference to the owning graph when the filter is in one,
                // so it is released here.
                if (filterInfo.pGraph != null)
                    Marshal.ReleaseComObject(filterInfo.pGraph);
                // GetPages allocates the CLSID array in task memory, so the caller frees it.
                Marshal.FreeCoTaskMem(cauuid.pElems);
            }
        }
        public static void DisplayPropertyPage(IPin pin, Control parent)
        {
            // The cast throws InvalidCastException when the pin has no property pages.
            ISpecifyPropertyPages page = (ISpecifyPropertyPages) pin;
            PinInfo pinInfo;
            int hr = pin.QueryPinInfo(out pinInfo);
            DsError.ThrowExceptionForHR(hr);
            DsCAUUID cauuid;
            hr = page.GetPages(out cauuid);
            DsError.ThrowExceptionForHR(hr);
            IntPtr unk = Marshal.GetIUnknownForObject(pin);
            object obj = Marshal.GetUniqueObjectForIUnknown(unk);
            Marshal.Release(unk);
            hr = DsTools.OleCreatePropertyFrame(parent.Handle, 0, 0, pinInfo.name, 1, ref obj, cauuid.cElems, cauuid.pElems, 0, 0, IntPtr.Zero);
            DsError.ThrowExceptionForHR(hr);
            Marshal.ReleaseComObject(obj);
            Marshal.FreeCoTaskMem(cauuid.pElems);
        }
        /// <summary>
        /// Reads a bottom-up 24-bit buffer with bytes in B, G, R order; line is the byte stride per
        /// row and may exceed width * 3. The buffer must hold at least (height - 1) * line + width
        /// * 3 bytes.
        /// </summary>
        public static unsafe RGBImage GrabImage(IntPtr pBuffer, int bufferLength, int width, int height, int line)
        {
            byte* pbyte = (byte*)pBuffer.ToPointer();
            RGBImage bitmap = new RGBImage(width, height, (byte)0);
            byte[,] R = (byte[,])bitmap.R;
            byte[,] G = (byte[,])bitmap.G;
            byte[,] B = (byte[,])bitmap.B;            
            // i is the byte offset of the current source row, which starts at the image's bottom
            // row.
            int i = 0;
            
            for (int y = height - 1; 0 <= y; y--)
            {
                int j = 0;

                for (int x = 0; x < width; x++)
                {
                    B[x, y] = *(pbyte + i + j);
                    G[x, y] = *(pbyte + i + j + 1);
                    R[x, y] = *(pbyte + i + j + 2);

                    j += 3;
                }
                i += line;
            }

            return bitmap;
        }
    }
}
