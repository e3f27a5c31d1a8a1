/*
 * Lets the user choose a folder path by typing it or by using a folder dialog, and sends each edit
 * to the attached directory extension as a DirectoryInfo. On attach, the text box is filled from
 * the extension's current value. After that, every text change is parsed and forwarded, including
 * a change made by the dialog. The extension receives null when the text is not a usable path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security;
using System.Windows.Forms;
using SoltaNor.Ext.Cockpit;
using SoltaNor.Model;

namespace SoltaNor.Lib.Cockpit {
    public class DirectoryControl : BaseCockpitControl {
        private IContainer components;
        private TextBox txtPath;
        private Button btnBrowse;

        public DirectoryControl() {
            InitializeComponent();
        }

        private DirectoryCockpitExtension DirectoryExt {
            get { return Extension as DirectoryCockpitExtension; }
        }

        protected override void OnCockpitExtensionAttaching() {
            base.OnCockpitExtensionAttaching();

            if (DirectoryExt == null)
                return;

            // A null extension value is shown as an empty box.
            Value = DirectoryExt.Value != null ? DirectoryExt.Value.FullName : "";
        }

        public string Value {
            get { return txtPath.Text; }
            set { txtPath.Text = value; }
        }

        private void txtPath_TextChanged(object sender, EventArgs e) {
            // Stays null when any of the caught exceptions is thrown, so the extension receives
            // null in that case. For example, an empty string makes the DirectoryInfo constructor
            // throw ArgumentException.
            DirectoryInfo file = null;
            try {
                file = new DirectoryInfo(Value);
            }
            catch (ArgumentException) {
            }
            catch (NotSupportedException) {
            }
            catch (SecurityException ex) {
                Extension.Node.TraceWarning(0, "Zugriff verweigert.", ex);
            }
            catch (PathTooLongException ex) {
                Extension.Node.TraceWarning(0, "Pfad zu lang.", ex);
            }
            DirectoryExt.UpdateValue(file);
        }

        /// <summary>
        /// A single dialog instance is created with the control and reused on every browse click.
        /// </summary>
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        private void btnBrowse_Click(object sender, EventArgs e) {
            // Opens the dialog at the typed path. On OK, the new text raises TextChanged, which
            // forwards it to the extension; Cancel changes nothing.
            dialog.SelectedPath = Value;
            if (dialog.ShowDialog(ParentForm) == DialogResult.OK)
                txtPath.Text = dialog.SelectedPath;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            txtPath = new TextBox();
            btnBrowse = new Button();
            SuspendLayout();
            // 
            // txtPath
            // 
            txtPath.Dock = DockStyle.Fill;
            txtPath.Location = new Point(16, 24);
            txtPath.Name = "txtPath";
            txtPath.Size = new Size(184, 20);
            txtPath.TabIndex = 4;
            txtPath.TextChanged += txtPath_TextChanged;
            // 
            // btnBrowse
            // 
            btnBrowse.Dock = DockStyle.Right;
            btnBrowse.Location = new Point(200, 24);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new Size(24, 20);
            btnBrowse.TabIndex = 5;
            btnBrowse.Text = "...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += btnBrowse_Click;
            // 
            // DirectoryControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(txtPath);
            Controls.Add(btnBrowse);
            Name = "DirectoryControl";
            Size = new Size(224, 44);
            Controls.SetChildIndex(btnBrowse, 0);
            Controls.SetChildIndex(txtPath, 0);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
