using System;
using System.Diagnostics;


namespace SoltaNor.Shell
{
	/// <summary>
	/// Protokolliert Nachrichten, die das Verhalten der Shell beschreiben.
	/// </summary>
	public static class ShellTrace
	{
		private static readonly TraceSource traceSource;


		/// <summary>
		/// Initialisiert die Trace-Instanz.
		/// </summary>
		static ShellTrace()
		{
			// The name "Shell" is the key under which listeners and switch levels for this source
			// are configured.
			traceSource = new TraceSource("Shell");

			// Attaching in the static constructor means every message, including the very first
			// one, reaches the message bus.
			SoltaNor.Core.MessageBus.DefaultInstance.AtachToTraceSource(traceSource);
		}


		/// <summary>
		/// Ruft die <see cref="TraceSource"/> ab.
		/// </summary>
		public static TraceSource TraceSource
		{
			get { return traceSource; }
		}


		/// <summary>
		/// Schreibt in die Trace-Daten eine Fehlernachricht.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="text">Ein Text mit weitergehenden Informationen.</param>
		public static void Error(int id, string text)
		{
			traceSource.TraceEvent(TraceEventType.Error, id, text);
		}

		/// <summary>
		/// Schreibt in die Trace-Daten eine Fehlernachricht.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="format">Eine Formatangabe für den Fehlertext.</param>
		/// <param name="args">Die Argumente für den Fehlertext.</param>
		public static void Error(int id, string format, params object[] args)
		{
			// The format is applied by TraceEvent, so braces in format must follow String.Format
			// rules and match args.
			traceSource.TraceEvent(TraceEventType.Error, id, format, args);
		}

		/// <summary>
		/// Schreibt in die Trace-Daten eine Fehlernachricht.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="text">Ein Text mit weitergehenden Informationen.</param>
		/// <param name="e">Ein Ausnahmefehler.</param>
		public static void Error(int id, string text, Exception e)
		{
			// The exception's ToString output follows the text on a new line, so its type, message
			// and stack trace land in one event.
			traceSource.TraceEvent(TraceEventType.Error, id, String.Format("{0}\n{1}", text, e));
		}


		/// <summary>
		/// Schreibt in die Trace-Daten eine Warnung.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="text">Ein Text mit weitergehenden Informationen.</param>
		public static void Warning(int id, string text)
		{
			traceSource.TraceEvent(TraceEventType.Warning, id, text);
		}

		/// <summary>
		/// Schreibt in die Trace-Daten eine Warnung.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="format">Eine Formatangabe für den Text der Warnung.</param>
		/// <param name="args">Die Argumente für den Text der Warnung.</param>
		public static void Warning(int id, string format, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Warning, id, format, args);
		}

		/// <summary>
		/// Schreibt in die Trace-Daten eine Warnung.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="text">Ein Text mit weitergehenden Informationen.</param>
		/// <param name="e">Ein Ausnahmefehler.</param>
		public static void Warning(int id, string text, Exception e)
		{
			// Like the error variant, the text and the exception share one event separated by a
			// newline.
			traceSource.TraceEvent(TraceEventType.Warning, id, String.Format("{0}\n{1}", text, e));
		}


		/// <summary>
		/// Schreibt in die Trace-Daten eine Information.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="text">Ein Text mit weitergehenden Informationen.</param>
		public static void Info(int id, string text)
		{
			traceSource.TraceEvent(TraceEventType.Information, id, text);
		}

		/// <summary>
		/// Schreibt in die Trace-Daten eine Information.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="format">Eine Formatangabe für den Text der Information.</param>
		/// <param name="args">Die Argumente für den Text der Information.</param>
		public static void Info(int id, string format, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Information, id, format, args);
		}


		/// <summary>
		/// Schreibt in die Trace-Daten eine detaillierte Information.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="text">Ein Text mit weitergehenden Informationen.</param>
		public static void Verbose(int id, string text)
		{
			traceSource.TraceEvent(TraceEventType.Verbose, id, text);
		}

		/// <summary>
		/// Schreibt in die Trace-Daten eine detaillierte Information.
		/// </summary>
		/// <param name="id">Ereignis-ID.</param>
		/// <param name="format">Eine Formatangabe für den Text der detaillierten Information.</param>
		/// <param name="args">Die Argumente für den Text der detaillierten Information.</param>
		public static void Verbose(int id, string format, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Verbose, id, format, args);
		}

		/// <summary>
		/// Schreibt in die Trace-Daten eine detaillierte Information.
		/// </summary>
		/// <param name="text">Ein Text mit weitergehenden Informationen.</param>
		public static void Verbose(string text)
		{
			// A text containing braces is passed through unformatted, since this overload takes no
			// arguments.
			traceSource.TraceEvent(TraceEventType.Verbose, 0, text);
		}

		/// <summary>
		/// Schreibt in die Trace-Daten eine detaillierte Information.
		/// </summary>
		/// <param name="format">Eine Formatangabe für den Text der detaillierten Information.</param>
		/// <param name="args">Die Argumente für den Text der detaillierten Information.</param>
		public static void Verbose(string format, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Verbose, 0, format, args);
		}
	}
}
