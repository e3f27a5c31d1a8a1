/*
 * Base for objects that a property view inspects through ICustomTypeDescriptor instead of plain
 * reflection. Most members defer to TypeDescriptor's default handling for this instance.
 * GetProperties turns each readable public property of the runtime type into a
 * DNPropertyDescriptor, so subclasses expose values just by declaring properties. Subclasses can
 * override GetProperties to swap single descriptors.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;

namespace SoltaNor.WinApp.PropertyWrapper
{
  internal class AbstractWrapper : ICustomTypeDescriptor
  {
    public virtual AttributeCollection GetAttributes()
    {
      // The true argument asks TypeDescriptor for the default description and skips this custom
      // descriptor, which would otherwise call back into these same methods.
      return TypeDescriptor.GetAttributes(this, true);
    }

    public virtual string GetClassName()
    {
      return TypeDescriptor.GetClassName(this, true);
    }

    public virtual string GetComponentName()
    {
      return TypeDescriptor.GetComponentName(this, true);
    }

    public virtual TypeConverter GetConverter()
    {
      return TypeDescriptor.GetConverter(this, true);
    }

    public virtual EventDescriptor GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent(this, true);
    }

    public virtual PropertyDescriptor GetDefaultProperty()
    {
      return TypeDescriptor.GetDefaultProperty(this, true);
    }

    public virtual object GetEditor(Type editorBaseType)
    {
      return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    public virtual EventDescriptorCollection GetEvents()
    {
      return TypeDescriptor.GetEvents(this, true);
    }

    public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
      return TypeDescriptor.GetEvents(this, attributes, true);
    }

    public virtual PropertyDescriptorCollection GetProperties()
    {
      // GetType() returns the derived wrapper type, so properties declared by subclasses are
      // included; write-only properties are left out by the CanRead test.
      System.Reflection.PropertyInfo[] properties = this.GetType().GetProperties();
      List<DNPropertyDescriptor> descriptors = new List<DNPropertyDescriptor>();
      for (int i = 0; i < properties.Length; i++)
      {
        System.Reflection.PropertyInfo item = properties[i];
        if (item.CanRead)
        {
          descriptors.Add(new DNPropertyDescriptor(item));
        }
      }

      return new PropertyDescriptorCollection(descriptors.ToArray());
    }

    public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      // Returns the same descriptors as GetProperties(), copied into a new collection; the
      // attribute array does not filter them.
      PropertyDescriptorCollection col = GetProperties();
      List<System.ComponentModel.PropertyDescriptor> list =
        new List<System.ComponentModel.PropertyDescriptor>();
      foreach (System.ComponentModel.PropertyDescriptor pd in col)
      {
        list.Add(pd);
      }

      return new PropertyDescriptorCollection(list.ToArray());
    }

    public virtual object GetPropertyOwner(PropertyDescriptor pd)
    {
      // The wrapper itself owns every property it describes, so values are read from and written
      // to this object.
      return this;
    }
  }
}
