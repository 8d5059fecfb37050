/*
 * Edits one configuration tree against its template inside a parent window. The tree comes from a
 * local XML file, or the configuration and its template are streamed from a repository service
 * over HTTP. The tree view mirrors the configuration nodes, and selecting a node builds one editor
 * control per property. Edits go through event handlers into the AceConfiguration objects, set
 * IsFileModified (which refreshes the title and save commands) and append lines to changeLog. Tree
 * nodes and configuration nodes are linked only by display name through FindNode, so node names
 * must stay unique.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.ServiceModel;
using EvvoNia;
using FieldBase;
using System.Drawing;
using System.Text;
using System.Net.NetworkInformation;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Remoting.Channels;

namespace ConfigEditor {
    public partial class ConfigForm : Form {

        /// <summary>
        /// Shared application settings. ConfigForm_Load reads the window and splitter layout from
        /// it, SaveSettings writes the layout back, and hcpOptionsMenuItem_Click writes the HCP
        /// choices.
        /// </summary>
        private ApplicationSettings settings;
        /// <summary>
        /// Repository service, or null for a plain local file. Null selects the local branch in
        /// RefreshWindow, SaveConfiguration and SaveAsConfiguration, and every checkout command
        /// handler then does nothing.
        /// </summary>
        private AceRepositoryInterface repository;
        /// <summary>
        /// Name, version, holder and checkout state of the open file. It stays null for a
        /// configuration created from a template until the first Save As, so the title reads "New
        /// File" and the first save is routed through SaveAsConfiguration.
        /// </summary>
        private RepositoryFileInfo fileInfo;
        /// <summary>
        /// User name sent with every checkout call and compared with fileInfo.UserName to decide
        /// whether this user holds the lock. SetRepository empties it when the repository is
        /// removed.
        /// </summary>
        private string repositoryUserAccount = string.Empty;
        /// <summary>
        /// Path the configuration XML is written to. The constructor points it at NewFile.xml in
        /// the CFG folder; loading or Save As replaces it.
        /// </summary>
        public string localConfigurationPath = string.Empty;
        /// <summary>
        /// Template XML path. Mismatch mappings are saved back to this file, so after the user
        /// picks a template elsewhere on disk, that chosen file is the one rewritten.
        /// </summary>
        public string localTemplatePath = string.Empty;
        private string aceDataFolder = string.Empty;
        /// <summary>
        /// A single tooltip component, reused for the description hint and for the help button
        /// text.
        /// </summary>
        private ToolTip toolTipHelp = new System.Windows.Forms.ToolTip();
        /// <summary>
        /// Icon list shared with the tree view. GetIconIndex looks entries up by upper-cased key.
        /// </summary>
        private ImageList imageList;
        /// <summary>
        /// Public colour with red 255, green 220 and blue 205.
        /// </summary>
        public Color fieldModifiedColor = Color.FromArgb(0xff, 0xdc, 0xcd);
        public AceConfiguration configuration;
        public AceTemplate template;
        /// <summary>
        /// Session change log built by AddChangeLog and shown by showChangeLog_Click. Every load
        /// and save adds a header block to it.
        /// </summary>
        public string changeLog = string.Empty;
        /// <summary>
        /// Backing field for IsFileModified. description_Click writes it directly and then calls
        /// RefreshWindow itself.
        /// </summary>
        private bool isFileModified;
        /// <summary>
        /// Value of the field control that last gained focus. OnFieldEnter sets it, and
        /// OnFieldLeave compares it with the new value to log a change and then resets it to empty.
        /// </summary>
        private string propValTemp = string.Empty;
        /// <summary>
        /// Field controls currently shown for the selected node. tvw_AfterSelect empties and
        /// refills it.
        /// </summary>
        private List<FieldBase.FieldBase> fields = new List<FieldBase.FieldBase>();
        /// <summary>
        /// Name of the node whose properties are shown. ObjectPropertiesChanged uses it as the
        /// lookup key, and change-log entries quote it.
        /// </summary>
        private string selectedObjectName = string.Empty;
        /// <summary>
        /// Set only at the end of ConfigForm_Load. Until then SaveSettings returns at once, so
        /// resize and splitter events raised while the form is built do not overwrite the stored
        /// layout.
        /// </summary>
        private bool formHasLoaded;
        /// <summary>
        /// Static, so a node copied in one configuration window can be pasted into another. It
        /// holds the node object returned by FindNode, not a snapshot, so later edits to that node
        /// before pasting appear in the paste.
        /// </summary>
        private static AceCfgNode copiedNode;
        /// <summary>
        /// Caller's request to open maximised whatever the stored setting says.
        /// </summary>
        private bool openMax;
        /// <summary>
        /// Set when resolving a mismatch adds a mapping to the template. The load methods or
        /// SaveTemplateIfNeeded then write the template XML and clear it.
        /// </summary>
        private bool templateAltered;
        /// <summary>
        /// Parent window. It is used to clamp the initial size, update the recent-files list after
        /// saves, and broadcast HCP setting changes.
        /// </summary>
        private MDIParent mdiParent;
        /// <summary>
        /// Tree node under the most recent right-click, set by tvw_Click. It is null when the click
        /// hit empty space, which cancels the context menu.
        /// </summary>
        private TreeNode contextTreeNode;

        /// <summary>
        /// Tells the host whether saving is currently allowed. ConfigForm_Load raises it with true;
        /// RefreshWindow raises it with false for read-only repository files.
        /// </summary>
        public event SaveButtonEnableHandler OnSaveButtonEnableHandler;
        public delegate void SaveButtonEnableHandler(bool status);

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigForm(string aceDataFolder, ImageList imageList, ApplicationSettings appSettings, bool openMax, MDIParent mdiParent, int iconSize) {
            // InitializeComponent must run first, because the lines below configure tvw and the
            // other controls it creates.
            InitializeComponent();
            this.settings = appSettings;
            this.aceDataFolder = aceDataFolder;
            this.imageList = imageList;
            // CreateFieldControl copies this into each new field control's AllowMinorErrors, so
            // minor errors start disallowed.
            this.AllowSoftError = false;
            this.openMax = openMax;
            this.mdiParent = mdiParent;

            tvw.ImageList = imageList;
            tvw.ShowLines = false;
            // Row height is the icon size plus 10 pixels, so 16-pixel icons give 26-pixel rows.
            // setSpace applies the same rule later.
            tvw.ItemHeight = iconSize + 10;

            // The CFG folder under the data folder is created now, so saving the default file and
            // later repository downloads have a folder to write into.
            this.localConfigurationPath = Path.Combine(this.aceDataFolder, RepositoryFileType.CFG.ToString());

            if (!Directory.Exists(this.localConfigurationPath)) {
                Directory.CreateDirectory(this.localConfigurationPath);
            }

            // Default target for a brand-new configuration until Save As chooses a real name.
            this.localConfigurationPath = Path.Combine(this.localConfigurationPath, "NewFile.xml");
        }

        /// <summary>
        /// When false, field controls built afterwards reject minor errors. setAllowMinorErrors
        /// changes controls that already exist.
        /// </summary>
        public bool AllowSoftError { get; set; }

        #region form controls

        /// <summary>
        /// Set from outside the form. When true, SaveConfiguration also compiles a UFF into
        /// HcpStorageLocation on every save, before the XML is written.
        /// </summary>
        public bool CompileForHcp { get; set; }
        public string HcpStorageLocation { get; set; }

        private void ConfigForm_Load(object sender, EventArgs e) {
            // Gives the form its own copy of the icon object instead of the instance loaded from
            // the designer resources.
            this.Icon = Icon.Clone() as Icon;

            // The designer builds all three splitters 1 pixel wide; they are widened to 3 pixels
            // here at runtime.
            this.splitContainerHeader.SplitterWidth = 3;
            this.splitContainerFields.SplitterWidth = 3;
            this.splitContainerMain.SplitterWidth = 3;

            // The form opens maximised if the stored setting or the caller asks for it. Otherwise
            // the stored size is used but kept 20 pixels inside the parent: with a parent 800 high
            // and a stored height of 900, the height becomes 780.
            this.WindowState = this.settings.IsChildMaximized || this.openMax ? FormWindowState.Maximized : FormWindowState.Normal;
            if (this.WindowState == FormWindowState.Normal) {
                if (this.settings.ConfigFrameSize.Height > mdiParent.Size.Height - 20) {
                    this.Height = mdiParent.Size.Height - 20;
                } else {
                    this.Height = this.settings.ConfigFrameSize.Height;
                }

                if (this.settings.ConfigFrameSize.Width > mdiParent.Size.Width - 20) {
                    this.Width = mdiParent.Size.Width - 20;
                } else {
                    this.Width = this.settings.ConfigFrameSize.Width;
                }
            }

            // MainSplit stores the right pane's width, measured from the right edge, so the
            // property pane keeps its size when the window size changes. A negative value, or one
            // leaving the tree under 10 pixels, falls back to 75%. For width 800, MainSplit 240
            // gives a distance of 560, while MainSplit 795 gives 600.
            if ((this.settings.MainSplit < 0) || ((this.splitContainerMain.Width - this.settings.MainSplit) < 10)) {
                this.splitContainerMain.SplitterDistance = (int)(this.splitContainerMain.Width * 0.75);
            }
            else {
                this.splitContainerMain.SplitterDistance = this.splitContainerMain.Width - this.settings.MainSplit;
            }

            // Same rule for the horizontal split. FieldsSplit is the height of the description
            // panel measured from the bottom, with a fallback of 75% of the height to the property
            // list.
            if ((this.settings.FieldsSplit < 0) || ((this.splitContainerFields.Height - this.settings.FieldsSplit) < 10)) {
                this.splitContainerFields.SplitterDistance = (int)(this.splitContainerFields.Height * 0.75);
            }
            else {
                this.splitContainerFields.SplitterDistance = this.splitContainerFields.Height - this.settings.FieldsSplit;
            }

            // HeaderSplit is stored as a direct distance. Values of 10 or less are ignored, which
            // leaves the designer's width for the name column.
            if (this.settings.HeaderSplit > 10) {
                this.splitContainerHeader.SplitterDistance = this.settings.HeaderSplit;
            }

            // Enables the host's save button on first show. RefreshWindow may disable it later for
            // read-only repository files.
            if (this.OnSaveButtonEnableHandler != null) {
                this.OnSaveButtonEnableHandler(true);
            }

            // From here on, resize and splitter events persist the layout through SaveSettings.
            this.formHasLoaded = true;
        }

        #endregion

        #region object configuration management

        /// <summary>
        /// Lets the user locate a template that is not at the expected path. It returns the chosen
        /// path, or an empty string on cancel, which makes the caller's File.Exists check fail.
        /// </summary>
        private string OpenLocalTemplateFile(string pathToMissingFile) {
            string selectedFile = String.Empty;

            // The expected folder is created if missing so the dialog can open inside it.
            string dirToOpen = Path.GetDirectoryName(pathToMissingFile);
            if (!Directory.Exists(dirToOpen)) {
                Directory.CreateDirectory(dirToOpen);
            }

            using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog()) {
                openFileDialog.InitialDirectory = dirToOpen;
                openFileDialog.Filter = "Configuration Files (*.xml)|*.xml|All Files (*.*)|*.*";
                openFileDialog.FilterIndex = 1;
                openFileDialog.RestoreDirectory = true;
                openFileDialog.Multiselect = false;
                openFileDialog.Title = string.Format("Locate the template file: {0}", Path.GetFileName(pathToMissingFile));

                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    selectedFile = openFileDialog.FileName;
                }
            }

            return selectedFile;
        }

        public bool LoadConfiguration(string pathToConfigurationFile) {
            // Opens a local configuration file. It returns true only when a template was found and
            // the tree was built; otherwise it reports the problem and closes the form.
            bool success = false;

            // Local loads always start without a repository. Callers attach one afterwards through
            // SetRepository, and filePropertiesItem_Click restores it after a reload.
            this.repository = null;
            // A fresh fileInfo carries only the file name, so RefreshWindow titles the window by
            // file name.
            this.fileInfo = new RepositoryFileInfo();
            this.fileInfo.FileName = Path.GetFileNameWithoutExtension(pathToConfigurationFile);
            this.localConfigurationPath = pathToConfigurationFile;

            this.configuration = new AceConfiguration();
            this.configuration.ParseFromXml(this.localConfigurationPath);
            // An empty entry adds a header block with the configuration name and last-saved time
            // to the session log.
            this.AddChangeLog("");

            // The comparison ignores case. If they differ, the file name wins and the file is
            // marked modified: a file Plant2.xml whose Name property reads "Plant1" becomes
            // "Plant2".
            if (string.Compare(this.fileInfo.FileName, this.configuration.Properties.Name, true) != 0) {
                MessageBox.Show("Updated configuration 'Name' property to match current filename.");
                this.configuration.Properties.Name = this.fileInfo.FileName;
                this.AddChangeLog("Updated configuration 'Name' property to match current filename.");
                this.IsFileModified = true;
            }

            // The stored template name may carry a .xml suffix in any case. It is stripped and
            // written back so the path below appends ".xml" exactly once; "Base.XML" becomes
            // "Base".
            string requiredTemplateName = this.configuration.Properties.BaseTemplateName;
            if (!string.IsNullOrEmpty(requiredTemplateName)) {
                if (requiredTemplateName.EndsWith(".xml", true, null)) {
                    requiredTemplateName = requiredTemplateName.Substring(0, requiredTemplateName.ToLower().LastIndexOf(".xml"));
                    this.configuration.Properties.BaseTemplateName = requiredTemplateName;
                }

                // Templates are expected in the TMP folder under the data folder, which is created
                // if missing.
                this.localTemplatePath = Path.Combine(this.aceDataFolder, RepositoryFileType.TMP.ToString());
                if (!Directory.Exists(this.localTemplatePath)) {
                    Directory.CreateDirectory(this.localTemplatePath);
                }

                this.localTemplatePath = Path.Combine(this.localTemplatePath, requiredTemplateName + ".xml");
                // If the template is not there, the user may pick one anywhere. The returned path
                // replaces localTemplatePath, so later template saves write to the picked file.
                if (!File.Exists(this.localTemplatePath)) {
                    this.localTemplatePath = OpenLocalTemplateFile(this.localTemplatePath);
                }

                if (File.Exists(this.localTemplatePath)) {
                    this.template = new AceTemplate();
                    this.template.ParseFromXml(this.localTemplatePath);

                    // Compiled file names are recalculated from the template before the tree is
                    // built, so instance lookups during population see current names.
                    this.configuration.RefreshCompiledFilenames(this.template);

                    this.tvw.Nodes.Clear();
                    // Building the tree may prompt for unknown node types and record mappings in
                    // the template. The template is written afterwards, so those mappings apply
                    // automatically on the next load.
                    PopulateObjectTree(null, this.configuration.Nodes);

                    if (templateAltered) {
                        this.template.SaveToXml(this.localTemplatePath);
                        templateAltered = false;
                    }

                    RefreshWindow();
                    success = true;
                }
                else {
                    // Template still missing after the dialog: the form is closed and false is
                    // returned.
                    System.Windows.Forms.MessageBox.Show(string.Format("Please import the template named: {0}", requiredTemplateName), "Template file not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                }
            }
            else {
                // A configuration without a base template name cannot be shown, so the form
                // closes.
                MessageBox.Show("The configuration file does not specify a template", "Invalid configuration file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }

            return success;
        }

        /// <summary>
        /// Creates a new configuration from a local template file. Nothing happens if the file does
        /// not exist. fileInfo is left untouched, so for a fresh form the first save asks for a
        /// name.
        /// </summary>
        public void CreateConfiguration(string pathToTemplateFile) {
            if (File.Exists(pathToTemplateFile)) {
                this.localTemplatePath = pathToTemplateFile;

                this.template = new AceTemplate();
                this.template.ParseFromXml(this.localTemplatePath);

                this.configuration = new AceConfiguration();
                // The new configuration takes its initial node tree from the template.
                this.configuration.InitializeFromTemplate(this.template);
                this.AddChangeLog("");
                this.configuration.RefreshCompiledFilenames(this.template);

                this.tvw.Nodes.Clear();
                PopulateObjectTree(null, this.configuration.Nodes);
                RefreshWindow();
            }
        }

        /// <summary>
        /// Creates a new configuration from a template held in the repository, at the version given
        /// in templateFileInfo. The downloaded template is written into the local TMP folder.
        /// </summary>
        public void CreateConfiguration(AceRepositoryInterface repository, string repositoryUser, string repositoryAddress, RepositoryFileInfo templateFileInfo) {
            this.repository = repository;
            this.repositoryUserAccount = repositoryUser;

            this.localTemplatePath = Path.Combine(this.aceDataFolder, RepositoryFileType.TMP.ToString());
            if (!Directory.Exists(this.localTemplatePath)) {
                Directory.CreateDirectory(this.localTemplatePath);
            }

            this.localTemplatePath = Path.Combine(this.localTemplatePath, templateFileInfo.FileName);

            // The extension check ignores case; ".xml" is appended only when missing, so "Base"
            // and "Base.XML" both give usable paths.
            if (!localTemplatePath.EndsWith(".xml", true, null)) {
                localTemplatePath = localTemplatePath + ".xml";
            }

            // If the download fails, StreamFileFromRepository has already shown a message. The
            // form then stays open with an empty tree.
            if (StreamFileFromRepository(localTemplatePath, repositoryAddress, templateFileInfo.FileName,
                                         templateFileInfo.Version, RepositoryFileType.TMP)) {
                this.template = new AceTemplate();
                this.template.ParseFromXml(this.localTemplatePath);

                this.configuration = new AceConfiguration();
                this.configuration.InitializeFromTemplate(this.template);
                this.AddChangeLog("");
                this.configuration.RefreshCompiledFilenames(this.template);

                this.tvw.Nodes.Clear();
                PopulateObjectTree(null, this.configuration.Nodes);
                RefreshWindow();
            }
        }

        /// <summary>
        /// Opens a configuration from the repository. It downloads the configuration at the version
        /// in fileInfo, then its template, passing -1 as the template version. Unlike the local
        /// overload it neither renames to match the file nor lets the user locate a missing
        /// template; if either download fails the tree stays empty.
        /// </summary>
        public void LoadConfiguration(AceRepositoryInterface repository, string repositoryUser, string repositoryAddress, RepositoryFileInfo fileInfo) {
            this.repository = repository;
            this.repositoryUserAccount = repositoryUser;
            this.fileInfo = fileInfo;

            this.localConfigurationPath = Path.Combine(this.aceDataFolder, RepositoryFileType.CFG.ToString());
            if (!Directory.Exists(this.localConfigurationPath)) {
                Directory.CreateDirectory(this.localConfigurationPath);
            }

            // fileInfo.FileName is combined into the local path here. StreamFileFromRepository
            // checks that the result stays inside the CFG folder before writing.
            this.localConfigurationPath = Path.Combine(this.localConfigurationPath, fileInfo.FileName);

            if (!localConfigurationPath.EndsWith(".xml", true, null)) {
                localConfigurationPath = localConfigurationPath + ".xml";
            }

            if (StreamFileFromRepository(localConfigurationPath, repositoryAddress, fileInfo.FileName,
                                         fileInfo.Version, RepositoryFileType.CFG)) {
                this.configuration = new AceConfiguration();
                this.configuration.ParseFromXml(this.localConfigurationPath);
                this.AddChangeLog("");
                string requiredTemplateName = this.configuration.Properties.BaseTemplateName;

                if (!string.IsNullOrEmpty(requiredTemplateName)) {

                    // Same suffix stripping as the local load, so the template path below gets a
                    // single ".xml".
                    if (requiredTemplateName.EndsWith(".xml", true, null)) {
                        requiredTemplateName = requiredTemplateName.Substring(0, requiredTemplateName.ToLower().LastIndexOf(".xml"));
                        this.configuration.Properties.BaseTemplateName = requiredTemplateName;
                    }

                    this.localTemplatePath = Path.Combine(this.aceDataFolder, RepositoryFileType.TMP.ToString());
                    if (!Directory.Exists(this.localTemplatePath)) {
                        Directory.CreateDirectory(this.localTemplatePath);
                    }

                    this.localTemplatePath = Path.Combine(this.localTemplatePath, requiredTemplateName + ".xml");

                    if (StreamFileFromRepository(localTemplatePath, repositoryAddress, requiredTemplateName,
                                                 -1, RepositoryFileType.TMP)) {
                        this.template = new AceTemplate();
                        this.template.ParseFromXml(this.localTemplatePath);

                        this.configuration.RefreshCompiledFilenames(this.template);

                        this.tvw.Nodes.Clear();
                        PopulateObjectTree(null, this.configuration.Nodes);

                        // Mappings chosen during tree population are written to the local template
                        // copy only, not to the repository.
                        if (templateAltered) {
                            this.template.SaveToXml(this.localTemplatePath);
                            templateAltered = false;
                        }

                        RefreshWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Downloads one file into the local folder for its type. It first checks that the
        /// destination resolves inside aceDataFolder\&lt;type&gt;, then reads the file as a stream
        /// over BasicHttpBinding and writes its bytes to disk. Any exception, including a failed
        /// folder check, shows one message and returns false.
        /// </summary>
        private bool StreamFileFromRepository(string pathToFile, string repoAddress, string fileName, int fileVersion, RepositoryFileType fileType) {
            bool success = false;

            try {
                // The file name comes from repository data or user input. A name such as
                // "..\x.xml" would resolve outside the folder and is rejected here before anything
                // is written.
                if (!IsPathInsideFolder(pathToFile, Path.Combine(this.aceDataFolder, fileType.ToString()))) {
                    throw new UnauthorizedAccessException(string.Format("The file {0} is outside the local {1} folder.", Path.GetFileName(pathToFile), fileType));
                }

                // retrieve file from the repository
                BasicHttpBinding httpBinding = new BasicHttpBinding();
                // Streamed transfer avoids buffering the whole message in the binding. The body is
                // still collected in memory below before writing.
                httpBinding.TransferMode = TransferMode.Streamed;
                // 4194304 bytes is 4 MiB. A larger reply fails the receive and ends up in the
                // catch.
                httpBinding.MaxReceivedMessageSize = 4194304; // 4MB max per download file

                // The host address is inserted into a fixed HTTP endpoint on port 8000.
                EndpointAddress address = new EndpointAddress(string.Format("http://{0}:8000/AceFileRepository", repoAddress));

                ChannelFactory<AceRepositoryFileInterface> factory = new ChannelFactory<AceRepositoryFileInterface>(httpBinding, address);
                AceRepositoryFileInterface clientChannel = factory.CreateChannel();
                System.IO.Stream stream = clientChannel.GetRepositoryFile(fileName, fileVersion, fileType);
                MemoryStream ms = new MemoryStream();
                // The whole response is copied into memory, then written in one call, which
                // replaces any existing file at the path.
                stream.CopyTo(ms);
                byte[] contents = ms.ToArray();
                if (contents != null) {
                    File.WriteAllBytes(pathToFile, contents);
                }

                factory.Close();
                success = true;
                stream.Close();
            }
            catch (Exception) {
                MessageBox.Show(string.Format("Failed to open the file: {0}", Path.GetFileName(pathToFile)), "ACE");
            }

            return success;
        }

        /// <summary>
        /// Normalises both paths to full form, trims any trailing separators from the folder and
        /// adds exactly one, so C:\d\CFG does not match C:\d\CFG2\a.xml. The comparison ignores
        /// case. For example, C:\d\CFG\..\TMP\a.xml resolves to C:\d\TMP\a.xml and fails for folder
        /// C:\d\CFG.
        /// </summary>
        private static bool IsPathInsideFolder(string path, string folder) {
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Attaches or detaches the repository for an open file. When attaching with a known file,
        /// fileInfo is replaced by a copy of the repository's current record so checkout state is
        /// fresh. If the repository has no record, the old fileInfo stays.
        /// </summary>
        public void SetRepository(AceRepositoryInterface repository, string repositoryUser) {
            this.repository = repository;

            if (repository == null) {
                this.repositoryUserAccount = string.Empty;
            }
            else {
                this.repositoryUserAccount = repositoryUser;
                if (this.fileInfo != null) {
                    RepositoryFileInfo fileInfo = repository.GetRepositoryCurrentFileVersion(this.fileInfo.FileName, RepositoryFileType.CFG);
                    if (fileInfo != null) {
                        this.fileInfo = new RepositoryFileInfo(fileInfo);
                    }
                }
            }

            RefreshWindow();
        }

        /// <summary>
        /// Rebuilds the title and command states from fileInfo, repository and IsFileModified. The
        /// title is the file name or "New File", plus "*" when modified and " - READ-ONLY" when
        /// locked elsewhere; for example "Plant2*".
        /// </summary>
        private void RefreshWindow() {
            StringBuilder title = new StringBuilder();
            if (this.fileInfo == null) {
                title.Append("New File");
            }
            else {
                title.Append(this.fileInfo.FileName);
            }

            if (this.IsFileModified) {
                title.Append('*');
            }

            // Local file or unnamed new file: both save commands are enabled and all repository
            // commands are off.
            if ((this.repository == null) || (this.fileInfo == null)) {
                this.Text = title.ToString();

                this.saveItem.Enabled = true;
                if (this.OnSaveButtonEnableHandler != null) {
                    this.OnSaveButtonEnableHandler(true);
                }
                this.saveAsItem.Enabled = true;

                this.checkInMenuItem.Enabled = false;
                this.checkOutMenuItem.Enabled = false;
                this.undoCheckoutMenuItem.Enabled = false;
                this.overrideCheckoutMenuItem.Enabled = false;
                this.versionHistoryMenuItem.Enabled = false;
            }
            else {
                this.versionHistoryMenuItem.Enabled = true;

                bool isReadonly = true;
                // Editing is allowed when the file is checked out to the current repository user,
                // or when the repository does not hold it (NOT_EXIST). Every other state, including checkout by someone else, is
                // read-only.
                if ((this.fileInfo.RepositoryState == RepositoryFileState.LOCKED) && this.fileInfo.UserName.Equals(repositoryUserAccount)) {
                    isReadonly = false;
                }
                else if (this.fileInfo.RepositoryState == RepositoryFileState.NOT_EXIST) {
                    isReadonly = false;
                }

                if (isReadonly) {
                    title.Append(" - READ-ONLY");
                }

                this.Text = title.ToString();

                // Save As is disabled together with Save, so a read-only file cannot be written
                // under a new name from this window.
                this.saveItem.Enabled = !isReadonly;
                this.saveAsItem.Enabled = !isReadonly;
                if (this.OnSaveButtonEnableHandler != null) {
                    this.OnSaveButtonEnableHandler(!isReadonly);
                }

                // Menu states by repository state: NOT_EXIST disables all checkout commands. Not
                // checked out offers Check Out. Checked out to this user offers Check In and Undo.
                // Checked out to someone else offers only Override.
                if (this.fileInfo.RepositoryState == RepositoryFileState.NOT_EXIST) {
                    this.checkInMenuItem.Enabled = false;
                    this.checkOutMenuItem.Enabled = false;
                    this.undoCheckoutMenuItem.Enabled = false;
                    this.overrideCheckoutMenuItem.Enabled = false;
                }
                else if (this.fileInfo.RepositoryState == RepositoryFileState.RELEASED) {
                    this.checkInMenuItem.Enabled = false;
                    this.checkOutMenuItem.Enabled = true;
                    this.undoCheckoutMenuItem.Enabled = false;
                    this.overrideCheckoutMenuItem.Enabled = false;
                }
                else if (this.fileInfo.UserName.Equals(this.repositoryUserAccount)) {
                    this.checkInMenuItem.Enabled = true;
                    this.checkOutMenuItem.Enabled = false;
                    this.undoCheckoutMenuItem.Enabled = true;
                    this.overrideCheckoutMenuItem.Enabled = false;
                }
                else {
                    this.checkInMenuItem.Enabled = false;
                    this.checkOutMenuItem.Enabled = false;
                    this.undoCheckoutMenuItem.Enabled = false;
                    this.overrideCheckoutMenuItem.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Returns the image index for an icon key, upper-casing the key first. A disabled node
        /// always gets DISABLED.ICO whatever its type, and an unknown icon falls back to
        /// GENERIC.ICO. If that key is also absent the result is -1.
        /// </summary>
        private int GetIconIndex(string iconName, bool enabled) {
            int index = this.imageList.Images.IndexOfKey(iconName.ToUpper());
            if (!enabled) {
                index = this.imageList.Images.IndexOfKey("DISABLED.ICO");
            }
            else if (index == -1) {
                index = this.imageList.Images.IndexOfKey("GENERIC.ICO");
            }

            return index;
        }

        /// <summary>
        /// Gives the image itself for the Add Child submenu items, using the same selection rules
        /// as GetIconIndex.
        /// </summary>
        private Image GetIcon(string iconName, bool enabled) {
            int iconIndex = GetIconIndex(iconName, enabled);

            return this.imageList.Images[iconIndex];
        }

        /// <summary>
        /// Adds one configuration node and, recursively, its children to the tree. If the template
        /// lacks the node's type, a stored mapping is tried first; otherwise the user chooses a
        /// replacement type, None or Delete Node. It returns false only for Delete Node, and the
        /// parent call then deletes that child from the configuration. With None or a cancelled
        /// dialog, the node and its subtree stay in the configuration but are not shown.
        /// </summary>
        private bool PopulateObjectTree(TreeNode parent, AceCfgNode node) {
            bool nodeLoaded = true;
            string objectType = node.ObjectType;
            AceNodeType nodeType = template.FindNodeOfType(objectType);

            if (nodeType == null) {
                string replace = "";
                // Mapping keys have spaces removed, so "Analog Input" is looked up as
                // "AnalogInput". A hit renames the node's type silently and marks the file
                // modified.
                if (template.DefaultProperties.mismatches.TryGetValue(objectType.Replace(" ", ""), out replace)) {
                    nodeType = template.FindNodeOfType(replace);
                    node.ObjectType = replace;
                    AddChangeLog("Substituted mismatched object name '" + objectType + "' with '" + replace + "'");
                    IsFileModified = true;
                } else {
                    using (TemplateNodeChooser dlg = new TemplateNodeChooser()) {
                        if (parent == null) {
                            dlg.InfoLabel.Text = "Template missing the type: " + objectType + ". Please select the node that matches, None to skip this node or Delete to remove the node.";
                        }
                        else {
                            dlg.InfoLabel.Text = "Template missing the type: " + objectType + " under " + parent.Text + ". Please select the node that matches, None to skip this node or Delete to remove the node.";
                        }

                        // The choices are None, Delete Node, then the template's type names
                        // sorted; each key and value is the same text.
                        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                        List<string> keys = new List<string>();
                        foreach (string key in template.NodeList.Keys) {
                            keys.Add(key);
                        }
                        keys.Sort();

                        list.Add(new KeyValuePair<string, string>("None", "None"));
                        list.Add(new KeyValuePair<string, string>("Delete Node", "Delete Node"));
                        foreach (string key in keys) {
                            list.Add(new KeyValuePair<string, string>(key, key));
                        }
                        // Clearing DataSource first resets the previous binding before the new
                        // list is assigned.
                        dlg.NodeComboBox.DataSource = null;
                        dlg.NodeComboBox.DataSource = list;
                        dlg.NodeComboBox.DisplayMember = "Key";
                        dlg.NodeComboBox.ValueMember = "Value";
                        dlg.StartPosition = FormStartPosition.CenterParent;
                        dlg.Owner = this.Owner;
                        // The combo box's text is read back. An empty text, like a cancelled
                        // dialog, leaves nodeType null, which skips the node.
                        if (dlg.ShowDialog() == DialogResult.OK && dlg.NodeComboBox.Text.Length > 0) {
                            string replacementNode = dlg.NodeComboBox.Text;
                            if (replacementNode.Equals("Delete Node")) {
                                nodeLoaded = false;
                                AddChangeLog("Deleted node " + objectType);
                                IsFileModified = true;
                            }
                            else if (!replacementNode.Equals("None")) {
                                nodeType = template.FindNodeOfType(replacementNode);
                                node.ObjectType = replacementNode;
                                // Add cannot collide here, because TryGetValue has just failed for
                                // the same key. The mapping makes later loads substitute
                                // automatically; templateAltered tells the caller to save the
                                // template.
                                template.DefaultProperties.mismatches.Add(objectType.Replace(" ", ""), replacementNode);
                                AddChangeLog("Replaced mismatched node '" + objectType + "' with '" + replacementNode + "'");
                                IsFileModified = true;
                                templateAltered = true;
                            }
                        }
                    }
                }
            }

            // nodeType is null after None, Delete Node or a cancelled dialog, so no tree node is
            // created and the children are not visited.
            if (nodeType != null) {
                // Add new node to the tree in its proper location.
                string iconName = nodeType.IconFileName;
                int iconIndex = GetIconIndex(iconName, node.Enabled);
                TreeNode newNode = new TreeNode(node.Name);
                // The tooltip is capped at 1000 characters, the same cap setDescriptionText uses.
                newNode.ToolTipText = node.Description.Substring(0, Math.Min(node.Description.Length, 1000));
                newNode.ImageIndex = iconIndex;
                newNode.SelectedImageIndex = iconIndex;

                if (parent == null) {
                    this.tvw.Nodes.Add(newNode);
                }
                else {
                    parent.Nodes.Add(newNode);
                }

                // Add children of this node.
                if ((node.Children != null) && (node.Children.Count > 0)) {
                    // Rejected children are collected and deleted after the loop, since deleting
                    // from node.Children while enumerating it would make the enumerator throw.
                    List<string> invalidNodes = new List<string>();
                    foreach (AceCfgNode childNode in node.Children) {
                        if (!PopulateObjectTree(newNode, childNode)) {
                            invalidNodes.Add(childNode.Name);
                        }
                    }

                    // delete any invalid nodes
                    foreach (string childName in invalidNodes) {
                        configuration.DeleteNode(childName);
                    }
                }
            }

            return nodeLoaded;
        }

        #endregion

        #region form controls

        /// <summary>
        /// Handler attached to every field control's FieldGotFocus in CreateFieldControl.
        /// </summary>
        private void OnFieldGotFocus(object sender, EventArgs e) {
        }

        /// <summary>
        /// Copies the header's name-column width into every field control's SplitterWidth, so each
        /// row's name and value columns line up with the header labels. It then persists the
        /// layout.
        /// </summary>
        private void splitContainerHeader_SplitterMoved(object sender, SplitterEventArgs e) {
            int mainSplitterDistance = this.splitContainerHeader.SplitterDistance;
            if ((mainSplitterDistance > 0) && (this.fieldsPanel.Controls.Count > 0)) {
                // Layout is suspended around the loop so the field rows are laid out once rather
                // than once per control.
                this.splitContainerFields.SuspendLayout();
                foreach (Control control in this.fieldsPanel.Controls) {
                    FieldBase.FieldBase fieldControl = control as FieldBase.FieldBase;
                    if (fieldControl != null) {
                        fieldControl.SplitterWidth = mainSplitterDistance;
                    }
                }
                this.splitContainerFields.ResumeLayout();
            }

            SaveSettings();
        }

        /// <summary>
        /// Returns true when any node anywhere in the configuration already has the name, since
        /// tree nodes are matched to configuration nodes by name alone. A null or empty name never
        /// conflicts.
        /// </summary>
        private bool CheckForNameConflict(string newName) {
            bool hasConflict = false;
            if (!string.IsNullOrEmpty(newName)) {
                if (this.configuration.FindNode(newName) != null) {
                    hasConflict = true;
                }
            }

            return hasConflict;
        }

        /// <summary>
        /// Applies a tree label edit to the configuration node. e.Label is null when the edit was
        /// cancelled or left unchanged, and that case is rejected with the blank names.
        /// </summary>
        private void tvw_AfterLabelEdit(object sender, NodeLabelEditEventArgs e) {
            string newValue = e.Label;
            string oldValue = e.Node.Text;
            if (string.IsNullOrEmpty(newValue)) {
                // name can't be blank
                e.CancelEdit = true;

                return;
            }

            // Cancelling keeps the old label, so the tree and the configuration keep matching
            // names.
            if (CheckForNameConflict(newValue)) {
                e.CancelEdit = true;
                MessageBox.Show("This new name conficts with an existing object name. Choose a different name.", "ACE name conflict");
            }
            else {
                // update item's display value
                AceCfgNode cfgNode = this.configuration.FindNode(oldValue);
                if ((cfgNode != null) && (!cfgNode.Name.Equals(newValue))) {
                    AddChangeLog("Changed object name from " + cfgNode.Name + " to " + newValue);
                    cfgNode.Name = newValue;
                    IsFileModified = true;
                }
            }
        }

        /// <summary>
        /// Depends on tvw_Click having stored the node under the same right-click.
        /// </summary>
        private void contextTreeMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            // The commands are set up for the node that was right-clicked; over empty space there
            // is none.
            e.Cancel = this.contextTreeNode == null;
        }

        /// <summary>
        /// Prepares the context menu on a right-click. It selects the node under the pointer and
        /// rebuilds Add Child from the template's allowed child types, each tagged with its first
        /// free instance number. It also enables Delete only below the root, enables Paste when the
        /// copied node's type is on offer, and picks Expand or Collapse from the node's state.
        /// </summary>
        private void tvw_Click(object sender, EventArgs e) {
            // Only mouse clicks arrive as MouseEventArgs; other Click sources are ignored.
            MouseEventArgs evnt = e as MouseEventArgs;
            if (evnt != null && evnt.Button == MouseButtons.Right) {
                this.contextTreeNode = this.tvw.GetNodeAt(evnt.X, evnt.Y);
                if (this.contextTreeNode != null) {
                    this.tvw.SelectedNode = this.contextTreeNode;

                    // Lookup is by the node's text, which relies on names being unique.
                    AceCfgNode cfgNode = this.configuration.FindNode(this.contextTreeNode.Text);
                    if (cfgNode != null) {
                        AceNodeType nodeType = this.template.FindNodeOfType(cfgNode.ObjectType);
                        if (nodeType != null) {

                            // rebuild the object creation list
                            addChildMenuItem.DropDownItems.Clear();
                            List<ToolStripMenuItem> childItems = new List<ToolStripMenuItem>();
                            if (nodeType.Children.Count > 0) {
                                foreach (string childName in nodeType.Children) {
                                    AceNodeType childNode = this.template.FindNodeOfType(childName);
                                    if (childNode != null) {
                                        // Child types with no free instance left return -1 and are
                                        // left out of the menu. For example, with range 1 to 4 and
                                        // instances 1 and 2 in use, the item is tagged 3.
                                        int instance = NextInstanceOfChildType(childNode.MinimumInstance, childNode.MaximumInstance,
                                                                               cfgNode.GetObjectInstance(this.template), childName);
                                        if (instance != -1) {
                                            ToolStripMenuItem menuItem = new ToolStripMenuItem(childName);
                                            menuItem.ImageScaling = ToolStripItemImageScaling.None;
                                            menuItem.Image = GetIcon(childNode.IconFileName, true);
                                            menuItem.Click += new EventHandler(addChildMenuItem_Click);
                                            menuItem.Tag = instance;
                                            childItems.Add(menuItem);
                                        }
                                    }
                                }
                            }

                            if (childItems.Count > 0) {
                                addChildMenuItem.DropDownItems.AddRange(childItems.ToArray());
                            }

                            addChildMenuItem.Enabled = childItems.Count > 0;
                            // The root cannot be deleted.
                            deleteChildMenuItem.Enabled = (this.contextTreeNode.Parent != null);

                            pasteNodeToolStripMenuItem.Enabled = false;
                            // The type check ignores case. When the copied type matches an offered
                            // child, Paste's Tag receives that offer's free instance, which
                            // pasteNode uses if the copied instance is already taken.
                            if (copiedNode != null) {
                                foreach (ToolStripMenuItem item in childItems) {
                                    if (item.Text.Equals(copiedNode.ObjectType, StringComparison.OrdinalIgnoreCase)) {
                                        pasteNodeToolStripMenuItem.Enabled = true;
                                        pasteNodeToolStripMenuItem.Tag = item.Tag;
                                    }
                                }
                            }

                            // SelectedNode was set to contextTreeNode above, so this reads the
                            // right-clicked node's state.
                            if (this.tvw.SelectedNode.IsExpanded) {
                                expandBranchToolStripMenuItem.Enabled = false;
                                collapseBranchToolStripMenuItem.Enabled = true;
                            }
                            else {
                                expandBranchToolStripMenuItem.Enabled = true;
                                collapseBranchToolStripMenuItem.Enabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans minInstance to maxInstance inclusive and returns the first number whose compiled
        /// file name, built from the parent instance and child type, does not already exist in the
        /// configuration. It returns -1 when every number is taken or the range is empty; with a
        /// range of 0 to 0 only instance 0 is tried.
        /// </summary>
        private int NextInstanceOfChildType(int minInstance, int maxInstance, string parentInstance, string childType) {
            int nextInstanceNumber = -1;

            for (int i = minInstance; i <= maxInstance; i++) {
                string newCompiledFilename = this.template.GenerateCompiledFilename(parentInstance, i, childType);
                if (!this.configuration.HasMatchingCompiledFilename(newCompiledFilename, null)) {
                    nextInstanceNumber = i;
                    break;
                }
            }

            return nextInstanceNumber;
        }

        /// <summary>
        /// Rebuilds the property pane for a selection. A null e means the current SelectedNode is
        /// used, which lets code call this directly.
        /// </summary>
        private void tvw_AfterSelect(object sender, TreeViewEventArgs e) {
            // clear form
            this.fieldsPanel.SuspendLayout();
            // Disposing a child control removes it from the Controls collection, so the loop runs
            // from the end to keep the remaining indexes valid.
            for (int ct = this.fieldsPanel.Controls.Count - 1; ct >= 0; --ct) {
                this.fieldsPanel.Controls[ct].Dispose();
            }

            this.fieldsPanel.Controls.Clear();
            this.fields.Clear();
            this.fieldsPanel.ResumeLayout();

            TreeNode selNode = null;
            if (e == null) {
                selNode = tvw.SelectedNode;
            }
            else {
                selNode = e.Node;
            }

            string nodeText = selNode.Text;
            this.selectedObjectName = nodeText;
            AceCfgNode cfgNode = this.configuration.FindNode(nodeText);

            // A node whose name has no configuration match, or whose type is missing from the
            // template, leaves the pane empty.
            if (cfgNode != null) // need the data, sometimes wrong node will be selected.
            {
                AceNodeType nodeType = this.template.FindNodeOfType(cfgNode.ObjectType);

                if (nodeType != null) {
                    // Handlers are detached while the controls are filled, so the programmatic
                    // values below are not logged or flagged as edits, then reattached. Removing
                    // with a new delegate works because delegates compare by target and method.
                    this.TextBoxDescription.TextChanged -= this.ObjectPropertiesChanged;
                    this.TextBoxInstanceNumber.TextChanged -= this.ObjectPropertiesChanged;
                    this.TextBoxInstanceNumber.Validating -= new System.ComponentModel.CancelEventHandler(this.TextBoxInstanceNumber_Validating);
                    this.CheckBoxUffExternal.CheckedChanged -= this.ObjectPropertiesChanged;
                    this.CheckBoxEnabled.CheckedChanged -= this.CheckBoxEnabled_CheckedChanged;

                    this.LabelObjectType.Text = string.Format("Object Type: {0} ({1})", cfgNode.ObjectType, cfgNode.DownloadFilename);
                    this.TextBoxInstanceNumber.Text = cfgNode.Instance.ToString();
                    this.setDescriptionText(cfgNode.Description);
                    this.CheckBoxUffExternal.Checked = cfgNode.IsUffExternal;
                    this.CheckBoxEnabled.Checked = cfgNode.Enabled;

                    this.TextBoxDescription.TextChanged += this.ObjectPropertiesChanged;
                    this.TextBoxInstanceNumber.TextChanged += this.ObjectPropertiesChanged;
                    this.TextBoxInstanceNumber.Validating += new System.ComponentModel.CancelEventHandler(this.TextBoxInstanceNumber_Validating);
                    this.CheckBoxUffExternal.CheckedChanged += this.ObjectPropertiesChanged;
                    this.CheckBoxEnabled.CheckedChanged += this.CheckBoxEnabled_CheckedChanged;

                    toolTipHelp.SetToolTip(this.label4, "Double-click on \"Description:\" to open edit window.");
                    toolTipHelp.SetToolTip(this.TextBoxDescription, "Double-click on \"Description:\" to open edit window.");

                    // When the template defines more fields than the node has, the missing ones
                    // are created from their definitions at the template's position. For template
                    // A,B,C and node A,C, B is missing at position 1 and is inserted there, giving
                    // A,B,C; a position past the end appends instead.
                    if (nodeType.Fields.Count > cfgNode.Fields.Count) {
                        for (int ct = 0; ct < nodeType.Fields.Count; ct++) {
                            AceFieldDefinition fieldType = nodeType.Fields[ct];
                            if (cfgNode.FindField(fieldType.Name) == null) {
                                AceCfgObjectField newField = fieldType.CreateInstance();
                                if (ct > cfgNode.Fields.Count) {
                                    cfgNode.Fields.Add(newField);
                                }
                                else {
                                    cfgNode.Fields.Insert(ct, newField);
                                }
                            }
                        }
                    }

                    if (cfgNode.Fields.Count > 0) {
                        // Controls are added from the last field to the first with tab indexes
                        // counting down from 299. Each control added later with Dock Top goes
                        // above those already docked, so the first field appears on top and has
                        // the smallest tab index.
                        int tabIndex = 299;
                        fieldsPanel.SuspendLayout();
                        for (int ct = cfgNode.Fields.Count - 1; ct >= 0; --ct) {
                            AceCfgObjectField cfgField = cfgNode.Fields[ct];
                            AceFieldDefinition fieldTempl = nodeType.FindFieldOfType(cfgField.Name);

                            // Resolve a mismatched field name via user interface.
                            if (fieldTempl == null) {
                                // First tries the stored property mappings for this type, keyed by
                                // type name without spaces. A hit renames the field and marks the
                                // file modified without asking.
                                List<KeyValuePair<String, String>> listKvp = null;
                                if (template.DefaultProperties.mismatchedProperties.TryGetValue(nodeType.TypeName.Replace(" ", ""), out listKvp)) {
                                    foreach (KeyValuePair<String, String> kvp in listKvp) {
                                        if (kvp.Key == cfgField.Name) {
                                            AddChangeLog("Changed mismatched property '" + cfgField.Name + "' to '" + kvp.Value + "' (" + selectedObjectName + ")");
                                            cfgField.Name = kvp.Value;
                                            cfgNode.Fields[ct].Name = kvp.Value;
                                            fieldTempl = nodeType.FindFieldOfType(cfgField.Name);
                                            IsFileModified = true;
                                            break;
                                        }
                                    }
                                }

                                if (fieldTempl == null) {
                                    using (TemplateNodeChooser dlg = new TemplateNodeChooser()) {
                                        dlg.InfoLabel.Text = "Template does not include the property: " + cfgField.Name +
                                                       ". Please select the template property that matches or None to skip this property.\r\n" +
                                                       "WARNING: This operation will modify the template XML file! If you are not sure which matching property to choose, select None. This configuration may not be usable on your device until all properties are matched correctly.";

                                        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                                        List<String> keys = new List<string>();

                                        // Candidates are template fields whose names are not
                                        // already used by any of the node's fields (exact match).
                                        foreach (AceFieldDefinition tmpField in nodeType.Fields) {
                                            bool tmpFieldExistsInCfg = false;
                                            foreach (AceCfgObjectField tmpCfgField in cfgNode.Fields) {
                                                if (tmpFieldExistsInCfg) {
                                                    break;
                                                }

                                                if (tmpCfgField.Name.Equals(tmpField.Name)) {
                                                    tmpFieldExistsInCfg = true;
                                                    break;
                                                }
                                            }
                                            if (!tmpFieldExistsInCfg) {
                                                keys.Add(tmpField.Name);
                                            }

                                        }

                                        // matching properties can be in the template file, but are flagged as mismatched to allow FieldFrequency and
                                        // FieldDataLossRatio fields to coexist with older legacy naming conventions. They need to be removed from
                                        // the available list.

                                        if (keys.Count > 0) {
                                            List<String> unloaded = new List<string>();
                                            // A candidate is removed when it is the target of any
                                            // stored mapping for this type.
                                            foreach (string key in keys) {
                                                List<KeyValuePair<String, String>> keyMismatches = null;
                                                if (template.DefaultProperties.mismatchedProperties.TryGetValue(nodeType.TypeName.Replace(" ", ""), out keyMismatches)) {
                                                    foreach (KeyValuePair<String, String> kvp in keyMismatches) {
                                                        if (kvp.Value == key) {
                                                            unloaded.Add(key);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            if (unloaded.Count > 0) {
                                                foreach (String key2 in unloaded) {
                                                    keys.Remove(key2);
                                                }
                                            }
                                        }

                                        keys.Sort();

                                        list.Add(new KeyValuePair<string, string>("None", "None"));
                                        foreach (string key in keys) {
                                            list.Add(new KeyValuePair<string, string>(key, key));
                                        }

                                        dlg.NodeComboBox.DataSource = null;
                                        dlg.NodeComboBox.DataSource = list;
                                        dlg.NodeComboBox.DisplayMember = "Key";
                                        dlg.NodeComboBox.ValueMember = "Value";
                                        dlg.StartPosition = FormStartPosition.CenterParent;
                                        dlg.Owner = this.Owner;
                                        // As in PopulateObjectTree, an empty choice or a cancelled
                                        // dialog leaves fieldTempl null.
                                        if (dlg.ShowDialog() == DialogResult.OK && dlg.NodeComboBox.Text.Length > 0) {
                                            string replacementNode = dlg.NodeComboBox.Text;
                                            if (!replacementNode.Equals("None")) {
                                                foreach (AceFieldDefinition templField in nodeType.Fields) {
                                                    if (templField.Name == replacementNode) {
                                                        fieldTempl = templField;
                                                        break;
                                                    }
                                                }

                                                List<KeyValuePair<String, String>> typeMismatches = null;
                                                // A mapping is added only if this old name has none
                                                // yet. A type with no list gets a new one. The
                                                // template is then written at once through
                                                // SaveTemplateIfNeeded.
                                                if (template.DefaultProperties.mismatchedProperties.TryGetValue(nodeType.TypeName.Replace(" ", ""), out typeMismatches)) {
                                                    bool exists = false;
                                                    foreach (KeyValuePair<String, String> kvp in typeMismatches) {
                                                        if (kvp.Key == cfgField.Name) {
                                                            exists = true;
                                                            break;
                                                        }
                                                    }
                                                    if (!exists) {
                                                        KeyValuePair<String, String> kvpChange = new KeyValuePair<string, string>(cfgField.Name, replacementNode);
                                                        typeMismatches.Add(kvpChange);
                                                        templateAltered = true;
                                                    }
                                                }
                                                else {
                                                    List<KeyValuePair<String, String>> list2 = new List<KeyValuePair<string, string>>();
                                                    KeyValuePair<String, String> kvpChange = new KeyValuePair<string, string>(cfgField.Name, replacementNode);
                                                    list2.Add(kvpChange);
                                                    template.DefaultProperties.mismatchedProperties.Add(nodeType.TypeName.Replace(" ", ""), list2);
                                                    templateAltered = true;
                                                }

                                                // fieldTempl is set here, because the chosen name
                                                // came from nodeType.Fields.
                                                AddChangeLog("Changed mismatched property '" + cfgField.Name + "' to '" + fieldTempl.Name + "' (" + selectedObjectName + ")");
                                                cfgField.Name = fieldTempl.Name;
                                                cfgNode.Fields[ct].Name = fieldTempl.Name;
                                                IsFileModified = true;
                                                SaveTemplateIfNeeded();
                                            }
                                        }
                                    }
                                }
                            }

                            // A field still without a definition (after None) gets no control but
                            // stays in the configuration data.
                            if (fieldTempl != null) {
                                FieldBase.FieldBase fieldControl = CreateFieldControl(this.configuration, cfgField, fieldTempl, tabIndex);
                                if (fieldControl != null) {
                                    this.fields.Add(fieldControl);
                                    this.fieldsPanel.Controls.Add(fieldControl);
                                    tabIndex = tabIndex - 1;
                                }
                            }
                        }


                        fieldsPanel.ResumeLayout();
                    }
                }
            }
        }
        /// <summary>
        /// Sets both the TextBoxDescription text, and the displayed node ToolTipText, after
        /// the latter has been limited to 1000 chars.
        /// </summary>
        /// <param name="newText"></param>
        private void setDescriptionText(string newText) {
            TextBoxDescription.Text = newText;
            // The label turns red when a description exists and black when empty, so a non-empty
            // description is visible even if the box is narrow.
            if (newText.Length > 0) {
                label4.ForeColor = System.Drawing.Color.Red;
            }
            else {
                label4.ForeColor = System.Drawing.Color.Black;
            }
            if (tvw.SelectedNode != null) {
                tvw.SelectedNode.ToolTipText = newText.Substring(0, Math.Min(newText.Length, 1000));
            }
        }

        /// <summary>
        /// Applies the flag to the controls already shown. Every control in fieldsPanel is cast to
        /// FieldBase, since tvw_AfterSelect adds only field controls there.
        /// </summary>
        public void setAllowMinorErrors(bool ame) {
            foreach (Control c in fieldsPanel.Controls) {
                ((FieldBase.FieldBase)c).AllowMinorErrors = ame;
            }
        }

        /// <summary>
        /// Shared handler for the description box, the instance box and the UFF External box. It
        /// compares each value with the selected node and stores only those that differ, logging
        /// each change.
        /// </summary>
        private void ObjectPropertiesChanged(object sender, EventArgs e) {
            AceCfgNode cfgNode = null;
            if (!string.IsNullOrEmpty(this.selectedObjectName)) {
                cfgNode = this.configuration.FindNode(this.selectedObjectName);
            }

            if (cfgNode != null) {
                if (!cfgNode.Description.Equals(TextBoxDescription.Text)) {
                    AddChangeLog("Modified Description (" + selectedObjectName + ")");
                    IsFileModified = true;
                    this.setDescriptionText(TextBoxDescription.Text);
                    cfgNode.Description = TextBoxDescription.Text;
                }

                if (cfgNode.IsUffExternal != CheckBoxUffExternal.Checked) {
                    AddChangeLog((CheckBoxUffExternal.Checked ? "Enabled" : "Disabled") + " UFFexternal (" + selectedObjectName + ")");
                    IsFileModified = true;
                    cfgNode.IsUffExternal = CheckBoxUffExternal.Checked;
                }

                // The instance is compared after trimming and stored as soon as it parses, with no
                // range or duplicate check; typing "12" stores 1 and then 12, logging both.
                // Compiled file names are recalculated after each change.
                if (!cfgNode.Instance.ToString().Equals(this.TextBoxInstanceNumber.Text.Trim())) {
                    int newInstance = 0;
                    if (int.TryParse(this.TextBoxInstanceNumber.Text, out newInstance)) {
                        AddChangeLog("Changed instance# to " + newInstance.ToString() + " (" + selectedObjectName + ")");
                        IsFileModified = true;
                        cfgNode.Instance = newInstance;
                        this.configuration.RefreshCompiledFilenames(this.template);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the Enabled state and swaps the tree icon. Disabling always shows DISABLED.ICO,
        /// and enabling restores the type's own icon.
        /// </summary>
        private void CheckBoxEnabled_CheckedChanged(object sender, EventArgs e) {
            TreeNode selNode = this.tvw.SelectedNode;
            AceCfgNode cfgNode = this.configuration.FindNode(selNode.Text);

            if ((cfgNode != null) && (cfgNode.Enabled != CheckBoxEnabled.Checked)) {
                AddChangeLog((CheckBoxEnabled.Checked ? "Enabled" : "Disabled") + " object (" + selectedObjectName + ")");
                IsFileModified = true;
                cfgNode.Enabled = CheckBoxEnabled.Checked;

                AceNodeType nodeType = this.template.FindNodeOfType(cfgNode.ObjectType);
                if (nodeType != null) {
                    int iconIndex = GetIconIndex(nodeType.IconFileName, cfgNode.Enabled);
                    selNode.SelectedImageIndex = iconIndex;
                    selNode.ImageIndex = iconIndex;
                }

            }
        }

        /// <summary>
        /// Runs when focus leaves the instance box. It rejects non-integers, numbers outside the
        /// template's range, and numbers whose compiled file name is already used under the same
        /// parent. Setting Cancel keeps focus in the box. Any value that parsed has already been
        /// stored by ObjectPropertiesChanged.
        /// </summary>
        private void TextBoxInstanceNumber_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            bool cancel = false;

            TreeNode selNode = this.tvw.SelectedNode;
            if (selNode != null) {
                string nodeText = selNode.Text;
                // Also refreshes selectedObjectName from the current selection.
                this.selectedObjectName = nodeText;
                AceCfgNode cfgNode = this.configuration.FindNode(nodeText);
                if (cfgNode != null) {
                    string objectType = cfgNode.ObjectType;
                    AceNodeType nodeType = this.template.FindNodeOfType(objectType);
                    if (nodeType != null) {
                        int instanceVal;
                        if (!int.TryParse(TextBoxInstanceNumber.Text, out instanceVal)) {
                            cancel = true;
                            System.Windows.Forms.MessageBox.Show("The instance number must be a properly formatted integer.", "ACE Error");
                        }
                        else if (instanceVal < nodeType.MinimumInstance || instanceVal > nodeType.MaximumInstance) {
                            cancel = true;
                            System.Windows.Forms.MessageBox.Show(string.Format("The instance number must be a number between {0} and {1}.",
                                                                               nodeType.MinimumInstance, nodeType.MaximumInstance), "ACE Error");
                        }
                        else if (IsDuplicateInstanceNumber(cfgNode, selNode.Parent, instanceVal, null)) {
                            cancel = true;
                            System.Windows.Forms.MessageBox.Show("The instance number is already in use by another configuration object.", "ACE Error");
                        }
                    }
                }
            }

            e.Cancel = cancel;
        }

        /// <summary>
        /// Root nodes never count as duplicates. Otherwise the compiled file name is generated from
        /// the parent's instance, the candidate number and the node's type, and the configuration
        /// is asked whether it already exists. The second argument is the node's name, or, when
        /// pasting, that name plus the paste timestamp suffix.
        /// </summary>
        private bool IsDuplicateInstanceNumber(AceCfgNode cfgNode, TreeNode parentTreeNode, int instanceNumber, string pasting) {
            bool isDup = false;
            if (parentTreeNode == null) {
                isDup = false;
            }
            else {
                string parentNodeText = parentTreeNode.Text;
                AceCfgNode parentCfgNode = this.configuration.FindNode(parentNodeText);
                if (parentCfgNode != null) {
                    string parentInstance = parentCfgNode.GetObjectInstance(template);
                    string compiledFilename = template.GenerateCompiledFilename(parentInstance, instanceNumber, cfgNode.ObjectType);
                    if (pasting != null) {
                        isDup = configuration.HasMatchingCompiledFilename(compiledFilename, cfgNode.Name + " " + pasting);
                    } else {
                        isDup = configuration.HasMatchingCompiledFilename(compiledFilename, cfgNode.Name);
                    }
                }
            }

            return isDup;
        }

        /// <summary>
        /// Adds a child of the type named by the clicked submenu item. The Tag holds the free
        /// instance found in tvw_Click, offered as the dialog's default. The node is appended in
        /// both the tree and the configuration, compiled names are recalculated, and selecting the
        /// new node triggers tvw_AfterSelect to show its fields.
        /// </summary>
        private void addChildMenuItem_Click(object sender, EventArgs e) {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null) {
                string newChildText = menuItem.Text;
                int instanceDefault = (int)menuItem.Tag;

                TreeNode selNode = this.tvw.SelectedNode;
                AceCfgNode parentCfgNode = this.configuration.FindNode(selNode.Text);
                if (parentCfgNode != null) {
                    AceNodeType childNodeType = this.template.FindNodeOfType(newChildText);
                    if (childNodeType != null) {
                        using (NewObjectDialog nodeDdialog = new NewObjectDialog(this.template, this.configuration, parentCfgNode, newChildText,
                            instanceDefault, childNodeType.MinimumInstance, childNodeType.MaximumInstance, childNodeType.HelpText)) {
                            if (nodeDdialog.ShowDialog() == DialogResult.OK) {
                                string newName = nodeDdialog.NewName;
                                int newInstance = nodeDdialog.NewInstance;
                                AceCfgNode newNode = childNodeType.CreateInstance(newName, newInstance, parentCfgNode.Name);
                                string iconName = childNodeType.IconFileName;

                                int iconIndex = GetIconIndex(iconName, newNode.Enabled);
                                TreeNode newTreeNode = new TreeNode(newName);
                                newTreeNode.ImageIndex = iconIndex;
                                newTreeNode.SelectedImageIndex = iconIndex;
                                selNode.Nodes.Add(newTreeNode);
                                parentCfgNode.Children.AddLast(newNode);

                                this.configuration.RefreshCompiledFilenames(this.template);
                                this.tvw.SelectedNode = newTreeNode;
                                newTreeNode.EnsureVisible();

                                AddChangeLog("Added object " + newName);
                                IsFileModified = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected node and its subtree after confirmation, which mentions children
        /// when there are any. The configuration is changed by name first, then the tree node is
        /// removed. Its Text is still readable afterwards for the log.
        /// </summary>
        private void deleteChildMenuItem_Click(object sender, EventArgs e) {
            TreeNode selNode = this.tvw.SelectedNode;
            AceCfgNode cfgNode = this.configuration.FindNode(selNode.Text);

            if (cfgNode != null) {
                if (MessageBox.Show(string.Format("Are you sure you want to delete the object [{0}]{1}?", cfgNode.Name, (cfgNode.Children.Count > 0) ? " and all it's children" : string.Empty),
                                    "ACE Delete Configuration Object", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    this.configuration.DeleteNode(selNode.Text);
                    selNode.Remove();
                    AddChangeLog("Removed object " + selNode.Text);
                    IsFileModified = true;
                }
            }
        }

        /// <summary>
        /// Picks the editor control for one property. A table gives FieldTable with an edit
        /// callback. Options tied to a node reference give a dynamic list, whose choices are the
        /// referenced node's children, keyed by instance. Fixed options give FieldSelection.
        /// Otherwise the data type decides between IP address, text and number.
        /// </summary>
        private FieldBase.FieldBase CreateFieldControl(AceConfiguration configuration, AceCfgObjectField fieldCfg, AceFieldDefinition fieldTemplate, int tabIndex) {
            FieldBase.FieldBase control = null;

            if (fieldTemplate.HasTable) {
                FieldBase.FieldTable tblControl = new FieldTable(configuration, fieldTemplate, fieldCfg);
                tblControl.OnTableEdit += ctlTbl_OnTableEdit;
                control = tblControl;
            }
            else if (fieldTemplate.HasOptions && (fieldTemplate.OptionsNodeRef != null) && (fieldTemplate.OptionsNodeRef.Length > 0)) {
                // FieldNumber is created first and kept as the fallback when the reference
                // contains "/" or the list node has no children; a message explains which case
                // occurred.
                control = new FieldNumber(fieldTemplate, fieldCfg);
                if (fieldTemplate.OptionsNodeRef.Contains("/")) {
                    MessageBox.Show("Dynamic 1st-level properties with object tree not yet supported (" + fieldTemplate.OptionsNodeRef + ")");
                } else {
                    AceCfgNode lookupList = configuration.FindDownFile(fieldTemplate.OptionsNodeRef);
                    if (lookupList == null || lookupList.Children == null || lookupList.Children.Count == 0) {
                        MessageBox.Show(string.Format("The property {0} is a dynamic list but there are no entries for the list.  Please correct the configuration.", fieldTemplate.Name), "Dynamic List error");
                    } else {
                        // fieldTemplate is the template's own definition object, so this
                        // replaces the template's Options each time the control is built.
                        // Dictionary.Add throws if two children of the list node share an instance
                        // number.
                        fieldTemplate.Options = new Dictionary<string, string>();
                        foreach (AceCfgNode item in lookupList.Children) {
                            // For example, children Pump at instance 1 and Fan at instance 2 give
                            // the options "1" to "Pump" and "2" to "Fan".
                            fieldTemplate.Options.Add(item.Instance.ToString(), item.Name);
                        }
                        control = new FieldSelection(fieldTemplate, fieldCfg);
                    }
                }
            }
            else if (fieldTemplate.HasOptions) {
                control = new FieldSelection(fieldTemplate, fieldCfg);
            }
            else {
                switch (fieldTemplate.DataType) {
                    case AceFieldTypes.IPADDRESS:
                        control = new FieldIpAddress(fieldTemplate, fieldCfg);
                        break;
                    case AceFieldTypes.STRING:
                        control = new FieldText(fieldTemplate, fieldCfg);
                        break;
                    default:
                        control = new FieldNumber(fieldTemplate, fieldCfg);
                        break;
                }
            }

            // All kinds share these settings: docked at the top, 30 pixels high, borderless, with
            // the name column width taken from the header splitter.
            if (control != null) {
                control.FieldGotFocus += this.OnFieldGotFocus;
                control.TabIndex = tabIndex;
                control.Dock = DockStyle.Top;
                control.SplitterWidth = this.splitContainerHeader.SplitterDistance;
                control.Height = 30;
                control.AllowMinorErrors = this.AllowSoftError;
                control.BorderStyle = BorderStyle.None;

                control.FieldChanged += new EventHandler(OnFieldChanged);
                control.Enter += new EventHandler(OnFieldEnter);
                control.Leave += new EventHandler(OnFieldLeave);

                // When the control reports that it defaulted a value, the default is logged and
                // the file marked modified, so the filled-in value gets saved.
                if (control.defaulted) {
                    this.AddChangeLog("Defaulted value of " + fieldCfg.Name + " to " + fieldCfg.Value + " (" + selectedObjectName + ")");
                    this.IsFileModified = true;
                }
            }

            return control;
        }

        /// <summary>
        /// Remembers the value on entry so OnFieldLeave can log the change.
        /// </summary>
        private void OnFieldEnter(object sender, EventArgs e) {
            FieldBase.FieldBase field = sender as FieldBase.FieldBase;
            propValTemp = field.FieldValue;
        }

        /// <summary>
        /// Logs the old and new value when they differ. Marking the file modified is left to
        /// OnFieldChanged.
        /// </summary>
        private void OnFieldLeave(object sender, EventArgs e) {
            FieldBase.FieldBase field = sender as FieldBase.FieldBase;
            if (!propValTemp.Equals(field.FieldValue)) {
                AddChangeLog("Changed " + field.FieldName + " from '" + propValTemp + "' to '" +
                    field.FieldValue + "' (" + selectedObjectName + ")");
            }
            propValTemp = string.Empty;
        }

        /// <summary>
        /// Opens the table editor. ModifierKeys is compared for equality, so only Ctrl alone or Alt
        /// alone counts; Ctrl+Alt sets neither. With Alt the dialog opens modeless, skips the
        /// badTemplate check, and its results are not logged or flagged here.
        /// </summary>
        private void ctlTbl_OnTableEdit(AceConfiguration configuration, AceFieldDefinition fieldTemplate, AceCfgObjectField fieldConfiguration, Button editButton) {
            bool ctrlHeld = false;
            bool altHeld = false;
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control) {
                ctrlHeld = true;
            }

            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Alt) {
                altHeld = true;
            }

            if (altHeld) {
                TableEditDialog tableDialog = new TableEditDialog(configuration, this.template, fieldTemplate, fieldConfiguration,
                    this.AllowSoftError, ctrlHeld, altHeld, selectedObjectName);
                tableDialog.Show();
                return;
            } else {
                using (TableEditDialog tableDialog = new TableEditDialog(configuration, this.template, fieldTemplate, fieldConfiguration,
                  this.AllowSoftError, ctrlHeld, altHeld, selectedObjectName)) {
                    if (tableDialog.badTemplate) {
                        System.Windows.Forms.MessageBox.Show("The template for this table is missing or corrupt.  Please fix the template before continuing", "Bad Template");
                        return;
                    }

                    // On OK the button caption shows the row count of the first column, e.g. "Edit
                    // Table (12)". columnsAltered is cleared after OK, so the column warning below
                    // appears only when the dialog closed some other way.
                    if (tableDialog.ShowDialog() == DialogResult.OK) {
                        if (fieldConfiguration.HasTable && (fieldConfiguration.TableColumns.Count > 0)) {
                            editButton.Text = "Edit Table (" + fieldConfiguration.TableColumns[0].Values.Count.ToString() + ")";
                        }
                        tableDialog.columnsAltered = false;
                    }

                    // Template changes made inside the dialog are written to the template file at
                    // once.
                    if (tableDialog.templateAltered) {
                        this.templateAltered = true;
                        SaveTemplateIfNeeded();
                    }

                    if (tableDialog.configAltered || tableDialog.columnsAltered) {
                        this.AddChangeLog("Modified " + fieldConfiguration.Name + " (" + selectedObjectName + ")");
                        this.IsFileModified = true;
                        if (tableDialog.columnsAltered) {
                            System.Windows.Forms.MessageBox.Show("NOTE: Table was modified in configuration (added or removed columns). To revert changes, close configuration without saving.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised by a field control for any edit; it only sets the modified flag.
        /// </summary>
        private void OnFieldChanged(object sender, EventArgs e) {
            this.IsFileModified = true;
        }

        #endregion

        /// <summary>
        /// Stores the layout once the form has loaded. The main and fields splits are saved as
        /// distances from the right and bottom edges: width 800 and distance 560 store MainSplit
        /// 240. Settings.Save runs on every call, and every resize and splitter move calls it.
        /// </summary>
        private void SaveSettings() {
            if (this.formHasLoaded) {
                this.settings.ConfigFrameSize = this.Size;
                this.settings.MainSplit = this.splitContainerMain.Width - this.splitContainerMain.SplitterDistance;
                this.settings.FieldsSplit = this.splitContainerFields.Height - this.splitContainerFields.SplitterDistance;
                this.settings.HeaderSplit = this.splitContainerHeader.SplitterDistance;
                this.settings.IsChildMaximized = (this.WindowState == FormWindowState.Maximized);
                this.settings.Save();
            }
        }

        private void ConfigForm_SizeChanged(object sender, EventArgs e) {
            SaveSettings();
        }

        private void splitContainerFields_SplitterMoved(object sender, SplitterEventArgs e) {
            SaveSettings();
        }

        private void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e) {
            SaveSettings();
        }

        /// <summary>
        /// Property that governs whether the Project is to be saved.
        /// </summary>
        private bool IsFileModified {
            get {
                return isFileModified;
            }
            // Only a real change calls RefreshWindow, so the title's "*" and the save commands are
            // updated once per transition.
            set {
                if (isFileModified != value) {
                    isFileModified = value;
                    RefreshWindow();
                }
            }
        }

        #region context menu/toolbar commands

        /// <summary>
        /// Writes the configuration to a file or to the repository.
        /// </summary>
        /// <param name="forceSaveAs">Forces the method to show the save as option on repo saves</param>
        /// <returns></returns>
        private bool SaveConfiguration(bool forceSaveAs) {
            // A file with no name yet, or Save As, asks for a name first; cancelling returns false
            // with nothing written. After Save As, Created is reset and Version set to 0, so the
            // increment below stores version 1.
            if ((this.fileInfo == null) || forceSaveAs) {
                if (!this.SaveAsConfiguration()) {
                    return false;
                }
                else {
                    this.configuration.Properties.Created = DateTime.Now;
                    this.configuration.Properties.Version = 0;
                }
            }

            try {
                // A failed HCP compile is reported but does not stop the XML save.
                if (this.CompileForHcp) {
                    AceUff uff = configuration.Compile(this.template);
                    if (uff != null) {
                        uff.Compile(HcpStorageLocation, this.configuration.Properties.UffFileName, this.configuration.Properties.Name, true, false);
                    }
                }
            }
            catch (Exception expt) {
                MessageBox.Show(string.Format("Error: {0}", expt.Message), "ACE - failed to compile for HCP");
            }

            try {
                // The timestamp and version are updated before the XML is written: version 4 is
                // saved as 5. The local file keeps them even if the repository later refuses the
                // upload.
                this.configuration.Properties.LastModified = DateTime.Now;
                this.configuration.Properties.Version++;
                this.configuration.SaveToXml(this.localConfigurationPath);
                mdiParent.updateMRUList(localConfigurationPath);

                if (this.repository != null) {
                    // The repository is asked first whether this user may store the file. A
                    // refusal returns false, but the local XML has already been written.
                    if (this.repository.CanStoreRepositoryFile(this.fileInfo.FileName, repositoryUserAccount, RepositoryFileType.CFG)) {
                        // send file to repo
                        using (FileStream fileStream = new FileStream(this.localConfigurationPath, FileMode.Open, FileAccess.Read)) {
                            // The file is sent in 1024-byte chunks. isFirst marks the first chunk
                            // of a new upload, and the save fails at the first chunk the server
                            // refuses.
                            byte[] buffer = new byte[1024];
                            int read;
                            bool isFirst = true;
                            // The same 1024-byte buffer is reused; read passes the number of valid
                            // bytes in the last, shorter chunk.
                            while ((read = fileStream.Read(buffer, 0, 1024)) != 0) {
                                if (!this.repository.StoreRepositoryFile(this.fileInfo.FileName, isFirst, buffer, read, RepositoryFileType.CFG)) {
                                    MessageBox.Show(string.Format("File write failed. The repository refused the file {0}.", this.fileInfo.FileName), "ACE");
                                    return false;
                                }
                                isFirst = false;
                            }
                        }
                    }
                    else {
                        MessageBox.Show(string.Format("File write failed. The file {0} is not checked out.", this.fileInfo.FileName), "ACE");
                        return false;
                    }

                    // Re-reading the repository record also refreshes the title and commands.
                    RefreshRepositoryState();
                }
                else {
                    RefreshWindow();
                }

                this.tvw.Focus();
                // An empty entry appends a header with the new last-saved time.
                this.AddChangeLog("");
                this.IsFileModified = false;
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Error: {0}", ex.Message), "ACE - Failed to save");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the template only when a mismatch mapping changed it, then clears the flag. It
        /// returns true when something was written.
        /// </summary>
        public bool SaveTemplateIfNeeded() {
            if (templateAltered) {
                AddChangeLog("Updated template XML.");
                template.SaveToXml(this.localTemplatePath);
                this.templateAltered = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prompts the user and save the configuration after set a new FileName, and Path property values.
        /// </summary>
        /// <returns></returns>
        private bool SaveAsConfiguration() {
            // Chooses the target name. Without a repository, a file dialog sets the path, the Name
            // property and a new CFG fileInfo. With one, a typed name is refused if the repository
            // already holds it, and the path is built in the CFG folder with ".xml" appended. It
            // returns false on cancel or refusal.
            bool success = false;

            if (this.repository == null) {
                using (SaveFileDialog saveAsDlg = new SaveFileDialog()) {
                    saveAsDlg.Filter = "Configuration Files (*.xml)|*.xml|All Files (*.*)|*.*";
                    if (!string.IsNullOrEmpty(this.localConfigurationPath)) {
                        saveAsDlg.InitialDirectory = Path.GetDirectoryName(this.localConfigurationPath);
                    }
                    saveAsDlg.RestoreDirectory = true;
                    saveAsDlg.DefaultExt = "xml";
                    saveAsDlg.CheckFileExists = false;

                    // The current configuration name is offered as the default file name.
                    if (this.configuration.Properties.Name != null && this.configuration.Properties.Name.Length > 0) {
                        saveAsDlg.FileName = this.configuration.Properties.Name;
                    }

                    if (saveAsDlg.ShowDialog() == DialogResult.OK) {
                        this.localConfigurationPath = saveAsDlg.FileName;
                        string newName = Path.GetFileNameWithoutExtension(saveAsDlg.FileName);
                        this.configuration.Properties.Name = newName;

                        this.fileInfo = new RepositoryFileInfo() {
                            FileName = newName,
                            FileType = RepositoryFileType.CFG
                        };

                        success = true;
                    }
                }
            }
            else {
                string newName = (this.fileInfo == null) ? string.Empty : this.fileInfo.FileName;

                using (TextInputDialog dlg = new TextInputDialog("Configuration Save As", "Enter the new configuration name", newName)) {
                    if (dlg.ShowDialog() == DialogResult.OK) {
                        RepositoryFileInfo checkForExisting = this.repository.GetRepositoryCurrentFileVersion(dlg.Value, RepositoryFileType.CFG);
                        if (checkForExisting != null) {
                            MessageBox.Show("A file by this name already exists in the repository. Choose a different name.", "Save As Error");
                        }
                        else {
                            newName = dlg.Value;
                            this.configuration.Properties.Name = newName;
                            if (this.fileInfo == null) {
                                this.fileInfo = new RepositoryFileInfo();
                            }
                            this.fileInfo.FileName = newName;

                            this.localConfigurationPath = Path.Combine(this.aceDataFolder, RepositoryFileType.CFG.ToString());

                            if (!Directory.Exists(this.localConfigurationPath)) {
                                Directory.CreateDirectory(this.localConfigurationPath);
                            }

                            this.localConfigurationPath = Path.Combine(this.localConfigurationPath, newName);

                            if (!localConfigurationPath.EndsWith(".xml", true, null)) {
                                localConfigurationPath = localConfigurationPath + ".xml";
                            }

                            success = true;
                        }
                    }
                }
            }


            return success;
        }

        /// <summary>
        /// Checks to see if the configuration has been changed, notifies the user,
        /// and prompts for action.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs" /> instance containing the event data.</param>
        private void ConfigForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Asks only when there are unsaved changes. Yes saves, and a failed or cancelled save
            // keeps the window open. No closes without saving. Cancel, or closing the box, keeps
            // it open.
            if (this.IsFileModified) {
                string fileName = (this.fileInfo == null) ? "New File" : this.fileInfo.FileName;

                StringBuilder msg = new StringBuilder();
                msg.AppendLine(string.Format("Save changes to: {0}", fileName));
                msg.AppendLine();
                msg.AppendLine("Press Yes to save this configuration.");
                msg.AppendLine("Press No to exit without saving.");
                msg.AppendLine("Press Cancel to not exit the application.");

                DialogResult result = MessageBox.Show(msg.ToString(),
                                                      "ACE Configuration",
                                                      MessageBoxButtons.YesNoCancel,
                                                      MessageBoxIcon.Question,
                                                      MessageBoxDefaultButton.Button1);

                switch (result) {
                    case DialogResult.Yes:
                        e.Cancel = !this.SaveConfiguration(false);
                        break;
                    case DialogResult.No:
                        // just exit the application.
                        break;

                    default:
                        e.Cancel = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Raises FormClosing, which asks about unsaved changes.
        /// </summary>
        private void closeItem_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Public so the host's toolbar can call it. ValidateChildren first raises Validating on
        /// the child controls, so the instance box is checked before writing.
        /// </summary>
        public void saveItem_Click(object sender, EventArgs e) {
            ValidateChildren();
            this.SaveConfiguration(false);
        }

        /// <summary>
        /// Same as Save but always asks for a name first.
        /// </summary>
        private void saveAsItem_Click(object sender, EventArgs e) {
            ValidateChildren();
            this.SaveConfiguration(true);
        }

        /// <summary>
        /// Shows the session log in a plain message box.
        /// </summary>
        private void showLogItem_Click(object sender, EventArgs e) {
            MessageBox.Show(this.changeLog);
        }

        /// <summary>
        /// Edits the configuration properties in a dialog and logs only when it reports a change. A
        /// new template forces a save followed by a reload.
        /// </summary>
        private void filePropertiesItem_Click(object sender, EventArgs e) {
            using (ConfigPropertiesDialog propDlg = new ConfigPropertiesDialog(this.configuration, this.localTemplatePath)) {
                if (propDlg.ShowDialog() == DialogResult.OK && propDlg.IsChanged) {
                    this.AddChangeLog("Configuration properties changed.");
                    this.IsFileModified = true;

                    if (propDlg.newTemplate != null) {
                        StringBuilder msg = new StringBuilder();
                        msg.AppendLine("Changing the template requires");
                        msg.AppendLine("the configuration to be saved.");

                        DialogResult result = MessageBox.Show(msg.ToString(),
                                                              "ACE Configuration",
                                                              MessageBoxButtons.OK,
                                                              MessageBoxIcon.Warning,
                                                              MessageBoxDefaultButton.Button1);
                        // Changing the template saves first and then reloads the file from disk,
                        // so the tree is rebuilt against the new template. The reload keeps the
                        // repository the file belongs to.
                        if (result == DialogResult.OK && this.SaveConfiguration(false)) {
                            AceRepositoryInterface repository = this.repository;
                            this.LoadConfiguration(this.localConfigurationPath);
                            this.repository = repository;
                            RefreshRepositoryState();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compiles a UFF from the in-memory configuration into the data folder; errors are shown,
        /// not thrown.
        /// </summary>
        private void compileMenuItem_Click(object sender, EventArgs e) {
            try {
                AceUff uff = this.configuration.Compile(this.template);
                if (uff != null) {
                    uff.Compile(this.aceDataFolder, this.configuration.Properties.UffFileName, this.configuration.Properties.Name, false, false);
                }
            }
            catch (Exception expt) {
                MessageBox.Show(string.Format("Error: {0}", expt.Message), "ACE - failed to compile");
            }
        }

        /// <summary>
        /// Offers to save unsaved changes. The UFF is then compiled from the in-memory
        /// configuration either way, so answering No still uploads the unsaved edits.
        /// </summary>
        private void uploadMenuItem_Click(object sender, EventArgs e) {
            if (this.IsFileModified) {
                string fileName = (this.fileInfo == null) ? "New File" : this.fileInfo.FileName;

                StringBuilder msg = new StringBuilder();
                msg.AppendLine(string.Format("Save changes to: {0}", fileName));
                msg.AppendLine("The configuration has been modified.");
                msg.AppendLine();
                msg.AppendLine("Press Yes to save this configuration.");
                msg.AppendLine("Press No to continue without saving.");

                DialogResult result = MessageBox.Show(msg.ToString(),
                                                      "ACE Configuration",
                                                      MessageBoxButtons.YesNo,
                                                      MessageBoxIcon.Question,
                                                      MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes) {
                    this.SaveConfiguration(false);
                }
            }

            try {
                AceUff uff = configuration.Compile(this.template);
                if (uff != null) {
                    // Output goes to a fixed subfolder of the user's local application data
                    // folder.
                    string uffStorageLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE");
                    uff.Compile(uffStorageLocation, this.configuration.Properties.UffFileName, this.configuration.Properties.Name, false, false);

                    using (UploadUffDialog uploadDlg = new UploadUffDialog(this.configuration.Properties.ScpCredentials,
                        this.configuration.Properties.FtpCredentials, this.configuration.Properties.TTermCredentials, uff, this.settings, this.aceDataFolder)) {
                        uploadDlg.ShowDialog();
                    }
                }
            }
            catch (Exception expt) {
                MessageBox.Show(string.Format("Error: {0}", expt.Message), "ACE - failed to compile");
            }
        }

        /// <summary>
        /// Re-reads this file's repository record and refreshes the window. When the repository
        /// returns no record, nothing changes. It expects fileInfo to be set.
        /// </summary>
        private void RefreshRepositoryState() {
            if (this.repository != null) {
                RepositoryFileInfo fileInfo = this.repository.GetRepositoryCurrentFileVersion(this.fileInfo.FileName, RepositoryFileType.CFG);
                if (fileInfo != null) {
                    this.fileInfo = new RepositoryFileInfo(fileInfo);
                    RefreshWindow();
                }
            }
        }

        /// <summary>
        /// Cancelling the comment dialog still checks out, using a default comment. The state is
        /// re-read whether or not the checkout succeeded.
        /// </summary>
        private void checkOutMenuItem_Click(object sender, EventArgs e) {
            if (this.repository != null) {
                string comment = string.Empty;
                using (EvvoNia.TextInputDialog dlg = new TextInputDialog("ACE", "Enter a comment for Check-out", string.Empty)) {
                    if (dlg.ShowDialog() == DialogResult.OK) {
                        comment = dlg.Value;
                    }
                    else {
                        comment = "Check out for edit";
                    }
                }

                if (!this.repository.CheckOutFile(this.fileInfo.FileName, this.repositoryUserAccount, comment, RepositoryFileType.CFG)) {
                    MessageBox.Show("Check out failed", "ACE");
                }

                RefreshRepositoryState();
            }
        }

        /// <summary>
        /// Unsaved changes must be saved before check-in; answering No returns and leaves the file
        /// checked out. Cancelling the comment dialog keeps the comment "Check In".
        /// </summary>
        private void checkInMenuItem_Click(object sender, EventArgs e) {
            if (this.repository != null) {
                if (this.IsFileModified) {
                    string fileName = (this.fileInfo == null) ? "New File" : this.fileInfo.FileName;

                    StringBuilder msg = new StringBuilder();
                    msg.AppendLine(string.Format("Save changes to: {0}", fileName));
                    msg.AppendLine("The configuration has been modified.");
                    msg.AppendLine("It must be saved before checking in.");
                    msg.AppendLine();
                    msg.AppendLine("Press Yes to save this configuration.");
                    msg.AppendLine("Press No to continue without saving.");

                    DialogResult result = MessageBox.Show(msg.ToString(),
                                                          "ACE Configuration",
                                                          MessageBoxButtons.YesNo,
                                                          MessageBoxIcon.Question,
                                                          MessageBoxDefaultButton.Button1);

                    if (result == DialogResult.Yes) {
                        this.SaveConfiguration(false);
                    }
                    else {
                        return; // leave file checked out
                    }
                }

                string comment = "Check In";

                using (EvvoNia.TextInputDialog dlg = new TextInputDialog("ACE", "Enter a comment for Check-In", comment)) {
                    if (dlg.ShowDialog() == DialogResult.OK) {
                        comment = dlg.Value;
                    }
                }

                if (!this.repository.CheckInFile(this.fileInfo.FileName, this.repositoryUserAccount, comment, RepositoryFileType.CFG)) {
                    MessageBox.Show("Check In failed. Do you have the file checked-out to you?", "ACE");
                }

                RefreshRepositoryState();
            }
        }

        /// <summary>
        /// Takes the lock from the user currently holding it, after a confirmation that names that
        /// user.
        /// </summary>
        private void overrideCheckoutMenuItem_Click(object sender, EventArgs e) {
            if (this.repository != null) {
                if (MessageBox.Show(string.Format("This file is presently checked-out to {0}. Are you sure you want to override that checkout?", this.fileInfo.UserName),
                    "ACE", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    string comment = "Check out for edit";
                    using (EvvoNia.TextInputDialog dlg = new TextInputDialog("ACE", "Enter a comment for Check-out", comment)) {
                        if (dlg.ShowDialog() == DialogResult.OK) {
                            comment = dlg.Value;
                        }
                    }

                    if (!this.repository.CheckOutOverrideFile(this.fileInfo.FileName, this.repositoryUserAccount, comment, RepositoryFileType.CFG)) {
                        MessageBox.Show("Check out failed", "ACE");
                    }

                    RefreshRepositoryState();
                }
            }
        }

        /// <summary>
        /// The prompt shows the version below the current one: 7 shows as 6. After a successful
        /// revert the window closes; FormClosing still asks about any unsaved edits.
        /// </summary>
        private void undoCheckoutMenuItem_Click(object sender, EventArgs e) {
            if (this.repository != null) {
                if (MessageBox.Show(string.Format("Are you sure you want to revert back to version {0} of this file?", this.fileInfo.Version - 1)
                    , "ACE", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    if (!this.repository.RevertFile(this.fileInfo.FileName, this.repositoryUserAccount, RepositoryFileType.CFG)) {
                        MessageBox.Show("The Undo-checkout operation failed.", "ACE");
                    }
                    else {
                        MessageBox.Show("The version has been reverted.", "ACE");
                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The record is re-read after the history dialog closes.
        /// </summary>
        private void versionHistoryMenuItem_Click(object sender, EventArgs e) {
            if (this.repository != null) {
                using (SelectVersionDialog dlg = new SelectVersionDialog(this.repository,
                                                                   this.fileInfo.FileName,
                                                                   RepositoryFileType.CFG,
                                                                   true)) {
                    dlg.ShowDialog();
                }

                RefreshRepositoryState();
            }
        }

        #endregion

        /// <summary>
        /// Public so the host can expand every node in the tree.
        /// </summary>
        public void expandTree() {
            this.tvw.ExpandAll();
        }

        /// <summary>
        /// Public so the host can collapse every node in the tree.
        /// </summary>
        public void collapseTree() {
            this.tvw.CollapseAll();
        }

        /// <summary>
        /// A middle click toggles the node under the pointer.
        /// </summary>
        private void tvw_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == System.Windows.Forms.MouseButtons.Middle) {
                TreeNode clickedNode = this.tvw.GetNodeAt(e.X, e.Y);
                if (clickedNode != null) {
                    clickedNode.Toggle();
                }
            }
        }

        /// <summary>
        /// F2 starts a rename, but only on a node with a parent, so the root cannot be renamed this
        /// way; the key is recognised by its enum name.
        /// </summary>
        private void tvw_KeyDown(object sender, KeyEventArgs e) {
            if ((e.KeyCode.ToString().Equals("F2")) && (this.tvw.SelectedNode != null) && (this.tvw.SelectedNode.Parent != null)) {
                this.tvw.LabelEdit = true;
                if (!this.tvw.SelectedNode.IsEditing) {
                    this.tvw.SelectedNode.BeginEdit();
                }
            }
        }

        /// <summary>
        /// The root cannot be copied. The stored object is shared across all configuration windows.
        /// </summary>
        private void copyNode(object sender, EventArgs e) {
            if ((this.tvw.SelectedNode != null) && (this.tvw.SelectedNode.Parent != null)) {
                copiedNode = this.configuration.FindNode(this.tvw.SelectedNode.Text);
            }
        }

        /// <summary>
        /// Pastes the copied node and its subtree under the selected node. The suffix is " @"
        /// followed by the round-trip timestamp with '-', ':' and '.' removed, used for renames.
        /// The copied instance is kept unless it collides under the new parent; then the free
        /// instance stored in the Paste item's Tag is used.
        /// </summary>
        private void pasteNode(object sender, EventArgs e) {
            if (this.tvw.SelectedNode != null) {
                ToolStripItem menuItem = sender as ToolStripItem;
                if (menuItem != null) {

                    TreeNode selNode = this.tvw.SelectedNode;
                    string nodeText = selNode.Text;
                    this.selectedObjectName = nodeText;

                    AceCfgNode parentCfgNode = this.configuration.FindNode(selNode.Text);
                    DateTime now = DateTime.Now;
                    String dt = " @" + now.ToString("o");
                    dt = dt.Replace("-", "").Replace(":", "").Replace(".", "");
                    int instance = copiedNode.Instance;
                    if (IsDuplicateInstanceNumber(copiedNode, selNode, instance, dt)) {
                        instance = (int)menuItem.Tag;
                    }
                    addCopiedChildNode(selNode, parentCfgNode, copiedNode, dt, instance);

                    AddChangeLog("Copied " + copiedNode.Name + " >> " + selNode.Text + " (new inst# " + instance.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Recursively creates a copy of copyNode under parentNode, in both the tree and the
        /// configuration, with copied fields, description, flags and download file name. Children
        /// keep their own instance numbers and share the suffix. Any exception shows one message,
        /// and nodes pasted before it stay in place.
        /// </summary>
        private void addCopiedChildNode(TreeNode node, AceCfgNode parentNode, AceCfgNode copyNode, String current, int newInstance) {
            try {
                if (parentNode != null) {
                    AceNodeType newChildNodeType = this.template.FindNodeOfType(copyNode.ObjectType);
                    if (newChildNodeType != null) {
                        string newName;
                        if (configuration.FindNode(copyNode.Name) == null) {
                            newName = copyNode.Name;
                        } else {
                            // Renaming when the name is taken: if the last character is a digit
                            // equal to the instance and that stem plus the new instance is free,
                            // "Pump3" at instance 3 pasted as 5 becomes "Pump5". Otherwise the
                            // suffix is appended.
                            string end = copyNode.Name.Substring(copyNode.Name.Length - 1);
                            string front = copyNode.Name.Substring(0, copyNode.Name.Length - 1);
                            int tempInt;
                            if (Int32.TryParse(end, out tempInt) && (Int32.Parse(end) == copyNode.Instance) && (configuration.FindNode(front + newInstance.ToString()) == null)) {
                                newName = front + newInstance.ToString();
                            } else {
                                newName = copyNode.Name + current;
                            }
                        }
                            
                        AceCfgNode newNode = newChildNodeType.CreateInstance(newName, newInstance, parentNode.Name);
                        string iconName = newChildNodeType.IconFileName;

                        newNode.Enabled = copyNode.Enabled;
                        newNode.IsUffExternal = copyNode.IsUffExternal;

                        int iconIndex = GetIconIndex(iconName, newNode.Enabled);
                        TreeNode newTreeNode = new TreeNode(newName);
                        newTreeNode.ImageIndex = iconIndex;
                        newTreeNode.SelectedImageIndex = iconIndex;
                        node.Nodes.Add(newTreeNode);
                        newNode.Description = copyNode.Description;
                        newNode.DownloadFilename = copyNode.DownloadFilename;
                        // The fields created by CreateInstance are replaced with copies of the
                        // source fields.
                        newNode.Fields.Clear();
                        foreach (AceCfgObjectField field in copyNode.Fields) {
                            newNode.Fields.Add(new AceCfgObjectField(field));
                        }
                        parentNode.Children.AddLast(newNode);


                        // Recalculated for each pasted node, so the compiled names are current
                        // before its children are added.
                        this.configuration.RefreshCompiledFilenames(this.template);

                        this.IsFileModified = true;

                        if (copyNode.Children != null && copyNode.Children.Count > 0) {
                            foreach (AceCfgNode child in copyNode.Children) {
                                addCopiedChildNode(newTreeNode, newNode, child, current, child.Instance);
                            }
                        }
                    }
                }
            } catch (Exception) {
                MessageBox.Show("Error while attempting to paste node. Delete anything that was pasted and try recopying and pasting");
            }
        }
        
        /// <summary>
        /// Moves the selected node up one place. When the tree move succeeds, the configuration's
        /// child list is changed to match: the sibling just before the node is found and the node
        /// is reinserted before it, so A,B,C moving C gives A,C,B. For the first child no sibling
        /// is found and the list is unchanged.
        /// </summary>
        public void moveUp() {
            if (this.tvw.SelectedNode.MoveUp()) {
                TreeNode selNode = this.tvw.SelectedNode;
                AceCfgNode cfgNode = this.configuration.FindNode(selNode.Text);

                TreeNode parent = selNode.Parent;
                AceCfgNode cfgParent = this.configuration.FindNode(parent.Text);

                LinkedListNode<AceCfgNode> targetNode = null;
                foreach (AceCfgNode child in cfgParent.Children) {
                    if (child.Name.Equals(cfgNode.Name)) {
                        break;
                    } else {
                        targetNode = cfgParent.Children.Find(child);
                    }
                }
                if (targetNode != null) {
                    cfgParent.Children.Remove(cfgNode);
                    cfgParent.Children.AddBefore(targetNode, cfgNode);
                }

                AddChangeLog("Moved object up (" + cfgNode.Name + ")");
                IsFileModified = true;
            }
        }

        /// <summary>
        /// Moves the selected node down one place. The loop finds the sibling right after the node,
        /// since the target is reset when the node is seen and the loop stops at the next sibling.
        /// So A,B,C moving B gives A,C,B; for the last child the target stays null and the list is
        /// unchanged.
        /// </summary>
        public void moveDown() {
            if (this.tvw.SelectedNode.MoveDown()) {
                TreeNode selNode = this.tvw.SelectedNode;
                AceCfgNode cfgNode = this.configuration.FindNode(selNode.Text);

                TreeNode parent = selNode.Parent;
                AceCfgNode cfgParent = this.configuration.FindNode(parent.Text);

                
                LinkedListNode<AceCfgNode> targetNode = null;
                bool next = false;
                foreach (AceCfgNode child in cfgParent.Children) {
                    if (child.Name.Equals(cfgNode.Name)) {
                        targetNode = null;
                        next = true;
                    } else {
                        targetNode = cfgParent.Children.Find(child);
                        if (next) break;
                    }
                }
                if (targetNode != null) {
                    cfgParent.Children.Remove(cfgNode);
                    cfgParent.Children.AddAfter(targetNode, cfgNode);
                }

                AddChangeLog("Moved object down (" + cfgNode.Name + ")");
                IsFileModified = true;
            }
        }

        /// <summary>
        /// Expands the selected node and all its descendants.
        /// </summary>
        private void expandBranch(object sender, EventArgs e) {
            if (this.tvw.SelectedNode != null) {
                this.tvw.SelectedNode.ExpandAll();
            }
        }

        /// <summary>
        /// Passing false collapses the descendants as well, so the branch reopens fully collapsed.
        /// </summary>
        private void collpaseBranch(object sender, EventArgs e) {
            if (this.tvw.SelectedNode != null) {
                this.tvw.SelectedNode.Collapse(false);
            }
        }
        
        /// <summary>
        /// Edits the HCP storage location and the compile flag. Settings are saved and every child
        /// form notified only when one of them actually changed.
        /// </summary>
        private void hcpOptionsMenuItem_Click(object sender, EventArgs e) {
            bool saveStatusChange = false;
            using (HCPSettingsDialog hcp = new HCPSettingsDialog()) {
                hcp.configuration = this.configuration;
                hcp.template = this.template;
                hcp.HcpStorageLocation = this.settings.HcpStorageLocation;
                hcp.CompileForHcp = this.settings.CompileForHcp;

                if (hcp.ShowDialog() == DialogResult.OK) {
                    if (!hcp.HcpStorageLocation.Equals(settings.HcpStorageLocation)) {
                        saveStatusChange = true;
                        settings.HcpStorageLocation = hcp.HcpStorageLocation;
                    }
                    if (this.settings.CompileForHcp != hcp.CompileForHcp) {
                        saveStatusChange = true;
                        settings.CompileForHcp = hcp.CompileForHcp;
                    }
                    if (saveStatusChange) {
                        settings.Save();
                        this.mdiParent.NotifyAllChildFormsOfHCP();
                    }
                }
            }
        }

        /// <summary>
        /// Same save prompt as the UFF upload, then compiles to the local data folder. The dialog
        /// receives the XML and template file paths, so after answering No it sees the files as
        /// last saved.
        /// </summary>
        private void uploadXMLToDeviceToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.IsFileModified) {
                string fileName = (this.fileInfo == null) ? "New File" : this.fileInfo.FileName;

                StringBuilder msg = new StringBuilder();
                msg.AppendLine(string.Format("Save changes to: {0}", fileName));
                msg.AppendLine("The configuration has been modified.");
                msg.AppendLine();
                msg.AppendLine("Press Yes to save this configuration.");
                msg.AppendLine("Press No to continue without saving.");

                DialogResult result = MessageBox.Show(msg.ToString(),
                                                      "ACE Configuration",
                                                      MessageBoxButtons.YesNo,
                                                      MessageBoxIcon.Question,
                                                      MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes) {
                    this.SaveConfiguration(false);
                }
            }

            try {
                AceUff uff = configuration.Compile(this.template);
                if (uff != null) {
                    string uffStorageLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE");
                    uff.Compile(uffStorageLocation, this.configuration.Properties.UffFileName, this.configuration.Properties.Name, false, false);
                    using (UploadUffDialog uploadDlg = new UploadUffDialog(this.configuration.Properties.ScpCredentials,
                        this.configuration.Properties.FtpCredentials, this.configuration.Properties.TTermCredentials, this.settings,
                        this.localConfigurationPath, this.localTemplatePath, this.configuration.Properties.Name, this.aceDataFolder)) {
                        uploadDlg.ShowDialog();
                    }
                }
            }
            catch (Exception expt) {
                MessageBox.Show(string.Format("Error: {0}", expt.Message), "ACE - failed to compile");
            }
        }

        /// <summary>
        /// Opens the download dialog with the device credentials and this window's local file
        /// paths.
        /// </summary>
        private void downloadXMLFromDeviceToolStripMenuItem_Click(object sender, EventArgs e) {
                using (DownloadXMLDialog downloadDlg = new DownloadXMLDialog(this.configuration.Properties.ScpCredentials, this.configuration.Properties.FtpCredentials, this.configuration.Properties.TTermCredentials, this.settings, this.localConfigurationPath, this.localTemplatePath, this.configuration.Properties.Name)) {
                    downloadDlg.ShowDialog();
                }
        }

        /// <summary>
        /// Public; uses the same row-height rule as the constructor, icon size plus 10 pixels.
        /// </summary>
        public void setSpace(int size) {
            tvw.ItemHeight = size + 10;
        }

        /// <summary>
        /// Shows the selected node type's help in a message box; the selected node is expected to
        /// have a configuration node and a template type.
        /// </summary>
        private void buttonObjectHelp_Click(object sender, EventArgs e) {
            TreeNode selNode = tvw.SelectedNode;
            if (selNode == null) return;
            string nodeText = selNode.Text;

            AceCfgNode cfgNode = configuration.FindNode(nodeText);
            string objectType = cfgNode.ObjectType;
            AceNodeType nodeType = template.FindNodeOfType(objectType);
            System.Windows.Forms.MessageBox.Show(GetObjectHelpText(nodeType), "Help", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

        /// <summary>
        /// Builds the help text: "(TypeName)", a blank line, the help text followed by two blank
        /// lines when present, then the minimum and maximum instance. Minimum and maximum both 0
        /// read "Maximum Instance: Unlimited"; otherwise the number, e.g. 8, is shown.
        /// </summary>
        public string GetObjectHelpText(AceNodeType nodeType) {

            StringBuilder help = new StringBuilder();
            help.AppendFormat("({0})", nodeType.TypeName);
            help.AppendLine();
            help.AppendLine();

            if (nodeType.HelpText != null && nodeType.HelpText.Length > 0) {
                help.AppendLine(nodeType.HelpText);
                help.AppendLine();
                help.AppendLine();
            }

            help.AppendFormat("Minimum Instance: {0}", nodeType.MinimumInstance);
            help.AppendLine();

            if (nodeType.MinimumInstance == 0 && nodeType.MaximumInstance == 0) {
                help.AppendFormat("Maximum Instance: Unlimited");
            } else {
                help.AppendFormat("Maximum Instance: {0}", nodeType.MaximumInstance);
            }

            return help.ToString();
        }

        /// <summary>
        /// Sets the help button's tooltip when hovered: "N/A" without help text, otherwise the help
        /// text wrapped by FormatToolTipText.
        /// </summary>
        private void buttonObjectHelp_MouseHover(object sender, EventArgs e) {
            TreeNode selNode = tvw.SelectedNode;
            if (selNode == null) return;
            string nodeText = selNode.Text;

            AceCfgNode cfgNode = configuration.FindNode(nodeText);
            string objectType = cfgNode.ObjectType;
            AceNodeType nodeType = template.FindNodeOfType(objectType);

            if (nodeType.HelpText == null || nodeType.HelpText.Length == 0) {
                toolTipHelp.SetToolTip(buttonObjectHelp, "N/A");
                return;
            }

            toolTipHelp.SetToolTip(buttonObjectHelp, FormatToolTipText(nodeType.HelpText));
        }

        /// <summary>
        /// Wraps text near every 50 characters. Pass ct searches from 45 + 50·ct, or from the last
        /// break if later, and turns the first space found into a "\r" break. For 120 characters
        /// the loop makes two passes, searching from 45 and 95. Text of 50 characters or fewer, and
        /// null, are returned unchanged.
        /// </summary>
        private string FormatToolTipText(string text) {

            string line1 = text;

            if (text != null && text.Length > 50) {

                int ct = 0;
                int start = 0;

                line1 = "";

                while (((text.Length - 50) - (ct * 50)) > 0) {

                    // If no space follows the search start, that pass adds no break and the text
                    // is left to the final Substring. A search never starts before the last
                    // break.
                    for (int i = Math.Max(45 + (ct * 50), start); i < text.Length; i++) {

                        if (text[i] == ' ') {
                            line1 = line1 + text.Substring(start, i - start) + "\r";
                            start = i + 1;
                            break;
                        }
                    }

                    ct++;
                }

                line1 = line1 + text.Substring(start);
            }

            return line1;
        }

        /// <summary>
        /// Double-clicking the "Description:" label opens a modal editor for the selected node's
        /// description. Only OK copies the edited text back, and a changed value is stored, shown,
        /// logged and marks the file modified.
        /// </summary>
        private void description_Click(object sender, EventArgs e) {
            TreeNode selNode = this.tvw.SelectedNode;
            AceCfgNode cfgNode = this.configuration.FindNode(selNode.Text);

            string descriptionText = cfgNode.Description;
            // Show form to edit field in a big box.
            using (Form form = new Form()) {
                // Each button's DialogResult closes the form with that result; AcceptButton and
                // CancelButton map Enter and Escape to them.
                Button button1 = new Button() { Text = "OK", Size = new Size(90, 25), Location = new Point(300, 250), Margin = new Padding(5), DialogResult = DialogResult.OK };
                Button button2 = new Button() { Text = "Cancel", Size = new Size(90, 25), Location = new Point(200, 250), Margin = new Padding(5), DialogResult = DialogResult.Cancel };
                TextBox TextBoxDescription2 = new TextBox() { Text = descriptionText, Multiline = true, WordWrap = true, Location = new Point(5, 5), Size = new Size(440, 240), Margin = new Padding(5), ScrollBars = ScrollBars.Vertical, SelectedText = "" };

                form.Text = "Edit Object Description (" + cfgNode.Name + ")";
                form.Name = "DescriptionForm";
                form.AcceptButton = button1;
                form.CancelButton = button2;
                form.MinimumSize = new Size(450, 300);
                form.Controls.Add(button1);
                form.Controls.Add(button2);
                form.Controls.Add(TextBoxDescription2);
                form.AutoSize = true;
                form.Left = 300;
                form.Top = 300;
                form.Width = 450;
                form.Height = 300;
                form.ControlBox = false;
                form.Focus();
                if (form.ShowDialog() == DialogResult.OK) {
                    descriptionText = TextBoxDescription2.Text;
                }
            }

            if (!cfgNode.Description.Equals(descriptionText)) {
                cfgNode.Description = descriptionText;
                this.setDescriptionText(descriptionText);
                AddChangeLog("Modified Description (" + cfgNode.Name + ")");
                this.isFileModified = true;
                this.RefreshWindow();
            }
        }

        /// <summary>
        /// Shows the session log in a resizable window. The text box can be edited, but its text is
        /// never copied back into changeLog.
        /// </summary>
        private void showChangeLog_Click(object sender, EventArgs e) {
            this.tvw.Focus();
            string myLog = this.changeLog;
            // Show form to alter change log.
            using (Form form = new Form()) {
                Button button1 = new Button() { Text = "OK", Size = new Size(90, 25), Location = new Point(370, 5), Margin = new Padding(5), DialogResult = DialogResult.OK };
                TextBox changeBox = new TextBox() { Text = myLog, Multiline = true, WordWrap = true, Dock = DockStyle.Fill, Location = new Point(5, 5), Size = new Size(640, 240), Margin = new Padding(5), ScrollBars = ScrollBars.Vertical, SelectedText = "" };

                form.Text = "Change Log (" + this.configuration.Properties.Name + ")";
                form.Name = "ChangeLogForm";
                form.AcceptButton = button1;
                // OK is both accept and cancel button, so Enter and Escape both close the window.
                form.CancelButton = button1;
                form.MinimumSize = new Size(500, 300);
                form.Controls.Add(button1);
                form.Controls.Add(changeBox);
                form.AutoSize = true;
                form.FormBorderStyle = FormBorderStyle.Sizable;
                form.ShowInTaskbar = false;
                form.Left = 300;
                form.Top = 300;
                form.Width = 550;
                form.Height = 300;
                form.ControlBox = false;
                form.Focus();
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Starts label editing from the context menu. Unlike F2, it does not require a parent.
        /// tvw_AfterLabelEdit validates the new name.
        /// </summary>
        private void renameNodeToolStripMenuItem_Click(object sender, EventArgs e) {
            TreeNode selNode = this.tvw.SelectedNode;
            if (selNode == null) return;

            selNode.BeginEdit();
        }

        /// <summary>
        /// Appends to the session log. An empty entry adds a blank line and a header with the
        /// configuration name and last-saved time; the load and save paths call it this way. Any
        /// other entry becomes a new line of the current time, " - " and the text.
        /// </summary>
        private void AddChangeLog(string entry) {
            if (String.IsNullOrEmpty(entry)) {
                changeLog = changeLog + System.Environment.NewLine + System.Environment.NewLine
                    + "Configuration: " + configuration.Properties.Name + System.Environment.NewLine + "Last Saved: "
                    + configuration.Properties.LastModified.ToString();
            } else {
                changeLog = changeLog + System.Environment.NewLine + DateTime.Now.ToString() + " - " + entry;
            }
        }
    }
}
