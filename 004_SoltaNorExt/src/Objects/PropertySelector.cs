/*
 * A Windows Forms control for choosing a property of a type: the embedded typeSelector picks the
 * type, and its TypeSelected event pushes that type into Type. Setting Type, MustBeStatic or
 * Writeable rebuilds a list of properties sorted by caption and filtered through
 * ClrTools.GetProperties. The combo box holds only captions, and a selection is mapped back to its
 * PropertyInfo by comparing captions. PropertySelected is raised whenever Property changes,
 * including when it is cleared to null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace SoltaNor.Ext.Objects
{

	public partial class PropertySelector : UserControl
	{

		#region Constructor

		public PropertySelector()
		{
			InitializeComponent();
		}

		#endregion
		#region Properties

		private Type type;
		
		public Type Type {
			get { return type; }
			set 
			{
				if (type == value)
					return;
				type = value;
				InitProperties();
				// With a null type the list stays empty, so the label and combo box are disabled.
				Boolean show = Type != null;
				lblProperty.Enabled = show;
				cmbProperty.Enabled = show;
			}
		}

		private PropertyInfo propertyInfo;

		public PropertyInfo Property {
			get { return propertyInfo; }
			set {
				// This guard also ends re-entry: setting cmbProperty.SelectedItem raises
				// SelectedIndexChanged, which assigns the same Property again and returns here.
				if (propertyInfo == value)
					return;
				propertyInfo = value;
				if (propertyInfo != null)
				{
					// For a property of another type, setting typeSelector.Type raises
					// TypeSelected, which sets Type and runs InitProperties. Because propertyInfo
					// is already assigned, that rebuild selects its caption, or clears Property if
					// the filters exclude it.
					if (typeSelector.Type != propertyInfo.ReflectedType)
						typeSelector.Type = propertyInfo.ReflectedType;
					else
						cmbProperty.SelectedItem = ClrTools.GetPropertyCaption(propertyInfo);
				}
				OnPropertySelected();
			}
		}

		private Boolean mustBeStatic;

		public Boolean MustBeStatic {
			get { return mustBeStatic; }
			set {
				if (mustBeStatic == value)
					return;
				mustBeStatic = value;
				InitProperties();
			}
		}

		private Boolean writeable;

		public Boolean Writeable {
			get { return writeable; }
			set {
				if (writeable == value)
					return;
				writeable = value;
				InitProperties();
			}
		}

		#endregion
		#region Logic

		private readonly List<PropertyInfo> properties = new List<PropertyInfo>();

		private void InitProperties()
		{
			properties.Clear();
			if (Type != null)
			{
				foreach (PropertyInfo property in GoodProperties(Type))
				{
					// The same PropertyInfo is added only once.
					if (!properties.Contains(property))
						properties.Add(property);
				}
			}
			properties.Sort(delegate(PropertyInfo p1, PropertyInfo p2) 
				{ return ClrTools.GetPropertyCaption(p1).CompareTo(ClrTools.GetPropertyCaption(p2)); });
			cmbProperty.Items.Clear();
			properties.ForEach(delegate(PropertyInfo p) { cmbProperty.Items.Add(ClrTools.GetPropertyCaption(p)); });
			// A property that no longer passes the current filters is cleared, which raises
			// PropertySelected with null.
			if (Property != null && !properties.Contains(Property))
				Property = null;
			if (Property != null)
				cmbProperty.SelectedItem = ClrTools.GetPropertyCaption(Property);
		}

		private IEnumerable<PropertyInfo> GoodProperties(Type t)
		{
			return ClrTools.GetProperties(t, mustBeStatic, writeable);
		}

		#endregion
		#region Windowing

		private void typeSelector_TypeSelected(Object sender, EventArgs e)
		{
			Type = typeSelector.Type;
		}

		private void cmbProperty_SelectedIndexChanged(Object sender, EventArgs e)
		{
			// The match is by caption, so if two properties share a caption, the later one in
			// sorted order wins.
			foreach (PropertyInfo p in properties)
			{
				if (ClrTools.GetPropertyCaption(p).Equals(cmbProperty.SelectedItem))
					Property = p;
			}
		}

		#endregion
		#region Events

		public event EventHandler PropertySelected;

		protected void OnPropertySelected()
		{
			if (PropertySelected != null)
				PropertySelected(this, EventArgs.Empty);
		}

		#endregion
	}
}
