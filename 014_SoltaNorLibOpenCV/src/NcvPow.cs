/*
 * Raises each pixel of the incoming image to a scalar power from the "power" port, whose default
 * is 2, and writes the result into a new image. The image and the power arrive together as one
 * token set, so the output takes that set's minimum token state, stream and index. If that state
 * is NotSet or no image arrives, a not-set token is emitted instead. The power port keeps its
 * value through persistence and is drawn on the node's left side.
 */
using Emgu.CV;
using SoltaNor.Ext.Visual;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Raises every array element to power.
	/// </summary>
	[NodeInfo("cvPow", "OpenCV", "Berechnet die Potenz jedes Pixels mit einem Skalar.")]
	public class NcvPow : VisualNode
	{
		#region Static Members

		private const double VALUE_DEF = 2;
		static NcvPow() { ImageConverter.Initialize(); }

		#endregion
		#region Private Members
		 
		private readonly InPort iP, valueIP;
		private readonly OutPort oP;

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NcvPow"/> class.
		/// </summary>
		public NcvPow() : base(true, false)
		{
			iP = new InPort(this, "img", ImageTypeHelper.allTypes);
			valueIP = new InPort(this, "power", typeof(double));
			oP = new OutPort(this, "result", iP);

			AttachExtension(new InPortPersistenceExt());
		}

		#endregion
		#region Public Members

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			valueIP.UpdateToken(new Token(VALUE_DEF));
		}
		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);
			
			valueIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
		}
		public override void Work(TokenSet ts)
		{
			TokenState ms = ts.MinTokenState;

			Token img = ts[iP];
			IImage iImg = img.GetValue<IImage>(null);
			double value = ts[valueIP].GetValue(VALUE_DEF);

			// For example, a pixel of 3 with power 2 becomes 9.
			if (ms != TokenState.NotSet && iImg != null)
			{
				IImage oImg = ImageTypeHelper.CreateImage(iImg);
				CvInvoke.cvPow(iImg.Ptr, oImg.Ptr, value);
				oP.UpdateToken(oImg, ms, ts.StreamOfSet, ts.IndexOfSet);
			}
			else
			{
				oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
			}
		}

		#endregion
	}
}
