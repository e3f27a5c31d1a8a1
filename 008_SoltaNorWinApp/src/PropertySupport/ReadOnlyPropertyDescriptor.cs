/*
 * Wraps an existing property descriptor so that property views report it as read-only. Everything
 * else, from name and category to value access and change notification, is passed on to the
 * wrapped descriptor. The node wrappers use it to lock single properties depending on node state.
 */
using System;
using System.ComponentModel;

namespace SoltaNor.WinApp.PropertySupport
{
  class ReadOnlyPropertyDescriptor : PropertyDescriptor
  {
    /// <summary>
    /// The wrapped descriptor that every member except IsReadOnly forwards to.
    /// </summary>
    private readonly PropertyDescriptor pd = null;    
    
    /// <summary>
    /// Passing pd to the base constructor also copies its name and attributes into the base
    /// descriptor; the stored reference supplies everything else.
    /// </summary>
    public ReadOnlyPropertyDescriptor(PropertyDescriptor pd)
      : base(pd) 
    {
      this.pd = pd;
    }

    public override bool IsReadOnly
    {
      // Always true, whatever the wrapped descriptor says; this is the only answer not taken from
      // pd.
      get
      {
        return true;
      }
    }

    public override void AddValueChanged(object component, EventHandler handler)
    {
      // Change handlers are registered on the wrapped descriptor, so value change notification
      // works as it does for the unwrapped property.
      pd.AddValueChanged(component, handler);
    }

    public override AttributeCollection Attributes
    {
      get
      {
        return pd.Attributes;
      }
    }

    public override bool CanResetValue(object component)
    {
      return pd.CanResetValue(component);
    }

    public override string Category
    {
      get
      {
        return pd.Category;
      }
    }

    public override Type ComponentType
    {
      get
      {
        return pd.ComponentType;
      }
    }

    /// <summary>
    /// The wrapped converter, and the editor from GetEditor below, are handed back unchanged, so
    /// display and formatting match the unwrapped property.
    /// </summary>
    public override TypeConverter Converter
    {
      get
      {
        return pd.Converter;
      }
    }

    public override string Description
    {
      get
      {
        return pd.Description;
      }
    }

    public override bool DesignTimeOnly
    {
      get
      {
        return pd.DesignTimeOnly;
      }
    }

    public override string DisplayName
    {
      get
      {
        return pd.DisplayName;
      }
    }

    public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
    {
      return pd.GetChildProperties(instance, filter);
    }

    public override object GetEditor(Type editorBaseType)
    {
      return pd.GetEditor(editorBaseType);
    }

    public override object GetValue(object component)
    {
      return pd.GetValue(component);
    }

    public override bool IsBrowsable
    {
      get
      {
        return pd.IsBrowsable;
      }
    }

    public override bool IsLocalizable
    {
      get
      {
        return pd.IsLocalizable;
      }
    }

    public override string Name
    {
      get
      {
        return pd.Name;
      }
    }

    public override Type PropertyType
    {
      get
      {
        return pd.PropertyType;
      }
    }

    public override void RemoveValueChanged(object component, EventHandler handler)
    {
      pd.RemoveValueChanged(component, handler);
    }

    public override void ResetValue(object component)
    {
      pd.ResetValue(component);
    }

    public override void SetValue(object component, object value)
    {
      pd.SetValue(component, value);
    }

    public override bool ShouldSerializeValue(object component)
    {
      return pd.ShouldSerializeValue(component);
    }

    public override bool SupportsChangeEvents
    {
      get
      {
        return pd.SupportsChangeEvents;
      }
    }

    public override string ToString()
    {
      return pd.ToString();
    }
  }
}
