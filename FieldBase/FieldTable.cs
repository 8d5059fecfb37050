/*
 * A Windows Forms field control that shows a table-typed configuration field as a single "Edit
 * Table" button inside a docked panel. The control does not edit the table itself: clicking the
 * button raises OnTableEdit with the field's configuration, template and the button, so a
 * subscriber does the editing. Layout events keep the button caption showing the row count of the
 * first configured column. GetHelpText builds a per-column summary from the template and marks any
 * column whose configured data type differs from the template's.
 */
using System;
using System.Text;
using System.Windows.Forms;

using EvvoNia;

namespace FieldBase
{
    public class FieldTable : FieldBase
    {
        #region Declarations and Constructors

        #region Component Designer generated code
        /// <summary>
        /// Stays null because no designer component is added to it; the tooltip below is created
        /// directly and disposed on its own in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        private System.Windows.Forms.ToolTip toolTipButonHelp = new System.Windows.Forms.ToolTip();

        /// <summary>
        /// Builds the child controls only; no template or configuration reaches the base, so
        /// handlers that read them cannot work on an instance made this way.
        /// </summary>
        private FieldTable()
        {
            InitializeComponent();
        }

        public FieldTable(AceConfiguration configuration, AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration)
            : base(configuration, fieldTemplate, fieldConfiguration)
        {
            InitializeComponent();
        }
        #endregion

        #region Table-specific Event Handlers

        /// <summary>
        /// The clicked button is passed along so a handler has the control that raised the edit,
        /// alongside the field's configuration objects.
        /// </summary>
        public delegate void TableEditHandler(AceConfiguration configuration, AceFieldDefinition fieldTemplate,
            AceCfgObjectField fieldConfiguration, Button editButton);

        public event TableEditHandler OnTableEdit;

        /// <summary>
        /// With no subscriber attached, a click does nothing.
        /// </summary>
        private void TableButton_Click(object sender, EventArgs e)
        {
            // Trigger the edit-table dialog via the event handler.
            if (OnTableEdit != null) OnTableEdit(configuration, fieldTemplate, fieldConfiguration, TableButton);
        }

        #endregion

        #region Overriden Base Event Handlers and Methods

        protected override void FieldBase_Enter(object sender, EventArgs e)
        {
            panel1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            base.FieldBase_Enter(null, null);
        }

        protected override void FieldBase_Leave(object sender, EventArgs e)
        {
            // Leaving resets the panel colours and the button text colour to the normal control
            // colours, undoing the highlight set on enter.
            panel1.ForeColor = System.Drawing.SystemColors.Control;
            panel1.BackColor = System.Drawing.SystemColors.Control;
            TableButton.ForeColor = System.Drawing.SystemColors.ControlText;

            base.FieldBase_Leave(null, null);
        }

        public override void DisposeFields()
        {
            // Release all resources this class has claimed.
            this.TableButton.Dispose();
            this.panel1.Dispose();

            base.DisposeFields();
        }

        /// <summary>
        /// Displays usage hints for the table button in a tooltip.
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">Ignored</param>
        private void tableButton_MouseHover(object sender, EventArgs e)
        {
            // The fixed hint goes through FormatToolTipText, so a text longer than 50 characters
            // gets carriage returns inserted at spaces.
            toolTipButonHelp.SetToolTip(TableButton, 
                FormatToolTipText("Alt-Click the Edit Table button to open table in floating window." + 
                                    Environment.NewLine + 
                                    "Ctrl-Click to re-center table."));
        }

        /// <summary>
        /// Gets the HelpText property of the field's template as a string.
        /// </summary>
        /// <returns>The string for use, e.g. in GUI ToolTips.</returns>
        public override string GetHoverHelpText()
        {
            return fieldTemplate.HelpText;
        }

