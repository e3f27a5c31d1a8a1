/*
 * Editor tool contract: activation on a graph document, deactivation, display by icon, caption and
 * description, and fresh instances via GetNewInstance.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SoltaNor.Persistence;
using SoltaNor.Core;

namespace SoltaNor.Ext.Visual {
    public interface IEditorTool {
        void Activate(IGraphDocument document);
        void Deactivate();
        System.Drawing.Image Icon { get; }
        String Caption { get; }
        String Description { get; }
        IEditorTool GetNewInstance();
    }
}
