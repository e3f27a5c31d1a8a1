/*
 * A node extension under a fixed id that holds a Windows Forms control for the node's control
 * panel and relays show and hide notifications to subscribers. It stores nothing and does nothing
 * on attach, detach or restore.
 */
using System;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Ext.Visual
{
    public class NodeControlPanelExtension : IExtension<INode>, IStorable {

        public const string EXT_ID = "DNVisual:NodeControlPanel";

        private Control control;

        public event EventHandler Show;
        public event EventHandler Hide;

        public Control Control {
            get { return control; }
            set { control = value;}
        }

        /// <summary>
        /// Raises Show or Hide with this extension as sender; with no subscribers the call does
        /// nothing.
        /// </summary>
        public void OnShow() {
            if (Show != null)
                Show(this, EventArgs.Empty);
        }

        public void OnHide() {
            if (Hide != null)
                Hide(this, EventArgs.Empty);
        }

        public string Id {
            get { return EXT_ID; }
        }

        public void AfterAttaching(INode g) {
        }

        public void AfterDetaching(INode o) {
        }

        public void OnStore(IPropertyWriter writer) {
        }

        public void OnRestore(IPropertyReader reader) {
        }

        public void AfterRestoring() {
        }

        public bool IsUsingStorage {
            get { return false; }
        }
    }
}
