using System.Windows.Forms;
using SoltaNor.Core;

namespace SoltaNor.Ext.Visual {
    /// <summary>
    /// helper methods for saveInviking
    /// </summary>
    public static class ThreadHelper{
        /// <summary>
        /// save invokes a simple code block
        /// </summary>
        /// <param name="c">control to invoke</param>
        /// <param name="d">method to invoke</param>
        public static void SaveInvoke(this Control c, SimpleMethod d) {
            // From another thread, d runs on the control's UI thread and the call blocks until it
            // returns; with a null control, or already on the UI thread, d runs directly on the
            // caller.
            if(c!=null && c.InvokeRequired) {
                c.Invoke(d);
            } else {
                d();
            }
        }
        /// <summary>
        /// save invokes a method with one param
        /// </summary>
        /// <typeparam name="T">type of param</typeparam>
        /// <param name="c">control to invoke</param>
        /// <param name="d">method to invoke</param>
        /// <param name="v">param</param>
        public static void SaveInvoke<T>(this Control c, GenericDelegate<T> d, T v) {
            // This overload also checks IsDisposed; for a disposed control d runs on the calling
            // thread.
            if(c != null && !c.IsDisposed && c.InvokeRequired) {
                c.Invoke(d,v);
            } else {
                d(v);
            }
        }
        /// <summary>
        /// save invokes a method with more than one params
        /// </summary>
        /// <typeparam name="T">type of params</typeparam>
        /// <param name="c">control to invoke</param>
        /// <param name="d">method to invoke</param>
        /// <param name="values">params</param>
        public static void SaveInvoke<T>(Control c, MultiGenericDelegate<T> d, params T[] values) {
            // Blocks the caller until d has run on the UI thread, like the other overloads.
            if(c != null && c.InvokeRequired) {
                c.Invoke(d,values);
            } else {
                d(values);
            }
        }
    }
}
