using EvvoNia;

namespace FieldBase
{
    /// <summary>
    /// Field control that edits a TCP/IP address (IPADDRESS) in a borderless text box, checked like
    /// FieldText.
    /// </summary>
    public class FieldIpAddress : FieldText
    {
        public FieldIpAddress(AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration)
            : base(fieldTemplate, fieldConfiguration)
        {
            this.Name = "FieldIpAddress";
        }

        public override string GetHelpText()
        {
            return HelpTextHeader();
        }
    }
}
