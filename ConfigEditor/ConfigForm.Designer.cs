namespace ConfigEditor {
    partial class ConfigForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigForm));
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.PanelTreeView = new System.Windows.Forms.Panel();
            this.tvw = new EvvoNia.NativeTreeView();
            this.contextTreeMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addChildMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteChildMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expandBranchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseBranchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainerFields = new System.Windows.Forms.SplitContainer();
            this.fieldsPanel = new System.Windows.Forms.Panel();
            this.splitContainerHeader = new System.Windows.Forms.SplitContainer();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panelDescription = new System.Windows.Forms.Panel();
            this.buttonObjectHelp = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.TextBoxDescription = new System.Windows.Forms.TextBox();
            this.CheckBoxUffExternal = new System.Windows.Forms.CheckBox();
            this.CheckBoxEnabled = new System.Windows.Forms.CheckBox();
            this.LabelObjectType = new System.Windows.Forms.Label();
            this.TextBoxInstanceNumber = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.configMenu = new System.Windows.Forms.MenuStrip();
            this.fileItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.closeItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showChangeLogItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filePropertiesItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.uploadXMLToDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadXMLFromDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.repositoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.versionHistoryMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.checkOutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkInMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoCheckoutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.overrideCheckoutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.legacyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.compileUffMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.compileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.PanelTreeView.SuspendLayout();
            this.contextTreeMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerFields)).BeginInit();
            this.splitContainerFields.Panel1.SuspendLayout();
            this.splitContainerFields.Panel2.SuspendLayout();
            this.splitContainerFields.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerHeader)).BeginInit();
            this.splitContainerHeader.Panel1.SuspendLayout();
            this.splitContainerHeader.Panel2.SuspendLayout();
            this.splitContainerHeader.SuspendLayout();
            this.panelDescription.SuspendLayout();
            this.configMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.BackColor = System.Drawing.SystemColors.ControlLight;
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerMain.Panel1.Controls.Add(this.PanelTreeView);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.splitContainerFields);
            this.splitContainerMain.Size = new System.Drawing.Size(779, 454);
            this.splitContainerMain.SplitterDistance = 541;
            this.splitContainerMain.SplitterWidth = 1;
            this.splitContainerMain.TabIndex = 0;
            this.splitContainerMain.TabStop = false;
            this.splitContainerMain.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerMain_SplitterMoved);
            // 
            // PanelTreeView
            // 
            this.PanelTreeView.Controls.Add(this.tvw);
            this.PanelTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelTreeView.Location = new System.Drawing.Point(0, 0);
            this.PanelTreeView.Name = "PanelTreeView";
            this.PanelTreeView.Size = new System.Drawing.Size(541, 454);
            this.PanelTreeView.TabIndex = 6;
            // 
            // tvw
            // 
            this.tvw.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvw.ContextMenuStrip = this.contextTreeMenu;
            this.tvw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvw.HideSelection = false;
            this.tvw.HotTracking = true;
            this.tvw.LabelEdit = true;
            this.tvw.Location = new System.Drawing.Point(0, 0);
            this.tvw.Name = "tvw";
            this.tvw.ShowNodeToolTips = true;
            this.tvw.Size = new System.Drawing.Size(541, 454);
            this.tvw.TabIndex = 0;
            this.tvw.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvw_AfterLabelEdit);
            this.tvw.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvw_AfterSelect);
            this.tvw.Click += new System.EventHandler(this.tvw_Click);
            this.tvw.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvw_KeyDown);
            this.tvw.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvw_MouseDown);
            // 
            // contextTreeMenu
            // 
            this.contextTreeMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addChildMenuItem,
            this.deleteChildMenuItem,
            this.copyNodeToolStripMenuItem,
            this.pasteNodeToolStripMenuItem,
            this.expandBranchToolStripMenuItem,
            this.collapseBranchToolStripMenuItem,
            this.renameNodeToolStripMenuItem});
            this.contextTreeMenu.Name = "contextTreeMenu";
            this.contextTreeMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextTreeMenu_Opening);
            this.contextTreeMenu.Size = new System.Drawing.Size(160, 180);
            // 
            // addChildMenuItem
            // 
            this.addChildMenuItem.Name = "addChildMenuItem";
            this.addChildMenuItem.Size = new System.Drawing.Size(159, 22);
            this.addChildMenuItem.Text = "Add Child";
            // 
            // deleteChildMenuItem
            // 
            this.deleteChildMenuItem.Name = "deleteChildMenuItem";
            this.deleteChildMenuItem.Size = new System.Drawing.Size(159, 22);
            this.deleteChildMenuItem.Text = "Delete Node";
            this.deleteChildMenuItem.Click += new System.EventHandler(this.deleteChildMenuItem_Click);
            // 
            // copyNodeToolStripMenuItem
            // 
            this.copyNodeToolStripMenuItem.Name = "copyNodeToolStripMenuItem";
            this.copyNodeToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.copyNodeToolStripMenuItem.Text = "Copy Node";
            this.copyNodeToolStripMenuItem.Click += new System.EventHandler(this.copyNode);
            // 
            // pasteNodeToolStripMenuItem
            // 
            this.pasteNodeToolStripMenuItem.Name = "pasteNodeToolStripMenuItem";
            this.pasteNodeToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.pasteNodeToolStripMenuItem.Text = "Paste Node";
            this.pasteNodeToolStripMenuItem.Click += new System.EventHandler(this.pasteNode);
            // 
            // expandBranchToolStripMenuItem
            // 
            this.expandBranchToolStripMenuItem.Name = "expandBranchToolStripMenuItem";
            this.expandBranchToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.expandBranchToolStripMenuItem.Text = "Expand Branch";
            this.expandBranchToolStripMenuItem.Click += new System.EventHandler(this.expandBranch);
            // 
            // collapseBranchToolStripMenuItem
            // 
            this.collapseBranchToolStripMenuItem.Name = "collapseBranchToolStripMenuItem";
            this.collapseBranchToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.collapseBranchToolStripMenuItem.Text = "Collapse Branch";
            this.collapseBranchToolStripMenuItem.Click += new System.EventHandler(this.collpaseBranch);
            // 
            // splitContainerFields
            // 
            this.splitContainerFields.BackColor = System.Drawing.SystemColors.ControlLight;
            this.splitContainerFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerFields.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerFields.Location = new System.Drawing.Point(0, 0);
            this.splitContainerFields.Name = "splitContainerFields";
            this.splitContainerFields.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerFields.Panel1
            // 
            this.splitContainerFields.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerFields.Panel1.Controls.Add(this.fieldsPanel);
            this.splitContainerFields.Panel1.Controls.Add(this.splitContainerHeader);
            // 
            // splitContainerFields.Panel2
            // 
            this.splitContainerFields.Panel2.Controls.Add(this.panelDescription);
            this.splitContainerFields.Size = new System.Drawing.Size(237, 454);
            this.splitContainerFields.SplitterDistance = 350;
            this.splitContainerFields.SplitterWidth = 1;
            this.splitContainerFields.TabIndex = 0;
            this.splitContainerFields.TabStop = false;
            this.splitContainerFields.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerFields_SplitterMoved);
            // 
            // fieldsPanel
            // 
            this.fieldsPanel.AutoScroll = true;
            this.fieldsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.fieldsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fieldsPanel.Location = new System.Drawing.Point(0, 25);
            this.fieldsPanel.Name = "fieldsPanel";
            this.fieldsPanel.Size = new System.Drawing.Size(237, 325);
            this.fieldsPanel.TabIndex = 1;
            // 
            // splitContainerHeader
            // 
            this.splitContainerHeader.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitContainerHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitContainerHeader.Location = new System.Drawing.Point(0, 0);
            this.splitContainerHeader.Name = "splitContainerHeader";
            // 
            // splitContainerHeader.Panel1
            // 
            this.splitContainerHeader.Panel1.Controls.Add(this.label1);
            // 
            // splitContainerHeader.Panel2
            // 
            this.splitContainerHeader.Panel2.Controls.Add(this.label2);
            this.splitContainerHeader.Size = new System.Drawing.Size(237, 25);
            this.splitContainerHeader.SplitterDistance = 86;
            this.splitContainerHeader.SplitterWidth = 1;
            this.splitContainerHeader.TabIndex = 0;
            this.splitContainerHeader.TabStop = false;
            this.splitContainerHeader.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerHeader_SplitterMoved);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.label1.Size = new System.Drawing.Size(86, 25);
            this.label1.TabIndex = 0;
            this.label1.Text = "Property Name";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Margin = new System.Windows.Forms.Padding(0);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.label2.Size = new System.Drawing.Size(150, 25);
            this.label2.TabIndex = 0;
            this.label2.Text = "Value";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelDescription
            // 
            this.panelDescription.BackColor = System.Drawing.SystemColors.Control;
            this.panelDescription.Controls.Add(this.buttonObjectHelp);
            this.panelDescription.Controls.Add(this.label4);
            this.panelDescription.Controls.Add(this.TextBoxDescription);
            this.panelDescription.Controls.Add(this.CheckBoxUffExternal);
            this.panelDescription.Controls.Add(this.CheckBoxEnabled);
            this.panelDescription.Controls.Add(this.LabelObjectType);
            this.panelDescription.Controls.Add(this.TextBoxInstanceNumber);
            this.panelDescription.Controls.Add(this.label3);
            this.panelDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDescription.Location = new System.Drawing.Point(0, 0);
            this.panelDescription.Name = "panelDescription";
            this.panelDescription.Padding = new System.Windows.Forms.Padding(5);
            this.panelDescription.Size = new System.Drawing.Size(237, 103);
            this.panelDescription.TabIndex = 0;
            // 
            // buttonObjectHelp
            // 
            this.buttonObjectHelp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.buttonObjectHelp.Location = new System.Drawing.Point(208, 41);
            this.buttonObjectHelp.Name = "buttonObjectHelp";
            this.buttonObjectHelp.Size = new System.Drawing.Size(17, 19);
            this.buttonObjectHelp.TabIndex = 2;
            this.buttonObjectHelp.Text = "?";
            this.buttonObjectHelp.UseVisualStyleBackColor = true;
            this.buttonObjectHelp.Click += new System.EventHandler(this.buttonObjectHelp_Click);
            this.buttonObjectHelp.MouseHover += new System.EventHandler(this.buttonObjectHelp_MouseHover);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 19);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(63, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Description:";
            this.label4.DoubleClick += new System.EventHandler(this.description_Click);
            // 
            // TextBoxDescription
            // 
            this.TextBoxDescription.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.TextBoxDescription.Location = new System.Drawing.Point(71, 15);
            this.TextBoxDescription.Name = "TextBoxDescription";
            this.TextBoxDescription.Size = new System.Drawing.Size(158, 20);
            this.TextBoxDescription.TabIndex = 0;
            // 
            // CheckBoxUffExternal
            // 
            this.CheckBoxUffExternal.AutoSize = true;
            this.CheckBoxUffExternal.Location = new System.Drawing.Point(77, 89);
            this.CheckBoxUffExternal.Name = "CheckBoxUffExternal";
            this.CheckBoxUffExternal.Size = new System.Drawing.Size(87, 17);
            this.CheckBoxUffExternal.TabIndex = 4;
            this.CheckBoxUffExternal.Text = "UFF External";
            this.CheckBoxUffExternal.UseVisualStyleBackColor = true;
            // 
            // CheckBoxEnabled
            // 
            this.CheckBoxEnabled.AutoSize = true;
            this.CheckBoxEnabled.Location = new System.Drawing.Point(6, 89);
            this.CheckBoxEnabled.Name = "CheckBoxEnabled";
            this.CheckBoxEnabled.Size = new System.Drawing.Size(65, 17);
            this.CheckBoxEnabled.TabIndex = 3;
            this.CheckBoxEnabled.Text = "Enabled";
            this.CheckBoxEnabled.UseVisualStyleBackColor = true;
            // 
            // LabelObjectType
            // 
            this.LabelObjectType.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.LabelObjectType.AutoEllipsis = true;
            this.LabelObjectType.Location = new System.Drawing.Point(3, 64);
            this.LabelObjectType.Name = "LabelObjectType";
            this.LabelObjectType.Size = new System.Drawing.Size(228, 22);
            this.LabelObjectType.TabIndex = 0;
            this.LabelObjectType.Text = "Object Type:";
            // 
            // TextBoxInstanceNumber
            // 
            this.TextBoxInstanceNumber.Location = new System.Drawing.Point(74, 44);
            this.TextBoxInstanceNumber.Name = "TextBoxInstanceNumber";
            this.TextBoxInstanceNumber.Size = new System.Drawing.Size(56, 20);
            this.TextBoxInstanceNumber.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 45);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Instance:";
            // 
            // configMenu
            // 
            this.configMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileItem,
            this.repositoryToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.legacyToolStripMenuItem1});
            this.configMenu.Location = new System.Drawing.Point(0, 0);
            this.configMenu.Name = "configMenu";
            this.configMenu.Size = new System.Drawing.Size(779, 24);
            this.configMenu.TabIndex = 1;
            this.configMenu.Text = "menuStrip1";
            this.configMenu.Visible = false;
            // 
            // fileItem
            // 
            this.fileItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator2,
            this.closeItem,
            this.saveItem,
            this.saveAsItem,
            this.filePropertiesItem,
            this.toolStripSeparator4,
            this.uploadXMLToDeviceToolStripMenuItem,
            this.downloadXMLFromDeviceToolStripMenuItem});
            this.fileItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.fileItem.Name = "fileItem";
            this.fileItem.Size = new System.Drawing.Size(37, 20);
            this.fileItem.Text = "&File";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.toolStripSeparator2.MergeIndex = 2;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(228, 6);
            // 
            // closeItem
            // 
            this.closeItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.closeItem.MergeIndex = 3;
            this.closeItem.Name = "closeItem";
            this.closeItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F4;
            this.closeItem.Size = new System.Drawing.Size(231, 22);
            this.closeItem.Text = "&Close";
            this.closeItem.Click += new System.EventHandler(this.closeItem_Click);
            // 
            // saveItem
            // 
            this.saveItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.saveItem.MergeIndex = 4;
            this.saveItem.Name = "saveItem";
            this.saveItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S;
            this.saveItem.Size = new System.Drawing.Size(231, 22);
            this.saveItem.Text = "&Save";
            this.saveItem.Click += new System.EventHandler(this.saveItem_Click);
            // 
            // saveAsItem
            // 
            this.saveAsItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.saveAsItem.MergeIndex = 5;
            this.saveAsItem.Name = "saveAsItem";
            this.saveAsItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A;
            this.saveAsItem.Size = new System.Drawing.Size(231, 22);
            this.saveAsItem.Text = "Save&As...";
            this.saveAsItem.Click += new System.EventHandler(this.saveAsItem_Click);
            // 
            // filePropertiesItem
            // 
            this.filePropertiesItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.filePropertiesItem.MergeIndex = 6;
            this.filePropertiesItem.Name = "filePropertiesItem";
            this.filePropertiesItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.filePropertiesItem.Size = new System.Drawing.Size(231, 22);
            this.filePropertiesItem.Text = "&Properties...";
            this.filePropertiesItem.Click += new System.EventHandler(this.filePropertiesItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.toolStripSeparator4.MergeIndex = 7;
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(228, 6);
            // 
            // uploadXMLToDeviceToolStripMenuItem
            // 
            this.uploadXMLToDeviceToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.uploadXMLToDeviceToolStripMenuItem.MergeIndex = 9;
            this.uploadXMLToDeviceToolStripMenuItem.Name = "uploadXMLToDeviceToolStripMenuItem";
            this.uploadXMLToDeviceToolStripMenuItem.Size = new System.Drawing.Size(231, 22);
            this.uploadXMLToDeviceToolStripMenuItem.Text = "&Upload XML to Device...";
            this.uploadXMLToDeviceToolStripMenuItem.Click += new System.EventHandler(this.uploadXMLToDeviceToolStripMenuItem_Click);
            // 
            // downloadXMLFromDeviceToolStripMenuItem
            // 
            this.downloadXMLFromDeviceToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.downloadXMLFromDeviceToolStripMenuItem.MergeIndex = 10;
            this.downloadXMLFromDeviceToolStripMenuItem.Name = "downloadXMLFromDeviceToolStripMenuItem";
            this.downloadXMLFromDeviceToolStripMenuItem.Size = new System.Drawing.Size(231, 22);
            this.downloadXMLFromDeviceToolStripMenuItem.Text = "Download XML from Device...";
            this.downloadXMLFromDeviceToolStripMenuItem.Click += new System.EventHandler(this.downloadXMLFromDeviceToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showChangeLogItem});
            this.toolsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(56, 20);
            this.toolsToolStripMenuItem.Text = "&Tools";
            // 
            // showChangeLogItem
            // 
            this.showChangeLogItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.showChangeLogItem.MergeIndex = 6;
            this.showChangeLogItem.Name = "showLogItem";
            this.showChangeLogItem.Size = new System.Drawing.Size(231, 22);
            this.showChangeLogItem.Text = "Show Change &Log";
            this.showChangeLogItem.Click += new System.EventHandler(this.showChangeLog_Click);
            // 
            // repositoryToolStripMenuItem
            // 
            this.repositoryToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.versionHistoryMenuItem,
            this.toolStripSeparator3,
            this.checkOutMenuItem,
            this.checkInMenuItem,
            this.undoCheckoutMenuItem,
            this.overrideCheckoutMenuItem});
            this.repositoryToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.repositoryToolStripMenuItem.Name = "repositoryToolStripMenuItem";
            this.repositoryToolStripMenuItem.Size = new System.Drawing.Size(75, 20);
            this.repositoryToolStripMenuItem.Text = "&Repository";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(175, 6);
            // 
            // versionHistoryMenuItem
            // 
            this.versionHistoryMenuItem.Name = "versionHistoryMenuItem";
            this.versionHistoryMenuItem.Size = new System.Drawing.Size(178, 22);
            this.versionHistoryMenuItem.Text = "Version &History...";
            this.versionHistoryMenuItem.Click += new System.EventHandler(this.versionHistoryMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(175, 6);
            // 
            // checkOutMenuItem
            // 
            this.checkOutMenuItem.Enabled = false;
            this.checkOutMenuItem.Name = "checkOutMenuItem";
            this.checkOutMenuItem.Size = new System.Drawing.Size(178, 22);
            this.checkOutMenuItem.Text = "Check Out...";
            this.checkOutMenuItem.Click += new System.EventHandler(this.checkOutMenuItem_Click);
            // 
            // checkInMenuItem
            // 
            this.checkInMenuItem.Enabled = false;
            this.checkInMenuItem.Name = "checkInMenuItem";
            this.checkInMenuItem.Size = new System.Drawing.Size(178, 22);
            this.checkInMenuItem.Text = "Check In...";
            this.checkInMenuItem.Click += new System.EventHandler(this.checkInMenuItem_Click);
            // 
            // undoCheckoutMenuItem
            // 
            this.undoCheckoutMenuItem.Enabled = false;
            this.undoCheckoutMenuItem.Name = "undoCheckoutMenuItem";
            this.undoCheckoutMenuItem.Size = new System.Drawing.Size(178, 22);
            this.undoCheckoutMenuItem.Text = "Undo Check-out";
            this.undoCheckoutMenuItem.Click += new System.EventHandler(this.undoCheckoutMenuItem_Click);
            // 
            // overrideCheckoutMenuItem
            // 
            this.overrideCheckoutMenuItem.Enabled = false;
            this.overrideCheckoutMenuItem.Name = "overrideCheckoutMenuItem";
            this.overrideCheckoutMenuItem.Size = new System.Drawing.Size(178, 22);
            this.overrideCheckoutMenuItem.Text = "Override Check-out";
            this.overrideCheckoutMenuItem.Click += new System.EventHandler(this.overrideCheckoutMenuItem_Click);
            // 
            // legacyToolStripMenuItem1
            // 
            this.legacyToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uploadMenuItem,
            this.compileUffMenuItem,
            this.compileMenuItem});
            this.legacyToolStripMenuItem1.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.legacyToolStripMenuItem1.Name = "legacyToolStripMenuItem1";
            this.legacyToolStripMenuItem1.Size = new System.Drawing.Size(56, 20);
            this.legacyToolStripMenuItem1.Text = "Legacy";
            // 
            // uploadMenuItem
            // 
            this.uploadMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.uploadMenuItem.MergeIndex = 2;
            this.uploadMenuItem.Name = "uploadMenuItem";
            this.uploadMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U;
            this.uploadMenuItem.Size = new System.Drawing.Size(238, 22);
            this.uploadMenuItem.Text = "&Upload UFF to Device...";
            this.uploadMenuItem.Click += new System.EventHandler(this.uploadMenuItem_Click);
            this.compileUffMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.compileUffMenuItem.MergeIndex = 3;
            this.compileUffMenuItem.Name = "compileUffMenuItem";
            this.compileUffMenuItem.Text = "&Compile UFF";
            this.compileUffMenuItem.Click += new System.EventHandler(this.compileMenuItem_Click);
            // 
            // compileMenuItem
            // 
            this.compileMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.compileMenuItem.MergeIndex = 11;
            this.compileMenuItem.Name = "compileMenuItem";
            this.compileMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H;
            this.compileMenuItem.Size = new System.Drawing.Size(238, 22);
            this.compileMenuItem.Text = "&HCP Options...";
            this.compileMenuItem.Click += new System.EventHandler(this.hcpOptionsMenuItem_Click);
            // 
            // renameNodeToolStripMenuItem
            // 
            this.renameNodeToolStripMenuItem.Name = "renameNodeToolStripMenuItem";
            this.renameNodeToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.renameNodeToolStripMenuItem.Text = "Rename Node";
            this.renameNodeToolStripMenuItem.Click += new System.EventHandler(this.renameNodeToolStripMenuItem_Click);
            // 
            // ConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(779, 454);
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.configMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.configMenu;
            this.Name = "ConfigForm";
            this.ShowInTaskbar = false;
            this.Text = "Configuration Name";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigForm_FormClosing);
            this.Load += new System.EventHandler(this.ConfigForm_Load);
            this.SizeChanged += new System.EventHandler(this.ConfigForm_SizeChanged);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.PanelTreeView.ResumeLayout(false);
            this.contextTreeMenu.ResumeLayout(false);
            this.splitContainerFields.Panel1.ResumeLayout(false);
            this.splitContainerFields.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerFields)).EndInit();
            this.splitContainerFields.ResumeLayout(false);
            this.splitContainerHeader.Panel1.ResumeLayout(false);
            this.splitContainerHeader.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerHeader)).EndInit();
            this.splitContainerHeader.ResumeLayout(false);
            this.panelDescription.ResumeLayout(false);
            this.panelDescription.PerformLayout();
            this.configMenu.ResumeLayout(false);
            this.configMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainerMain;
        private System.Windows.Forms.SplitContainer splitContainerFields;
        private System.Windows.Forms.SplitContainer splitContainerHeader;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panelDescription;
        private System.Windows.Forms.Panel PanelTreeView;
        private System.Windows.Forms.Panel fieldsPanel;
        private System.Windows.Forms.CheckBox CheckBoxEnabled;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox TextBoxInstanceNumber;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label LabelObjectType;
        private System.Windows.Forms.CheckBox CheckBoxUffExternal;
        private System.Windows.Forms.MenuStrip configMenu;
        private System.Windows.Forms.ToolStripMenuItem fileItem;
        private System.Windows.Forms.ToolStripMenuItem saveItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem saveAsItem;
        private System.Windows.Forms.ToolStripMenuItem showChangeLogItem;
        private System.Windows.Forms.ToolStripMenuItem filePropertiesItem;
        private System.Windows.Forms.ToolStripMenuItem closeItem;
        private System.Windows.Forms.ContextMenuStrip contextTreeMenu;
        private System.Windows.Forms.ToolStripMenuItem addChildMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteChildMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uploadXMLToDeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem repositoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem checkOutMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkInMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoCheckoutMenuItem;
        private System.Windows.Forms.ToolStripMenuItem overrideCheckoutMenuItem;
        private System.Windows.Forms.ToolStripMenuItem versionHistoryMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem copyNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem expandBranchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem collapseBranchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadXMLFromDeviceToolStripMenuItem;
        public EvvoNia.NativeTreeView tvw;
        private System.Windows.Forms.Button buttonObjectHelp;
        private System.Windows.Forms.TextBox TextBoxDescription;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem legacyToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem uploadMenuItem;
        private System.Windows.Forms.ToolStripMenuItem compileUffMenuItem;
        private System.Windows.Forms.ToolStripMenuItem compileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameNodeToolStripMenuItem;
    }
}
