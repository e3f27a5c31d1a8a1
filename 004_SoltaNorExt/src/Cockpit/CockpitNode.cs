using System;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Model;
using SoltaNor.Persistence;
using SoltaNor.Ext.Visual;
using SoltaNor.Ext.Properties;

namespace SoltaNor.Ext.Cockpit
{
	/// <summary>
	/// Cockpit node.
	/// </summary>
	public abstract class CockpitNode : VisualNode
	{
		/// <summary>
		/// Default cockpit image.
		/// </summary>
		private static readonly Bitmap cockpitIco = new Icon(Resources.ico_Cockpit, 16, 16).ToBitmap();

		/// <summary>
		/// Static creation count of cockpit instances - can be used for defining default names of specialized instances.
		/// ATTENTION: The increment is to be implemented manually for derived types.
		/// </summary>
		protected static long cockpitCnt = 1;

		/// <summary>
		/// Height of the UserArea (in pixel).
		/// </summary>
		private const float CA_HEIGHT = 18f;

		/// <summary>
		/// Width of the Image area (if any is shown, in pixel).
		/// </summary>
		private const float ICO_REGION = 20f;

		/// <summary>
		/// Must be overridden and return the correct extension instance.
		/// </summary>
		protected abstract CockpitExtension CockpitExtension { get; }

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected CockpitNode() : base(true, false)
		{
			// allow persistence of port settings
			AttachExtension(new InPortPersistenceExt());
		}

		/// <summary>
		/// Attach an extension to this model object.
		/// </summary>
		/// <param name="extension">The extension to attach.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="extension"/> is null.</exception>
		/// <exception cref="InvalidModelOperationException">(1) This model object already owns an extension with the same id.</exception>
		/// <exception cref="InvalidModelOperationException">(2) The extension already has another model object attached.</exception>
		/// <exception cref="InvalidModelOperationException">(3) This model object does not accept the extension.</exception>
		public override void AttachExtension(IExtension<INode> extension)
		{
			// The base call runs first so that a rejected extension throws before any listeners
			// are hooked up; handlers are only added once the extension really belongs to this
			// node.
			base.AttachExtension(extension);
			if (extension is CockpitExtension) // (currently only one extension type possible...)
			{
				CockpitExtension cockpit = (CockpitExtension) extension;

				foreach (ICockpitPropertyInstance p in cockpit.GetProperties())
				{
					// listen for changes
					p.ValueChanged += this.CockpitPropertyValueChanged;
				}
			}
		}

		/// <summary>
		/// Detach an extension from this model object.
		/// </summary>
		/// <exception cref="System.ArgumentNullException"><paramref name="extension"/> is null.</exception>
		/// <exception cref="NotSupportedException">Extension removal isn't supported.</exception>
		/// <exception cref="InvalidModelOperationException">This model object doesn't own the extension.</exception>
		public override void DetachExtension(IExtension<INode> extension)
		{
			// Listeners are removed before the base call, so they are gone even if the base then
			// throws on a non-supported removal.
			if (extension is CockpitExtension) // (currently only one extension type possible...)
			{
				CockpitExtension cockpit = (CockpitExtension)extension;

				foreach (ICockpitPropertyInstance p in cockpit.GetProperties())
				{
					// remove listener
					p.ValueChanged -= this.CockpitPropertyValueChanged;
				}
			}

			base.DetachExtension(extension);
		}

		/// <summary>
		/// This method is called when the value of a properties is changed.
		/// </summary>
		private void CockpitPropertyValueChanged(object sender, EventArgs e)
		{
			// Only property instances hooked up in AttachExtension raise this event, so the cast
			// holds for every sender registered here.
			ICockpitPropertyInstance cockpitProp = (ICockpitPropertyInstance)sender;

			// passive output is only allowed, if the port has no connection
			// as a consequence we only want to write a token directly onto the port
			// that is the case here, if we haven't been updated from the port

			// get the port instance already assigned to the property
			if (!cockpitProp.IsInPortConnected)
			{
				InPort prtInstance = cockpitProp.PropertyInPort;

				Token oldTok = prtInstance.CurrentToken;
				// The token is replaced only when the port holds a non-new token or a different
				// value. Without this check, a value echoed back from the port would write an
				// equal new token and activate the node again in a loop.
				if (oldTok.State != TokenState.Valid || !Object.Equals(oldTok.Value, cockpitProp.ValueAsObject))
				{
					prtInstance.UpdateToken(new Token(cockpitProp.ValueAsObject, TokenState.Valid));
					// Activation follows the token update so that Work sees the freshly written
					// token.
					Activate(); // activate the node to let him work on the object (when possible)
				}
			}
		}

