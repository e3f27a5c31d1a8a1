/*
 * Keeps a chosen type, a chosen method and a static-only flag in step with the embedded type
 * picker and the method combo box. Setting Type passes it to the picker, rebuilds the method list
 * and enables the method label and combo only while a type is set. Setting Method either switches
 * the picker to the method's reflected type or selects its caption, then raises MethodSelected.
 * Each setter returns early on an unchanged value, so calls coming back from control events do no
 * repeated work.
 */
using System;

namespace SoltaNor.Ext.Objects
{
	public partial class MethodSelector : System.Windows.Forms.UserControl
	{
		System.Type type;
		public System.Type Type
		{
			get { return type; }
			set
			{
				if (this.type == value)
					return;

				this.type = value;
				if (this.typeSelector.Type != value)
					this.typeSelector.Type = value;
				this.InitMethods();

				bool typeSelected = this.Type != null;
                this.lblMethod.Enabled = typeSelected;
                this.cmbMethod.Enabled = typeSelected;
			}
		}

		System.Reflection.MethodInfo methodInfo;
		public System.Reflection.MethodInfo Method
		{
			get { return this.methodInfo; }
			set
			{
				if (this.methodInfo == value)
					return;

				// The field is stored before the picker changes, so a list rebuilt for the new
				// type can find this method and select its caption.
				this.methodInfo = value;
                
                if (this.methodInfo != null)
                {
                    if (this.typeSelector.Type != this.methodInfo.ReflectedType)
                        this.typeSelector.Type = this.methodInfo.ReflectedType;
                    else
                        this.cmbMethod.SelectedItem = ClrTools.GetMethodCaption(this.methodInfo);
                }
                else
                    this.cmbMethod.SelectedIndex = -1;

                this.OnMethodSelected();
			}
		}

		bool mustBeStatic;
		public bool MustBeStatic
		{
			get { return this.mustBeStatic; }
			set
			{
				if (this.mustBeStatic == value)
					return;

				this.mustBeStatic = value;
				// Rebuilding can drop the current Method to null if it no longer passes the static
				// filter.
				this.InitMethods();
			}
		}

		event EventHandler mSelected;
		public event EventHandler MethodSelected
		{
            add { this.mSelected += value; }
            remove { this.mSelected -= value; }
		}
		protected void OnMethodSelected()
		{
			if (this.mSelected != null)
				this.mSelected(this, EventArgs.Empty);
		}
	}
}
