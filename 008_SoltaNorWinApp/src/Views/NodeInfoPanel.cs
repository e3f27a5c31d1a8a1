/*
 * Shows one node's ID, name and description, plus its type caption and type description, in labels
 * that InitializeComponent lays out once in the constructor. ShowNode only overwrites those label
 * texts, so it can be called again for each newly selected node without rebuilding the controls.
 */
namespace SoltaNor.WinApp.Views {
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using SoltaNor.Core;
    using SoltaNor.WinApp.Properties;

    public class NodeInfoPanel : UserControl {
        private IContainer components;
        private Label lblNodeName;
        private Label lblNodeID;
        private Label lblTypName;
        private Label lblNodeDescription;
        private Label lblTypDescription;
        private Label lblHeadLine;

        public NodeInfoPanel() {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces all five texts on every call, so nothing from an earlier node remains; a null n
        /// throws because each property is read without a check.
        /// </summary>
        public void ShowNode(INode n) {
            this.lblNodeID.Text = n.Id.ToString();
            this.lblNodeName.Text = n.Name;
            this.lblNodeDescription.Text = n.Description;

            this.lblTypName.Text = n.TypeCaption;
            this.lblTypDescription.Text = n.TypeDescription;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.lblNodeDescription = new Label();
            this.lblTypDescription = new Label();
            this.lblNodeName = new Label();
            this.lblNodeID = new Label();
            this.lblTypName = new Label();
            this.lblHeadLine = new Label();
            Label lblHead = new Label();
            Label lblIdCaption = new Label();
            Label lblNameCaption = new Label();
            Label lblTypCaption = new Label();
            GroupBox grpNodeDescription = new GroupBox();
            GroupBox grpTypDescription = new GroupBox();
            grpNodeDescription.SuspendLayout();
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
            lblHead.Text = "Knoten";
            lblHead.TextAlign = ContentAlignment.MiddleRight;

            lblIdCaption.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblIdCaption.Location = new Point(9, 37);
            lblIdCaption.Margin = new Padding(3, 2, 3, 0);
            lblIdCaption.Name = "label1";
            lblIdCaption.Size = new Size(24, 14);
            lblIdCaption.TabIndex = 1;
            lblIdCaption.Text = "ID:";

            lblNameCaption.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblNameCaption.Location = new Point(9, 52);
            lblNameCaption.Margin = new Padding(3, 2, 3, 0);
            lblNameCaption.Name = "label2";
            lblNameCaption.Size = new Size(43, 14);
            lblNameCaption.TabIndex = 2;
            lblNameCaption.Text = "Name:";

            lblTypCaption.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblTypCaption.Location = new Point(9, 131);
            lblTypCaption.Margin = new Padding(3, 2, 3, 0);
            lblTypCaption.Name = "label4";
            lblTypCaption.Size = new Size(32, 14);
            lblTypCaption.TabIndex = 4;
            lblTypCaption.Text = "Typ:";

            grpNodeDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grpNodeDescription.Controls.Add(this.lblNodeDescription);
            grpNodeDescription.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            grpNodeDescription.Location = new Point(3, 68);
            grpNodeDescription.Name = "grpNodeDescription";
            grpNodeDescription.Size = new Size(218, 54);
            grpNodeDescription.TabIndex = 11;
            grpNodeDescription.TabStop = false;
            grpNodeDescription.Text = "Beschreibung";

            this.lblNodeDescription.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblNodeDescription.AutoEllipsis = true;
            this.lblNodeDescription.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblNodeDescription.ForeColor = SystemColors.ControlDarkDark;
            this.lblNodeDescription.Location = new Point(6, 18);
            this.lblNodeDescription.Margin = new Padding(3, 2, 3, 0);
            this.lblNodeDescription.Name = "lblNodeDescription";
            this.lblNodeDescription.Size = new Size(206, 29);
            this.lblNodeDescription.TabIndex = 7;
            this.lblNodeDescription.Text = "<Description Zeile 1>\r\n<Description Zeile 2>";

            grpTypDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grpTypDescription.Controls.Add(this.lblTypDescription);
            grpTypDescription.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            grpTypDescription.Location = new Point(3, 147);
            grpTypDescription.Name = "grpTypDescription";
            grpTypDescription.Size = new Size(218, 54);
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
            this.lblTypDescription.Size = new Size(206, 29);
            this.lblTypDescription.TabIndex = 7;
            this.lblTypDescription.Text = "<Description Zeile 1>\r\n<Description Zeile 2>";

            this.lblNodeName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblNodeName.AutoEllipsis = true;
            this.lblNodeName.Location = new Point(58, 52);
            this.lblNodeName.Name = "lblNodeName";
            this.lblNodeName.Size = new Size(157, 14);
            this.lblNodeName.TabIndex = 8;
            this.lblNodeName.Text = "<Name>";

            this.lblNodeID.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblNodeID.AutoEllipsis = true;
            this.lblNodeID.Location = new Point(58, 37);
            this.lblNodeID.Name = "lblNodeID";
            this.lblNodeID.Size = new Size(163, 14);
            this.lblNodeID.TabIndex = 9;
            this.lblNodeID.Text = "<NodeID>";

            this.lblTypName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblTypName.AutoEllipsis = true;
            this.lblTypName.Location = new Point(58, 131);
            this.lblTypName.Name = "lblTypName";
            this.lblTypName.Size = new Size(163, 14);
            this.lblTypName.TabIndex = 10;
            this.lblTypName.Text = "<TypName>";

            this.lblHeadLine.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblHeadLine.BackColor = SystemColors.GradientActiveCaption;
            this.lblHeadLine.Location = new Point(3, 30);
            this.lblHeadLine.Name = "lblHeadLine";
            this.lblHeadLine.Size = new Size(218, 1);
            this.lblHeadLine.TabIndex = 13;

            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.lblHeadLine);
            this.Controls.Add(grpTypDescription);
            this.Controls.Add(grpNodeDescription);
            this.Controls.Add(this.lblTypName);
            this.Controls.Add(this.lblNodeID);
            this.Controls.Add(this.lblNodeName);
            this.Controls.Add(lblTypCaption);
            this.Controls.Add(lblNameCaption);
            this.Controls.Add(lblIdCaption);
            this.Controls.Add(lblHead);
            this.MinimumSize = new Size(110, 204);
            this.Name = "NodeInfoPanel";
            this.Padding = new Padding(0, 6, 0, 6);
            this.Size = new Size(224, 204);
            grpNodeDescription.ResumeLayout(false);
            grpTypDescription.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
