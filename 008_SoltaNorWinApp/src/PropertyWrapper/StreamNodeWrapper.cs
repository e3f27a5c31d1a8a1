/*
 * Extends the node view with a stream node's synchronization settings, casting the stored node
 * back to StreamNode, which the constructor guarantees it is.
 */
using System.ComponentModel;
using SoltaNor.Core;
using SoltaNor.WinApp.PropertySupport;

namespace SoltaNor.WinApp.PropertyWrapper
{
  internal class StreamNodeWrapper : NodeWrapper
  {
    public StreamNodeWrapper(StreamNode node)
      : base(node) { }

    [DNCategory(DNCategoryTyp.Info)]
    public bool IsSyncModeChangeable
    {
      get { return ((StreamNode)node).IsSynchronizationModeChangeable; }
    }

    [DNCategory(DNCategoryTyp.Configuration)]
    public SynchronizationMode SynchronizationMode
    {
      get { return ((StreamNode)node).SynchronizationMode; }
      set { ((StreamNode)node).SynchronizationMode = value; }
    }

    public override PropertyDescriptorCollection GetProperties()
    {
      PropertyDescriptorCollection col = base.GetProperties();
      System.Collections.Generic.List<PropertyDescriptor> list = new System.Collections.Generic.List<PropertyDescriptor>();
      foreach (PropertyDescriptor pd in col)
      {
        // While the node does not allow its synchronization mode to change, that entry is wrapped
        // read-only so the view shows it greyed out; the base class filtering has already run on
        // col.
        if (pd.Name == "SynchronizationMode" && !((StreamNode)node).IsSynchronizationModeChangeable)
        {
          list.Add(new ReadOnlyPropertyDescriptor(pd));
        }
        else
        {
          list.Add(pd);
        }
      }

      return new PropertyDescriptorCollection(list.ToArray());
    }
  }
}
