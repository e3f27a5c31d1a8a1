using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Core;
using Message = SoltaNor.Core.Message;
using System.Diagnostics;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp.Views
{
	public partial class LogMessageDialog : Form
	{
		#region Attributes

		LogMessageWrapper msg;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes an instance.
		/// </summary>
		public LogMessageDialog()
		{
			InitializeComponent();
		}
		#endregion

		#region Event Handlers

		private void LogMessageDialog_Load(object sender, EventArgs e)
		{
		}

		void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the message to display in this dialog.
		/// </summary>
		internal LogMessageWrapper Message
		{
			get
			{
				return msg;
			}
			// Fills every control at once, so the value must not be null. The dialog is not
			// refreshed if the wrapped message changes later.
			set
			{
				msg = value;
				// TypIcon is null for trace types without a cached symbol, which leaves the
				// picture box empty.
				picSymbol.Image = msg.TypIcon;
				lblId.Text = msg.Id;
				// Enum.GetName returns null for a value TraceEventType does not define, and the
				// label then shows nothing.
				lblTyp.Text = Enum.GetName(typeof(TraceEventType), msg.Typ);
				lblSource.Text = msg.Source;
				// Only the time of day is shown, in 24-hour form, e.g. 14:05:09. The date is
				// dropped.
				lblTime.Text = msg.Time.ToString("HH:mm:ss");
				lblLocation.Text = msg.Location;
				txtText.Text = msg.Text;
				txtData.Text = msg.DataText;
			}
		}

		#endregion
	}

	#region LogMessageWrapper

	/// <summary>
	/// Eine Hilfsklasse, um die Präsentation von LogMessages zu optimieren.
	/// <br></br>Hält den Typ-Symbol-Cache.
	/// </summary>
	internal class LogMessageWrapper
	{
		#region Attributes

		static readonly Dictionary<TraceEventType, Bitmap> symbols;
		readonly Message msg;

		#endregion

		#region Constructors (1)

		/// <summary>
		/// Initializes a new instance of the <see cref="LogMessageWrapper"/> class.
		/// </summary>
		/// <param name="msg">The message.</param>
		public LogMessageWrapper(Message msg)
		{
			this.msg = msg;
		}

		/// <summary>
		/// Only Critical, Error, Warning, Information and Verbose get a symbol. Start, Stop,
		/// Suspend, Resume and Transfer find no entry. Icons are taken at 16x16 to match picSymbol.
		/// </summary>
		static LogMessageWrapper()
		{
			symbols = new Dictionary<TraceEventType, Bitmap>();
			symbols.Add(TraceEventType.Critical, new Icon(Resources.ico_Critical, 16, 16).ToBitmap());
			symbols.Add(TraceEventType.Error, new Icon(Resources.ico_Error, 16, 16).ToBitmap());
			symbols.Add(TraceEventType.Warning, new Icon(Resources.ico_Warning, 16, 16).ToBitmap());
			symbols.Add(TraceEventType.Information, new Icon(Resources.ico_Info, 16, 16).ToBitmap());
			symbols.Add(TraceEventType.Verbose, new Icon(Resources.ico_Verbose, 16, 16).ToBitmap());
		}

		#endregion

		#region Properties (10)

		/// <summary>
		/// Gets the type icon.
		/// </summary>
		/// <value>The type icon.</value>
		public Bitmap TypIcon
		{
			get
			{
				Bitmap result;
				symbols.TryGetValue(msg.Typ, out result);
				return result;
			}
		}

		/// <summary>
		/// Gets the message.
		/// </summary>
		/// <value>The message.</value>
		public Message Message
		{
			get { return msg; }
		}

		/// <summary>
		/// Gets the typ.
		/// </summary>
		/// <value>The typ.</value>
		public TraceEventType Typ
		{
			get { return msg.Typ; }
		}

		/// <summary>
		/// Gets the source.
		/// </summary>
		/// <value>The source.</value>
		public string Source
		{
			get { return msg.Source; }
		}

		/// <summary>
		/// Gets the time.
		/// </summary>
		/// <value>The time.</value>
		public DateTime Time
		{
			get { return msg.Time; }
		}

		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>The id.</value>
		public string Id
		{
			// An id of zero or below shows as empty. Other ids are padded to at least four digits,
			// e.g. 7 gives "0007" and 12345 stays "12345".
			get { return msg.Id <= 0 ? "" : msg.Id.ToString("0000"); }
		}

		/// <summary>
		/// Gets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text
		{
			// Bare line feeds are widened to Environment.NewLine so the multiline TextBox breaks
			// the lines.
			get { return msg.Text.Replace("\n", Environment.NewLine); }
		}

		/// <summary>
		/// Gets the location.
		/// </summary>
		/// <value>The location.</value>
		public string Location
		{
			get { return msg.Location; }
		}

		/// <summary>
		/// Gets the first text line.
		/// </summary>
		/// <value>The first text line.</value>
		public string FirstTextLine
		{
			get
			{
				// A text without a line feed, or starting with one (p == 0), is returned whole.
				// Otherwise "abc\ndef" gives "abc [...]".
				int p = msg.Text.IndexOf('\n');
				return p <= 0 ? msg.Text : msg.Text.Substring(0, p) + " [...]";
			}
		}

		/// <summary>
		/// Gets the data text.
		/// </summary>
		/// <value>The data text.</value>
		public string DataText
		{
			get
			{
				return "";
			}
		}

		#endregion
	}

	#endregion
}
