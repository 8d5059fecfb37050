using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    /// <summary>
    /// Starts the repository stand-in (stubs/RepositoryServer) under Mono on localhost:8000 with a
    /// fresh data folder, and stops it after the Repository tests.
    /// </summary>
    public sealed class RepositoryServerFixture : IDisposable
    {
        // The test output folder (the assembly itself may run from a shadow copy).
        public static readonly string Output = Path.GetDirectoryName(new Uri(typeof(RepositoryServerFixture).Assembly.CodeBase).LocalPath);
        public readonly string DataFolder = TestEnvironment.NewFolder();
        public readonly AceRepositoryInterface Client;
        private readonly Process process;

        public RepositoryServerFixture()
        {
            // tests/bin/<configuration>/net48 -> stubs/RepositoryServer/bin/<configuration>/net48
            DirectoryInfo output = new DirectoryInfo(Output);
            string exe = Path.Combine(output.Parent.Parent.Parent.Parent.FullName, "stubs", "RepositoryServer", "bin", output.Parent.Name, output.Name, "RepositoryServer.exe");
            Assert.True(File.Exists(exe), "Build the stand-in first (dotnet build ACE.sln): " + exe);
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\"", exe, DataFolder));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            process = Process.Start(start);
            Task<string> ready = process.StandardOutput.ReadLineAsync();
            if (!ready.Wait(30000) || ready.Result == null)
            {
                Dispose();
                throw new TimeoutException("The repository stand-in did not start");
            }
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.SendTimeout = binding.ReceiveTimeout = binding.OpenTimeout = TimeSpan.FromSeconds(10);
            Client = new ChannelFactory<AceRepositoryInterface>(binding, new EndpointAddress("http://localhost:8000/AceRepository")).CreateChannel();
            Client.AddRepositoryUser(new RepositoryUserInfo("alice", "Tester", "alice@localhost"));
            Client.AddRepositoryUser(new RepositoryUserInfo("bob", "Tester", "bob@localhost"));
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit(10000);
        }

        /// <summary>
        /// The default template under another name (as a template saved under that name is).
        /// </summary>
        public static byte[] Template(string name)
        {
            string xml = File.ReadAllText(Path.Combine(Output, "Default", "Default.xml"));
            return Encoding.UTF8.GetBytes(xml.Replace("<Template Name=\"Default\"", "<Template Name=\"" + name + "\""));
        }

        /// <summary>
        /// Stores a new file as the programs do (in 1024-byte chunks), checked out to the user,
        /// then checks it in and out again as given.
        /// </summary>
        public void Put(RepositoryFileType type, string name, byte[] content, string user, bool checkIn = true, string checkOutTo = null)
        {
            Assert.True(Client.CanStoreRepositoryFile(name, user, type));
            for (int offset = 0; offset < content.Length; offset += 1024)
            {
                Assert.True(Client.StoreRepositoryFile(name, offset == 0, content.Skip(offset).Take(1024).ToArray(), Math.Min(1024, content.Length - offset), type));
            }
            Assert.True(!checkIn || Client.CheckInFile(name, user, "first", type));
            Assert.True(checkOutTo == null || Client.CheckOutFile(name, checkOutTo, "edit", type));
        }

        public byte[] Get(RepositoryFileType type, string name, int version = -1)
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.TransferMode = TransferMode.Streamed;
            binding.MaxReceivedMessageSize = 4194304;
            binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromSeconds(10);
            ChannelFactory<AceRepositoryFileInterface> factory = new ChannelFactory<AceRepositoryFileInterface>(binding, new EndpointAddress("http://localhost:8000/AceFileRepository"));
            using (Stream stream = factory.CreateChannel().GetRepositoryFile(name, version, type))
            {
                MemoryStream content = new MemoryStream();
                stream.CopyTo(content);
                factory.Close();
                return content.ToArray();
            }
        }
    }

    [CollectionDefinition("Repository")]
    public class RepositoryCollection : ICollectionFixture<RepositoryServerFixture>
    {
    }

    /// <summary>
    /// Drives the modal dialogs and message boxes that a program's handler opens: each one that
    /// shows is handed to the next handler; an unexpected one, or any still open after 20 s, is
    /// cancelled and fails the test, so nothing can hang.
    /// </summary>
    internal static class RepositoryUi
    {
        public static void Drive(Action action, params Action<Form>[] handlers)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(handlers);
            HashSet<Form> seen = new HashSet<Form>();
            Stopwatch watch = Stopwatch.StartNew();
            string failure = null;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        if (watch.Elapsed > TimeSpan.FromSeconds(20))
                        {
                            failure = failure ?? "Dialog still open: " + form.Text;
                            form.DialogResult = DialogResult.Cancel;
                        }
                        else if (seen.Add(form))
                        {
                            try
                            {
                                if (queue.Count == 0)
                                {
                                    throw new InvalidOperationException("Unexpected dialog " + form.GetType().Name + " '" + form.Text + "'");
                                }
                                queue.Dequeue()(form);
                            }
                            catch (Exception e)
                            {
                                failure = failure ?? e.Message;
                                form.DialogResult = DialogResult.Cancel;
                            }
                        }
                    }
                };
                timer.Start();
                action();
            }
            Assert.True(failure == null, failure);
            Assert.Empty(queue);
        }

        /// <summary>
        /// Runs a test's steps on a thread of their own with no SynchronizationContext (2 minutes
        /// at most): Mono's HTTP client posts continuations to the current context, and a UI
        /// thread waiting in a WCF call under the WinForms (or xunit's) context now and then
        /// waits until the call times out.
        /// </summary>
        public static void OnUiThread(Action body)
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(2)))
            {
                thread.Abort();
                throw new TimeoutException("The test's UI thread did not finish");
            }
            WindowsFormsSynchronizationContext.AutoInstall = true;
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>Answers a message box.</summary>
        public static Action<Form> Answer(DialogResult result, string textPart = "")
        {
            return form =>
            {
                Assert.EndsWith("MessageBoxForm", form.GetType().Name);
                string text = string.Join(" ", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form)));
                Assert.Contains(textPart, text);
                form.DialogResult = result;
            };
        }

        /// <summary>Enters a value into a TextInputDialog and presses OK.</summary>
        public static Action<Form> Input(string value)
        {
            return form =>
            {
                TextInputDialog dialog = Assert.IsType<TextInputDialog>(form);
                dialog.Value = value;
                if (dialog.AcceptButton != null)
                {
                    dialog.AcceptButton.PerformClick();
                }
                else
                {
                    dialog.DialogResult = DialogResult.OK;
                }
            };
        }

        /// <summary>Chooses a file in a SelectConfigurationDialog and presses OK.</summary>
        public static Action<Form> Select(string name)
        {
            return form =>
            {
                ListView list = Field<ListView>(Assert.IsType<SelectConfigurationDialog>(form), "listViewFiles");
                list.Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
                Field<Button>(form, "buttonOK").PerformClick();
            };
        }

        /// <summary>Types a path into a file dialog and presses Open.</summary>
        public static Action<Form> PickFile(string path)
        {
            return form =>
            {
                form.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                form.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            };
        }

        /// <summary>Chooses an account in the UserAccountDialog and presses OK.</summary>
        public static Action<Form> Account(string user)
        {
            return form =>
            {
                Field<ListBox>(Assert.IsType<UserAccountDialog>(form), "listBoxUsers").SelectedItem = user;
                Field<Button>(form, "buttonOK").PerformClick();
            };
        }

        /// <summary>Checks the versions a SelectVersionDialog lists and closes it.</summary>
        public static Action<Form> History(params string[] versions)
        {
            return form =>
            {
                ListView list = Field<ListView>(Assert.IsType<SelectVersionDialog>(form), "listViewVersions");
                Assert.Equal(versions, list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text));
                Assert.False(Field<Button>(form, "buttonOK").Visible);
                Field<Button>(form, "buttonCancel").PerformClick();
            };
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }

        public static void Click(object target, string handler)
        {
            target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// The enabled state of the repository commands: check out, check in, undo, override,
        /// history, save.
        /// </summary>
        public static string Menus(Form form, string saveItem)
        {
            return string.Concat(new[] { "checkOutMenuItem", "checkInMenuItem", "undoCheckoutMenuItem", "overrideCheckoutMenuItem", "versionHistoryMenuItem", saveItem }
                .Select(name => Field<ToolStripItem>(form, name).Enabled ? "1" : "0"));
        }
    }
}
