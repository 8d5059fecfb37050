// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace EvvoNia {
    public class TextInputDialog : Form {
        public TextInputDialog(string title, string prompt, string value) { Value = value; }
        public string Value { get; set; }
    }
}
