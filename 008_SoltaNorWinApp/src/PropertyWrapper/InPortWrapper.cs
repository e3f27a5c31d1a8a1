namespace SoltaNor.WinApp.PropertyWrapper
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using SoltaNor.Core;
	using SoltaNor.WinApp.PropertySupport;

	/// <summary>
	/// Property-Wrapper für Informationen über einen InPort.
	/// </summary>
	class InPortWrapper : AbstractWrapper
	{
		/// <summary>
		/// InPort, dessen Informationen wir extrahieren.
		/// </summary>
		private readonly InPort iP;

		/// <summary>
		/// Konstruktor des PropertyWrappers.
		/// </summary>
		/// <param name="iP">InPort.</param>
		public InPortWrapper(InPort iP)
		{
			this.iP = iP;
		}

		/// <summary>
		/// Liefert den Namen des InPorts.
		/// </summary>
		[DNCategory(DNCategoryTyp.Info)]
		public string Name
		{
			get { return iP.Name; }
		}

		/// <summary>
		/// Liefert die Information, ob der InPort eine Queue unterstützt.
		/// </summary>
		[DNCategory(DNCategoryTyp.Info)]
		public bool CanHaveQueue
		{
			get { return iP.CanHaveQueue; }
		}

		/// <summary>
		/// Liefert die Information, ob der InPort eine Queue hat.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[DNCategory(DNCategoryTyp.Configuration)]
		public bool HasQueue
		{
			get { return iP.HasQueue; }
			set { iP.HasQueue = value; }
		}

		/// <summary>
		/// Liefert die Größe der Queue.
		/// </summary>
		[DefaultValue(100)]
		[DNCategory(DNCategoryTyp.Configuration)]
		public int QueueCapacity
		{
			// DefaultValue(100) is grid metadata only. It does not set the port's capacity.
			get { return iP.Capacity; }
			set { iP.Capacity = value; }
		}

		/// <summary>
		/// Liefert die Information, ob der InPort ein Super-Port ist.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[DNCategory(DNCategoryTyp.Configuration)]
		public bool IsSuperPort
		{
			get { return iP.IsSuperPort; }
			set { iP.IsSuperPort = value; }
		}

		/// <summary>
		/// Liefert die Information, wie der Super-Port heißt.
		/// </summary>
		[DNCategory(DNCategoryTyp.Configuration)]
		[DefaultValue("port")]
		public string SuperId
		{
			// Shown as SuperId but stored in the port's SuperName. DefaultValue("port") only marks
			// that name as unchanged in the grid.
			get { return iP.SuperName; }
			set { iP.SuperName = value; }
		}

		/// <summary>
		/// Liefert die Information, ob der InPort bei Disconnect den Wert löscht.
		/// </summary>
		[DefaultValue(true)]
		[DNCategory(DNCategoryTyp.Configuration)]
		public bool UpdateWithNotSetAtDisconnect
		{
			get { return iP.UpdateWithNotSetAtDisconnect; }
			set { iP.UpdateWithNotSetAtDisconnect = value; }
		}

		/// <summary>
		/// Liefert die Property-Descriptoren.
		/// </summary>
		/// <returns>Die Property-Descriptoren.</returns>
		public override PropertyDescriptorCollection GetProperties()
		{
			// Descriptors come from the base wrapper. Only HasQueue may be replaced, and all
			// others pass through in the same order.
			PropertyDescriptorCollection rd = base.GetProperties();
			List<PropertyDescriptor> pd = new List<PropertyDescriptor>();
			foreach (PropertyDescriptor p in rd) {
				// When the port cannot have a queue, HasQueue becomes read-only. This is decided
				// each time the descriptors are built, not on each edit.
				if (p.Name == "HasQueue" && !iP.CanHaveQueue) {
					pd.Add(new ReadOnlyPropertyDescriptor(p));
				} else {
					pd.Add(p);
				}
			}
			return new PropertyDescriptorCollection(pd.ToArray());
		}
	}
}
