/*
 * Drives the Configuration Editor's repository work end to end. Each test stores a configuration
 * on the shared repository server, opens a ConfigForm on its own UI thread with a channel to that
 * server, clicks a menu handler and answers, in order, the dialogs it raises. Results are checked
 * on the server (version, state, owner, description, stored bytes) and on the form (title with or
 * without READ-ONLY, and the menu string in the order the class summary gives). Tests in the
 * Repository collection never run in parallel with each other, and each test uses its own file
 * name so that files left on the server do not collide.
 */
using System;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;
using ConfigEditor;
using EvvoNia;
using Xunit;
using static ACE.Tests.RepositoryUi;

namespace ACE.Tests
{
    /// <summary>
    /// The Configuration Editor's repository jobs, through ConfigForm's methods and menu
    /// handlers, against the stand-in (the MDI parent hands each child the repository, the user,
    /// the address and the chosen file). Menus() gives check out, check in, undo, override,
    /// history, save.
    /// </summary>
    [Collection("Repository")]
    public class RepositoryConfigEditorTests
    {
        private const RepositoryFileType CFG = RepositoryFileType.CFG;
        private const RepositoryFileType TMP = RepositoryFileType.TMP;
        /// <summary>
        /// Shared by every test in the Repository collection, so the server's files outlive each
        /// test class instance.
        /// </summary>
        private readonly RepositoryServerFixture server;
        /// <summary>
        /// A fresh local data folder for each test; downloaded files land in its CFG and TMP
        /// subfolders.
        /// </summary>
        private readonly string data = TestEnvironment.NewFolder();
        private ConfigForm form;
        private AceRepositoryInterface repository;

        public RepositoryConfigEditorTests(RepositoryServerFixture server)
        {
            this.server = server;
            // The template is uploaded only when the server holds no version of it yet, so it is
            // stored once for all tests sharing the fixture.
            if (server.Client.GetRepositoryCurrentFileVersion("CeTemplate", TMP) == null)
            {
                server.Put(TMP, "CeTemplate", RepositoryServerFixture.Template("CeTemplate"), "bob");
            }
        }

        /// <summary>
        /// The steps run on a UI thread of their own with a new ConfigForm and a channel made as
        /// the programs make it.
        /// </summary>
        private void Run(Action steps)
        {
            OnUiThread(() =>
            {
                ImageList images = new ImageList();
                images.Images.Add("GENERIC.ICO", new Bitmap(16, 16));
                // The MDI parent is what hands the child form the repository connection.
                Drive(() => form = new ConfigForm(data, images, new ApplicationSettings(), false, new MDIParent(), 16));
                form.Show();
                // Pumps pending messages so the form's load and show handling finishes before the
                // steps run.
                Application.DoEvents();
                // A new channel for each run, made the same way the editors make it, over basic
                // HTTP.
                repository = new ChannelFactory<AceRepositoryInterface>(new BasicHttpBinding(), new EndpointAddress("http://localhost:8000/AceRepository")).CreateChannel();
                try
                {
                    steps();
                }
                finally
                {
                    // In finally, so a failed assertion still disposes the form.
                    form.Dispose();
                }
            });
        }

        /// <summary>
        /// A new configuration of CeTemplate, stored in the repository by bob.
        /// </summary>
        private void PutConfiguration(string name, bool checkIn = true, string checkOutTo = null)
        {
            string folder = TestEnvironment.NewFolder();
            File.WriteAllBytes(Path.Combine(folder, "CeTemplate.xml"), RepositoryServerFixture.Template("CeTemplate"));
            AceTemplate template = new AceTemplate();
            template.ParseFromXml(Path.Combine(folder, "CeTemplate.xml"));
            AceConfiguration configuration = new AceConfiguration();
            // The configuration starts from the template's defaults, so it only needs a name
            // before it is saved and uploaded.
            configuration.InitializeFromTemplate(template);
            configuration.Properties.Name = name;
            configuration.SaveToXml(Path.Combine(folder, name + ".xml"));
            // A user in checkOutTo leaves the file checked out to that user on a second version;
            // the history test expects "1 RELEASED" then "2 LOCKED".
            server.Put(CFG, name, File.ReadAllBytes(Path.Combine(folder, name + ".xml")), "bob", checkIn, checkOutTo);
        }

        private void Open(string name)
        {
            // Opens the current version as the test user, which downloads the file and its
            // template.
            Drive(() => form.LoadConfiguration(repository, "alice", "localhost", server.Client.GetRepositoryCurrentFileVersion(name, CFG)));
        }

        private RepositoryFileInfo Current(string name)
        {
            return server.Client.GetRepositoryCurrentFileVersion(name, CFG);
        }

