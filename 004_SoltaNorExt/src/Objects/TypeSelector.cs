/*
 * A Windows Forms control of three cascading drop-down lists that choose an assembly, then a
 * namespace within it, then a type within that namespace. Assemblies come from the current
 * AppDomain at construction. Choosing an assembly refills the namespaces, and choosing a namespace
 * refills the types. Setting Type from outside drives the cascade backwards by setting Assembly
 * and NameSpace. Each list keeps objects beside their combo captions, and a selection maps back by
 * caption equality. The equality guards in the setters end the re-entry caused when setting
 * SelectedItem raises SelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace SoltaNor.Ext.Objects
{

	public partial class TypeSelector : UserControl
	{

		#region Constructor

		public TypeSelector()
		{
			InitializeComponent();
			InitAssemblies();
		}

		#endregion
		#region Logic

		private readonly List<Assembly> assemblies = new List<Assembly>();
		private readonly List<String> nameSpaces = new List<String>();
		private readonly List<Type> types = new List<Type>();

		private void InitAssemblies()
		{
			assemblies.Clear();
			assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
			assemblies.Sort(delegate(Assembly a1, Assembly a2) 
				{ return ClrTools.GetAssemblyCaption(a1).CompareTo(ClrTools.GetAssemblyCaption(a2)); });
			cmbAssembly.Items.Clear();
			assemblies.ForEach(delegate(Assembly a) { cmbAssembly.Items.Add(ClrTools.GetAssemblyCaption(a)); });
			// Either branch rebuilds the namespaces once, because the Assembly setter itself calls
			// InitNamespaces.
			if (Assembly != null && !assemblies.Contains(Assembly))
				Assembly = null;
			else
				InitNamespaces();
			if (Assembly != null)
				cmbAssembly.SelectedItem = ClrTools.GetAssemblyCaption(Assembly);
		}

		private void InitNamespaces()
		{
			nameSpaces.Clear();
			if (Assembly != null)
			{
				String ns;
				foreach (Type t in GoodTypes(Assembly))
				{
					// A type in the global namespace contributes null, which stays in the list as
					// an entry shown through GetNamespaceCaption.
					ns = t.Namespace;
					if (!nameSpaces.Contains(ns))
						nameSpaces.Add(ns);
				}
			}
			nameSpaces.Sort();
			cmbNamespace.Items.Clear();
			nameSpaces.ForEach(delegate(String ns) { cmbNamespace.Items.Add(ClrTools.GetNamespaceCaption(ns)); });
			if (NameSpace != null && !nameSpaces.Contains(NameSpace))
				NameSpace = null;
			else
				InitTypes();
			if (NameSpace != null)
				cmbNamespace.SelectedItem = ClrTools.GetNamespaceCaption(NameSpace);
		}

		private String GetNamespace(Type t)
		{
			// A nested type is grouped by the namespace of its outermost declaring type, found by
			// walking DeclaringType upward.
			return t.IsNested ? GetNamespace(t.DeclaringType) : t.Namespace;
		}

		private void InitTypes()
		{
			types.Clear();
			if (Assembly != null)
			{
				foreach (Type t in GoodTypes(Assembly))
				{
					// String.Equals with two nulls is true, so a null NameSpace lists the
					// global-namespace types.
					if (String.Equals(GetNamespace(t), NameSpace))
						types.Add(t);
				}
			}
			types.Sort(delegate(Type t1, Type t2) 
				{ return ClrTools.GetTypeCaption(t1).CompareTo(ClrTools.GetTypeCaption(t2)); });
			cmbType.Items.Clear();
			types.ForEach(delegate(Type t) { cmbType.Items.Add(ClrTools.GetTypeCaption(t)); });
			if (Type != null)
				cmbType.SelectedItem = ClrTools.GetTypeCaption(Type);
			if (Type != null)
			{
				// A type from another assembly or namespace is cleared, which raises TypeSelected
				// with null.
				if (Type.Assembly != Assembly || Type.Namespace != NameSpace)
					Type = null;
			}
			if (Type != null)
				cmbType.SelectedItem = ClrTools.GetTypeCaption(Type);
		}

		#endregion
		#region Properties

		private Assembly assembly;

		public Assembly Assembly {
			get { return assembly; }
			private set
			{
				if (assembly == value)
					return;
				assembly = value;
				String caption = ClrTools.GetAssemblyCaption(assembly);
				if (assembly != null && !caption.Equals(cmbAssembly.SelectedItem))
					cmbAssembly.SelectedItem = caption;
				InitNamespaces();
				Boolean ok = assembly != null;
				lblNamespace.Enabled = ok;
				cmbNamespace.Enabled = ok;
			}
		}

		private String nameSpace;
		
		public String NameSpace {
			get { return nameSpace; }
			private set
			{
				if (nameSpace == value)
					return;
				nameSpace = value;
				String caption = ClrTools.GetNamespaceCaption(nameSpace);
				// A null namespace is selected in the combo box only when the global namespace is
				// one of the entries.
				if (nameSpace != null || nameSpaces.Contains(null))
				{
					if (!caption.Equals(cmbNamespace.SelectedItem))
						cmbNamespace.SelectedItem = caption;
				}
				InitTypes();
				// The type list is usable once a namespace is chosen, or when null itself is a
				// valid choice for the global namespace.
				Boolean ok = nameSpaces.Contains(null) || nameSpace != null;
				lblType.Enabled = ok;
				cmbType.Enabled = ok;
			}
		}
		
		private Type type;

		public Type Type {
			get { return type; }
			set 
			{ 
				if (type == value)
					return;
				type = value;
				if (type != null)
				{
					Assembly = type.Assembly;
					// Setting Assembly can run InitNamespaces and InitTypes, and those can set
					// Type to null while NameSpace still holds the old value. Reassigning the
					// field restores the requested type before NameSpace is set.
					type = value;
					NameSpace = type.Namespace;
				}
				OnTypeSelected();
			}
		}

		#endregion
		#region Windowing

		private void cmbAssembly_SelectedIndexChanged(Object sender, EventArgs e)
		{
			foreach (Assembly a in assemblies)
			{
				// Every assembly whose caption equals the selection is assigned in turn, so the
				// last match wins.
				if (ClrTools.GetAssemblyCaption(a).Equals(cmbAssembly.SelectedItem))
					Assembly = a;
			}
		}

		private void cmbNamespace_SelectedIndexChanged(Object sender, EventArgs e)
		{
			foreach (String ns in nameSpaces)
			{
				if (ClrTools.GetNamespaceCaption(ns).Equals(cmbNamespace.SelectedItem))
					NameSpace = ns;
			}
		}

		private void cmbType_SelectedIndexChanged(Object sender, EventArgs e)
		{
			foreach (Type t in types)
			{
				if (ClrTools.GetTypeCaption(t).Equals(cmbType.SelectedItem))
					Type = t;
			}
		}

		private static IEnumerable<Type> GoodTypes(Assembly assembly)
		{
			return ClrTools.GetTypes(assembly, false);
		}

		#endregion
		#region Events

		public event EventHandler TypeSelected;

		protected void OnTypeSelected()
		{
			if (TypeSelected != null)
				TypeSelected(this, EventArgs.Empty);
		}

		#endregion
	}
}
