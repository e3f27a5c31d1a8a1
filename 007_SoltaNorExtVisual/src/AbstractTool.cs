/*
 * Provides the base for editor tools. Activate stores the graph document and subscribes ten
 * do-nothing virtual handlers to its mouse, node and port events. Deactivate removes the same ten
 * handlers and clears the document. Subclasses supply the icon, caption, description and a factory
 * for fresh instances, and override only the handlers they react to. Activate must run before
 * Deactivate, because Deactivate uses the stored document. The Editor's CurrentTool setter calls
 * them in that order.
 */
using System;
using System.Drawing;
using SoltaNor.Core;

/// <summary>
/// Hilfreiche Erweiterungen auf Kernelkomponenten.
/// </summary>
namespace SoltaNor.Ext.Visual
{
	/// <summary>
	/// Abstrakte Basisklasse für Werkzeuge.
	/// </summary>
	public abstract class AbstractTool : IEditorTool
	{
		#region Attribute
		/// <summary>
		/// The document the tool is attached to. Activate sets it and Deactivate sets it back to
		/// null, so subclass handlers can rely on it only while the tool is active.
		/// </summary>
		protected IGraphDocument doc;
		#endregion

		#region Eigenschaften
		/// <summary>
		/// Bestimmt das Symbol für das Werkzeug.
		/// </summary>
		public abstract Image Icon
		{
			get;
		}

		/// <summary>
		/// Bestimmt die Bezeichnung des Werkzeuges.
		/// </summary>
		public abstract string Caption
		{
			get;
		}

		/// <summary>
		/// Bestimmt die Beschreibung des Werkzeuges.
		/// </summary>
		public abstract string Description
		{
			get;
		}

		/// <summary>
		/// Erzeugt ein neues Exemplar dieses Werkzeuges.
		/// </summary>
		public abstract IEditorTool GetNewInstance();
		#endregion

		#region Methoden
		/// <summary>
		/// Aktiviert das Werkzeug.
		/// </summary>
		/// <param name="document">Aktueller Graph</param>
		public virtual void Activate(IGraphDocument document)
		{
			// Kept so that Deactivate can unsubscribe from the same document later. Overriding
			// handlers reach the document through this field. Activate dereferences the argument
			// on the next line, so it must not be null.
			this.doc = document;
			// Calling Activate twice without a Deactivate in between subscribes every handler
			// twice, and each event then reaches the tool twice.
			doc.MouseDown += new EventHandler<EditorMouseEventArgs>(GraphDocument_MouseDown);
			doc.MouseMove += new EventHandler<EditorMouseEventArgs>(GraphDocument_MouseMove);
			doc.MouseUp += new EventHandler<EditorMouseEventArgs>(GraphDocument_MouseUp);
			doc.MouseDoubleClick += new EventHandler<EditorMouseEventArgs>(GraphDocument_MouseDoubleClick);
			doc.MouseNodeEnter += new EventHandler<EditorNodeEventArgs>(GraphDocument_MouseNodeEnter);
			doc.NodeHelp += new EventHandler<EditorNodeEventArgs>(GraphDocument_NodeHelp);
			doc.MouseNodeLeave += new EventHandler<EditorNodeEventArgs>(GraphDocument_MouseNodeLeave);
			doc.NodeSelect += new EventHandler<EditorNodeEventArgs>(GraphDocument_NodeSelect);
			doc.MousePortEnter += new EventHandler<EditorPortEventArgs>(GraphDocument_MousePortEnter);
			doc.MousePortLeave += new EventHandler<EditorPortEventArgs>(GraphDocument_MousePortLeave);
			// Caption is abstract, so the trace shows the concrete tool's own name.
			CoreTrace.Verbose(0, "Werkzeug aktiviert.\nName: {0}", Caption);
		}

		/// <summary>
		/// Deaktiviert das Werkzeug.
		/// </summary>
		public virtual void Deactivate()
		{
			// Removing works with a newly created delegate because .NET delegates compare equal
			// when they bind the same method on the same instance. This list must stay in step
			// with Activate, or a handler stays attached to the document.
			doc.MouseDown -= new EventHandler<EditorMouseEventArgs>(GraphDocument_MouseDown);
			doc.MouseMove -= new EventHandler<EditorMouseEventArgs>(GraphDocument_MouseMove);
			doc.MouseUp -= new EventHandler<EditorMouseEventArgs>(GraphDocument_MouseUp);
			doc.MouseDoubleClick -= new EventHandler<EditorMouseEventArgs>(GraphDocument_MouseDoubleClick);
			doc.MouseNodeEnter -= new EventHandler<EditorNodeEventArgs>(GraphDocument_MouseNodeEnter);
			doc.NodeHelp -= new EventHandler<EditorNodeEventArgs>(GraphDocument_NodeHelp);
			doc.MouseNodeLeave -= new EventHandler<EditorNodeEventArgs>(GraphDocument_MouseNodeLeave);
			doc.NodeSelect -= new EventHandler<EditorNodeEventArgs>(GraphDocument_NodeSelect);
			doc.MousePortEnter -= new EventHandler<EditorPortEventArgs>(GraphDocument_MousePortEnter);
			doc.MousePortLeave -= new EventHandler<EditorPortEventArgs>(GraphDocument_MousePortLeave);
			CoreTrace.Verbose(0, "Werkzeug deaktiviert.\nName: {0}", Caption);
			// Cleared only after the trace, which still needs Caption but not the document. A
			// second Deactivate without a new Activate would fail at the first unsubscribe.
			doc = null;
		}

		/// <summary>
		/// Default handlers do nothing, so a subclass overrides only the events it needs. The base
		/// wiring stays untouched.
		/// </summary>
		protected virtual void GraphDocument_MouseMove(object sender, EditorMouseEventArgs e) { }
		protected virtual void GraphDocument_MouseDown(object sender, EditorMouseEventArgs e) { }
		protected virtual void GraphDocument_MouseUp(object sender, EditorMouseEventArgs e) { }
		protected virtual void GraphDocument_MouseDoubleClick(object sender, EditorMouseEventArgs e) { }
		protected virtual void GraphDocument_MouseNodeEnter(object sender, EditorNodeEventArgs e) { }
		protected virtual void GraphDocument_MousePortLeave(object sender, EditorPortEventArgs e) { }
		protected virtual void GraphDocument_MousePortEnter(object sender, EditorPortEventArgs e) { }
		protected virtual void GraphDocument_NodeSelect(object sender, EditorNodeEventArgs e) { }
		protected virtual void GraphDocument_MouseNodeLeave(object sender, EditorNodeEventArgs e) { }
		protected virtual void GraphDocument_NodeHelp(object sender, EditorNodeEventArgs e) { }
		#endregion
	}
}
