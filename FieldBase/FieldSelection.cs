using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using EvvoNia;

namespace FieldBase
{
    /// <summary>
    /// Field control that chooses a value from the template's Options in a drop-down list. The
    /// list shows the option texts; the configuration stores the option keys.
    /// </summary>
    public class FieldSelection : FieldBase
    {
        #region Declarations and Properties
        /// <summary>
        /// The option keys, in the order of the texts in ComboBoxValue.
        /// </summary>
        private List<string> optionKeys = new List<string>();

        /// <summary>
        /// InitializeComponent must run first because it creates ComboBoxValue. Setting FieldValue
        /// selects the stored key, which checks it and shows any error at once.
        /// </summary>
        public FieldSelection(AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration)
            : base(fieldTemplate, fieldConfiguration)
        {
            InitializeComponent();

            ComboBoxValue.Enabled = !fieldTemplate.IsReadOnly;
            foreach (KeyValuePair<string, string> option in fieldTemplate.Options)
            {
                optionKeys.Add(option.Key);
                ComboBoxValue.Items.Add(option.Value);
            }
            FieldValue = fieldConfiguration.Value;
        }

        /// <summary>
        /// The key of the selected entry. A key that is not among the options is added as an
        /// entry of its own, shown as it is, so that the stored value stays visible.
        /// </summary>
        public override string FieldValue
        {
            get
            {
                return (ComboBoxValue.SelectedIndex < 0 ? string.Empty : optionKeys[ComboBoxValue.SelectedIndex]);
            }
            set
            {
                if (!optionKeys.Contains(value))
                {
                    optionKeys.Add(value);
                    ComboBoxValue.Items.Add(value);
                }
                ComboBoxValue.SelectedIndex = optionKeys.IndexOf(value);
            }
        }
        #endregion

        #region Overriden Base Event Handlers and Methods

        public override void DisposeFields()
        {
            // Release all resources this class has claimed.
            this.ComboBoxValue.Dispose();
            this.panel1.Dispose();

            base.DisposeFields();
        }

        protected override void FieldBase_Enter(object sender, EventArgs e)
        {
            this.panel1.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.panel1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            base.FieldBase_Enter(null, null);
        }

        protected override void FieldBase_Leave(object sender, EventArgs e)
        {
            this.panel1.ForeColor = System.Drawing.SystemColors.Control;
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            base.FieldBase_Leave(null, null);
        }

        /// <summary>
        /// Runs on every choice: a key that is not among the template's options is reported, and a
        /// key that differs from the stored value is written into the configuration.
        /// </summary>
        private void ComboBoxValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            String fieldValueOrg = fieldConfiguration.Value;
            String fieldValueNew = FieldValue;
            if (fieldTemplate.Options.ContainsKey(fieldValueNew))
            {
                SetErrorMessage(string.Empty);
            }
            else
            {
                SetErrorMessage(string.Format("The value \"{0}\" is not one of the options of {1}", fieldValueNew, fieldTemplate.Name));
            }

            if (!fieldValueNew.Equals(fieldValueOrg))
            {
                fieldConfiguration.Value = fieldValueNew;
                OnFieldChanged();
            }
        }

        public override string GetHelpText()
        {
            StringBuilder sb = new StringBuilder(HelpTextHeader());

            sb.AppendLine();
            foreach (KeyValuePair<string, string> option in fieldTemplate.Options)
            {
                sb.AppendLine();
                sb.AppendFormat("{0} = {1}", option.Key, option.Value);
            }

            return (sb.ToString());
        }
        #endregion

        #region Designer generated code

        private IContainer components = null;

        /// <summary>
        /// Releases the unmanaged resources used by this class and, optionally,
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources;
        ///  false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.ComboBox ComboBoxValue;
        private System.Windows.Forms.Panel panel1;

        private void InitializeComponent()
        {
            this.ComboBoxValue = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ComboBoxValue
            // 
            this.ComboBoxValue.Dock = System.Windows.Forms.DockStyle.Left;
            this.ComboBoxValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxValue.FormattingEnabled = true;
            this.ComboBoxValue.Location = new System.Drawing.Point(3, 3);
            this.ComboBoxValue.Name = "ComboBoxValue";
            this.ComboBoxValue.Size = new System.Drawing.Size(180, 21);
            this.ComboBoxValue.TabIndex = 1;
            this.ComboBoxValue.SelectedIndexChanged += new System.EventHandler(this.ComboBoxValue_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ComboBoxValue);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(118, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(3);
            this.panel1.Size = new System.Drawing.Size(248, 28);
            this.panel1.TabIndex = 2;
            // 
            // FieldSelection
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panel1);
            this.Name = "FieldSelection";
            this.Size = new System.Drawing.Size(366, 28);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
