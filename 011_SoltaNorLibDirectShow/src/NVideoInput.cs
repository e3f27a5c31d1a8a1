/*
 * Streams frames from a video input device onto the node's ports, each image sent with its width,
 * height and sample time. The grabber's Frame callback stores each frame under frameLock, sets
 * newData and signals autoResetEvent. A worker thread waits on that event and calls Activate, and
 * Work publishes the pending frame under one new index of the current Stream. The mandatory rec
 * port starts and stops capture, and Started and Stopped copy the real capture state back into it.
 * Only the device name is persisted, and it is resolved again on restore.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Types.Imaging;
using SoltaNor.Types.Base;
using System.Threading;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.DirectShow
{
    /// <summary>
    /// The attribute names GetNodeInfo, which builds the caption, group and description from
    /// resources.
    /// </summary>
    [StaticNodeInfo(typeof(NVideoInput), "GetNodeInfo")]
    public class NVideoInput : VisualNode
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                Properties.Resources.NVideoInput_Caption,
                Properties.Resources.Group_DirectShow,
                Properties.Resources.NVideoInput_Description);
        }

        private readonly InPort recIP = null;
        private readonly OutPort rgbImgOP = null;
        private readonly OutPort grayImgOP = null;
        private readonly OutPort widthOP = null;
        private readonly OutPort heightOP = null;
        private readonly OutPort timeOP = null;
        private readonly VideoInputGrabber grabber = null;
        /// <summary>
        /// Null until InitControlPanel runs, which is why recIP_ConnectionChange checks it.
        /// </summary>
        private VideoInputControl control = null;

        private int width = 0, height = 0;
        private double time = 0.0;
        private RGBImage image = null;
        /// <summary>
        /// Set by the frame callback and cleared by Work, both under frameLock.
        /// </summary>
        private bool newData = false;
        /// <summary>
        /// True from Started until Stopped; compared against each new rec token.
        /// </summary>
        private bool active = false;

        /// <summary>
        /// Replaced on every Started, so each capture run publishes on its own stream.
        /// </summary>
        private Stream stream;

        /// <summary>
        /// Auto-reset: several frames signalled before the thread waits produce a single Activate,
        /// and Work then publishes only the latest stored frame.
        /// </summary>
        private readonly AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        private readonly object frameLock = new object();

        public NVideoInput()
            : base(true, true)
        {
            this.recIP = new InPort(this, "rec", typeof(bool));
            this.rgbImgOP = new OutPort(this, "rgb", typeof(RGBImage));
            this.grayImgOP = new OutPort(this, "gray", typeof(Matrix<byte>));
            this.widthOP = new OutPort(this, "width", typeof(int));
            this.heightOP = new OutPort(this, "height", typeof(int));
            this.timeOP = new OutPort(this, "time", typeof(double));

            this.recIP.ConnectionChange += new ConnectionChangedHandler(recIP_ConnectionChange);

            this.grabber = new VideoInputGrabber();
            this.grabber.Frame += new FrameHandler(grabber_Frame);
            this.grabber.Started += new EventHandler(grabber_Started);
            this.grabber.Stopped += new EventHandler(grabber_Stopped);

            this.active = false;

            Thread thread = new Thread(new ThreadStart(this.DeliverDataThread));

            thread.Start();
        }

        private void recIP_ConnectionChange(Port port, int count)
        {
            if (this.control != null)
            {
                // With rec unconnected the panel may start and stop capture; any connection hands
                // that decision to the port.
                this.control.RunControlAllowed = (count <= 0);
            }
        }

        private void DeliverDataThread()
        {
            while (!this.IsDisposed)
            {
                try
                {
                    // Waits for a frame or for disposal; a failed wait is traced, and the loop
                    // continues to the disposal check.
                    this.autoResetEvent.WaitOne();
                }
                catch (Exception exc)
                {
                    this.TraceWarning(0, Properties.Resources.NVideoInput_WaitForDataFailed, exc);
                }
                // After OnDisposing signals, the thread returns instead of activating the disposed
                // node.
                if (this.IsDisposed)
                {
                    return;
                }
                this.Activate();
            }
        }

        private void grabber_Frame(double sampleTime, IntPtr pBuffer, int bufferLength)
        {
            lock (this.frameLock)
            {
                // A failed grab drops this frame with a warning; size and time are set only with
                // the image, so a pending frame keeps its own.
                try
                {
                    // A grab failure returns before width, height, time and newData change, so a
                    // frame still pending keeps its own values.
                    this.image = DsTools.GrabImage(pBuffer, bufferLength, this.grabber.Width, this.grabber.Height, this.grabber.Line);
                }
                catch (Exception exc)
                {
                    this.TraceWarning(0, Properties.Resources.NVideoInput_GrabImageFailed, exc);
                    return;
                }
                this.width = this.grabber.Width;
                this.height = this.grabber.Height;
                this.time = sampleTime;
                this.newData = true;
            }
            // Signalled outside the lock, after the frame fields are complete.
            this.autoResetEvent.Set();
        }

        private void grabber_Started(object sender, EventArgs e)
        {
            this.stream = new Stream(this);
            // Copy the start into the rec port when its value is missing or false, so it matches
            // capture started from the panel.
            if (this.recIP.CurrentTokenValue == null || !(bool)this.recIP.CurrentTokenValue)
            {
                this.recIP.UpdateToken(new Token(true));
            }
            this.active = true;
        }

        private void grabber_Stopped(object sender, EventArgs e)
        {
            // End the run's stream, then set rec to false unless it already is.
            this.stream.NotifyEndOfStream();
            if (this.recIP.CurrentTokenValue == null || (bool)this.recIP.CurrentTokenValue)
            {
                this.recIP.UpdateToken(new Token(false));
            }
            this.active = false;
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            this.recIP.AttachExtension<PortVisualization>(
                new PortVisualization(PortOrientation.BOTTOM, 0));

            this.rgbImgOP.AttachExtension<PortVisualization>(
                new PortVisualization(PortOrientation.TOP, 0));

            this.grayImgOP.AttachExtension<PortVisualization>(
                new PortVisualization(PortOrientation.TOP, 1));

            this.widthOP.AttachExtension<PortVisualization>(
                new PortVisualization(PortOrientation.LEFT, 0));

            this.heightOP.AttachExtension<PortVisualization>(
                new PortVisualization(PortOrientation.LEFT, 1));

            this.timeOP.AttachExtension<PortVisualization>(
                new PortVisualization(PortOrientation.LEFT, 2));
        }

        protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt)
        {
            this.control = new VideoInputControl();
            this.control.VideoInputGrabber = this.grabber;
            this.control.Dock = System.Windows.Forms.DockStyle.Fill;

            ctrlPanelExt.Control = this.control;
        }

        public override void Work(TokenSet ts)
        {
            // Toggle only on a new, valid, non-null value that differs from active: with capture
            // running, a false token calls Stop and a true one is ignored.
            if (this.recIP.IsCurrentTokenNew && this.recIP.CurrentTokenState == TokenState.Valid &&
                this.recIP.CurrentTokenValue != null && (bool)recIP.CurrentTokenValue != this.active)
            {
                if (this.active == true)
                {
                    this.grabber.Stop();
                }
                else
                {
                    this.grabber.Start();
                }
            }

            if (this.newData)
            {
                // The frame is taken under the callback's lock, and the flag cleared there, so
                // its fields belong together and a frame arriving meanwhile waits for the next
                // Work.
                int width, height;
                double time;
                RGBImage image;
                lock (this.frameLock)
                {
                    width = this.width;
                    height = this.height;
                    time = this.time;
                    image = this.image;
                    this.newData = false;
                }
                // The published index is read once so width, height, time, rgb and gray share it.
                this.stream.NotifyNextSample();
                long publishedIdx = this.stream.LastPublishedIndex;

                widthOP.UpdateToken(width, TokenState.Valid, stream, publishedIdx);
                heightOP.UpdateToken(height, TokenState.Valid, stream, publishedIdx);
                timeOP.UpdateToken(time, TokenState.Valid, stream, publishedIdx);
                rgbImgOP.UpdateToken(image, TokenState.Valid, stream, publishedIdx);
                // The image's G member is sent on the gray port, typed Matrix<byte>.
                grayImgOP.UpdateToken(image.G, TokenState.Valid, stream, publishedIdx);
            }
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            // Stores the selected device by name only.
            pw.WriteProperty("device", this.grabber.VideoInput.Name);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            try
            {
                // The stored name is looked up among the video inputs; any failure is traced, and
                // the grabber keeps its current device.
                this.grabber.VideoInput = VideoInputInfo.GetVideoInput(pr.ReadPropertyAsString("device", null));
            }
            catch (Exception exc)
            {
                this.TraceWarning(0, Properties.Resources.NVideoInput_DeviceSelectionFailed, exc);
            }
        }

        protected override void OnDisposing()
        {
            base.OnDisposing();
            this.grabber.Dispose();
            // Wakes the worker thread after the grabber is disposed, so it sees the node disposed
            // and exits.
            this.autoResetEvent.Set();
        }
    }
}
