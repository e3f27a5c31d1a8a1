/*
 * Streams frames from a video file onto the node's ports, each image sent with its width, height
 * and sample time. The player's Frame callback stores each frame under frameLock, sets newData and
 * signals autoResetEvent. A background thread waits on that event and calls Activate, and Work
 * then takes the pending frame and publishes all five outputs under one new index of the current
 * Stream. Started and Stopped open and close that Stream and copy the running state into the play
 * port and the active flag. Work compares incoming play tokens with that flag to decide whether to
 * start or stop the player.
 */
using System;
using SoltaNor.Core;
using System.IO;
using SoltaNor.Types.Imaging;
using SoltaNor.Types.Base;
using System.Threading;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;
using Stream = SoltaNor.Core.Stream;

namespace SoltaNor.Lib.DirectShow
{
    /// <summary>
    /// The attribute names GetNodeInfo, which builds the caption, group and description from the
    /// library's resources.
    /// </summary>
    [StaticNodeInfo(typeof(NVideoFilePlayer), "GetNodeInfo")]
    public class NVideoFilePlayer : VisualNode
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                Properties.Resources.NVideoFilePlayer_Caption,
                Properties.Resources.Group_DirectShow,
                Properties.Resources.NVideoFilePlayer_Description);
        }

        private readonly InPort fileIP = null;
        private readonly InPort playIP = null;
        private readonly InPort resetIP = null;
        private readonly OutPort rgbImgOP = null;
        private readonly OutPort grayImgOP = null;
        private readonly OutPort widthOP = null;
        private readonly OutPort heightOP = null;
        private readonly OutPort timeOP = null;
        private readonly VideoPlayer player = null;
        /// <summary>
        /// Stays null until InitControlPanel runs, so both connection handlers check it before use.
        /// </summary>
        private VideoFilePlayerControl control = null;

        private int width = 0, height = 0;
        private double time = 0.0;
        private RGBImage image = null;
        /// <summary>
        /// Written by the frame callback and cleared by Work, always under frameLock together with
        /// the frame fields it guards.
        /// </summary>
        private bool newData = false;
        /// <summary>
        /// True from Started until Stopped; Work compares each new play token against it rather
        /// than against the previous token.
        /// </summary>
        private bool active = false;

        /// <summary>
        /// A new Stream is created on every Started, so frames from separate runs are published on
        /// separate streams.
        /// </summary>
        private Stream stream;

        /// <summary>
        /// Signalled once per stored frame and once on disposal. Being auto-reset, several Set
        /// calls before the thread waits wake it only once, so frames that arrive faster than
        /// delivery collapse into one Activate carrying the latest frame.
        /// </summary>
        private readonly AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        private readonly object frameLock = new object();

        public NVideoFilePlayer()
            : base(true, true)
        {
            this.fileIP = new InPort(this, "file", typeof(FileInfo));
            // Play and reset are optional; the connection handlers enable the matching
            // control-panel actions only while these ports have no connections.
            this.playIP = new InPort(this, "play", typeof(bool)) { IsMandatory = false };
            // This port has no value type; Work reacts only to the arrival of a new token, not to
            // its value.
            this.resetIP = new InPort(this, "reset") { IsMandatory = false };
            this.rgbImgOP = new OutPort(this, "rgb", typeof(RGBImage));
            this.grayImgOP = new OutPort(this, "gray", typeof(Matrix<byte>));
            this.widthOP = new OutPort(this, "width", typeof(int));
            this.heightOP = new OutPort(this, "height", typeof(int));
            this.timeOP = new OutPort(this, "time", typeof(double));

            this.playIP.ConnectionChange += new ConnectionChangedHandler(playIP_ConnectionChange);
            this.resetIP.ConnectionChange += new ConnectionChangedHandler(resetIP_ConnectionChange);

            this.player = new VideoPlayer();
            this.player.Frame += new FrameHandler(player_Frame);
            this.player.Started += new EventHandler(player_Started);
            this.player.Stopped += new EventHandler(player_Stopped);

            this.active = false;

            // A background thread does not keep the process alive; it runs the wait-and-Activate
            // loop until the node is disposed.
            Thread thread = new Thread(new ThreadStart(this.DeliveryDataThread)) { IsBackground = true };

            thread.Start();

            this.AttachExtension<InPortPersistenceExt>(new InPortPersistenceExt());
        }

        private void playIP_ConnectionChange(Port port, int count)
        {
            if (this.control != null)
            {
                // With zero connections the panel may start and stop the player; once anything is
                // connected, the port alone decides.
                this.control.RunControlAllowed = (count <= 0);
            }
        }

        private void resetIP_ConnectionChange(Port port, int count)
        {
            if (this.control != null)
            {
                this.control.ResetControlAllowed = (count <= 0);
            }
        }

        private void DeliveryDataThread()
        {
            while (!this.IsDisposed)
            {
                try
                {
                    // Blocks until a frame is stored or disposal signals; a failed wait is only
                    // traced, and the loop goes on to the disposal check.
                    this.autoResetEvent.WaitOne();
                }
                catch (Exception exc)
                {
                    this.TraceWarning(0, Properties.Resources.NVideoFilePlayer_WaitForDataFailed, exc);
                }
                // A wake-up caused by OnDisposing must not activate a disposed node.
                if (this.IsDisposed)
                {
                    return;
                }
                this.Activate();
            }
        }

        private void player_Frame(double sampleTime, IntPtr pBuffer, int bufferLength)
        {
            lock (this.frameLock)
            {
                // A failed grab drops this frame with a warning; size and time are set only with
                // the image, so a pending frame keeps its own.
                try
                {
                    // The raw buffer is converted with the player's current Width, Height and
                    // Line, and those same values are stored as the frame's size below.
                    this.image = DsTools.GrabImage(pBuffer, bufferLength, this.player.Width, this.player.Height, this.player.Line);
                }
                catch (Exception exc)
                {
                    this.TraceWarning(0, Properties.Resources.NVideoFilePlayer_GrabImageFailed, exc);
                    return;
                }
                this.width = this.player.Width;
                this.height = this.player.Height;
                this.time = sampleTime;
                this.newData = true;
            }
            // Signalled after the lock is released, so the woken thread finds the frame fields
            // complete.
            this.autoResetEvent.Set();
        }

        private void player_Started(object sender, EventArgs e)
        {
            // Work publishes on this field, so each run's samples start on a fresh stream.
            this.stream = new Stream(this);
            // Copy the start into the play port when its value is missing or false, so the port
            // matches the player even when the start came from the control panel.
            if (this.playIP.CurrentTokenValue == null || !(bool)this.playIP.CurrentTokenValue)
            {
                playIP.UpdateToken(new Token(true));
            }
            this.active = true;
        }

        private void player_Stopped(object sender, EventArgs e)
        {
            // Close the run's stream first, then set the play port to false unless it already
            // holds false.
            this.stream.NotifyEndOfStream();
            if (this.playIP.CurrentTokenValue == null || (bool)this.playIP.CurrentTokenValue)
            {
                playIP.UpdateToken(new Token(false));
            }
            this.active = false;
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            this.fileIP.AttachExtension<PortVisualization>(
                new PortVisualization(PortOrientation.BOTTOM, 0));

            this.playIP.AttachExtension<PortVisualization>(
                new PortVisualization(PortOrientation.BOTTOM, 1));

            this.resetIP.AttachExtension<PortVisualization>(
                new PortVisualization(PortOrientation.BOTTOM, 3));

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
            this.control = new VideoFilePlayerControl();
            this.control.VideoPlayer = this.player;
            this.control.Dock = System.Windows.Forms.DockStyle.Fill;

            ctrlPanelExt.Control = this.control;
        }

        public override void Work(TokenSet ts)
        {
            if (this.fileIP.IsCurrentTokenNew)
            {
                FileInfo file = this.fileIP.GetCurrentValue<FileInfo>(null, true);

                if (file != null && file.Exists)
                {
                    // The player receives the runtime's external synchronization context before
                    // every file load.
                    this.player.SyncContext = this.Parent.Runtime.ThreadManager.ExternalSynchronizationContext;
                    // A running player is stopped, given the new file and started again; a stopped
                    // player only takes the file and waits for play.
                    bool wasActive = this.active;
                    if (wasActive)
                        this.player.Stop();
                    this.player.VideoFile = file.FullName;
                    if (wasActive)
                        this.player.Start();
                }
            }

            if (this.resetIP.IsCurrentTokenNew)
            {
                // Any new reset token seeks to the start, whatever its value and whether or not
                // the player is running.
                this.player.SeekStart();
            }

            // Only a new, valid, non-null value that differs from active acts: with active false,
            // a true token calls Start; a repeated true while running does nothing. Active itself
            // changes only in Started and Stopped.
            if (this.playIP.IsCurrentTokenNew && this.playIP.CurrentTokenState == TokenState.Valid &&
                this.playIP.CurrentTokenValue != null && (bool)playIP.CurrentTokenValue != this.active)
            {
                if (this.active == true)
                {
                    this.player.Stop();
                }
                else
                {
                    this.player.Start();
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
                // The index is read once after advancing, so all five outputs carry the same
                // sample index.
                this.stream.NotifyNextSample();
                long publishedIdx = this.stream.LastPublishedIndex;

                widthOP.UpdateToken(width, TokenState.Valid, stream, publishedIdx);
                heightOP.UpdateToken(height, TokenState.Valid, stream, publishedIdx);
                timeOP.UpdateToken(time, TokenState.Valid, stream, publishedIdx);
                rgbImgOP.UpdateToken(image, TokenState.Valid, stream, publishedIdx);
                // The gray output is the image's G member, published as the Matrix<byte> value of
                // that port.
                grayImgOP.UpdateToken(image.G, TokenState.Valid, stream, publishedIdx);
            }
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            // Only the path is stored, taken from the player rather than the file port.
            pw.WriteProperty("file", this.player.VideoFile);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            string file = pr.ReadPropertyAsString("file", null);
            if (!string.IsNullOrEmpty(file))
            {
                // The restored path goes to the file port as a new token, so the next Work loads
                // it through the same existence check as a connected file.
                this.fileIP.UpdateToken(new Token(new FileInfo(file)));
            }
        }

        protected override void OnDisposing()
        {
            base.OnDisposing();
            // Set comes after disposing the player, so the delivery thread wakes, finds the node
            // disposed and returns.
            this.player.Dispose();
            this.autoResetEvent.Set();
        }
    }
}