		/// <summary>
		/// Called to let the node take the needed inports to visualize a color property.
		/// This call is sent before the <c>OnInit</c>.
		/// </summary>
		/// <param name="nVis">The given node visualization.</param>
		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			// create (new) InPorts with PortVisualization attached
			foreach(ICockpitPropertyInstance cockpitProp in this.CockpitExtension.GetProperties())
			{
				InPort prtInstance = cockpitProp.PropertyInPort;
				// Any earlier port visualization is removed first because the port would otherwise
				// reject a second extension with the same id.
				if (prtInstance.HasExtension("DNVisual:VisualPort"))
				{
					prtInstance.DetachExtension(prtInstance.GetExtension("DNVisual:VisualPort"));
				}
				// The sort index of the property context fixes the vertical order of the ports on
				// the left edge, so name (0) comes before autoPublish (1).
				prtInstance.AttachExtension(new PortVisualization(PortOrientation.LEFT, cockpitProp.PropertyContext.SortIndex));
			}

			// now set the custom sizes of the node
			nVis.ClientHeight = CA_HEIGHT;
			// This width is the minimum, not a fixed size, so the name text gets more room than
			// the 18 pixel height suggests.
			nVis.ClientWidth = 100; // (minimum), we want the name to be shown in more room
		}

		/// <summary>
		/// Called when all inports are created and the default values have to be set.
		/// </summary>
		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			// initialize the incoming Ports with their default token
			foreach(ICockpitPropertyInstance cockpitProp in this.CockpitExtension.GetProperties())
			{
				InPort prtInstance = cockpitProp.PropertyInPort;
				// Every port starts with a new token carrying the property default, so the first
				// Work call pulls defaults into unconnected properties.
				prtInstance.UpdateToken(new Token(cockpitProp.PropertyContext.DefaultValueAsObject, TokenState.Valid));
			}
		}

		/// <summary>
		/// Send a TokenSet object that consists of all required tokens. For not connected channels send a null token. The TokenSet is the representation of the current tokens of all incoming channels and should be processed by this node.
		/// </summary>
		/// <param name="ts">The tokens to process.</param>
		public override void Work(TokenSet ts)
		{
			// read properties as the channel tokens could be null if the channel is not active
			// in the latter case we simply use the stored value of the property
			foreach(ICockpitPropertyInstance cockpitProp in this.CockpitExtension.GetProperties())
			{
				// Properties are refreshed from their ports before the name check, so a rename
				// arriving by token is already stored when the repaint is requested.
				cockpitProp.UpdateFromInPort();

				// if we got a new token from a port that changes the name, tell the editor
				// that in the future we repaint the complete custom area
				if (cockpitProp.PropertyContext.Name.Equals("name") && cockpitProp.PropertyInPort.IsCurrentTokenNew)
				{
					// Only a new token on the "name" port triggers this; a stale token keeps the
					// cached custom area.
					SaveRepaintCustomArea();
				}
			}

		}


		/// <summary>
		/// Modify custom area of the node.
		/// </summary>
		/// <param name="g">Graphics object used for painting.</param>
		/// <param name="area">Area which is allowed to be painted further than default. Use this information for scrolling too.</param>
		/// <param name="pp">Paint properties for other information like current node size.</param>
		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
		{
			// start painting at this position, if possible
			g.Clear(pp.NodeBackground);

			// our client area
			RectangleF clientArea = new RectangleF(area.X + ICO_REGION, area.Y, area.Width - ICO_REGION, area.Height);

			// our formatting
			StringFormat sfm = new StringFormat()
			{
				Alignment = StringAlignment.Near,
				LineAlignment = StringAlignment.Center
			};

			// our background
			g.DrawImage(cockpitIco, area.X + 2, area.Y + 1, 16, 16);

			// our name
			g.DrawString(this.CockpitExtension.Name.Value, pp.Font, pp.NodeForegroundBrush, clientArea, sfm);
		}

		/// <summary>
		/// Implement this method to store your additional node information
		/// </summary>
		/// <param name="pw">The writer to store</param>
		public override void OnStore(IPropertyWriter pw)
		{
			// Base data is written before the extension data, and OnRestore reads in the same
			// order; the two must stay matched.
			base.OnStore(pw);

			this.CockpitExtension.OnStore(pw);
		}

		/// <summary>
		/// Implement this method to restore your additional node information
		/// </summary>
		/// <param name="pr">The Reader to restore from</param>
		public override void OnRestore(IPropertyReader pr)
		{
			base.OnRestore(pr);

			// Restoring goes through the extension so each property reads back the entry it wrote
			// in OnStore.
			this.CockpitExtension.OnRestore(pr);
		}
	}
}
