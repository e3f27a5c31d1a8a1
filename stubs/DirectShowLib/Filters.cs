// Stands in for DirectShow's filters as DirectShowLib hands them out (DirectShow is a Windows host
// and not served here): pins that connect on an agreed RGB24 video type, a picture source that
// pushes its frame downstream while the graph runs, the sample grabber and the null renderer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;

namespace DirectShowLib
{
    /// <summary>What the stand-in's filters share: pins, a name and graph once added, the run state.</summary>
    public abstract class BaseFilter : IBaseFilter
    {
        internal readonly List<Pin> Pins = new List<Pin>();
        internal string Name;
        internal FilterGraph Graph;

        internal BaseFilter()
        {
        }

        internal Pin AddPin(PinDirection direction, string id, string name, Guid category)
        {
            Pin pin = new Pin(this, direction, id, name, category);
            Pins.Add(pin);
            return pin;
        }

        internal Pin FreePin(PinDirection direction)
        {
            return Pins.Find(p => p.Direction == direction && p.Peer == null);
        }

        /// <summary>The type an output pin offers; null while it has none.</summary>
        internal abstract AMMediaType OfferedType(Pin output);

        internal virtual bool Accepts(AMMediaType type)
        {
            return true;
        }

        /// <summary>A sample arriving on an input pin.</summary>
        internal virtual void Receive(double sampleTime, IntPtr buffer, int length)
        {
        }

        internal virtual void Run()
        {
        }

        internal virtual void Stop()
        {
        }

        internal virtual void Seek(long position)
        {
        }

        public int EnumPins(out IEnumPins ppEnum)
        {
            ppEnum = new PinEnumerator(Pins.ToArray());
            return 0;
        }

        public int FindPin(string id, out IPin ppPin)
        {
            ppPin = Pins.Find(p => p.Id == id);
            return ppPin != null ? 0 : DsError.VFW_E_NOT_FOUND;
        }

        public int QueryFilterInfo(out FilterInfo pInfo)
        {
            pInfo = new FilterInfo();
            pInfo.achName = Name;
            pInfo.pGraph = Graph;
            return 0;
        }
    }

    internal class Pin : IPin
    {
        internal readonly BaseFilter Filter;
        internal readonly PinDirection Direction;
        internal readonly string Id;
        internal readonly string Name;
        internal readonly Guid Category;
        internal Pin Peer;
        internal AMMediaType Type;

        internal Pin(BaseFilter filter, PinDirection direction, string id, string name, Guid category)
        {
            Filter = filter;
            Direction = direction;
            Id = id;
            Name = name;
            Category = category;
        }

        /// <summary>Connects this output pin to an input pin when the input's filter accepts the offered type.</summary>
        internal int Connect(Pin input)
        {
            if (Peer != null || input.Peer != null)
                return DsError.VFW_E_ALREADY_CONNECTED;
            AMMediaType type = Filter.OfferedType(this);
            if (Direction != PinDirection.Output || input.Direction != PinDirection.Input || type == null || !input.Filter.Accepts(type))
                return DsError.VFW_E_NO_ACCEPTABLE_TYPES;
            Peer = input;
            input.Peer = this;
            Type = input.Type = type;
            return 0;
        }

        internal void Deliver(double sampleTime, IntPtr buffer, int length)
        {
            Pin peer = Peer;
            if (peer != null)
                peer.Filter.Receive(sampleTime, buffer, length);
        }

        public int QueryId(out string id)
        {
            id = Id;
            return 0;
        }

        public int QueryPinInfo(out PinInfo pinInfo)
        {
            pinInfo = new PinInfo();
            pinInfo.filter = Filter;
            pinInfo.dir = Direction;
            pinInfo.name = Name;
            return 0;
        }

        public int QueryDirection(out PinDirection pinDirection)
        {
            pinDirection = Direction;
            return 0;
        }

        public int ConnectedTo(out IPin pin)
        {
            pin = Peer;
            return Peer != null ? 0 : DsError.VFW_E_NOT_CONNECTED;
        }

        public int EnumMediaTypes(out IEnumMediaTypes enumMediaTypes)
        {
            AMMediaType type = Direction == PinDirection.Output ? Filter.OfferedType(this) : Type;
            enumMediaTypes = new MediaTypeEnumerator(type == null ? new AMMediaType[0] : new[] { type });
            return 0;
        }
    }

    /// <summary>Hands out items in order; the Next of IEnumPins and IEnumMediaTypes.</summary>
    internal class Enumerator<T>
    {
        private readonly T[] items;
        private int next;

        internal Enumerator(T[] items)
        {
            this.items = items;
        }

        public int Next(int count, T[] into, IntPtr pcFetched)
        {
            int n = 0;
            while (n < count && next < items.Length)
                into[n++] = items[next++];
            if (pcFetched != IntPtr.Zero)
                Marshal.WriteInt32(pcFetched, n);
            return n == count ? 0 : DsError.S_FALSE;
        }
    }

    internal class PinEnumerator : Enumerator<IPin>, IEnumPins
    {
        internal PinEnumerator(IPin[] pins) : base(pins)
        {
        }
    }

