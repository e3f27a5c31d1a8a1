/*
 * Shows a read-only text report on one node type and lets the user open that type's XML help file
 * in an external editor. ShowFor works out the help file path from the runtime's help folder and
 * the type's full name. LoadNodeInfo then builds a temporary graph holding one fresh instance of
 * the type and writes its captions, commands, parallelizing settings, stream synchronization
 * values, ports and extensions into the text box. It then removes and disposes the node and the
 * graph. The edit button reuses the path stored by ShowFor, so it has a target only after ShowFor
 * got past the help folder check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Model;
using PN = SoltaNor.WinApp.Properties.Resources;

namespace SoltaNor.WinApp
{
  internal class NodeTypeInfoForm : Form
  {
    private readonly GUICore core;
    /// <summary>
    /// Help file path of the type last passed to ShowFor; it stays null until ShowFor finds a help
    /// folder.
    /// </summary>
    private string refFile;
    /// <summary>
    /// Editor program read once from the "xmlEditor" property, falling back to notepad.exe when
    /// that property is unset.
    /// </summary>
    private readonly string editor;

    public NodeTypeInfoForm(GUICore core)
    {
      this.core = core;
      editor = core.PropertyStorage.ReadPropertyAsString("xmlEditor", "notepad.exe");
      InitializeComponent();
    }


    public void ShowFor(Type nt)
    {
      string helpPath = core.Runtime.Configuration.HelpPath;
      // Without a help folder there is no file to show or edit, so the user is warned and the form
      // is not shown.
      if (helpPath == null)
      {
        MessageBox.Show(PN.NodeTypeInfoForm_HelpFileNotFound,
          PN.NodeTypeInfoForm_HelpFileError,
          MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }
      // For example, a type named Demo.Filter under help folder H gives H\nodes\Demo.Filter.xml.
      refFile = Path.Combine(helpPath, "nodes", nt.FullName + ".xml");

      LoadNodeInfo(nt);
      Show();
    }


    private void LoadNodeInfo(Type nt)
    {
      // The node is created inside a temporary graph that is attached to the runtime, so the
      // reported values come from a real instance of the type.
      IGraph graph = new Graph();
      core.Runtime.Children.Add(graph);
      INode node = core.Runtime.NodeFactory.CreateNodeInstance(nt);
      graph.Children.Add(node);
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("FilePath:    " + refFile);
      sb.AppendLine("Node:        " + node.GetType().FullName);
      sb.AppendLine("Assembly:    " + node.GetType().Assembly.GetName().FullName);
      sb.AppendLine("Caption:     " + node.TypeCaption);
      sb.AppendLine("Group:       " + node.TypeGroup);
      sb.AppendLine("Description: " + node.TypeDescription);
      
      // Commands
      if (node.Commands.Count > 0)
      {
        sb.AppendLine("Commands:");
        foreach (KeyValuePair<string, string> kvp in node.Commands)
        {
          sb.AppendLine("\t" + kvp.Key + ": " + kvp.Value);
        }
      }

      sb.AppendLine("IsParallelizable:      " + node.IsParallelizable);
      sb.AppendLine("Default Parallelizing: " + Enum.GetName(typeof(Parallelizing), node.Parallelizing));

      // StreamNode und SyncMode
      StreamNode streamNode = node as StreamNode;
      if (streamNode != null)
      {
        sb.AppendLine("StreamNode:");
        sb.AppendLine("\tSyncMode:         " + Enum.GetName(typeof(SynchronizationMode), streamNode.SynchronizationMode));
        sb.AppendLine("\tIsSyncChangeable: " + streamNode.IsSynchronizationModeChangeable);
        sb.AppendLine("\tIndexSyncWindow:  " + streamNode.IndexSyncWindow);
        sb.AppendLine("\tIndexSortWindow:  " + streamNode.IndexSortWindow);
      }

      // InPorts
      sb.AppendLine("InPorts:");
      foreach (InPort inport in node.GetChildrenByType<InPort>())
      {
        sb.AppendLine("\t- Name:         " + inport.Name);
        sb.AppendLine("\t  CanHaveQueue: " + inport.CanHaveQueue);
        // An in-port with no listed types is reported as Generic, and an out-port with a null type
        // below is reported the same way.
        if (inport.SupportedTypes.Length > 0)
        {
          sb.AppendLine("\t  DataTypes:");
          foreach (Type t in inport.SupportedTypes)
          {
            sb.AppendLine("\t\t" + DataTypeTools.BuildTypeName(t));
          }
        }
        else
        {
          sb.AppendLine("\t  DataTypes:    Generic");
        }
      }

      // OutPorts
      sb.AppendLine("OutPorts:");
      foreach (OutPort outPort in node.GetChildrenByType<OutPort>())
      {
        sb.AppendLine("\t- Name:     " + outPort.Name);
        if (outPort.SupportedType != null)
        {
          sb.AppendLine("\t  DataType: " + DataTypeTools.BuildTypeName(outPort.SupportedType));
        }
        else
        {
          sb.AppendLine("\t  DataType: Generic");
        }
      }

      // Extensions
      sb.AppendLine("Extensions:");
      node.HasExtension("DNVisual:VisualNode");
      node.HasExtension("DNVisual:NodeControlPanel");
      foreach (IExtension<INode> ext in node.GetAllExtensions())
      {
        sb.AppendLine("\tID:             " + ext.Id);
        sb.AppendLine("\tIsUsingStorage: " + ext.IsUsingStorage);

        NodeVisualization visual = ext as NodeVisualization;
        if (visual != null)
        {
          sb.AppendLine("\tVisualNode:");
          sb.AppendLine("\t\tShowName:     " + visual.ShowName);
          sb.AppendLine("\t\tClientWidth:  " + visual.ClientWidth);
          sb.AppendLine("\t\tClientHeight: " + visual.ClientHeight);
        }
      }

      // showtime
      txtInfo.Text = sb.ToString();
      // Clearing the selection leaves the caret at the start of the report.
      txtInfo.SelectionStart = 0;
      txtInfo.SelectionLength = 0;

      // cleanup
      graph.Children.Remove(node);
      node.Dispose();
      core.Runtime.Children.Remove(graph);
      graph.Dispose();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      Close();
    }

    private void btnEdit_Click(object sender, EventArgs e)
    {
      // A missing help file is created empty so the editor opens an existing file; the stream is
      // disposed at once to release the handle before the editor starts.
      if (!File.Exists(refFile))
      {
        File.Create(refFile).Dispose();
      }
      // The path is wrapped in quotes so that folders with spaces reach the editor as one
      // argument.
      new System.Diagnostics.Process { StartInfo = { FileName = editor, Arguments = "\"" + refFile + "\"" } }.Start();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private IContainer components;
    private Button btnEdit;
    private Button btnCancel;
    private TextBox txtInfo;

    private void InitializeComponent()
    {
      this.btnEdit = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.txtInfo = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // btnEdit
      // 
      this.btnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnEdit.Location = new System.Drawing.Point(371, 415);
      this.btnEdit.Name = "btnEdit";
      this.btnEdit.Size = new System.Drawing.Size(112, 23);
      this.btnEdit.TabIndex = 2;
      this.btnEdit.Text = "Hilfe b&earbeiten";
      this.btnEdit.UseVisualStyleBackColor = true;
      this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(489, 415);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(98, 23);
      this.btnCancel.TabIndex = 2;
      this.btnCancel.Text = "S&chließen";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // txtInfo
      // 
      this.txtInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.txtInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.txtInfo.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.txtInfo.Location = new System.Drawing.Point(12, 12);
      this.txtInfo.Multiline = true;
      this.txtInfo.Name = "txtInfo";
      this.txtInfo.ReadOnly = true;
      this.txtInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtInfo.Size = new System.Drawing.Size(575, 397);
      this.txtInfo.TabIndex = 2;
      this.txtInfo.WordWrap = false;
      // 
      // NodeTypeInfoForm
      // 
      this.AcceptButton = this.btnEdit;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(599, 450);
      this.Controls.Add(this.txtInfo);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnEdit);
      this.Name = "NodeTypeInfoForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Knoten-Typen-Info";
      this.TopMost = true;
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
