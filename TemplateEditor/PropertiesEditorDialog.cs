/*
 * A modal dialog that loads the five default properties of one AceTemplate into its controls when
 * built, and on OK writes them back to that template's DefaultProperties. The template reference
 * is kept from the constructor to the OK click, and a null template leaves the controls at their
 * designer defaults. Enter runs the OK handler, while Escape or the Cancel button closes the
 * dialog with Cancel without running any handler.
 */
using System;
using System.Windows.Forms;
using EvvoNia;

namespace TemplateEditor
{
    /// <summary>
    /// Edits the template's default properties: description, UFF file name and the three compile
    /// flags. OK writes them back and returns DialogResult.OK only when something changed;
    /// otherwise the dialog returns Cancel.
    /// </summary>
    public class PropertiesEditorDialog : Form
    {
        /// <summary>
        /// May be null, so both the constructor and the OK handler check it before reading
        /// DefaultProperties.
        /// </summary>
        private AceTemplate template;

        public PropertiesEditorDialog(AceTemplate template)
        {
            InitializeComponent();
            this.template = template;
            // MainForm enables its menu item once Open has been used, even if no file was opened.
            if (template != null)
            {
                AceTemplateProperties properties = template.DefaultProperties;
                descriptionTextBox.Text = properties.Description;
                uffNameTextBox.Text = properties.UffFileName;
                compileUffCheckBox.Checked = properties.CompileToUFF;
                compileHcpNtCheckBox.Checked = properties.CompileForHCPNT;
                compileHcp2CheckBox.Checked = properties.CompileForHCP2;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, so setting it first makes the null
            // return and the no-change path both close with Cancel.
            DialogResult = DialogResult.Cancel;
            if (template == null)
            {
                return;
            }
            AceTemplateProperties properties = template.DefaultProperties;
            // If only the HCP2 box was toggled, this test is true and all five values are
            // reassigned, unchanged ones included.
            if (properties.Description != descriptionTextBox.Text
                || properties.UffFileName != uffNameTextBox.Text
                || properties.CompileToUFF != compileUffCheckBox.Checked
                || properties.CompileForHCPNT != compileHcpNtCheckBox.Checked
                || properties.CompileForHCP2 != compileHcp2CheckBox.Checked)
            {
                properties.Description = descriptionTextBox.Text;
                properties.UffFileName = uffNameTextBox.Text;
                properties.CompileToUFF = compileUffCheckBox.Checked;
                properties.CompileForHCPNT = compileHcpNtCheckBox.Checked;
                properties.CompileForHCP2 = compileHcp2CheckBox.Checked;
                DialogResult = DialogResult.OK;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Must run before the constructor fills the controls, because it creates them.
        /// </summary>
        private void InitializeComponent()
        {
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.uffNameLabel = new System.Windows.Forms.Label();
            this.uffNameTextBox = new System.Windows.Forms.TextBox();
            this.compileUffCheckBox = new System.Windows.Forms.CheckBox();
            this.compileHcpNtCheckBox = new System.Windows.Forms.CheckBox();
            this.compileHcp2CheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Location = new System.Drawing.Point(12, 12);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(63, 13);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "Description:";
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.Location = new System.Drawing.Point(12, 30);
            this.descriptionTextBox.Multiline = true;
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.descriptionTextBox.Size = new System.Drawing.Size(360, 60);
            this.descriptionTextBox.TabIndex = 1;
            // 
            // uffNameLabel
            // 
            this.uffNameLabel.AutoSize = true;
            this.uffNameLabel.Location = new System.Drawing.Point(12, 100);
            this.uffNameLabel.Name = "uffNameLabel";
            this.uffNameLabel.Size = new System.Drawing.Size(76, 13);
            this.uffNameLabel.TabIndex = 2;
            this.uffNameLabel.Text = "UFF file name:";
            // 
            // uffNameTextBox
            // 
            this.uffNameTextBox.Location = new System.Drawing.Point(12, 118);
            this.uffNameTextBox.Name = "uffNameTextBox";
            this.uffNameTextBox.Size = new System.Drawing.Size(360, 20);
            this.uffNameTextBox.TabIndex = 3;
            // 
            // compileUffCheckBox
            // 
            this.compileUffCheckBox.AutoSize = true;
            this.compileUffCheckBox.Location = new System.Drawing.Point(12, 150);
            this.compileUffCheckBox.Name = "compileUffCheckBox";
            this.compileUffCheckBox.Size = new System.Drawing.Size(100, 17);
            this.compileUffCheckBox.TabIndex = 4;
            this.compileUffCheckBox.Text = "Compile to UFF";
            // 
            // compileHcpNtCheckBox
            // 
            this.compileHcpNtCheckBox.AutoSize = true;
            this.compileHcpNtCheckBox.Location = new System.Drawing.Point(12, 174);
            this.compileHcpNtCheckBox.Name = "compileHcpNtCheckBox";
            this.compileHcpNtCheckBox.Size = new System.Drawing.Size(120, 17);
            this.compileHcpNtCheckBox.TabIndex = 5;
            this.compileHcpNtCheckBox.Text = "Compile for HCP NT";
            // 
            // compileHcp2CheckBox
            // 
            this.compileHcp2CheckBox.AutoSize = true;
            this.compileHcp2CheckBox.Location = new System.Drawing.Point(12, 198);
            this.compileHcp2CheckBox.Name = "compileHcp2CheckBox";
            this.compileHcp2CheckBox.Size = new System.Drawing.Size(120, 17);
            this.compileHcp2CheckBox.TabIndex = 6;
            this.compileHcp2CheckBox.Text = "Compile for HCP2";
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(216, 230);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(297, 230);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            // 
            // PropertiesEditorDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 265);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.descriptionTextBox);
            this.Controls.Add(this.uffNameLabel);
            this.Controls.Add(this.uffNameTextBox);
            this.Controls.Add(this.compileUffCheckBox);
            this.Controls.Add(this.compileHcpNtCheckBox);
            this.Controls.Add(this.compileHcp2CheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertiesEditorDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Template Properties";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Created in InitializeComponent and stay null until it runs.
        /// </summary>
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.TextBox descriptionTextBox;
        private System.Windows.Forms.Label uffNameLabel;
        private System.Windows.Forms.TextBox uffNameTextBox;
        private System.Windows.Forms.CheckBox compileUffCheckBox;
        private System.Windows.Forms.CheckBox compileHcpNtCheckBox;
        private System.Windows.Forms.CheckBox compileHcp2CheckBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
