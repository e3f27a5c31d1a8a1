/*
 * Mirrors an InPort's token into a field of the port's parent. After attaching to an InPort, it
 * listens to CurrentTokenChanged and writes each valid token value into the given field by
 * reflection. Detaching removes the listener, and nothing is persisted.
 */
using System;
using System.Reflection;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
	internal class FieldInPortExt : IExtension<IPort>, IStorable
	{
		#region Öffentliche Felder

		public const string EXT_ID = "DNCore:FieldInPort";

		#endregion Öffentliche Felder

		#region Private Felder

		private readonly FieldInfo field;
		private InPort port;

		#endregion Private Felder

		#region Konstruktoren

		public FieldInPortExt(FieldInfo field)
		{
			this.field = field;
		}

		#endregion Konstruktoren

		#region Private Methoden

		private void Port_CurrentTokenUpdate(object sender, EventArgs e)
		{
			Token token = port.CurrentToken;
			// Tokens in any other state leave the field at its last valid value. A value the
			// field's type can't hold makes SetValue throw ArgumentException.
			if (token.State == TokenState.Valid)
				field.SetValue(port.Parent, port.CurrentToken.Value);
		}

		#endregion Private Methoden

		#region IExtension-Member

		public string Id
		{
			get { return EXT_ID; }
		}

		public void AfterAttaching(IPort g)
		{
			if (g is InPort)
			{
				port = (InPort)g;
				port.CurrentTokenChanged += Port_CurrentTokenUpdate;
			}
		}

		public void AfterDetaching(IPort p)
		{
			if (p == port)
			{
				// Unsubscribe before port is cleared, because the handler reads port.
				port.CurrentTokenChanged -= Port_CurrentTokenUpdate;
				port = null;
			}
		}

		#endregion IExtension-Member

		#region IStorable-Member

		public void OnStore(IPropertyWriter pw)
		{
		}

		public void OnRestore(IPropertyReader pr)
		{
		}

		public void AfterRestoring()
		{
		}

		public bool IsUsingStorage
		{
			get { return false; }
		}

		#endregion IStorable-Member
	}
}
