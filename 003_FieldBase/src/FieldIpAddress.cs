// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace FieldBase {
    public class FieldIpAddress : FieldBase {
        public FieldIpAddress(AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration) : base(fieldTemplate, fieldConfiguration) { }
    }
}
