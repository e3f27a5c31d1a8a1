using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SoltaNor.Ext.Objects
{
	public partial class PropertySelector
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Disposes resources used by the control.
		/// </summary>
		/// <param name="disposing">
		/// true if managed resources should be disposed; otherwise, false.
		/// </param>
		override protected void Dispose(Boolean disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblProperty = new System.Windows.Forms.Label();
			this.cmbProperty = new System.Windows.Forms.ComboBox();
			this.typeSelector = new SoltaNor.Ext.Objects.TypeSelector();
			this.SuspendLayout();
			//
			// lblProperty
			//
			this.lblProperty.AutoSize = true;
			this.lblProperty.Enabled = false;
			this.lblProperty.Location = new System.Drawing.Point(0, 120);
			this.lblProperty.Name = "lblProperty";
			this.lblProperty.Size = new System.Drawing.Size(66, 13);
			this.lblProperty.TabIndex = 0;
			this.lblProperty.Text = "Eigenschaft:";
			//
			// cmbProperty
			//
			this.cmbProperty.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbProperty.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbProperty.Enabled = false;
			this.cmbProperty.FormattingEnabled = true;
			this.cmbProperty.Location = new System.Drawing.Point(3, 136);
			this.cmbProperty.Name = "cmbProperty";
			this.cmbProperty.Size = new System.Drawing.Size(194, 21);
			this.cmbProperty.TabIndex = 1;
			this.cmbProperty.SelectedIndexChanged += new System.EventHandler(this.cmbProperty_SelectedIndexChanged);
			//
			// typeSelector
			//
			this.typeSelector.Dock = System.Windows.Forms.DockStyle.Top;
			this.typeSelector.Location = new System.Drawing.Point(0, 0);
			this.typeSelector.MinimumSize = new System.Drawing.Size(80, 120);
			this.typeSelector.Name = "typeSelector";
			this.typeSelector.Size = new System.Drawing.Size(200, 120);
			this.typeSelector.TabIndex = 2;
			this.typeSelector.Type = null;
			this.typeSelector.TypeSelected += new System.EventHandler(this.typeSelector_TypeSelected);
			//
			// PropertySelector
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.typeSelector);
			this.Controls.Add(this.cmbProperty);
			this.Controls.Add(this.lblProperty);
			this.MinimumSize = new System.Drawing.Size(80, 160);
			this.Name = "PropertySelector";
			this.Size = new System.Drawing.Size(200, 160);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#region Windowing

		private System.Windows.Forms.Label lblProperty;
		private System.Windows.Forms.ComboBox cmbProperty;
		private TypeSelector typeSelector;

		#endregion
	}
}
