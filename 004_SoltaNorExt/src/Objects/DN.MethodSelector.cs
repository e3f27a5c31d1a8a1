/*
 * Builds the candidate method list for the current type and maps combo captions back to MethodInfo
 * objects. InitMethods fills the methods list and the combo in the same order, so each caption
 * stays paired with its method.
 */
using System;
using System.Collections.Generic;

namespace SoltaNor.Ext.Objects
{
    partial class MethodSelector
    {
        private readonly List<System.Reflection.MethodInfo> methods = new List<System.Reflection.MethodInfo>();

        public MethodSelector()
        {
            InitializeComponent();
        }

        void InitMethods()
        {
            this.methods.Clear();

            if (this.Type != null)
            {
                foreach (var c in this.GoodMethods(this.Type))
                {
                    // Removes repeated entries that GetMethods may return.
                    if (!this.methods.Contains(c))
                        this.methods.Add(c);
                }
            }

            // Sorting by caption makes the combo alphabetical, e.g. "Add" before "Remove".
            this.methods.Sort(
                delegate(System.Reflection.MethodInfo c1, System.Reflection.MethodInfo c2)
                {
                    return ClrTools.GetMethodCaption(c1).CompareTo(ClrTools.GetMethodCaption(c2));
                }
            );

            this.cmbMethod.Items.Clear();
            this.methods.ForEach(c => this.cmbMethod.Items.Add(ClrTools.GetMethodCaption(c)));

            // A method not offered under the new type or filter is cleared, which also raises
            // MethodSelected.
            if (this.Method != null && !this.methods.Contains(this.Method))
                this.Method = null;

            // Clearing Items also cleared the selection, so the kept method is selected again.
            if (this.Method != null)
                this.cmbMethod.SelectedItem = ClrTools.GetMethodCaption(this.Method);
        }

        IEnumerable<System.Reflection.MethodInfo> GoodMethods(Type t)
        {
            return ClrTools.GetMethods(t, this.mustBeStatic);
        }

        void typeSelector_TypeSelected(object sender, EventArgs e)
        {
            this.Type = this.typeSelector.Type;
        }

        /// <summary>
        /// With a null selection nothing matches and Method stays as it is; if captions repeat, the
        /// last matching method wins.
        /// </summary>
        void cmbMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (var c in this.methods)
            {
                if (ClrTools.GetMethodCaption(c).Equals(this.cmbMethod.SelectedItem))
                    this.Method = c;
            }
        }
    }
}
