/*
 * xUnit tests that open configurations in a ConfigForm and call its menu handlers by reflection to
 * raise the dialogs under test. A handler call blocks in the dialog's modal loop, so each test
 * first queues a script with WhenShown, and dialogTimer runs that script once the dialog is
 * visible. An exception thrown in a script is held in driverError and raised after the handler
 * returns. The test then checks the form, the saved files and the recorded messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ConfigEditor;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    /// <summary>
    /// The Configuration Editor's dialogs as ConfigForm uses them. ConfigForm shows them modally,
    /// so a timer drives the expected dialog once it is up, answers every message box with its
    /// default button (recording its text), and closes any other modal window left open.
    /// </summary>
    public class ConfigDialogsTests : IDisposable
    {
        /// <summary>
        /// Non-public instance members: the form's handlers, its menu field and the message box's
        /// text field are reached with these flags.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        /// <summary>
        /// Data root handed to ConfigForm; the constructor puts the template in its TMP subfolder,
        /// and Open writes CFG/Site.xml beneath it.
        /// </summary>
        private readonly string data = TestEnvironment.NewFolder();
        private readonly ApplicationSettings settings = new ApplicationSettings();
        private readonly MDIParent mdiParent = new MDIParent();
        private readonly ConfigForm form;
        /// <summary>
        /// Text of every answered message box, plus one "left open: &lt;type&gt;" entry for each
        /// modal window closed for hanging; most tests assert its count or content.
        /// </summary>
        private readonly List<string> messages = new List<string>();
        private readonly Dictionary<Form, int> modalTicks = new Dictionary<Form, int>();
        private readonly Timer messageTimer = new Timer { Interval = 20 };
        private readonly Timer dialogTimer = new Timer { Interval = 20 };
        /// <summary>
        /// Caught in the timer tick and held here, so that ThrowDriverError can raise it on the
        /// test's own call path once the handler has returned.
        /// </summary>
        private Exception driverError;

        public ConfigDialogsTests()
        {
            Directory.CreateDirectory(Path.Combine(data, "TMP"));
            // Every test builds its configuration from this copy of Default.xml from the test
            // output folder; tests that need a second template copy it as Other.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default", "Default.xml"), TemplatePath("Default"));
            // Started before ConfigForm is built, so message boxes are answered from the form's
            // construction on.
            messageTimer.Tick += AnswerModalWindows;
            messageTimer.Start();
            form = new ConfigForm(data, new ImageList(), settings, false, mdiParent, 16);
        }

        public void Dispose()
        {
            messageTimer.Dispose();
            dialogTimer.Dispose();
            form.Dispose();
            mdiParent.Dispose();
        }

        /// <summary>
        /// For example, "Default" gives &lt;data&gt;/TMP/Default.xml.
        /// </summary>
        private string TemplatePath(string name) => Path.Combine(data, "TMP", name + ".xml");

        private void AnswerModalWindows(object sender, EventArgs e)
        {
            // Copied with ToArray because clicking a button or closing a form changes
            // Application.OpenForms while the loop runs.
            foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToArray())
            {
                // ticks holds the count from before this tick, and 0 for a form not seen yet. So a
                // message box is answered on its first tick only, and a modal form still open on
                // its 101st tick, about two seconds at 20 ms, is closed.
                modalTicks[open] = modalTicks.TryGetValue(open, out int ticks) ? ticks + 1 : 1;
                // Message boxes are recognised by the type name MessageBoxForm, and their text is
                // read from its non-public field msgbox_text, so this check depends on those
                // internal names.
                if (open.GetType().Name == "MessageBoxForm" && ticks == 0)
                {
                    messages.Add((string)open.GetType().GetField("msgbox_text", Hidden).GetValue(open));
                    ((IButtonControl)open.AcceptButton).PerformClick();
                }
                else if (ticks == 100)
                {
                    // PropertiesChangeTheTemplateOfANewConfigurationOnlyOnceItIsSaved expects such
                    // an entry last.
                    messages.Add("left open: " + open.GetType().Name);
                    open.Close();
                }
            }
        }

        /// <summary>
        /// Runs the action on the next shown T; a dialog it leaves undecided is cancelled.
        /// </summary>
        private void WhenShown<T>(Action<T> action) where T : Form
        {
            // Declared null first so the lambda can refer to itself and unsubscribe.
            EventHandler tick = null;
            tick = (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog != null)
                {
                    // Unsubscribed before the action runs, so the action fires once even if it
                    // opens message boxes whose modal loops keep dialogTimer ticking.
                    dialogTimer.Tick -= tick;
                    try { action(dialog); }
                    catch (Exception ex) { driverError = ex; }
                    // If an action leaves the dialog undecided, for instance because OK was
                    // refused, ShowDialog and the handler call would not return; setting Cancel
                    // closes the modal dialog.
                    if (dialog.DialogResult == DialogResult.None)
                    {
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                }
            };
            // Must be called before the call that shows the dialog, since that call returns only
            // after the dialog has closed; the timer keeps running but does nothing once the
            // handler has removed itself.
            dialogTimer.Tick += tick;
            dialogTimer.Start();
        }

        private void ThrowDriverError()
        {
            if (driverError != null)
            {
                throw new Exception("Dialog driver failed", driverError);
            }
        }

        /// <summary>
        /// Searches the whole control tree; Single throws when the name is missing or used more
        /// than once.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        private static void Click(Form dialog, string button) => Find<Button>(dialog, button).PerformClick();

        private void Handler(string name, object sender = null)
        {
            try
            {
                typeof(ConfigForm).GetMethod(name, Hidden | BindingFlags.Public).Invoke(form, new[] { sender, EventArgs.Empty });
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the handler's own exception rather than the reflection wrapper, so the
                // test reports what the form threw.
                throw ex.InnerException;
            }
            ThrowDriverError();
        }

        /// <summary>
        /// Saves a configuration of the default template as CFG/Site.xml and opens it in the form.
        /// </summary>
        private void Open(Action<AceTemplate, AceCfgNode> addChildren = null)
        {
            AceTemplate template = new AceTemplate();
            template.ParseFromXml(TemplatePath("Default"));
            AceConfiguration configuration = new AceConfiguration();
            configuration.InitializeFromTemplate(template);
            configuration.Properties.Name = "Site";
            addChildren?.Invoke(template, configuration.Nodes);
            string path = Path.Combine(data, "CFG", "Site.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            configuration.SaveToXml(path);

            // Loading goes through the form, so a dialog raised while loading, such as
            // TemplateNodeChooser, is driven here, and its script errors are raised right after.
            Assert.True(form.LoadConfiguration(path));
            ThrowDriverError();
        }

        private static void AddChannel(AceTemplate template, AceCfgNode root, string name, int instance, string objectType)
        {
            AceCfgNode channel = template.FindNodeOfType("Channel").CreateInstance(name, instance, root.Name);
            // Setting the type after CreateInstance lets a test save a node whose type differs
            // from the template node it was made from.
            channel.ObjectType = objectType;
            root.Children.AddLast(channel);
        }

        private void AddChild(Action<NewObjectDialog> fill)
        {
            // With the root selected, the new object goes under tvw.Nodes[0], which is where the
            // tests look for it.
            form.tvw.SelectedNode = form.tvw.Nodes[0];
            WhenShown(fill);
            Handler("addChildMenuItem_Click", new ToolStripMenuItem("Channel") { Tag = 2 });
        }

        /// <summary>
        /// The dialog's proposal is read before it is overwritten; the new object keeps the typed
        /// name and instance, and instance 3 shows in its download file name, CHAN03.DAT.
        /// </summary>
        [Fact]
        public void AddChildCreatesTheObjectNamedInNewObjectDialog()
        {
            Open();
            string proposed = null;

            AddChild(dialog =>
            {
                proposed = Find<TextBox>(dialog, "textBoxName").Text + "/" + Find<TextBox>(dialog, "textBoxInstance").Text;
                Find<TextBox>(dialog, "textBoxName").Text = "Pump";
                Find<TextBox>(dialog, "textBoxInstance").Text = "3";
                Click(dialog, "buttonOK");
            });

            Assert.Equal("Channel 2/2", proposed);
            AceCfgNode pump = form.configuration.FindNode("Pump");
            Assert.Equal(3, pump.Instance);
            Assert.Equal("Channel", pump.ObjectType);
            Assert.Equal("CHAN03.DAT", pump.DownloadFilename);
            Assert.Equal("Pump", form.tvw.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
            Assert.Empty(messages);
        }

        /// <summary>
        /// Each row is refused with one message box: the Chan 1 name and instance 1 are both taken
        /// by the channel that Open adds. The message box opens during Click, so messageTimer has
        /// recorded it by the time Click returns.
        /// </summary>
        [Theory]
        [InlineData("", "2", "blank")]
        [InlineData("Chan 1", "2", "conflicts with an existing object name")]
        [InlineData("System", "2", "conflicts with an existing object name")]
        [InlineData("New", "two", "properly formatted integer")]
        [InlineData("New", "0", "between 1 and 16")]
        [InlineData("New", "17", "between 1 and 16")]
        [InlineData("New", "1", "already in use")]
        public void NewObjectDialogRefusesBadInputAndStaysOpen(string name, string instance, string message)
        {
            Open((template, root) => AddChannel(template, root, "Chan 1", 1, "Channel"));
            bool stayedOpen = false;

            AddChild(dialog =>
            {
                Find<TextBox>(dialog, "textBoxName").Text = name;
                Find<TextBox>(dialog, "textBoxInstance").Text = instance;
                Click(dialog, "buttonOK");
                // Read before Cancel is clicked, while the refused dialog should still be open.
                stayedOpen = dialog.Visible && dialog.DialogResult == DialogResult.None;
                Click(dialog, "buttonCancel");
            });

            Assert.True(stayedOpen);
            Assert.Contains(message, Assert.Single(messages));
            Assert.Single(form.configuration.Nodes.Children);
            Assert.Single(form.tvw.Nodes[0].Nodes);
        }

        /// <summary>
        /// Open saves a channel typed "Chanel", so loading shows TemplateNodeChooser, and the
        /// script is therefore queued before Open. Choosing Channel keeps the node and records the
        /// mapping in the template on disk; choosing Delete Node drops the node and records
        /// nothing.
        /// </summary>
        [Theory]
        [InlineData("Channel")]
        [InlineData("Delete Node")]
        public void OpeningResolvesAMismatchedTypeWithTemplateNodeChooser(string choice)
        {
            bool cancelShown = true;
            WhenShown<TemplateNodeChooser>(chooser =>
            {
                cancelShown = chooser.buttonCancel.Visible;
                chooser.NodeComboBox.SelectedIndex = chooser.NodeComboBox.FindStringExact(choice);
                ((IButtonControl)chooser.AcceptButton).PerformClick();
            });

            Open((template, root) => AddChannel(template, root, "Chan 1", 1, "Chanel"));

            Assert.False(cancelShown);
            AceTemplate saved = new AceTemplate();
            saved.ParseFromXml(TemplatePath("Default"));
            if (choice == "Channel")
            {
                Assert.Equal("Channel", form.configuration.FindNode("Chan 1").ObjectType);
                Assert.Equal("Chan 1", form.tvw.Nodes[0].Nodes[0].Text);
                Assert.Equal("Channel", saved.DefaultProperties.mismatches["Chanel"]);
            }
            else
            {
                Assert.Null(form.configuration.FindNode("Chan 1"));
                Assert.Empty(form.tvw.Nodes[0].Nodes);
                Assert.Empty(saved.DefaultProperties.mismatches);
            }
        }

        /// <summary>
        /// One message warns of the template change. Afterwards the form uses Other, and the saved
        /// file holds the new description and, as its SCP host, the value typed into the first
        /// credentials row, while the FTP host stays empty.
        /// </summary>
        [Fact]
        public void PropertiesChangeTheTemplateAndReloadAgainstIt()
        {
            File.Copy(TemplatePath("Default"), TemplatePath("Other"));
            Open();

            WhenShown<ConfigPropertiesDialog>(dialog =>
            {
                Find<TextBox>(dialog, "textBoxDescription").Text = "Plant";
                Find<TextBox>(dialog, "textBoxTemplate").Text = TemplatePath("Other");
                Find<DataGridView>(dialog, "dataGridCredentials").Rows[0].Cells[1].Value = "127.0.0.1";
                Click(dialog, "buttonOK");
            });
            Handler("filePropertiesItem_Click");

            Assert.Contains("Changing the template", Assert.Single(messages));
            Assert.Equal(TemplatePath("Other"), form.localTemplatePath);
            AceConfiguration reloaded = new AceConfiguration();
            reloaded.ParseFromXml(Path.Combine(data, "CFG", "Site.xml"));
            Assert.Equal("Other", reloaded.Properties.BaseTemplateName);
            Assert.Equal("Plant", reloaded.Properties.Description);
            Assert.Equal("127.0.0.1", reloaded.Properties.ScpCredentials.Hostname);
            Assert.Equal("", reloaded.Properties.FtpCredentials.Hostname);
        }

        /// <summary>
        /// The configuration from CreateConfiguration is not saved here: its template name changes
        /// in memory, AnswerModalWindows closes a window the script does not drive, and the title
        /// reads New File*.
        /// </summary>
        [Fact]
        public void PropertiesChangeTheTemplateOfANewConfigurationOnlyOnceItIsSaved()
        {
            File.Copy(TemplatePath("Default"), TemplatePath("Other"));
            form.CreateConfiguration(TemplatePath("Default"));

            WhenShown<ConfigPropertiesDialog>(dialog =>
            {
                Find<TextBox>(dialog, "textBoxTemplate").Text = TemplatePath("Other");
                Click(dialog, "buttonOK");
            });
            Handler("filePropertiesItem_Click");

            Assert.StartsWith("left open", messages.Last());
            Assert.Equal("Other", form.configuration.Properties.BaseTemplateName);
            Assert.Equal("New File*", form.Text);
        }

        /// <summary>
        /// With no new template the dialog closes with no message. The missing.xml path is refused
        /// with one message, and the dialog stays open until WhenShown cancels it; either way,
        /// Default and the title Site remain.
        /// </summary>
        [Theory]
        [InlineData(null, false)]
        [InlineData("missing.xml", true)]
        public void PropertiesLeaveTheConfigurationAloneWithoutAChange(string template, bool refused)
        {
            Open();
            bool stayedOpen = false;

            WhenShown<ConfigPropertiesDialog>(dialog =>
            {
                if (template != null)
                {
                    Find<TextBox>(dialog, "textBoxTemplate").Text = Path.Combine(data, template);
                }
                Click(dialog, "buttonOK");
                stayedOpen = dialog.DialogResult == DialogResult.None;
            });
            Handler("filePropertiesItem_Click");

            Assert.Equal(refused, stayedOpen);
            Assert.Equal(refused ? 1 : 0, messages.Count);
            Assert.Equal("Default", form.configuration.Properties.BaseTemplateName);
            Assert.Equal("Site", form.Text);
        }

        /// <summary>
        /// The dialog starts from the values in settings, here off and empty, and its OK stores
        /// them, as the fresh ApplicationSettings read below shows.
        /// </summary>
        [Fact]
        public void HcpOptionsAreSavedAndSavingCompilesForTheHcp()
        {
            string hcp = TestEnvironment.NewFolder();
            settings.CompileForHcp = false;
            settings.HcpStorageLocation = "";
            Open();
            bool shownChecked = true;

            WhenShown<HCPSettingsDialog>(dialog =>
            {
                shownChecked = Find<CheckBox>(dialog, "checkBoxCompileForHcp").Checked;
                Find<CheckBox>(dialog, "checkBoxCompileForHcp").Checked = true;
                Find<TextBox>(dialog, "textBoxHcpFolder").Text = hcp;
                Click(dialog, "buttonOK");
            });
            Handler("hcpOptionsMenuItem_Click");

            Assert.False(shownChecked);
            ApplicationSettings stored = new ApplicationSettings();
            Assert.True(stored.CompileForHcp);
            Assert.Equal(hcp, stored.HcpStorageLocation);

            // What MDIParent.NotifyAllChildFormsOfHCP hands every child.
            form.CompileForHcp = stored.CompileForHcp;
            form.HcpStorageLocation = stored.HcpStorageLocation;
            form.saveItem_Click(null, EventArgs.Empty);
            // Reset and saved before the file checks, so a failing check below does not leave HCP
            // compiling switched on for later tests.
            settings.CompileForHcp = false;
            settings.HcpStorageLocation = "";
            settings.Save();

            Assert.Empty(messages);
            // Saving with HCP on compiles the configuration into a Site.CFG folder under
            // <hcp>/Configs, with DOWNLOAD and UFF subfolders.
            string compiled = Path.Combine(hcp, "Configs", "Site.CFG");
            Assert.True(File.Exists(Path.Combine(compiled, "Site.CFG")));
            Assert.True(File.Exists(Path.Combine(compiled, "DOWNLOAD", "SYSTEM.DAT")));
            Assert.True(File.Exists(Path.Combine(compiled, "UFF", "DEFAULT.UFF")));
        }

        [Fact]
        public void CompileUffInTheLegacyMenuWritesTheUffToUpload()
        {
            Open();
            // The menu is held in a non-public field, so it is reached by reflection and its item
            // is clicked as a user would.
            MenuStrip menu = (MenuStrip)typeof(ConfigForm).GetField("configMenu", Hidden).GetValue(form);
            ToolStripMenuItem legacy = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Legacy");

            // The item's text keeps its & mnemonic marker, so the match must include it.
            legacy.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "&Compile UFF").PerformClick();

            Assert.Empty(messages);
            Assert.True(File.Exists(Path.Combine(data, "Upload", "DEFAULT.UFF")));
        }
    }
}
