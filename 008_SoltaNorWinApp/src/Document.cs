/*
 * Wraps a graph as an editable document in the main window. The constructor builds an editor with
 * the given paint settings and a docked DocumentView that hosts the editor control, and it wires
 * up graph name changes, view focus and view closing. The caption combines the graph name with the
 * file name and is pushed to the view title and tab whenever either changes. Keys pressed in the
 * editor go to action handlers for the selected node or, with nothing selected, to the document's
 * property dialog. Closing the view asks the GUI core for permission unless the document is being
 * disposed.
 */
using System;
using SoltaNor.Ext.Visual;
using SoltaNor.Core;
using System.Drawing;
using System.IO;
using SoltaNor.WinApp.Properties;
using SoltaNor.Model;
using System.Windows.Forms;
using SoltaNor.WinApp.Tools;
using SoltaNor.WinApp.PropertyWrapper;

namespace SoltaNor.WinApp
{
    internal class Document : GraphDocument
    {
        private readonly GUICore core;
        private readonly DocumentView view;

        private string fileName;
        private bool subGraph;
        private bool isDisposing;

        /// <summary>
        /// Raised whenever the view receives focus.
        /// </summary>
        public event EventHandler Selected;

        public Document(GUICore core, IGraph graph, PaintSettings ps) : base(graph)
        {
            this.core = core;

            // The editor must exist before the view is created, because the DocumentView
            // constructor reads EditorControl.
            Editor = new Editor(new EditorControl(), ps);
            Editor.Control.ExtPreviewKeyDown += EditorControl_ExtPreviewKeyDown;
            Graph.NameChanged += graph_GraphNameChanged;

            view = new DocumentView(this);
            view.Icon = Icon;
            view.Enter += view_Enter;
            view.FormClosing += view_FormClosing;

            // Runs last, because OnCaptionChanged writes to the view.
            OnCaptionChanged();
        }

        public override void Dispose()
        {
            // Setting the flag before CloseView makes view_FormClosing skip asking core.Close, so
            // disposal cannot be cancelled or start a second close.
            isDisposing = true;
            Graph.NameChanged -= graph_GraphNameChanged;

            CloseView();
            // The core is left without a current document rather than pointing at a disposed one.
            if (core.CurrentDoc == this) core.CurrentDoc = null;

            base.Dispose();
        }

        #region Eigenschaften

        public bool IsSubGraph
        {
            get { return subGraph; }
            set { subGraph = value; }
        }

        public DocumentView View
        {
            get { return view; }
        }

        public string Caption
        {
            get
            {
                // Example: a graph named "Main" with FileName "projects\a.dyn" gives the caption
                // "Main [a.dyn]"; with no file, the caption is just "Main".
                if (FileName != null)
                {
                    return Graph.Name + " [" + Path.GetFileName(FileName) + "]";
                }
                else
                {
                    return Graph.Name;
                }
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                // The caption is refreshed only when the name actually changes.
                if (fileName != value)
                {
                    fileName = value;
                    OnCaptionChanged();
                }
            }
        }

        public Control EditorControl
        {
            get
            {
                return Editor.Control;
            }
        }

        public Icon Icon
        {
            get
            {
                return Resources.ico_DNProject;
            }
        }

        #endregion

        #region Benutzeroberfläche

        public void ShowView(MainForm mainForm)
        {
            View.Show(mainForm.DockPanel);
        }

        public void Select()
        {
            View.Focus();
        }

        public void CloseView()
        {
            View.Close();
        }

        #endregion

        #region Speichern und Auslagern

        /// <summary>
        /// A document that has never been saved takes the dialog path.
        /// </summary>
        public void Save()
        {
            if (fileName != null)
            {
                Save(fileName);
            }
            else
            {
                SaveAs();
            }
        }

