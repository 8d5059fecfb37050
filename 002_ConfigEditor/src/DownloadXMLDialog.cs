// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    public class DownloadXMLDialog : Form {
        public DownloadXMLDialog(AceCfgCredentials scp, AceCfgCredentials ftp, AceCfgCredentials tterm, ApplicationSettings settings, string xmlFile, string templateFile, string configurationName) { }
    }
}
