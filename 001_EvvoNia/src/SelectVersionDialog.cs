// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace EvvoNia {
    public class SelectVersionDialog : Form {
        public SelectVersionDialog(AceRepositoryInterface repository, string fileName, RepositoryFileType type, bool readOnly) { }
    }
}
