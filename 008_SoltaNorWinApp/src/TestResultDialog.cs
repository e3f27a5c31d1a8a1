/*
 * Shows one test event in a read-only text box with a close button. The text lists the test, node
 * type, kind and message. An exception, when present, is appended through its ToString, which
 * includes its type and stack trace.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SoltaNor.WinApp
{
	/// <summary>
	/// Zeigt eine Meldung des Prüfstands: Test, Knotentyp, Art, Text und die Ausnahme.
	/// </summary>
	internal class TestResultDialog : Form
	{
		public TestResultDialog(TestForm.EventItem item)
		{
			Text = item.TestName;
			ClientSize = new Size(520, 360);
			StartPosition = FormStartPosition.CenterParent;
			var txt = new TextBox
			{
				Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both,
				Text = "Test: " + item.TestName + "\r\nKnotentyp: " + item.NodeType + "\r\nArt: " + item.Typ
					+ "\r\n\r\n" + item.Message
					+ (item.Exception != null ? "\r\n\r\n" + item.Exception : "")
			};
			var btnClose = new Button { Text = "Schließen", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
			Controls.Add(txt);
			Controls.Add(btnClose);
			// The button's DialogResult closes the modal dialog, and AcceptButton lets Enter do
			// the same.
			AcceptButton = btnClose;
		}
	}
}
