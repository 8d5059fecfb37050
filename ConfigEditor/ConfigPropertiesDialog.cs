/*
 * Shows a configuration's properties and its three sets of credentials for editing. When OK is
 * pressed, the values are written back into the same AceConfiguration object that was passed to
 * the constructor. The constructor copies properties into the controls and adds one grid row per
 * protocol in a fixed order, and the OK handler reads the rows back by that same index. Every
 * write goes through Changed, which raises IsChanged on any difference, so callers check IsChanged
 * and newTemplate after an OK result. Nothing is written before OK, so Cancel leaves the
 * configuration untouched.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    /// <summary>
    /// Edits the configuration's properties: description, UFF file name, compile flags and the
    /// SCP, FTP and TTERM credentials. OK writes them back and sets IsChanged when any of them
    /// differs. Choosing another template file parses it into newTemplate and points
    /// BaseTemplateName at that file's name.
    /// </summary>
    public class ConfigPropertiesDialog : Form {
        /// <summary>
        /// Edited in place: OK writes directly into this object's Properties and credentials.
        /// </summary>
        private AceConfiguration configuration;
        /// <summary>
        /// The template path shown on open; OK compares the text box against it to decide whether a
        /// different template was chosen.
        /// </summary>
        private string localTemplatePath;

        public ConfigPropertiesDialog(AceConfiguration configuration, string localTemplatePath) {
            InitializeComponent();
            this.configuration = configuration;
            this.localTemplatePath = localTemplatePath;

            AceCfgProperties properties = configuration.Properties;
            this.Text = string.Format("Configuration Properties - {0}", properties.Name);
            this.textBoxDescription.Text = properties.Description;
            this.textBoxUffName.Text = properties.UffFileName;
            this.checkBoxCompileToUff.Checked = properties.CompileToUFF;
            this.checkBoxCompileForHcpNt.Checked = properties.CompileForHCPNT;
            this.checkBoxCompileForHcp2.Checked = properties.CompileForHCP2;
            this.textBoxTemplate.Text = localTemplatePath;
            // Rows are added in the order SCP, FTP, TTERM, so they sit at indexes 0, 1 and 2,
            // which the SaveCredentialsRow calls in buttonOK_Click rely on.
            AddCredentialsRow("SCP", properties.ScpCredentials);
            AddCredentialsRow("FTP", properties.FtpCredentials);
            AddCredentialsRow("TTERM", properties.TTermCredentials);
        }

        /// <summary>
        /// Set by Changed or by choosing a new template and never cleared here, so it stays true
        /// once any field has differed.
        /// </summary>
        public bool IsChanged { get; set; }
        /// <summary>
        /// Stays null unless OK found a different template path and parsed it successfully.
        /// </summary>
        public AceTemplate newTemplate;

        private void AddCredentialsRow(string protocol, AceCfgCredentials credentials) {
            // The cell values follow the column order: protocol, host, port, user, home directory,
            // upload-only flag.
            this.dataGridCredentials.Rows.Add(protocol, credentials.Hostname, credentials.Port, credentials.UserName,
                                              credentials.HomeDirectory, credentials.UploadOnlyUffFile);
        }

        private void SaveCredentialsRow(int row, AceCfgCredentials credentials) {
            // Cell 0 is the read-only protocol label, so reading starts at cell 1.
            DataGridViewCellCollection cells = this.dataGridCredentials.Rows[row].Cells;
            // Convert.ToString gives an empty string for a null cell, so a value stored as null
            // counts as changed even if its cell is left blank.
            credentials.Hostname = Changed(credentials.Hostname, Convert.ToString(cells[1].Value));
            credentials.Port = Changed(credentials.Port, Convert.ToString(cells[2].Value));
            credentials.UserName = Changed(credentials.UserName, Convert.ToString(cells[3].Value));
            credentials.HomeDirectory = Changed(credentials.HomeDirectory, Convert.ToString(cells[4].Value));
            // Convert.ToBoolean reads a null check-box cell as false.
            credentials.UploadOnlyUffFile = Changed(credentials.UploadOnlyUffFile, Convert.ToBoolean(cells[5].Value));
        }

        /// <summary>
        /// Returns the new value either way, so each call site can compare and assign in one
        /// expression. String != is an ordinal, case-sensitive comparison, so changing "Host" to
        /// "host" counts as a change.
        /// </summary>
        private string Changed(string oldValue, string newValue) {
            if (oldValue != newValue) {
                this.IsChanged = true;
            }
            return newValue;
        }

        private bool Changed(bool oldValue, bool newValue) {
            if (oldValue != newValue) {
                this.IsChanged = true;
            }
            return newValue;
        }

        private void buttonBrowse_Click(object sender, EventArgs e) {
            using (OpenFileDialog openFileDialog = new OpenFileDialog()) {
                openFileDialog.InitialDirectory = Path.GetDirectoryName(this.localTemplatePath);
                openFileDialog.Filter = "Template Files (*.xml)|*.xml|All Files (*.*)|*.*";
                openFileDialog.Title = "Select the template for this configuration";
                // This only fills the text box; the chosen file is not read until OK.
                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    this.textBoxTemplate.Text = openFileDialog.FileName;
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e) {
            // Commits the cell still being edited; otherwise its typed text would not yet be in
            // the cell's Value when the rows are read below.
            this.dataGridCredentials.EndEdit();

            // Another template file is parsed first, so one that cannot be read keeps the dialog
            // open with nothing changed.
            string templatePath = this.textBoxTemplate.Text;
            // The comparison ignores case, so "C:\T\Base.xml" and "c:\t\base.XML" count as the
            // same template and the file is not parsed again.
            if (string.Compare(templatePath, this.localTemplatePath, true) != 0) {
                try {
                    AceTemplate template = new AceTemplate();
                    template.ParseFromXml(templatePath);
                    this.newTemplate = template;
                }
                catch (Exception ex) {
                    MessageBox.Show(string.Format("Error: {0}", ex.Message), "ACE - failed to read the template");
                    return;
                }

                // The configuration looks its template up by file name in the local template
                // folder when it is loaded again.
                this.configuration.Properties.BaseTemplateName = Path.GetFileNameWithoutExtension(templatePath);
                // A new template counts as a change even when no other field differs.
                this.IsChanged = true;
            }

            AceCfgProperties properties = this.configuration.Properties;
            properties.Description = Changed(properties.Description, this.textBoxDescription.Text);
            properties.UffFileName = Changed(properties.UffFileName, this.textBoxUffName.Text);
            properties.CompileToUFF = Changed(properties.CompileToUFF, this.checkBoxCompileToUff.Checked);
            properties.CompileForHCPNT = Changed(properties.CompileForHCPNT, this.checkBoxCompileForHcpNt.Checked);
            properties.CompileForHCP2 = Changed(properties.CompileForHCP2, this.checkBoxCompileForHcp2.Checked);
            SaveCredentialsRow(0, properties.ScpCredentials);
            SaveCredentialsRow(1, properties.FtpCredentials);
            SaveCredentialsRow(2, properties.TTermCredentials);

            // The OK button has no DialogResult of its own, so setting it here is what closes the
            // dialog. This is reached only after every write above has run.
            this.DialogResult = DialogResult.OK;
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
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.labelUffName = new System.Windows.Forms.Label();
            this.textBoxUffName = new System.Windows.Forms.TextBox();
            this.checkBoxCompileToUff = new System.Windows.Forms.CheckBox();
            this.checkBoxCompileForHcpNt = new System.Windows.Forms.CheckBox();
            this.checkBoxCompileForHcp2 = new System.Windows.Forms.CheckBox();
            this.labelTemplate = new System.Windows.Forms.Label();
            this.textBoxTemplate = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.labelCredentials = new System.Windows.Forms.Label();
            this.dataGridCredentials = new System.Windows.Forms.DataGridView();
            this.columnProtocol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnHost = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnPort = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnHomeDirectory = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnUploadOnlyUff = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridCredentials)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(12, 9);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(63, 13);
            this.labelDescription.TabIndex = 11;
            this.labelDescription.Text = "Description:";
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Location = new System.Drawing.Point(12, 25);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxDescription.Size = new System.Drawing.Size(560, 50);
            this.textBoxDescription.TabIndex = 0;
            // 
            // labelUffName
            // 
            this.labelUffName.AutoSize = true;
            this.labelUffName.Location = new System.Drawing.Point(12, 87);
            this.labelUffName.Name = "labelUffName";
            this.labelUffName.Size = new System.Drawing.Size(80, 13);
            this.labelUffName.TabIndex = 12;
            this.labelUffName.Text = "UFF file name:";
            // 
            // textBoxUffName
            // 
            this.textBoxUffName.Location = new System.Drawing.Point(110, 84);
            this.textBoxUffName.Name = "textBoxUffName";
            this.textBoxUffName.Size = new System.Drawing.Size(160, 20);
            this.textBoxUffName.TabIndex = 1;
            // 
            // checkBoxCompileToUff
            // 
            this.checkBoxCompileToUff.AutoSize = true;
            this.checkBoxCompileToUff.Location = new System.Drawing.Point(12, 113);
            this.checkBoxCompileToUff.Name = "checkBoxCompileToUff";
            this.checkBoxCompileToUff.Size = new System.Drawing.Size(102, 17);
            this.checkBoxCompileToUff.TabIndex = 2;
            this.checkBoxCompileToUff.Text = "Compile to UFF";
            this.checkBoxCompileToUff.UseVisualStyleBackColor = true;
            // 
            // checkBoxCompileForHcpNt
            // 
            this.checkBoxCompileForHcpNt.AutoSize = true;
            this.checkBoxCompileForHcpNt.Location = new System.Drawing.Point(140, 113);
            this.checkBoxCompileForHcpNt.Name = "checkBoxCompileForHcpNt";
            this.checkBoxCompileForHcpNt.Size = new System.Drawing.Size(130, 17);
            this.checkBoxCompileForHcpNt.TabIndex = 3;
            this.checkBoxCompileForHcpNt.Text = "Compile for HCP_NT";
            this.checkBoxCompileForHcpNt.UseVisualStyleBackColor = true;
            // 
            // checkBoxCompileForHcp2
            // 
            this.checkBoxCompileForHcp2.AutoSize = true;
            this.checkBoxCompileForHcp2.Location = new System.Drawing.Point(290, 113);
            this.checkBoxCompileForHcp2.Name = "checkBoxCompileForHcp2";
            this.checkBoxCompileForHcp2.Size = new System.Drawing.Size(115, 17);
            this.checkBoxCompileForHcp2.TabIndex = 4;
            this.checkBoxCompileForHcp2.Text = "Compile for HCP2";
            this.checkBoxCompileForHcp2.UseVisualStyleBackColor = true;
            // 
            // labelTemplate
            // 
            this.labelTemplate.AutoSize = true;
            this.labelTemplate.Location = new System.Drawing.Point(12, 142);
            this.labelTemplate.Name = "labelTemplate";
            this.labelTemplate.Size = new System.Drawing.Size(54, 13);
            this.labelTemplate.TabIndex = 13;
            this.labelTemplate.Text = "Template:";
            // 
            // textBoxTemplate
            // 
            this.textBoxTemplate.Location = new System.Drawing.Point(110, 139);
            this.textBoxTemplate.Name = "textBoxTemplate";
            this.textBoxTemplate.Size = new System.Drawing.Size(381, 20);
            this.textBoxTemplate.TabIndex = 5;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(497, 137);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 6;
            this.buttonBrowse.Text = "&Browse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelCredentials
            // 
            this.labelCredentials.AutoSize = true;
            this.labelCredentials.Location = new System.Drawing.Point(12, 171);
            this.labelCredentials.Name = "labelCredentials";
            this.labelCredentials.Size = new System.Drawing.Size(62, 13);
            this.labelCredentials.TabIndex = 14;
            this.labelCredentials.Text = "Credentials:";
            // 
            // dataGridCredentials
            // 
            this.dataGridCredentials.AllowUserToAddRows = false;
            this.dataGridCredentials.AllowUserToDeleteRows = false;
            this.dataGridCredentials.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridCredentials.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnProtocol,
            this.columnHost,
            this.columnPort,
            this.columnUser,
            this.columnHomeDirectory,
            this.columnUploadOnlyUff});
            this.dataGridCredentials.Location = new System.Drawing.Point(12, 187);
            this.dataGridCredentials.Name = "dataGridCredentials";
            this.dataGridCredentials.RowHeadersVisible = false;
            this.dataGridCredentials.Size = new System.Drawing.Size(560, 96);
            this.dataGridCredentials.TabIndex = 7;
            // 
            // columnProtocol
            // 
            this.columnProtocol.HeaderText = "Protocol";
            this.columnProtocol.Name = "columnProtocol";
            this.columnProtocol.ReadOnly = true;
            this.columnProtocol.Width = 60;
            // 
            // columnHost
            // 
            this.columnHost.HeaderText = "Host";
            this.columnHost.Name = "columnHost";
            this.columnHost.Width = 120;
            // 
            // columnPort
            // 
            this.columnPort.HeaderText = "Port";
            this.columnPort.Name = "columnPort";
            this.columnPort.Width = 50;
            // 
            // columnUser
            // 
            this.columnUser.HeaderText = "User";
            this.columnUser.Name = "columnUser";
            this.columnUser.Width = 90;
            // 
            // columnHomeDirectory
            // 
            this.columnHomeDirectory.HeaderText = "Home directory";
            this.columnHomeDirectory.Name = "columnHomeDirectory";
            this.columnHomeDirectory.Width = 140;
            // 
            // columnUploadOnlyUff
            // 
            this.columnUploadOnlyUff.HeaderText = "Upload only UFF";
            this.columnUploadOnlyUff.Name = "columnUploadOnlyUff";
            this.columnUploadOnlyUff.Width = 80;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(416, 295);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 8;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(497, 295);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ConfigPropertiesDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(584, 330);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.dataGridCredentials);
            this.Controls.Add(this.labelCredentials);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textBoxTemplate);
            this.Controls.Add(this.labelTemplate);
            this.Controls.Add(this.checkBoxCompileForHcp2);
            this.Controls.Add(this.checkBoxCompileForHcpNt);
            this.Controls.Add(this.checkBoxCompileToUff);
            this.Controls.Add(this.textBoxUffName);
            this.Controls.Add(this.labelUffName);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.labelDescription);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigPropertiesDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configuration Properties";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridCredentials)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Label labelUffName;
        private System.Windows.Forms.TextBox textBoxUffName;
        private System.Windows.Forms.CheckBox checkBoxCompileToUff;
        private System.Windows.Forms.CheckBox checkBoxCompileForHcpNt;
        private System.Windows.Forms.CheckBox checkBoxCompileForHcp2;
        private System.Windows.Forms.Label labelTemplate;
        private System.Windows.Forms.TextBox textBoxTemplate;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Label labelCredentials;
        /// <summary>
        /// Users cannot add or delete rows, so exactly the three rows added by the constructor
        /// exist.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridCredentials;
        /// <summary>
        /// Read-only, so the protocol label of each row cannot be edited and is never read back.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn columnProtocol;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnHost;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnPort;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnHomeDirectory;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnUploadOnlyUff;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
