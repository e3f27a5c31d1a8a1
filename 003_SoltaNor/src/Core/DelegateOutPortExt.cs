/*
 * Lets a node push tokens out through a delegate field of its own. When attached to an OutPort,
 * the extension writes a handler into the given field on the port's parent, and each call of that
 * handler forwards the token to the port's UpdateToken. It stores nothing, so the field is filled
 * only on attaching.
 */
using System.Reflection;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
	internal class DelegateOutPortExt : IExtension<IPort>, IStorable
	{
		#region Öffentliche Felder

		public const string EXT_ID = "DNCore:DelegateOutPort";

		#endregion Öffentliche Felder

		#region Private Felder

		private readonly FieldInfo delegateField;
		private OutPort port;

		#endregion Private Felder

		#region Konstruktoren

		public DelegateOutPortExt(FieldInfo field)
		{
			delegateField = field;
		}

		#endregion Konstruktoren

		#region Private Methoden

		private void TokenUpdateHandler(Token token)
		{
			port.UpdateToken(token);
		}

		#endregion Private Methoden

		#region IExtension-Member

		public string Id
		{
			get { return EXT_ID; }
		}

		public void AfterAttaching(IPort g)
		{
			// Attaching to any other port kind does nothing and leaves port null.
			if (g is OutPort)
			{
				port = (OutPort)g;
				// The field must accept an OutPortHandler; otherwise FieldInfo.SetValue throws
				// ArgumentException.
				delegateField.SetValue(port.Parent, new OutPortHandler(TokenUpdateHandler));
			}
		}

		public void AfterDetaching(IPort p)
		{
			if (p == port)
				port = null;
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
