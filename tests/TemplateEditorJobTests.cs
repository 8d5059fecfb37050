/*
 * Exercises each Template Editor job by calling MainForm's own menu and tree handlers, answering
 * any modal windows they open, and then checking the tree, the template behind it, the form's
 * fields and the files on disk. Most tests start from a form with the default template, whose
 * System type has the one child Channel. Edits that change the template must set IsFileModified,
 * and refused or cancelled ones must leave it and the template as they were. Some tests write
 * shared state (the images folder, saved settings), and the settings test puts it back itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvvoNia;
using Ionic.Zip;
using TemplateEditor;
using Xunit;
using static ACE.Tests.TemplateEditorKit;

namespace ACE.Tests
{
    /// <summary>
    /// One test per job of the Template Editor, each through MainForm's own handlers.
    /// </summary>
    public class TemplateEditorJobTests
    {
        /// <summary>
        /// Both icons go in a zip, one at the top and one in a subfolder with a different case. The
        /// tests later expect them under the keys "GENERIC.ICO" and "VALVE.ICO".
        /// </summary>
        private static string IconZip()
        {
            string zipPath = Path.Combine(TestEnvironment.NewFolder(), "icons.zip");
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("icons/generic.ico", IconBytes());
                zip.AddEntry("icons/sub/VALVE.ICO", IconBytes());
                zip.Save(zipPath);
            }
            return zipPath;
        }

        /// <summary>
        /// Walks the tree by slash-separated node texts, starting at the first root. The first
        /// segment only names that root and is skipped. For example, "System/Channel" returns the
        /// Channel node under the root. First throws when a segment is missing.
        /// </summary>
        private static TreeNode Node(MainForm form, string path)
        {
            TreeView tvw = Get<TreeView>(form, "tvw");
            TreeNode node = tvw.Nodes[0];
            foreach (string name in path.Split('/').Skip(1))
            {
                node = node.Nodes.Cast<TreeNode>().First(n => n.Text == name);
            }
            return node;
        }

        private static AceTemplate Template(MainForm form)
        {
            return Get<AceTemplate>(form, "template");
        }

        [Fact]
        public void Start_WithoutIcons_AsksForAnArchiveAndLoadsItsIcons()
        {
            // With no images folder, the constructor has no icons, so it asks for an archive. The
            // test answers with the icon zip and then presses OK on the message that follows.
            if (Directory.Exists(ImagesFolder))
            {
                Directory.Delete(ImagesFolder, true);
            }
            MainForm form;
            using (new TemplateEditorModals(PickFile(IconZip()), Press(DialogResult.OK)))
            {
                form = new MainForm(new[] { "1.0" });
            }
            using (form)
            {
                ImageList images = Get<ImageList>(form, "imageList");
                Assert.True(images.Images.ContainsKey("GENERIC.ICO"));
                Assert.True(images.Images.ContainsKey("VALVE.ICO"));
                string data = Get<string>(form, "AceDataFolder");
                // Starting up must also create the CFG and TMP folders inside the data folder.
                Assert.True(Directory.Exists(Path.Combine(data, "CFG")) && Directory.Exists(Path.Combine(data, "TMP")));
            }
        }

        [Fact]
        public void Open_ReadsATemplateFromTheDataFolder()
        {
            using (MainForm form = NewForm())
            {
                // The file goes into the data folder's TMP folder, and its name without the
                // extension ("Site") becomes the file name and the window title.
                string file = Path.Combine(Get<string>(form, "AceDataFolder"), "TMP", "Site.xml");
                File.Copy(DefaultTemplate, file, true);
                using (new TemplateEditorModals(PickFile(file)))
                {
                    Call(form, "openMenuItem_Click", null, EventArgs.Empty);
                }
                Assert.Equal("Channel", Node(form, "System/Channel").Text);
                Assert.Equal("Site", Get<RepositoryFileInfo>(form, "fileInfo").FileName);
                Assert.Equal("ACE Template Editor - Site", form.Text);
                Assert.True(Get<ToolStripMenuItem>(form, "templatePropertiesToolStripMenuItem").Enabled);
            }
        }

        [Fact]
        public void Open_AFileThatCannotBeReadKeepsTheOpenTemplate()
        {
            using (MainForm form = FormWithDefault())
            {
                AceTemplate before = Template(form);
                string file = Path.Combine(Get<string>(form, "AceDataFolder"), "TMP", "Broken.xml");
                // Removing the closing Template tag makes the XML unreadable. The error message is
                // answered with OK.
                File.WriteAllText(file, File.ReadAllText(DefaultTemplate).Replace("</Template>", ""));
                using (new TemplateEditorModals(PickFile(file), Press(DialogResult.OK)))
                {
                    Call(form, "openMenuItem_Click", null, EventArgs.Empty);
                }
                // The same template object, not just an equal one, must still be loaded, along
                // with the previous file name.
                Assert.Same(before, Template(form));
                Assert.Equal("Default", Get<RepositoryFileInfo>(form, "fileInfo").FileName);
            }
        }

        [Fact]
        public void Close_AFailedSaveKeepsTheFormOpen()
        {
            using (MainForm form = FormWithDefault())
            {
                // A folder named Site.xml stands where the file would be written, so saving to
                // that path fails.
                string folder = Path.Combine(TestEnvironment.NewFolder(), "Site.xml");
                Directory.CreateDirectory(folder);
                Set(form, "localFilePath", folder);
                Set(form, "IsFileModified", true);
                // The answers are Yes to saving before closing, then OK to the failure message.
                // The form must stay open and still count as modified.
                using (new TemplateEditorModals(Press(DialogResult.Yes), Press(DialogResult.OK)))
                {
                    form.Close();
                }
                Assert.False(form.IsDisposed);
                Assert.True(Get<bool>(form, "IsFileModified"));
                // The flag is cleared before the using block disposes the form.
                Set(form, "IsFileModified", false);
            }
        }

        [Fact]
        public void SaveAsThenSave_WritesTheTemplateUnderTheNewName()
        {
            using (MainForm form = FormWithDefault())
            {
                string file = Path.Combine(TestEnvironment.NewFolder(), "Copy.xml");
                using (new TemplateEditorModals(PickFile(file)))
                {
                    // Save As takes the template name from the chosen file name, so the saved
                    // template is named "Copy".
                    Call(form, "saveAsMenuItem_Click", null, EventArgs.Empty);
                }
                AceTemplate saved = new AceTemplate();
                saved.ParseFromXml(file);
                Assert.Equal("Copy", saved.Name);
                Assert.Equal(2, saved.NodeList.Count);

                Template(form).DefaultProperties.Description = "Changed";
                Set(form, "IsFileModified", true);
                // A plain Save must write to the Save As path without asking, so the change
                // appears in Copy.xml.
                Call(form, "saveMenuItem_Click", null, EventArgs.Empty);
                saved = new AceTemplate();
                saved.ParseFromXml(file);
                Assert.Equal("Changed", saved.DefaultProperties.Description);
                Assert.Equal("ACE Template Editor - Copy", form.Text);
            }
        }

        [Fact]
        public void OpenDefaultTemplate_ShowsSystemWithChannel()
        {
            using (MainForm form = FormWithDefault())
            {
                // The default template has one root in the tree; Points has two columns and Mode's
                // option "2" is "Automatic".
                Assert.Equal(1, Get<TreeView>(form, "tvw").Nodes.Count);
                Assert.Equal("Channel", Node(form, "System/Channel").Text);
                AceFieldDefinition points = Template(form).FindNodeOfType("Channel").FindFieldOfType("Points");
                Assert.Equal(2, points.TableDefinition.Count);
                Assert.Equal("Automatic", Template(form).FindNodeOfType("System").FindFieldOfType("Mode").Options["2"]);
            }
        }

        [Fact]
        public void OpenDefaultTemplate_AsksToSaveUnsavedEdits()
        {
            using (MainForm form = FormWithDefault())
            {
                Set(form, "IsFileModified", true);
                // Cancelling the save prompt must abandon installing the default, so the unsaved
                // state remains.
                using (new TemplateEditorModals(dialog =>
                {
                    Assert.EndsWith("MessageBoxForm", dialog.GetType().Name);
                    dialog.DialogResult = DialogResult.Cancel;
                }))
                {
                    Call(form, "installDefaultMenuItem_Click", null, EventArgs.Empty);
                }
                Assert.True(Get<bool>(form, "IsFileModified"));
                Set(form, "IsFileModified", false);
            }
        }

        [Fact]
        public void ImportLegacyTemplate_BuildsTheTemplateFromTheChosenConfiguration()
        {
            string legacy = LegacyFolder();
            using (MainForm form = NewForm())
            {
                // The chooser is pointed at the legacy folder and given the DEMO configuration.
                // From it, the form builds a template named BASE with MAIN as its root.
                using (new TemplateEditorModals(dialog =>
                {
                    ConfigChooser chooser = (ConfigChooser)dialog;
                    chooser.AceHomeFolder = legacy;
                    Get<ListBox>(chooser, "configListBox").SelectedItem = "DEMO";
                    chooser.DialogResult = DialogResult.OK;
                }))
                {
                    Call(form, "importLegacyMenuItem_Click", null, EventArgs.Empty);
                }
                Assert.Equal("MAIN", Node(form, "MAIN").Text);
                Assert.Equal("BASE", Template(form).Name);
                // The imported template gets a path in the data folder's TMP folder but is not
                // saved yet, so it counts as modified.
                Assert.Equal(Path.Combine(Get<string>(form, "AceDataFolder"), "TMP", "BASE.xml"), Get<string>(form, "localFilePath"));
                Assert.True(Get<bool>(form, "IsFileModified"));
                // The chosen legacy folder is kept in the settings.
                Assert.Equal(legacy, Get<TemplateSettings>(form, "settings").AceLegacyFolder);
            }
        }

        /// <summary>
        /// Three ways to add under Channel: pick the existing Spare, type the new name Sensor, or
        /// choose PUMP.ODF from the legacy folder, which also brings the PUMPX.ICO image.
        /// </summary>
        [Theory]
        [InlineData("existing", "Spare")]
        [InlineData("new", "Sensor")]
        [InlineData("legacy", "PUMP")]
        public void AddChildObject_AddsTheChosenTypeUnderTheNode(string kind, string expected)
        {
            string legacy = LegacyFolder();
            using (MainForm form = FormWithDefault())
            {
                Get<TemplateSettings>(form, "settings").AceLegacyFolder = legacy;
                Template(form).AddChildToTree(new AceNodeType("Spare"));
                // The context node decides where the add-child handler puts the new object.
                Set(form, "contextTreeNode", Node(form, "System/Channel"));
                using (new TemplateEditorModals(dialog =>
                {
                    if (kind == "existing")
                    {
                        Get<ListView>(dialog, "existingListView").Items.Cast<ListViewItem>().First(item => item.Text == expected).Selected = true;
                    }
                    else if (kind == "new")
                    {
                        Get<TextBox>(dialog, "newNameTextBox").Text = expected;
                    }
                    else
                    {
                        Get<ListBox>(dialog, "odfListBox").SelectedItem = "PUMP.ODF";
                    }
                    Ok(dialog);
                }))
                {
                    Call(form, "addChildMenuItem_Click", null, EventArgs.Empty);
                }
                Assert.Equal(expected, Node(form, "System/Channel/" + expected).Text);
                Assert.Contains(expected, Template(form).FindNodeOfType("Channel").Children);
                Assert.NotNull(Template(form).FindNodeOfType(expected));
                Assert.True(Get<bool>(form, "IsFileModified"));
                Assert.True(kind != "legacy" || Get<ImageList>(form, "imageList").Images.ContainsKey("PUMPX.ICO"));
            }
        }

        /// <summary>
        /// Renaming Channel keeps System as the root, with Line as its child. Renaming System makes
        /// Plant the root, still with Channel as its child. Either way the template keeps two
        /// types, so the rename moves the type rather than adding one.
        /// </summary>
        [Theory]
        [InlineData("System/Channel", "Line", "System")]
        [InlineData("System", "Plant", "Plant")]
        public void EditProperties_RenamesTheObjectEverywhere(string path, string newName, string root)
        {
            using (MainForm form = FormWithDefault())
            {
                TreeNode node = Node(form, path);
                Set(form, "contextTreeNode", node);
                using (new TemplateEditorModals(dialog =>
                {
                    Get<TextBox>(dialog, "nameTextBox").Text = newName;
                    Get<TextBox>(dialog, "helpTextBox").Text = "Edited";
                    Ok(dialog);
                }))
                {
                    Call(form, "editFieldsMenuItem_Click", null, EventArgs.Empty);
                }
                AceTemplate template = Template(form);
                Assert.Equal(newName, node.Text);
                Assert.Equal("Edited", template.FindNodeOfType(newName).HelpText);
                Assert.Equal(2, template.NodeList.Count);
                Assert.Equal(root, template.RootNodeType);
                Assert.Equal(newName == "Line" ? "Line" : "Channel", template.FindNodeOfType(root).Children.Single());
            }
        }

        [Fact]
        public void Delete_RemovesTheObjectFromTreeAndParent()
        {
            using (MainForm form = FormWithDefault())
            {
                Set(form, "contextTreeNode", Node(form, "System/Channel"));
                // The delete confirmation is answered Yes. Channel must then be gone from System
                // in both the tree and the template.
                using (new TemplateEditorModals(Press(DialogResult.Yes)))
                {
                    Call(form, "deleteMenuItem_Click", null, EventArgs.Empty);
                }
                Assert.Equal(0, Node(form, "System").Nodes.Count);
                Assert.Empty(Template(form).FindNodeOfType("System").Children);
                Assert.True(Get<bool>(form, "IsFileModified"));
            }
        }

        [Theory]
        [InlineData("System/Channel", "Line", "System")]
        [InlineData("System", "Plant", "Plant")]
        public void RenameInTree_RenamesTheType(string path, string newName, string root)
        {
            using (MainForm form = FormWithDefault())
            {
                TreeNode node = Node(form, path);
                Set(form, "contextTreeNode", node);
                // The label edit is passed straight to the handler. It must rename the type in the
                // template, update the root and parent references, and mark the file modified.
                Call(form, "tvw_AfterLabelEdit", null, new NodeLabelEditEventArgs(node, newName));
                AceTemplate template = Template(form);
                Assert.NotNull(template.FindNodeOfType(newName));
                Assert.Equal(root, template.RootNodeType);
                Assert.Equal(newName == "Line" ? "Line" : "Channel", template.FindNodeOfType(root).Children.Single());
                Assert.True(Get<bool>(form, "IsFileModified"));
            }
        }

        [Fact]
        public void RenameInTree_RefusesANameAnotherTypeHas()
        {
            using (MainForm form = FormWithDefault())
            {
                TreeNode node = Node(form, "System/Channel");
                Set(form, "contextTreeNode", node);
                node.BeginEdit();
                // "system" clashes with System with case ignored. The refusal message is answered
                // with OK, the edit must be cancelled, and the type names and modified flag stay
                // unchanged.
                NodeLabelEditEventArgs edit = new NodeLabelEditEventArgs(node, "system");
                using (new TemplateEditorModals(Press(DialogResult.OK)))
                {
                    Call(form, "tvw_AfterLabelEdit", null, edit);
                }
                Assert.True(edit.CancelEdit);
                Assert.Equal(new[] { "Channel", "System" }, Template(form).NodeList.Keys.OrderBy(k => k));
                Assert.False(Get<bool>(form, "IsFileModified"));
            }
        }

        [Fact]
        public void ContextMenu_OpensOnlyOverANode()
        {
            using (MainForm form = FormWithDefault())
            {
                TreeView tvw = Get<TreeView>(form, "tvw");
                ContextMenuStrip menu = Get<ContextMenuStrip>(form, "contextMenuStrip1");
                // A right click near the bottom of the tree hits no node, so the menu shown there
                // must stay closed.
                Call(form, "tvw_Click", null, new MouseEventArgs(MouseButtons.Right, 1, 5, tvw.Height - 5, 0));
                menu.Show(tvw, 5, tvw.Height - 5);
                Assert.False(menu.Visible);

                // A click inside the System node's bounds must let the menu open.
                System.Drawing.Rectangle bounds = Node(form, "System").Bounds;
                Call(form, "tvw_Click", null, new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + 2, 0));
                menu.Show(tvw, bounds.X + 2, bounds.Y + 2);
                Assert.True(menu.Visible);
                menu.Close();
            }
        }

        [Fact]
        public void TemplateProperties_ChangesTheDefaultProperties()
        {
            using (MainForm form = FormWithDefault())
            {
                using (new TemplateEditorModals(dialog =>
                {
                    // Only the UFF file name changes, and it must end up in the template's
                    // DefaultProperties.
                    Get<TextBox>(dialog, "uffNameTextBox").Text = "PLANT.UFF";
                    Ok(dialog);
                }))
                {
                    Call(form, "templatePropertiesToolStripMenuItem_Click", null, EventArgs.Empty);
                }
                Assert.Equal("PLANT.UFF", Template(form).DefaultProperties.UffFileName);
                Assert.True(Get<bool>(form, "IsFileModified"));
            }
        }

        [Fact]
        public void ImportIconLibrary_ExtractsTheArchiveAndTheTreeTakesItsIcons()
        {
            using (MainForm form = FormWithDefault())
            {
                // Channel is given VALVE.ICO before the import. Afterwards it must show that
                // image, while System shows GENERIC.ICO.
                Template(form).FindNodeOfType("Channel").IconFileName = "VALVE.ICO";
                using (new TemplateEditorModals(PickFile(IconZip()), Press(DialogResult.OK)))
                {
                    Call(form, "iconLibraryMenuItem_Click", null, EventArgs.Empty);
                }
                Assert.True(File.Exists(Path.Combine(ImagesFolder, "VALVE.ICO")));
                ImageList images = Get<ImageList>(form, "imageList");
                Assert.Equal(new[] { images.Images.IndexOfKey("GENERIC.ICO"), images.Images.IndexOfKey("VALVE.ICO") }, new[] { Node(form, "System").ImageIndex, Node(form, "System/Channel").ImageIndex });
            }
        }

        [Fact]
        public void ApplicationSettings_MovesTheLocalStorage()
        {
            string folder = TestEnvironment.NewFolder();
            using (MainForm form = NewForm())
            {
                // The location is saved for later TemplateSettings instances, so the previous
                // value is restored in finally for the other tests.
                string before = Get<TemplateSettings>(form, "settings").LocalStorageLocation;
                try
                {
                    using (new TemplateEditorModals(PickFolder(folder)))
                    {
                        Call(form, "settingsMenuItem_Click", null, EventArgs.Empty);
                    }
                    // A new TemplateSettings reads the saved value, which shows the location was
                    // persisted, not just held by the form.
                    Assert.Equal(folder, new TemplateSettings().LocalStorageLocation);
                    // The data folder becomes an ACE folder inside the chosen location, with its
                    // TMP folder created.
                    Assert.Equal(Path.Combine(folder, "ACE"), Get<string>(form, "AceDataFolder"));
                    Assert.True(Directory.Exists(Path.Combine(folder, "ACE", "TMP")));
                }
                finally
                {
                    TemplateSettings settings = new TemplateSettings();
                    settings.LocalStorageLocation = before;
                    settings.Save();
                }
            }
        }

        [Fact]
        public void About_ShowsTheVersion()
        {
            string text = null;
            using (MainForm form = NewForm())
            using (new TemplateEditorModals(dialog =>
            {
                // The label text is read inside the handler, while the About dialog is still open.
                text = Get<Label>(dialog, "versionLabel").Text;
                dialog.DialogResult = DialogResult.OK;
            }))
            {
                Call(form, "aboutToolStripMenuItem_Click", null, EventArgs.Empty);
            }
            Assert.Equal("Version 1.0", text);
        }

        [Fact]
        public void ExpandAndCollapseAll_OpenAndCloseEveryNode()
        {
            using (MainForm form = FormWithDefault())
            {
                // Both handlers are called with event-handler arguments; the default template's
                // System node must open and then close.
                Call(form, "expandAll", null, EventArgs.Empty);
                Assert.True(Node(form, "System").IsExpanded);
                Call(form, "collapseAll", null, EventArgs.Empty);
                Assert.False(Node(form, "System").IsExpanded);
            }
        }
    }
}
