/*
 * Captures video from a DirectShow input device and hands each frame to subscribers as a raw RGB24
 * buffer. Setting VideoInput builds a filter graph of device, sample grabber and null renderer,
 * tearing down any previous graph first. Start, Stop and Pause then drive that graph through its
 * media control. While the graph runs, the grabber calls BufferCB for every sample, which raises
 * Frame. InitGraph and DisposeGraph share the initialized flag, and Start, Stop and Pause throw
 * until a graph exists, so VideoInput must be set before Start.
 */
using System;
using DirectShowLib;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SoltaNor.Lib.DirectShow {
    /// <summary>
    /// Receives the sample time, a pointer to the frame bytes and their length, exactly as the
    /// sample grabber passes them to BufferCB.
    /// </summary>
    public delegate void FrameHandler(double sampleTime, IntPtr pBuffer, int bufferLength);

    /// <summary>
    /// Implements ISampleGrabberCB so the grabber filter can call back into this instance, and
    /// Dispose releases the COM filters held here.
    /// </summary>
    public class VideoInputGrabber : ISampleGrabberCB {
        public event EventHandler Started;
        public event EventHandler Stopped;
        public event FrameHandler Frame;

        public VideoInputInfo VideoInput {
            get { return videoInput; }
            set {
                // Equals compares device paths only, so assigning an input with the same path does
                // nothing, while a different path rebuilds the graph. The first assignment also
                // builds one, because the default value has a null path.
                if (!videoInput.Equals(value)) {
                    if (initialized) {
                        // DisposeGraph throws when no graph exists, which is why this guard is
                        // needed.
                        DisposeGraph();
                    }

                    videoInput = value;

                    InitGraph();
                }
            }
        }

        public bool IsInitialized {
            get { return initialized; }
        }

        /// <summary>
        /// Creates the filters, adds them to the graph, then connects them with RenderStream. Any
        /// failed HRESULT throws through DsError before initialized is set.
        /// </summary>
        private void InitGraph() {
            if (initialized) {
                throw new InvalidOperationException();
            }

            // mediaControl is the same graph object viewed through another interface, so only
            // graph is released later.
            graph = new FilterGraph() as IGraphBuilder;
            mediaControl = graph as IMediaControl;
            int hr;

            ICaptureGraphBuilder2 capGraph = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
            theDevice = videoInput.GetDevice();
            grabber = new SampleGrabber() as IBaseFilter;

            // The media type must be set on the grabber before RenderStream, so that the
            // connection is negotiated as RGB24 video.
            ConfigSampleGrabber(grabber as ISampleGrabber);

            nullRenderer = new NullRenderer() as IBaseFilter;

            hr = capGraph.SetFiltergraph(graph);
            DsError.ThrowExceptionForHR(hr);

            hr = graph.AddFilter(theDevice, "Video Source Filter");
            DsError.ThrowExceptionForHR(hr);

            hr = graph.AddFilter(grabber, "Sample Grabber Filter");
            DsError.ThrowExceptionForHR(hr);

            hr = graph.AddFilter(nullRenderer, "Null Renderer Filter");
            DsError.ThrowExceptionForHR(hr);

            // Connects the device's capture pin through the grabber into the null renderer,
            // letting the capture builder insert any converter filters it needs. The null renderer
            // discards each sample after the grabber has seen it.
            hr = capGraph.RenderStream(PinCategory.Capture, MediaType.Video, theDevice, grabber, nullRenderer);
            DsError.ThrowExceptionForHR(hr);

            // Get size
            GetVideoSize(grabber as ISampleGrabber);

            // capGraph is only needed to build the connections, so it is released once they exist.
            Marshal.ReleaseComObject(capGraph);
            capGraph = null;

            initialized = true;
        }

        private void ConfigSampleGrabber(ISampleGrabber sampleGrabber) {
            AMMediaType mediaType = new AMMediaType();
            mediaType.majorType = MediaType.Video;
            mediaType.subType = MediaSubType.RGB24;
            mediaType.formatType = FormatType.VideoInfo;
            sampleGrabber.SetMediaType(mediaType);
            DsUtils.FreeAMMediaType(mediaType);
            mediaType = null;

            // Mode 1 selects BufferCB rather than SampleCB as the callback.
            sampleGrabber.SetCallback(this, 1);
        }

        /// <summary>
        /// Reads the negotiated format, so it only works after the grabber's pins are connected.
        /// </summary>
        private void GetVideoSize(ISampleGrabber sampGrabber) {
            AMMediaType media = new AMMediaType();
            int hr = sampGrabber.GetConnectedMediaType(media);
            DsError.ThrowExceptionForHR(hr);

            try {
                if ((media.formatType != FormatType.VideoInfo) || (media.formatPtr == IntPtr.Zero)) {
                    throw new NotSupportedException("Unknown Grabber Media Format");
                }
                VideoInfoHeader videoInfoHeader = new VideoInfoHeader();
                Marshal.PtrToStructure(media.formatPtr, videoInfoHeader);
                Width = videoInfoHeader.BmiHeader.Width;
                Height = videoInfoHeader.BmiHeader.Height;
                size = videoInfoHeader.BmiHeader.ImageSize;
                // Line is bytes per row, derived from the image size. For example, 640 by 480
                // RGB24 gives ImageSize 921600, and Line is 921600 / 480 = 1920.
                Line = size / Height;
            } finally {
                // Frees the format block allocated by GetConnectedMediaType, even when the format
                // was rejected.
                DsUtils.FreeAMMediaType(media);
                media = null;
            }
        }

        private void DisposeGraph() {
            if (!initialized) {
                throw new InvalidOperationException();
            }

            // Stopping first takes the graph out of the running state before its filters are
            // released.
            if (running) {
                Stop();
            }

            if (graph != null) {
                Marshal.ReleaseComObject(graph);
                graph = null;
                mediaControl = null;
            }
            if (grabber != null) {
                Marshal.ReleaseComObject(grabber);
                grabber = null;
            }
            if (nullRenderer != null) {
                Marshal.ReleaseComObject(nullRenderer);
                nullRenderer = null;
            }

            if (theDevice != null) {
                Marshal.ReleaseComObject(theDevice);
                theDevice = null;
            }

            initialized = false;
        }

        /// <summary>Stops capture and releases the device.</summary>
        public void Dispose() {
            if (initialized) {
                DisposeGraph();
            }
        }

        public void Start() {
            if (!initialized) {
                throw new InvalidOperationException();
            }

            if (running) {
                return;
            }

            // Run starts streaming, after which BufferCB begins receiving frames.
            int hr = mediaControl.Run();
            DsError.ThrowExceptionForHR(hr);

            if (Started != null) {
                Started(this, EventArgs.Empty);
            }

            running = true;
        }

        public void Stop() {
            if (!initialized) {
                throw new InvalidOperationException();
            }

            if (!running) {
                return;
            }

            int hr = mediaControl.Stop();
            DsError.ThrowExceptionForHR(hr);

            if (Stopped != null) {
                Stopped(this, EventArgs.Empty);
            }

            running = false;
        }

        public void Pause() {
            if (!initialized) {
                throw new InvalidOperationException();
            }

            // Pause is ignored while running, so it only moves a graph that is not running into
            // the paused state.
            if (running) {
                return;
            }

            int hr = mediaControl.Pause();
            DsError.ThrowExceptionForHR(hr);
        }

        public void ShowDevicePropertyPage(Control parent) {
            if (!initialized) {
                return;
            }

            DsTools.DisplayPropertyPage(theDevice, parent);
        }

        public void ShowCapturePropertyPage(Control parent) {
            if (!initialized) {
                return;
            }

            IPin outPin;
            // Looks up the device's pin with id "0" and opens its property page.
            theDevice.FindPin("0", out outPin);
            DsTools.DisplayPropertyPage(outPin, parent);
            // Re-reads the connected format so that Width, Height and Line follow any change made
            // on the page.
            GetVideoSize(grabber as ISampleGrabber);
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Line { get; private set; }

        #region ISampleGrabberCB Member

        /// <summary>
        /// Called by the grabber for each sample while the graph runs. Returning 0 (S_OK) reports
        /// that the callback succeeded.
        /// </summary>
        public int BufferCB(double sampleTime, IntPtr pBuffer, int bufferLength) {
            if (Frame != null) {
                Frame(sampleTime, pBuffer, bufferLength);
            }

            return 0;
        }

        /// <summary>
        /// Stays idle, since SetCallback selected BufferCB instead.
        /// </summary>
        public int SampleCB(double sampleTime, IMediaSample pSample) {
            return 0;
        }

        #endregion

        private VideoInputInfo videoInput;
        private IGraphBuilder graph;
        private IMediaControl mediaControl;
        private IBaseFilter theDevice;
        private IBaseFilter grabber;
        private IBaseFilter nullRenderer;
        private bool initialized;
        private bool running;
        /// <summary>
        /// Holds the ImageSize of the connected format in bytes, used to derive Line.
        /// </summary>
        private int size;
    }
}
