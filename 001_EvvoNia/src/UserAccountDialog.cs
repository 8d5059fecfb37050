// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace EvvoNia {
    public class UserAccountDialog : Form {
        public UserAccountDialog(AceRepositoryInterface repository, string account) { UserAccount = account; }
        public string UserAccount { get; set; }
    }
}
