// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace FieldBase {
    public class FieldSelection : FieldBase {
        public FieldSelection(AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration) : base(fieldTemplate, fieldConfiguration) { }
    }
}
