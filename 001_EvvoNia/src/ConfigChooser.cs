// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace EvvoNia {
    public class ConfigChooser : Form {
        public string AceHomeFolder { get; set; }
        public List<string> SelectedConfigurationNames { get { return new List<string>(); } }
    }
}
