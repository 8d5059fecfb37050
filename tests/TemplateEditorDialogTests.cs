/*
 * Checks the Template Editor's dialogs against the default template, each shown non-modally and
 * set up by writing straight into its controls before pressing OK. From the assertions, that
 * template holds two types, System with the one child Channel; System has Timeout (maximum 600)
 * and Mode (three options); Channel has Label, Enabled and Points. Most tests check two things:
 * what the dialog refuses or returns, and that the template or node passed in keeps its original
 * values when the dialog refuses or works on a copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvvoNia;
using TemplateEditor;
using Xunit;
using static ACE.Tests.TemplateEditorKit;

namespace ACE.Tests
{
    /// <summary>
    /// The rules of the Template Editor's dialogs, each dialog shown non-modally and driven from the
    /// test.
    /// </summary>
    public class TemplateEditorDialogTests
    {
        /// <summary>
        /// Each call parses a new template, so a test can change it without affecting other tests.
        /// </summary>
        private static AceTemplate Default()
        {
            AceTemplate template = new AceTemplate();
            template.ParseFromXml(DefaultTemplate);
            return template;
        }

        /// <summary>
        /// Holds one blank 16×16 image under "GENERIC.ICO".
        /// </summary>
        private static ImageList Images()
        {
            ImageList images = new ImageList();
            images.Images.Add("GENERIC.ICO", new System.Drawing.Bitmap(16, 16));
            return images;
        }

        /// <summary>
        /// Shows the form modelessly and pumps the message queue once, so its load handling and
        /// pending messages are done before the test touches its controls.
        /// </summary>
        private static T Shown<T>(T dialog) where T : Form
        {
            dialog.Show();
            Application.DoEvents();
            return dialog;
        }

        [Fact]
        public void ConfigChooser_ListsOnlyCfgFoldersWithoutTheSuffix()
        {
            // Of these entries, only A.CFG and B.CFG should be listed: "notes" lacks the suffix,
            // C.cfg has it in lower case, and D.CFG is a file, not a folder.
            string home = TestEnvironment.NewFolder();
            foreach (string folder in new[] { "B.CFG", "A.CFG", "notes", "C.cfg" })
            {
                Directory.CreateDirectory(Path.Combine(home, "Configs", folder));
            }
            File.WriteAllText(Path.Combine(home, "Configs", "D.CFG"), string.Empty);
            using (ConfigChooser chooser = Shown(new ConfigChooser()))
            {
                chooser.AceHomeFolder = home;
                ListBox list = Get<ListBox>(chooser, "configListBox");
                // The names come back sorted and without ".CFG", although B.CFG was created first.
                Assert.Equal(new[] { "A", "B" }, list.Items.Cast<string>());
                list.SetSelected(0, true);
                list.SetSelected(1, true);
                Assert.Equal(new List<string> { "A", "B" }, chooser.SelectedConfigurationNames);

                // A folder with no Configs subfolder must empty the list rather than keep the
                // previous entries.
                chooser.AceHomeFolder = TestEnvironment.NewFolder();
                Assert.Empty(list.Items);
            }
        }

        [Theory]
        [InlineData("System", "Spare")]
        [InlineData("Channel", "Spare")]
        public void AddObjectDialog_OffersNeitherChildrenNorTypesLeadingBackToTheParent(string parent, string offered)
        {
            // With Spare added, the template has System, Channel and Spare. Under System, Channel
            // is already a child and System is the parent itself. Under Channel, System would lead
            // back to Channel's own parent. Either way, only Spare is left.
            AceTemplate template = Default();
            template.AddChildToTree(new AceNodeType("Spare"));
            using (AddObjectDialog dialog = Shown(new AddObjectDialog(template, Images(), new TreeNode(parent), null)))
            {
                Assert.Equal(new[] { offered }, Get<ListView>(dialog, "existingListView").Items.Cast<ListViewItem>().Select(item => item.Text));
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("channel")]
        public void AddObjectDialog_RefusesAMissingOrTakenNewName(string name)
        {
            // The names fail for two reasons: "" is empty, and "channel" clashes with Channel with
            // case ignored. After the refusal the template must still hold two types.
            AceTemplate template = Default();
            using (AddObjectDialog dialog = Shown(new AddObjectDialog(template, Images(), new TreeNode("System"), null)))
            {
                Get<TextBox>(dialog, "newNameTextBox").Text = name;
                Get<RadioButton>(dialog, "newRadioButton").Checked = true;
                Ok(dialog);
                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                Assert.NotEmpty(Get<Label>(dialog, "messageLabel").Text);
                Assert.Equal(2, template.NodeList.Count);
            }
        }

        /// <summary>
        /// Three cases. PUMP.ODF is added and brings an icon. MAIN.ODF is added but changes no
        /// icons. PUMP.ODF with Pump already in the template adds nothing and picks the existing
        /// type.
        /// </summary>
        [Theory]
        [InlineData("PUMP.ODF", false, true, true)]
        [InlineData("MAIN.ODF", false, true, false)]
        [InlineData("PUMP.ODF", true, false, false)]
        public void AddObjectDialog_AddsALegacyTypeOnlyWhenTheTemplateLacksIt(string odf, bool exists, bool added, bool iconsChanged)
        {
            string legacy = LegacyFolder();
            AceTemplate template = Default();
            AceNodeType existing = new AceNodeType("Pump");
            if (exists)
            {
                template.AddChildToTree(existing);
            }
            using (AddObjectDialog dialog = Shown(new AddObjectDialog(template, Images(), new TreeNode("Channel"), legacy)))
            {
                Get<ListBox>(dialog, "odfListBox").SelectedItem = odf;
                Ok(dialog);
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                // When the type is new, its name is the file name without the extension ("PUMP" or
                // "MAIN"). When it exists, the template's own spelling "Pump" is returned.
                Assert.Equal(exists ? "Pump" : Path.GetFileNameWithoutExtension(odf), dialog.SelectedObjectName);
                Assert.Equal(added, dialog.addedLegacy);
                Assert.Equal(added ? legacy : null, dialog.aceLegacyBaseFolder);
                Assert.Equal(iconsChanged, dialog.iconsChanged);
                // The lookup "PUMP" finds the Pump node added earlier, so type lookup ignores case
                // and the existing object is kept, not replaced.
                Assert.Equal(exists, template.FindNodeOfType("PUMP") == existing);
                // When icons changed, the legacy PUMP type must have copied pumpx.ico into the
                // images folder.
                Assert.True(!iconsChanged || File.Exists(Path.Combine(ImagesFolder, "pumpx.ico")));
            }
        }

        /// <summary>
        /// Selects the named field in the fields tree so that the property grid and options grid
        /// show that field. First throws if no field has that text.
        /// </summary>
        private static TreeNode Field(ObjectEditorDialog dialog, string name)
        {
            TreeView tree = Get<TreeView>(dialog, "fieldsTreeView");
            TreeNode node = tree.Nodes.Cast<TreeNode>().First(n => n.Text == name);
            tree.SelectedNode = node;
            return node;
        }

        /// <summary>
        /// Setting a property on the grid's object from code raises no PropertyValueChanged, so the
        /// dialog's handler is invoked directly to apply the change.
        /// </summary>
        private static void SetField(ObjectEditorDialog dialog, string property, object value)
        {
            Set(Get<PropertyGrid>(dialog, "fieldPropertyGrid").SelectedObject, property, value);
            Call(dialog, "fieldPropertyGrid_PropertyValueChanged", null, null);
        }

        [Theory]
        [InlineData("taken type name")]
        [InlineData("no type name")]
        [InlineData("invalid default")]
        [InlineData("default out of range")]
        [InlineData("repeated field name")]
        [InlineData("table without columns")]
        [InlineData("repeated option value")]
        public void ObjectEditorDialog_RefusesBrokenDefinitions(string fault)
        {
            // Every fault case must be refused with a message, and System's own Timeout maximum
            // (600) and its three Mode options must stay unchanged, which shows the dialog edits a
            // copy.
            AceTemplate template = Default();
            AceNodeType system = template.FindNodeOfType("System");
            using (ObjectEditorDialog dialog = Shown(new ObjectEditorDialog(system, template, Images())))
            {
                switch (fault)
                {
                    case "taken type name":
                        Get<TextBox>(dialog, "nameTextBox").Text = "channel";
                        break;
                    case "no type name":
                        // A single space counts as no name, so the name must be trimmed before it
                        // is checked.
                        Get<TextBox>(dialog, "nameTextBox").Text = " ";
                        break;
                    case "invalid default":
                        Field(dialog, "Timeout");
                        SetField(dialog, "DefaultValue", "abc");
                        break;
                    case "default out of range":
                        Field(dialog, "Timeout");
                        // 601 is one above Timeout's maximum of 600.
                        SetField(dialog, "DefaultValue", "601");
                        break;
                    case "repeated field name":
                        Field(dialog, "Timeout");
                        // "mode" repeats the existing Mode field's name with case ignored.
                        SetField(dialog, "Name", "mode");
                        break;
                    case "table without columns":
                        // A new field made a table with no columns added.
                        Call(dialog, "addFieldButton_Click", null, EventArgs.Empty);
                        SetField(dialog, "DataType", AceFieldTypes.TABLE);
                        break;
                    case "repeated option value":
                        Field(dialog, "Mode");
                        // Adds a second option row whose value "1" repeats one of Mode's existing
                        // option values.
                        Get<DataGridView>(dialog, "optionsGrid").Rows.Add("1", "Again");
                        break;
                }
                Ok(dialog);
                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                Assert.NotEmpty(Get<Label>(dialog, "messageLabel").Text);
                Assert.Equal("600", system.FindFieldOfType("Timeout").MaxValue.ToString());
                Assert.Equal(3, system.FindFieldOfType("Mode").Options.Count);
            }
        }

        [Fact]
        public void ObjectEditorDialog_ReturnsTheEditedCopyAndLeavesTheNodeAlone()
        {
            // Changes made through the dialog: rename Channel to Line, set max instances to 8, add
            // a table field Steps with one column, move Steps up, give Label an option, and point
            // Enabled's options at Switches.
            AceTemplate template = Default();
            AceNodeType channel = template.FindNodeOfType("Channel");
            using (ObjectEditorDialog dialog = Shown(new ObjectEditorDialog(channel, template, Images())))
            {
                Get<TextBox>(dialog, "nameTextBox").Text = "Line";
                Get<NumericUpDown>(dialog, "maxInstanceUpDown").Value = 8;
                Call(dialog, "addFieldButton_Click", null, EventArgs.Empty);
                SetField(dialog, "Name", "Steps");
                SetField(dialog, "DataType", AceFieldTypes.TABLE);
                Call(dialog, "addColumnButton_Click", null, EventArgs.Empty);
                // Steps was added last (after Points). One move up puts it before Points, giving
                // Label, Enabled, Steps, Points.
                Field(dialog, "Steps");
                Call(dialog, "upButton_Click", null, EventArgs.Empty);
                Field(dialog, "Label");
                Get<DataGridView>(dialog, "optionsGrid").Rows.Add("A", "Alpha");
                Field(dialog, "Enabled");
                SetField(dialog, "ListReference", "Switches");
                Ok(dialog);

                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                AceNodeType edited = dialog.AceObject;
                Assert.Equal("Line", edited.TypeName);
                Assert.Equal(8, edited.MaximumInstance);
                Assert.Equal(new[] { "Label", "Enabled", "Steps", "Points" }, edited.Fields.Select(f => f.Name));
                // A column added without a name is named "Field1".
                Assert.Equal("Field1", edited.FindFieldOfType("Steps").TableDefinition.Single().Name);
                Assert.Equal("Alpha", edited.FindFieldOfType("Label").Options["A"]);
                // Enabled has no option rows, only a list reference, yet it counts as having
                // options just as Label does.
                Assert.True(edited.FindFieldOfType("Label").HasOptions && edited.FindFieldOfType("Enabled").HasOptions);
                Assert.Equal("Switches", edited.FindFieldOfType("Enabled").OptionsNodeRef);

                // The node passed in keeps its name, its three fields and its option-less Label,
                // so the result is only in dialog.AceObject.
                Assert.Equal("Channel", channel.TypeName);
                Assert.Equal(3, channel.Fields.Count);
                Assert.False(channel.FindFieldOfType("Label").HasOptions);
            }
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("description", true)]
        [InlineData("hcp2", true)]
        public void PropertiesEditorDialog_ReturnsOkOnlyWhenSomethingChanged(string change, bool changed)
        {
            // OK comes back only after a change; with nothing changed, pressing OK yields Cancel.
            // A change is written straight into the template's DefaultProperties.
            AceTemplate template = Default();
            using (PropertiesEditorDialog dialog = Shown(new PropertiesEditorDialog(template)))
            {
                if (change == "description")
                {
                    Get<TextBox>(dialog, "descriptionTextBox").Text = "Plant";
                }
                else if (change == "hcp2")
                {
                    Get<CheckBox>(dialog, "compileHcp2CheckBox").Checked = false;
                }
                Ok(dialog);
                Assert.Equal(changed ? DialogResult.OK : DialogResult.Cancel, dialog.DialogResult);
                Assert.Equal(change == "description" ? "Plant" : "Default ACE template", template.DefaultProperties.Description);
                // The default template compiles for HCP2; only the "hcp2" case clears that flag.
                Assert.Equal(change != "hcp2", template.DefaultProperties.CompileForHCP2);
            }
        }
    }
}
