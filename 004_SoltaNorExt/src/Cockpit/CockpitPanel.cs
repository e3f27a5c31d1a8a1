/*
 * Hosts the cockpit tiles for the nodes of an IGraph and stacks them vertically. Setting Graph
 * moves the ChildAdded and ChildRemoved subscriptions to the new graph and reloads. Each add or
 * remove rebuilds the whole control list from the nodes that carry the cockpit extension, in the
 * graph's child order. BaseCockpitControl also calls RearrangeControls when a tile's height
 * changes.
 */
#region Using Directives

using System;
using System.Collections.Generic; 
using System.Windows.Forms;

using SoltaNor.Core;

#endregion

namespace SoltaNor.Ext.Cockpit
{
    public partial class CockpitPanel : UserControl
    {
        public CockpitPanel()
        {
            this.InitializeComponent();
        }

        private IGraph graph;
        public IGraph Graph
        {
            get { return this.graph; }
            set
            {
                // Setting null still reloads, which empties the panel because GetCockpitExtensions
                // yields nothing.
                if (this.graph == value)
                    return;
                if (this.graph != null)
                {
                    this.graph.ChildAdded -= new EventHandler<SoltaNor.Model.ChildEventArgs<IGraph, INode>>(this.graph_ChildAdded);
                    this.graph.ChildRemoved -= new EventHandler<SoltaNor.Model.ChildEventArgs<IGraph, INode>>(this.graph_ChildRemoved);
                }
                this.graph = value;
                if (this.graph != null)
                {
                    this.graph.ChildAdded += new EventHandler<SoltaNor.Model.ChildEventArgs<IGraph, INode>>(this.graph_ChildAdded);
                    this.graph.ChildRemoved += new EventHandler<SoltaNor.Model.ChildEventArgs<IGraph, INode>>(this.graph_ChildRemoved);
                }
                this.ReloadCockpit();
            }
        }

        private void graph_ChildRemoved(object sender, SoltaNor.Model.ChildEventArgs<IGraph, INode> e)
        {
            this.ReloadCockpit();
        }

        private void graph_ChildAdded(object sender, SoltaNor.Model.ChildEventArgs<IGraph, INode> e)
        {
            this.ReloadCockpit();
        }


        private void ReloadCockpit()
        {
            // Graph events may be raised off the UI thread, so the rebuild is marshalled there
            // first.
            if (this.InvokeRequired)
            {
                this.Invoke(new SimpleMethod(this.ReloadCockpit));
                return;
            }
            this.SuspendLayout();
            // Clear removes the controls without disposing them; the same controls are taken from
            // the extensions again below.
            this.Controls.Clear();
            foreach (var cockpitExtension in this.GetCockpitExtensions())
                this.Controls.Add(cockpitExtension.CockpitControl);
            this.RearrangeControls();
            this.ResumeLayout();
        }

        internal void RearrangeControls()
        {
            // Tiles are stacked with a 6-pixel gap: heights 63 and 40 give tops 0 and 69. The
            // anchor keeps them stretched to the client width when the panel resizes.
            var top = 0;
            foreach (Control c in this.Controls)
            {
                c.Top = top;
                c.Left = 0;
                c.Width = this.ClientSize.Width;
                c.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                top += c.Height;
                top += 6;
            }
        }

        private IEnumerable<CockpitExtension> GetCockpitExtensions()
        {
            if (this.graph != null)
            {
                // Nodes lacking the extension key are skipped; the cast assumes the stored
                // extension is a CockpitExtension. The iterator runs lazily inside ReloadCockpit's
                // loop.
                foreach (var n in this.graph.Children)
                {
                    if (n.HasExtension("DNExtension:CockpitControl"))
                        yield return (CockpitExtension)n.GetExtension("DNExtension:CockpitControl");
                }
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

    }
}
