/*
 * Exercises the Configuration Editor through its real windows. xUnit builds a new instance for
 * every test, so each test starts its own MDIParent on a fresh data folder and Dispose closes it
 * again. Most tests write a Plant configuration, open it, and then drive menu items, buttons and
 * private handlers by reflection through the ConfigEditorKit helpers. Any modal dialog raised by a
 * call is answered by a ConfigEditorDialogs created around that call, one answer per dialog in the
 * order they appear. The asserts read back the tree, the configuration model, the change log, the
 * saved settings and the files on disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ConfigEditor;
using EvvoNia;
using Xunit;
using static ACE.Tests.ConfigEditorKit;

namespace ACE.Tests
{
    /// <summary>
    /// The jobs of the Configuration Editor's main window and its configuration windows, each from
    /// a freshly started MDIParent on its own data folder.
    /// </summary>
    public class ConfigEditorTests : IDisposable
    {
        /// <summary>
        /// The ACE folder inside this test's own storage folder; Start fills it through its out
        /// parameter and puts TMP/Default.xml in it.
        /// </summary>
        private readonly string data;
        /// <summary>
        /// The main window under test, shown and already past its first message pump when the
        /// constructor returns.
        /// </summary>
        private readonly MDIParent main;

        /// <summary>
        /// xUnit runs this constructor before each test, so no window, child or data folder is
        /// shared between tests.
        /// </summary>
        public ConfigEditorTests()
        {
            main = Start(out data);
        }

        /// <summary>
        /// Runs after each test, even a failing one; Stop clears the children's modified flags so
        /// no save prompt blocks the close, and it resets the settings that all tests share.
        /// </summary>
        public void Dispose()
        {
            Stop(main);
        }

        /// <summary>
        /// Writes CFG/Plant.xml and opens it with the tree expanded. For example, OpenPlant(2)
        /// gives System with Channel1 and Channel2 at instances 1 and 2.
        /// </summary>
        private ConfigForm OpenPlant(int channels)
        {
            return Open(main, MakeConfiguration(data, "Plant", channels));
        }

        /// <summary>
        /// Looks up the model node rather than the tree node, so a test can check that the
        /// configuration follows what the tree shows; DeleteAnObject expects null back for a
        /// removed name.
        /// </summary>
        private static AceCfgNode Node(ConfigForm child, string name)
        {
            return child.configuration.FindNode(name);
        }

        /// <summary>
        /// Parses the saved file again from disk, so the name checked is the one written to the
        /// file and not the one held in memory.
        /// </summary>
        private static string NameIn(string path)
        {
            AceConfiguration configuration = new AceConfiguration();
            configuration.ParseFromXml(path);
            return configuration.Properties.Name;
        }

        /// <summary>
        /// Returns only the direct children's texts, in tree order, which is the order the move and
        /// paste tests compare against.
        /// </summary>
        private static string[] Children(TreeNode node)
        {
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        /// <summary>
        /// Start creates only TMP, so the CFG folder must come from the main window itself; the
        /// 16x16 image size follows the IconSize of 16 that the settings reset writes.
        /// </summary>
        [Fact]
        public void StartUsesTheSharedDataFolderAndTheIcons()
        {
            Assert.Equal(data, Get<string>(main, "aceDataFolder"));
            Assert.True(Directory.Exists(Path.Combine(data, "CFG")));
            ImageList images = Get<ImageList>(main, "imageList");
            Assert.True(images.Images.ContainsKey("GENERIC.ICO") && images.Images.ContainsKey("DISABLED.ICO"));
            Assert.Equal(new Size(16, 16), images.ImageSize);
            Assert.True(main.IsMdiContainer);
            // With no child open there is nothing to save, so the toolbar Save is expected
            // disabled.
            Assert.False(Get<ToolStripButton>(main, "saveToolStripButton").Enabled);
        }

        [Fact]
        public void NewConfigurationFromATemplate()
        {
            // The file dialog that the menu raises is answered with the template's path; the using
            // block ends only after the click returns, once the modal dialog has closed.
            using (new ConfigEditorDialogs(ChooseFile(Path.Combine(data, "TMP", "Default.xml"))))
            {
                Get<ToolStripMenuItem>(main, "newConfigurationMenuItem").PerformClick();
            }

            // The new child is titled "New File" until it is saved, and it takes its base template
            // name from the chosen Default.xml.
            ConfigForm child = (ConfigForm)main.ActiveMdiChild;
            Assert.Equal("System", child.tvw.Nodes[0].Text);
            Assert.Equal("Default", child.configuration.Properties.BaseTemplateName);
            Assert.Equal("New File", child.Text);
            Assert.True(Get<ToolStripButton>(main, "saveToolStripButton").Enabled);
            Assert.True(Get<ToolStripMenuItem>(main, "legacyMenu").Visible);

            child.Close();
            // Lets the main window handle the child's close, after which Save and the legacy menu
            // are expected to be off again.
            Application.DoEvents();
            Assert.False(Get<ToolStripButton>(main, "saveToolStripButton").Enabled);
            Assert.False(Get<ToolStripMenuItem>(main, "legacyMenu").Visible);
        }

        [Fact]
        public void OpenAConfiguration()
        {
            // Two channels, so the second has instance 2, and the test expects its download file
            // name to be CHAN02.DAT.
            string path = MakeConfiguration(data, "Plant", 2);
            using (new ConfigEditorDialogs(ChooseFile(path)))
            {
                // Opening goes through the menu and its file dialog here; other tests skip the
                // dialog by calling OpenConfiguration directly.
                Get<ToolStripMenuItem>(main, "openMenuItem").PerformClick();
            }

            ConfigForm child = (ConfigForm)main.ActiveMdiChild;
            Assert.Equal("Plant", child.Text);
            Assert.Equal(new[] { "Channel1", "Channel2" }, Children(child.tvw.Nodes[0]));
            Assert.Equal("CHAN02.DAT", Node(child, "Channel2").DownloadFilename);
            // A freshly opened file is expected at the head of the recent files saved in the
            // settings.
            Assert.Equal(path, new ApplicationSettings().RecentFiles[0]);
        }

        [Fact]
        public void OpenRenamesAConfigurationToItsFileName()
        {
            // Moving the file makes its name, Renamed, differ from the Name property, Plant, that
            // is stored inside it.
            string path = Path.Combine(data, "CFG", "Renamed.xml");
            File.Move(MakeConfiguration(data, "Plant", 1), path);

            // Press("OK") answers the one message about the rename, and Single() fails if more
            // dialogs were shown.
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(Press("OK")))
            {
                Open(main, path);
                Assert.Contains("Updated configuration 'Name' property to match current filename.", dialogs.Shown.Single());
            }

            ConfigForm child = (ConfigForm)main.ActiveMdiChild;
            Assert.Equal("Renamed", child.configuration.Properties.Name);
            // The trailing "*" marks the child as modified, because the name was changed in memory
            // but not yet saved.
            Assert.Equal("Renamed*", child.Text);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OpenAsksForAMissingTemplate(bool locateIt)
        {
            string path = MakeConfiguration(data, "Plant", 1);
            // Rewrites the base template name to Moved, so that TMP holds no template matching the
            // configuration.
            File.WriteAllText(path, File.ReadAllText(path).Replace("<BaseTemplate>Default<", "<BaseTemplate>Moved<"));
            // The template is copied to a separate new folder under the name Moved.xml, which is
            // the file the locate dialog asks for.
            string moved = Path.Combine(TestEnvironment.NewFolder(), "Moved.xml");
            File.Copy(DefaultTemplate, moved);

            bool opened;
            // The first answer either picks the copied template or cancels. The second presses OK,
            // which answers the follow-up import message in the cancel case.
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(locateIt ? ChooseFile(moved) : Press("Cancel"), Press("OK")))
            {
                // OpenConfiguration is called directly because the test needs its bool result,
                // which a menu click would not return.
                opened = (bool)Call(main, "OpenConfiguration", path);
                Assert.Contains("Locate the template file: Moved.xml", dialogs.Shown[0]);
                if (!locateIt)
                {
                    Assert.Contains("Please import the template named: Moved", dialogs.Shown[1]);
                }
            }

            Assert.Equal(locateIt, opened);
            // A child exists only when the template was located; cancelling is expected to leave
            // no window and return false.
            Assert.Equal(locateIt ? 1 : 0, main.MdiChildren.Length);
        }

        /// <summary>
        /// Builds an answer for a TemplateNodeChooser: it records the question shown, types the
        /// chosen name into the combo, and sets DialogResult, which closes the modal form as OK.
        /// </summary>
        private static Action<Form> Choose(string name, List<string> questions)
        {
            return form =>
            {
                questions.Add(((TemplateNodeChooser)form).InfoLabel.Text);
                ((TemplateNodeChooser)form).NodeComboBox.Text = name;
                form.DialogResult = DialogResult.OK;
            };
        }

        [Fact]
        public void OpenResolvesAMismatchedTypeAndProperty()
        {
            string path = MakeConfiguration(data, "Plant", 1);
            // Misspells both the node type and the Label property in the saved XML, so the
            // template has neither a Chanel type nor a Labl field.
            File.WriteAllText(path, File.ReadAllText(path).Replace("Type=\"Channel\"", "Type=\"Chanel\"").Replace("Name=\"Label\"", "Name=\"Labl\""));
            ConfigForm child;
            List<string> questions = new List<string>();

            // The two answers are used in order, first for the unknown type and then for the
            // unknown property. Selecting Channel1 happens inside the using block so that a
            // chooser raised by the selection is answered as well.
            using (new ConfigEditorDialogs(Choose("Channel", questions), Choose("Label", questions)))
            {
                child = Open(main, path);
                Select(child, "Channel1");
            }

            Assert.StartsWith("Template missing the type: Chanel under System.", questions[0]);
            Assert.StartsWith("Template does not include the property: Labl.", questions[1]);
            AceCfgNode node = Node(child, "Channel1");
            Assert.Equal("Channel", node.ObjectType);
            Assert.NotNull(node.FindField("Label"));
            Assert.Contains("Replaced mismatched node 'Chanel' with 'Channel'", child.changeLog);
            Assert.Contains("Changed mismatched property 'Labl' to 'Label' (Channel1)", child.changeLog);
            // The template in TMP is parsed again from disk to show that the type choice was saved
            // into it, keyed by the misspelled name Chanel.
            AceTemplate saved = new AceTemplate();
            saved.ParseFromXml(Path.Combine(data, "TMP", "Default.xml"));
            Assert.Equal("Channel", saved.DefaultProperties.mismatches["Chanel"]);
        }

        [Fact]
        public void SelectAnObjectShowsItsFieldsAndAnEditIsLogged()
        {
            ConfigForm child = OpenPlant(1);
            Select(child, "System");

            // Reversed, the panel's controls come out in the order the template lists the System
            // fields, which is the order the next asserts compare.
            FieldBase.FieldBase[] fields = Get<Panel>(child, "fieldsPanel").Controls.Cast<FieldBase.FieldBase>().Reverse().ToArray();
            Assert.Equal(new[] { "SiteName", "Address", "Timeout", "Mode" }, fields.Select(f => f.FieldName));
            Assert.Equal(new[] { typeof(FieldBase.FieldText), typeof(FieldBase.FieldIpAddress), typeof(FieldBase.FieldNumber), typeof(FieldBase.FieldSelection) },
                fields.Select(f => f.GetType()));

            // Focus cannot move in a test, so the enter and leave handlers are called directly
            // around the value change to get the same effect.
            Call(child, "OnFieldEnter", fields[0], EventArgs.Empty);
            fields[0].FieldValue = "PLANT";
            Call(child, "OnFieldLeave", fields[0], EventArgs.Empty);

            Assert.Equal("PLANT", Node(child, "System").FindField("SiteName").Value);
            Assert.Equal("Plant*", child.Text);
            // The log line shows both values. 'SITE' is the template's default for SiteName, and
            // 'PLANT' is the value typed above.
            Assert.Contains("Changed SiteName from 'SITE' to 'PLANT' (System)", child.changeLog);
        }

        [Fact]
        public void EditTheObjectHeader()
        {
            ConfigForm child = OpenPlant(1);
            TreeNode channel = Select(child, "Channel1");
            AceCfgNode node = Node(child, "Channel1");

            // Each assignment fires the control's change event, which is expected to write into
            // the selected node at once.
            Get<TextBox>(child, "TextBoxDescription").Text = "North pump";
            Get<CheckBox>(child, "CheckBoxEnabled").Checked = false;
            Get<CheckBox>(child, "CheckBoxUffExternal").Checked = true;
            TextBox instance = Get<TextBox>(child, "TextBoxInstanceNumber");
            instance.Text = "5";
            CancelEventArgs validating = new CancelEventArgs();
            // Validation is called by hand because nothing moves focus away from the text box.
            // Cancel staying false means the instance 5 was accepted.
            Call(child, "TextBoxInstanceNumber_Validating", instance, validating);

            Assert.Equal("North pump", node.Description);
            Assert.Equal("North pump", channel.ToolTipText);
            Assert.False(node.Enabled);
            // A disabled object is expected to show the DISABLED.ICO image at the image list's
            // index for that key.
            Assert.Equal(Get<ImageList>(main, "imageList").Images.IndexOfKey("DISABLED.ICO"), channel.ImageIndex);
            Assert.True(node.IsUffExternal);
            Assert.False(validating.Cancel);
            Assert.Equal(5, node.Instance);
            // The download file name follows the new instance: 5 gives CHAN05.DAT, as 2 gave
            // CHAN02.DAT on open.
            Assert.Equal("CHAN05.DAT", node.DownloadFilename);
            Assert.Equal("Plant*", child.Text);

            // The double-click editor of the description.
            using (new ConfigEditorDialogs(f => { All(f).OfType<TextBox>().Single().Text = "South pump"; Press("OK")(f); }))
            {
                // description_Click opens an edit dialog whose only text box is filled with the
                // new text before OK is pressed.
                Handler(child, "description_Click");
            }
            Assert.Equal("South pump", node.Description);
            Assert.Equal("South pump", Get<TextBox>(child, "TextBoxDescription").Text);
        }

        /// <summary>
        /// The three rows cover a value that is not a number, 17 above the 1 to 16 range, and 2,
        /// which Channel2 already holds.
        /// </summary>
        [Theory]
        [InlineData("x", "properly formatted integer")]
        [InlineData("17", "between 1 and 16")]
        [InlineData("2", "already in use")]
        public void AWrongInstanceNumberIsRefused(string value, string message)
        {
            // Two channels make instance 2 taken, for the "already in use" case.
            ConfigForm child = OpenPlant(2);
            Select(child, "Channel1");
            TextBox instance = Get<TextBox>(child, "TextBoxInstanceNumber");
            instance.Text = value;
            CancelEventArgs validating = new CancelEventArgs();

            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(Press("OK")))
            {
                Call(child, "TextBoxInstanceNumber_Validating", instance, validating);
                Assert.Contains(message, dialogs.Shown.Single());
            }
            // Cancel set on the event args keeps focus in the box and leaves the wrong value
            // unapplied.
            Assert.True(validating.Cancel);
        }

        [Fact]
        public void ObjectHelp()
        {
            ConfigForm child = OpenPlant(1);
            Select(child, "Channel1");

            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(Press("OK")))
            {
                // The help message box text is expected to carry the template's help text and the
                // Channel type's instance range.
                Handler(child, "buttonObjectHelp_Click");
                string help = dialogs.Shown.Single();
                Assert.StartsWith("Help: (Channel)", help);
                Assert.Contains("One channel of the system", help);
                Assert.Contains("Minimum Instance: 1", help);
                Assert.Contains("Maximum Instance: 16", help);
            }

            // No space from index 45 to 95: the first break lies past the second search start.
            child.template.FindNodeOfType("Channel").HelpText = "Help " + new string('x', 100) + " end of the help";
            // Hovering builds the tooltip text from the help text that was replaced above.
            Handler(child, "buttonObjectHelp_MouseHover");
            string tip = Get<ToolTip>(child, "toolTipHelp").GetToolTip(Get<Button>(child, "buttonObjectHelp"));
            // The string is 121 characters long, with spaces at 4, 105, 109 and 112. The expected
            // tip turns only the spaces at 105 and 109 into carriage returns.
            Assert.Equal("Help " + new string('x', 100) + "\rend\rof the help", tip);
        }

        /// <summary>
        /// Finds the one FieldTable on the panel and its private button that opens the table
        /// editor.
        /// </summary>
        private static Button TableButton(ConfigForm child)
        {
            FieldBase.FieldTable table = Get<Panel>(child, "fieldsPanel").Controls.OfType<FieldBase.FieldTable>().Single();
            return Get<Button>(table, "TableButton");
        }

        [Fact]
        public void EditATable()
        {
            ConfigForm child = OpenPlant(1);
            Select(child, "Channel1");
            string folder = TestEnvironment.NewFolder();
            string export = Path.Combine(folder, "export.csv");
            string import = Path.Combine(folder, "import.csv");
            // The second row quotes "P,8", so a correct import must keep the comma inside one
            // field.
            File.WriteAllLines(import, new[] { "Point,Tag", "7,P7", "8,\"P,8\"" });
            List<int> rows = new List<int>();

            Action<Form> edit = form =>
            {
                DataGridView grid = Get<DataGridView>(form, "DataGrid");
                // Each press records the grid's row count afterwards, so the whole sequence can be
                // checked in one assert.
                Action<string> press = name => { Get<Button>(form, name).PerformClick(); rows.Add(grid.Rows.Count); };
                press("AppendButton");
                grid.Rows[0].Cells[1].Value = "A";
                press("AppendButton");
                grid.CurrentCell = grid.Rows[0].Cells[0];
                press("InsertButton");
                press("DeleteButton");
                Get<ToolStripMenuItem>(form, "copyTableMenuItem").PerformClick();
                Get<ToolStripMenuItem>(form, "pasteAppendMenuItem").PerformClick();
                // Copy then paste-append doubles the two rows to four; there is no press here, so
                // the count is recorded by hand.
                rows.Add(grid.Rows.Count);
                press("ExportButton");
                press("buttonImport");
                Get<Button>(form, "OkButton").PerformClick();
            };

            // Answers in order: the table editor first, then the export file dialog, then the
            // import file dialog that it raises.
            using (new ConfigEditorDialogs(edit, ChooseFile(export), ChooseFile(import)))
            {
                TableButton(child).PerformClick();
            }

            // The row counts trace as follows: append 1, append 2, insert 3, delete 2, paste 4,
            // export keeps 4, import replaces all with its 2 rows.
            Assert.Equal(new[] { 1, 2, 3, 2, 4, 4, 2 }, rows);
            Assert.Equal("Point,Tag", File.ReadAllLines(export)[0]);
            // Five lines are the header plus the four rows that existed at export time.
            Assert.Equal(5, File.ReadAllLines(export).Length);
            AceCfgObjectField points = Node(child, "Channel1").FindField("Points");
            Assert.Equal(new[] { "7", "8" }, points.TableColumns[0].Values);
            Assert.Equal(new[] { "P7", "P,8" }, points.TableColumns[1].Values);
            // The button caption is expected to show the table's row count after the edit.
            Assert.Equal("Edit Table (2)", TableButton(child).Text);
            Assert.Equal("Plant*", child.Text);
            Assert.Contains("Modified Points (Channel1)", child.changeLog);
        }

        /// <summary>
        /// One header names a wrong column, and in the other a data row has only one field.
        /// </summary>
        [Theory]
        [InlineData("Point,Name\n7,P7", "Column names of import file do not match columns of table.")]
        [InlineData("Point,Tag\n7,P7\n8", "A line of the import file has fewer fields than the table has columns.")]
        public void ImportingAnUnfitCsvKeepsTheTable(string csv, string message)
        {
            ConfigForm child = OpenPlant(1);
            Select(child, "Channel1");
            string import = Path.Combine(TestEnvironment.NewFolder(), "import.csv");
            File.WriteAllText(import, csv);
            string[] kept = null;

            Action<Form> edit = form =>
            {
                DataGridView grid = Get<DataGridView>(form, "DataGrid");
                Get<Button>(form, "AppendButton").PerformClick();
                grid.Rows[0].Cells[1].Value = "A";
                Get<Button>(form, "buttonImport").PerformClick();
                // The rows are read inside the editor, before OK, to show that the failed import
                // left the single edited row in place.
                kept = grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[1].Value)).ToArray();
                Get<Button>(form, "OkButton").PerformClick();
            };
            // The third answer presses OK on the error message that the failed import raises.
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(edit, ChooseFile(import), Press("OK")))
            {
                TableButton(child).PerformClick();
                Assert.EndsWith(message, dialogs.Shown.Last());
            }

            Assert.Equal(new[] { "A" }, kept);
        }

        [Fact]
        public void ExportAndCopyATableWithAnEmptyCell()
        {
            ConfigForm child = OpenPlant(1);
            AceCfgObjectField points = Node(child, "Channel1").FindField("Points");
            // Points gets two values but Tag gets one, so the second row's Tag cell is empty.
            points.TableColumns[0].Values.AddRange(new[] { "1", "2" });
            points.TableColumns[1].Values.Add("A");
            Select(child, "Channel1");
            string export = Path.Combine(TestEnvironment.NewFolder(), "export.csv");

            Action<Form> edit = form =>
            {
                Get<ToolStripMenuItem>(form, "copyTableMenuItem").PerformClick();
                Get<Button>(form, "ExportButton").PerformClick();
                Get<Button>(form, "OkButton").PerformClick();
            };
            using (new ConfigEditorDialogs(edit, ChooseFile(export)))
            {
                TableButton(child).PerformClick();
            }

            // The empty cell is written as an empty field, which gives "2," with a trailing comma.
            Assert.Equal(new[] { "Point,Tag", "1,A", "2," }, File.ReadAllLines(export));
        }

        [Fact]
        public void ATableWithoutColumnsTakesThemFromTheTemplate()
        {
            ConfigForm child = OpenPlant(1);
            AceCfgObjectField points = Node(child, "Channel1").FindField("Points");
            // Clearing the columns leaves a table that has no columns at all before the editor
            // opens.
            points.TableColumns.Clear();
            Select(child, "Channel1");

            // Two messages come before the editor, each answered OK. The editor itself is then
            // closed with its OkButton.
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(Press("OK"), Press("OK"), form => Get<Button>(form, "OkButton").PerformClick()))
            {
                TableButton(child).PerformClick();
                Assert.Contains("Added column Tag from template.", dialogs.Shown[1]);
            }

            // Both template columns are expected back, in template order.
            Assert.Equal(new[] { "Point", "Tag" }, points.TableColumns.Select(c => c.Name));
        }

        [Fact]
        public void CancelATableEdit()
        {
            ConfigForm child = OpenPlant(1);
            Select(child, "Channel1");

            Action<Form> edit = form =>
            {
                Get<Button>(form, "AppendButton").PerformClick();
                Get<DataGridView>(form, "DataGrid").Rows[0].Cells[1].Value = "A";
                // Cancelling after an edit asks for confirmation, and Yes discards the appended
                // row.
                Get<Button>(form, "ButtonCancel").PerformClick();
            };
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(edit, Press("Yes")))
            {
                TableButton(child).PerformClick();
                Assert.StartsWith("Close table without saving?", dialogs.Shown[1]);
            }

            Assert.Empty(Node(child, "Channel1").FindField("Points").TableColumns[0].Values);
            // No "*" in the title: the cancelled edit did not mark the configuration as modified.
            Assert.Equal("Plant", child.Text);
        }

        [Fact]
        public void TheTreeMenuOpensOnlyOverANode()
        {
            ConfigForm child = OpenPlant(1);
            ContextMenuStrip menu = Get<ContextMenuStrip>(child, "contextTreeMenu");
            // A right click near the tree's bottom edge, where no node lies, is passed to the
            // click handler before the menu is shown there.
            Call(child, "tvw_Click", null, new MouseEventArgs(MouseButtons.Right, 1, 5, child.tvw.Height - 5, 0));
            menu.Show(child.tvw, 5, child.tvw.Height - 5);
            // The menu is expected to stay hidden after being shown at a point with no node.
            Assert.False(menu.Visible);

            Rectangle bounds = child.tvw.Nodes[0].Bounds;
            Call(child, "tvw_Click", null, new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + 2, 0));
            menu.Show(child.tvw, bounds.X + 2, bounds.Y + 2);
            Assert.True(menu.Visible);
            // The System root is expected to offer no delete.
            Assert.False(Get<ToolStripMenuItem>(child, "deleteChildMenuItem").Enabled);
            // Closes the menu so that it does not stay open into the teardown.
            menu.Close();
        }

        [Fact]
        public void DeleteAnObject()
        {
            ConfigForm child = OpenPlant(2);
            Select(child, "Channel2");

            // Yes confirms the deletion prompt, which names the selected object.
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(Press("Yes")))
            {
                Handler(child, "deleteChildMenuItem_Click");
                Assert.Contains("delete the object [Channel2]", dialogs.Shown.Single());
            }

            Assert.Equal(new[] { "Channel1" }, Children(child.tvw.Nodes[0]));
            Assert.Null(Node(child, "Channel2"));
            Assert.Equal("Plant*", child.Text);
        }

        [Fact]
        public void CopyAndPasteAnObject()
        {
            ConfigForm child = OpenPlant(2);
            Select(child, "Channel1");
            // The description is set on the model, so the test can check that the paste copies
            // node data and not just the name.
            Node(child, "Channel1").Description = "copied";
            Handler(child, "copyNode");

            // A right click on the parent builds the context menu that offers the paste.
            TreeNode system = Select(child, "System");
            Rectangle bounds = system.Bounds;
            // The right click on System builds the context menu, which holds the paste item; it is
            // clicked without being shown.
            Call(child, "tvw_Click", child.tvw, new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + 2, 0));
            Get<ToolStripMenuItem>(child, "pasteNodeToolStripMenuItem").PerformClick();

            Assert.Equal(new[] { "Channel1", "Channel2", "Channel3" }, Children(child.tvw.Nodes[0]));
            AceCfgNode pasted = Node(child, "Channel3");
            // The paste takes the next free instance: with 1 and 2 in use it gets 3, and from that
            // the name Channel3 and CHAN03.DAT.
            Assert.Equal(3, pasted.Instance);
            Assert.Equal("CHAN03.DAT", pasted.DownloadFilename);
            Assert.Equal("copied", pasted.Description);
            Assert.Contains("Copied Channel1 >> System (new inst# 3)", child.changeLog);
        }

        /// <summary>
        /// Rename Node starts the tree's label edit; ending it raises AfterLabelEdit.
        /// </summary>
        private static void Rename(ConfigForm child, TreeNode node, string name)
        {
            // Renaming runs on the selected node, so the node is selected before the menu item is
            // clicked.
            child.tvw.SelectedNode = node;
            Get<ToolStripMenuItem>(child, "renameNodeToolStripMenuItem").PerformClick();
            All(child.tvw).OfType<TextBox>().Single().Text = name;
            // EndEdit(false) commits the label instead of cancelling it, and DoEvents lets the
            // AfterLabelEdit handling run.
            node.EndEdit(false);
            Application.DoEvents();
        }

        [Fact]
        public void RenameAnObject()
        {
            ConfigForm child = OpenPlant(2);
            TreeNode channel = Select(child, "Channel1");

            Rename(child, channel, "Pump");
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(Press("OK")))
            {
                // Channel2 is already used, so this rename is refused with a message and the label
                // stays Pump.
                Rename(child, channel, "Channel2");
                Assert.Contains("conficts with an existing object name", dialogs.Shown.Single());
            }

            Assert.Equal("Pump", channel.Text);
            Assert.Equal("Pump", Node(child, "Pump").Name);
            Assert.Null(Node(child, "Channel1"));
            // The model keeps the order of the children; only the first child's name changed.
            Assert.Equal(new[] { "Pump", "Channel2" }, child.configuration.Nodes.Children.Select(n => n.Name));
        }

        [Fact]
        public void MoveUpAndDownFromTheToolbar()
        {
            ConfigForm child = OpenPlant(3);
            Assert.Null(child.tvw.SelectedNode);
            // With nothing selected, moving up is expected to change nothing.
            Get<ToolStripButton>(main, "moveUpToolStripButton").PerformClick();
            Select(child, "Channel3");

            // Channel3 moves from index 2 to index 1, and both the tree and the model show 1, 3,
            // 2.
            Get<ToolStripButton>(main, "moveUpToolStripButton").PerformClick();
            Assert.Equal(new[] { "Channel1", "Channel3", "Channel2" }, Children(child.tvw.Nodes[0]));
            Assert.Equal(new[] { "Channel1", "Channel3", "Channel2" }, child.configuration.Nodes.Children.Select(n => n.Name));
            Assert.Equal("Channel3", child.tvw.SelectedNode.Text);

            Get<ToolStripButton>(main, "moveDownToolStripButton").PerformClick();
            // The first move down puts Channel3 back last. The second finds it already at the
            // bottom and leaves the order 1, 2, 3.
            Get<ToolStripButton>(main, "moveDownToolStripButton").PerformClick();
            Assert.Equal(new[] { "Channel1", "Channel2", "Channel3" }, child.configuration.Nodes.Children.Select(n => n.Name));
            Assert.Equal(new[] { "Channel1", "Channel2", "Channel3" }, Children(child.tvw.Nodes[0]));
            Assert.Contains("Moved object down (Channel3)", child.changeLog);
        }

        [Fact]
        public void ExpandAndCollapseAllAndABranch()
        {
            ConfigForm child = OpenPlant(1);
            TreeNode system = child.tvw.Nodes[0];

            // The toolbar buttons act on the active child's whole tree.
            Get<ToolStripButton>(main, "collapseAllToolStripButton").PerformClick();
            Assert.False(system.IsExpanded);
            Get<ToolStripButton>(main, "expandAllToolStripButton").PerformClick();
            Assert.True(system.IsExpanded);

            Select(child, "System");
            // The branch handlers act on the selected node only, here System.
            Handler(child, "collpaseBranch");
            Assert.False(system.IsExpanded);
            Handler(child, "expandBranch");
            Assert.True(system.IsExpanded);
        }

        [Fact]
        public void SaveSaveAsAndRecentFiles()
        {
            // Called directly with the template's path, which skips the file dialog of the New
            // menu item.
            Call(main, "NewConfiguration", Path.Combine(data, "TMP", "Default.xml"));
            ConfigForm child = (ConfigForm)main.ActiveMdiChild;
            string first = Path.Combine(data, "CFG", "First.xml");
            string second = Path.Combine(data, "CFG", "Second.xml");

            using (new ConfigEditorDialogs(ChooseFile(first)))
            {
                // A new file has no path yet, so Save asks for one through a file dialog.
                Get<ToolStripButton>(main, "saveToolStripButton").PerformClick();
            }
            using (new ConfigEditorDialogs(ChooseFile(second)))
            {
                Handler(child, "saveAsItem_Click");
            }

            // Each saved file carries its own file name as Name, First and then Second.
            Assert.Equal("First", NameIn(first));
            Assert.Equal("Second", NameIn(second));
            Assert.Equal("Second", child.Text);
            // The newest save comes first in the recent files list.
            Assert.Equal(new[] { second, first }, new ApplicationSettings().RecentFiles);
            ToolStripMenuItem recent = Get<ToolStripMenuItem>(main, "recentFilesMenuItem");
            // Menu captions are numbered from 1, with "&" making the number the item's access key.
            Assert.Equal(new[] { "&1 " + second, "&2 " + first }, recent.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));

            // First is not open, so clicking it opens a second child, and it then moves to the
            // front of the list.
            recent.DropDownItems[1].PerformClick();
            Assert.Equal(2, main.MdiChildren.Length);
            Assert.Equal("First", main.ActiveMdiChild.Text);
            Assert.Equal(new[] { first, second }, new ApplicationSettings().RecentFiles);
        }

        [Theory]
        [InlineData("Cancel", true)]
        [InlineData("No", false)]
        public void ExitRunsTheSavePromptOfAModifiedChild(string answer, bool staysOpen)
        {
            ConfigForm child = OpenPlant(1);
            Select(child, "System");
            // Typing a description marks the child as modified, so closing it raises the save
            // prompt.
            Get<TextBox>(child, "TextBoxDescription").Text = "changed";

            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(Press(answer)))
            {
                // Exit closes the children, and DoEvents lets the close and the prompt's answer
                // finish.
                Get<ToolStripMenuItem>(main, "exitMenuItem").PerformClick();
                Application.DoEvents();
                Assert.StartsWith("ACE Configuration: Save changes to: Plant", dialogs.Shown.Single());
            }

            // Cancel keeps the whole window and the child; No closes both without saving.
            Assert.Equal(staysOpen, main.Visible);
            Assert.Equal(staysOpen, main.MdiChildren.Contains(child));
        }

        [Fact]
        public void AFailedSaveKeepsTheWindowOpen()
        {
            ConfigForm child = OpenPlant(1);
            Select(child, "System");
            Get<TextBox>(child, "TextBoxDescription").Text = "changed";
            // Putting a folder at the configuration file's path makes the save fail.
            File.Delete(child.localConfigurationPath);
            Directory.CreateDirectory(child.localConfigurationPath);

            // Yes chooses to save on close, and OK answers the failure message that follows.
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(Press("Yes"), Press("OK")))
            {
                Handler(child, "closeItem_Click");
                Application.DoEvents();
                Assert.StartsWith("ACE - Failed to save", dialogs.Shown.Last());
            }

            // The failed save is expected to keep the child open, so the change is not lost.
            Assert.Contains(child, main.MdiChildren);
        }

        [Fact]
        public void RecentFilesKeepEightAndDropAMissingFile()
        {
            // Ten entries are added, 0 to 9; adding 5 again moves it to the front instead of
            // adding a second copy.
            for (int i = 0; i < 10; i++)
            {
                main.updateMRUList(Path.Combine(data, "CFG", i + ".xml"));
            }
            main.updateMRUList(Path.Combine(data, "CFG", "5.xml"));
            List<string> recentFiles = new ApplicationSettings().RecentFiles;
            // Only eight entries are kept: 5 first, then the newest others, with 1 and 0 dropped.
            Assert.Equal(new[] { "5", "9", "8", "7", "6", "4", "3", "2" }, recentFiles.Select(Path.GetFileNameWithoutExtension));

            ToolStripMenuItem recent = Get<ToolStripMenuItem>(main, "recentFilesMenuItem");
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(Press("OK")))
            {
                // None of the listed files exist, so opening 5.xml shows a message and removes the
                // entry, leaving 7 and opening no child.
                recent.DropDownItems[0].PerformClick();
                Assert.Contains("no longer exists", dialogs.Shown.Single());
            }
            Assert.Equal(7, recent.DropDownItems.Count);
            Assert.Empty(main.MdiChildren);
        }

        [Fact]
        public void ShowTheChangeLog()
        {
            ConfigForm child = OpenPlant(1);
            Rename(child, Select(child, "Channel1"), "Pump");
            string log = null;

            // The change log dialog holds a single text box, which is read before OK closes it.
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs(f => { log = All(f).OfType<TextBox>().Single().Text; Press("OK")(f); }))
            {
                Get<ToolStripMenuItem>(child, "showChangeLogItem").PerformClick();
                Assert.StartsWith("Change Log (Plant)", dialogs.Shown.Single());
            }
            Assert.Contains("Configuration: Plant", log);
            Assert.Contains("Changed object name from Channel1 to Pump", log);
        }

        [Fact]
        public void ImportALegacyConfiguration()
        {
            string legacy = TestEnvironment.NewFolder();
            // The legacy configuration lives in Configs/PUMP1.CFG, with its template and its
            // object data beside it in files whose names are wrapped in @@.
            string folder = Path.Combine(legacy, "Configs", "PUMP1.CFG");
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "PUMP1.CFG"), new[] { "[Configuration]", "Name=PUMP1", "OriginalTDFFile=Default.tdf" });
            File.WriteAllLines(Path.Combine(folder, "@@Default.tdf@@"), new[] { "[Template]", "UFF=YES", "UFFName=PUMP.UFF", "Object0000=System",
                "[System]", "ODFFile=System.odf", "DownFile=SYSTEM.DAT" });
            File.WriteAllLines(Path.Combine(folder, "@@SYSTEM.DAT@@"), new[] { "[Object]", "Property0000=SiteName",
                "[SiteName]", "DataType=STRING", "MaxChars=33", "Value=PUMPHOUSE" });
            // A copy of the default template is placed in TMP under the name DEFAULT.xml.
            File.Copy(DefaultTemplate, Path.Combine(data, "TMP", "DEFAULT.xml"));

            // Imports the listed names from the legacy root folder. The result is written to CFG
            // and opened as the active child.
            Call(main, "ImportLegacyConfigurations", legacy, new List<string> { "PUMP1" });

            Assert.True(File.Exists(Path.Combine(data, "CFG", "PUMP1.xml")));
            ConfigForm child = (ConfigForm)main.ActiveMdiChild;
            Assert.Equal("PUMP1", child.Text);
            // SiteName takes its value from the legacy SYSTEM.DAT, and the UFF file name comes
            // from the legacy template's UFFName.
            Assert.Equal("PUMPHOUSE", Node(child, "System").FindField("SiteName").Value);
            Assert.Equal("PUMP.UFF", child.configuration.Properties.UffFileName);
        }

        [Fact]
        public void AceSettings()
        {
            ConfigForm child = OpenPlant(1);
            string storage = TestEnvironment.NewFolder();
            int shownIconSize = 0;
            // Records the icon size the dialog shows first, changes the settings, and presses OK.
            Action<Form> answer = form =>
            {
                SettingsDialog dialog = (SettingsDialog)form;
                shownIconSize = dialog.IconSize;
                dialog.IconSize = 32;
                dialog.AllowMinorErrors = true;
                dialog.OpenChildMaximized = true;
                dialog.LocalStorageLocation = storage;
                Press("OK")(form);
            };

            using (new ConfigEditorDialogs(answer))
            {
                Get<ToolStripMenuItem>(main, "settingsMenuItem").PerformClick();
            }

            // The dialog shows 16, which is the icon size the reset settings in Start wrote.
            Assert.Equal(16, shownIconSize);
            ApplicationSettings settings = new ApplicationSettings();
            Assert.Equal(32, settings.IconSize);
            Assert.True(settings.AllowMinorErrors);
            Assert.True(settings.OpenChildMaximized);
            Assert.Equal(storage, settings.LocalStorageLocation);
            // A new storage location moves the data folder to its ACE subfolder and creates TMP
            // there.
            Assert.Equal(Path.Combine(storage, "ACE"), Get<string>(main, "aceDataFolder"));
            Assert.True(Directory.Exists(Path.Combine(storage, "ACE", "TMP")));
            ImageList images = Get<ImageList>(main, "imageList");
            Assert.Equal(new Size(32, 32), images.ImageSize);
            Assert.True(images.Images.ContainsKey("GENERIC.ICO"));
            // The already open child takes the new settings too: the test expects tree items 42
            // high and soft errors allowed.
            Assert.Equal(42, child.tvw.ItemHeight);
            Assert.True(child.AllowSoftError);
        }

        [Fact]
        public void DownloadXmlFromDeviceBringsTheChangedFilesBack()
        {
            // EnsureDevice prepares the device side before the child opens, and OnDevice gives the
            // paths of the files held there.
            DeviceStandIns.EnsureDevice();
            ConfigForm child = OpenPlant(1);
            File.WriteAllText(DeviceStandIns.OnDevice("Plant.xml"), "<Configuration changed=\"1\" />");
            File.WriteAllText(DeviceStandIns.OnDevice("Default.xml"), "<Template changed=\"1\" />");
            string status = null;

            ToolStripMenuItem item = Get<ToolStripMenuItem>(child, "downloadXMLFromDeviceToolStripMenuItem");
            // The download item must be available to the child before it is clicked.
            Assert.True(item.Available);
            // The dialog is filled with the host, port, user and password, then its UploadButton
            // is pressed; Drive returns the status text.
            using (new ConfigEditorDialogs(form => status = DeviceStandIns.Drive(form, DeviceStandIns.Host, DeviceStandIns.Port, DeviceStandIns.User, DeviceStandIns.Password, "UploadButton")))
            {
                item.PerformClick();
            }

            Assert.Equal("Downloaded Plant.xml and Default.xml", status);
            // Both local files are expected to hold exactly the changed contents written on the
            // device side.
            Assert.Equal("<Configuration changed=\"1\" />", File.ReadAllText(child.localConfigurationPath));
            Assert.Equal("<Template changed=\"1\" />", File.ReadAllText(child.localTemplatePath));
        }
    }
}
