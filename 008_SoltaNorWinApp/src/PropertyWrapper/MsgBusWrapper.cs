namespace SoltaNor.WinApp.PropertyWrapper
{
	/// <summary>
	/// Eine Hüllschicht für MsgBus Properties.
	/// </summary>
	class MsgBusWrapper : AbstractWrapper
	{
		private readonly SoltaNor.Core.MessageBus msgbus;

		/// <summary>
		/// Konstruktor für die Eigenschaftenhüllschicht.
		/// </summary>
		/// <param name="msgbus">MsgBus.</param>
		public MsgBusWrapper(SoltaNor.Core.MessageBus msgbus)
		{
			this.msgbus = msgbus;
		}

		/// <summary>
		/// Legt fest, ob im Tracemodus genaue Empfängerangaben gemacht werden sollen.
		/// </summary>
		[DNCategory(DNCategoryTyp.Configuration)]
		public bool TraceLocation
		{
			// Reads and writes the message bus directly, so a change applies at once, with no
			// separate apply step.
			get { return msgbus.TraceLocation; }
			set { msgbus.TraceLocation = value; }
		}
	}
}
