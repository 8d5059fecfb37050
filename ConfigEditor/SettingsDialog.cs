using System;
using System.Windows.Forms;

namespace ConfigEditor {
    /// <summary>
    /// Tools, ACE Settings: the icon size, minor errors, maximized children and the local storage
    /// folder. MDIParent applies the values on OK.
    /// </summary>
    public class SettingsDialog : Form {

        public SettingsDialog() {
            InitializeComponent();
        }

        public int IconSize {
            get { return (int)this.iconSizeUpDown.Value; }
            set { this.iconSizeUpDown.Value = Math.Max(this.iconSizeUpDown.Minimum, Math.Min(this.iconSizeUpDown.Maximum, value)); }
        }

        public bool AllowMinorErrors {
            get { return this.allowMinorErrorsCheckBox.Checked; }
            set { this.allowMinorErrorsCheckBox.Checked = value; }
        }

        public bool OpenChildMaximized {
            get { return this.openMaximizedCheckBox.Checked; }
            set { this.openMaximizedCheckBox.Checked = value; }
        }

        public string LocalStorageLocation {
            get { return this.localStorageTextBox.Text; }
            set { this.localStorageTextBox.Text = value; }
        }

        private void browseButton_Click(object sender, EventArgs e) {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog()) {
                dlg.Description = "Select the location of local file storage";
                dlg.SelectedPath = this.localStorageTextBox.Text;
                if (dlg.ShowDialog() == DialogResult.OK) {
                    this.localStorageTextBox.Text = dlg.SelectedPath;
                }
            }
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.iconSizeLabel = new System.Windows.Forms.Label();
            this.iconSizeUpDown = new System.Windows.Forms.NumericUpDown();
            this.allowMinorErrorsCheckBox = new System.Windows.Forms.CheckBox();
            this.openMaximizedCheckBox = new System.Windows.Forms.CheckBox();
            this.localStorageLabel = new System.Windows.Forms.Label();
            this.localStorageTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.iconSizeUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // iconSizeLabel
            // 
            this.iconSizeLabel.AutoSize = true;
            this.iconSizeLabel.Location = new System.Drawing.Point(12, 16);
            this.iconSizeLabel.Name = "iconSizeLabel";
            this.iconSizeLabel.Size = new System.Drawing.Size(54, 13);
            this.iconSizeLabel.TabIndex = 0;
            this.iconSizeLabel.Text = "Icon size:";
            // 
            // iconSizeUpDown
            // 
            this.iconSizeUpDown.Location = new System.Drawing.Point(120, 14);
            this.iconSizeUpDown.Maximum = new decimal(new int[] { 64, 0, 0, 0 });
            this.iconSizeUpDown.Minimum = new decimal(new int[] { 8, 0, 0, 0 });
            this.iconSizeUpDown.Name = "iconSizeUpDown";
            this.iconSizeUpDown.Size = new System.Drawing.Size(60, 20);
            this.iconSizeUpDown.TabIndex = 1;
            this.iconSizeUpDown.Value = new decimal(new int[] { 16, 0, 0, 0 });
            // 
            // allowMinorErrorsCheckBox
            // 
            this.allowMinorErrorsCheckBox.AutoSize = true;
            this.allowMinorErrorsCheckBox.Location = new System.Drawing.Point(15, 44);
            this.allowMinorErrorsCheckBox.Name = "allowMinorErrorsCheckBox";
            this.allowMinorErrorsCheckBox.Size = new System.Drawing.Size(110, 17);
            this.allowMinorErrorsCheckBox.TabIndex = 2;
            this.allowMinorErrorsCheckBox.Text = "Allow minor errors";
            this.allowMinorErrorsCheckBox.UseVisualStyleBackColor = true;
            // 
            // openMaximizedCheckBox
            // 
            this.openMaximizedCheckBox.AutoSize = true;
            this.openMaximizedCheckBox.Location = new System.Drawing.Point(15, 68);
            this.openMaximizedCheckBox.Name = "openMaximizedCheckBox";
            this.openMaximizedCheckBox.Size = new System.Drawing.Size(190, 17);
            this.openMaximizedCheckBox.TabIndex = 3;
            this.openMaximizedCheckBox.Text = "Open configurations maximized";
            this.openMaximizedCheckBox.UseVisualStyleBackColor = true;
            // 
            // localStorageLabel
            // 
            this.localStorageLabel.AutoSize = true;
            this.localStorageLabel.Location = new System.Drawing.Point(12, 98);
            this.localStorageLabel.Name = "localStorageLabel";
            this.localStorageLabel.Size = new System.Drawing.Size(100, 13);
            this.localStorageLabel.TabIndex = 4;
            this.localStorageLabel.Text = "Local storage folder:";
            // 
            // localStorageTextBox
            // 
            this.localStorageTextBox.Location = new System.Drawing.Point(15, 116);
            this.localStorageTextBox.Name = "localStorageTextBox";
            this.localStorageTextBox.Size = new System.Drawing.Size(300, 20);
            this.localStorageTextBox.TabIndex = 5;
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(321, 114);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 6;
            this.browseButton.Text = "&Browse...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(240, 152);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(321, 152);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SettingsDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(408, 187);
            this.Controls.Add(this.iconSizeLabel);
            this.Controls.Add(this.iconSizeUpDown);
            this.Controls.Add(this.allowMinorErrorsCheckBox);
            this.Controls.Add(this.openMaximizedCheckBox);
            this.Controls.Add(this.localStorageLabel);
            this.Controls.Add(this.localStorageTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ACE Settings";
            ((System.ComponentModel.ISupportInitialize)(this.iconSizeUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label iconSizeLabel;
        private System.Windows.Forms.NumericUpDown iconSizeUpDown;
        private System.Windows.Forms.CheckBox allowMinorErrorsCheckBox;
        private System.Windows.Forms.CheckBox openMaximizedCheckBox;
        private System.Windows.Forms.Label localStorageLabel;
        private System.Windows.Forms.TextBox localStorageTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
