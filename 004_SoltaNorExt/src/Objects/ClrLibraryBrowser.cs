/*
 * A WinForms user control that lets the user pick one of the assemblies loaded in the current
 * AppDomain, browse its types in a tree grouped by namespace, and see the selected type's members
 * in a list. Choosing an assembly in the combo box sets Assembly, which rebuilds the tree.
 * Selecting a tree node sets Type, which switches Assembly if needed and rebuilds the member list.
 * A non-empty search text turns the tree into a flat, filtered, fully expanded view. Dragging a
 * type node or a member item raises TypeDrag or MemberDrag for the host.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SoltaNor.Ext.Objects {
	public class ClrLibraryBrowser : UserControl {
		public event EventHandler<TypeDragEventArgs> TypeDrag;
		public event EventHandler<MemberDragEventArgs> MemberDrag;

		private Assembly assembly;
		private Type type;

		private IContainer components;
		private TreeView treeTypes;
		private Splitter splitter;
		private Panel panelTop;
		private ComboBox cmbAssembly;
		private Label lblAssemblyPic;
		private ListView listMembers;
		private ColumnHeader colName;
		private Button btnSearch;
		private Label lblSearchPic;
		private TextBox txtSearch;
		private Button btnExpandAll;
		private Button btnCollapseAll;
		private CheckBox chkGroup;

		private readonly List<Assembly> assemblies = new List<Assembly>();
		/// <summary>
		/// Maps each namespace caption to its tree node during a rebuild; it is cleared at the
		/// start of each rebuild, so it only holds nodes of the current tree.
		/// </summary>
		private readonly Dictionary<string, TreeNode> nameSpaces = new Dictionary<string,TreeNode>();
		/// <summary>
		/// Shared by every instance; the image keys below and the indexes from ClrTools.ImageIndex
		/// refer into this list.
		/// </summary>
		private static readonly ImageList imgList = ClrTools.CreateObjectSymbolList();

		public ClrLibraryBrowser() {
			InitializeComponent();
			lblAssemblyPic.ImageList = imgList;
			lblAssemblyPic.ImageKey = "Assembly";
			lblSearchPic.ImageList = imgList;
			lblSearchPic.ImageKey = "Filter";
			btnSearch.ImageList = imgList;
			btnSearch.ImageKey = "Search";
			btnCollapseAll.ImageList = imgList;
			btnCollapseAll.ImageKey = "Expanded";
			btnExpandAll.ImageList = imgList;
			btnExpandAll.ImageKey = "Collapsed";
			chkGroup.ImageList = imgList;
			chkGroup.ImageKey = "Group";
			treeTypes.ImageList = imgList;
			treeTypes.ImageKey = "Class";
			listMembers.SmallImageList = imgList;
			// Runs last because it fills the combo box and builds the tree, which needs the
			// controls from InitializeComponent and the image lists set above.
			InitAssemblies();
		}

		public Assembly Assembly {
			get {
				return assembly;
			}
			
			private set {
				// The early return stops a repeated selection from rebuilding the tree, and it
				// ends the round trip where setting cmbAssembly.SelectedItem fires
				// SelectedIndexChanged, which assigns the same assembly again.
				if (assembly == value)
					return;
				assembly = value;
				var s = ClrTools.GetAssemblyCaption(assembly);
				// The combo is only updated when its caption differs, so a change that came from
				// the combo itself is not written back; a null assembly leaves the combo selection
				// as it is.
				if (assembly != null && !s.Equals(cmbAssembly.SelectedItem))
					cmbAssembly.SelectedItem = s;
				treeTypes.Enabled = assembly != null;
				InitTypes();
			}
		}

		public Type Type {
			get {
				return type;
			}

			set {
				if (type == value)
					return;
				type = value;
				// A type from another assembly switches Assembly first, which rebuilds the tree; a
				// null type keeps the current assembly and only refreshes the member list.
				if (type != null)
					Assembly = type.Assembly;
				InitMembers();
			}
		}

		protected void OnTypeDrag(Type t) {
			if (TypeDrag != null)
				TypeDrag(this, new TypeDragEventArgs(t, treeTypes));
		}

		protected void OnMemberDrag(MemberInfo m) {
			if (MemberDrag != null)
				MemberDrag(this, new MemberDragEventArgs(m, listMembers));
		}

		private void InitAssemblies() {
			assemblies.Clear();
			assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
			// Sorting by caption gives the combo box alphabetical entries; the selection handler
			// matches by caption, not by index.
			assemblies.Sort((a1, a2) => ClrTools.GetAssemblyCaption(a1).CompareTo(ClrTools.GetAssemblyCaption(a2)));
			cmbAssembly.Items.Clear();
			assemblies.ForEach(a => cmbAssembly.Items.Add(ClrTools.GetAssemblyCaption(a)));
			// Clears an assembly that is no longer in the list; otherwise the tree is rebuilt for
			// the current one.
			if (Assembly != null && !assemblies.Contains(Assembly))
				Assembly = null;
			else
				InitTypes();
			if (Assembly != null)
				cmbAssembly.SelectedItem = ClrTools.GetAssemblyCaption(Assembly);
		}

		private static IEnumerable<Type> GoodTypes(Assembly a, bool noNested) {
			return ClrTools.GetTypes(a, noNested);
		}

		private static IEnumerable<Type> GoodNestedTypes(Type t) {
			return ClrTools.GetTypes(t);
		}

		/// <summary>
		/// Passes false for noNested, so nested types are listed flat under their namespace next to
		/// top-level ones. The match is case-insensitive on the full name, so the search "list"
		/// matches "System.Collections.Generic.List`1". Namespaces with no match get no node.
		/// </summary>
		private void InitTypesWithSearch() {
			var search = txtSearch.Text.ToLower();
			nameSpaces.Clear();
			treeTypes.BeginUpdate();
			treeTypes.Nodes.Clear();
			if (Assembly != null) {
				var types = new List<Type>(GoodTypes(Assembly, false));
				types.Sort((t1, t2) => t1.FullName.CompareTo(t2.FullName));
				var nodes = new List<TreeNode>();
				foreach (var t in types) {
					if (t.FullName.ToLower().Contains(search)) {
						string s = ClrTools.GetNamespaceCaption(t.Namespace);
						TreeNode n;
						if (!nameSpaces.ContainsKey(s)) {
							n = new TreeNode(s, 14, 14);
							n.Tag = s;
							nodes.Add(n);
							nameSpaces.Add(s, n);
						} else {
							n = nameSpaces[s];
						}
						var index = ClrTools.ImageIndex(t);
						var tn = new TreeNode(ClrTools.GetTypeCaption(t), index, index);
						n.Nodes.Add(tn);
						tn.Tag = t;
					}
				}
				foreach (var n in nodes) {
					treeTypes.Nodes.Add(n);
				}
				treeTypes.ExpandAll();
			}
			treeTypes.EndUpdate();
		}

		/// <summary>
		/// Without search text, only top-level types sit under the namespace nodes, and nested
		/// types hang below their declaring type through GatherSubTypes.
		/// </summary>
		private void InitTypes() {
			if (txtSearch.Text.Length > 0) {
				InitTypesWithSearch();
				return;
			}
			nameSpaces.Clear();
			treeTypes.SuspendLayout();
			treeTypes.Nodes.Clear();
			if (Assembly != null) {
				var types = new List<Type>(GoodTypes(Assembly, true));
				types.Sort((t1, t2) => t1.FullName.CompareTo(t2.FullName));
				var nodes = new List<TreeNode>();
				foreach (Type t in types) {
					string s = ClrTools.GetNamespaceCaption(t.Namespace);
					TreeNode n;
					if (!nameSpaces.ContainsKey(s)) {
						n = new TreeNode(s, 14, 14);
						n.Tag = s;
						nodes.Add(n);
						nameSpaces.Add(s, n);
					} else {
						n = nameSpaces[s];
					}
					var index = ClrTools.ImageIndex(t);
					var tn = new TreeNode(ClrTools.GetTypeCaption(t, false), index, index);
					n.Nodes.Add(tn);
					tn.Tag = t;
					GatherSubTypes(t, tn);
				}
				foreach (var n in nodes) {
					treeTypes.Nodes.Add(n);
				}
			}
			treeTypes.ResumeLayout(true);
		}

		/// <summary>
		/// Recurses once per nesting level, sorting each level by full name before adding it under
		/// tn.
		/// </summary>
		private static void GatherSubTypes(Type t, TreeNode tn) {
			var nested = new List<Type>(GoodNestedTypes(t));
			if (nested.Count == 0)
				return;
			nested.Sort((t1, t2) => t1.FullName.CompareTo(t2.FullName));
			foreach (var n in nested) {
				var index = ClrTools.ImageIndex(n);
				var ntn = new TreeNode(ClrTools.GetTypeCaption(n, false), index, index);
				ntn.Tag = n;
				tn.Nodes.Add(ntn);
				GatherSubTypes(n, ntn);
			}
		}

		/// <summary>
		/// Each member becomes one item. Its image key picks the static or instance icon, and its
		/// group key matches a group Name set in InitializeComponent.
		/// </summary>
		private void InitMembers() {
			listMembers.BeginUpdate();
			if (Type != null) {
				var groups = listMembers.Groups;
				var items = listMembers.Items;
				items.Clear();
				var list = new List<ListViewItem>();
				foreach (var c in ClrTools.GetConstructors(Type)) {
					var li = new ListViewItem(new[] { ClrTools.GetConstructorCaption(c) }, "Constructor", groups["constructor"]);
					li.Tag = c;
					list.Add(li);
				}
				foreach (var e in ClrTools.GetEvents(Type)) {
					var li = new ListViewItem(new[] { ClrTools.GetEventCaption(e) }, e.GetAddMethod(true).IsStatic ? "Event_Static" : "Event", groups["event"]);
					li.Tag = e;
					list.Add(li);
				}
				foreach (var f in ClrTools.GetFields(Type)) {
					// In an enum, every field except value__ goes to the enumitem group with the
					// EnumItem icon; value__ stays among ordinary fields. Otherwise literal fields
					// get the Constant icon before the static check.
					var li = new ListViewItem(new[] { ClrTools.GetFieldCaption(f) }, Type.IsEnum && !f.Name.Equals("value__") ? "EnumItem" : f.IsLiteral ? "Constant" : f.IsStatic ? "Field_Static" : "Field", Type.IsEnum && !f.Name.Equals("value__") ? groups["enumitem"] : groups["field"]);
					li.Tag = f;
					list.Add(li);
				}
				foreach (var p in ClrTools.GetProperties(Type)) {
					// Writable properties take the static flag from the setter, read-only ones
					// from the getter.
					var li = new ListViewItem(new[] { ClrTools.GetPropertyCaption(p) }, p.CanWrite ? p.GetSetMethod(true).IsStatic ? "Properties_Static" : "Properties" : p.GetGetMethod(true).IsStatic ? "Properties_Readonly_Static" : "Properties_Readonly", groups["property"]);
					li.Tag = p;
					list.Add(li);
				}
				var ml = ClrTools.GetMethods(Type);
				foreach (var m in ml) {
					var li = new ListViewItem(new[] { ClrTools.GetMethodCaption(m) }, m.IsStatic ? "Method_Static" : "Method", groups["method"]);
					li.Tag = m;
					list.Add(li);
				}
				// All kinds are sorted together by caption; the groups still separate them while
				// ShowGroups is on.
				list.Sort((i1, i2) => i1.SubItems[0].Text.CompareTo(i2.SubItems[0].Text));
				list.ForEach(li => items.Add(li));
			}
			listMembers.EndUpdate();
		}

		/// <summary>
		/// Returns true when at least two entries share method's name, which includes method itself
		/// if it is in the sequence.
		/// </summary>
		private static bool IsOverloaded(IEnumerable<MethodInfo> methods, MethodInfo method) {
			int i = 0;
			foreach (MethodInfo m in methods) {
				if (m.Name == method.Name)
					i++;
			}
			return i > 1;
		}

		#region UI

		/// <summary>
		/// Scans every assembly, so if two share a caption, the last one wins.
		/// </summary>
		private void cmbAssembly_SelectedIndexChanged(object sender, EventArgs e) {
			foreach (var a in assemblies) {
				if (ClrTools.GetAssemblyCaption(a).Equals(cmbAssembly.SelectedItem))
					Assembly = a;
			}
		}

		private void btnSearch_Click(object sender, EventArgs e) {
			InitTypes();
		}

		/// <summary>
		/// Return runs the search; Escape clears the text and rebuilds the normal nested tree.
		/// </summary>
		private void txtSearch_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
			if (e.KeyCode == Keys.Return)
				btnSearch_Click(btnSearch, EventArgs.Empty);
			else if (e.KeyCode == Keys.Escape) {
				txtSearch.Text = "";
				btnSearch_Click(btnSearch, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Namespace nodes carry their caption string as Tag, so selecting one clears Type.
		/// </summary>
		private void treeTypes_AfterSelect(object sender, TreeViewEventArgs e) {
			if (e.Node.Tag is Type)
				Type = (Type)e.Node.Tag;
			else
				Type = null;
		}

		private void btnCollapseAll_Click(object sender, EventArgs e) {
			treeTypes.CollapseAll();
		}

		private void btnExpandAll_Click(object sender, EventArgs e) {
			treeTypes.ExpandAll();
		}

		/// <summary>
		/// The icon shows the current mode: Group while grouped, Sort while the list is one sorted
		/// run.
		/// </summary>
		private void chkGroup_CheckedChanged(object sender, EventArgs e) {
			listMembers.ShowGroups = chkGroup.Checked;
			chkGroup.ImageKey = chkGroup.Checked ? "Group" : "Sort";
		}

		/// <summary>
		/// Only type nodes start a drag; namespace nodes are ignored.
		/// </summary>
		private void treeTypes_ItemDrag(object sender, ItemDragEventArgs e) {
			var n = e.Item as TreeNode;
			if (n != null && n.Tag is Type)
				OnTypeDrag((Type)n.Tag);
		}

		private void listMembers_ItemDrag(object sender, ItemDragEventArgs e) {
			var li = e.Item as ListViewItem;
			if (li != null && li.Tag is MemberInfo)
				OnMemberDrag((MemberInfo)li.Tag);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The Name of each ListViewGroup here is the key that InitMembers looks up in
		/// listMembers.Groups.
		/// </summary>
		private void InitializeComponent() {
			var groupConstructor = new ListViewGroup("Konstruktoren", HorizontalAlignment.Left);
			var groupEnumItem = new ListViewGroup("Aufzählung", HorizontalAlignment.Left);
			var groupField = new ListViewGroup("Felder", HorizontalAlignment.Left);
			var groupEvent = new ListViewGroup("Ereignisse", HorizontalAlignment.Left);
			var groupProperty = new ListViewGroup("Eigenschaften", HorizontalAlignment.Left);
			var groupMethod = new ListViewGroup("Methoden", HorizontalAlignment.Left);
			treeTypes = new TreeView();
			splitter = new Splitter();
			panelTop = new Panel();
			chkGroup = new CheckBox();
			btnExpandAll = new Button();
			btnCollapseAll = new Button();
			btnSearch = new Button();
			lblSearchPic = new Label();
			txtSearch = new TextBox();
			cmbAssembly = new ComboBox();
			lblAssemblyPic = new Label();
			listMembers = new ListView();
			colName = new ColumnHeader();
			panelTop.SuspendLayout();
			SuspendLayout();
			// treeTypes
			treeTypes.Dock = DockStyle.Fill;
			treeTypes.HideSelection = false;
			treeTypes.Location = new Point(0, 51);
			treeTypes.Name = "treeTypes";
			treeTypes.Size = new Size(311, 190);
			treeTypes.TabIndex = 0;
			treeTypes.AfterSelect += treeTypes_AfterSelect;
			treeTypes.ItemDrag += treeTypes_ItemDrag;
			// splitter
			splitter.Dock = DockStyle.Bottom;
			splitter.Location = new Point(0, 241);
			splitter.Name = "splitter";
			splitter.Size = new Size(311, 4);
			splitter.TabIndex = 2;
			splitter.TabStop = false;
			// panelTop
			panelTop.Controls.Add(chkGroup);
			panelTop.Controls.Add(btnExpandAll);
			panelTop.Controls.Add(btnCollapseAll);
			panelTop.Controls.Add(btnSearch);
			panelTop.Controls.Add(lblSearchPic);
			panelTop.Controls.Add(txtSearch);
			panelTop.Controls.Add(cmbAssembly);
			panelTop.Controls.Add(lblAssemblyPic);
			panelTop.Dock = DockStyle.Top;
			panelTop.Location = new Point(0, 0);
			panelTop.Name = "panelTop";
			panelTop.Size = new Size(311, 51);
			panelTop.TabIndex = 3;
			// chkGroup
			chkGroup.Appearance = Appearance.Button;
			chkGroup.Checked = true;
			chkGroup.CheckState = CheckState.Checked;
			chkGroup.Location = new Point(53, 26);
			chkGroup.Margin = new Padding(1, 3, 1, 3);
			chkGroup.Name = "chkGroup";
			chkGroup.Size = new Size(24, 22);
			chkGroup.TabIndex = 5;
			chkGroup.UseVisualStyleBackColor = true;
			chkGroup.CheckedChanged += chkGroup_CheckedChanged;
			// btnExpandAll
			btnExpandAll.ImageAlign = ContentAlignment.MiddleLeft;
			btnExpandAll.Location = new Point(28, 26);
			btnExpandAll.Margin = new Padding(1, 3, 1, 3);
			btnExpandAll.Name = "btnExpandAll";
			btnExpandAll.Size = new Size(24, 22);
			btnExpandAll.TabIndex = 4;
			btnExpandAll.UseVisualStyleBackColor = true;
			btnExpandAll.Click += btnExpandAll_Click;
			// btnCollapseAll
			btnCollapseAll.ImageAlign = ContentAlignment.MiddleLeft;
			btnCollapseAll.Location = new Point(3, 26);
			btnCollapseAll.Margin = new Padding(1, 3, 1, 3);
			btnCollapseAll.Name = "btnCollapseAll";
			btnCollapseAll.Size = new Size(24, 22);
			btnCollapseAll.TabIndex = 4;
			btnCollapseAll.UseVisualStyleBackColor = true;
			btnCollapseAll.Click += btnCollapseAll_Click;
			// btnSearch
			btnSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnSearch.Location = new Point(284, 26);
			btnSearch.Margin = new Padding(1, 3, 3, 3);
			btnSearch.Name = "btnSearch";
			btnSearch.Size = new Size(24, 22);
			btnSearch.TabIndex = 4;
			btnSearch.UseVisualStyleBackColor = true;
			btnSearch.Click += btnSearch_Click;
			// lblSearchPic
			lblSearchPic.Location = new Point(81, 27);
			lblSearchPic.Margin = new Padding(3, 0, 1, 0);
			lblSearchPic.Name = "lblSearchPic";
			lblSearchPic.Size = new Size(18, 20);
			lblSearchPic.TabIndex = 3;
			// txtSearch
			txtSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtSearch.Location = new Point(101, 27);
			txtSearch.Margin = new Padding(1, 2, 1, 1);
			txtSearch.Name = "txtSearch";
			txtSearch.Size = new Size(181, 20);
			txtSearch.TabIndex = 2;
			txtSearch.PreviewKeyDown += txtSearch_PreviewKeyDown;
			// cmbAssembly
			cmbAssembly.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cmbAssembly.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbAssembly.FormattingEnabled = true;
			cmbAssembly.Location = new Point(23, 3);
			cmbAssembly.Margin = new Padding(1, 3, 3, 1);
			cmbAssembly.MaxDropDownItems = 20;
			cmbAssembly.Name = "cmbAssembly";
			cmbAssembly.Size = new Size(285, 21);
			cmbAssembly.TabIndex = 1;
			cmbAssembly.SelectedIndexChanged += cmbAssembly_SelectedIndexChanged;
			// lblAssemblyPic
			lblAssemblyPic.Location = new Point(3, 3);
			lblAssemblyPic.Margin = new Padding(3, 0, 1, 0);
			lblAssemblyPic.Name = "lblAssemblyPic";
			lblAssemblyPic.Size = new Size(18, 21);
			lblAssemblyPic.TabIndex = 0;
			// listMembers
			listMembers.Columns.AddRange(new[] { colName });
			listMembers.Dock = DockStyle.Bottom;
			listMembers.FullRowSelect = true;
			groupConstructor.Header = "Konstruktoren";
			groupConstructor.Name = "constructor";
			groupEnumItem.Header = "Aufzählung";
			groupEnumItem.Name = "enumitem";
			groupField.Header = "Felder";
			groupField.Name = "field";
			groupEvent.Header = "Ereignisse";
			groupEvent.Name = "event";
			groupProperty.Header = "Eigenschaften";
			groupProperty.Name = "property";
			groupMethod.Header = "Methoden";
			groupMethod.Name = "method";
			listMembers.Groups.AddRange(new[] { groupConstructor, groupEnumItem, groupField, groupEvent, groupProperty, groupMethod });
			listMembers.HeaderStyle = ColumnHeaderStyle.None;
			listMembers.Location = new Point(0, 245);
			listMembers.MultiSelect = false;
			listMembers.Name = "listMembers";
			listMembers.ShowItemToolTips = true;
			listMembers.Size = new Size(311, 193);
			listMembers.TabIndex = 4;
			listMembers.UseCompatibleStateImageBehavior = false;
			listMembers.View = View.Details;
			listMembers.ItemDrag += listMembers_ItemDrag;
			// colName
			colName.Text = "Name";
			colName.Width = 400;
			// ClrLibraryBrowser
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(treeTypes);
			Controls.Add(splitter);
			Controls.Add(listMembers);
			Controls.Add(panelTop);
			Name = "CLRLibraryBrowser";
			Size = new Size(311, 438);
			panelTop.ResumeLayout(false);
			panelTop.PerformLayout();
			ResumeLayout(false);
		}
		#endregion
	}
}
