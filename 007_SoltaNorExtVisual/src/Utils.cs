/*
 * Creates nodes through drag-and-drop. StartDragAndDrop registers a node factory with NodeFactory
 * and returns a two-line text made of a fixed marker and the registration string. On drop,
 * EndDragAndDrop parses that text and looks the factory back up. It then creates a node at once
 * when the factory offers one variation, or shows a sorted context menu to choose among several.
 * Creation wraps factory failures in NodeCreationException and hands the new node, together with
 * the drop info, to the caller's callback. DefaultNodeFactory is a single-variation adapter over a
 * NodeFactory and a node type.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using SoltaNor.Core;

namespace SoltaNor.Ext.Visual {
    public class DefaultNodeFactory : ICustomNodeFactory {

        /// <summary>
        /// Static, so every DefaultNodeFactory reports the same single variation.
        /// </summary>
        private static readonly CustomNodeFactoryVariation onlyVariation = new CustomNodeFactoryVariation("Knoten erzeugen");

        public Type NodeType { get; private set; }
        public NodeFactory DefaultFactory { get; private set; }

        public DefaultNodeFactory(Type nodeType, NodeFactory defaultFactory) {
            if (nodeType == null)
                throw new ArgumentNullException("nodeType");

            if (defaultFactory == null)
                throw new ArgumentNullException("defaultFactory");

            NodeType = nodeType;
            DefaultFactory = defaultFactory;
        }

        public IEnumerable<CustomNodeFactoryVariation> GetVariations() {
            yield return onlyVariation;
        }

        /// <summary>
        /// The variation argument is not used; the node type given at construction decides what is
        /// created.
        /// </summary>
        public INode CreateNode(CustomNodeFactoryVariation variation) {
            return DefaultFactory.CreateNodeInstance(NodeType);
        }
    }

    public static class DragAndDropHelper {
        public const string DRAG_DROP_ID = "SoltaNors_NewNode";

        private class CreationDescriptor {
            public ICustomNodeFactory Factory { get; private set; }
            public CustomNodeFactoryVariation Variation { get; private set; }
            public NodeCreationCallback Callback { get; private set; }
            public object DropInfo { get; private set; }

            public CreationDescriptor(ICustomNodeFactory factory, CustomNodeFactoryVariation variation, NodeCreationCallback callback, object dropInfo) {
                Factory = factory;
                Variation = variation;
                Callback = callback;
                DropInfo = dropInfo;
            }
        }

        /// <summary>
        /// Registration has to happen before the drop, because EndDragAndDrop can only find the
        /// factory through the registration string. The result is DRAG_DROP_ID, a newline, then
        /// that string.
        /// </summary>
        public static string StartDragAndDrop(ICustomNodeFactory factory) {
            string ticket = NodeFactory.RegisterCustomFactory(factory);
            return DRAG_DROP_ID + Environment.NewLine + ticket;
        }

        public static void EndDragAndDrop(IDataObject data, NodeCreationCallback callback, object dropInfo) {
            // RemoveEmptyEntries drops blank lines, so trailing or doubled newlines do not change
            // the line count.
            string dataStr = (string) data.GetData(DataFormats.StringFormat);
            string[] lines = dataStr.Split(new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);

            // Only the marker line plus the registration line are accepted; one line or three
            // lines throw DragAndDropDataParseException.
            if (lines.Length != 2) {
                throw new DragAndDropDataParseException
                    ("Die Drag&Drop-Daten enthalten nicht genau zwei Textzeilen.");
            }

            if (lines[0] != DRAG_DROP_ID) {
                throw new DragAndDropDataParseException(
                    "Die Drag&Drop-Daten können keiner Knotenerzeugung zugeordnet werden.");
            }

            // A null result means nothing is registered under the second line.
            ICustomNodeFactory factory = NodeFactory.UseCustomFactory(lines[1]);
            if (factory == null) {
                throw new InvalidOperationException(
                    "Unter dem übergenen Ticket wurde keine Knoten-Factory gefunden.");
            }

            // Copied into a list so the count can be checked and the menu can sort the variations.
            List<CustomNodeFactoryVariation> variations = new List<CustomNodeFactoryVariation>(factory.GetVariations());
            if (variations.Count == 0) {
                throw new NodeCreationException("Die Knoten-Factory bietet keine Variationen an.");
            }

            // With one variation the callback runs synchronously inside EndDragAndDrop. With
            // several it runs later from the menu click, after EndDragAndDrop has returned.
            if (variations.Count == 1) {
                // Nur eine Variation verfügbar: Direkt aufrufen.
                CreateNode(new CreationDescriptor(factory, variations[0], callback, dropInfo));
            }
            else {
                // Mehrere Variationen verfügbar: Ein Auswahlmenü anzeigen.
                ShowVariationsMenu(factory, variations, callback, dropInfo);
            }
        }

        /// <summary>
        /// Only exceptions from the factory are wrapped; exceptions thrown by the callback
        /// propagate unchanged.
        /// </summary>
        private static void CreateNode(CreationDescriptor creation) {
            INode node;
            try {
                node = creation.Factory.CreateNode(creation.Variation);
            }
            catch (Exception ex) {
                throw new NodeCreationException(
                    "Beim Aufruf der Knoten-Factory wurde eine Ausnahme abgefangen.", ex);
            }

            creation.Callback(node, creation.DropInfo);
        }

        private static void ShowVariationsMenu(ICustomNodeFactory factory, List<CustomNodeFactoryVariation> variations, NodeCreationCallback callback, object dropInfo) {
            ContextMenuStrip menu = new ContextMenuStrip();
            // Sorts the list in place by caption before the items are built.
            variations.Sort((v1, v2) => v1.Caption.CompareTo(v2.Caption));
            foreach (CustomNodeFactoryVariation variation in variations) {
                ToolStripMenuItem mnuItem = new ToolStripMenuItem(variation.Caption, null, VariationMenuItem_Click);
                // Each item carries its full creation descriptor in Tag, so the shared click
                // handler needs no other state.
                mnuItem.Tag = new CreationDescriptor(factory, variation, callback, dropInfo);
                menu.Items.Add(mnuItem);
            }
            // Opens at the current mouse position in screen coordinates.
            menu.Show(Cursor.Position);
        }

        private static void VariationMenuItem_Click(object sender, EventArgs e) {
            ToolStripMenuItem mnuItem = (ToolStripMenuItem) sender;
            CreateNode((CreationDescriptor) mnuItem.Tag);
        }
    }

    public class DragAndDropDataParseException : Exception {
        public DragAndDropDataParseException(string message)
            : base(message) {
        }
    }

    public class NodeCreationException : Exception {
        public NodeCreationException(string message, Exception innerException)
            : base(message, innerException) {
        }

        public NodeCreationException(string message)
            : base(message) {
        }
    }
}
