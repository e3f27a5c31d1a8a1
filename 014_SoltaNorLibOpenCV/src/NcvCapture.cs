using System;
using System.Drawing;
using System.Timers;
using Emgu.CV;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Grabs frames from the default camera at a fixed interval while the node is active.
	/// </summary>
	[NodeInfo("cvCapture", "OpenCV", "Greift ein Bild von der Standardkamera ab.")]
	public class NcvCapture : Node
	{
		#region Static Members

		static NcvCapture() { ImageConverter.Initialize(); }

		#endregion
		#region Private Members
		 
		private readonly Timer timer;
		private readonly InPort activeIP;
		private readonly OutPort imgOP;

		private readonly ICapture capture;

		bool tick = false;
		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NcvCapture"/> class.
		/// </summary>
		public NcvCapture()
		{
			// init of the objects
			timer = new Timer { Interval = 40, Enabled = false };
			// Runs on a timer thread. It only sets a flag and asks for activation, and the frame
			// is grabbed later in Work.
			timer.Elapsed += delegate(object sender, ElapsedEventArgs args)
			{
				tick = true;
				Activate();
			};

			activeIP = new InPort(this, "active", typeof(bool));
			imgOP = new OutPort(this, "image", typeof(Image<Bgr, Byte>));
			AttachExtension(new InPortPersistenceExt());

			// Opens camera 0 as soon as the node is created, whether or not it is active.
			capture = new Capture(0);
		}

		#endregion
		#region Public Members

		public override void Work()
		{
			// Only a new, up-to-date value on "active" starts or stops the timer, so repeated or
			// unset tokens leave it as it is.
			if(activeIP.IsCurrentTokenNew && activeIP.CurrentTokenState == TokenState.Valid)
			{
				timer.Enabled = activeIP.GetCurrentValue(false);
			}

			if(tick)
			{
				// A frame is grabbed only after a timer tick. Work calls triggered by other causes
				// emit nothing.
				imgOP.UpdateToken(capture.QuerySmallFrame());
				tick = false;
			}
		}

		protected override void OnDisposing()
		{
			// Stops the grabbing and releases the camera when the node is removed.
			timer.Dispose();
			((IDisposable)capture).Dispose();
			base.OnDisposing();
		}

		#endregion
	}
}
