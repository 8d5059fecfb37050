// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace TemplateEditor {
    public class AddObjectDialog : Form {
        public AddObjectDialog(AceTemplate template, ImageList imageList, TreeNode parent, string aceLegacyFolder) { }
        public string SelectedObjectName { get; set; }
        public bool iconsChanged;
        public bool addedLegacy;
        public string aceLegacyBaseFolder;
    }
}