        public void SaveAs()
        {
            SaveFileDialog d = new SaveFileDialog();
            // Starts in the configured projects folder, or in the user's personal folder when none
            // is configured.
            if (Runtime.Configuration.ProjectsPath != null)
            {
                d.InitialDirectory = Runtime.Configuration.ProjectsPath;
            }
            else
            {
                d.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            d.Filter = "SoltaNor Projekt (*.dyn)|*.dyn";
            // The dialog is owned by the main window, and focus goes back to it afterwards.
            DialogResult res = d.ShowDialog(core.MainForm);
            core.MainForm.Focus();
            // Cancelling leaves the file name and the graph unchanged.
            if (res == DialogResult.OK)
            {
                Save(d.FileName);
            }
        }

        /// <summary>
        /// FileName changes only after Store succeeds, so a failed save keeps the old name and
        /// caption. Errors are traced as a warning and shown to the user in a message box.
        /// </summary>
        private void Save(String file)
        {
            XmlGraphStorage s = new XmlGraphStorage(Graph.Runtime, file);
            try
            {
                s.Store(Graph);
                FileName = file;
            }
            catch (Exception e)
            {
                CoreTrace.Warning(622, "Fehler beim Speichern.", e);
                MessageBox.Show("Fehler beim Speichern: " + e.Message, Caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Every key that reaches this handler is marked handled and suppressed, including keys
        /// that match no case.
        /// </summary>
        private void EditorControl_ExtPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (SelectedNode != null)
            {
                // The modifier must be Control alone, so for example Ctrl+Shift+D does not
                // duplicate.
                if (e.Modifiers == Keys.Control)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.D:
                            InvokeNodeHandler(
                                Actions.Handler_NodeDuplicate, SelectedNode);
                            break;
                        case Keys.Return:
                            InvokeNodeHandler(
                                Actions.Handler_NodeProperties, SelectedNode);
                            break;
                        case Keys.I:
                            InvokeNodeHandler(
                                Actions.Handler_NodeIsolate, SelectedNode);
                            break;
                    }
                }
                if (e.Modifiers == Keys.None)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.Left:
                            InvokeNodeHandler(
                                Actions.Handler_NodeMoveLeft, SelectedNode);
                            break;
                        case Keys.Right:
                            InvokeNodeHandler(
                                Actions.Handler_NodeMoveRight, SelectedNode);
                            break;
                        case Keys.Up:
                            InvokeNodeHandler(
                                Actions.Handler_NodeMoveUp, SelectedNode);
                            break;
                        case Keys.Down:
                            InvokeNodeHandler(
                                Actions.Handler_NodeMoveDown, SelectedNode);
                            break;
                        case Keys.Escape:
                            // Escape clears the selection directly instead of going through an
                            // action handler.
                            SelectedNode = null;
                            break;
                        case Keys.Delete:
                            InvokeNodeHandler(
                                Actions.Handler_NodeDelete, SelectedNode);
                            break;
                    }
                }
            }
            else
            {
                // With nothing selected, only Ctrl+Return does anything: it opens the property
                // dialog for the document itself.
                if (e.Modifiers == Keys.Control)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.Return:
                            core.ShowPropertyDialog(new DocumentWrapper(this));
                            break;
                    }
                }
            }
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        /// <summary>
        /// Each Invoke* helper wraps its target in an ActionSender, so the action handler receives
        /// the document and the element as its sender.
        /// </summary>
        private void InvokeDocHandler(EventHandler h)
        {
            h.Invoke(new Actions.ActionSender(new Actions.DocWrapper(this)), EventArgs.Empty);
        }

        private void InvokeNodeHandler(EventHandler h, INode n)
        {
            h.Invoke(new Actions.ActionSender(new Actions.NodeWrapper(this, n)), EventArgs.Empty);
        }

        private void InvokePortHandler(EventHandler h, Port p)
        {
            h.Invoke(new Actions.ActionSender(new Actions.PortWrapper(this, p)), EventArgs.Empty);
        }

        private void InvokePinHandler(EventHandler h, Pin p)
        {
            h.Invoke(new Actions.ActionSender(new Actions.PinWrapper(this, p)), EventArgs.Empty);
        }

        #endregion

        #region Event-Methoden

        protected void OnCaptionChanged()
        {
            View.Text = Caption;
            View.TabText = Caption;
        }

        protected void OnSelection()
        {
            if (Selected != null) Selected(this, EventArgs.Empty);
        }

        #endregion

        #region Ereignisbehandlung

        private void graph_GraphNameChanged(object sender, EventArgs e)
        {
            OnCaptionChanged();
        }

        private void view_Enter(object sender, EventArgs e)
        {
            OnSelection();
        }

        private void view_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isDisposing) return;
            // The GUI core decides whether the document may close; returning false cancels the
            // closing of the window.
            e.Cancel = !core.Close(this);
        }

        #endregion

    }
}
