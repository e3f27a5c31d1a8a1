/*
 * Shows the multidimensional data arriving on its single input in a MatrixDisplay hosted inside a
 * view port. The view port and display are built lazily, when the framework is about to use the
 * ViewPortExtension, so Work does nothing before then. Work stores the incoming value in a field
 * and hands the assignment to the display through ThreadHelper.SaveInvoke, so the control is
 * updated by AsyncUpdateDataGridView rather than directly from Work.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;

using SoltaNor.Core;
using SoltaNor.Model;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;
using SoltaNor.Types.Base;

#endregion

namespace SoltaNor.Lib.Mathematics
{
    /// <summary>
    /// The matrix view node can be used to present matrices and matrix like data
    /// in 2 and 1 dimension.
    /// </summary>
    [StaticNodeInfo(typeof(NMatrixViewer), "GetNodeInfo")]
    public class NMatrixViewer : VisualNode
    {
        /// <summary>
        /// Holds one value of type T that cannot be replaced after construction.
        /// </summary>
        private class ValueWrapper<T>
        {
            private readonly T value;

            public ValueWrapper(T value)
            {
                this.value = value;
            }

            public T Value { get { return value; } }
        }



        private ViewPortExtension viewPortExtension;
        private MatrixDisplay display;
        /// <summary>
        /// Latest value read in Work; it is shared with AsyncUpdateDataGridView, which copies it
        /// into the display.
        /// </summary>
        private IMDO dataSource;


        readonly InPort iP;


        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                Resources.NMatrixViewer_Caption,
                Resources.Group_Math,
                Resources.NMatrixViewer_Description);
        }

        /// <summary>
        /// Creates an instance of the matrix display node.
        /// </summary>
        public NMatrixViewer()
            : base(true, false)
        {
            this.iP = new InPort(this, "in",
                                typeof(IMDO));
        }


        protected override void BeforeUseExtension(Type type)
        {
            base.BeforeUseExtension(type);

            if (type == typeof(ViewPortExtension)) InitViewPort();
        }

        private void InitViewPort()
        {
            // Guards against building a second view port and display if the extension is requested
            // more than once.
            if (viewPortExtension != null) return;

            viewPortExtension = new ViewPortExtension("matrixView",
                                                      Resources.NMatrixViewer_Caption);

            viewPortExtension.Icon = (Icon)Resources.MatrixViewerViewPort;
            display = new MatrixDisplay() { Dock = DockStyle.Fill };
            
            viewPortExtension.ViewPortControl = display;

            AttachExtension(viewPortExtension);

        }


        public override void Work(TokenSet ts)
        {
            // display stays null until InitViewPort has run, so tokens that arrive before the view
            // port is used are neither stored nor shown.
            if (display != null)
            {
                Token token = ts[iP];

                // The null argument is the fallback when the token carries no IMDO, and that null
                // is then passed on to the display as its data source.
                dataSource = token.GetValue<IMDO>(null);

                ThreadHelper.SaveInvoke(display, AsyncUpdateDataGridView);
            }
        }

        private void AsyncUpdateDataGridView()
        {
            display.DataSource = dataSource;
        }
    }
}
