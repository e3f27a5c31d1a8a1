/*
 * Shows the caption, group and description of a node type given as a Type. The values come from
 * the type's NodeInfoAttribute when one is found, and otherwise from the Type itself. The labels
 * are built once in the constructor, and ShowNodeType only rewrites their text.
 */
namespace SoltaNor.WinApp.Views {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using SoltaNor.Core;
    using SoltaNor.WinApp.Properties;

    public class NodeTypeInfoPanel : UserControl {
        private IContainer components;
        private Label lblTypName;
        private Label lblTypDescription;
        private Label lblHeadLine;
        private Label lblTypGroup;

        public NodeTypeInfoPanel() {
            InitializeComponent();
        }

        public void ShowNodeType(Type nt) {
            var att = NodeInfoAttribute.FromNode(nt);
            // Both branches set all three labels, so the designer placeholders such as "<TypName>"
            // are always replaced.
            if (att != null) {
                this.lblTypName.Text = att.Caption;
                this.lblTypGroup.Text = att.Group;
                this.lblTypDescription.Text = att.Description;
            }
            else {
                // Without the attribute, the full type name is used as the caption, the group
                // reads "Standard" and the description is cleared.
                this.lblTypName.Text = nt.FullName;
                this.lblTypGroup.Text = "Standard";
                this.lblTypDescription.Text = "";
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.lblTypDescription = new Label();
            this.lblTypName = new Label();
            this.lblHeadLine = new Label();
            this.lblTypGroup = new Label();
            Label lblHead = new Label();
            Label lblTypCaption = new Label();
            GroupBox grpTypDescription = new GroupBox();
            Label lblGroupCaption = new Label();
            grpTypDescription.SuspendLayout();
            this.SuspendLayout();

            lblHead.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblHead.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblHead.Image = Resources.img_Node;
            lblHead.ImageAlign = ContentAlignment.MiddleLeft;
            lblHead.Location = new Point(9, 6);
            lblHead.Name = "lblHead";
            lblHead.Size = new Size(206, 23);
            lblHead.TabIndex = 0;
            lblHead.Text = "Knotentyp";
            lblHead.TextAlign = ContentAlignment.MiddleRight;

            lblTypCaption.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblTypCaption.Location = new Point(9, 37);
            lblTypCaption.Margin = new Padding(3, 2, 3, 0);
            lblTypCaption.Name = "label4";
            lblTypCaption.Size = new Size(32, 13);
            lblTypCaption.TabIndex = 4;
            lblTypCaption.Text = "Typ:";

            grpTypDescription.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grpTypDescription.Controls.Add(this.lblTypDescription);
            grpTypDescription.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            grpTypDescription.Location = new Point(3, 73);
            grpTypDescription.Name = "grpTypDescription";
            grpTypDescription.Size = new Size(218, 128);
            grpTypDescription.TabIndex = 12;
            grpTypDescription.TabStop = false;
            grpTypDescription.Text = "Beschreibung";

            this.lblTypDescription.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblTypDescription.AutoEllipsis = true;
            this.lblTypDescription.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblTypDescription.ForeColor = SystemColors.ControlDarkDark;
            this.lblTypDescription.Location = new Point(6, 18);
            this.lblTypDescription.Margin = new Padding(3, 2, 3, 0);
            this.lblTypDescription.Name = "lblTypDescription";
            this.lblTypDescription.Size = new Size(206, 103);
            this.lblTypDescription.TabIndex = 7;
            this.lblTypDescription.Text = "<Description Zeile 1>\r\n<Description Zeile 2>";

            lblGroupCaption.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblGroupCaption.Location = new Point(9, 52);
            lblGroupCaption.Margin = new Padding(3, 2, 3, 0);
            lblGroupCaption.Name = "label1";
            lblGroupCaption.Size = new Size(53, 13);
            lblGroupCaption.TabIndex = 14;
            lblGroupCaption.Text = "Gruppe:";

            this.lblTypName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblTypName.AutoEllipsis = true;
            this.lblTypName.Location = new Point(61, 37);
            this.lblTypName.Name = "lblTypName";
            this.lblTypName.Size = new Size(160, 13);
            this.lblTypName.TabIndex = 10;
            this.lblTypName.Text = "<TypName>";

            this.lblHeadLine.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblHeadLine.BackColor = SystemColors.GradientActiveCaption;
            this.lblHeadLine.Location = new Point(3, 30);
            this.lblHeadLine.Name = "lblHeadLine";
            this.lblHeadLine.Size = new Size(218, 1);
            this.lblHeadLine.TabIndex = 13;

            this.lblTypGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblTypGroup.AutoEllipsis = true;
            this.lblTypGroup.Location = new Point(61, 52);
            this.lblTypGroup.Name = "lblTypGroup";
            this.lblTypGroup.Size = new Size(160, 13);
            this.lblTypGroup.TabIndex = 15;
            this.lblTypGroup.Text = "<GroupName>";

            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.lblTypGroup);
            this.Controls.Add(lblGroupCaption);
            this.Controls.Add(this.lblHeadLine);
            this.Controls.Add(grpTypDescription);
            this.Controls.Add(this.lblTypName);
            this.Controls.Add(lblTypCaption);
            this.Controls.Add(lblHead);
            this.MinimumSize = new Size(110, 204);
            this.Name = "NodeTypeInfoPanel";
            this.Padding = new Padding(0, 6, 0, 6);
            this.Size = new Size(224, 204);
            grpTypDescription.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
