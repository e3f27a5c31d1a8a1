namespace SoltaNor.WinApp
{
    partial class TestForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ListBox lstNodes;
        private System.Windows.Forms.Button btnAll;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.Panel panelVisualTest;
        private System.Windows.Forms.ListView logListView;
        private System.Windows.Forms.Panel panelLog;
        private System.Windows.Forms.ColumnHeader colId;
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.CheckBox chkGroup;
        private System.Windows.Forms.ColumnHeader colDescr;
        private System.Windows.Forms.CheckBox chkInfo;
        private System.Windows.Forms.CheckBox chkWarning;
        private System.Windows.Forms.CheckBox chkError;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Splitter splitter3;
        private System.Windows.Forms.TabControl tabTestViewPorts;
        private System.Windows.Forms.ColumnHeader colNodeName;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.ColumnHeader colTestName;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Panel panelLeft;
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Information", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Warnung", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("Fehler", System.Windows.Forms.HorizontalAlignment.Left);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestForm));
            this.btnTest = new System.Windows.Forms.Button();
            this.btnAll = new System.Windows.Forms.Button();
            this.lstNodes = new System.Windows.Forms.ListBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.panelVisualTest = new System.Windows.Forms.Panel();
            this.logListView = new System.Windows.Forms.ListView();
            this.colId = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colTestName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colNodeName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colDescr = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.panelLog = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.chkError = new System.Windows.Forms.CheckBox();
            this.chkWarning = new System.Windows.Forms.CheckBox();
            this.chkInfo = new System.Windows.Forms.CheckBox();
            this.chkGroup = new System.Windows.Forms.CheckBox();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.tabTestViewPorts = new System.Windows.Forms.TabControl();
            this.panelTop = new System.Windows.Forms.Panel();
            panelLeft = new System.Windows.Forms.Panel();
            panelLeft.SuspendLayout();
            this.panelLog.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelLeft
            // 
            panelLeft.Controls.Add(this.btnTest);
            panelLeft.Controls.Add(this.btnAll);
            panelLeft.Controls.Add(this.lstNodes);
            panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            panelLeft.Location = new System.Drawing.Point(0, 0);
            panelLeft.Name = "panelLeft";
            panelLeft.Size = new System.Drawing.Size(180, 392);
            panelLeft.TabIndex = 2;
            // 
            // btnTest
            // 
            this.btnTest.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTest.Location = new System.Drawing.Point(3, 340);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(174, 23);
            this.btnTest.TabIndex = 3;
            this.btnTest.Text = "Au&swahl testen";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnAll
            // 
            this.btnAll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAll.Location = new System.Drawing.Point(3, 365);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new System.Drawing.Size(174, 23);
            this.btnAll.TabIndex = 3;
            this.btnAll.Text = "&Alle Knotentypen testen";
            this.btnAll.UseVisualStyleBackColor = true;
            this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
            // 
            // lstNodes
            // 
            this.lstNodes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstNodes.FormattingEnabled = true;
            this.lstNodes.IntegralHeight = false;
            this.lstNodes.Location = new System.Drawing.Point(3, 3);
            this.lstNodes.Name = "lstNodes";
            this.lstNodes.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstNodes.Size = new System.Drawing.Size(177, 331);
            this.lstNodes.Sorted = true;
            this.lstNodes.TabIndex = 2;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(180, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 392);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter2.Location = new System.Drawing.Point(183, 200);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(541, 3);
            this.splitter2.TabIndex = 5;
            this.splitter2.TabStop = false;
            // 
            // panelVisualTest
            // 
            this.panelVisualTest.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelVisualTest.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelVisualTest.Location = new System.Drawing.Point(0, 0);
            this.panelVisualTest.Name = "panelVisualTest";
            this.panelVisualTest.Size = new System.Drawing.Size(222, 200);
            this.panelVisualTest.TabIndex = 6;
            this.panelVisualTest.Paint += new System.Windows.Forms.PaintEventHandler(this.panelVisualTest_Paint);
            // 
            // logListView
            // 
            this.logListView.AllowColumnReorder = true;
            this.logListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.logListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colId,
            this.colTestName,
            this.colNodeName,
            this.colDescr});
            this.logListView.FullRowSelect = true;
            listViewGroup1.Header = "Information";
            listViewGroup1.Name = "info";
            listViewGroup2.Header = "Warnung";
            listViewGroup2.Name = "warn";
            listViewGroup3.Header = "Fehler";
            listViewGroup3.Name = "error";
            this.logListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3});
            this.logListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.logListView.Location = new System.Drawing.Point(0, 28);
            this.logListView.MultiSelect = false;
            this.logListView.Name = "logListView";
            this.logListView.ShowGroups = false;
            this.logListView.ShowItemToolTips = true;
            this.logListView.Size = new System.Drawing.Size(538, 157);
            this.logListView.SmallImageList = this.imgList;
            this.logListView.TabIndex = 0;
            this.logListView.UseCompatibleStateImageBehavior = false;
            this.logListView.View = System.Windows.Forms.View.Details;
            this.logListView.DoubleClick += new System.EventHandler(this.logListView_DoubleClick);
            // 
            // colId
            // 
            this.colId.Text = "Nr";
            this.colId.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colId.Width = 56;
            // 
            // colTestName
            // 
            this.colTestName.Text = "Testfall";
            this.colTestName.Width = 120;
            // 
            // colNodeName
            // 
            this.colNodeName.Text = "Knotentyp";
            this.colNodeName.Width = 220;
            // 
            // colDescr
            // 
            this.colDescr.Text = "Beschreibung";
            this.colDescr.Width = 300;
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imgList.Images.SetKeyName(0, "ok");
            this.imgList.Images.SetKeyName(1, "info");
            this.imgList.Images.SetKeyName(2, "warn");
            this.imgList.Images.SetKeyName(3, "error");
            this.imgList.Images.SetKeyName(4, "pause");
            this.imgList.Images.SetKeyName(5, "run");
            // 
            // panelLog
            // 
            this.panelLog.Controls.Add(this.lblStatus);
            this.panelLog.Controls.Add(this.chkError);
            this.panelLog.Controls.Add(this.chkWarning);
            this.panelLog.Controls.Add(this.chkInfo);
            this.panelLog.Controls.Add(this.chkGroup);
            this.panelLog.Controls.Add(this.logListView);
            this.panelLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLog.Location = new System.Drawing.Point(183, 203);
            this.panelLog.Name = "panelLog";
            this.panelLog.Size = new System.Drawing.Size(541, 189);
            this.panelLog.TabIndex = 7;
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblStatus.ImageIndex = 4;
            this.lblStatus.ImageList = this.imgList;
            this.lblStatus.Location = new System.Drawing.Point(474, 1);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(64, 24);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "Status:";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkError
            // 
            this.chkError.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkError.Checked = true;
            this.chkError.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkError.ImageKey = "error";
            this.chkError.ImageList = this.imgList;
            this.chkError.Location = new System.Drawing.Point(148, 0);
            this.chkError.Name = "chkError";
            this.chkError.Size = new System.Drawing.Size(26, 26);
            this.chkError.TabIndex = 1;
            this.chkError.UseVisualStyleBackColor = true;
            this.chkError.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // chkWarning
            // 
            this.chkWarning.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkWarning.Checked = true;
            this.chkWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkWarning.ImageKey = "warn";
            this.chkWarning.ImageList = this.imgList;
            this.chkWarning.Location = new System.Drawing.Point(121, 0);
            this.chkWarning.Name = "chkWarning";
            this.chkWarning.Size = new System.Drawing.Size(26, 26);
            this.chkWarning.TabIndex = 1;
            this.chkWarning.UseVisualStyleBackColor = true;
            this.chkWarning.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // chkInfo
            // 
            this.chkInfo.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkInfo.Checked = true;
            this.chkInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkInfo.ImageKey = "info";
            this.chkInfo.ImageList = this.imgList;
            this.chkInfo.Location = new System.Drawing.Point(94, 0);
            this.chkInfo.Name = "chkInfo";
            this.chkInfo.Size = new System.Drawing.Size(26, 26);
            this.chkInfo.TabIndex = 1;
            this.chkInfo.UseVisualStyleBackColor = true;
            this.chkInfo.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // chkGroup
            // 
            this.chkGroup.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkGroup.Image = global::SoltaNor.WinApp.Properties.Resources.img_BuildGroup;
            this.chkGroup.Location = new System.Drawing.Point(3, 0);
            this.chkGroup.Name = "chkGroup";
            this.chkGroup.Size = new System.Drawing.Size(85, 26);
            this.chkGroup.TabIndex = 1;
            this.chkGroup.Text = "Gruppieren";
            this.chkGroup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkGroup.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.chkGroup.CheckedChanged += new System.EventHandler(this.chkGroup_CheckedChanged);
            // 
            // splitter3
            // 
            this.splitter3.Location = new System.Drawing.Point(222, 0);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(3, 200);
            this.splitter3.TabIndex = 8;
            this.splitter3.TabStop = false;
            // 
            // tabTestViewPorts
            // 
            this.tabTestViewPorts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabTestViewPorts.Location = new System.Drawing.Point(225, 0);
            this.tabTestViewPorts.Name = "tabTestViewPorts";
            this.tabTestViewPorts.SelectedIndex = 0;
            this.tabTestViewPorts.Size = new System.Drawing.Size(316, 200);
            this.tabTestViewPorts.TabIndex = 9;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.tabTestViewPorts);
            this.panelTop.Controls.Add(this.splitter3);
            this.panelTop.Controls.Add(this.panelVisualTest);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(183, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(541, 200);
            this.panelTop.TabIndex = 0;
            // 
            // TestForm
            // 
            this.ClientSize = new System.Drawing.Size(724, 392);
            this.Controls.Add(this.panelLog);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(panelLeft);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TestForm";
            this.Text = "Knoten-Testumgebung";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TestForm_FormClosing);
            panelLeft.ResumeLayout(false);
            this.panelLog.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
