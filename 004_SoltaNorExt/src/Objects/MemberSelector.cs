/*
 * Lets the user pick a member of a .NET type: a TypeSelector on top supplies the type, and a
 * drop-down list shows that type's members by caption. Choosing a type sets Type, which rebuilds
 * the list from the derived class's GoodMembers and enables the list only while a type is chosen.
 * Choosing a caption sets Member, which raises MemberSelected. The derived selectors expose Member
 * and MemberSelected under typed names, and FieldSelector rebuilds the list whenever its filters
 * change.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace SoltaNor.Ext.Objects
{
	/// <summary>
	/// A TypeSelector plus a combo box listing the members of the chosen type, in the pattern of
	/// PropertySelector; the derived selectors say which members are offered.
	/// </summary>
	public abstract class MemberSelector : UserControl
	{
		protected MemberSelector(String caption)
		{
			InitializeComponent();
			lblMember.Text = caption;
		}

		private Type type;

		public Type Type {
			get { return type; }
			set
			{
				if (type == value)
					return;
				type = value;
				InitMembers();
				Boolean show = Type != null;
				lblMember.Enabled = show;
				cmbMember.Enabled = show;
			}
		}

		private MemberInfo member;

		protected MemberInfo Member {
			get { return member; }
			set {
				if (member == value)
					return;
				// The member is stored before the type selector changes, so a rebuild caused by
				// the type change keeps it and selects its caption.
				member = value;
				if (member != null)
				{
					if (typeSelector.Type != member.ReflectedType)
						typeSelector.Type = member.ReflectedType;
					else
						cmbMember.SelectedItem = ClrTools.GetMemberCaption(member);
				}
				OnMemberSelected();
			}
		}

		private readonly List<MemberInfo> members = new List<MemberInfo>();

		/// <summary>
		/// Rebuilds the list; derived selectors call it when a filter changes.
		/// </summary>
		protected void InitMembers()
		{
			members.Clear();
			if (Type != null)
			{
				// GoodMembers may yield a member more than once; the Contains check keeps only the
				// first.
				foreach (MemberInfo m in GoodMembers(Type))
				{
					if (!members.Contains(m))
						members.Add(m);
				}
			}
			// Captions are the only link between combo items and members, so the list is sorted by
			// caption and the combo is filled in that same order.
			members.Sort((m1, m2) => ClrTools.GetMemberCaption(m1).CompareTo(ClrTools.GetMemberCaption(m2)));
			cmbMember.Items.Clear();
			members.ForEach(m => cmbMember.Items.Add(ClrTools.GetMemberCaption(m)));
			// A member the new type or filter no longer offers is cleared, which raises
			// MemberSelected with a null member.
			if (Member != null && !members.Contains(Member))
				Member = null;
			if (Member != null)
				cmbMember.SelectedItem = ClrTools.GetMemberCaption(Member);
		}

		protected abstract IEnumerable<MemberInfo> GoodMembers(Type t);

		private void typeSelector_TypeSelected(Object sender, EventArgs e)
		{
			Type = typeSelector.Type;
		}

		private void cmbMember_SelectedIndexChanged(Object sender, EventArgs e)
		{
			// The chosen caption is matched back to a member; if two members share a caption, the
			// later one in sorted order is selected.
			foreach (MemberInfo m in members)
			{
				if (ClrTools.GetMemberCaption(m).Equals(cmbMember.SelectedItem))
					Member = m;
			}
		}

		protected event EventHandler MemberSelected;

		protected void OnMemberSelected()
		{
			if (MemberSelected != null)
				MemberSelected(this, EventArgs.Empty);
		}

		private Label lblMember;
		private ComboBox cmbMember;
		private TypeSelector typeSelector;

		private void InitializeComponent()
		{
			lblMember = new Label();
			cmbMember = new ComboBox();
			typeSelector = new TypeSelector();
			SuspendLayout();
			lblMember.AutoSize = true;
			lblMember.Enabled = false;
			lblMember.Location = new System.Drawing.Point(0, 120);
			lblMember.Name = "lblMember";
			lblMember.TabIndex = 0;
			cmbMember.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cmbMember.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbMember.Enabled = false;
			cmbMember.FormattingEnabled = true;
			cmbMember.Location = new System.Drawing.Point(3, 136);
			cmbMember.Name = "cmbMember";
			cmbMember.Size = new System.Drawing.Size(194, 21);
			cmbMember.TabIndex = 1;
			cmbMember.SelectedIndexChanged += cmbMember_SelectedIndexChanged;
			typeSelector.Dock = DockStyle.Top;
			typeSelector.Location = new System.Drawing.Point(0, 0);
			typeSelector.MinimumSize = new System.Drawing.Size(80, 120);
			typeSelector.Name = "typeSelector";
			typeSelector.Size = new System.Drawing.Size(200, 120);
			typeSelector.TabIndex = 2;
			typeSelector.Type = null;
			typeSelector.TypeSelected += typeSelector_TypeSelected;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(typeSelector);
			Controls.Add(cmbMember);
			Controls.Add(lblMember);
			MinimumSize = new System.Drawing.Size(80, 160);
			Size = new System.Drawing.Size(200, 160);
			ResumeLayout(false);
			PerformLayout();
		}
	}

	public class FieldSelector : MemberSelector
	{
		public FieldSelector() : base("Feld:") { }

		public FieldInfo Field {
			get { return (FieldInfo)Member; }
			set { Member = value; }
		}

		public event EventHandler FieldSelected {
			add { MemberSelected += value; }
			remove { MemberSelected -= value; }
		}

		private Boolean mustBeStatic;

		public Boolean MustBeStatic {
			get { return mustBeStatic; }
			set {
				if (mustBeStatic == value)
					return;
				mustBeStatic = value;
				InitMembers();
			}
		}

		private Boolean writeable;

		public Boolean Writeable {
			get { return writeable; }
			set {
				if (writeable == value)
					return;
				writeable = value;
				InitMembers();
			}
		}

		/// <summary>
		/// Only fields matching both flags are offered; changing either flag rebuilds the list and
		/// may clear the selected field.
		/// </summary>
		protected override IEnumerable<MemberInfo> GoodMembers(Type t)
		{
			foreach (FieldInfo f in ClrTools.GetFields(t, mustBeStatic, writeable))
				yield return f;
		}
	}

	public class ConstructorSelector : MemberSelector
	{
		public ConstructorSelector() : base("Konstruktor:") { }

		public ConstructorInfo Constructor {
			get { return (ConstructorInfo)Member; }
			set { Member = value; }
		}

		public event EventHandler ConstructorSelected {
			add { MemberSelected += value; }
			remove { MemberSelected -= value; }
		}

		protected override IEnumerable<MemberInfo> GoodMembers(Type t)
		{
			foreach (ConstructorInfo c in ClrTools.GetConstructors(t))
				yield return c;
		}
	}

	public class EventSelector : MemberSelector
	{
		public EventSelector() : base("Ereignis:") { }

		public EventInfo Event {
			get { return (EventInfo)Member; }
			set { Member = value; }
		}

		public event EventHandler EventSelected {
			add { MemberSelected += value; }
			remove { MemberSelected -= value; }
		}

		protected override IEnumerable<MemberInfo> GoodMembers(Type t)
		{
			foreach (EventInfo e in ClrTools.GetEvents(t))
				yield return e;
		}
	}
}
