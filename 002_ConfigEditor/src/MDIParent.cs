// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    public class MDIParent : Form {
        public void updateMRUList(string path) { }
        public void NotifyAllChildFormsOfHCP() { }
    }
}
