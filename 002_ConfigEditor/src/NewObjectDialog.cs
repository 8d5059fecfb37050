// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    public class NewObjectDialog : Form {
        public NewObjectDialog(AceTemplate template, AceConfiguration configuration, AceCfgNode parent, string typeName, int instance, int min, int max, string helpText) { }
        public string NewName { get; set; }
        public int NewInstance { get; set; }
    }
}
