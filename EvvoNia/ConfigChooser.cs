/*
 * Lets the user point at a legacy ACE folder and pick one or more of its configurations. The
 * folder arrives through the AceHomeFolder property, the text box or the Browse button, and every
 * route ends in folderTextBox_TextChanged, which copies the text into aceHomeFolder and rebuilds
 * the list. SelectedConfigurationNames then reads the picks back from the list box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace EvvoNia
{
    /// <summary>
    /// Picks legacy configurations: the folders under &lt;AceHomeFolder&gt;/Configs whose names end
    /// in ".CFG", listed and returned without that suffix. Callers append ".CFG" again, so the
    /// legacy parsers open Configs/&lt;name&gt;.CFG/&lt;name&gt;.CFG.
    /// </summary>
    public class ConfigChooser : Form
    {
        private const string CfgSuffix = ".CFG";

        /// <summary>
        /// Mirrors folderTextBox.Text; it starts empty rather than null so ListConfigurations can
        /// test its Length before any folder is set.
        /// </summary>
        private string aceHomeFolder = string.Empty;

        public ConfigChooser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The legacy ACE base folder; setting it lists its configurations again.
        /// </summary>
        public string AceHomeFolder
        {
            get { return aceHomeFolder; }
            set
            {
                // A null value becomes empty, so aceHomeFolder never holds null.
                folderTextBox.Text = value ?? string.Empty;
                // TextChanged fires only when the text differs, so the handler is called directly
                // to relist even when the same folder is set again.
                folderTextBox_TextChanged(folderTextBox, EventArgs.Empty);
            }
        }

        private void folderTextBox_TextChanged(object sender, EventArgs e)
        {
            aceHomeFolder = folderTextBox.Text;
            ListConfigurations();
        }

        public List<string> SelectedConfigurationNames
        {
            get
            {
                List<string> names = new List<string>();
                // The items are the suffix-stripped names added by ListConfigurations, returned in
                // list order; an empty list comes back when nothing is selected.
                foreach (object item in configListBox.SelectedItems)
                {
                    names.Add((string)item);
                }
                return names;
            }
        }

        private void ListConfigurations()
        {
            configListBox.Items.Clear();
            string configsFolder = Path.Combine(aceHomeFolder, "Configs");
            // The empty check matters because Path.Combine("", "Configs") yields the relative
            // "Configs", which would resolve against the current directory; either way the list
            // stays cleared.
            if (aceHomeFolder.Length == 0 || !Directory.Exists(configsFolder))
            {
                return;
            }
            List<string> names = new List<string>();
            foreach (string folder in Directory.GetDirectories(configsFolder))
            {
                // The suffix is matched as the parsers open it, in capitals.
                string name = Path.GetFileName(folder);
                // The length test drops a folder named just ".CFG", which would leave an empty
                // name; "PLANT.CFG" becomes "PLANT".
                if (name.EndsWith(CfgSuffix, StringComparison.Ordinal) && name.Length > CfgSuffix.Length)
                {
                    names.Add(name.Substring(0, name.Length - CfgSuffix.Length));
                }
            }
            names.Sort(StringComparer.OrdinalIgnoreCase);
            configListBox.Items.AddRange(names.ToArray());
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Select the legacy ACE folder (the one holding Configs and OBJECTS.ACE)";
                // The dialog opens at the current folder; on OK the property setter relists, and
                // on cancel nothing changes.
                dlg.SelectedPath = aceHomeFolder;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    AceHomeFolder = dlg.SelectedPath;
                }
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.folderLabel = new System.Windows.Forms.Label();
            this.folderTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.configLabel = new System.Windows.Forms.Label();
            this.configListBox = new System.Windows.Forms.ListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // folderLabel
            // 
            this.folderLabel.AutoSize = true;
            this.folderLabel.Location = new System.Drawing.Point(12, 12);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.Size = new System.Drawing.Size(100, 13);
            this.folderLabel.TabIndex = 0;
            this.folderLabel.Text = "Legacy ACE folder:";
            // 
            // folderTextBox
            // 
            this.folderTextBox.Location = new System.Drawing.Point(12, 30);
            this.folderTextBox.Name = "folderTextBox";
            this.folderTextBox.Size = new System.Drawing.Size(279, 20);
            this.folderTextBox.TabIndex = 1;
            this.folderTextBox.TextChanged += new System.EventHandler(this.folderTextBox_TextChanged);
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(297, 28);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "&Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // configLabel
            // 
            this.configLabel.AutoSize = true;
            this.configLabel.Location = new System.Drawing.Point(12, 60);
            this.configLabel.Name = "configLabel";
            this.configLabel.Size = new System.Drawing.Size(80, 13);
            this.configLabel.TabIndex = 3;
            this.configLabel.Text = "Configurations:";
            // 
            // configListBox
            // 
            this.configListBox.Location = new System.Drawing.Point(12, 78);
            this.configListBox.Name = "configListBox";
            this.configListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.configListBox.Size = new System.Drawing.Size(360, 199);
            this.configListBox.TabIndex = 4;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(216, 290);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(297, 290);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            // 
            // ConfigChooser
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 325);
            this.Controls.Add(this.folderLabel);
            this.Controls.Add(this.folderTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.configLabel);
            this.Controls.Add(this.configListBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigChooser";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Legacy Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label folderLabel;
        private System.Windows.Forms.TextBox folderTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Label configLabel;
        private System.Windows.Forms.ListBox configListBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
