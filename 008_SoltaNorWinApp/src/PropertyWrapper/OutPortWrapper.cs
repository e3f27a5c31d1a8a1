namespace SoltaNor.WinApp.PropertyWrapper
{
	/// <summary>
	/// Property-Wrapper für <see cref="SoltaNor.Core.OutPort"/>.
	/// </summary>
	internal class OutPortWrapper : AbstractWrapper
	{
		/// <summary>
		/// OutPort, dessen Informationen wir extrahieren.
		/// </summary>
		private readonly SoltaNor.Core.OutPort oP;

		/// <summary>
		/// Konstruktor des PropertyWrappers.
		/// </summary>
		/// <param name="oP">OutPort.</param>
		public OutPortWrapper(SoltaNor.Core.OutPort oP)
		{
			// The port is kept by reference, so the setters below change it at once.
			this.oP = oP;
		}

		/// <summary>
		/// Liefert die Information, ob der OutPort ein Super-Port ist.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[DNCategory(DNCategoryTyp.Configuration)]
		public bool IsSuperPort
		{
			get { return oP.IsSuperPort; }
			set { oP.IsSuperPort = value; }
		}

		/// <summary>
		/// Liefert die Information, wie der Super-Port heißt.
		/// </summary>
		[DNCategory(DNCategoryTyp.Configuration)]
		[System.ComponentModel.DefaultValue("port")]
		public string SuperId
		{
			// Shown as SuperId but stored in the port's SuperName. DefaultValue("port") only marks
			// that name as unchanged in the grid.
			get { return oP.SuperName; }
			set { oP.SuperName = value; }
		}

		/// <summary>
		/// Liefert den Namen des OutPorts.
		/// </summary>
		[DNCategory(DNCategoryTyp.Info)]
		public string Name
		{
			get { return oP.Name; }
		}
	}
}
