using System;
using System.Windows.Forms;

namespace SoltaNor.WinApp.Views
{
    /// <summary>
    /// View, die die Verbindungen eines Knoten darstellt.
    /// </summary>
    class ViewPorts : AbstractNodeView
    {
        /// <summary>Die ID des Panels.</summary>
        public const string ID = "View.Ports";

        /// <summary>Der PropertyGrid für die Darstellung.</summary>
        readonly PropertyGrid pg;
        /// <summary>Flag, das aussagt, ob die Ansicht gerade bearbeitet wird.</summary>
        bool blockUpdate = false;

        /// <summary>Verweis auf den aktuell gezeigten Knoten.</summary>
        SoltaNor.Core.INode currentNode = null;

        /// <summary>
        /// Die ID des Panels.
        /// </summary>
        public override string ViewId
        {
            get { return ID; }
        }

        /// <summary>
        /// Erzeugt ein Objekt vom Typ ViewPorts.
        /// </summary>
        /// <param name="core">Der GUI Core.</param>
        public ViewPorts(GUICore core)
            : base(core, "View.Ports", ViewPosition.Right)
        {
            this.Text = Properties.Resources.Ports_Title;
            this.Icon = Properties.Resources.ico_Ports;
            this.Width = 256;
            this.Height = 264;

            // The grid fills the panel; toolbar, command links and help pane are hidden so only
            // the ports show.
            this.pg = new PropertyGrid();
            this.pg.Dock = DockStyle.Fill;
            this.pg.PropertySort = PropertySort.CategorizedAlphabetical;
            this.pg.ToolbarVisible = false;
            this.pg.CommandsVisibleIfAvailable = false;
            this.pg.HelpVisible = false;

            // Enter and Leave bracket user editing: while the grid has focus, refreshes from
            // PropertyChanged are skipped so a value being typed is not overwritten.
            this.pg.Enter += new EventHandler(pg_Enter);
            this.pg.Leave += new EventHandler(pg_Leave);

            this.Controls.Add(this.pg);
        }

        /// <summary>
        /// Zugriff auf den aktuell angezeigten Knoten.
        /// </summary>
        private SoltaNor.Core.INode CurrentNode
        {
            get { return currentNode; }
            set
            {
                // Setting the same node again is a no-op, so its handlers are never subscribed
                // twice.
                if (currentNode == value)
                    return;

                // Ereignishandler entfernen
                if (currentNode != null)
                {
                    // Handlers come off the old node before the field changes, otherwise the old
                    // node would keep this view alive and keep rebuilding the grid.
                    currentNode.ChildAdded -= CurrentNode_PortsChanged;
                    currentNode.ChildRemoved -= CurrentNode_PortsChanged;
                }

                currentNode = value;

                // Ereignishandler hinzufügen
                if (currentNode != null)
                {
                    currentNode.ChildAdded += CurrentNode_PortsChanged;
                    currentNode.ChildRemoved += CurrentNode_PortsChanged;
                }
            }
        }

        /// <summary>
        /// Ereignishandler wird aufgerufen, wenn sich die Anzahl der Anschlüsse des
        /// aktuellen Knoten geändert hat.
        /// </summary>
        /// <param name="sender">Der Knoten.</param>
        /// <param name="e">Ereignis-Argumente.</param>
		private void CurrentNode_PortsChanged(object sender, EventArgs e)
		{
	        try
	        {
	            // A new wrapper is built because the port set itself changed; refreshing the old
	            // wrapper would not show added or removed ports.
	            var wrapper = new SoltaNor.WinApp.PropertyWrapper.NodePortWrapper(this.CurrentNode);
	            if (this.pg.SelectedObject is PropertyWrapper.NodePortWrapper)
	            {
	                ((PropertyWrapper.NodePortWrapper)this.pg.SelectedObject).PropertyChanged -= this.NotifyPropertyChanged;
	                ((PropertyWrapper.NodePortWrapper)this.pg.SelectedObject).Dispose();
	            }
	            wrapper.PropertyChanged += this.NotifyPropertyChanged;
	            pg.SelectedObject = wrapper;
	        }
	        catch(Exception ex)
	        {
	            Core.CoreTrace.Warning(731, "Fehler beim Anzeigen der Knoteneigenschaften.", ex);
	        }
	    }

