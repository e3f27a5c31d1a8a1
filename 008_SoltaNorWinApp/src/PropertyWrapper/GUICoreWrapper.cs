namespace SoltaNor.WinApp.PropertyWrapper
{
	/// <summary>
	/// Eine Hüllschicht für GUICore Properties.
	/// </summary>
	internal class GUICoreWrapper
	{
		private readonly GUICore core;

		/// <summary>
		/// Konstruktor für die Hüllschicht.
		/// </summary>
		/// <param name="core">GUICore.</param>
		public GUICoreWrapper(GUICore core)
		{
			// The core is kept by reference, not copied.
			this.core = core;
		}
	}
}