    internal class MediaTypeEnumerator : Enumerator<AMMediaType>, IEnumMediaTypes
    {
        internal MediaTypeEnumerator(AMMediaType[] types) : base(types)
        {
        }
    }

    /// <summary>
    /// A source with one RGB24 output pin holding one picture. Live (a capture device) it sends
    /// the picture every 40 ms while running, with the seconds since Run as sample time; else it
    /// is a one-frame video: the frame is sent once at position 0, and seeking to 0 sends it again.
    /// </summary>
    internal class PictureSource : BaseFilter
    {
        private const int FrameMs = 40;
        private readonly byte[] frame;
        private readonly AMMediaType type;
        private readonly bool live;
        private Thread thread;
        private readonly ManualResetEvent stopped = new ManualResetEvent(true);
        private volatile bool atEnd;

        internal PictureSource(Bitmap picture, bool live, string pinId, string pinName, Guid category)
        {
            this.live = live;
            // Bottom-up rows of B, G, R bytes, each row padded to a multiple of 4 bytes.
            int line = (picture.Width * 3 + 3) & ~3;
            frame = new byte[line * picture.Height];
            using (Bitmap rgb = picture.Clone(new Rectangle(0, 0, picture.Width, picture.Height), PixelFormat.Format24bppRgb))
            {
                BitmapData data = rgb.LockBits(new Rectangle(0, 0, rgb.Width, rgb.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                for (int y = 0; y < rgb.Height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, frame, (rgb.Height - 1 - y) * line, rgb.Width * 3);
                rgb.UnlockBits(data);
            }
            type = AMMediaType.Rgb24(picture.Width, picture.Height, frame.Length);
            AddPin(PinDirection.Output, pinId, pinName, category);
        }

        internal override AMMediaType OfferedType(Pin output)
        {
            return type;
        }

        internal override void Run()
        {
            if (thread != null)
                return;
            stopped.Reset();
            thread = new Thread(Send);
            thread.IsBackground = true;
            thread.Start();
        }

        internal override void Stop()
        {
            if (thread == null)
                return;
            stopped.Set();
            thread.Join();
            thread = null;
        }

        internal override void Seek(long position)
        {
            atEnd = position > 0;
        }

        private void Send()
        {
            GCHandle pinned = GCHandle.Alloc(frame, GCHandleType.Pinned);
            try
            {
                Stopwatch clock = Stopwatch.StartNew();
                // Like a device, the first frame comes one frame time after Run.
                while (!stopped.WaitOne(FrameMs))
                {
                    if (live || !atEnd)
                    {
                        atEnd = true;
                        Pins[0].Deliver(live ? clock.Elapsed.TotalSeconds : 0.0, pinned.AddrOfPinnedObject(), frame.Length);
                    }
                }
            }
            finally
            {
                pinned.Free();
            }
        }
    }

    /// <summary>Passes samples through, handing each to the callback's BufferCB; accepts only the type set.</summary>
    public class SampleGrabber : BaseFilter, ISampleGrabber
    {
        private AMMediaType wanted;
        private ISampleGrabberCB callback;
        private int callbackMethod;

        public SampleGrabber()
        {
            AddPin(PinDirection.Input, "In", "Input", Guid.Empty);
            AddPin(PinDirection.Output, "Out", "Output", Guid.Empty);
        }

        public int SetMediaType(AMMediaType pmt)
        {
            wanted = new AMMediaType();
            wanted.majorType = pmt.majorType;
            wanted.subType = pmt.subType;
            wanted.formatType = pmt.formatType;
            return 0;
        }

        public int GetConnectedMediaType(AMMediaType pmt)
        {
            if (Pins[0].Type == null)
                return DsError.VFW_E_NOT_CONNECTED;
            Pins[0].Type.CopyTo(pmt);
            return 0;
        }

        public int SetCallback(ISampleGrabberCB pCallback, int whichMethodToCallback)
        {
            callback = pCallback;
            callbackMethod = whichMethodToCallback;
            return 0;
        }

        internal override bool Accepts(AMMediaType type)
        {
            return wanted == null || (Matches(wanted.majorType, type.majorType) && Matches(wanted.subType, type.subType)
                && Matches(wanted.formatType, type.formatType));
        }

        private static bool Matches(Guid wanted, Guid offered)
        {
            return wanted == Guid.Empty || wanted == offered;
        }

        internal override AMMediaType OfferedType(Pin output)
        {
            return Pins[0].Type;
        }

        internal override void Receive(double sampleTime, IntPtr buffer, int length)
        {
            ISampleGrabberCB cb = callback;
            if (cb != null && callbackMethod == 1)
                cb.BufferCB(sampleTime, buffer, length);
            Pins[1].Deliver(sampleTime, buffer, length);
        }
    }

    /// <summary>Takes any type and drops every sample.</summary>
    public class NullRenderer : BaseFilter
    {
        public NullRenderer()
        {
            AddPin(PinDirection.Input, "In", "In", Guid.Empty);
        }

        internal override AMMediaType OfferedType(Pin output)
        {
            return null;
        }
    }
}
