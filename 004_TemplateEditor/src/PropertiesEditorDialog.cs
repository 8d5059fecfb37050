// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace TemplateEditor {
    public class PropertiesEditorDialog : Form {
        public PropertiesEditorDialog(AceTemplate template) { }
    }
}
