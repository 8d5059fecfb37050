/*
 * A modal dialog that opens the bundled Tera Term terminal to a device, either over a serial port
 * or over SSH. The two radio buttons pick the mode, and their CheckedChanged handlers choose the
 * active credential set and show the matching port control. ConnectButton_Click saves the entered
 * values into the settings when both are present, builds the command line and, where a login is
 * needed, a Tera Term macro file, then hands both to StartTerminal. That method deletes the macro
 * once the terminal exits. The other macro and gzip helpers write their output to fixed paths that
 * each call overwrites.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using EvvoNia;
using System.Security.Cryptography;

using Renci.SshNet;
using System.IO.Ports;

namespace ConfigEditor
{
    public partial class ConnectDialog : Form
    {
        private AceCfgCredentials scpCredentials;
        private AceCfgCredentials ftpCredentials;
        private AceCfgCredentials tTermCredentials;
        /// <summary>
        /// The credential set now in use: scpCredentials or tTermCredentials, as set by the radio
        /// handlers; null until one of them runs or when the caller passed null.
        /// </summary>
        private AceCfgCredentials credentials;
        private ApplicationSettings settings;
        private List<string> files;
        /// <summary>
        /// True only for the two constructors that take an XML file; the plain constructor leaves
        /// it false.
        /// </summary>
        private bool isXMLupload;
        private string xmlFile;
        private string template;
        private string xmlFileName;
        private string gzFileName;
        private string gzTmpFileName;
        private string aceDataFolder;

        /// <summary>
        /// Plain console connection with no XML file; the other fields stay null.
        /// </summary>
        public ConnectDialog(AceCfgCredentials scpCredentials, AceCfgCredentials ftpCredentials,
            AceCfgCredentials tTermCredentials, ApplicationSettings settings, string aceDataFolder)
        {
            InitializeComponent();
            this.scpCredentials = scpCredentials;
            this.ftpCredentials = ftpCredentials;
            this.tTermCredentials = tTermCredentials;
            this.settings = settings;
            this.aceDataFolder = aceDataFolder;
        }

        /// <summary>
        /// Same as the plain constructor, but it also keeps the XML file data and marks the dialog
        /// as an XML upload.
        /// </summary>
        public ConnectDialog(AceCfgCredentials scpCredentials, AceCfgCredentials ftpCredentials,
            AceCfgCredentials tTermCredentials, ApplicationSettings settings,
            string xmlFile, string template, string xmlFileName, string aceDataFolder)
        {
            InitializeComponent();
            this.scpCredentials = scpCredentials;
            this.ftpCredentials = ftpCredentials;
            this.tTermCredentials = tTermCredentials;
            this.settings = settings;
            this.xmlFile = xmlFile;
            this.template = template;
            this.xmlFileName = xmlFileName;
            this.aceDataFolder = aceDataFolder;
            this.isXMLupload = true;
        }

        /// <summary>
        /// No credentials, settings or data folder, so the null checks below skip saving, and the
        /// Load handler falls back to the serial mode.
        /// </summary>
        public ConnectDialog(string xmlFile, string template, string xmlFileName)
        {
            InitializeComponent();
            this.xmlFile = xmlFile;
            this.template = template;
            this.xmlFileName = xmlFileName;
            isXMLupload = true;
        }

        private void ConnectDialog_Load(object sender, EventArgs e)
        {
            // Setting Checked raises that radio's CheckedChanged handler, which fills the
            // credential fields and shows the matching port control. So the mode is fixed before
            // the port list is filled.
            if ((this.settings != null) && this.settings.SecureCopy)
            {
                RadioButtonScp.Checked = true;
            }
            else
            {
                RadioButtonTeraTerm.Checked = true;
            }

            bool foundDevice = false;
            try
            {
                string[] portList = System.IO.Ports.SerialPort.GetPortNames();
                // Each entry uses the port name as both key and value, so the combo shows and
                // returns the same text, for example "COM3".
                List<KeyValuePair<string, string>> portItems = new List<KeyValuePair<string, string>>();
                foreach (string portName in portList)
                {
                    portItems.Add(new KeyValuePair<string, String>(portName, portName));
                    if ((this.settings != null) && portName.Equals(this.settings.TerraTermPort))
                    {
                        foundDevice = true;
                    }
                }

                // The DataSource is cleared first so that reassigning it rebinds even when a list
                // is already attached.
                comboBoxPort.DataSource = null;
                comboBoxPort.DataSource = portItems;
                comboBoxPort.DisplayMember = "Key";
                comboBoxPort.ValueMember = "Value";
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while querying for com ports: " + ex.Message);
            }

            // The saved port is selected only if it is in the current list; otherwise the combo
            // keeps its default selection.
            if ((this.settings != null) && foundDevice)
            {
                comboBoxPort.SelectedValue = this.settings.TerraTermPort;
            }
            TextBoxPassword.Focus();
        }

        public string Password
        {
            get { return TextBoxPassword.Text; }
            set { TextBoxPassword.Text = value; }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // StatusMessage is set only here, so a caller reading it after the dialog closes sees
            // "Skipped" only when Close was pressed.
            StatusMessage = "Skipped";
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void ConnectButton_Click(object sender, EventArgs e)
        {
            // Both branches below share one pattern: save the entered values, build the Tera Term
            // arguments, then start the terminal. A failure to start, or a file error, is shown in
            // a message box and leaves the dialog open.
            files = null;
            if (RadioButtonTeraTerm.Checked)
            {
                try
                {
                    // Only the host and user name are saved, not the password. In this serial
                    // branch the port text box is not saved either.
                    if ((settings != null) && (credentials != null))
                    {
                        credentials.Hostname = TextBoxHostName.Text;
                        credentials.UserName = TextBoxUserName.Text;
                        settings.SecureCopy = RadioButtonScp.Checked;
                        settings.TerraTerm = RadioButtonTeraTerm.Checked;
                        // The cast yields null when no port is selected, and that null is saved.
                        settings.TerraTermPort = (string)comboBoxPort.SelectedValue;
                        settings.Save();
                    }
                    string upload = null;
                    ProcessStartInfo startInfo = new ProcessStartInfo();

                    if (comboBoxPort.Text.Equals("Ethernet"))
                    {
                        // The non-short-circuit | checks every field, so the SSH URL is built only
                        // when user, password and host are all non-empty; otherwise the terminal
                        // opens with no connection.
                        if ((TextBoxUserName.Text.Length == 0) | (TextBoxPassword.Text.Length == 0) | (TextBoxHostName.Text.Length == 0))
                        {
                            startInfo.Arguments = "";
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder("ssh://");
                            sb.Append(TextBoxUserName.Text);
                            sb.Append(":");
                            sb.Append(TextBoxPassword.Text);
                            sb.Append("@");
                            sb.Append(TextBoxHostName.Text);
                            sb.Append("/ /auth=password");
                            startInfo.Arguments = sb.ToString();
                        }
                    }
                    else
                    {
                        files = new List<string>();
                        // The text must be longer than three characters, because Substring(3)
                        // below removes the leading "COM".
                        if (comboBoxPort.Text.Length <= 3)
                        {
                            MessageBox.Show("Select a serial port.", "ACE");
                            return;
                        }
                        // Example: "COM3" becomes "3", giving the arguments "/C=3 /BAUD=115200".
                        string serialPort = comboBoxPort.Text.Substring(3);
                        // The macro login is used when either the user name or the password is
                        // non-empty; only when both are empty does the terminal connect without
                        // logging in.
                        if ((TextBoxUserName.Text.Length == 0) && (TextBoxPassword.Text.Length == 0))
                        {
                            startInfo.Arguments = "/C=" + serialPort + " /BAUD=115200";
                        }
                        else
                        {
                            upload = CreateMacro();
                            startInfo.Arguments = "/C=" + serialPort + " /BAUD=115200 /M=\"" + upload + "\"";
                        }
                    }
                    startInfo.FileName = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "Selnerel", "ACE", "teraterm", "ttermpro.exe" });
                    StartTerminal(startInfo, upload);
                }
                catch (IOException exception)
                {
                    MessageBox.Show("IO exception: " + exception.Message);
                }
                catch (Win32Exception exception)
                {
                    MessageBox.Show("The terminal could not be started: " + exception.Message);
                }
            }
            else
            {
                try
                {
                    // The wait cursor is restored in the finally block, including when an
                    // exception is caught.
                    Cursor = Cursors.WaitCursor;
                    if ((settings != null) && (credentials != null))
                    {
                        credentials.Hostname = TextBoxHostName.Text;
                        // Unlike the serial branch, this one also saves the port text box.
                        credentials.Port = textBoxPort.Text;
                        credentials.UserName = TextBoxUserName.Text;
                        settings.SecureCopy = RadioButtonScp.Checked;
                        settings.TerraTerm = RadioButtonTeraTerm.Checked;
                        settings.TerraTermPort = (string)comboBoxPort.SelectedValue;
                        settings.Save();
                    }
                    files = new List<string>();
                    string upload = null;
                    ProcessStartInfo startInfo = new ProcessStartInfo();

                    if (comboBoxPort.Text.Equals("Ethernet"))
                    {
                        if ((TextBoxUserName.Text.Length == 0) | (TextBoxPassword.Text.Length == 0) | (TextBoxHostName.Text.Length == 0))
                        {
                            startInfo.Arguments = "";
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder("ssh://");
                            sb.Append(TextBoxUserName.Text);
                            sb.Append(":");
                            sb.Append(TextBoxPassword.Text);
                            sb.Append("@");
                            sb.Append(TextBoxHostName.Text);
                            sb.Append("/ /auth=password");
                            startInfo.Arguments = sb.ToString();
                        }
                    }
                    else
                    {
                        files = new List<string>();

                        // In SSH mode the combo is hidden, but its text still decides the branch.
                        // Any text other than "Ethernet" leads to the macro, which does its own
                        // connect.
                        upload = CreateSSHMacro();
                        startInfo.Arguments = "/M=\"" + upload + "\"";
                    }
                    startInfo.FileName = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "Selnerel", "ACE", "teraterm", "ttermpro.exe" });
                    StartTerminal(startInfo, upload);
                }
                catch (IOException exception)
                {
                    MessageBox.Show("IO exception: " + exception.Message);
                }
                catch (Win32Exception exception)
                {
                    MessageBox.Show("The terminal could not be started: " + exception.Message);
                }
                finally
                {
                    Cursor = DefaultCursor;
                }
            }

            // Focus moves to Close, which is also the CancelButton, so after a connect the next
            // Enter or Esc closes the dialog rather than connecting again.
            OkButton.Select();
        }

        /// <summary>
        /// Starts the terminal without waiting for it. A macro holds the login, so it is deleted
        /// once the terminal has exited, or at once when the terminal cannot be started.
        /// </summary>
        private static void StartTerminal(ProcessStartInfo startInfo, string macro)
        {
            Process exeProcess;
            try
            {
                // A Win32Exception here, such as the executable not being found, deletes the macro
                // and is rethrown to the caller's catch block.
                exeProcess = Process.Start(startInfo);
            }
            catch (Win32Exception)
            {
                if (macro != null)
                {
                    File.Delete(macro);
                }
                throw;
            }
            // With no macro there is nothing to clean up, so the process handle is released at
            // once.
            if (macro == null)
            {
                exeProcess.Dispose();
                return;
            }
            // The handler is attached before EnableRaisingEvents is set. The closure keeps the
            // process object alive until Exited runs, and then deletes the macro and disposes the
            // process.
            exeProcess.Exited += delegate
            {
                File.Delete(macro);
                exeProcess.Dispose();
            };
            exeProcess.EnableRaisingEvents = true;
        }

        private void RadioButtonScp_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged also fires when the button becomes unchecked, so the body runs only
            // when it is checked.
            if (RadioButtonScp.Checked)
            {
                credentials = scpCredentials;
                TextBoxHostName.Visible = true;
                label3.Visible = true;

                if (credentials != null)
                {
                    TextBoxHostName.Text = credentials.Hostname;
                    TextBoxUserName.Text = credentials.UserName;
                    // A saved port takes precedence; an empty one shows the SSH default of 22.
                    if (credentials.Port.Length > 0)
                    {
                        textBoxPort.Text = credentials.Port;
                    }
                    else
                    {
                        textBoxPort.Text = "22";
                    }
                }
                labelPort.Visible = true;

                comboBoxPort.Visible = false;
                textBoxPort.Visible = true;
            }
        }

        public string StatusMessage { get; set; }

        private void RadioButtonTeraTerm_CheckedChanged(object sender, EventArgs e)
        {
            if (RadioButtonTeraTerm.Checked)
            {
                // The host box is hidden in this mode, but its text is kept and still saved by the
                // serial branch of ConnectButton_Click.
                credentials = tTermCredentials;
                if (credentials != null)
                {
                    TextBoxUserName.Text = credentials.UserName;
                }
                labelPort.Visible = true;
                comboBoxPort.Visible = true;
                textBoxPort.Visible = false;
                TextBoxHostName.Visible = false;
                label3.Visible = false;
            }
        }

        /// <summary>
        /// Writes a Tera Term macro that logs in to the serial console with the entered user name
        /// and password, and returns its path. First it sends Ctrl-C and Ctrl-D and waits one
        /// second for either the login prompt (result 1) or a ']$' shell prompt (result 2). On a
        /// shell prompt it logs out and falls through to the login. On a timeout (result 0) it
        /// sends returns, leaves the device menu with 'q', 'e' and 'x' keystrokes, and falls
        /// through to the logout and the login.
        /// </summary>
        private string CreateMacro()
        {
            List<string> lines = new List<string>();
            lines.Add("UsernamePrompt = 'login:'");
            lines.Add("Username = '" + TextBoxUserName.Text + "'");
            lines.Add("PasswordPrompt = 'Password:'");
            lines.Add("Password = '" + TextBoxPassword.Text + "'");
            lines.Add("SelectionPrompt = 'Make selection:'");
            lines.Add("Start = 'STARTING'");
            lines.Add("RebootPrompt = '(Y/N)'");
            lines.Add("RebootReloadPrompt = '(Y/N/R'");

            lines.Add("sendln");
            lines.Add("timeout = 1");
            lines.Add("send 3"); // user interrupt
            lines.Add("mpause 200");
            lines.Add("send 4"); // end of file
            lines.Add("mpause 200");
            lines.Add("send 4"); // end of file
            lines.Add("wait   UsernamePrompt ']$'");
            lines.Add("if result=1 then");
            lines.Add(" goto login");
            lines.Add("elseif result=2 then");
            lines.Add(" goto logout");
            lines.Add("else then");
            lines.Add(" sendln");
            lines.Add(" sendln");
            lines.Add(" sendln");
            lines.Add(" sendln");
            lines.Add(" wait   'B to Backup'");
            lines.Add(" if result=1 then");
            lines.Add("  send 'q'");
            lines.Add("  mpause 200");
            lines.Add("  pause 5");
            lines.Add(" endif");
            lines.Add(" send 'q'");
            lines.Add(" mpause 200");
            lines.Add(" send 'e'");
            lines.Add(" mpause 200");
            lines.Add(" send 'x'");
            lines.Add(" mpause 200");
            lines.Add(" send 3");
            lines.Add(" mpause 200");
            lines.Add(" send 4");
            lines.Add(" mpause 200");
            lines.Add("endif");
            lines.Add(":logout");
            lines.Add("send 3");
            lines.Add("mpause 200");
            lines.Add("send 4");
            lines.Add("mpause 200");

            lines.Add(":login");
            // The login steps wait up to three seconds at each prompt. If no password prompt
            // arrives, the macro shows a message and closes the terminal.
            lines.Add("timeout = 3");
            lines.Add("send 3");
            lines.Add("wait   UsernamePrompt");
            lines.Add("pause 1");
            lines.Add("sendln Username");
            lines.Add("wait   PasswordPrompt");
            lines.Add("if result=0 then");
            lines.Add("	messagebox 'Login failure' 'Send'");
            lines.Add(" goto endscript");
            lines.Add("endif");
            lines.Add("mpause 200");
            lines.Add("sendln Password");

            // After a successful login the macro jumps past closett, so the terminal stays open at
            // the logged-in session.
            lines.Add("goto endAll");
            lines.Add(":endscript");
            lines.Add("mpause 200");
            lines.Add("closett");
            lines.Add("end");
            lines.Add(":endAll");

            // All three .ttl builders write to this same file, so each call replaces the previous
            // macro. StartTerminal deletes it when the terminal exits.
            String path = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "Selnerel", "ACE", "upload.ttl" });
            System.IO.File.WriteAllLines(path, lines.ToArray());
            return path;
        }

        /// <summary>
        /// Builds a one-line macro holding a Tera Term connect command. Example: host "dev1", port
        /// "22", user "root" and an empty password give: connect 'dev1:22 /ssh /user=root'. With a
        /// password, it adds " /auth=password /passwd=" followed by the password.
        /// </summary>
        private string CreateSSHMacro()
        {
            List<string> lines = new List<string>();

            String logUpload;
            // With an empty port the ":port" part is left out.
            if (textBoxPort.Text.Length == 0)
            {
                logUpload = "connect '" + TextBoxHostName.Text + " /ssh";
            }
            else
            {
                logUpload = "connect '" + TextBoxHostName.Text + ":" + textBoxPort.Text + " /ssh";
            }
            if (TextBoxUserName.Text.Length > 0)
            {
                logUpload = logUpload + " /user=" + TextBoxUserName.Text;
            }
            if (TextBoxPassword.Text.Length > 0)
            {
                logUpload = logUpload + " /auth=password /passwd=" + TextBoxPassword.Text;
            }
            logUpload += "'";
            lines.Add(logUpload);

            String path = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "Selnerel", "ACE", "upload.ttl" });
            System.IO.File.WriteAllLines(path, lines.ToArray());
            return path;
        }

        /// <summary>
        /// Matches CreateMacro up to the password, then answers the menu prompts with '1' twice and
        /// 'Y' at the reboot prompt. With no jump to endAll it falls into endscript, so the
        /// terminal always closes at the end.
        /// </summary>
        private string CreateRebootMacro()
        {
            List<string> lines = new List<string>();
            lines.Add("UsernamePrompt = 'login:'");
            lines.Add("Username = '" + TextBoxUserName.Text + "'");
            lines.Add("PasswordPrompt = 'Password:'");
            lines.Add("Password = '" + TextBoxPassword.Text + "'");
            lines.Add("SelectionPrompt = 'Make selection:'");
            lines.Add("Start = 'STARTING'");
            lines.Add("RebootPrompt = '(Y/N)'");
            lines.Add("RebootReloadPrompt = '(Y/N/R'");

            lines.Add("sendln");
            lines.Add("timeout = 1");
            lines.Add("send 3"); // user interrupt
            lines.Add("mpause 200");
            lines.Add("send 4"); // end of file
            lines.Add("mpause 200");
            lines.Add("send 4"); // end of file
            lines.Add("wait   UsernamePrompt ']$'");
            lines.Add("if result=1 then");
            lines.Add(" goto login");
            lines.Add("elseif result=2 then");
            lines.Add(" goto logout");
            lines.Add("else then");
            lines.Add(" sendln");
            lines.Add(" sendln");
            lines.Add(" sendln");
            lines.Add(" sendln");
            lines.Add(" wait   'B to Backup'");
            lines.Add(" if result=1 then");
            lines.Add("  send 'q'");
            lines.Add("  mpause 200");
            lines.Add("  pause 5");
            lines.Add(" endif");
            lines.Add(" send 'q'");
            lines.Add(" mpause 200");
            lines.Add(" send 'e'");
            lines.Add(" mpause 200");
            lines.Add(" send 'x'");
            lines.Add(" mpause 200");
            lines.Add(" send 3");
            lines.Add(" mpause 200");
            lines.Add(" send 4");
            lines.Add(" mpause 200");
            lines.Add("endif");
            lines.Add(":logout");
            lines.Add("send 3");
            lines.Add("mpause 200");
            lines.Add("send 4");
            lines.Add("mpause 200");

            lines.Add(":login");
            lines.Add("timeout = 3");
            lines.Add("send 3");
            lines.Add("wait   UsernamePrompt");
            lines.Add("pause 1");
            lines.Add("sendln Username");
            lines.Add("wait   PasswordPrompt");
            lines.Add("if result=0 then");
            lines.Add("	messagebox 'Login failure' 'Send'");
            lines.Add(" goto endscript");
            lines.Add("endif");
            lines.Add("mpause 200");
            lines.Add("sendln Password");
            lines.Add("wait SelectionPrompt");
            lines.Add("sendln '1'");
            lines.Add("wait SelectionPrompt");
            lines.Add("sendln '1'");
            lines.Add("wait RebootPrompt");
            lines.Add("sendln 'Y'");

            lines.Add(":endscript");
            lines.Add("mpause 200");
            lines.Add("closett");
            lines.Add("end");

            String path = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "Selnerel", "ACE", "upload.ttl" });
            System.IO.File.WriteAllLines(path, lines.ToArray());
            return path;
        }

        /// <summary>
        /// Writes, one per line: the user name, the password, then the FTP-style commands dir, bin,
        /// put of the given file, bye and exit. The file goes to upload.txt beside the macros and
        /// is overwritten on each call.
        /// </summary>
        private string CreateFTPMacro(string file)
        {
            List<string> lines = new List<string>();
            lines.Add(TextBoxUserName.Text);
            lines.Add(TextBoxPassword.Text);
            lines.Add("dir");
            lines.Add("bin");
            lines.Add("put " + file);
            lines.Add("bye");
            lines.Add("exit");

            String path = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "Selnerel", "ACE", "upload.txt" });
            System.IO.File.WriteAllLines(path, lines.ToArray());
            return path;
        }

        /// <summary>
        /// Compresses a file into aceDataFolder\Upload and returns the path of the .gz file. The
        /// source directory is discarded and spaces in the name become underscores. Example:
        /// "C:\x\my cfg.xml" with isTmp false becomes "&lt;aceDataFolder&gt;\Upload\my cfg.xml"
        /// renamed to "my_cfg.xml.gz"; with isTmp true the suffix is ".tmp.gz". aceDataFolder must
        /// be non-null, or Path.Combine throws; the constructor taking three strings leaves it
        /// null.
        /// </summary>
        private string createGZipFile(string filename, bool isTmp)
        {
            string gzfile;
            string uploadPath = filename;
            string sourceFolderPath = Path.GetDirectoryName(filename);
            string sourceFileName = Path.GetFileName(filename);
            sourceFolderPath = Path.Combine(aceDataFolder, "Upload");
            if (!System.IO.Directory.Exists(sourceFolderPath))
            {
                System.IO.Directory.CreateDirectory(sourceFolderPath);
            }
            sourceFileName = sourceFileName.Replace(' ', '_');
            uploadPath = Path.Combine(sourceFolderPath, sourceFileName);
            if (isTmp)
            {
                gzfile = uploadPath + ".tmp.gz";
            }
            else
            {
                gzfile = uploadPath + ".gz";
            }
            // The whole source is read into memory before the output is opened. FileMode.Create
            // overwrites any earlier archive of the same name.
            byte[] filedata = File.ReadAllBytes(filename);

            using (FileStream fileToBeZippedAsStream = new FileStream(gzfile, FileMode.Create))
            {
                // leaveOpen is false, so disposing the gzip stream writes its trailer and also
                // closes the file stream.
                using (var gzipStream = new GZipStream(fileToBeZippedAsStream, CompressionMode.Compress, false))
                {
                    gzipStream.Write(filedata, 0, filedata.Length);
                }
            }

            return gzfile;
        }
    }
}
