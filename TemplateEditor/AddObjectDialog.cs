/*
 * The constructor looks up the parent node's type by the node's text and fills the list of
 * existing types that may be added. The legacy folder box drives the ODF file list through its
 * TextChanged handler. Selecting or typing in any of the three inputs checks the matching radio
 * button, and okButton_Click acts on whichever option is checked, writing each failure to
 * messageLabel and leaving the dialog open. iconsChanged, addedLegacy and aceLegacyBaseFolder can
 * already be set when a later check keeps the dialog open or the user cancels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EvvoNia;

namespace TemplateEditor
{
    /// <summary>
    /// Picks the type of a child to add under a tree node: an existing type of the template, a new
    /// empty type, or a legacy object read from an ODF file in &lt;legacy folder&gt;/OBJECTS.ACE. New
    /// and legacy types are added to the template before the dialog returns OK, so the caller only
    /// adds SelectedObjectName to the parent's Children.
    /// </summary>
    public class AddObjectDialog : Form
    {
        private AceTemplate template;
        private ImageList imageList;
        /// <summary>
        /// Null when the template holds no type named like the parent node; then neither the child
        /// filter nor the cycle filter is applied.
        /// </summary>
        private AceNodeType parentType;

        /// <summary>
        /// True when icon files were copied into the Images folder MainForm.LoadImages reads.
        /// </summary>
        public bool iconsChanged;

        /// <summary>
        /// True once a legacy type was added to the template, even if the dialog is then
        /// cancelled; aceLegacyBaseFolder is the folder it came from.
        /// </summary>
        public bool addedLegacy;
        public string aceLegacyBaseFolder;

        public AddObjectDialog(AceTemplate template, ImageList imageList, TreeNode parent, string aceLegacyFolder)
        {
            InitializeComponent();
            this.template = template;
            this.imageList = imageList;
            this.parentType = template.FindNodeOfType(parent.Text);
            this.Text = string.Format("Add Child Object to {0}", parent.Text);
            existingListView.SmallImageList = imageList;
            FillExistingList();
            // A non-empty folder raises TextChanged, which fills the ODF list from it.
            legacyFolderTextBox.Text = aceLegacyFolder ?? string.Empty;
        }

        public string SelectedObjectName { get; set; }

        /// <summary>
        /// Lists the template's types that are not yet children of the parent and do not lead back
        /// to it, since a cycle would make the object tree endless.
        /// </summary>
        private void FillExistingList()
        {
            existingListView.Items.Clear();
            List<string> names = new List<string>(template.NodeList.Keys);
            // The names are copied and sorted ignoring case, so the list is alphabetical whatever
            // order NodeList keeps.
            names.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string name in names)
            {
                // Each name gets a fresh visited set. Example: parent B and type A with Children
                // [B]; Reaches("A") finds B under A, so A is left out, because adding A under B
                // would give B, A, B without end.
                if (parentType != null && (IsChildOfParent(name) || Reaches(name, new HashSet<string>(StringComparer.OrdinalIgnoreCase))))
                {
                    continue;
                }
                AceNodeType type = template.NodeList[name];
                // Images are keyed by upper-cased file name, with GENERIC.ICO as the fallback; if
                // that key is missing too, the index stays -1 and the item shows no image.
                int icon = imageList.Images.IndexOfKey(type.IconFileName.ToUpper());
                if (icon == -1)
                {
                    icon = imageList.Images.IndexOfKey("GENERIC.ICO");
                }
                existingListView.Items.Add(new ListViewItem(type.TypeName, icon));
            }
        }

        private bool IsChildOfParent(string typeName)
        {
            return parentType != null && parentType.Children.Exists(child => child.Equals(typeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True when the parent's type is typeName or lies below it through the Children lists.
        /// </summary>
        private bool Reaches(string typeName, HashSet<string> visited)
        {
            // The name is checked before the lookup, so the parent's own type is always left out.
            if (typeName.Equals(parentType.TypeName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            AceNodeType type = template.FindNodeOfType(typeName);
            // The type == null test runs before visited.Add. An unknown name counts as not
            // reaching the parent, and a type already visited stops the walk, so a cycle among
            // other types still ends.
            if (type == null || !visited.Add(typeName))
            {
                return false;
            }
            return type.Children.Exists(child => Reaches(child, visited));
        }

        private void FillOdfList()
        {
            odfListBox.Items.Clear();
            // ODF files are looked for only in the OBJECTS.ACE subfolder; a blank or missing
            // folder leaves the list empty after the clear above.
            string objectFolder = Path.Combine(legacyFolderTextBox.Text, "OBJECTS.ACE");
            if (legacyFolderTextBox.Text.Length == 0 || !Directory.Exists(objectFolder))
            {
                return;
            }
            List<string> names = new List<string>();
            foreach (string file in Directory.GetFiles(objectFolder))
            {
                if (Path.GetExtension(file).Equals(".ODF", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the file name goes into the list; the parser is given the folder
                    // separately.
                    names.Add(Path.GetFileName(file));
                }
            }
            names.Sort(StringComparer.OrdinalIgnoreCase);
            odfListBox.Items.AddRange(names.ToArray());
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Select the legacy ACE folder (the one holding OBJECTS.ACE)";
                dlg.SelectedPath = legacyFolderTextBox.Text;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    legacyFolderTextBox.Text = dlg.SelectedPath;
                    // Choosing a folder selects the legacy option, and the text change refills the
                    // ODF list.
                    legacyRadioButton.Checked = true;
                }
            }
        }

        private void legacyFolderTextBox_TextChanged(object sender, EventArgs e)
        {
            FillOdfList();
        }

        private void existingListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (existingListView.SelectedItems.Count > 0)
            {
                existingRadioButton.Checked = true;
            }
        }

        private void newNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any text change, clearing the box included, selects the new-type option.
            newRadioButton.Checked = true;
        }

        private void odfListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            legacyRadioButton.Checked = true;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string name = null;
            if (existingRadioButton.Checked)
            {
                if (existingListView.SelectedItems.Count == 0)
                {
                    messageLabel.Text = "Select an object type from the list.";
                    return;
                }
                name = existingListView.SelectedItems[0].Text;
            }
            else if (newRadioButton.Checked)
            {
                name = newNameTextBox.Text.Trim();
                if (name.Length == 0)
                {
                    messageLabel.Text = "Enter a name for the new object type.";
                    return;
                }
                // An existing name is refused rather than added twice.
                if (template.FindNodeOfType(name) != null)
                {
                    messageLabel.Text = string.Format("The object type {0} already exists; choose it from the list.", name);
                    return;
                }
                template.AddChildToTree(new AceNodeType(name));
            }
            else
            {
                if (odfListBox.SelectedItem == null)
                {
                    messageLabel.Text = "Select an ODF file from the legacy object folder.";
                    return;
                }
                string folder = legacyFolderTextBox.Text;
                // The parser is built on the typed folder and given the selected file name; a null
                // result keeps the dialog open.
                AceNodeType legacyType = new LegacyTemplateFromConfigParser(folder).ParseObjectFromOdf((string)odfListBox.SelectedItem);
                if (legacyType == null)
                {
                    messageLabel.Text = string.Format("Unable to read {0}.", odfListBox.SelectedItem);
                    return;
                }
                name = legacyType.TypeName;
                // A type the template already holds is used as it is.
                AceNodeType existing = template.FindNodeOfType(name);
                // Only a type new to the template is added. Only then are its icon copied and the
                // existing list refilled, so the type appears there if the dialog stays open.
                if (existing == null)
                {
                    template.AddChildToTree(legacyType);
                    addedLegacy = true;
                    aceLegacyBaseFolder = folder;
                    CopyLegacyIcon(folder, legacyType.IconFileName);
                    FillExistingList();
                }
                else
                {
                    // The name is used as the template holds it.
                    name = existing.TypeName;
                }
                // This check runs after a new legacy type was already added, so a refusal here
                // leaves that type in the template with addedLegacy true. Types chosen from the
                // existing list need no such check, since FillExistingList already left these out.
                if (parentType != null && (IsChildOfParent(name) || Reaches(name, new HashSet<string>(StringComparer.OrdinalIgnoreCase))))
                {
                    messageLabel.Text = string.Format("{0} is already a child of this object or lies above it.", name);
                    return;
                }
            }
            // Reached only after every check has passed. okButton has no DialogResult of its own,
            // so setting it here is what closes the dialog.
            SelectedObjectName = name;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Copies a legacy object's icon that is not loaded yet from the legacy folder (or its
        /// OBJECTS.ACE folder) into the Images folder.
        /// </summary>
        private void CopyLegacyIcon(string folder, string iconFileName)
        {
            // Image list keys are upper-cased file names, so the lookup upper-cases too; a missing
            // icon name or an icon already loaded copies nothing.
            if (string.IsNullOrEmpty(iconFileName) || imageList.Images.ContainsKey(iconFileName.ToUpper()))
            {
                return;
            }
            // OBJECTS.ACE is searched before the folder itself, and the first file whose name
            // matches, ignoring case, is copied.
            foreach (string iconFolder in new string[] { Path.Combine(folder, "OBJECTS.ACE"), folder })
            {
                foreach (string file in Directory.GetFiles(iconFolder))
                {
                    if (Path.GetFileName(file).Equals(iconFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        // The copy keeps the file's own name in a per-user folder under local
                        // application data and overwrites any copy already there.
                        string imagesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE", "Images");
                        Directory.CreateDirectory(imagesFolder);
                        File.Copy(file, Path.Combine(imagesFolder, Path.GetFileName(file)), true);
                        iconsChanged = true;
                        return;
                    }
                }
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.existingRadioButton = new System.Windows.Forms.RadioButton();
            this.existingListView = new System.Windows.Forms.ListView();
            this.newRadioButton = new System.Windows.Forms.RadioButton();
            this.newNameTextBox = new System.Windows.Forms.TextBox();
            this.legacyRadioButton = new System.Windows.Forms.RadioButton();
            this.legacyFolderTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.odfListBox = new System.Windows.Forms.ListBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // existingRadioButton
            // 
            this.existingRadioButton.AutoSize = true;
            this.existingRadioButton.Checked = true;
            this.existingRadioButton.Location = new System.Drawing.Point(12, 12);
            this.existingRadioButton.Name = "existingRadioButton";
            this.existingRadioButton.Size = new System.Drawing.Size(130, 17);
            this.existingRadioButton.TabIndex = 0;
            this.existingRadioButton.TabStop = true;
            this.existingRadioButton.Text = "&Existing object type:";
            // 
            // existingListView
            // 
            this.existingListView.HideSelection = false;
            this.existingListView.Location = new System.Drawing.Point(12, 34);
            this.existingListView.MultiSelect = false;
            this.existingListView.Name = "existingListView";
            this.existingListView.Size = new System.Drawing.Size(420, 180);
            this.existingListView.TabIndex = 1;
            this.existingListView.View = System.Windows.Forms.View.List;
            this.existingListView.SelectedIndexChanged += new System.EventHandler(this.existingListView_SelectedIndexChanged);
            // 
            // newRadioButton
            // 
            this.newRadioButton.AutoSize = true;
            this.newRadioButton.Location = new System.Drawing.Point(12, 226);
            this.newRadioButton.Name = "newRadioButton";
            this.newRadioButton.Size = new System.Drawing.Size(120, 17);
            this.newRadioButton.TabIndex = 2;
            this.newRadioButton.Text = "&New object type:";
            // 
            // newNameTextBox
            // 
            this.newNameTextBox.Location = new System.Drawing.Point(160, 224);
            this.newNameTextBox.Name = "newNameTextBox";
            this.newNameTextBox.Size = new System.Drawing.Size(272, 20);
            this.newNameTextBox.TabIndex = 3;
            this.newNameTextBox.TextChanged += new System.EventHandler(this.newNameTextBox_TextChanged);
            // 
            // legacyRadioButton
            // 
            this.legacyRadioButton.AutoSize = true;
            this.legacyRadioButton.Location = new System.Drawing.Point(12, 258);
            this.legacyRadioButton.Name = "legacyRadioButton";
            this.legacyRadioButton.Size = new System.Drawing.Size(140, 17);
            this.legacyRadioButton.TabIndex = 4;
            this.legacyRadioButton.Text = "&Legacy object (ODF) from:";
            // 
            // legacyFolderTextBox
            // 
            this.legacyFolderTextBox.Location = new System.Drawing.Point(12, 280);
            this.legacyFolderTextBox.Name = "legacyFolderTextBox";
            this.legacyFolderTextBox.Size = new System.Drawing.Size(339, 20);
            this.legacyFolderTextBox.TabIndex = 5;
            this.legacyFolderTextBox.TextChanged += new System.EventHandler(this.legacyFolderTextBox_TextChanged);
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(357, 278);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 6;
            this.browseButton.Text = "&Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // odfListBox
            // 
            this.odfListBox.Location = new System.Drawing.Point(12, 308);
            this.odfListBox.Name = "odfListBox";
            this.odfListBox.Size = new System.Drawing.Size(420, 108);
            this.odfListBox.TabIndex = 7;
            this.odfListBox.SelectedIndexChanged += new System.EventHandler(this.odfListBox_SelectedIndexChanged);
            // 
            // messageLabel
            // 
            this.messageLabel.ForeColor = System.Drawing.Color.Red;
            this.messageLabel.Location = new System.Drawing.Point(12, 424);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(420, 30);
            this.messageLabel.TabIndex = 8;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(276, 460);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(357, 460);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "Cancel";
            // 
            // AddObjectDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(444, 495);
            this.Controls.Add(this.existingRadioButton);
            this.Controls.Add(this.existingListView);
            this.Controls.Add(this.newRadioButton);
            this.Controls.Add(this.newNameTextBox);
            this.Controls.Add(this.legacyRadioButton);
            this.Controls.Add(this.legacyFolderTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.odfListBox);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddObjectDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Child Object";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton existingRadioButton;
        private System.Windows.Forms.ListView existingListView;
        private System.Windows.Forms.RadioButton newRadioButton;
        private System.Windows.Forms.TextBox newNameTextBox;
        private System.Windows.Forms.RadioButton legacyRadioButton;
        private System.Windows.Forms.TextBox legacyFolderTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.ListBox odfListBox;
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
