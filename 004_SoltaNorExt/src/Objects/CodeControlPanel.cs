using System;
using System.Drawing;
using System.Windows.Forms;

namespace SoltaNor.Ext.Objects {
    /// <summary>
    /// Bearbeitet Namen und Quelltext eines Code-Knotens; "Übernehmen" schreibt beides in den
    /// Knoten, der den Code damit neu kompiliert.
    /// </summary>
    public class CodeControlPanel : UserControl {
        private readonly TextBox txtName = new TextBox();
        private readonly TextBox txtCode = new TextBox();
        private readonly Button btnApply = new Button();
        private readonly TextBox txtError = new TextBox { Multiline = true, ReadOnly = true, Height = 60, Dock = DockStyle.Bottom, ScrollBars = ScrollBars.Vertical };
        private NCode node;

        public CodeControlPanel() {
            var lblName = new Label { Text = "Methode:", AutoSize = true, Dock = DockStyle.Left };
            var panelTop = new Panel { Dock = DockStyle.Top, Height = 22 };
            txtName.Dock = DockStyle.Fill;
            btnApply.Text = "Übernehmen";
            btnApply.Dock = DockStyle.Right;
            btnApply.Width = 80;
            btnApply.Click += btnApply_Click;
            panelTop.Controls.Add(txtName);
            panelTop.Controls.Add(lblName);
            panelTop.Controls.Add(btnApply);
            txtCode.Multiline = true;
            txtCode.AcceptsTab = true;
            txtCode.AcceptsReturn = true;
            txtCode.ScrollBars = ScrollBars.Both;
            txtCode.WordWrap = false;
            txtCode.Font = new Font(FontFamily.GenericMonospace, 9f);
            txtCode.Dock = DockStyle.Fill;
            Controls.Add(txtCode);
            Controls.Add(txtError);
            Controls.Add(panelTop);
            Size = new Size(300, 200);
            // NCode hands the panel over as it is (the selectors get Dock set by their nodes).
            Dock = DockStyle.Fill;
            Node = null;
        }

        /// <summary>
        /// Der bearbeitete Knoten; <c>null</c> leert und sperrt das Panel.
        /// </summary>
        public NCode Node {
            get { return node; }
            set {
                node = value;
                txtName.Text = node != null ? node.CodeName : "";
                txtCode.Text = node != null ? node.CodeSource : "";
                ShowCompileError();
                Enabled = node != null;
            }
        }

        private void btnApply_Click(Object sender, EventArgs e) {
            if (node == null)
                return;
            node.CodeName = txtName.Text;
            node.CodeSource = txtCode.Text;
            ShowCompileError();
        }

        /// <summary>
        /// Zeigt die Meldung des Compilers, falls der Code des Knotens nicht übersetzt werden konnte.
        /// </summary>
        private void ShowCompileError() {
            txtError.Text = node != null ? node.CompileError : "";
            txtError.Visible = !String.IsNullOrEmpty(txtError.Text);
        }
    }
}