        /// <summary>
        /// Ereignishandler der aufgerufen wird, wenn das Eigenschaftenfenster
        /// die Eingabe verloren hat.
        /// </summary>
        /// <param name="sender">Das Eigenschaftenfenster.</param>
        /// <param name="e">Ereignisargumente.</param>
        private void pg_Leave(object sender, EventArgs e)
        {
            this.blockUpdate = false;
        }

        /// <summary>
        /// Ereignishandler der aufgerufen wird, wenn das Eigenschaftenfenster
        /// die Eingabefokus erhalten hat.
        /// </summary>
        /// <param name="sender">Das Eigenschaftenfenster.</param>
        /// <param name="e">Ereignisargumente.</param>
        private void pg_Enter(object sender, EventArgs e)
        {
            this.blockUpdate = true;
        }

        #region Semi-Interface methods

        /// <summary>
        /// Sendet eine Nachricht an die View, daß sich der selektierte Knoten geändert hat.
        /// </summary>
        /// <param name="n">Der aktuell selektierte Knoten.</param>
        protected override void NotifyNodeSelect(SoltaNor.Core.INode n)
        {
            // The old wrapper is unhooked and disposed before a new one replaces it, so it stops
            // raising PropertyChanged into this view.
            if (this.pg.SelectedObject is PropertyWrapper.NodePortWrapper)
            {
                ((PropertyWrapper.NodePortWrapper)this.pg.SelectedObject).PropertyChanged -= this.NotifyPropertyChanged;
                ((PropertyWrapper.NodePortWrapper)this.pg.SelectedObject).Dispose();
            }

            if (n != null)
            {
                try
                {
                    // A failing wrapper constructor is only logged; the grid then keeps the
                    // disposed wrapper as its selection.
                    this.pg.SelectedObject = new SoltaNor.WinApp.PropertyWrapper.NodePortWrapper(n);
                }
                catch(Exception ex)
                {
                    Core.CoreTrace.Warning(731, "Fehler beim Anzeigen der Knoteneigenschaften.", ex);
                }
            }
            else
            {
                if (this.pg.SelectedObject != null)
                    this.pg.SelectedObject = null;

            }

            // CurrentNode is set after the grid so the ports handlers are attached to the node now
            // shown.
            CurrentNode = n;
            
            // PropertyChanged is hooked only after the new wrapper is in place, so exactly one
            // wrapper feeds this view at a time.
            if (this.pg.SelectedObject is PropertyWrapper.NodePortWrapper)
            {
                ((PropertyWrapper.NodePortWrapper)this.pg.SelectedObject).PropertyChanged += this.NotifyPropertyChanged;
            }
        }
        #endregion

        #region Eigene Methoden

        /// <summary>
        /// Sendet eine Nachricht an die View, daß irgendein Wert des aktuell selektierten
		/// Knotens geändert wurde.
        /// </summary>
        /// <param name="sender">Der sendende Knoten.</param>
        private void NotifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Abbrechen, wenn die Ansicht gerade bearbeitet wird
            if (this.blockUpdate)
                return;

            // PropertyChanged may arrive from another thread; the refresh is marshalled onto the
            // grid's UI thread.
            Ext.Visual.ThreadHelper.SaveInvoke(this.pg, () =>
            {
                if(this.pg.SelectedObject != null)
                {
                    try
                    {
                        // Reassigning the same object forces the grid to re-read all values.
                        this.pg.SelectedObject = this.pg.SelectedObject;
                    }
                    catch(Exception ex)
                    {
                        Core.CoreTrace.Warning(732, "Ausnahme beim Anzeigen der Anschlüsse eines Knotens.", ex);
                    }
                }
            });
        }

        #endregion
    }
}
