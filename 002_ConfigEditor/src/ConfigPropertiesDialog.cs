// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    public class ConfigPropertiesDialog : Form {
        public ConfigPropertiesDialog(AceConfiguration configuration, string localTemplatePath) { }
        public bool IsChanged { get; set; }
        public AceTemplate newTemplate;
    }
}
