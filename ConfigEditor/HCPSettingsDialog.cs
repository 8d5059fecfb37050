/*
 * Lets the user switch HCP compilation on saves on or off and pick the HCP folder, exchanging both
 * values through two plain properties. Load copies the properties into the controls, so they must
 * be set before the dialog is shown. OK copies the controls back, and the DialogResult set in the
 * designer then closes the dialog. Cancel closes without copying, leaving the properties as the
 * caller set them.
 */
using System;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    /// <summary>
    /// Edits whether saves also compile for the HCP, and the HCP folder they compile into. The
    /// caller sets HcpStorageLocation and CompileForHcp before showing the dialog and reads them
    /// back after OK.
    /// </summary>
    public class HCPSettingsDialog : Form {
        public AceConfiguration configuration;
        public AceTemplate template;

        public HCPSettingsDialog() {
            InitializeComponent();
        }

        public string HcpStorageLocation { get; set; }
        public bool CompileForHcp { get; set; }

        /// <summary>
        /// Runs when the form is first shown, so it picks up whatever the caller assigned to the
        /// properties after construction.
        /// </summary>
        private void HCPSettingsDialog_Load(object sender, EventArgs e) {
            this.checkBoxCompileForHcp.Checked = this.CompileForHcp;
            this.textBoxHcpFolder.Text = this.HcpStorageLocation;
        }

        private void buttonBrowse_Click(object sender, EventArgs e) {
            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog()) {
                folderDialog.Description = "Select the HCP folder";
                // Browsing starts at whatever folder the text box holds, including a path typed by
                // hand.
                folderDialog.SelectedPath = this.textBoxHcpFolder.Text;
                if (folderDialog.ShowDialog() == DialogResult.OK) {
                    this.textBoxHcpFolder.Text = folderDialog.SelectedPath;
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e) {
            // buttonOK's DialogResult is OK in the designer, so the dialog closes right after this
            // handler copies the values.
            this.CompileForHcp = this.checkBoxCompileForHcp.Checked;
            this.HcpStorageLocation = this.textBoxHcpFolder.Text;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.checkBoxCompileForHcp = new System.Windows.Forms.CheckBox();
            this.labelHcpFolder = new System.Windows.Forms.Label();
            this.textBoxHcpFolder = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxCompileForHcp
            // 
            this.checkBoxCompileForHcp.AutoSize = true;
            this.checkBoxCompileForHcp.Location = new System.Drawing.Point(12, 12);
            this.checkBoxCompileForHcp.Name = "checkBoxCompileForHcp";
            this.checkBoxCompileForHcp.Size = new System.Drawing.Size(164, 17);
            this.checkBoxCompileForHcp.TabIndex = 0;
            this.checkBoxCompileForHcp.Text = "&Compile for HCP when saving";
            this.checkBoxCompileForHcp.UseVisualStyleBackColor = true;
            // 
            // labelHcpFolder
            // 
            this.labelHcpFolder.AutoSize = true;
            this.labelHcpFolder.Location = new System.Drawing.Point(12, 41);
            this.labelHcpFolder.Name = "labelHcpFolder";
            this.labelHcpFolder.Size = new System.Drawing.Size(64, 13);
            this.labelHcpFolder.TabIndex = 5;
            this.labelHcpFolder.Text = "HCP folder:";
            // 
            // textBoxHcpFolder
            // 
            this.textBoxHcpFolder.Location = new System.Drawing.Point(12, 57);
            this.textBoxHcpFolder.Name = "textBoxHcpFolder";
            this.textBoxHcpFolder.Size = new System.Drawing.Size(279, 20);
            this.textBoxHcpFolder.TabIndex = 1;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(297, 55);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "&Browse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(216, 94);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(297, 94);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // HCPSettingsDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 129);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textBoxHcpFolder);
            this.Controls.Add(this.labelHcpFolder);
            this.Controls.Add(this.checkBoxCompileForHcp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HCPSettingsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "HCP Options";
            this.Load += new System.EventHandler(this.HCPSettingsDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox checkBoxCompileForHcp;
        private System.Windows.Forms.Label labelHcpFolder;
        private System.Windows.Forms.TextBox textBoxHcpFolder;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
