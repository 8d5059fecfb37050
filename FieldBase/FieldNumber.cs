using System;

using EvvoNia;

namespace FieldBase
{
    /// <summary>
    /// Field control that edits an integer value in a borderless text box, checked like FieldText.
    /// It is also used for any data type without a control of its own.
    /// </summary>
    public class FieldNumber : FieldText
    {
        public FieldNumber(AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration)
            : base(fieldTemplate, fieldConfiguration)
        {
            this.Name = "FieldNumber";
        }

        public override string GetHelpText()
        {
            return string.Format("{0}{1}{1}Minimum Value: {2}{1}Maximum Value: {3}",
                                 HelpTextHeader(), Environment.NewLine, fieldTemplate.MinValue, fieldTemplate.MaxValue);
        }
    }
}