        /// <summary>
        /// Summarizes how amny tavle columns are defined, and what the allowed 
        /// minimum and maximum values are for them.
        /// </summary>
        public override string GetHelpText()
        {
            StringBuilder sb = new System.Text.StringBuilder();

            // The header is the template name in parentheses, then its data type and help text.
            sb.AppendFormat("({0})" + Environment.NewLine, fieldTemplate.Name);
            sb.AppendFormat("{0}" + Environment.NewLine, fieldTemplate.DataType.ToString());
            sb.AppendLine();
            sb.AppendLine(fieldTemplate.HelpText);

            // One block per template column, numbered from 1, so index 0 prints as "Column 1: "
            // followed by its name.
            for (int i = 0; i < fieldTemplate.TableDefinition.Count; i++)
            {
                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine(string.Format("Column {0}: {1}", i + 1, fieldTemplate.TableDefinition[i].Name));

                AceFieldTypes type = fieldTemplate.TableDefinition[i].DataType;

                // If reading the configured column's type throws for any reason, the exception is
                // swallowed and the text stays N/A.
                string texttype = "N/A"; 
                try
                {
                    texttype = fieldConfiguration.TableColumns[i].DataType.ToString();
                }
                catch {}

                // STRING columns show character limits, integer columns show value limits, and
                // every other type shows only the configured type text.
                if (type == AceFieldTypes.STRING)
                {
                    sb.AppendLine(String.Format("  [MinChars: {0}, MaxChars: {1}]  ({2})",
                        fieldTemplate.TableDefinition[i].MinChars, fieldTemplate.TableDefinition[i].MaxChars, texttype));
                }
                else if (fieldTemplate.TableDefinition[i].IsIntegerType())
                {
                    sb.AppendLine(String.Format("  [MinVal: {0}, MaxVal: {1}]  ({2})",
                        fieldTemplate.TableDefinition[i].MinValue, fieldTemplate.TableDefinition[i].MaxValue, texttype));
                }
                else
                {
                    // Don't enumerate restrictions for: Float, Double, Bool.
                    sb.AppendLine(String.Format("  ({0})", texttype));
                }

                // The configured type text is compared with the template type's text, so an N/A
                // from a failed lookup also prints the mismatch note unless the two texts match.
                if (texttype != type.ToString())
                {
                    sb.AppendFormat(">> NOTE!!! TEMPLATE MISMATCH: {0}" + Environment.NewLine,
                                    type.ToString());
                }

                sb.AppendLine();
                sb.AppendLine(String.Format("{0}", fieldTemplate.TableDefinition[i].HelpText));
            }

            return (sb.ToString());
        }

        /// <summary>
        /// Bound to the panel's Layout event. When the field has a table with at least one column,
        /// the caption shows the value count of column 0, e.g. 12 values give "Edit Table (12)".
        /// Otherwise the caption keeps whatever text it already had.
        /// </summary>
        private void FieldTable_OnLayout(object sender, LayoutEventArgs e)
        {
            // Update the edit button's label for the count of values in the list.
            if (fieldConfiguration.HasTable)
            {
                if (fieldConfiguration.TableColumns.Count > 0)
                {
                    TableButton.Text = "Edit Table (" + fieldConfiguration.TableColumns[0].Values.Count.ToString() + ")";
                }
            }
        }

        /// <summary>
        /// Rewrite the tooltip string text by inserting newlines after every 50 characters.
        /// </summary>
        /// <param name="text">The input string to be modified.</param>
        /// <returns>The output string with line breaks breaks inserted after every 50 characters.</returns>
        string FormatToolTipText(string text)
        {
            // Strings that are null or at most 50 characters come back unchanged.
            string newtext = text;

            if (text != null && text.Length > 50)
            {
                int strindex = 0;
                newtext = "";

                // Locate base string starting point for readout [(s, newline) >> start of newtext] for next 50 characters.
                int endindex = 0;
                // Each pass handles one 50-character block counted from the start of the original
                // string, not from the last break. For a 120-character text the passes search from
                // index 45 and then 95, and stop when 120 - 50 is no longer greater than 100.
                while (text.Length - 50 > strindex * 50)
                {
                    // The break goes at the first space at or after offset 45 of the block. If
                    // there is no such space, that pass adds no break.
                    for (int i = 45 + (strindex * 50); i < text.Length; i++)
                    {
                        if (text[i] == ' ')
                        {
                            // Text since the previous break is copied and ended with a carriage
                            // return; the space itself is dropped because endindex skips past it.
                            newtext += text.Substring(endindex, i - endindex) + '\r';
                            endindex = i + 1;
                            break;
                        }
                    }
                    strindex += 1;
                }
                // Whatever follows the last break is appended.
                newtext += text.Substring(endindex);
            }

            return newtext;
        }
        #endregion

        #region Designer generated code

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
            if (disposing)
            {
                // The tooltip is not held in components, so it is disposed here explicitly.
                toolTipButonHelp.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button TableButton;

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.TableButton = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.TableButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(118, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(3);
            this.panel1.Size = new System.Drawing.Size(248, 28);
            this.panel1.TabIndex = 2;
            this.panel1.Layout += new System.Windows.Forms.LayoutEventHandler(FieldTable_OnLayout);
            // 
            // TableButton
            // 
            this.TableButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.TableButton.Location = new System.Drawing.Point(3, 3);
            this.TableButton.Margin = new System.Windows.Forms.Padding(0);
            this.TableButton.Name = "TableButton";
            this.TableButton.Size = new System.Drawing.Size(134, 22);
            this.TableButton.TabIndex = 0;
            this.TableButton.UseVisualStyleBackColor = true;
            this.TableButton.Click += new System.EventHandler(this.TableButton_Click);
            this.TableButton.MouseHover += new System.EventHandler(tableButton_MouseHover);
            // 
            // FieldTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "FieldTable";
            this.Size = new System.Drawing.Size(366, 28);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        #endregion
    }
}
