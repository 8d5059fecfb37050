// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace EvvoNia {
    public class SelectConfigurationDialog : Form {
        public SelectConfigurationDialog(AceRepositoryInterface repository, string user, RepositoryFileType type, string title) { }
        public RepositoryFileInfo FileInfo { get; set; }
    }
}
