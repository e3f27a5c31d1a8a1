/*
 * Top-level help window that restores its position, size and window state from a property storage
 * when opened and writes them back when closing. The embedded HelpControl gets no core and so
 * reads its configuration on its own.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using SoltaNor.Persistence;

namespace SoltaNor.WinApp {
	/// <summary>Formular für die Anzeige der Hilfe.</summary>
	public class HelpForm : Form {
		
		private readonly IPropertyStorage ps;
		
		private System.ComponentModel.IContainer components;
		private HelpControl helpView;
		
		public HelpForm(IPropertyStorage ps) {
			this.ps = ps;
			InitializeComponent();
			// The start position must be Manual, otherwise the stored Location would be ignored.
			StartPosition = FormStartPosition.Manual;
			Location = new Point(
			    ps.ReadPropertyAsInt32("HelpForm_X", 100),
			    ps.ReadPropertyAsInt32("HelpForm_Y", 100));
			ClientSize = new Size(
			    ps.ReadPropertyAsInt32("HelpForm_Width", 640),
			    ps.ReadPropertyAsInt32("HelpForm_Height", 400));
			WindowState = ps.ReadPropertyAsEnum<FormWindowState>("HelpForm_WindowState", System.Windows.Forms.FormWindowState.Normal);
		}
		
		#region Ereignisse
		
		void HelpForm_FormClosing(object sender, FormClosingEventArgs e) {
			// Status sichern
			if (WindowState != FormWindowState.Minimized) {
				ps.WritePropertyEnum("HelpForm_WindowState", WindowState);
			}
			// Size and position are saved only in Normal state, so closing while maximized keeps
			// the last normal bounds for restoring.
			if (WindowState == FormWindowState.Normal) {
				ps.WriteProperty("HelpForm_Width", ClientSize.Width);
				ps.WriteProperty("HelpForm_Height", ClientSize.Height);
				ps.WriteProperty("HelpForm_X", Location.X);
				ps.WriteProperty("HelpForm_Y", Location.Y);
			}
		}
		
		#endregion
		
		#region Automatisch erzeugter Code des Designers für Visual C#
		
		/// <summary>Disposes resources used by this form.</summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpForm));
			this.helpView = new SoltaNor.WinApp.HelpControl(null);
			this.SuspendLayout();
			// 
			// helpView
			// 
			this.helpView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpView.Location = new System.Drawing.Point(0, 0);
			this.helpView.Name = "helpView";
			this.helpView.Size = new System.Drawing.Size(640, 400);
			this.helpView.TabIndex = 0;
			// 
			// HelpForm
			// 
			this.ClientSize = new System.Drawing.Size(640, 400);
			this.Controls.Add(this.helpView);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(100, 100);
			this.Name = "HelpForm";
			this.Text = "SoltaNors - Hilfe";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HelpForm_FormClosing);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
