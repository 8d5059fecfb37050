// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    public class HCPSettingsDialog : Form {
        public AceConfiguration configuration;
        public AceTemplate template;
        public string HcpStorageLocation { get; set; }
        public bool CompileForHcp { get; set; }
    }
}
