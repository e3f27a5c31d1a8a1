/*
 * A view docked on the left that holds a CPUUsagePanel filling its whole area. The panel's Active
 * flag follows the view's visibility: it is set true in BeforeShow and false in AfterHide.
 */
namespace SoltaNor.WinApp.Views {
    using System.Windows.Forms;
    using SoltaNor.WinApp.Properties;

    internal class ViewPerformance : AbstractAppView {

        public const string ID = "View.Performance";

        private readonly CPUUsagePanel usagePanel;

        public override string ViewId {
            get { return ID; }
        }

        public ViewPerformance(GUICore core)
            : base(core, ID, ViewPosition.Left) {
            this.Width = 200;
            this.Height = 300;

            this.Text = Resources.Performance_Title;
            this.Icon = Resources.ico_Performance;
            this.usagePanel = new CPUUsagePanel();
            this.usagePanel.Dock = DockStyle.Fill;
            this.Controls.Add(this.usagePanel);
        }

        protected override void BeforeShow() {
            base.BeforeShow();
            // Runs after the base show handling, so the panel is activated just before the view
            // appears.
            this.usagePanel.Active = true;
        }

        protected override void AfterHide() {
            base.AfterHide();
            // Runs after the base hide handling, so the panel stays inactive while the view is
            // hidden.
            this.usagePanel.Active = false;
        }
    }
}
