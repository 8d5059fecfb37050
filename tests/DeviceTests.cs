using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ConfigEditor;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    /// <summary>
    /// The device is the local sshd of stubs/device/start-sshd.sh (started here when nothing
    /// listens on 127.0.0.1:2222); Tera Term is the stand-in of stubs/teraterm.
    /// </summary>
    internal static class DeviceStandIns
    {
        /// <summary>
        /// Port is kept as a string because the dialogs' text boxes and AceCfgCredentials take it
        /// as text; IsListening parses it.
        /// </summary>
        public const string Host = "127.0.0.1";
        public const string Port = "2222";
        public const string User = "acedevice";
        public const string Password = "acedevice";
        /// <summary>
        /// The sshd user's home; files uploaded over SCP appear here and are read back locally.
        /// </summary>
        public const string Home = "/home/acedevice";

        /// <summary>
        /// Worked out once, when the class is first used; the device script and the Tera Term build
        /// are located relative to it.
        /// </summary>
        public static readonly string RepositoryRoot = FindRepositoryRoot();

        /// <summary>
        /// Walks up from the test binaries' folder, one parent at a time, until a folder holds
        /// ACE.sln.
        /// </summary>
        private static string FindRepositoryRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "ACE.sln")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }

        public static void EnsureDevice()
        {
            // The script runs only when no server answers, so an sshd that is already running is
            // reused as is.
            if (!IsListening())
            {
                using (Process process = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(RepositoryRoot, "stubs", "device", "start-sshd.sh") + "\"") { UseShellExecute = false }))
                {
                    // Waits at most 60 seconds for the script to exit before failing the test.
                    Assert.True(process.WaitForExit(60000), "start-sshd.sh did not finish");
                }
                // Checks again after the script has run: a script that exits without starting sshd
                // still fails here, and the message says to run the script as root.
                Assert.True(IsListening(), "no sshd on 127.0.0.1:2222 (run stubs/device/start-sshd.sh as root)");
            }
        }

        /// <summary>
        /// Reports whether a TCP connection to Host:Port completes within 2 seconds.
        /// </summary>
        private static bool IsListening()
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    // Wait returns false on timeout; a refused connection surfaces as an
                    // AggregateException from Wait and is treated as not listening.
                    return client.ConnectAsync(Host, int.Parse(Port)).Wait(2000) && client.Connected;
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested containers too (searchAllChildren is true). Single throws unless
            // exactly one control has the name, so a renamed or duplicated control fails the test.
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Shows the dialog (not modal), types into its fields, clicks the button and gives back
        /// what its status line says.
        /// </summary>
        public static string Drive(Form dialog, string host, string port, string user, string password, string button)
        {
            dialog.Show();
            // Pumps pending messages so the form finishes loading, and its load handlers fill the
            // boxes, before the typed values overwrite them.
            Application.DoEvents();
            Find<TextBox>(dialog, "TextBoxHostName").Text = host;
            Find<TextBox>(dialog, "textBoxPort").Text = port;
            Find<TextBox>(dialog, "TextBoxUserName").Text = user;
            Find<TextBox>(dialog, "TextBoxPassword").Text = password;
            Find<Button>(dialog, button).PerformClick();
            // Lets messages posted during the click run before the status label is read.
            Application.DoEvents();
            string status = Find<Label>(dialog, "labelStatus").Text;
            dialog.Close();
            return status;
        }

        public static AceCfgCredentials Credentials()
        {
            // The port goes last in this constructor, after the protocol name "SCP".
            AceCfgCredentials credentials = new AceCfgCredentials(Host, User, "SCP", Port);
            // Without a home directory the dialogs have no target folder on the device.
            credentials.HomeDirectory = Home;
            return credentials;
        }

        /// <summary>
        /// Gives the local path of a file in the device's home folder, so File calls can inspect
        /// what was uploaded.
        /// </summary>
        public static string OnDevice(string fileName)
        {
            return Path.Combine(Home, fileName);
        }

        public static string CopyDefaultTemplate(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            // File.Copy does not overwrite, so callers pass a fresh folder or a GUID-based name to
            // avoid clashes.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default", "Default.xml"), path);
            return path;
        }
    }

    public class DeviceTransferTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this check and cleanup run before every
        /// test in the class.
        /// </summary>
        public DeviceTransferTests()
        {
            DeviceStandIns.EnsureDevice();
            // What earlier runs left on the device.
            foreach (string file in Directory.GetFiles(DeviceStandIns.Home, "*.xml"))
            {
                File.Delete(file);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UploadUffLandsInHomeFolderByteForByte(bool uploadOnlyUffFile)
        {
            // Each test gets its own local folder, so compiled files from different runs never
            // mix.
            string folder = TestEnvironment.NewFolder();
            AceTemplate template = new AceTemplate();
            template.ParseFromXml(DeviceStandIns.CopyDefaultTemplate(folder, "Default.xml"));
            AceConfiguration configuration = new AceConfiguration();
            configuration.Properties.Name = "DeviceUpload";
            configuration.InitializeFromTemplate(template);
            // Filenames are refreshed before compiling so that each node's download filename
            // follows the template's file spec.
            configuration.RefreshCompiledFilenames(template);
            // The root object is written beside the UFF, so the full upload has two files.
            configuration.Nodes.IsUffExternal = true;
            AceUff uff = configuration.Compile(template);
            uff.Compile(folder, configuration.Properties.UffFileName, configuration.Properties.Name, false, false);
            // One file is the UFF and one is the root object's external file.
            Assert.Equal(2, uff.CompiledFiles.Count);
            foreach (string file in uff.CompiledFiles)
            {
                // Removes both compiled names from the device. The constructor clears only *.xml,
                // and the File.Exists checks below rely on absent files really being absent.
                File.Delete(DeviceStandIns.OnDevice(Path.GetFileName(file)));
            }

            AceCfgCredentials scp = DeviceStandIns.Credentials();
            // When true, the dialog sends only CompiledUffFile; when false, it sends every
            // compiled file.
            scp.UploadOnlyUffFile = uploadOnlyUffFile;
            string status;
            using (UploadUffDialog dialog = new UploadUffDialog(scp, new AceCfgCredentials("FTP"), new AceCfgCredentials("TTERM"),
                uff, new ApplicationSettings(), folder))
            {
                status = DeviceStandIns.Drive(dialog, DeviceStandIns.Host, DeviceStandIns.Port, DeviceStandIns.User, DeviceStandIns.Password, "UploadButton");
            }

            // With uploadOnlyUffFile the status counts 1 file; otherwise it counts 2.
            List<string> expected = uploadOnlyUffFile ? new List<string> { uff.CompiledUffFile } : uff.CompiledFiles;
            Assert.Equal("Uploaded " + expected.Count + " file(s) to 127.0.0.1", status);
            foreach (string file in uff.CompiledFiles)
            {
                string onDevice = DeviceStandIns.OnDevice(Path.GetFileName(file));
                // Files outside the expected set must not be on the device, and files inside it
                // must be.
                Assert.Equal(expected.Contains(file), File.Exists(onDevice));
                if (expected.Contains(file))
                {
                    // The device copy must match the local file byte for byte.
                    Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(onDevice));
                }
            }
        }

        [Fact]
        public void UploadXmlSendsConfigurationAndTemplateAndKeepsTypedValues()
        {
            string folder = TestEnvironment.NewFolder();
            // A GUID name keeps this test's files apart from any others in the device's home.
            string name = Guid.NewGuid().ToString("N");
            string xmlFile = DeviceStandIns.CopyDefaultTemplate(folder, name + ".xml");
            string templateFile = DeviceStandIns.CopyDefaultTemplate(folder, name + "-template.xml");
            // Makes the configuration differ from the template, so a swapped upload would fail the
            // byte comparisons below.
            File.AppendAllText(xmlFile, "<!-- configuration -->");
            string settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE", "ConfigEditor.config");
            // Deleting the saved settings makes the dialog start from its defaults.
            File.Delete(settingsFile);
            // Nothing saved yet: the dialog offers port 22.
            AceCfgCredentials scp = new AceCfgCredentials("SCP");
            // The trailing slash must still put both files directly in the home folder.
            scp.HomeDirectory = DeviceStandIns.Home + "/";

            string status;
            using (UploadUffDialog dialog = new UploadUffDialog(scp, new AceCfgCredentials("FTP"), new AceCfgCredentials("TTERM"),
                new ApplicationSettings(), xmlFile, templateFile, "DeviceXml", folder))
            {
                dialog.Show();
                Application.DoEvents();
                // Checked before Drive types the device's real port 2222.
                Assert.Equal("22", DeviceStandIns.Find<TextBox>(dialog, "textBoxPort").Text);
                status = DeviceStandIns.Drive(dialog, DeviceStandIns.Host, DeviceStandIns.Port, DeviceStandIns.User, DeviceStandIns.Password, "UploadButton");
            }

            Assert.Equal("Uploaded 2 file(s) to 127.0.0.1", status);
            Assert.Equal(File.ReadAllBytes(xmlFile), File.ReadAllBytes(DeviceStandIns.OnDevice(name + ".xml")));
            Assert.Equal(File.ReadAllBytes(templateFile), File.ReadAllBytes(DeviceStandIns.OnDevice(name + "-template.xml")));
            // After a successful upload, the SCP credentials hold the host, port and user that
            // were typed.
            Assert.Equal(new[] { DeviceStandIns.Host, DeviceStandIns.Port, DeviceStandIns.User }, new[] { scp.Hostname, scp.Port, scp.UserName });
            // The upload also writes the settings file that was deleted above.
            Assert.True(File.Exists(settingsFile));
        }

        [Fact]
        public void WrongPasswordIsReportedInTheStatusLine()
        {
            string folder = TestEnvironment.NewFolder();
            string name = Guid.NewGuid().ToString("N");
            string xmlFile = DeviceStandIns.CopyDefaultTemplate(folder, name + ".xml");
            string templateFile = DeviceStandIns.CopyDefaultTemplate(folder, name + "-template.xml");

            string status;
            // These credentials already carry the right host, user and port; only the password
            // typed below is wrong.
            using (UploadUffDialog dialog = new UploadUffDialog(DeviceStandIns.Credentials(), new AceCfgCredentials("FTP"), new AceCfgCredentials("TTERM"),
                new ApplicationSettings(), xmlFile, templateFile, "DeviceXml", folder))
            {
                status = DeviceStandIns.Drive(dialog, DeviceStandIns.Host, DeviceStandIns.Port, DeviceStandIns.User, "wrong", "UploadButton");
            }

            Assert.StartsWith("Upload failed: ", status);
            // The failure text comes from the SSH server rejecting the password.
            Assert.Contains("denied", status);
            // Nothing reaches the device when the login fails.
            Assert.False(File.Exists(DeviceStandIns.OnDevice(name + ".xml")));
        }

        /// <summary>
        /// With the template missing on the device nothing is written locally, not even the
        /// configuration that was there.
        /// </summary>
        [Fact]
        public void DownloadXmlWithoutTheTemplateOnTheDeviceKeepsTheLocalFiles()
        {
            string folder = TestEnvironment.NewFolder();
            string name = Guid.NewGuid().ToString("N");
            string xmlFile = DeviceStandIns.CopyDefaultTemplate(folder, name + ".xml");
            string templateFile = DeviceStandIns.CopyDefaultTemplate(folder, name + "-template.xml");
            // Snapshot of the local configuration, compared after the failed download.
            byte[] localXml = File.ReadAllBytes(xmlFile);
            // Puts a different configuration on the device. No template with this GUID name is
            // there: the constructor cleared *.xml and the name is new.
            File.WriteAllText(DeviceStandIns.OnDevice(name + ".xml"), "<Configuration changed=\"1\" />");

            string status;
            using (DownloadXMLDialog dialog = new DownloadXMLDialog(DeviceStandIns.Credentials(), new AceCfgCredentials("FTP"), new AceCfgCredentials("TTERM"),
                new ApplicationSettings(), xmlFile, templateFile, "DeviceXml"))
            {
                // The download dialog's action button is also found under the name UploadButton.
                status = DeviceStandIns.Drive(dialog, DeviceStandIns.Host, DeviceStandIns.Port, DeviceStandIns.User, DeviceStandIns.Password, "UploadButton");
            }

            Assert.StartsWith("Download failed: ", status);
            // The local configuration keeps its old bytes, even though the device's copy was
            // downloadable.
            Assert.Equal(localXml, File.ReadAllBytes(xmlFile));
        }
    }

    public class DeviceConsoleTests
    {
        /// <summary>
        /// Per-user application folder; ttermpro.exe, its log and the upload.ttl macro live under
        /// it.
        /// </summary>
        private static readonly string AceFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE");
        private static readonly string Log = Path.Combine(AceFolder, "teraterm", "ttermpro.log");
        /// <summary>
        /// The Connect dialog writes this macro and passes it to the terminal with /M=.
        /// </summary>
        private static readonly string Macro = Path.Combine(AceFolder, "upload.ttl");

        public DeviceConsoleTests()
        {
            // Takes the first ttermpro.exe found under any build output folder below
            // stubs/teraterm/bin.
            string built = Directory.GetFiles(Path.Combine(DeviceStandIns.RepositoryRoot, "stubs", "teraterm", "bin"), "ttermpro.exe", SearchOption.AllDirectories).First();
            Directory.CreateDirectory(Path.GetDirectoryName(Log));
            // Overwrites any earlier copy, so a test that deleted the exe does not affect the next
            // one.
            File.Copy(built, Path.Combine(AceFolder, "teraterm", "ttermpro.exe"), true);
            // Removes the previous log so that Connect waits for the log of this run only.
            File.Delete(Log);
        }

        /// <summary>
        /// Opens Connect to Device Console with the given mode saved, types the password (and
        /// the port in USB/Serial mode), clicks Connect and gives back the stand-in's log.
        /// </summary>
        private static string[] Connect(bool secureCopy, string serialPort)
        {
            // Click returns once the dialog is closed, while the terminal may still be starting,
            // so the log is polled for.
            Click(secureCopy, serialPort);
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 100 ms for up to 30 seconds.
            while (!File.Exists(Log) && watch.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(Log), "the Tera Term stand-in wrote no log");
            return File.ReadAllLines(Log);
        }

        private static void Click(bool secureCopy, string serialPort)
        {
            ApplicationSettings settings = new ApplicationSettings();
            // true selects SSH mode and false selects USB/Serial mode, as the two Connect tests
            // show.
            settings.SecureCopy = secureCopy;
            AceCfgCredentials tterm = new AceCfgCredentials("TTERM");
            // The username the USB/Serial login macro types comes from the TTERM credentials.
            tterm.UserName = DeviceStandIns.User;
            using (ConnectDialog dialog = new ConnectDialog(DeviceStandIns.Credentials(), new AceCfgCredentials("FTP"), tterm, settings, TestEnvironment.NewFolder()))
            {
                dialog.Show();
                Application.DoEvents();
                DeviceStandIns.Find<TextBox>(dialog, "TextBoxPassword").Text = DeviceStandIns.Password;
                if (serialPort != null)
                {
                    // Setting Text, not SelectedItem, lets a test type an empty or absent port.
                    DeviceStandIns.Find<ComboBox>(dialog, "comboBoxPort").Text = serialPort;
                }
                DeviceStandIns.Find<Button>(dialog, "ConnectButton").PerformClick();
                // No DoEvents after the click: the checks rely on what the click does
                // synchronously and on the terminal's log.
                dialog.Close();
            }
        }

        [Fact]
        public void ConnectInSshModeHandsTheConnectMacro()
        {
            string[] log = Connect(true, null);

            // The terminal gets the macro path through /M=.
            Assert.Contains("Argument: /M=" + Macro, log);
            // In SSH mode the macro's connect line carries host:port, user and password for
            // password authentication.
            Assert.Contains("connect '127.0.0.1:2222 /ssh /user=acedevice /auth=password /passwd=acedevice'", log);
            // The macro holds the password and goes once the terminal has exited.
            Stopwatch watch = Stopwatch.StartNew();
            // Waits up to 30 seconds for the macro to be deleted after the terminal exits.
            while (File.Exists(Macro) && watch.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(100);
            }
            Assert.False(File.Exists(Macro));
        }

        [Theory]
        [InlineData("", "Select a serial port.")]
        [InlineData("COM3", "The terminal could not be started")]
        public void ConnectWithoutAPortOrATerminalSaysWhy(string serialPort, string message)
        {
            // For the "COM3" case the terminal exe is removed, so a valid port leads to the start
            // failure instead.
            if (serialPort.Length > 0)
            {
                File.Delete(Path.Combine(AceFolder, "teraterm", "ttermpro.exe"));
            }
            // ConfigEditorDialogs records the messages the editor shows; Single requires exactly
            // one.
            using (ConfigEditorDialogs dialogs = new ConfigEditorDialogs())
            {
                Click(false, serialPort);
                Assert.Contains(message, dialogs.Shown.Single());
            }
            // Neither failure may leave the macro, with its password, on disk.
            Assert.False(File.Exists(Macro));
        }

        [Fact]
        public void ConnectInUsbSerialModeOpensThePortWithTheLoginMacro()
        {
            string[] log = Connect(false, "COM3");

            // COM3 becomes /C=3, at 115200 baud, with the macro path passed after it.
            Assert.Contains("Arguments: /C=3 /BAUD=115200 /M=" + Macro, log);
            Assert.Contains("Username = 'acedevice'", log);
            Assert.Contains("Password = 'acedevice'", log);
            // The macro types the stored password to log in over the serial line.
            Assert.Contains("sendln Password", log);
        }
    }
}
