/*
 * Plays a video file through a DirectShow filter graph without displaying it, and hands each
 * decoded frame to subscribers. Setting VideoFile builds a graph in which the file's video output
 * feeds a sample grabber fixed to RGB24, which in turn feeds a null renderer. The grabber calls
 * BufferCB for every frame, and BufferCB raises Frame. Start, Stop, Pause and SeekStart throw
 * until a graph exists, and the initialized and running flags track the graph's state across them.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;

namespace SoltaNor.Lib.DirectShow {
  public class VideoPlayer : ISampleGrabberCB, IDisposable {
    const int S_OK = 0;

    #region Public Events

    public event EventHandler Started;

    public event EventHandler Stopped;

    public event EventHandler Ended;

    public event FrameHandler Frame;

    #endregion

    #region Public Properties

    /// <summary>
    /// Assigning the current value does nothing, while a new value releases the old graph first.
    /// Since initialized is set only at the end of InitGraph, a failed build leaves the player
    /// uninitialized.
    /// </summary>
    public string VideoFile {
      get { return videoFile; }
      set {
        if (videoFile != value) {
          if (initialized) DisposeGraph();
          videoFile = value;
          InitGraph();
        }
      }
    }

    public SynchronizationContext SyncContext { get; set; }

    public bool IsInitialized {
      get { return initialized; }
    }

    #endregion

    #region Methods for DirectShow

    private void InitGraph() {
      if (initialized) throw new InvalidOperationException();
      graph = (IGraphBuilder)new FilterGraph();
      mediaControl = (IMediaControl)graph;
      mediaSeeking = (IMediaSeeking)graph;
      mediaEvent = (IMediaEventEx)graph;

      // The grabber gets its RGB24 media type before any connection is made, so the later
      // connections must agree on that format.
      grabber = (IBaseFilter)new SampleGrabber();
      ConfigSampleGrabber((ISampleGrabber)grabber);
      nullRenderer = (IBaseFilter)new NullRenderer();
      int hr = graph.AddFilter(grabber, "Sample Grabber Filter");
      DsError.ThrowExceptionForHR(hr);
      hr = graph.AddFilter(nullRenderer, "Null Renderer Filter");
      DsError.ThrowExceptionForHR(hr);

      hr = graph.AddSourceFilter(videoFile, "Video Source File", out source);
      DsError.ThrowExceptionForHR(hr);

      //---------------------------------------
      // glue

      var unconnectedPin = DsTools.GetUnconnectedPin(source, PinDirection.Output,
          (IPin pin) =>DsTools.MatchPinMajorMediaType(pin, MediaType.Video));
      // Only a free output pin whose major type is video qualifies, so audio pins are skipped, and
      // a file with no such pin aborts the build.
      if (unconnectedPin == null) throw new Exception("Es wurde kein offener Ausgang gefunden.");
      DsTools.ConnectFilters(graph, unconnectedPin, grabber);
      DsTools.ConnectFilters(graph, grabber, nullRenderer);

      // The connected media type exists only after the grabber is linked, so this call must follow
      // the connections.
      GetVideoSize((ISampleGrabber)grabber);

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
      // Mode 1 selects BufferCB for frame delivery, so the grabber never calls SampleCB.
      sampleGrabber.SetCallback(this, 1);
    }

    private void GetVideoSize(ISampleGrabber sampGrabber) {
      AMMediaType mediaType = new AMMediaType();
      // Get the media type from the SampleGrabber
      int hr = sampGrabber.GetConnectedMediaType(mediaType);
      DsError.ThrowExceptionForHR(hr);
      try {
        if ((mediaType.formatType != FormatType.VideoInfo) ||
            (mediaType.formatPtr == IntPtr.Zero))
          throw new NotSupportedException("Unknown Grabber Media Format");
        VideoInfoHeader videoInfoHeader = new VideoInfoHeader();
        Marshal.PtrToStructure(mediaType.formatPtr, videoInfoHeader);
        Width = videoInfoHeader.BmiHeader.Width;
        Height = videoInfoHeader.BmiHeader.Height;
        size = videoInfoHeader.BmiHeader.ImageSize;
        // This gives the number of bytes per row: an ImageSize of 921600 with Height 480 gives
        // 1920, which is 640 pixels of 3 RGB24 bytes each.
        Line = size / Height;
      }
      finally {
        DsUtils.FreeAMMediaType(mediaType);
        mediaType = null;
      }
    }

    private void DisposeGraph() {
      if (!initialized) throw new InvalidOperationException();
      // A running graph is stopped before its objects are released, but after Pause, running is
      // false and no Stop is issued.
      if (running) Stop();

      if (mediaEvent != null) {
        Marshal.ReleaseComObject(mediaEvent);
        mediaEvent = null;
      }
      if (mediaSeeking != null) {
        Marshal.ReleaseComObject(mediaSeeking);
        mediaSeeking = null;
      }
      if (mediaControl != null) {
        Marshal.ReleaseComObject(mediaControl);
        mediaControl = null;
      }

      if (graph != null) {
        Marshal.ReleaseComObject(graph);
        graph = null;
      }
      if (grabber != null) {
        Marshal.ReleaseComObject(grabber);
        grabber = null;
      }
      if (nullRenderer != null) {
        Marshal.ReleaseComObject(nullRenderer);
        nullRenderer = null;
      }
      if (source != null) {
        Marshal.ReleaseComObject(source);
        source = null;
      }

      initialized = false;
    }

    #endregion

    #region Playback Methods

    public void Start() {
      if (!initialized) throw new InvalidOperationException();
      if (running) return;

      int hr = mediaControl.Run();
      DsError.ThrowExceptionForHR(hr);

      // Started is raised before running is set, so if a handler throws, the graph is running
      // while running stays false.
      if (Started != null) Started(this, EventArgs.Empty);

      running = true;
    }

    public void Stop() {
      if (!initialized) throw new InvalidOperationException();
      if (!running) return;

      int hr = mediaControl.Stop();
      DsError.ThrowExceptionForHR(hr);

      if (Stopped != null) Stopped(this, EventArgs.Empty);

      running = false;
    }

    public void Pause() {
      if (!initialized) throw new InvalidOperationException();
      if (!running) return;

      int hr = mediaControl.Pause();
      DsError.ThrowExceptionForHR(hr);

      // Pause clears running without raising Stopped, so a later Start runs the graph again and a
      // later Stop returns early without stopping it.
      running = false;
    }

    public void SeekStart() {
      if (!initialized) throw new InvalidOperationException();

      // Moves the current position to time 0 and leaves the stop position untouched, whether or
      // not the graph is running.
      int hr = mediaSeeking.SetPositions(new DsLong(0), AMSeekingSeekingFlags.AbsolutePositioning, null,
          AMSeekingSeekingFlags.NoPositioning);
      DsError.ThrowExceptionForHR(hr);
    }
    #endregion

    #region Playback Properties

    public int Width { get; private set; }

    public int Height { get; private set; }

    public int Line { get; private set; }

    #endregion

    #region Callback

    /// <summary>
    /// DirectShow calls this on its streaming thread rather than the UI thread, and the buffer
    /// pointer is passed to Frame exactly as received.
    /// </summary>
    public int BufferCB(double sampleTime, IntPtr pBuffer, int bufferLength) {
      if (Frame != null) {
        Frame(sampleTime, pBuffer, bufferLength);
      }
      return S_OK;
    }

    public int SampleCB(double sampleTime, IMediaSample pSample) {
      return S_OK;
    }

    #endregion

    #region Fields

    const int MSG_GRAPH_EVENT = 0xF000001;
    const int EVENT_WAIT_TIME_MS = 10;

    string videoFile;

    int size;
    IGraphBuilder graph;
    IMediaControl mediaControl;
    IMediaSeeking mediaSeeking;
    IMediaEventEx mediaEvent;

    IBaseFilter source;
    IBaseFilter grabber;
    IBaseFilter nullRenderer;

    bool initialized;
    bool running;

    #endregion

    #region Destructor

    public void Dispose() {
      // The disposed flag turns repeated calls into no-ops, and the finalizer uses the same path;
      // SuppressFinalize stops it from running again after an explicit call.
      if (disposed) return;
      disposed = true;
      if (initialized) DisposeGraph();
      GC.SuppressFinalize(this);
    }

    ~VideoPlayer() {
      Dispose();
    }

    bool disposed;

    #endregion

    void OnEnded() {
      if (Ended != null) Ended(this, EventArgs.Empty);
    }
  }
}
