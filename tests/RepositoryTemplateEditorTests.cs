/*
 * Drives the Template Editor's repository work end to end through MainForm's menu handlers, each
 * test on its own UI thread with a new form. The form connects through its repository menu,
 * answering the address prompt and the account dialog, and then opens a template picked from the
 * server's list. Downloads land in the TMP folder under the form's AceDataFolder. Server state
 * (version, state, owner, description, bytes) and the form's title, tree and menu string are
 * checked after each handler; unlike the Configuration Editor, undoing a check out clears the open
 * template and keeps the window.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using EvvoNia;
using TemplateEditor;
using Xunit;
using static ACE.Tests.RepositoryUi;

namespace ACE.Tests
{
    /// <summary>
    /// The Template Editor's repository jobs, through MainForm's menu handlers, against the
    /// stand-in. Menus() gives check out, check in, undo, override, history, save.
    /// </summary>
    [Collection("Repository")]
    public class RepositoryTemplateEditorTests
    {
        private const RepositoryFileType TMP = RepositoryFileType.TMP;
        private readonly RepositoryServerFixture server;
        private MainForm form;

        public RepositoryTemplateEditorTests(RepositoryServerFixture server)
        {
            this.server = server;
            // Without an icon (*.ico, matched by case) in its Images folder MainForm asks for an
            // icon archive.
            string images = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE", "Images");
            Directory.CreateDirectory(images);
            using (Bitmap icon = new Bitmap(32, 32))
            {
                // PNG data saved under an .ico name; the file's presence and name are what keep
                // MainForm from prompting.
                icon.Save(Path.Combine(images, "generic.ico"), ImageFormat.Png);
            }
        }

        /// <summary>
        /// The steps run on a UI thread of their own with a new MainForm.
        /// </summary>
        private void Run(Action steps)
        {
            OnUiThread(() =>
            {
                // The version array is passed as it stands.
                Drive(() => form = new MainForm(new[] { "1.0" }));
                form.Show();
                Application.DoEvents();
                try
                {
                    steps();
                }
                finally
                {
                    form.Dispose();
                }
            });
        }

        private void Connect(string user = "alice")
        {
            // Input answers the address prompt and Account answers the account dialog as the given
            // user.
            Drive(() => Click(form, "repositoryMenuItem_Click"), Input("localhost"), Account(user));
        }

        private void OpenOnline(string name)
        {
            Connect();
            // Select picks the named template from the repository's file list.
            Drive(() => Click(form, "openMenuItem_Click"), Select(name));
        }

        private RepositoryFileInfo Current(string name)
        {
            return server.Client.GetRepositoryCurrentFileVersion(name, TMP);
        }

        [Fact]
        public void ConnectAddsAUserAndKeepsTheAccount()
        {
            Run(() =>
            {
                // The account dialog adds a new user with a description and contact, which becomes
                // the selected user before OK.
                Drive(() => Click(form, "repositoryMenuItem_Click"), Input("localhost"), dialog =>
                {
                    Field<TextBox>(dialog, "textBoxName").Text = "carol";
                    Field<TextBox>(dialog, "textBoxDescription").Text = "Editor";
                    Field<TextBox>(dialog, "textBoxContact").Text = "carol@localhost";
                    Field<Button>(dialog, "buttonAdd").PerformClick();
                    Assert.Equal("carol", Field<ListBox>(dialog, "listBoxUsers").SelectedItem);
                    Field<Button>(dialog, "buttonOK").PerformClick();
                });

                Assert.Equal("carol", Field<string>(form, "repositoryUserAccount"));
                Assert.Equal("Editor", server.Client.GetRepositoryUserDetails("carol").Description);
                // Fresh TemplateSettings instances show that the address and user name were saved,
                // not only held in memory.
                Assert.Equal(new[] { "localhost", "carol" }, new[] { new TemplateSettings().RepositoryAddress, new TemplateSettings().RepositoryUserName });
                Assert.True(Field<ToolStripMenuItem>(form, "repositoryToolStripMenuItem").Available);
                // The menu text is refreshed when its drop-down opens; while connected it offers
                // Work Offline.
                Click(form, "repositoryToolStripMenuItem_DropDownOpening");
                Assert.Equal("Work Offline", Field<ToolStripMenuItem>(form, "repositoryMenuItem").Text);
            });
        }

        [Fact]
        public void SaveAsStoresANewTemplateInChunks()
        {
            Run(() =>
            {
                string local = Path.Combine(TestEnvironment.NewFolder(), "Default.xml");
                File.WriteAllBytes(local, RepositoryServerFixture.Template("Default"));
                // Installing the default template from a picked file gives the form an open
                // template to save.
                Drive(() => Click(form, "installDefaultMenuItem_Click"), PickFile(local));
                Connect();

                Drive(() => Click(form, "saveAsMenuItem_Click"), Input("TeSaved"));

                RepositoryFileInfo current = Current("TeSaved");
                Assert.Equal(new object[] { 1, RepositoryFileState.LOCKED, "alice" }, new object[] { current.Version, current.RepositoryState, current.UserName });
                byte[] saved = File.ReadAllBytes(Path.Combine(Field<string>(form, "AceDataFolder"), "TMP", "TeSaved.xml"));
                // The size floor makes sure the byte comparison covers a file of more than 2048
                // bytes.
                Assert.True(saved.Length > 2048);
                Assert.Equal(saved, server.Get(TMP, "TeSaved"));
                Assert.Equal("ACE Template Editor - TeSaved", form.Text);
                Assert.Equal("011011", Menus(form, "saveMenuItem"));
            });
        }

        [Fact]
        public void OpenDownloadsTheTemplateReadOnly()
        {
            Run(() =>
            {
                server.Put(TMP, "TeOpen", RepositoryServerFixture.Template("TeOpen"), "bob");

                OpenOnline("TeOpen");

                Assert.True(File.Exists(Path.Combine(Field<string>(form, "AceDataFolder"), "TMP", "TeOpen.xml")));
                Assert.Equal("System", Field<TreeView>(form, "tvw").Nodes[0].Text);
                Assert.Equal("ACE Template Editor - TeOpen - READ-ONLY", form.Text);
                Assert.Equal("100010", Menus(form, "saveMenuItem"));
            });
        }

        [Fact]
        public void OpenThatFailsToDownloadKeepsTheOpenTemplate()
        {
            Run(() =>
            {
                server.Put(TMP, "TeKept", RepositoryServerFixture.Template("TeKept"), "bob");
                server.Put(TMP, "TeUnwritable", RepositoryServerFixture.Template("TeUnwritable"), "bob");
                OpenOnline("TeKept");
                // A directory at the download path makes writing the file fail.
                Directory.CreateDirectory(Path.Combine(Field<string>(form, "AceDataFolder"), "TMP", "TeUnwritable.xml"));

                Drive(() => Click(form, "openMenuItem_Click"), Select("TeUnwritable"), Answer(DialogResult.OK, "Failed to open the file"));

                // After the failed download the previous file info and title remain, so the open
                // template is kept.
                Assert.Equal("TeKept", Field<RepositoryFileInfo>(form, "fileInfo").FileName);
                Assert.Equal("ACE Template Editor - TeKept - READ-ONLY", form.Text);
            });
        }

        [Fact]
        public void CheckOutMakesANewVersionForTheUser()
        {
            Run(() =>
            {
                server.Put(TMP, "TeCheckOut", RepositoryServerFixture.Template("TeCheckOut"), "bob");
                OpenOnline("TeCheckOut");

                Drive(() => Click(form, "checkOutMenuItem_Click"), Input("edit"));

                RepositoryFileInfo current = Current("TeCheckOut");
                Assert.Equal(new object[] { 2, RepositoryFileState.LOCKED, "alice", "edit" }, new object[] { current.Version, current.RepositoryState, current.UserName, current.Description });
                Assert.Equal("ACE Template Editor - TeCheckOut", form.Text);
                Assert.Equal("011011", Menus(form, "saveMenuItem"));
            });
        }

        [Fact]
        public void CheckInReleasesTheFile()
        {
            Run(() =>
            {
                server.Put(TMP, "TeCheckIn", RepositoryServerFixture.Template("TeCheckIn"), "bob", true, "alice");
                OpenOnline("TeCheckIn");
                Assert.Equal("011011", Menus(form, "saveMenuItem"));

                Drive(() => Click(form, "checkInMenuItem_Click"), Input("done"));

                RepositoryFileInfo current = Current("TeCheckIn");
                Assert.Equal(new object[] { 2, RepositoryFileState.RELEASED, "done" }, new object[] { current.Version, current.RepositoryState, current.Description });
                Assert.Equal("ACE Template Editor - TeCheckIn - READ-ONLY", form.Text);
                Assert.Equal("100010", Menus(form, "saveMenuItem"));
            });
        }

        [Fact]
        public void UndoCheckOutRevertsAndClosesTheTemplate()
        {
            Run(() =>
            {
                server.Put(TMP, "TeUndo", RepositoryServerFixture.Template("TeUndo"), "bob", true, "alice");
                OpenOnline("TeUndo");

                Drive(() => Click(form, "undoCheckoutMenuItem_Click"), Answer(DialogResult.Yes, "version 1 "), Answer(DialogResult.OK, "reverted"));

                RepositoryFileInfo current = Current("TeUndo");
                Assert.Equal(new object[] { 1, RepositoryFileState.RELEASED }, new object[] { current.Version, current.RepositoryState });
                // Undo here clears the tree and title instead of closing the form, and all six
                // menus are disabled.
                Assert.Empty(Field<TreeView>(form, "tvw").Nodes);
                Assert.Equal("ACE Template Editor", form.Text);
                Assert.Equal("000000", Menus(form, "saveMenuItem"));
            });
        }

        [Fact]
        public void OverrideTakesTheCheckOutOver()
        {
            Run(() =>
            {
                server.Put(TMP, "TeOverride", RepositoryServerFixture.Template("TeOverride"), "bob", true, "bob");
                OpenOnline("TeOverride");
                Assert.Equal("ACE Template Editor - TeOverride - READ-ONLY", form.Text);
                Assert.Equal("000110", Menus(form, "saveMenuItem"));

                Drive(() => Click(form, "overrideCheckoutMenuItem_Click"), Answer(DialogResult.Yes, "checked-out to bob"), Input("mine"));

                RepositoryFileInfo current = Current("TeOverride");
                Assert.Equal(new object[] { 2, RepositoryFileState.LOCKED, "alice" }, new object[] { current.Version, current.RepositoryState, current.UserName });
                Assert.Equal("ACE Template Editor - TeOverride", form.Text);
                Assert.Equal("011011", Menus(form, "saveMenuItem"));
            });
        }

        [Fact]
        public void VersionHistoryListsEveryVersion()
        {
            Run(() =>
            {
                // Stored by one user and checked out to another, so version 2 is locked when
                // history is read.
                server.Put(TMP, "TeHistory", RepositoryServerFixture.Template("TeHistory"), "alice", true, "bob");
                OpenOnline("TeHistory");

                Drive(() => Click(form, "versionHistoryMenuItem_Click"), History("1 RELEASED", "2 LOCKED"));
            });
        }

        [Fact]
        public void WorkOfflineDropsTheRepository()
        {
            Run(() =>
            {
                server.Put(TMP, "TeOffline", RepositoryServerFixture.Template("TeOffline"), "bob");
                OpenOnline("TeOffline");

                // Clicking the repository menu while connected disconnects at once, with no
                // dialogs.
                Click(form, "repositoryMenuItem_Click");

                Assert.Null(Field<AceRepositoryInterface>(form, "repository"));
                Assert.Equal("ACE Template Editor - TeOffline", form.Text);
                Assert.Equal("000001", Menus(form, "saveMenuItem"));
                Click(form, "repositoryToolStripMenuItem_DropDownOpening");
                // Offline, the same menu item offers to connect again.
                Assert.Equal("Connect To Repository...", Field<ToolStripMenuItem>(form, "repositoryMenuItem").Text);
            });
        }
    }
}
