using System.Windows.Forms;
using System.Xml.Serialization;

namespace SoltaNor.Ext.Visual {
    /// <summary>
    /// delegate for generic values
    /// </summary>
    /// <typeparam name="T">the parameter type</typeparam>
    /// <param name="v">the parameter</param>
    public delegate void GenericDelegate<T>(T v);
}
