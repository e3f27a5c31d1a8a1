/*
 * Hosts the event log as a dock view that auto-hides at the bottom. It puts a LogList control,
 * filling the view and wired to the runtime message bus from the GUI core, into the view and
 * writes a verbose trace entry once set up.
 */
namespace SoltaNor.WinApp.Views
{
	///<summary>
	///  View mit dem Ereignis-Protokoll.
	///</summary>
	class ViewLog : AbstractAppView
	{
		/// <summary>Die ID des Panels.</summary>
		public const string ID = "View.Log";
		
		readonly LogList logList;
		
		/// <summary>
		/// Die ID des Panels.
		/// </summary>
		public override string ViewId
		{
			get { return ID; }
		}
		
		public ViewLog(GUICore core)
            : base(core, "View.Log", ViewPosition.BottomAutoHide)
        {
            Width = 200;
            Height = 300;
            Text = Properties.Resources.Log_Title;
            Icon = Properties.Resources.ico_Eventlog;

            logList = new LogList();
            logList.MessageBus = core.Runtime.MsgBus;
            logList.Dock = System.Windows.Forms.DockStyle.Fill;

            Controls.Add(logList);
            Core.CoreTrace.Verbose(730, "Ereignis-Protokoll initialisiert.");
        }
    }
}
