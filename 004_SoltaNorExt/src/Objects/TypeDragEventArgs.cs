/*
 * Carries a dragged Type together with a Control, both fixed at construction.
 */
using System;
using System.Windows.Forms;

namespace SoltaNor.Ext.Objects
{
	public class TypeDragEventArgs : EventArgs
	{
		public Type Type { get; private set; }
		public Control Control { get; private set;}

		public TypeDragEventArgs (Type type, Control control)
		{
			Type = type;
			Control = control;
		}
	}
}
