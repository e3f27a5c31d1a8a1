using System;

namespace SoltaNor.Ext.Visual
{
	/// <summary>
	/// Names the tool whose button was clicked in the editor control.
	/// </summary>
	public class ToolButtonEventArgs : EventArgs
	{
		private readonly IEditorTool tool;

		public ToolButtonEventArgs(IEditorTool tool)
		{
			this.tool = tool;
		}

		public IEditorTool Tool
		{
			get { return tool; }
		}
	}
}
