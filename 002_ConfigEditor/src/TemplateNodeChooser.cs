// SKELETON: to be written
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    public class TemplateNodeChooser : Form {
        public Label InfoLabel = new Label();
        public ComboBox NodeComboBox = new ComboBox();
        public Button buttonCancel = new Button();
    }
}
