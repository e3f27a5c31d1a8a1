/*
 * Declares the contract for an editable graph view. It extends IDisposable, raises mouse, node,
 * port and sub-graph events, and holds a selected node, port and pin. It runs a three-step port
 * connection and maps float coordinates to nodes, ports and pins. Every event except Disposing is
 * paired with an On method taking the same argument, so code holding only the interface can
 * trigger those events. The document also exposes the runtime, graph and editor it is tied to,
 * plus flags for pin display and automatic repainting.
 */
using System;
using SoltaNor.Core;

namespace SoltaNor.Ext.Visual
{
	public interface IGraphDocument : IDisposable
	{
		#region Document events

		event EventHandler<EditorMouseEventArgs> MouseMove;
		event EventHandler<EditorMouseEventArgs> MouseDown;
		event EventHandler<EditorMouseEventArgs> MouseUp;
		event EventHandler MouseHover;
		event EventHandler<EditorMouseEventArgs> MouseClick;
		event EventHandler<EditorMouseEventArgs> MouseDoubleClick;

		/// <summary>
		/// Disposing has no matching On method, so only the implementing class can raise it.
		/// </summary>
		event EventHandler Disposing;

		void OnMouseMove(EditorMouseEventArgs e);
		void OnMouseDown(EditorMouseEventArgs e);
		void OnMouseUp(EditorMouseEventArgs e);
		void OnMouseHover();
		void OnMouseClick(EditorMouseEventArgs e);
		void OnMouseDoubleClick(EditorMouseEventArgs e);

		event EventHandler<EditorNodeEventArgs> MouseNodeEnter;
		event EventHandler<EditorNodeEventArgs> MouseNodeLeave;
		event EventHandler<EditorNodeEventArgs> NodeSelect;
		event EventHandler<EditorNodeEventArgs> NodeHelp;
		event EventHandler<EditorNodeEventArgs> NodeProperties;

		event EventHandler<EditorPortEventArgs> MousePortEnter;
		event EventHandler<EditorPortEventArgs> MousePortLeave;
		event EventHandler<EditorPortEventArgs> PortProperties;

		event EventHandler<SubGraphEventArgs> ShowSubGraph;

		void OnMouseNodeEnter(EditorNodeEventArgs e);
		void OnMouseNodeLeave(EditorNodeEventArgs e);
		void OnNodeSelect(EditorNodeEventArgs e);
		void OnNodeHelp(EditorNodeEventArgs e);
		void OnNodeProperties(EditorNodeEventArgs e);
		void OnMousePortEnter(EditorPortEventArgs e);
		void OnMousePortLeave(EditorPortEventArgs e);
		void OnPortProperties(EditorPortEventArgs e);

		void OnShowSubGraph(SubGraphEventArgs e);

		#endregion

		void SelectNothing();
		INode SelectedNode { get; set; }
		IPort SelectedPort { get; set; }
		Pin SelectedPin { get; set; }

		/// <summary>
		/// The begin, while and end steps take the starting port, then float coordinates with the
		/// port under the cursor, then the final port.
		/// </summary>
		void BeginConnectingProcess(IPort p);
		void WhileConnectingProcess(float x, float y, IPort portUnderCursor);
		void EndConnectingProcess(IPort p);
		bool IsConnectingInProgress { get; }

		GraphVisualization GetGraphVis();
		/// <summary>
		/// HitTest hands back node, port and pin together through out parameters for one coordinate
		/// pair, while each GetXByMouse method below returns just one of them.
		/// </summary>
		void HitTest(float x, float y, out INode node, out IPort port, out Pin pin);
		INode GetNodeByMouse(float x, float y, bool border);
		IPort GetPortByMouse(float x, float y);
		Pin GetPinByMouse(float x, float y);

		#region Define which editor is chosen for handling events
		/// <summary>
		/// A document has an associated runtime
		/// </summary>
		IRuntime Runtime { get; }

		/// <summary>
		/// A document has an associated graph
		/// </summary>
		IGraph Graph { get; }

		/// <summary>
		/// A document has an associated editor
		/// </summary>
		IEditor Editor { get; set; }

		/// <summary>
		/// Gets or sets if pins should be displayed in this document
		/// </summary>
		bool IsPinVisible { get; set; }

		/// <summary>
		/// Gets or Sets if painting should be automatically called from mouse/size handlers
		/// </summary>
		bool AutoRepaint { get; set; }
		#endregion
	}
}
