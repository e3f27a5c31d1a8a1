using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SoltaNor.Core;
using SoltaNor.Model;
using SoltaNor.Persistence;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace SoltaNor.Ext.Visual {
    /// <summary>
    /// extension for a node enables a visible viewport
    /// </summary>
    public class ViewPortExtension : IExtension<INode>, IStorable, IXmlSerializable {
        /// <summary>
        /// Local id, combined with the type name to form Id.
        /// </summary>
        private readonly string id;
        private string caption;
        private Icon icon;
        private INode node;

        private Control control;
        /// <summary>
        /// Layout snapshot as an XML fragment without declaration; null means there is nothing to
        /// store.
        /// </summary>
        private string xmlCache;
        private bool visible;

        /// <summary>
        /// show event
        /// </summary>
        public event EventHandler Show;
        /// <summary>
        /// hide event
        /// </summary>
        public event EventHandler Hide;
        /// <summary>
        /// viewport event
        /// </summary>
        public event EventHandler ViewPortControlChanged;
        /// <summary>
        /// caption changed event
        /// </summary>
        public event EventHandler CaptionChanged;
        /// <summary>
        /// icon changed event
        /// </summary>
        public event EventHandler IconChanged;
        /// <summary>
        /// detaching event
        /// </summary>
        public event EventHandler Detaching;
        /// <summary>
        /// storing event
        /// </summary>
        public event EventHandler Storing;
        /// <summary>
        /// restored event
        /// </summary>
        public event EventHandler Restored;

        /// <summary>
        /// creates a new viewportextension with given caption and dyn-default icon
        /// </summary>
        /// <param name="localId">local id</param>
        /// <param name="caption">the caption</param>
        public ViewPortExtension(String localId, String caption) : this(localId, caption, Properties.Resources.ico_ViewPort) { }
        /// <summary>
        /// creates a new viewportextension with given caption and icon
        /// </summary>
        /// <param name="localId">local id</param>
        /// <param name="caption">the caption</param>
        /// <param name="icon">node icon</param>
        public ViewPortExtension(String localId, String caption, Icon icon) {
            this.id = localId;
            this.caption = caption;
            this.icon = icon;
        }

        /// <summary>
        /// node caption
        /// </summary>
        public String Caption {
            get { return caption; }
            set {
                // Null is ignored, and CaptionChanged fires only on an actual change.
                if(caption != value) {
                    if(value != null) {
                        caption = value;
                        if(CaptionChanged!=null)CaptionChanged(this, System.EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// node icon
        /// </summary>
        public Icon Icon {
            get { return icon; }
            set {
                if(icon != value) {
                    icon = value;
                    if(IconChanged!=null)IconChanged(this, System.EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// whether this viewport is showed or not
        /// </summary>
        public bool Visible {
            get { return visible; }
            set {
                // Show and Hide fire only when the state changes, so setting the same value twice
                // raises nothing.
                if(visible != value) {
                    visible = value;
                    if(visible) {
                        if(Show != null)Show(this, System.EventArgs.Empty);
                    } else {
                        if(Hide!=null)Hide(this, System.EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// control inside this viewport
        /// </summary>
        public Control ViewPortControl {
            get { return control; }
            set {
                if(control != value) {
                    control = value;
                    if(ViewPortControlChanged!=null)ViewPortControlChanged(this, System.EventArgs.Empty);
                }
            }
        }

        #region IExtension<INode> Members
        /// <summary>
        /// returns the id
        /// </summary>
        public string Id {
            // Example: a local id of "main" gives
            // "SoltaNor.Ext.Visual.ViewPortExtension[main]"; a subclass puts its own type name
            // here, and viewports on one node need different local ids to get distinct Ids.
            get { return GetType().FullName + "[" + id + "]"; }
        }
        /// <summary>
        /// just stores node ref
        /// </summary>
        /// <param name="g">node</param>
        public void AfterAttaching(INode g) {
            this.node = g;
        }
        /// <summary>
        /// hides viewport, sets node ref to null
        /// </summary>
        /// <param name="o">node</param>
        public void AfterDetaching(INode o) {
            // Hide is raised while Node is still set; Detaching fires afterwards, with Node
            // already null.
            this.Visible = false;
            this.node = null;
            if(Detaching != null)Detaching(this,System.EventArgs.Empty);
        }
        #endregion

        #region IStorable Members
        /// <summary>
        /// stores viewport as xml obj
        /// </summary>
        /// <param name="writer">the writer</param>
        public virtual void OnStore(IPropertyWriter writer) {
            // Storing comes first so handlers can refresh the snapshot, for example with
            // StoreToXmlCache, before it is written; with no snapshot, nothing is written.
            if(Storing != null) Storing(this,System.EventArgs.Empty);
            if(this.xmlCache != null) {
                writer.WritePropertyObject("viewPortXml", this);
            }
        }
        /// <summary>
        /// restores viewport
        /// </summary>
        /// <param name="reader">the reader</param>
        public virtual void OnRestore(IPropertyReader reader) {
            reader.ReadPropertyAsObject("viewPortXml",this);

            // Restored fires only for a non-blank snapshot; handlers can then apply it with
            // RestoreFromXmlCache.
            if(this.xmlCache != null && this.xmlCache.Trim().Length>0) {
                if(Restored != null) Restored(this,System.EventArgs.Empty);
                // Processes queued window messages, which may run other handlers before this
                // method returns.
                Application.DoEvents();
            }
        }
        /// <summary>
        /// does nothing
        /// </summary>
        public void AfterRestoring() {
        }
        /// <summary>
        /// returns true
        /// </summary>
        public bool IsUsingStorage {
            get { return true; }
        }
        #endregion

        #region Cache-Methods

        /// <summary>
        /// stores the xml snapshot in cache
        /// </summary>
        /// <param name="o">the xml serializable object</param>
        public void StoreToXmlCache(IXmlSerializable o) {
            StringBuilder sb = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";

            XmlWriter writer = XmlWriter.Create(sb,settings);
            o.WriteXml(writer);
            writer.Close();
            
            this.xmlCache = sb.ToString();
            // The writer emits an XML declaration, and everything up to "?>" is cut off so the
            // cache can be written raw inside another document; a trailing newline is added.
            // Example: "<?xml ...?>\r\n<layout/>" becomes "\r\n<layout/>\r\n".
            this.xmlCache = this.xmlCache.Substring(this.xmlCache.IndexOf("?>") + 2) + settings.NewLineChars;
        }
        /// <summary>
        /// restores the xml snapshot from cache 
        /// </summary>
        /// <param name="o">the xml serializable object</param>
        public void RestoreFromXmlCache(IXmlSerializable o) {
            // Needs a snapshot; StringReader throws on a null string.
            StringReader sr = new StringReader(xmlCache);
            XmlReader reader = XmlReader.Create(sr);
            o.ReadXml(reader);
        }
        #endregion

        /// <summary>
        /// returns the node
        /// </summary>
        public INode Node {
            get { return node; }
        }

        #region IXmlSerializable Members
        /// <summary>
        /// returns null
        /// </summary>
        /// <returns>null</returns>
        public XmlSchema GetSchema() {
            return null;
        }
        /// <summary>
        /// reads snapshot from reader
        /// </summary>
        /// <param name="reader">reader</param>
        public void ReadXml(XmlReader reader) {
            reader.MoveToContent();
            // Takes the whole current element, tags included, and moves the reader past it.
            this.xmlCache = reader.ReadOuterXml();
        }
        /// <summary>
        /// writes snapshot to writer
        /// </summary>
        /// <param name="writer">writer</param>
        public void WriteXml(XmlWriter writer) {
            // Written unescaped, so the snapshot must already be well-formed XML.
            writer.WriteRaw(this.xmlCache);
        }
        #endregion
    }
}
