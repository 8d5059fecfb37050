/*
 * A Windows Forms field control that edits a configuration field's value as plain text in a
 * borderless text box inside a docked panel. Every text change is checked against the field
 * template and written back to the field configuration, raising OnFieldChanged when the text
 * differs from the stored value. When focus leaves the box, failed validation can show a message
 * box and replace the text with the template's corrected value. GetHelpText reports the template's
 * name, type, help text and character limits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using EvvoNia;

namespace FieldBase
{
    public class FieldText : FieldBase
    {
        #region Declarations and Properties
        public FieldText()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ReadOnly is set from the template before the stored value is loaded. The load sets the
        /// text box text, which runs TextChanged; that handler finds the text equal to the stored
        /// value and so raises no change.
        /// </summary>
        public FieldText(AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration)
            : base(fieldTemplate, fieldConfiguration)
        {
            InitializeComponent();

            TextBoxValue.ReadOnly = fieldTemplate.IsReadOnly;
            FieldValue = fieldConfiguration.Value;
        }

        /// <summary>
        /// The text box is the only store of the shown value; the configuration is updated
        /// separately by TextChanged.
        /// </summary>
        public override string FieldValue
        {
            get
            {
                return (TextBoxValue.Text);
            }
            set
            {
                TextBoxValue.Text = value;
            }
        }
        #endregion

        #region Overriden Base Event Handlers and Methods

        public override void DisposeFields()
        {
            // Release all resources this class has claimed.
            this.TextBoxValue.Dispose();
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
        /// Runs on every edit, including ones made in code. The error message reflects validation,
        /// but the new text is stored in the configuration even when it is invalid, and the
        /// corrected value is not used here.
        /// </summary>
        private void TextBoxValue_TextChanged(object sender, EventArgs e)
        {
            string errorText, correctedValue;

            String fieldValueOrg = fieldConfiguration.Value;
            String fieldValueNew = FieldValue;
            if (fieldTemplate.ValidateNewValue(fieldValueNew, out errorText, out correctedValue))
            {
                SetErrorMessage(string.Empty);
            }
            else
            {
                SetErrorMessage(errorText);
            }

            if (!fieldValueNew.Equals(fieldValueOrg))
            {
                fieldConfiguration.Value = fieldValueNew;
                OnFieldChanged();
            }
        }

        public override string GetHelpText()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("({0})", fieldTemplate.Name);
            sb.AppendLine();
            sb.AppendFormat("{0}", fieldTemplate.DataType.ToString());
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(fieldTemplate.HelpText);

            sb.AppendLine();
            sb.AppendLine();
            sb.AppendFormat("Minimum Characters: {0}", fieldTemplate.MinChars);
            sb.AppendLine();
            // The maximum shown is MaxChars minus one, so a template MaxChars of 51 prints 50.
            sb.AppendFormat("Maximum Characters: {0}", fieldTemplate.MaxChars - 1);

            return (sb.ToString());
        }

        public override string GetHoverHelpText()
        {
            return fieldTemplate.HelpText;
        }

        /// <summary>
        /// Select text when focusing on a textbox.
        /// </summary>
        private void TextBoxValue_Enter(object sender, EventArgs e)
        {
            this.TextBoxValue.SelectAll();
        }

        /// <summary>
        /// Runs when focus leaves the box. e.Cancel is never set, so focus always moves on. A hard
        /// error forces the corrected value. A soft error asks only when AllowMinorErrors is false,
        /// and any other failure is left as typed.
        /// </summary>
        private void TextBoxValue_Validating(object sender, CancelEventArgs e)
        {
            string errorText, correctedValue;

            if (!fieldTemplate.ValidateNewValue(this.FieldValue, out errorText, out correctedValue))
            {
                if (fieldTemplate.HasHardError)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(errorText);
                    sb.AppendLine();
                    sb.AppendFormat("The field value will be changed to: \"{0}\"", correctedValue);

                    MessageBox.Show(sb.ToString(), "Serious Error: " + FieldName,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);

                    // Assigning FieldValue triggers TextChanged, which stores the corrected text
                    // in the configuration before the explicit change notification.
                    FieldValue = correctedValue;
                    OnFieldChanged();
                    TextBoxValue.BackColor = this.fieldModifiedColor;
                }
                else if (fieldTemplate.HasSoftError && !AllowMinorErrors)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(errorText);
                    sb.AppendLine();
                    sb.AppendLine("Press OK to accept this value.");
                    sb.AppendFormat("Press Cancel to use a corrected value: \"{0}\"", correctedValue);

                    // OK keeps the typed value; any other result, such as Cancel, applies the
                    // corrected value and marks the box with the modified colour.
                    if (DialogResult.OK != MessageBox.Show(sb.ToString(), "Serious Error: " + FieldName,
                                                    MessageBoxButtons.OKCancel,
                                                    MessageBoxIcon.Error))
                    {
                        FieldValue = correctedValue;
                        OnFieldChanged();
                        TextBoxValue.BackColor = fieldModifiedColor;
                    }
                }
            }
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

        private System.Windows.Forms.TextBox TextBoxValue;
        private System.Windows.Forms.Panel panel1;

        private void InitializeComponent()
        {
            this.TextBoxValue = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // TextBoxValue
            // 
            this.TextBoxValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TextBoxValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TextBoxValue.Location = new System.Drawing.Point(5, 5);
            this.TextBoxValue.Name = "TextBoxValue";
            this.TextBoxValue.Size = new System.Drawing.Size(213, 13);
            this.TextBoxValue.TabIndex = 1;
            this.TextBoxValue.Text = "Value";
            this.TextBoxValue.WordWrap = false;
            this.TextBoxValue.TextChanged += new System.EventHandler(this.TextBoxValue_TextChanged);
            this.TextBoxValue.Enter += new System.EventHandler(this.TextBoxValue_Enter);
            this.TextBoxValue.Validating += new System.ComponentModel.CancelEventHandler(this.TextBoxValue_Validating);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.TextBoxValue);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(118, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(5);
            this.panel1.Size = new System.Drawing.Size(223, 25);
            this.panel1.TabIndex = 2;
            // 
            // FieldText
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panel1);
            this.Name = "FieldText";
            this.Size = new System.Drawing.Size(366, 25);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
