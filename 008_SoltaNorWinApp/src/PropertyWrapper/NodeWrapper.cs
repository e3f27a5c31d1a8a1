/*
 * Presents a node's type information as read-only entries and its name, description and
 * parallelizing mode as editable ones. Each getter and setter reads or writes the wrapped node
 * directly, so edits take effect on the node at once. The DNCategory attributes group the entries,
 * and GetProperties can swap a descriptor for a read-only wrapper depending on node state.
 */
using System.ComponentModel;
using SoltaNor.Core;
using SoltaNor.WinApp.PropertySupport;

namespace SoltaNor.WinApp.PropertyWrapper
{
  internal class NodeWrapper : AbstractWrapper
  {
    /// <summary>
    /// Protected so that derived wrappers, such as the stream node wrapper, can cast it to their
    /// own node type.
    /// </summary>
    protected readonly INode node;

    public NodeWrapper(INode node)
    {
      this.node = node;
    }

    [DNCategory(DNCategoryTyp.Info)]
    public string TypeName
    {
      get { return node.GetType().FullName; }
    }

    [DNCategory(DNCategoryTyp.Info)]
    public string TypeGroup
    {
      get { return node.TypeGroup; }
    }

    [DNCategory(DNCategoryTyp.Info)]
    public string TypeCaption
    {
      get { return node.TypeCaption; }
    }

    [DNCategory(DNCategoryTyp.Info)]
    public string TypeDescription
    {
      get { return node.TypeDescription; }
    }

    [DNCategory(DNCategoryTyp.Info)]
    public int Id
    {
      get { return node.Id; }
    }

    [DNCategory(DNCategoryTyp.Info)]
    public bool IsParallelizable
    {
      get { return node.IsParallelizable; }
    }

    [DNCategory(DNCategoryTyp.Default)]
    [DefaultValue("Node")]
    public string Name
    {
      get { return node.Name; }
      set { node.Name = value; }
    }

    [DNCategory(DNCategoryTyp.Default)]
    [DefaultValue("No description")]
    public string Description
    {
      get { return node.Description; }
      set { node.Description = value; }
    }

    [DNCategory(DNCategoryTyp.Configuration)]
    [DefaultValue(Parallelizing.MultiThreaded)]
    public Parallelizing Parallelizing
    {
      get { return node.Parallelizing; }
      set { node.Parallelizing = value; }
    }

    public override PropertyDescriptorCollection GetProperties()
    {
      PropertyDescriptorCollection col = base.GetProperties();
      System.Collections.Generic.List<PropertyDescriptor> list = new System.Collections.Generic.List<PropertyDescriptor>();
      foreach (PropertyDescriptor pd in col)
      {
        // Only a descriptor named exactly "IsParallel" is wrapped, and only while the node reports
        // that it cannot run in parallel; all others pass through unchanged.
        if (pd.Name == "IsParallel" && !node.IsParallelizable)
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
