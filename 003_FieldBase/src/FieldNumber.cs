// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace FieldBase {
    public class FieldNumber : FieldBase {
        public FieldNumber(AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration) : base(fieldTemplate, fieldConfiguration) { }
    }
}