        [Fact]
        public void ConnectRefreshesTheStateOfTheOpenFile()
        {
            PutConfiguration("CeConnect");
            // The local CFG and TMP copies are placed by hand so the form can open the file before
            // any repository is set.
            Directory.CreateDirectory(Path.Combine(data, "TMP"));
            Directory.CreateDirectory(Path.Combine(data, "CFG"));
            string local = Path.Combine(data, "CFG", "CeConnect.xml");
            File.WriteAllBytes(local, server.Get(CFG, "CeConnect"));
            File.WriteAllBytes(Path.Combine(data, "TMP", "CeTemplate.xml"), server.Get(TMP, "CeTemplate"));
            Run(() =>
            {
                Drive(() => form.LoadConfiguration(local));
                Assert.Equal("CeConnect", form.Text);
                // Offline, only save is enabled.
                Assert.Equal("000001", Menus(form, "saveItem"));

                // Setting the repository afterwards looks up the open file's state; it is released
                // on the server, so the form turns read-only with only check out and history
                // enabled.
                form.SetRepository(repository, "alice");

                Assert.Equal("CeConnect - READ-ONLY", form.Text);
                Assert.Equal("100010", Menus(form, "saveItem"));
            });
        }

        [Fact]
        public void WorkOfflineDropsTheRepository()
        {
            PutConfiguration("CeOffline");
            Run(() =>
            {
                Open("CeOffline");

                // Null repository and user: the form drops the connection and becomes editable
                // with only save enabled.
                form.SetRepository(null, null);

                Assert.Equal("CeOffline", form.Text);
                Assert.Equal("000001", Menus(form, "saveItem"));
            });
        }

        [Fact]
        public void NewConfigurationDownloadsItsTemplate()
        {
            Run(() =>
            {
                // Creating from a repository template downloads it into TMP before the
                // configuration is built.
                Drive(() => form.CreateConfiguration(repository, "alice", "localhost", server.Client.GetRepositoryCurrentFileVersion("CeTemplate", TMP)));

                Assert.Equal(server.Get(TMP, "CeTemplate"), File.ReadAllBytes(Path.Combine(data, "TMP", "CeTemplate.xml")));
                Assert.Equal("CeTemplate", form.configuration.Properties.BaseTemplateName);
                Assert.Single(Field<TreeView>(form, "tvw").Nodes);
                Assert.Equal("New File", form.Text);
                Assert.Equal("000001", Menus(form, "saveItem"));
            });
        }

        [Fact]
        public void SaveStoresANewConfigurationInChunks()
        {
            Run(() =>
            {
                Drive(() => form.CreateConfiguration(repository, "alice", "localhost", server.Client.GetRepositoryCurrentFileVersion("CeTemplate", TMP)));

                // Input answers the prompt for the new file's name.
                Drive(() => form.saveItem_Click(null, EventArgs.Empty), Input("CeSaved"));

                RepositoryFileInfo current = Current("CeSaved");
                Assert.Equal(new object[] { 1, RepositoryFileState.LOCKED, "alice" }, new object[] { current.Version, current.RepositoryState, current.UserName });
                byte[] saved = File.ReadAllBytes(Path.Combine(data, "CFG", "CeSaved.xml"));
                // The size floor makes sure the byte comparison covers a file of more than 1024
                // bytes, not a near-empty one.
                Assert.True(saved.Length > 1024);
                Assert.Equal(saved, server.Get(CFG, "CeSaved"));
                Assert.Equal("CeSaved", form.Text);
                Assert.Equal("011011", Menus(form, "saveItem"));
            });
        }

        [Fact]
        public void ChangingTheTemplateKeepsTheFileInTheRepository()
        {
            // Checked out to the test user, so the properties change can be written back.
            PutConfiguration("CeRetemplate", true, "alice");
            Run(() =>
            {
                Open("CeRetemplate");
                string other = Path.Combine(data, "TMP", "CeOther.xml");
                // A copy under another name, so the new base template name reads CeOther.
                File.Copy(Path.Combine(data, "TMP", "CeTemplate.xml"), other, true);

                // The dialog handler points the template box at the copy and presses OK; the
                // confirmation mentioning "Changing the template" is then answered OK.
                Drive(() => Click(form, "filePropertiesItem_Click"), dialog =>
                {
                    Field<TextBox>(Assert.IsType<ConfigPropertiesDialog>(dialog), "textBoxTemplate").Text = other;
                    Field<Button>(dialog, "buttonOK").PerformClick();
                }, Answer(DialogResult.OK, "Changing the template"));

                // The server copy names CeOther, so the change was uploaded, and the title shows
                // the file still checked out.
                Assert.Contains("<BaseTemplate>CeOther</BaseTemplate>", System.Text.Encoding.UTF8.GetString(server.Get(CFG, "CeRetemplate")));
                Assert.Equal("CeRetemplate", form.Text);
                Assert.Equal("011011", Menus(form, "saveItem"));
            });
        }

