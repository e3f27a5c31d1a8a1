using System;
using System.Reflection;
using System.Windows.Forms;

namespace SoltaNor.Ext.Objects
{
	/// <summary>
	/// Carries a dragged member together with the control involved.
	/// </summary>
	public class MemberDragEventArgs : EventArgs
	{
		public MemberInfo MemberInfo { get; private set; }
		public Control Control { get; private set;}

		public MemberDragEventArgs (MemberInfo memberInfo, Control control)
		{
			MemberInfo = memberInfo;
			Control = control;
		}
	}
}
