using System.Windows.Forms;
using de.torriren.shell;

namespace SoltaNor.WinApp.Views
{
	/// <summary>
	/// Ansicht der Befehlszeile: zeigt die Core Shell, die als Asset des GUI Core vorliegt.
	/// </summary>
	class ViewShell : AbstractAppView
	{
		public const string ID = "View.Shell";

		public override string ViewId
		{
			get { return ID; }
		}

		public ViewShell(GUICore core)
			: base(core, ID, ViewPosition.BottomAutoHide)
		{
			Width = 400;
			Height = 250;
			Text = Properties.Resources.Shell_Title;
			var shell = (GraphicalShell)core.Assets[APDevelopmentEnvironment.APP_CORE_SHELL_ASSET];
			shell.Dock = DockStyle.Fill;
			Controls.Add(shell);
		}
	}
}
