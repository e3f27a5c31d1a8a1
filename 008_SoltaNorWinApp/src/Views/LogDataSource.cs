/*
 * Keeps every log message from a MessageBus and exposes a filtered subset as a bindable list. Each
 * message is wrapped and stored in allMessageWrappers, and it is added to the visible list only if
 * its TraceEventType is enabled in filter, switching to SyncControl's thread when called from
 * another thread. AdjustFilter rebuilds the visible list from the stored wrappers.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using SoltaNor.Core;
using Message = SoltaNor.Core.Message;

namespace SoltaNor.WinApp.Views
{
	class LogDataSource : BindingList<LogMessageWrapper>
	{
		public Control SyncControl { get; set; }
		
		private MessageBus msgbus;
		private readonly List<LogMessageWrapper> allMessageWrappers = new List<LogMessageWrapper>();
		private readonly Dictionary<TraceEventType, bool> filter = new Dictionary<TraceEventType, bool>();
		
		public LogDataSource()
		{
			AllowEdit = false;
			AllowNew = false;
			foreach (TraceEventType t in Enum.GetValues(typeof(TraceEventType)))
			{
				// Every enum value starts enabled, so looking up any message type in filter never
				// misses.
				filter[t] = true;
			}
		}
		
		public void AdjustFilter(IDictionary<TraceEventType, bool> adjustment)
		{
			foreach (KeyValuePair<TraceEventType, bool> t in adjustment)
			{
				// Only the listed types change; the others keep their current setting.
				filter[t.Key] = t.Value;
			}
			ClearItems();
			lock (allMessageWrappers)
			{
				foreach (LogMessageWrapper m in allMessageWrappers)
				{
					if (filter[m.Typ])
					{
						Add(m);
					}
				}
			}
		}
		
		public new void Clear()
		{
			base.Clear();
			allMessageWrappers.Clear();
		}
		
		private void AddMessage(Message msg)
		{
			LogMessageWrapper i = new LogMessageWrapper(msg);
			lock (allMessageWrappers)
			{
				allMessageWrappers.Add(i);
			}
			if (filter[msg.Typ])
			{
				// An InvalidOperationException while adding is ignored; the message is still kept
				// in allMessageWrappers for later rebuilds.
				try
				{
					if (SyncControl != null && SyncControl.InvokeRequired)
					{
						SyncControl.Invoke(new Action<LogMessageWrapper>(base.Add), i);
					}
					else
					{
						Add(i);
					}
				}
				catch (InvalidOperationException)
				{
					
				}
			}
		}
		
		public MessageBus MessageBus
		{
			get { return msgbus; }
			set
			{
				if (msgbus != null)
				{
					msgbus.Message -= MsgbusMessage;
				}
				Clear();
				msgbus = value;
				if (msgbus != null)
				{
					// Messages the bus stored before this source was attached are replayed first;
					// the bus then stops keeping history, and later messages arrive through
					// MsgbusMessage.
					foreach (Message m in msgbus.History)
					{
						AddMessage(m);
					}
					msgbus.StoreHistory = false;
					msgbus.ClearHistory();
					msgbus.Message += MsgbusMessage;
				}
			}
		}
		
		void MsgbusMessage(Message msg)
		{
			AddMessage(msg);
		}
	}
}