        [Fact]
        public void OpenDownloadsTheConfigurationAndItsTemplate()
        {
            PutConfiguration("CeOpen");
            Run(() =>
            {
                Open("CeOpen");

                Assert.True(File.Exists(Path.Combine(data, "CFG", "CeOpen.xml")));
                Assert.True(File.Exists(Path.Combine(data, "TMP", "CeTemplate.xml")));
                Assert.Single(Field<TreeView>(form, "tvw").Nodes);
                Assert.Equal("CeOpen - READ-ONLY", form.Text);
                Assert.Equal("100010", Menus(form, "saveItem"));
            });
        }

        [Fact]
        public void CheckOutMakesANewVersionForTheUser()
        {
            PutConfiguration("CeCheckOut");
            Run(() =>
            {
                Open("CeCheckOut");

                // Check out makes version 2, locked to the test user with the given description.
                Drive(() => Click(form, "checkOutMenuItem_Click"), Input("edit"));

                RepositoryFileInfo current = Current("CeCheckOut");
                Assert.Equal(new object[] { 2, RepositoryFileState.LOCKED, "alice", "edit" }, new object[] { current.Version, current.RepositoryState, current.UserName, current.Description });
                Assert.Equal("CeCheckOut", form.Text);
                Assert.Equal("011011", Menus(form, "saveItem"));
            });
        }

        [Fact]
        public void CheckInReleasesTheFile()
        {
            PutConfiguration("CeCheckIn", true, "alice");
            Run(() =>
            {
                Open("CeCheckIn");
                Assert.Equal("011011", Menus(form, "saveItem"));

                // Check in releases version 2 with the new description rather than making a third
                // version.
                Drive(() => Click(form, "checkInMenuItem_Click"), Input("done"));

                RepositoryFileInfo current = Current("CeCheckIn");
                Assert.Equal(new object[] { 2, RepositoryFileState.RELEASED, "done" }, new object[] { current.Version, current.RepositoryState, current.Description });
                Assert.Equal("CeCheckIn - READ-ONLY", form.Text);
                Assert.Equal("100010", Menus(form, "saveItem"));
            });
        }

        [Fact]
        public void UndoCheckOutRevertsAndClosesTheForm()
        {
            PutConfiguration("CeUndo", true, "alice");
            Run(() =>
            {
                Open("CeUndo");

                // Yes to the prompt naming version 1, then OK to the notice that it was reverted.
                Drive(() => Click(form, "undoCheckoutMenuItem_Click"), Answer(DialogResult.Yes, "version 1 "), Answer(DialogResult.OK, "reverted"));

                RepositoryFileInfo current = Current("CeUndo");
                Assert.Equal(new object[] { 1, RepositoryFileState.RELEASED }, new object[] { current.Version, current.RepositoryState });
                // After the undo, the form closes itself.
                Assert.True(form.IsDisposed);
            });
        }

        [Fact]
        public void OverrideTakesTheCheckOutOver()
        {
            PutConfiguration("CeOverride", true, "bob");
            Run(() =>
            {
                Open("CeOverride");
                Assert.Equal("CeOverride - READ-ONLY", form.Text);
                // Checked out to another user: only override and history are enabled.
                Assert.Equal("000110", Menus(form, "saveItem"));

                // Yes to the warning naming the current holder, then the description for the new
                // version.
                Drive(() => Click(form, "overrideCheckoutMenuItem_Click"), Answer(DialogResult.Yes, "checked-out to bob"), Input("mine"));

                RepositoryFileInfo current = Current("CeOverride");
                Assert.Equal(new object[] { 2, RepositoryFileState.LOCKED, "alice" }, new object[] { current.Version, current.RepositoryState, current.UserName });
                Assert.Equal("CeOverride", form.Text);
                Assert.Equal("011011", Menus(form, "saveItem"));
            });
        }

        [Fact]
        public void VersionHistoryListsEveryVersion()
        {
            PutConfiguration("CeHistory", true, "bob");
            Run(() =>
            {
                Open("CeHistory");

                // History answers by checking that the listed versions read "1 RELEASED" and "2
                // LOCKED".
                Drive(() => Click(form, "versionHistoryMenuItem_Click"), History("1 RELEASED", "2 LOCKED"));
            });
        }
    }
}
