/*
 * Shows an output port's ID and name, the state and stream of the token read from the port, and
 * the port's data type. The labels are laid out once in InitializeComponent. ShowOutPort only
 * rewrites their texts from the given port, so it can be called again whenever another port is
 * selected.
 */
namespace SoltaNor.WinApp.Views {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using SoltaNor.Core;
    using SoltaNor.WinApp.Properties;

    public class OutPortInfoPanel : UserControl {
        private IContainer components;
        private Label lblPortName;
        private Label lblPortID;
        private Label lblStatus;
        private Label lblCompatibility;
        private Label lblHeadLine;
        private Label lblDataType;
        private Label lblStream;

        public OutPortInfoPanel() {
            InitializeComponent();
        }

        public void ShowOutPort(OutPort p) {
            this.lblPortName.Text = p.Name;
            this.lblPortID.Text = p.Id.ToString();

            // The token is read once and then used for the state, index and stream texts.
            Token t = p.ReadCopy;
           

            // Each of the three states maps to its own resource string for the status label.
            switch (t.State) {
                case TokenState.NotSet:
                    this.lblStatus.Text = Resources.Value_NotSet;
                    break;
                case TokenState.Valid:
                    this.lblStatus.Text = Resources.Value_Valid;
                    break;
                case TokenState.Invalid:
                    this.lblStatus.Text = Resources.Value_Invalid;
                    break;
            }


            // The index always comes first. For example, index 3 with a stream named "Main" gives
            // "3: Main", and with no stream the NoStream resource text follows "3: ".
            if(t.Stream != null) {
                    this.lblStream.Text = t.Index + ": " + t.Stream.Name;
                }
                else {
                    this.lblStream.Text = t.Index + ": " + Resources.OutPortInfoPanel_NoStream;
                }


            // A null SupportedType shows the NotCommitted resource text; otherwise DataTypeTools
            // builds the shown name.
            this.lblDataType.Text = (p.SupportedType == null) ? Resources.OutPortInfoPanel_NotCommitted : DataTypeTools.BuildTypeName(p.SupportedType);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.lblCompatibility = new Label();
            this.lblPortName = new Label();
            this.lblPortID = new Label();
            this.lblStatus = new Label();
            this.lblHeadLine = new Label();
            this.lblDataType = new Label();
            this.lblStream = new Label();
            Label lblHead = new Label();
            Label lblIdCaption = new Label();
            Label lblNameCaption = new Label();
            Label lblStatusCaption = new Label();
            GroupBox grpCompatibility = new GroupBox();
            Label lblDataTypeCaption = new Label();
            Label lblStreamCaption = new Label();
            grpCompatibility.SuspendLayout();
            this.SuspendLayout();

            lblHead.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblHead.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblHead.Image = Resources.img_OutPort;
            lblHead.ImageAlign = ContentAlignment.MiddleLeft;
            lblHead.Location = new Point(9, 6);
            lblHead.Name = "lblHead";
            lblHead.Size = new Size(206, 23);
            lblHead.TabIndex = 0;
            lblHead.Text = "Ausgang";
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

            lblStatusCaption.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblStatusCaption.Location = new Point(9, 67);
            lblStatusCaption.Margin = new Padding(3, 2, 3, 0);
            lblStatusCaption.Name = "label4";
            lblStatusCaption.Size = new Size(47, 14);
            lblStatusCaption.TabIndex = 4;
            lblStatusCaption.Text = "Status:";

            grpCompatibility.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grpCompatibility.Controls.Add(this.lblCompatibility);
            grpCompatibility.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            grpCompatibility.Location = new Point(3, 115);
            grpCompatibility.Name = "grpCompatibility";
            grpCompatibility.Size = new Size(218, 88);
            grpCompatibility.TabIndex = 12;
            grpCompatibility.TabStop = false;
            grpCompatibility.Text = "Kompatibilität";
            grpCompatibility.Visible = false;

            this.lblCompatibility.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblCompatibility.AutoEllipsis = true;
            this.lblCompatibility.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblCompatibility.ForeColor = SystemColors.ControlDarkDark;
            this.lblCompatibility.Location = new Point(6, 18);
            this.lblCompatibility.Margin = new Padding(3, 2, 3, 0);
            this.lblCompatibility.Name = "lblCompatibility";
            this.lblCompatibility.Size = new Size(206, 63);
            this.lblCompatibility.TabIndex = 7;
            this.lblCompatibility.Text = "<Description Zeile 1>\r\n<Description Zeile 2>";

            lblDataTypeCaption.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblDataTypeCaption.Location = new Point(9, 97);
            lblDataTypeCaption.Margin = new Padding(3, 2, 3, 0);
            lblDataTypeCaption.Name = "label5";
            lblDataTypeCaption.Size = new Size(62, 14);
            lblDataTypeCaption.TabIndex = 14;
            lblDataTypeCaption.Text = "Datentyp:";

            lblStreamCaption.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblStreamCaption.Location = new Point(9, 82);
            lblStreamCaption.Margin = new Padding(3, 2, 3, 0);
            lblStreamCaption.Name = "label3";
            lblStreamCaption.Size = new Size(62, 14);
            lblStreamCaption.TabIndex = 14;
            lblStreamCaption.Text = "Stream:";

            this.lblPortName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblPortName.AutoEllipsis = true;
            this.lblPortName.Location = new Point(71, 52);
            this.lblPortName.Name = "lblPortName";
            this.lblPortName.Size = new Size(150, 14);
            this.lblPortName.TabIndex = 8;
            this.lblPortName.Text = "<PortName>";

            this.lblPortID.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblPortID.AutoEllipsis = true;
            this.lblPortID.Location = new Point(71, 37);
            this.lblPortID.Name = "lblPortID";
            this.lblPortID.Size = new Size(150, 14);
            this.lblPortID.TabIndex = 9;
            this.lblPortID.Text = "<PortID>";

            this.lblStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblStatus.AutoEllipsis = true;
            this.lblStatus.Location = new Point(71, 67);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(150, 14);
            this.lblStatus.TabIndex = 10;
            this.lblStatus.Text = "<Status>";

            this.lblHeadLine.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblHeadLine.BackColor = SystemColors.GradientActiveCaption;
            this.lblHeadLine.Location = new Point(3, 30);
            this.lblHeadLine.Name = "lblHeadLine";
            this.lblHeadLine.Size = new Size(218, 1);
            this.lblHeadLine.TabIndex = 13;

            this.lblDataType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblDataType.AutoEllipsis = true;
            this.lblDataType.Location = new Point(71, 97);
            this.lblDataType.Name = "lblDataType";
            this.lblDataType.Size = new Size(150, 14);
            this.lblDataType.TabIndex = 15;
            this.lblDataType.Text = "<Datentyp>";

            this.lblStream.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblStream.AutoEllipsis = true;
            this.lblStream.Location = new Point(71, 82);
            this.lblStream.Name = "lblStream";
            this.lblStream.Size = new Size(150, 14);
            this.lblStream.TabIndex = 15;
            this.lblStream.Text = "<Stream>";

            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.lblStream);
            this.Controls.Add(lblStreamCaption);
            this.Controls.Add(this.lblDataType);
            this.Controls.Add(lblDataTypeCaption);
            this.Controls.Add(this.lblHeadLine);
            this.Controls.Add(grpCompatibility);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblPortID);
            this.Controls.Add(this.lblPortName);
            this.Controls.Add(lblStatusCaption);
            this.Controls.Add(lblNameCaption);
            this.Controls.Add(lblIdCaption);
            this.Controls.Add(lblHead);
            this.MinimumSize = new Size(110, 204);
            this.Name = "OutPortInfoPanel";
            this.Padding = new Padding(0, 6, 0, 6);
            this.Size = new Size(224, 204);
            grpCompatibility.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
