/*
 * Binds a LogDataSource to a read-only grid with four declared columns. A toolbar offers toggle
 * buttons that adjust the source's filter per TraceEventType, plus buttons to clear, save as XML
 * or copy as RTF. The MessageBus property is passed straight to the data source. Double-clicking a
 * row opens its message in a modal LogMessageDialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using SoltaNor.Core;

namespace SoltaNor.WinApp.Views
{
	/// <summary>
	/// Liste der Meldungen eines MessageBus. Die Meldungsarten lassen sich ausblenden; ein
	/// Doppelklick öffnet die Meldung im LogMessageDialog. Die Liste kann als XML gespeichert
	/// und als RTF kopiert werden.
	/// </summary>
	class LogList : UserControl
	{
		private readonly LogDataSource dataSource = new LogDataSource();
		private readonly DataGridView grid = new DataGridView();

		public LogList()
		{
			dataSource.SyncControl = this;

			var tools = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
			// Critical and Error share one button, so toggling it shows or hides both.
			AddFilter(tools, "Fehler", TraceEventType.Critical, TraceEventType.Error);
			AddFilter(tools, "Warnungen", TraceEventType.Warning);
			AddFilter(tools, "Informationen", TraceEventType.Information);
			AddFilter(tools, "Ausführlich", TraceEventType.Verbose);
			tools.Items.Add(new ToolStripSeparator());
			tools.Items.Add(new ToolStripButton("Leeren", null, (s, e) => dataSource.Clear()));
			tools.Items.Add(new ToolStripButton("Speichern...", null, (s, e) => SaveAsXml()));
			tools.Items.Add(new ToolStripButton("Kopieren", null, (s, e) => CopyAsRtf()));

			grid.Dock = DockStyle.Fill;
			// Only the declared columns appear, each bound by its DataPropertyName.
			grid.AutoGenerateColumns = false;
			grid.ReadOnly = true;
			grid.AllowUserToAddRows = false;
			grid.RowHeadersVisible = false;
			grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			grid.Columns.Add(new DataGridViewImageColumn { DataPropertyName = "TypIcon", Width = 24 });
			// Only hours, minutes and seconds are shown, no date.
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Time", HeaderText = "Zeit", Width = 70, DefaultCellStyle = { Format = "HH:mm:ss" } });
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Source", HeaderText = "Quelle", Width = 100 });
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "FirstTextLine", HeaderText = "Meldung", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
			grid.DataSource = dataSource;
			grid.CellDoubleClick += grid_CellDoubleClick;

			Controls.Add(grid);
			Controls.Add(tools);
		}

		/// <summary>
		/// Der MessageBus, dessen Meldungen die Liste zeigt.
		/// </summary>
		public MessageBus MessageBus
		{
			get { return dataSource.MessageBus; }
			set { dataSource.MessageBus = value; }
		}

		private void AddFilter(ToolStrip tools, string text, params TraceEventType[] types)
		{
			var button = new ToolStripButton(text) { CheckOnClick = true, Checked = true };
			// Each change sends only this button's types, mapped to its new checked state;
			// unchecking Fehler, for example, sends Critical and Error as false.
			button.CheckedChanged += (s, e) =>
			{
				var adjustment = new Dictionary<TraceEventType, bool>();
				foreach (TraceEventType t in types)
					adjustment[t] = button.Checked;
				dataSource.AdjustFilter(adjustment);
			};
			tools.Items.Add(button);
		}

		private void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A double-click on the header row gives RowIndex -1 and is ignored.
			if (e.RowIndex < 0) return;
			using (var dlg = new LogMessageDialog())
			{
				dlg.Message = dataSource[e.RowIndex];
				dlg.ShowDialog(this);
			}
		}

		private void SaveAsXml()
		{
			using (var dlg = new SaveFileDialog { Filter = "XML (*.xml)|*.xml" })
			{
				// Cancelling writes no file.
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				var formatter = new XmlMessageFormatter(dlg.FileName);
				// Writes the messages in the order the data source enumerates them, then closes
				// the formatter to finish the file.
				foreach (LogMessageWrapper m in dataSource)
					formatter.WriteMessage(m.Message);
				formatter.Close();
			}
		}

		private void CopyAsRtf()
		{
			var formatter = new RtfMessageFormater();
			foreach (LogMessageWrapper m in dataSource)
				formatter.AppendMessage(m.Message);
			Clipboard.SetText(formatter.Rtf, TextDataFormat.Rtf);
		}
	}
}
