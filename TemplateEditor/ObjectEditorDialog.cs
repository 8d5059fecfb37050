/*
 * Lets the user edit an object type and its field definitions, working on AceObject, which the
 * AceNodeType constructor builds from the given node. The type's own values sit in plain controls
 * and are written back only when OK passes its checks. Fields are shown as a tree whose nodes
 * carry their AceFieldDefinition in Tag. Selecting a node shows that field through a
 * FieldProperties wrapper and its options in a grid, and leaving the node writes the grid back
 * through StoreOptions, which can cancel the move. Importing an icon copies the file and adds it
 * to the shared ImageList at once, not on OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvvoNia;

namespace TemplateEditor
{
    /// <summary>
    /// Edits a copy of a node type (so Cancel changes nothing) and returns it as AceObject: the
    /// type's own properties, and its field definitions with their options and table columns.
    /// </summary>
    public class ObjectEditorDialog : Form
    {
        /// <summary>
        /// Kept so okButton_Click can tell the edited type itself apart from another type that
        /// already has the typed name.
        /// </summary>
        private AceNodeType originalNode;
        /// <summary>
        /// Used only by okButton_Click, to look up an existing node type by name.
        /// </summary>
        private AceTemplate template;
        /// <summary>
        /// Shared icon list. DrawItem and ImportIcon look images up by the upper-cased file name,
        /// and ImportIcon adds new images to it.
        /// </summary>
        private ImageList imageList;

        /// <summary>
        /// The field whose options are shown in the options grid.
        /// </summary>
        private AceFieldDefinition currentField;

        /// <summary>
        /// True when icon files were copied into the Images folder MainForm.LoadImages reads.
        /// </summary>
        public bool iconsChanged;

        /// <summary>
        /// Fills the controls from the working copy, not from node. The icon list starts with an
        /// empty entry so that "no icon" can be chosen. No tree node is selected at the end, so
        /// UpdateButtons leaves only Add Field usable.
        /// </summary>
        public ObjectEditorDialog(AceNodeType node, AceTemplate template, System.Windows.Forms.ImageList imageList)
        {
            InitializeComponent();
            this.originalNode = node;
            this.template = template;
            this.imageList = imageList;
            AceObject = new AceNodeType(node);

            this.Text = string.Format("Edit Object {0}", node.TypeName);
            nameTextBox.Text = AceObject.TypeName;
            fileSpecTextBox.Text = AceObject.CompiledFileSpec;
            // The designer sets each NumericUpDown's Minimum and Maximum before this, so these
            // assignments stay within the ranges given there.
            minInstanceUpDown.Value = AceObject.MinimumInstance;
            maxInstanceUpDown.Value = AceObject.MaximumInstance;
            enabledCheckBox.Checked = AceObject.Enabled;
            helpTextBox.Text = AceObject.HelpText;

            iconComboBox.Items.Add(string.Empty);
            List<string> keys = new List<string>();
            foreach (string key in imageList.Images.Keys)
            {
                keys.Add(key);
            }
            // Sorted case-insensitively, so that for example "alarm.ico" and "Boiler.ico" list in
            // alphabetical order whatever their case.
            keys.Sort(StringComparer.OrdinalIgnoreCase);
            iconComboBox.Items.AddRange(keys.ToArray());
            SelectIcon(AceObject.IconFileName);

            FillFieldTree();
            UpdateButtons();
        }

        /// <summary>
        /// The working copy. Field edits reach it as they are made, through the tree node Tags and
        /// FieldProperties. The plain control values are copied in only by okButton_Click.
        /// </summary>
        public AceNodeType AceObject { get; set; }

        /// <summary>
        /// Compares case-insensitively. If the template names "pump.ico" and the list holds
        /// "PUMP.ICO", the existing item is selected. An empty name matches the empty entry added
        /// first in the constructor.
        /// </summary>
        private void SelectIcon(string iconFileName)
        {
            foreach (object item in iconComboBox.Items)
            {
                if (((string)item).Equals(iconFileName, StringComparison.OrdinalIgnoreCase))
                {
                    iconComboBox.SelectedItem = item;
                    return;
                }
            }
            // An icon that is not loaded is kept as the template names it.
            iconComboBox.SelectedIndex = iconComboBox.Items.Add(iconFileName);
        }

        /// <summary>
        /// The combo is owner-drawn with an 18-pixel item height: a 16x16 icon inset by one pixel,
        /// then the text 20 pixels in. An index below zero draws only the background and focus. A
        /// name added by SelectIcon that has no image gets its text but no picture.
        /// </summary>
        private void iconComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                string key = (string)iconComboBox.Items[e.Index];
                // Upper-cased because the image keys are looked up upper-cased, as in ImportIcon.
                int index = imageList.Images.IndexOfKey(key.ToUpper());
                if (index >= 0)
                {
                    e.Graphics.DrawImage(imageList.Images[index], e.Bounds.Left + 1, e.Bounds.Top + 1, 16, 16);
                }
                TextRenderer.DrawText(e.Graphics, key, e.Font, new Point(e.Bounds.Left + 20, e.Bounds.Top + 2), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Shows a file dialog and hands a chosen file to ImportIcon. Nothing happens if the dialog
        /// is cancelled.
        /// </summary>
        private void addIconButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Select icon file";
                dlg.Filter = "Icon files (*.ico)|*.ico|All Files (*.*)|*.*";
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    ImportIcon(dlg.FileName);
                }
            }
        }

        /// <summary>
        /// Copies an icon file into the Images folder, shows it in the list and selects it.
        /// </summary>
        private void ImportIcon(string iconPath)
        {
            // A per-user folder under local application data. CreateDirectory does nothing if the
            // folder already exists.
            string imagesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE", "Images");
            Directory.CreateDirectory(imagesFolder);
            string destination = Path.Combine(imagesFolder, Path.GetFileName(iconPath));
            // Overwrites a file of the same name already in the folder.
            File.Copy(iconPath, destination, true);
            iconsChanged = true;

            string key = Path.GetFileName(iconPath).ToUpper();
            // If the key is already loaded, the image in the list stays as it was, even though the
            // file on disk was just replaced.
            if (!imageList.Images.ContainsKey(key))
            {
                // The image is copied into a new Bitmap and the loaded one is disposed, so the
                // list keeps no handle on the copied file.
                using (Image image = Image.FromFile(destination))
                {
                    imageList.Images.Add(key, new Bitmap(image));
                }
            }
            // The new key is not yet among the combo items, so SelectIcon adds it and selects it.
            SelectIcon(key);
        }

        #region Fields

        /// <summary>
        /// Rebuilds the whole tree from AceObject.Fields. ExpandAll keeps table columns in view.
        /// </summary>
        private void FillFieldTree()
        {
            fieldsTreeView.Nodes.Clear();
            AddFieldNodes(fieldsTreeView.Nodes, AceObject.Fields);
            fieldsTreeView.ExpandAll();
        }

        /// <summary>
        /// Recurses into table columns. Each node's Tag is the same AceFieldDefinition object that
        /// sits in the list, so property grid edits land directly in AceObject. A table with a null
        /// TableDefinition gets no child nodes.
        /// </summary>
        private void AddFieldNodes(TreeNodeCollection nodes, List<AceFieldDefinition> fields)
        {
            foreach (AceFieldDefinition field in fields)
            {
                TreeNode treeNode = new TreeNode(field.Name);
                treeNode.Tag = field;
                nodes.Add(treeNode);
                if (field.HasTable && field.TableDefinition != null)
                {
                    AddFieldNodes(treeNode.Nodes, field.TableDefinition);
                }
            }
        }

        /// <summary>
        /// The list a tree node's field belongs to: the object's fields, or the columns of the
        /// table above it.
        /// </summary>
        private List<AceFieldDefinition> OwnerList(TreeNode treeNode)
        {
            // The tree and the lists are kept in the same order, so a node's Index is also its
            // field's position in this list.
            return treeNode.Parent == null ? AceObject.Fields : ((AceFieldDefinition)treeNode.Parent.Tag).TableDefinition;
        }

        private TreeNodeCollection OwnerNodes(TreeNode treeNode)
        {
            return treeNode.Parent == null ? fieldsTreeView.Nodes : treeNode.Parent.Nodes;
        }

        /// <summary>
        /// Add Column is enabled on a table field, or on a column, whose parent is always a table.
        /// Up is disabled at index 0, and Down is disabled at the last index of the node's own
        /// collection.
        /// </summary>
        private void UpdateButtons()
        {
            TreeNode selected = fieldsTreeView.SelectedNode;
            addColumnButton.Enabled = selected != null && (((AceFieldDefinition)selected.Tag).HasTable || selected.Parent != null);
            removeFieldButton.Enabled = selected != null;
            upButton.Enabled = selected != null && selected.Index > 0;
            downButton.Enabled = selected != null && selected.Index < OwnerNodes(selected).Count - 1;
        }

        /// <summary>
        /// Picks the first free name from Count+1 upward, compared case-insensitively with the
        /// sibling fields only. With Field1 and Field3 present, it tries Field3, finds it taken,
        /// and uses Field4. Selecting the new node runs BeforeSelect and AfterSelect, which store
        /// the previous field's options and show the new field.
        /// </summary>
        private TreeNode AddField(TreeNodeCollection nodes, List<AceFieldDefinition> fields)
        {
            int number = fields.Count + 1;
            while (fields.Exists(f => f.Name.Equals("Field" + number, StringComparison.OrdinalIgnoreCase)))
            {
                number++;
            }
            AceFieldDefinition field = new AceFieldDefinition();
            field.Name = "Field" + number;
            field.DefaultValue = "0";
            fields.Add(field);
            TreeNode treeNode = new TreeNode(field.Name);
            treeNode.Tag = field;
            nodes.Add(treeNode);
            fieldsTreeView.SelectedNode = treeNode;
            return treeNode;
        }

        private void addFieldButton_Click(object sender, EventArgs e)
        {
            AddField(fieldsTreeView.Nodes, AceObject.Fields);
        }

        /// <summary>
        /// When a column is selected, it climbs to the table holding it, so the new column goes at
        /// the end of that table. UpdateButtons enables this button only in the two cases handled
        /// here.
        /// </summary>
        private void addColumnButton_Click(object sender, EventArgs e)
        {
            TreeNode table = fieldsTreeView.SelectedNode;
            if (!((AceFieldDefinition)table.Tag).HasTable)
            {
                table = table.Parent;
            }
            AddField(table.Nodes, ((AceFieldDefinition)table.Tag).TableDefinition);
        }

        /// <summary>
        /// The field is removed from its owner list before the node is removed, because OwnerList
        /// needs selected.Parent.
        /// </summary>
        private void removeFieldButton_Click(object sender, EventArgs e)
        {
            TreeNode selected = fieldsTreeView.SelectedNode;
            OwnerList(selected).Remove((AceFieldDefinition)selected.Tag);
            if (currentField == selected.Tag)
            {
                // Cleared so that a StoreOptions call from a later selection change does not write
                // the grid into the removed field.
                currentField = null;
            }
            selected.Remove();
            UpdateButtons();
        }

        /// <summary>
        /// The offset is -1 or +1. The Up and Down buttons are enabled only when the target index
        /// exists. For index 2 and offset -1, both the list and the tree remove at 2 and insert at
        /// 1.
        /// </summary>
        private void MoveField(int offset)
        {
            TreeNode selected = fieldsTreeView.SelectedNode;
            List<AceFieldDefinition> fields = OwnerList(selected);
            TreeNodeCollection nodes = OwnerNodes(selected);
            int index = selected.Index;
            fields.RemoveAt(index);
            fields.Insert(index + offset, (AceFieldDefinition)selected.Tag);
            nodes.RemoveAt(index);
            nodes.Insert(index + offset, selected);
            // Removing the node from its collection loses the selection, so it is selected again.
            fieldsTreeView.SelectedNode = selected;
            UpdateButtons();
        }

        private void upButton_Click(object sender, EventArgs e)
        {
            MoveField(-1);
        }

        private void downButton_Click(object sender, EventArgs e)
        {
            MoveField(1);
        }

        /// <summary>
        /// Cancelling keeps the same node and the grid as they are, so the user can correct the
        /// repeated value that StoreOptions reported.
        /// </summary>
        private void fieldsTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (!StoreOptions())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Options are loaded from the field's dictionary. The grid is disabled for tables, which
        /// have columns instead of options. Any earlier message is cleared.
        /// </summary>
        private void fieldsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            currentField = (AceFieldDefinition)e.Node.Tag;
            fieldPropertyGrid.SelectedObject = new FieldProperties(currentField);
            optionsGrid.Rows.Clear();
            if (currentField.Options != null)
            {
                foreach (KeyValuePair<string, string> option in currentField.Options)
                {
                    optionsGrid.Rows.Add(option.Key, option.Value);
                }
            }
            optionsGrid.Enabled = !currentField.HasTable;
            messageLabel.Text = string.Empty;
            UpdateButtons();
        }

        /// <summary>
        /// Runs after any property grid edit. The node text is refreshed because the Name setter
        /// may have trimmed or changed the name.
        /// </summary>
        private void fieldPropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            TreeNode selected = fieldsTreeView.SelectedNode;
            AceFieldDefinition field = (AceFieldDefinition)selected.Tag;
            selected.Text = field.Name;
            // A type that is no longer a table loses its columns.
            if (!field.HasTable)
            {
                selected.Nodes.Clear();
            }
            // The data type may have changed either way, so the options grid is enabled or
            // disabled again.
            optionsGrid.Enabled = !field.HasTable;
            string message = null;
            if (!field.HasTable)
            {
                string corrected;
                // The message from ValidateNewValue is shown but blocks nothing, and the corrected
                // value is not used. The check that can stop the dialog runs in CheckFields on OK.
                field.ValidateNewValue(field.DefaultValue, out message, out corrected);
            }
            messageLabel.Text = message ?? string.Empty;
            UpdateButtons();
        }

        /// <summary>
        /// Writes the options grid (value/text pairs) into the current field. A repeated value
        /// keeps the grid as it is and returns false.
        /// </summary>
        private bool StoreOptions()
        {
            if (currentField == null)
            {
                return true;
            }
            // EndEdit commits a cell that is still being edited, so its text is read below.
            optionsGrid.EndEdit();
            Dictionary<string, string> options = new Dictionary<string, string>();
            foreach (DataGridViewRow row in optionsGrid.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }
                // Convert.ToString turns an empty cell's null into an empty string, so Trim is
                // safe. Values are compared after trimming and case-sensitively: " 1" and "1"
                // count as the same value, but "a" and "A" do not.
                string key = Convert.ToString(row.Cells[0].Value).Trim();
                string text = Convert.ToString(row.Cells[1].Value).Trim();
                // A row with both cells blank is skipped. A row with text but a blank value is
                // kept under the empty key.
                if (key.Length == 0 && text.Length == 0)
                {
                    continue;
                }
                if (options.ContainsKey(key))
                {
                    messageLabel.Text = string.Format("The option value {0} of field {1} is repeated.", key, currentField.Name);
                    return false;
                }
                options.Add(key, text);
            }
            // No options are stored as null, not as an empty dictionary.
            currentField.Options = options.Count > 0 ? options : null;
            UpdateHasOptions(currentField);
            return true;
        }

        private static void UpdateHasOptions(AceFieldDefinition field)
        {
            // HasOptions is true when options come from a list reference, from the grid, or from
            // both.
            field.HasOptions = !string.IsNullOrEmpty(field.OptionsNodeRef) || field.Options != null;
        }

        /// <summary>
        /// Checks the fields of one list and the columns of its tables: names given and not
        /// repeated, tables with columns, default values that pass ValidateNewValue. Returns the
        /// first problem, with its tree node selected, or null.
        /// </summary>
        private string CheckFields(TreeNodeCollection nodes)
        {
            // Names are checked only against siblings in this list, so a column may share a name
            // with a top-level field.
            List<string> names = new List<string>();
            foreach (TreeNode treeNode in nodes)
            {
                AceFieldDefinition field = (AceFieldDefinition)treeNode.Tag;
                string message = null;
                string corrected;
                if (string.IsNullOrEmpty(field.Name))
                {
                    message = "A field has no name.";
                }
                else if (names.Exists(name => name.Equals(field.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    message = string.Format("The field name {0} is repeated.", field.Name);
                }
                else if (field.HasTable && (field.TableDefinition == null || field.TableDefinition.Count == 0))
                {
                    message = string.Format("The table {0} has no columns.", field.Name);
                }
                else if (!field.HasTable && !field.ValidateNewValue(field.DefaultValue, out message, out corrected))
                {
                    message = string.Format("Default value of {0}: {1}", field.Name, message);
                }
                else if (field.HasTable)
                {
                    // A table's columns are checked only after the table itself has passed. The
                    // inner call has already selected the failing column, so its message is
                    // returned without selecting the table.
                    message = CheckFields(treeNode.Nodes);
                    if (message != null)
                    {
                        return message;
                    }
                }
                if (message != null)
                {
                    // Selecting the node fires BeforeSelect, which runs StoreOptions again. This
                    // is why okButton_Click stores the options before any checks.
                    fieldsTreeView.SelectedNode = treeNode;
                    return message;
                }
                names.Add(field.Name);
            }
            return null;
        }

        #endregion

        private void okButton_Click(object sender, EventArgs e)
        {
            // Saves the current field's options first. A repeated value leaves the dialog open
            // with StoreOptions' message.
            if (!StoreOptions())
            {
                return;
            }
            string typeName = nameTextBox.Text.Trim();
            AceNodeType other = template.FindNodeOfType(typeName);
            string message = null;
            if (typeName.Length == 0)
            {
                message = "Enter a type name.";
            }
            else if (other != null && other != originalNode)
            {
                message = string.Format("The object type {0} already exists.", typeName);
            }
            else
            {
                message = CheckFields(fieldsTreeView.Nodes);
            }
            if (message != null)
            {
                messageLabel.Text = message;
                return;
            }

            AceObject.TypeName = typeName;
            // Falls back to an empty string if nothing is selected.
            AceObject.IconFileName = (string)iconComboBox.SelectedItem ?? string.Empty;
            AceObject.CompiledFileSpec = fileSpecTextBox.Text.Trim();
            AceObject.MinimumInstance = (int)minInstanceUpDown.Value;
            AceObject.MaximumInstance = (int)maxInstanceUpDown.Value;
            AceObject.Enabled = enabledCheckBox.Checked;
            AceObject.HelpText = helpTextBox.Text;
            // Setting DialogResult closes the modal dialog. The Cancel button closes it through
            // the DialogResult given to it in InitializeComponent.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The members of a field definition shown in the property grid.
        /// </summary>
        private class FieldProperties
        {
            private AceFieldDefinition field;

            public FieldProperties(AceFieldDefinition field)
            {
                this.field = field;
            }

            [Description("Name of the field")]
            public string Name
            {
                get { return field.Name; }
                // A null name becomes empty and other names are trimmed. CheckFields rejects an
                // empty name.
                set { field.Name = (value ?? string.Empty).Trim(); }
            }

            [Description("Data type; TABLE, RAWTABLE and UINT16LIST hold columns")]
            public AceFieldTypes DataType
            {
                get { return field.DataType; }
                set
                {
                    // The type is passed as the enum member's name. HasTable then decides what
                    // happens to the columns: a non-table drops them, a new table gets an empty
                    // list, and a table that stays a table keeps its columns.
                    field.SetDataType(value.ToString());
                    if (!field.HasTable)
                    {
                        field.TableDefinition = null;
                    }
                    else if (field.TableDefinition == null)
                    {
                        field.TableDefinition = new List<AceFieldDefinition>();
                    }
                }
            }

            [Description("Smallest value of an integer type")]
            public int MinValue
            {
                get { return field.MinValue; }
                set { field.MinValue = value; }
            }

            [Description("Largest value of an integer type")]
            public int MaxValue
            {
                get { return field.MaxValue; }
                set { field.MaxValue = value; }
            }

            [Description("Fewest characters of a STRING")]
            public int MinChars
            {
                get { return field.MinChars; }
                set { field.MinChars = value; }
            }

            [Description("Size of a STRING including its validity byte")]
            public int MaxChars
            {
                get { return field.MaxChars; }
                set { field.MaxChars = value; }
            }

            [Description("Value of a new field")]
            public string DefaultValue
            {
                get { return field.DefaultValue; }
                set { field.DefaultValue = value ?? string.Empty; }
            }

            [Description("Help text shown for the field")]
            public string HelpText
            {
                get { return field.HelpText; }
                set { field.HelpText = value ?? string.Empty; }
            }

            [Description("Colour of the field")]
            public string Color
            {
                get { return field.Color; }
                set { field.Color = value ?? string.Empty; }
            }

            [Description("The field cannot be changed in a configuration")]
            public bool ReadOnly
            {
                get { return field.IsReadOnly; }
                set { field.IsReadOnly = value; }
            }

            [Description("Name of a list whose entries are the options; used instead of the option grid")]
            public string ListReference
            {
                get { return field.OptionsNodeRef; }
                set
                {
                    // Trim may leave an empty string. "  " becomes "", and UpdateHasOptions then
                    // counts it as no list reference.
                    field.OptionsNodeRef = string.IsNullOrEmpty(value) ? null : value.Trim();
                    UpdateHasOptions(field);
                }
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Layout made by the form designer. It also wires every event handler used above, makes OK
        /// the accept button and Cancel the cancel button, and gives the combo its owner-drawn,
        /// list-only style.
        /// </summary>
        private void InitializeComponent()
        {
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.iconLabel = new System.Windows.Forms.Label();
            this.iconComboBox = new System.Windows.Forms.ComboBox();
            this.addIconButton = new System.Windows.Forms.Button();
            this.fileSpecLabel = new System.Windows.Forms.Label();
            this.fileSpecTextBox = new System.Windows.Forms.TextBox();
            this.enabledCheckBox = new System.Windows.Forms.CheckBox();
            this.minInstanceLabel = new System.Windows.Forms.Label();
            this.minInstanceUpDown = new System.Windows.Forms.NumericUpDown();
            this.maxInstanceLabel = new System.Windows.Forms.Label();
            this.maxInstanceUpDown = new System.Windows.Forms.NumericUpDown();
            this.helpLabel = new System.Windows.Forms.Label();
            this.helpTextBox = new System.Windows.Forms.TextBox();
            this.fieldsLabel = new System.Windows.Forms.Label();
            this.fieldsTreeView = new System.Windows.Forms.TreeView();
            this.addFieldButton = new System.Windows.Forms.Button();
            this.addColumnButton = new System.Windows.Forms.Button();
            this.removeFieldButton = new System.Windows.Forms.Button();
            this.upButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.fieldPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.optionsLabel = new System.Windows.Forms.Label();
            this.optionsGrid = new System.Windows.Forms.DataGridView();
            this.optionValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.optionTextColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.messageLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.minInstanceUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxInstanceUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.optionsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(60, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Type name:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(100, 12);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(220, 20);
            this.nameTextBox.TabIndex = 1;
            // 
            // iconLabel
            // 
            this.iconLabel.AutoSize = true;
            this.iconLabel.Location = new System.Drawing.Point(340, 15);
            this.iconLabel.Name = "iconLabel";
            this.iconLabel.Size = new System.Drawing.Size(31, 13);
            this.iconLabel.TabIndex = 2;
            this.iconLabel.Text = "Icon:";
            // 
            // iconComboBox
            // 
            this.iconComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.iconComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.iconComboBox.ItemHeight = 18;
            this.iconComboBox.Location = new System.Drawing.Point(440, 11);
            this.iconComboBox.Name = "iconComboBox";
            this.iconComboBox.Size = new System.Drawing.Size(170, 24);
            this.iconComboBox.TabIndex = 3;
            this.iconComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.iconComboBox_DrawItem);
            // 
            // addIconButton
            // 
            this.addIconButton.Location = new System.Drawing.Point(616, 11);
            this.addIconButton.Name = "addIconButton";
            this.addIconButton.Size = new System.Drawing.Size(72, 23);
            this.addIconButton.TabIndex = 4;
            this.addIconButton.Text = "Add &Icon...";
            this.addIconButton.Click += new System.EventHandler(this.addIconButton_Click);
            // 
            // fileSpecLabel
            // 
            this.fileSpecLabel.AutoSize = true;
            this.fileSpecLabel.Location = new System.Drawing.Point(12, 45);
            this.fileSpecLabel.Name = "fileSpecLabel";
            this.fileSpecLabel.Size = new System.Drawing.Size(70, 13);
            this.fileSpecLabel.TabIndex = 5;
            this.fileSpecLabel.Text = "Compiled file:";
            // 
            // fileSpecTextBox
            // 
            this.fileSpecTextBox.Location = new System.Drawing.Point(100, 42);
            this.fileSpecTextBox.Name = "fileSpecTextBox";
            this.fileSpecTextBox.Size = new System.Drawing.Size(220, 20);
            this.fileSpecTextBox.TabIndex = 6;
            // 
            // enabledCheckBox
            // 
            this.enabledCheckBox.AutoSize = true;
            this.enabledCheckBox.Location = new System.Drawing.Point(440, 44);
            this.enabledCheckBox.Name = "enabledCheckBox";
            this.enabledCheckBox.Size = new System.Drawing.Size(65, 17);
            this.enabledCheckBox.TabIndex = 7;
            this.enabledCheckBox.Text = "Enabled";
            // 
            // minInstanceLabel
            // 
            this.minInstanceLabel.AutoSize = true;
            this.minInstanceLabel.Location = new System.Drawing.Point(12, 75);
            this.minInstanceLabel.Name = "minInstanceLabel";
            this.minInstanceLabel.Size = new System.Drawing.Size(70, 13);
            this.minInstanceLabel.TabIndex = 8;
            this.minInstanceLabel.Text = "Min instance:";
            // 
            // minInstanceUpDown
            // 
            this.minInstanceUpDown.Location = new System.Drawing.Point(100, 72);
            this.minInstanceUpDown.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this.minInstanceUpDown.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
            this.minInstanceUpDown.Name = "minInstanceUpDown";
            this.minInstanceUpDown.Size = new System.Drawing.Size(120, 20);
            this.minInstanceUpDown.TabIndex = 9;
            // 
            // maxInstanceLabel
            // 
            this.maxInstanceLabel.AutoSize = true;
            this.maxInstanceLabel.Location = new System.Drawing.Point(340, 75);
            this.maxInstanceLabel.Name = "maxInstanceLabel";
            this.maxInstanceLabel.Size = new System.Drawing.Size(73, 13);
            this.maxInstanceLabel.TabIndex = 10;
            this.maxInstanceLabel.Text = "Max instance:";
            // 
            // maxInstanceUpDown
            // 
            this.maxInstanceUpDown.Location = new System.Drawing.Point(440, 72);
            this.maxInstanceUpDown.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this.maxInstanceUpDown.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
            this.maxInstanceUpDown.Name = "maxInstanceUpDown";
            this.maxInstanceUpDown.Size = new System.Drawing.Size(120, 20);
            this.maxInstanceUpDown.TabIndex = 11;
            // 
            // helpLabel
            // 
            this.helpLabel.AutoSize = true;
            this.helpLabel.Location = new System.Drawing.Point(12, 105);
            this.helpLabel.Name = "helpLabel";
            this.helpLabel.Size = new System.Drawing.Size(54, 13);
            this.helpLabel.TabIndex = 12;
            this.helpLabel.Text = "Help text:";
            // 
            // helpTextBox
            // 
            this.helpTextBox.Location = new System.Drawing.Point(100, 102);
            this.helpTextBox.Multiline = true;
            this.helpTextBox.Name = "helpTextBox";
            this.helpTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.helpTextBox.Size = new System.Drawing.Size(588, 40);
            this.helpTextBox.TabIndex = 13;
            // 
            // fieldsLabel
            // 
            this.fieldsLabel.AutoSize = true;
            this.fieldsLabel.Location = new System.Drawing.Point(12, 152);
            this.fieldsLabel.Name = "fieldsLabel";
            this.fieldsLabel.Size = new System.Drawing.Size(150, 13);
            this.fieldsLabel.TabIndex = 14;
            this.fieldsLabel.Text = "Fields (table columns below their table):";
            // 
            // fieldsTreeView
            // 
            this.fieldsTreeView.HideSelection = false;
            this.fieldsTreeView.Location = new System.Drawing.Point(12, 170);
            this.fieldsTreeView.Name = "fieldsTreeView";
            this.fieldsTreeView.Size = new System.Drawing.Size(200, 322);
            this.fieldsTreeView.TabIndex = 15;
            this.fieldsTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.fieldsTreeView_BeforeSelect);
            this.fieldsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.fieldsTreeView_AfterSelect);
            // 
            // addFieldButton
            // 
            this.addFieldButton.Location = new System.Drawing.Point(218, 170);
            this.addFieldButton.Name = "addFieldButton";
            this.addFieldButton.Size = new System.Drawing.Size(85, 23);
            this.addFieldButton.TabIndex = 16;
            this.addFieldButton.Text = "Add &Field";
            this.addFieldButton.Click += new System.EventHandler(this.addFieldButton_Click);
            // 
            // addColumnButton
            // 
            this.addColumnButton.Location = new System.Drawing.Point(218, 199);
            this.addColumnButton.Name = "addColumnButton";
            this.addColumnButton.Size = new System.Drawing.Size(85, 23);
            this.addColumnButton.TabIndex = 17;
            this.addColumnButton.Text = "Add &Column";
            this.addColumnButton.Click += new System.EventHandler(this.addColumnButton_Click);
            // 
            // removeFieldButton
            // 
            this.removeFieldButton.Location = new System.Drawing.Point(218, 228);
            this.removeFieldButton.Name = "removeFieldButton";
            this.removeFieldButton.Size = new System.Drawing.Size(85, 23);
            this.removeFieldButton.TabIndex = 18;
            this.removeFieldButton.Text = "&Remove";
            this.removeFieldButton.Click += new System.EventHandler(this.removeFieldButton_Click);
            // 
            // upButton
            // 
            this.upButton.Location = new System.Drawing.Point(218, 257);
            this.upButton.Name = "upButton";
            this.upButton.Size = new System.Drawing.Size(85, 23);
            this.upButton.TabIndex = 19;
            this.upButton.Text = "Move &Up";
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            // 
            // downButton
            // 
            this.downButton.Location = new System.Drawing.Point(218, 286);
            this.downButton.Name = "downButton";
            this.downButton.Size = new System.Drawing.Size(85, 23);
            this.downButton.TabIndex = 20;
            this.downButton.Text = "Move &Down";
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // fieldPropertyGrid
            // 
            this.fieldPropertyGrid.HelpVisible = true;
            this.fieldPropertyGrid.Location = new System.Drawing.Point(309, 170);
            this.fieldPropertyGrid.Name = "fieldPropertyGrid";
            this.fieldPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.fieldPropertyGrid.Size = new System.Drawing.Size(379, 210);
            this.fieldPropertyGrid.TabIndex = 21;
            this.fieldPropertyGrid.ToolbarVisible = false;
            this.fieldPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.fieldPropertyGrid_PropertyValueChanged);
            // 
            // optionsLabel
            // 
            this.optionsLabel.AutoSize = true;
            this.optionsLabel.Location = new System.Drawing.Point(309, 386);
            this.optionsLabel.Name = "optionsLabel";
            this.optionsLabel.Size = new System.Drawing.Size(120, 13);
            this.optionsLabel.TabIndex = 22;
            this.optionsLabel.Text = "Options (value and text):";
            // 
            // optionsGrid
            // 
            this.optionsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.optionsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.optionValueColumn,
            this.optionTextColumn});
            this.optionsGrid.Location = new System.Drawing.Point(309, 402);
            this.optionsGrid.Name = "optionsGrid";
            this.optionsGrid.RowHeadersWidth = 24;
            this.optionsGrid.Size = new System.Drawing.Size(379, 90);
            this.optionsGrid.TabIndex = 23;
            // 
            // optionValueColumn
            // 
            this.optionValueColumn.HeaderText = "Value";
            this.optionValueColumn.Name = "optionValueColumn";
            this.optionValueColumn.Width = 80;
            // 
            // optionTextColumn
            // 
            this.optionTextColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.optionTextColumn.HeaderText = "Text";
            this.optionTextColumn.Name = "optionTextColumn";
            // 
            // messageLabel
            // 
            this.messageLabel.ForeColor = System.Drawing.Color.Red;
            this.messageLabel.Location = new System.Drawing.Point(12, 498);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(676, 28);
            this.messageLabel.TabIndex = 24;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(532, 530);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 25;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(613, 530);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 26;
            this.cancelButton.Text = "Cancel";
            // 
            // ObjectEditorDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(700, 565);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.iconLabel);
            this.Controls.Add(this.iconComboBox);
            this.Controls.Add(this.addIconButton);
            this.Controls.Add(this.fileSpecLabel);
            this.Controls.Add(this.fileSpecTextBox);
            this.Controls.Add(this.enabledCheckBox);
            this.Controls.Add(this.minInstanceLabel);
            this.Controls.Add(this.minInstanceUpDown);
            this.Controls.Add(this.maxInstanceLabel);
            this.Controls.Add(this.maxInstanceUpDown);
            this.Controls.Add(this.helpLabel);
            this.Controls.Add(this.helpTextBox);
            this.Controls.Add(this.fieldsLabel);
            this.Controls.Add(this.fieldsTreeView);
            this.Controls.Add(this.addFieldButton);
            this.Controls.Add(this.addColumnButton);
            this.Controls.Add(this.removeFieldButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.fieldPropertyGrid);
            this.Controls.Add(this.optionsLabel);
            this.Controls.Add(this.optionsGrid);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectEditorDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Object";
            ((System.ComponentModel.ISupportInitialize)(this.minInstanceUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxInstanceUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.optionsGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Label iconLabel;
        private System.Windows.Forms.ComboBox iconComboBox;
        private System.Windows.Forms.Button addIconButton;
        private System.Windows.Forms.Label fileSpecLabel;
        private System.Windows.Forms.TextBox fileSpecTextBox;
        private System.Windows.Forms.CheckBox enabledCheckBox;
        private System.Windows.Forms.Label minInstanceLabel;
        private System.Windows.Forms.NumericUpDown minInstanceUpDown;
        private System.Windows.Forms.Label maxInstanceLabel;
        private System.Windows.Forms.NumericUpDown maxInstanceUpDown;
        private System.Windows.Forms.Label helpLabel;
        private System.Windows.Forms.TextBox helpTextBox;
        private System.Windows.Forms.Label fieldsLabel;
        /// <summary>
        /// Each node's Tag holds the AceFieldDefinition it shows, and child nodes are table
        /// columns.
        /// </summary>
        private System.Windows.Forms.TreeView fieldsTreeView;
        private System.Windows.Forms.Button addFieldButton;
        private System.Windows.Forms.Button addColumnButton;
        private System.Windows.Forms.Button removeFieldButton;
        private System.Windows.Forms.Button upButton;
        private System.Windows.Forms.Button downButton;
        private System.Windows.Forms.PropertyGrid fieldPropertyGrid;
        private System.Windows.Forms.Label optionsLabel;
        /// <summary>
        /// StoreOptions reads cell 0 as the option value and cell 1 as its text.
        /// </summary>
        private System.Windows.Forms.DataGridView optionsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn optionValueColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn optionTextColumn;
        /// <summary>
        /// Shows validation messages, in red, for both the field checks and the OK checks.
        /// </summary>
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
