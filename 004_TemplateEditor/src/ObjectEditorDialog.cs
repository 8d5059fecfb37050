// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace TemplateEditor {
    public class ObjectEditorDialog : Form {
        public ObjectEditorDialog(AceNodeType node, AceTemplate template, System.Windows.Forms.ImageList imageList) { AceObject = new AceNodeType(node); }
        public AceNodeType AceObject { get; set; }
        public bool iconsChanged;
    }
}
