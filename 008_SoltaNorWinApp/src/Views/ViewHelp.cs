using System.Windows.Forms;

namespace SoltaNor.WinApp.Views
{
    /// <summary>
    /// Zeigt Hilfe in einem HTML-View.
    /// </summary>
    class ViewHelp : AbstractAppView
    {
        /// <summary>Die ID des Panels.</summary>
        public const string ID = "View.Help";

        readonly HelpControl helpView;

        /// <summary>
        /// Die ID des Panels.
        /// </summary>
        public override string ViewId
        {
            get { return ID; }
        }

        public ViewHelp(GUICore core)
            : base(core, "View.Help", ViewPosition.Document)
        {
            Text = Properties.Resources.Help_Title;
            Icon = Properties.Resources.ico_Help;

            // The help control fills the whole document panel.
            helpView = new HelpControl(core);
            helpView.Dock = DockStyle.Fill;
            Controls.Add(helpView);
        }

        /// <summary>
        /// Zugriff auf das HelpControl.
        /// </summary>
        public HelpControl HelpView
        {
            get { return helpView; }
        }
    }
}
