/*
 * Builds a two-column table under a bold heading that spans both columns: bold captions on the
 * left, value labels on the right. ShowInPort fills the five value labels from an input port. The
 * labels are created once and overwritten on each call, with "-" for a missing value or
 * connection.
 */
namespace SoltaNor.WinApp.Views {
    using System.Drawing;
    using System.Windows.Forms;
    using SoltaNor.Core;
    using SoltaNor.WinApp.Properties;

    /// <summary>
    /// Zeigt Name, Status, Wert, Datentyp und Verbindung eines Eingangs, wie OutPortInfoPanel
    /// die eines Ausgangs.
    /// </summary>
    public class InPortInfoPanel : UserControl {
        private readonly Label lblPortName = new Label();
        private readonly Label lblStatus = new Label();
        private readonly Label lblValue = new Label();
        private readonly Label lblDataType = new Label();
        private readonly Label lblConnection = new Label();

        public InPortInfoPanel() {
            // The first column sizes itself to the widest caption; the second takes the remaining
            // width.
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            var head = new Label {
                Text = "Eingang", Image = Resources.img_InPort, ImageAlign = ContentAlignment.MiddleLeft,
                TextAlign = ContentAlignment.MiddleRight, Dock = DockStyle.Fill,
                Font = new Font(Font, FontStyle.Bold)
            };
            table.Controls.Add(head, 0, 0);
            table.SetColumnSpan(head, 2);
            AddRow(table, "Name:", lblPortName);
            AddRow(table, "Status:", lblStatus);
            AddRow(table, "Wert:", lblValue);
            AddRow(table, "Datentyp:", lblDataType);
            AddRow(table, "Verbunden mit:", lblConnection);
            Controls.Add(table);
        }

        /// <summary>
        /// With ColumnCount 2 the table places each added control in the next free cell. Adding the
        /// caption and then the value therefore puts each pair on its own row, below the spanning
        /// heading.
        /// </summary>
        private static void AddRow(TableLayoutPanel table, string caption, Label value) {
            table.Controls.Add(new Label { Text = caption, AutoSize = true, Font = new Font(table.Font, FontStyle.Bold) });
            value.AutoSize = true;
            table.Controls.Add(value);
        }

        public void ShowInPort(InPort p) {
            lblPortName.Text = p.Name;
            Token t = p.CurrentToken;
            // A port without a token counts as NotSet.
            switch (t == null ? TokenState.NotSet : t.State) {
                case TokenState.NotSet:
                    lblStatus.Text = Resources.Value_NotSet;
                    break;
                case TokenState.Valid:
                    lblStatus.Text = Resources.Value_Valid;
                    break;
                case TokenState.Invalid:
                    lblStatus.Text = Resources.Value_Invalid;
                    break;
            }
            // Both a missing token and a token with a null value are shown as "-".
            lblValue.Text = t == null || t.Value == null ? "-" : t.Value.ToString();
            // A null SupportedDataType is shown with the text resource of OutPortInfoPanel.
            lblDataType.Text = p.SupportedDataType == null ? Resources.OutPortInfoPanel_NotCommitted : DataTypeTools.BuildTypeName(p.SupportedDataType);
            OutPort op = p.ConnectedOutPort;
            // Shown as node name and port name, e.g. output "Out" of node "Adder" appears as
            // "Adder.Out".
            lblConnection.Text = op == null ? "-" : op.Parent.Name + "." + op.Name;
        }
    }
}
