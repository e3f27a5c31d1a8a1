/*
 * A cockpit control that edits a FileCockpitExtension's file as a path in a text box with a browse
 * button. On attaching it copies the extension's four dialog settings into its properties.
 * ValueChanged handlers keep them in step and are removed again in OnCockpitExtensionRemoving. The
 * path reaches the extension only through txtPath's TextChanged, whether typed, set through Value
 * or chosen in the dialog. That handler turns the text into a FileInfo, or null when the path is
 * rejected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security;
using System.Windows.Forms;
using SoltaNor.Ext.Cockpit;

namespace SoltaNor.Lib.Cockpit {
    public class FileControl : BaseCockpitControl {
        private IContainer components;
        private TextBox txtPath;
        private Button btnBrowse;

        public FileControl() {
            InitializeComponent();
        }

        private FileCockpitExtension FileExt {
            get { return Extension as FileCockpitExtension; }
        }

        protected override void OnCockpitExtensionAttaching() {
            base.OnCockpitExtensionAttaching();

            if (FileExt == null)
                return;

            BrowseType = FileExt.BrowseType.Value;
            Filter = FileExt.Filter.Value;
            DefaultExt = FileExt.DefaultExt.Value;
            Title = FileExt.Title.Value;
            FileExt.BrowseType.ValueChanged += DialogSetting_ValueChanged;
            FileExt.Filter.ValueChanged += DialogSetting_ValueChanged;
            FileExt.DefaultExt.ValueChanged += DialogSetting_ValueChanged;
            FileExt.Title.ValueChanged += DialogSetting_ValueChanged;
            // As in DirectoryControl, setting the text sends the value back through TextChanged.
            Value = FileExt.Value != null ? FileExt.Value.FullName : "";
        }

        protected override void OnCockpitExtensionRemoving() {
            if (FileExt != null) {
                FileExt.BrowseType.ValueChanged -= DialogSetting_ValueChanged;
                FileExt.Filter.ValueChanged -= DialogSetting_ValueChanged;
                FileExt.DefaultExt.ValueChanged -= DialogSetting_ValueChanged;
                FileExt.Title.ValueChanged -= DialogSetting_ValueChanged;
            }
            base.OnCockpitExtensionRemoving();
        }

        /// <summary>
        /// Any one of the four settings changing reloads all four, so one handler serves every
        /// subscription.
        /// </summary>
        void DialogSetting_ValueChanged(object sender, EventArgs e) {
            BrowseType = FileExt.BrowseType.Value;
            Filter = FileExt.Filter.Value;
            DefaultExt = FileExt.DefaultExt.Value;
            Title = FileExt.Title.Value;
        }

        /// <summary>
        /// The dialog settings are read only when the browse dialog opens, so changes apply on the
        /// next click.
        /// </summary>
        public FileBrowseType BrowseType { get; set; }

        public string Filter { get; set; }

        public string DefaultExt { get; set; }

        public string Title { get; set; }

        public string Value {
            get { return txtPath.Text; }
            set { txtPath.Text = value; }
        }

        /// <summary>
        /// As in DirectoryControl: a path FileInfo rejects passes null on; access and length
        /// failures are traced.
        /// </summary>
        private void txtPath_TextChanged(object sender, EventArgs e) {
            // ArgumentException and NotSupportedException are swallowed without a trace, so
            // malformed text simply passes null on.
            FileInfo file = null;
            try {
                file = new FileInfo(Value);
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
            if (FileExt != null)
                FileExt.UpdateValue(file);
        }

        /// <summary>
        /// Opens an open or save dialog with the extension's settings at the typed path. A confirmed
        /// choice is written to txtPath, so it reaches the extension through TextChanged.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e) {
            // The cast gives both branches of the conditional the common type FileDialog.
            using (FileDialog dialog = BrowseType == FileBrowseType.Save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog()) {
                dialog.Filter = Filter;
                dialog.DefaultExt = DefaultExt;
                dialog.Title = Title;
                // The dialog starts at the path currently in the box.
                dialog.FileName = Value;
                // Cancelling leaves the text, and with it the extension's value, unchanged.
                if (dialog.ShowDialog(ParentForm) == DialogResult.OK)
                    txtPath.Text = dialog.FileName;
            }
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
            // FileControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(txtPath);
            Controls.Add(btnBrowse);
            Name = "FileControl";
            Size = new Size(224, 44);
            Controls.SetChildIndex(btnBrowse, 0);
            Controls.SetChildIndex(txtPath, 0);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
