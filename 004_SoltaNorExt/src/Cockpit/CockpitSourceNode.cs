using SoltaNor.Core;

namespace SoltaNor.Ext.Cockpit
{
	/// <summary>
	/// A cockpit node whose extension's published values leave through the out-port "value".
	/// </summary>
	public class CockpitSourceNode<T> : CockpitNode
	{
		private readonly TypedCockpitExtension<T> extension;
		private readonly OutPort valueOP;

		public CockpitSourceNode(TypedCockpitExtension<T> extension)
		{
			this.extension = extension;
			this.valueOP = new OutPort(this, "value", typeof(T));
			AttachExtension(extension);
			extension.ValuePublishing += this.Extension_ValuePublishing;
		}

		protected override CockpitExtension CockpitExtension
		{
			get { return this.extension; }
		}

		/// <summary>
		/// The token is fired when the node has worked, so the node is activated to send it.
		/// </summary>
		private void Extension_ValuePublishing(object sender, ValuePublishingEventArgs e)
		{
			this.valueOP.UpdateToken(e.Value);
			Activate();
		}
	}
}
