using System;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    /// <summary>
    /// Asks for the name and instance of a new child object. OK is refused, with a message and the
    /// dialog kept open, for an empty name, a name the configuration already has, an instance
    /// outside min..max, or an instance whose compiled filename is already taken.
    /// </summary>
    public class NewObjectDialog : Form {
        private AceTemplate template;
        private AceConfiguration configuration;
        private AceCfgNode parent;
        private string typeName;
        private int min;
        private int max;

        public NewObjectDialog(AceTemplate template, AceConfiguration configuration, AceCfgNode parent, string typeName, int instance, int min, int max, string helpText) {
            InitializeComponent();
            this.template = template;
            this.configuration = configuration;
            this.parent = parent;
            this.typeName = typeName;
            this.min = min;
            this.max = max;

            this.labelType.Text = string.Format("Object Type: {0}", typeName);
            this.textBoxHelp.Text = helpText;
            this.labelInstance.Text = string.Format("Instance ({0} - {1}):", min, max);
            this.textBoxName.Text = string.Format("{0} {1}", typeName, instance);
            this.textBoxInstance.Text = instance.ToString();
        }

        public string NewName { get; set; }
        public int NewInstance { get; set; }

        private void buttonOK_Click(object sender, EventArgs e) {
            string name = this.textBoxName.Text;
            int instance;

            if (string.IsNullOrEmpty(name)) {
                MessageBox.Show("The object name can't be blank.", "ACE Error");
            }
            else if (this.configuration.FindNode(name) != null) {
                MessageBox.Show("This name conflicts with an existing object name. Choose a different name.", "ACE name conflict");
            }
            else if (!int.TryParse(this.textBoxInstance.Text, out instance)) {
                MessageBox.Show("The instance number must be a properly formatted integer.", "ACE Error");
            }
            else if (instance < this.min || instance > this.max) {
                MessageBox.Show(string.Format("The instance number must be a number between {0} and {1}.", this.min, this.max), "ACE Error");
            }
            else if (this.configuration.HasMatchingCompiledFilename(
                         this.template.GenerateCompiledFilename(this.parent.GetObjectInstance(this.template), instance, this.typeName), null)) {
                MessageBox.Show("The instance number is already in use by another configuration object.", "ACE Error");
            }
            else {
                this.NewName = name;
                this.NewInstance = instance;
                this.DialogResult = DialogResult.OK;
            }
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
            this.labelType = new System.Windows.Forms.Label();
            this.textBoxHelp = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelInstance = new System.Windows.Forms.Label();
            this.textBoxInstance = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(12, 9);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(68, 13);
            this.labelType.TabIndex = 0;
            this.labelType.Text = "Object Type:";
            // 
            // textBoxHelp
            // 
            this.textBoxHelp.Location = new System.Drawing.Point(12, 28);
            this.textBoxHelp.Multiline = true;
            this.textBoxHelp.Name = "textBoxHelp";
            this.textBoxHelp.ReadOnly = true;
            this.textBoxHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxHelp.Size = new System.Drawing.Size(360, 60);
            this.textBoxHelp.TabIndex = 5;
            this.textBoxHelp.TabStop = false;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(12, 101);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(38, 13);
            this.labelName.TabIndex = 6;
            this.labelName.Text = "Name:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(122, 98);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(250, 20);
            this.textBoxName.TabIndex = 1;
            // 
            // labelInstance
            // 
            this.labelInstance.AutoSize = true;
            this.labelInstance.Location = new System.Drawing.Point(12, 127);
            this.labelInstance.Name = "labelInstance";
            this.labelInstance.Size = new System.Drawing.Size(51, 13);
            this.labelInstance.TabIndex = 7;
            this.labelInstance.Text = "Instance:";
            // 
            // textBoxInstance
            // 
            this.textBoxInstance.Location = new System.Drawing.Point(122, 124);
            this.textBoxInstance.Name = "textBoxInstance";
            this.textBoxInstance.Size = new System.Drawing.Size(80, 20);
            this.textBoxInstance.TabIndex = 2;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(216, 158);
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
            this.buttonCancel.Location = new System.Drawing.Point(297, 158);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // NewObjectDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 193);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxInstance);
            this.Controls.Add(this.labelInstance);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxHelp);
            this.Controls.Add(this.labelType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewObjectDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New Configuration Object";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.TextBox textBoxHelp;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelInstance;
        private System.Windows.Forms.TextBox textBoxInstance;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
