using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace SoltaNor.Ext.Objects
{
	public partial class TypeSelector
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
			this.cmbAssembly = new System.Windows.Forms.ComboBox();
			this.lblAssembly = new System.Windows.Forms.Label();
			this.lblType = new System.Windows.Forms.Label();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.cmbNamespace = new System.Windows.Forms.ComboBox();
			this.lblNamespace = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// cmbAssembly
			//
			this.cmbAssembly.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbAssembly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAssembly.FormattingEnabled = true;
			this.cmbAssembly.Location = new System.Drawing.Point(3, 16);
			this.cmbAssembly.Name = "cmbAssembly";
			this.cmbAssembly.Size = new System.Drawing.Size(219, 21);
			this.cmbAssembly.TabIndex = 0;
			this.cmbAssembly.SelectedIndexChanged += new System.EventHandler(this.cmbAssembly_SelectedIndexChanged);
			//
			// lblAssembly
			//
			this.lblAssembly.AutoSize = true;
			this.lblAssembly.Location = new System.Drawing.Point(0, 0);
			this.lblAssembly.Name = "lblAssembly";
			this.lblAssembly.Size = new System.Drawing.Size(54, 13);
			this.lblAssembly.TabIndex = 1;
			this.lblAssembly.Text = "Assembly:";
			//
			// lblType
			//
			this.lblType.AutoSize = true;
			this.lblType.Enabled = false;
			this.lblType.Location = new System.Drawing.Point(0, 80);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(34, 13);
			this.lblType.TabIndex = 1;
			this.lblType.Text = "Type:";
			//
			// cmbType
			//
			this.cmbType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Enabled = false;
			this.cmbType.FormattingEnabled = true;
			this.cmbType.Location = new System.Drawing.Point(3, 96);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(219, 21);
			this.cmbType.TabIndex = 0;
			this.cmbType.SelectedIndexChanged += new System.EventHandler(this.cmbType_SelectedIndexChanged);
			//
			// cmbNamespace
			//
			this.cmbNamespace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbNamespace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbNamespace.Enabled = false;
			this.cmbNamespace.FormattingEnabled = true;
			this.cmbNamespace.Location = new System.Drawing.Point(3, 56);
			this.cmbNamespace.Name = "cmbNamespace";
			this.cmbNamespace.Size = new System.Drawing.Size(219, 21);
			this.cmbNamespace.TabIndex = 0;
			this.cmbNamespace.SelectedIndexChanged += new System.EventHandler(this.cmbNamespace_SelectedIndexChanged);
			//
			// lblNamespace
			//
			this.lblNamespace.AutoSize = true;
			this.lblNamespace.Enabled = false;
			this.lblNamespace.Location = new System.Drawing.Point(0, 40);
			this.lblNamespace.Name = "lblNamespace";
			this.lblNamespace.Size = new System.Drawing.Size(72, 13);
			this.lblNamespace.TabIndex = 1;
			this.lblNamespace.Text = "Namensraum:";
			//
			// TypeSelector
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblNamespace);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.cmbNamespace);
			this.Controls.Add(this.lblAssembly);
			this.Controls.Add(this.cmbType);
			this.Controls.Add(this.cmbAssembly);
			this.MinimumSize = new System.Drawing.Size(80, 120);
			this.Name = "TypeSelector";
			this.Size = new System.Drawing.Size(225, 120);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#region Windowing

		private System.Windows.Forms.Label lblNamespace;
		private System.Windows.Forms.Label lblAssembly;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.ComboBox cmbAssembly;
		private System.Windows.Forms.ComboBox cmbNamespace;
		private System.Windows.Forms.ComboBox cmbType;

		#endregion
	}
}
