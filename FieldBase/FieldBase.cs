using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EvvoNia;

namespace FieldBase
{
    /// <summary>
    /// Base of the field controls: the property name docked left, the value editor of the
    /// subclass docked Fill beside it, and the error and change reporting they share.
    /// </summary>
    public class FieldBase : UserControl
    {
        #region Declarations and Properties
        protected AceConfiguration configuration;
        protected AceFieldDefinition fieldTemplate;
        protected AceCfgObjectField fieldConfiguration;
        protected Color fieldModifiedColor = Color.FromArgb(0xff, 0xdc, 0xcd);

        /// <summary>
        /// True when the constructor filled an empty configuration value with the template's
        /// default.
        /// </summary>
        public bool defaulted;

        public event EventHandler FieldChanged;
        public event EventHandler FieldGotFocus;

        public bool AllowMinorErrors { get; set; }

        public FieldBase()
        {
            InitializeComponent();
        }

        public FieldBase(AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration)
            : this(null, fieldTemplate, fieldConfiguration)
        {
        }

        public FieldBase(AceConfiguration configuration, AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration)
        {
            InitializeComponent();

            this.configuration = configuration;
            this.fieldTemplate = fieldTemplate;
            this.fieldConfiguration = fieldConfiguration;

            if (!fieldConfiguration.HasTable && string.IsNullOrEmpty(fieldConfiguration.Value) && !string.IsNullOrEmpty(fieldTemplate.DefaultValue))
            {
                fieldConfiguration.Value = fieldTemplate.DefaultValue;
                defaulted = true;
            }

            FieldName = fieldTemplate.Name;
            if (!string.IsNullOrEmpty(GetHoverHelpText()))
            {
                toolTipHelp.SetToolTip(LabelName, GetHoverHelpText());
            }
        }

        public string FieldName
        {
            get { return LabelName.Text; }
            set { LabelName.Text = value; }
        }

        /// <summary>
        /// Width of the property-name area.
        /// </summary>
        public int SplitterWidth
        {
            get { return LabelName.Width; }
            set { LabelName.Width = value; }
        }

        /// <summary>
        /// The configured value; controls with an editor show and edit it there instead.
        /// </summary>
        public virtual string FieldValue
        {
            get { return fieldConfiguration.Value; }
            set { fieldConfiguration.Value = value; }
        }
        #endregion

        #region Virtual Methods and Event Handlers
        public virtual void DisposeFields()
        {
            this.LabelName.Dispose();
        }

        public virtual string GetHelpText()
        {
            return HelpTextHeader();
        }

        /// <summary>
        /// The field's name, data type and help text, as every field's help begins.
        /// </summary>
        protected string HelpTextHeader()
        {
            return string.Format("({0}){1}{2}{1}{1}{3}{1}", fieldTemplate.Name, Environment.NewLine, fieldTemplate.DataType, fieldTemplate.HelpText);
        }

        public virtual string GetHoverHelpText()
        {
            return fieldTemplate == null ? string.Empty : fieldTemplate.HelpText;
        }

        /// <summary>
        /// Shows a validation error in the name area: the name turns red and its tooltip shows the
        /// message instead of the hover help. An empty message clears it.
        /// </summary>
        public void SetErrorMessage(string message)
        {
            toolTipHelp.SetToolTip(LabelName, string.IsNullOrEmpty(message) ? GetHoverHelpText() : message);
            LabelName.ForeColor = string.IsNullOrEmpty(message) ? SystemColors.ControlText : Color.Red;
        }

        protected void OnFieldChanged()
        {
            if (FieldChanged != null) FieldChanged(this, EventArgs.Empty);
        }

        protected virtual void FieldBase_Enter(object sender, EventArgs e)
        {
            if (FieldGotFocus != null) FieldGotFocus(this, EventArgs.Empty);
        }

        protected virtual void FieldBase_Leave(object sender, EventArgs e)
        {
        }
        #endregion

        #region Designer generated code

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Label LabelName;
        private System.Windows.Forms.ToolTip toolTipHelp;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.LabelName = new System.Windows.Forms.Label();
            this.toolTipHelp = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // LabelName
            // 
            this.LabelName.Dock = System.Windows.Forms.DockStyle.Left;
            this.LabelName.Location = new System.Drawing.Point(0, 0);
            this.LabelName.Name = "LabelName";
            this.LabelName.Padding = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.LabelName.Size = new System.Drawing.Size(118, 25);
            this.LabelName.TabIndex = 0;
            this.LabelName.Text = "Name";
            // 
            // FieldBase
            // 
            this.Controls.Add(this.LabelName);
            this.Name = "FieldBase";
            this.Size = new System.Drawing.Size(366, 25);
            this.Enter += new System.EventHandler(this.FieldBase_Enter);
            this.Leave += new System.EventHandler(this.FieldBase_Leave);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
