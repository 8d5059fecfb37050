// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace TemplateEditor {
    public class AboutBoxDialog : Form {
        public AboutBoxDialog(string version) { }
    }
}
