/*
 * Hosts the configuration editing windows. It reads or seeds the local storage folder, loads the
 * shared icon list and the recent files, and then creates one ConfigForm for each new, opened,
 * imported or repository configuration. Every child is built by CreateChild, which copies the
 * current settings into it and wires two callbacks: the save-state event fills the saveEnabled
 * map, and the close event removes the child from it. The toolbar buttons and Connect to Device
 * act on the active child only, and RefreshToolbar recomputes their state whenever a child is
 * shown, activated, closed or reports its Save state. The repository proxy and user account are
 * shared state, handed to each child when it is created and pushed again to all children whenever
 * the connection changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;
using EvvoNia;

namespace ConfigEditor {
    /// <summary>
    /// The main window of the Configuration Editor: an MDI container holding one ConfigForm per
    /// open configuration. The children's own menus merge into this window's menus.
    /// </summary>
    public class MDIParent : Form {

        /// <summary>
        /// Persistent application settings. Every change this window makes to them is followed by
        /// Save, so the next start sees it.
        /// </summary>
        private ApplicationSettings settings = new ApplicationSettings();
        /// <summary>
        /// Root of the local data, derived from LocalStorageLocation by InitializeLocalStorage. Its
        /// CFG and TMP subfolders are where the Open and New dialogs start.
        /// </summary>
        private string aceDataFolder = string.Empty;
        /// <summary>
        /// A single instance handed to every child in CreateChild. LoadImages fills this same
        /// object and the field is never replaced, so children keep a valid reference.
        /// </summary>
        private ImageList imageList = new ImageList();
        /// <summary>
        /// Proxy of the repository service. Null means offline: the Repository menu items and every
        /// SetRepository call depend on this test.
        /// </summary>
        private AceRepositoryInterface repository;
        /// <summary>
        /// Account chosen in UserAccountDialog. It is emptied whenever the proxy goes back to null.
        /// </summary>
        private string repositoryUserAccount = string.Empty;
        /// <summary>
        /// Host typed by the user. The endpoint URL is built from it, and it is passed to the
        /// repository forms of CreateConfiguration and LoadConfiguration.
        /// </summary>
        private string repositoryAddress = string.Empty;
        /// <summary>
        /// The last Save state each child reported, so the toolbar follows the active child.
        /// </summary>
        private Dictionary<ConfigForm, bool> saveEnabled = new Dictionary<ConfigForm, bool>();
        /// <summary>
        /// Upper bound of the recent files list. updateMRUList cuts off any entries beyond it.
        /// </summary>
        private const int maxRecentFiles = 8;

        public MDIParent() {
            InitializeComponent();

            // The data folder is the one the Template Editor uses: both read LocalStorageLocation
            // from the registry through AceApplicationSettings.
            string localStorage = settings.LocalStorageLocation;
            // An empty or missing location falls back to the user's personal folder. It is saved
            // at once, so later starts find it set.
            if (string.IsNullOrEmpty(localStorage)) {
                localStorage = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                settings.LocalStorageLocation = localStorage;
                settings.Save();
            }

            InitializeLocalStorage(localStorage);
            LoadImages();
            RefreshRecentFiles();
            // No child is open yet, so the toolbar buttons start disabled and the Legacy menu
            // hidden.
            RefreshToolbar();
        }

        /// <summary>
        /// Derives the data folder from the chosen base and makes sure its CFG and TMP subfolders
        /// exist. CreateDirectory does nothing for a folder that is already there, so the settings
        /// dialog can call this again.
        /// </summary>
        private void InitializeLocalStorage(string pathBase) {
            this.aceDataFolder = AceApplicationSettings.DeterminePath(pathBase);
            Directory.CreateDirectory(Path.Combine(this.aceDataFolder, RepositoryFileType.CFG.ToString()));
            Directory.CreateDirectory(Path.Combine(this.aceDataFolder, RepositoryFileType.TMP.ToString()));
        }

        /// <summary>
        /// Fills the shared image list with the icons of the Images folder, at the icon size of
        /// the settings.
        /// </summary>
        private void LoadImages() {
            // The depth is set before LoadImages fills the list, so the icons are added at 32-bit
            // depth.
            this.imageList.ColorDepth = ColorDepth.Depth32Bit;
            // Icons are square: one IconSize gives both width and height, so 16 gives 16x16.
            AceApplicationSettings.LoadImages(this.imageList, new Size(this.settings.IconSize, this.settings.IconSize));
        }

        #region children

        /// <summary>
        /// Builds a child from the current settings but does not show it. Callers first create or
        /// load its configuration, then either call ShowChild or dispose the child.
        /// </summary>
        private ConfigForm CreateChild() {
            ConfigForm child = new ConfigForm(this.aceDataFolder, this.imageList, this.settings, this.settings.OpenChildMaximized, this, this.settings.IconSize);
            child.AllowSoftError = this.settings.AllowMinorErrors;
            child.CompileForHcp = this.settings.CompileForHcp;
            child.HcpStorageLocation = this.settings.HcpStorageLocation;
            // Each child reports its own Save state. Keeping the value per child lets the Save
            // button show the right state after switching windows.
            child.OnSaveButtonEnableHandler += delegate (bool status) {
                this.saveEnabled[child] = status;
                RefreshToolbar();
            };
            // Removing the entry stops the map from holding closed forms. The refresh is posted
            // with BeginInvoke, so it runs after this handler returns, once the closing child has
            // finished closing.
            child.FormClosed += delegate (object sender, FormClosedEventArgs e) {
                this.saveEnabled.Remove(child);
                // Mono raises no MdiChildActivate when the last child closes.
                this.BeginInvoke(new MethodInvoker(RefreshToolbar));
            };

            return child;
        }

        /// <summary>
        /// MdiParent is set before Show, so the child opens inside this window with its menus
        /// merged. The refresh then enables the toolbar for it.
        /// </summary>
        private void ShowChild(ConfigForm child) {
            child.MdiParent = this;
            child.Show();
            RefreshToolbar();
        }

        /// <summary>
        /// Builds a configuration from a local template file. The child gets the repository only
        /// when a connection currently exists.
        /// </summary>
        private void NewConfiguration(string pathToTemplateFile) {
            ConfigForm child = CreateChild();
            child.CreateConfiguration(pathToTemplateFile);
            if (this.repository != null) {
                child.SetRepository(this.repository, this.repositoryUserAccount);
            }
            ShowChild(child);
        }

        /// <summary>
        /// When loading fails, the unshown child is disposed and false is returned, so no empty
        /// window appears and the file stays off the recent list. Only a successful load moves the
        /// file to the top of that list.
        /// </summary>
        private bool OpenConfiguration(string pathToConfigurationFile) {
            ConfigForm child = CreateChild();
            if (!child.LoadConfiguration(pathToConfigurationFile)) {
                child.Dispose();
                return false;
            }

            if (this.repository != null) {
                child.SetRepository(this.repository, this.repositoryUserAccount);
            }
            ShowChild(child);
            updateMRUList(pathToConfigurationFile);

            return true;
        }

        /// <summary>
        /// Imports each named legacy configuration of the legacy ACE folder into the CFG folder
        /// and opens it.
        /// </summary>
        private void ImportLegacyConfigurations(string aceLegacyFolder, List<string> configurationNames) {
            // Each name is read as name.CFG from the legacy folder and written as name.xml into
            // the CFG folder. For example, STATION1 is read from STATION1.CFG and written as
            // STATION1.xml.
            foreach (string name in configurationNames) {
                AceConfiguration configuration = new LegacyCfgParser(aceLegacyFolder).Parse(name + ".CFG");
                string path = Path.Combine(this.aceDataFolder, RepositoryFileType.CFG.ToString(), name + ".xml");
                configuration.SaveToXml(path);
                OpenConfiguration(path);
            }
        }

        /// <summary>
        /// Called by the children after the HCP options change.
        /// </summary>
        public void NotifyAllChildFormsOfHCP() {
            // Only the two HCP values are pushed here. Other settings reach children through
            // CreateChild or the settings dialog.
            foreach (Form form in this.MdiChildren) {
                ConfigForm child = form as ConfigForm;
                if (child != null) {
                    child.CompileForHcp = this.settings.CompileForHcp;
                    child.HcpStorageLocation = this.settings.HcpStorageLocation;
                }
            }
        }

        /// <summary>
        /// Called by the children after each save: the file goes to the top of the recent files.
        /// </summary>
        public void updateMRUList(string path) {
            // Moves the path to the front without duplicates and keeps at most eight entries. With
            // [a, b, c] and path b, Remove gives [a, c] and Insert gives [b, a, c]; a ninth
            // distinct path drops the oldest entry. Remove compares strings exactly, so paths that
            // differ only in case count as different entries.
            List<string> recentFiles = this.settings.RecentFiles;
            recentFiles.Remove(path);
            recentFiles.Insert(0, path);
            if (recentFiles.Count > maxRecentFiles) {
                recentFiles.RemoveRange(maxRecentFiles, recentFiles.Count - maxRecentFiles);
            }

            // The list is assigned back before Save, so the settings property setter receives the
            // updated list.
            this.settings.RecentFiles = recentFiles;
            this.settings.Save();
            RefreshRecentFiles();
        }

        private void RefreshRecentFiles() {
            // The submenu is rebuilt from scratch each time, so numbering and order always follow
            // the saved list.
            this.recentFilesMenuItem.DropDownItems.Clear();
            int number = 1;
            foreach (string path in this.settings.RecentFiles) {
                // Items are numbered from 1, and the ampersand turns the digit into the access
                // key, so "&1 a.xml" shows as "1 a.xml". The path itself is kept in Tag for the
                // click handler.
                ToolStripMenuItem item = new ToolStripMenuItem(string.Format("&{0} {1}", number++, path));
                item.Tag = path;
                item.Click += new EventHandler(recentFileMenuItem_Click);
                this.recentFilesMenuItem.DropDownItems.Add(item);
            }

            // An empty list leaves the submenu disabled.
            this.recentFilesMenuItem.Enabled = this.recentFilesMenuItem.DropDownItems.Count > 0;
        }

        private void RefreshToolbar() {
            ConfigForm child = this.ActiveMdiChild as ConfigForm;
            bool status;
            // Save needs an active ConfigForm whose last report was true. A child that has not
            // reported yet counts as not savable.
            this.saveToolStripButton.Enabled = (child != null) && this.saveEnabled.TryGetValue(child, out status) && status;
            this.expandAllToolStripButton.Enabled = child != null;
            this.collapseAllToolStripButton.Enabled = child != null;
            this.moveUpToolStripButton.Enabled = child != null;
            this.moveDownToolStripButton.Enabled = child != null;
            // The Legacy menu holds only the items the active child merges in.
            this.legacyMenu.Visible = child != null;
        }

        /// <summary>
        /// Raised when the active child changes, so the toolbar follows that child.
        /// </summary>
        private void MDIParent_MdiChildActivate(object sender, EventArgs e) {
            RefreshToolbar();
        }

        #endregion

        #region File menu

        /// <summary>
        /// Starts in the TMP folder, where the templates live. RestoreDirectory puts the process's
        /// current directory back after the dialog closes.
        /// </summary>
        private void newConfigurationMenuItem_Click(object sender, EventArgs e) {
            using (OpenFileDialog dlg = new OpenFileDialog()) {
                dlg.Title = "Select the template of the new configuration";
                dlg.InitialDirectory = Path.Combine(this.aceDataFolder, RepositoryFileType.TMP.ToString());
                dlg.Filter = "Template Files (*.xml)|*.xml|All Files (*.*)|*.*";
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog() == DialogResult.OK) {
                    NewConfiguration(dlg.FileName);
                }
            }
        }

        /// <summary>
        /// Starts in the CFG folder. Cancel leaves everything unchanged.
        /// </summary>
        private void openMenuItem_Click(object sender, EventArgs e) {
            using (OpenFileDialog dlg = new OpenFileDialog()) {
                dlg.Title = "Open a configuration";
                dlg.InitialDirectory = Path.Combine(this.aceDataFolder, RepositoryFileType.CFG.ToString());
                dlg.Filter = "Configuration Files (*.xml)|*.xml|All Files (*.*)|*.*";
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog() == DialogResult.OK) {
                    OpenConfiguration(dlg.FileName);
                }
            }
        }

        /// <summary>
        /// The path comes from the item's Tag. A missing file is reported, removed from the saved
        /// list, and the menu is rebuilt. A file that exists but fails to load stays listed,
        /// because OpenConfiguration changes the list only on success.
        /// </summary>
        private void recentFileMenuItem_Click(object sender, EventArgs e) {
            string path = (string)((ToolStripItem)sender).Tag;
            if (File.Exists(path)) {
                OpenConfiguration(path);
            }
            else {
                MessageBox.Show(string.Format("The file {0} no longer exists.", path), "ACE");
                List<string> recentFiles = this.settings.RecentFiles;
                recentFiles.Remove(path);
                this.settings.RecentFiles = recentFiles;
                this.settings.Save();
                RefreshRecentFiles();
            }
        }

        /// <summary>
        /// The chosen legacy folder is saved before the import, so the next import dialog starts
        /// there. The wait cursor covers the whole import, which opens each configuration in turn.
        /// </summary>
        private void importLegacyMenuItem_Click(object sender, EventArgs e) {
            using (ConfigChooser dlg = new ConfigChooser()) {
                dlg.AceHomeFolder = this.settings.AceLegacyFolder;

                if (dlg.ShowDialog() == DialogResult.OK) {
                    this.settings.AceLegacyFolder = dlg.AceHomeFolder;
                    this.settings.Save();

                    this.Cursor = Cursors.WaitCursor;
                    ImportLegacyConfigurations(dlg.AceHomeFolder, dlg.SelectedConfigurationNames);
                    this.Cursor = Cursors.Default;
                }
            }
        }

        private void exitMenuItem_Click(object sender, EventArgs e) {
            // Closing the container closes every child, and each child asks about its unsaved
            // changes.
            this.Close();
        }

        #endregion

        #region toolbar

        /// <summary>
        /// Forwards to the child's own Save handler, so the toolbar button and the child's menu
        /// item save in the same way.
        /// </summary>
        private void saveToolStripButton_Click(object sender, EventArgs e) {
            ConfigForm child = this.ActiveMdiChild as ConfigForm;
            if (child != null) {
                child.saveItem_Click(sender, e);
            }
        }

        private void expandAllToolStripButton_Click(object sender, EventArgs e) {
            ConfigForm child = this.ActiveMdiChild as ConfigForm;
            if (child != null) {
                child.expandTree();
            }
        }

        private void collapseAllToolStripButton_Click(object sender, EventArgs e) {
            ConfigForm child = this.ActiveMdiChild as ConfigForm;
            if (child != null) {
                child.collapseTree();
            }
        }

        private void moveUpToolStripButton_Click(object sender, EventArgs e) {
            ConfigForm child = this.ActiveMdiChild as ConfigForm;
            // Moving needs a selected object; none is selected right after opening.
            if ((child != null) && (child.tvw.SelectedNode != null)) {
                child.moveUp();
            }
        }

        /// <summary>
        /// Uses the same guard as Move Up: an active child with a selected node.
        /// </summary>
        private void moveDownToolStripButton_Click(object sender, EventArgs e) {
            ConfigForm child = this.ActiveMdiChild as ConfigForm;
            if ((child != null) && (child.tvw.SelectedNode != null)) {
                child.moveDown();
            }
        }

        #endregion

        #region Repository menu

        /// <summary>
        /// Recomputed each time the menu opens, from whether a proxy exists: Connect is enabled
        /// only when offline, and the other three items only when online.
        /// </summary>
        private void repositoryMenu_DropDownOpening(object sender, EventArgs e) {
            this.connectMenuItem.Enabled = this.repository == null;
            this.workOfflineMenuItem.Enabled = this.repository != null;
            this.newFromRepositoryMenuItem.Enabled = this.repository != null;
            this.openFromRepositoryMenuItem.Enabled = this.repository != null;
        }

        /// <summary>
        /// On failure or cancel, the proxy created during the attempt is dropped, so the menu
        /// returns to offline. Children receive the new proxy only after a full success.
        /// </summary>
        private void connectMenuItem_Click(object sender, EventArgs e) {
            if (ConnectToRepository()) {
                SetRepositoryOfChildren();
            }
            else {
                this.repository = null;
                this.repositoryUserAccount = string.Empty;
            }
        }

        /// <summary>
        /// Asks for the repository address and the user account, as the Template Editor does,
        /// and keeps both in the settings.
        /// </summary>
        private bool ConnectToRepository() {
            // Returns true only when both dialogs end with OK. Any exception, whether from
            // building the channel or from the account dialog, is shown in a message box and gives
            // false.
            bool result = false;
            try {
                string address = this.settings.RepositoryAddress;

                using (TextInputDialog dlg = new TextInputDialog("ACE", "Enter the address of the repository computer", address)) {
                    if (dlg.ShowDialog() == DialogResult.OK) {
                        this.repositoryAddress = dlg.Value;
                        // The address is saved before the account step, so a later attempt offers
                        // it again even if that step fails.
                        this.settings.RepositoryAddress = dlg.Value;
                        this.settings.Save();
                        BasicHttpBinding myBinding = new BasicHttpBinding();
                        EndpointAddress myEndpoint = new EndpointAddress(string.Format("http://{0}:8000/AceRepository", this.repositoryAddress));
                        ChannelFactory<AceRepositoryInterface> myChannelFactory = new ChannelFactory<AceRepositoryInterface>(myBinding, myEndpoint);

                        // The channel is stored before the account is chosen, because
                        // UserAccountDialog is given it. The caller clears it again if the result
                        // is false.
                        this.repository = myChannelFactory.CreateChannel();

                        using (UserAccountDialog dlg2 = new UserAccountDialog(this.repository, this.settings.RepositoryUserName)) {
                            if (dlg2.ShowDialog() == DialogResult.OK) {
                                this.repositoryUserAccount = dlg2.UserAccount;
                                this.settings.RepositoryUserName = dlg2.UserAccount;
                                this.settings.Save();
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e) {
                MessageBox.Show(string.Format("Repository error: {0}", e.Message));
            }

            return result;
        }

        /// <summary>
        /// Pushes the current proxy and account to every open child: null and empty when offline.
        /// </summary>
        private void SetRepositoryOfChildren() {
            foreach (Form form in this.MdiChildren) {
                ConfigForm child = form as ConfigForm;
                if (child != null) {
                    child.SetRepository(this.repository, this.repositoryUserAccount);
                }
            }
        }

        /// <summary>
        /// Only clears the shared state and tells the children. No call is made to the repository.
        /// </summary>
        private void workOfflineMenuItem_Click(object sender, EventArgs e) {
            this.repository = null;
            this.repositoryUserAccount = string.Empty;
            SetRepositoryOfChildren();
        }

        private void newFromRepositoryMenuItem_Click(object sender, EventArgs e) {
            if (this.repository != null) {
                // Templates are listed from the repository's TMP files. A dialog that returns OK
                // without a selection creates nothing.
                using (SelectConfigurationDialog dlg = new SelectConfigurationDialog(this.repository, this.repositoryUserAccount, RepositoryFileType.TMP, "Select the template of the new configuration")) {
                    if ((dlg.ShowDialog() == DialogResult.OK) && (dlg.FileInfo != null)) {
                        ConfigForm child = CreateChild();
                        child.CreateConfiguration(this.repository, this.repositoryUserAccount, this.repositoryAddress, dlg.FileInfo);
                        ShowOrDiscard(child);
                    }
                }
            }
        }

        private void openFromRepositoryMenuItem_Click(object sender, EventArgs e) {
            if (this.repository != null) {
                // Same flow as New from Repository, but it lists CFG files and loads instead of
                // creating.
                using (SelectConfigurationDialog dlg = new SelectConfigurationDialog(this.repository, this.repositoryUserAccount, RepositoryFileType.CFG, "Open a configuration from the repository")) {
                    if ((dlg.ShowDialog() == DialogResult.OK) && (dlg.FileInfo != null)) {
                        ConfigForm child = CreateChild();
                        child.LoadConfiguration(this.repository, this.repositoryUserAccount, this.repositoryAddress, dlg.FileInfo);
                        ShowOrDiscard(child);
                    }
                }
            }
        }

        /// <summary>
        /// The repository forms of Create and Load leave the configuration unset when the download
        /// failed (they have already said so).
        /// </summary>
        private void ShowOrDiscard(ConfigForm child) {
            if (child.configuration != null) {
                ShowChild(child);
            }
            else {
                child.Dispose();
            }
        }

        #endregion

        #region Tools menu

        private void toolsMenu_DropDownOpening(object sender, EventArgs e) {
            // Connect to Device needs an active configuration window. Its state is re-evaluated
            // each time the Tools menu opens.
            this.connectDeviceMenuItem.Enabled = this.ActiveMdiChild is ConfigForm;
        }

        /// <summary>
        /// The dialog starts from the current settings. Cancel changes nothing.
        /// </summary>
        private void settingsMenuItem_Click(object sender, EventArgs e) {
            using (SettingsDialog dlg = new SettingsDialog()) {
                dlg.IconSize = this.settings.IconSize;
                dlg.AllowMinorErrors = this.settings.AllowMinorErrors;
                dlg.OpenChildMaximized = this.settings.OpenChildMaximized;
                dlg.LocalStorageLocation = this.settings.LocalStorageLocation;

                if (dlg.ShowDialog() == DialogResult.OK) {
                    this.settings.IconSize = dlg.IconSize;
                    this.settings.AllowMinorErrors = dlg.AllowMinorErrors;
                    this.settings.OpenChildMaximized = dlg.OpenChildMaximized;
                    // A new storage folder serves the configurations opened from now on.
                    if (!string.IsNullOrEmpty(dlg.LocalStorageLocation) && (dlg.LocalStorageLocation != this.settings.LocalStorageLocation)) {
                        this.settings.LocalStorageLocation = dlg.LocalStorageLocation;
                        InitializeLocalStorage(dlg.LocalStorageLocation);
                    }
                    this.settings.Save();

                    // Icons are reloaded on OK, so icons imported by the Template Editor show up.
                    LoadImages();
                    // Open children get the new icon size and minor-error rule at once. The data
                    // folder and OpenChildMaximized are read only in CreateChild, so they reach
                    // only children created afterwards.
                    foreach (Form form in this.MdiChildren) {
                        ConfigForm child = form as ConfigForm;
                        if (child != null) {
                            child.setSpace(this.settings.IconSize);
                            child.setAllowMinorErrors(this.settings.AllowMinorErrors);
                            child.AllowSoftError = this.settings.AllowMinorErrors;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs a loaded configuration. The dialog gets its SCP, FTP and TTerm credentials plus
        /// the settings and data folder, and its result is not used here.
        /// </summary>
        private void connectDeviceMenuItem_Click(object sender, EventArgs e) {
            ConfigForm child = this.ActiveMdiChild as ConfigForm;
            if ((child != null) && (child.configuration != null)) {
                AceCfgProperties properties = child.configuration.Properties;
                using (ConnectDialog dlg = new ConnectDialog(properties.ScpCredentials, properties.FtpCredentials, properties.TTermCredentials, this.settings, this.aceDataFolder)) {
                    dlg.ShowDialog();
                }
            }
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer components are disposed only on an explicit Dispose; the base call runs in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.newConfigurationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importLegacyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.recentFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.repositoryMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.connectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workOfflineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newFromRepositoryMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFromRepositoryMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectDeviceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.legacyMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.windowMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.expandAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.collapseAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.moveUpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.moveDownToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.menuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.repositoryMenu,
            this.toolsMenu,
            this.legacyMenu,
            this.windowMenu});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.MdiWindowListItem = this.windowMenu;
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(1024, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // fileMenu
            // 
            // The children's File items merge in at index 2, before Import Legacy Configuration.
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newConfigurationMenuItem,
            this.openMenuItem,
            this.importLegacyMenuItem,
            this.fileSeparator1,
            this.recentFilesMenuItem,
            this.fileSeparator2,
            this.exitMenuItem});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Size = new System.Drawing.Size(37, 20);
            this.fileMenu.Text = "&File";
            // 
            // newConfigurationMenuItem
            // 
            this.newConfigurationMenuItem.Name = "newConfigurationMenuItem";
            this.newConfigurationMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N;
            this.newConfigurationMenuItem.Size = new System.Drawing.Size(260, 22);
            this.newConfigurationMenuItem.Text = "&New Configuration...";
            this.newConfigurationMenuItem.Click += new System.EventHandler(this.newConfigurationMenuItem_Click);
            // 
            // openMenuItem
            // 
            this.openMenuItem.Name = "openMenuItem";
            this.openMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
            this.openMenuItem.Size = new System.Drawing.Size(260, 22);
            this.openMenuItem.Text = "&Open...";
            this.openMenuItem.Click += new System.EventHandler(this.openMenuItem_Click);
            // 
            // importLegacyMenuItem
            // 
            this.importLegacyMenuItem.Name = "importLegacyMenuItem";
            this.importLegacyMenuItem.Size = new System.Drawing.Size(260, 22);
            this.importLegacyMenuItem.Text = "&Import Legacy Configuration...";
            this.importLegacyMenuItem.Click += new System.EventHandler(this.importLegacyMenuItem_Click);
            // 
            // fileSeparator1
            // 
            this.fileSeparator1.Name = "fileSeparator1";
            this.fileSeparator1.Size = new System.Drawing.Size(257, 6);
            // 
            // recentFilesMenuItem
            // 
            this.recentFilesMenuItem.Name = "recentFilesMenuItem";
            this.recentFilesMenuItem.Size = new System.Drawing.Size(260, 22);
            this.recentFilesMenuItem.Text = "Recent &Files";
            // 
            // fileSeparator2
            // 
            this.fileSeparator2.Name = "fileSeparator2";
            this.fileSeparator2.Size = new System.Drawing.Size(257, 6);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Size = new System.Drawing.Size(260, 22);
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // repositoryMenu
            // 
            this.repositoryMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectMenuItem,
            this.workOfflineMenuItem,
            this.newFromRepositoryMenuItem,
            this.openFromRepositoryMenuItem});
            this.repositoryMenu.Name = "repositoryMenu";
            this.repositoryMenu.Size = new System.Drawing.Size(75, 20);
            this.repositoryMenu.Text = "&Repository";
            this.repositoryMenu.DropDownOpening += new System.EventHandler(this.repositoryMenu_DropDownOpening);
            // 
            // connectMenuItem
            // 
            this.connectMenuItem.Name = "connectMenuItem";
            this.connectMenuItem.Size = new System.Drawing.Size(300, 22);
            this.connectMenuItem.Text = "&Connect to Repository...";
            this.connectMenuItem.Click += new System.EventHandler(this.connectMenuItem_Click);
            // 
            // workOfflineMenuItem
            // 
            this.workOfflineMenuItem.Enabled = false;
            this.workOfflineMenuItem.Name = "workOfflineMenuItem";
            this.workOfflineMenuItem.Size = new System.Drawing.Size(300, 22);
            this.workOfflineMenuItem.Text = "&Work Offline";
            this.workOfflineMenuItem.Click += new System.EventHandler(this.workOfflineMenuItem_Click);
            // 
            // newFromRepositoryMenuItem
            // 
            this.newFromRepositoryMenuItem.Enabled = false;
            this.newFromRepositoryMenuItem.Name = "newFromRepositoryMenuItem";
            this.newFromRepositoryMenuItem.Size = new System.Drawing.Size(300, 22);
            this.newFromRepositoryMenuItem.Text = "&New Configuration from Repository...";
            this.newFromRepositoryMenuItem.Click += new System.EventHandler(this.newFromRepositoryMenuItem_Click);
            // 
            // openFromRepositoryMenuItem
            // 
            this.openFromRepositoryMenuItem.Enabled = false;
            this.openFromRepositoryMenuItem.Name = "openFromRepositoryMenuItem";
            this.openFromRepositoryMenuItem.Size = new System.Drawing.Size(300, 22);
            this.openFromRepositoryMenuItem.Text = "&Open Configuration from Repository...";
            this.openFromRepositoryMenuItem.Click += new System.EventHandler(this.openFromRepositoryMenuItem_Click);
            // 
            // toolsMenu
            // 
            this.toolsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsMenuItem,
            this.connectDeviceMenuItem});
            this.toolsMenu.Name = "toolsMenu";
            this.toolsMenu.Size = new System.Drawing.Size(48, 20);
            this.toolsMenu.Text = "&Tools";
            this.toolsMenu.DropDownOpening += new System.EventHandler(this.toolsMenu_DropDownOpening);
            // 
            // settingsMenuItem
            // 
            this.settingsMenuItem.Name = "settingsMenuItem";
            this.settingsMenuItem.Size = new System.Drawing.Size(240, 22);
            this.settingsMenuItem.Text = "ACE &Settings...";
            this.settingsMenuItem.Click += new System.EventHandler(this.settingsMenuItem_Click);
            // 
            // connectDeviceMenuItem
            // 
            this.connectDeviceMenuItem.Name = "connectDeviceMenuItem";
            this.connectDeviceMenuItem.Size = new System.Drawing.Size(240, 22);
            this.connectDeviceMenuItem.Text = "Connect to &Device Console...";
            this.connectDeviceMenuItem.Click += new System.EventHandler(this.connectDeviceMenuItem_Click);
            // 
            // legacyMenu
            // 
            this.legacyMenu.Name = "legacyMenu";
            this.legacyMenu.Visible = false;
            this.legacyMenu.Size = new System.Drawing.Size(55, 20);
            this.legacyMenu.Text = "Legacy";
            // 
            // windowMenu
            // 
            this.windowMenu.Name = "windowMenu";
            this.windowMenu.Size = new System.Drawing.Size(63, 20);
            this.windowMenu.Text = "&Window";
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripButton,
            this.toolStripSeparator1,
            this.expandAllToolStripButton,
            this.collapseAllToolStripButton,
            this.toolStripSeparator2,
            this.moveUpToolStripButton,
            this.moveDownToolStripButton});
            this.toolStrip.Location = new System.Drawing.Point(0, 24);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1024, 25);
            this.toolStrip.TabIndex = 1;
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(35, 22);
            this.saveToolStripButton.Text = "Save";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // expandAllToolStripButton
            // 
            this.expandAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.expandAllToolStripButton.Name = "expandAllToolStripButton";
            this.expandAllToolStripButton.Size = new System.Drawing.Size(66, 22);
            this.expandAllToolStripButton.Text = "Expand All";
            this.expandAllToolStripButton.Click += new System.EventHandler(this.expandAllToolStripButton_Click);
            // 
            // collapseAllToolStripButton
            // 
            this.collapseAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.collapseAllToolStripButton.Name = "collapseAllToolStripButton";
            this.collapseAllToolStripButton.Size = new System.Drawing.Size(73, 22);
            this.collapseAllToolStripButton.Text = "Collapse All";
            this.collapseAllToolStripButton.Click += new System.EventHandler(this.collapseAllToolStripButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // moveUpToolStripButton
            // 
            this.moveUpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.moveUpToolStripButton.Name = "moveUpToolStripButton";
            this.moveUpToolStripButton.Size = new System.Drawing.Size(56, 22);
            this.moveUpToolStripButton.Text = "Move Up";
            this.moveUpToolStripButton.Click += new System.EventHandler(this.moveUpToolStripButton_Click);
            // 
            // moveDownToolStripButton
            // 
            this.moveDownToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.moveDownToolStripButton.Name = "moveDownToolStripButton";
            this.moveDownToolStripButton.Size = new System.Drawing.Size(72, 22);
            this.moveDownToolStripButton.Text = "Move Down";
            this.moveDownToolStripButton.Click += new System.EventHandler(this.moveDownToolStripButton_Click);
            // 
            // MDIParent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 700);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MDIParent";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ACE Configuration Editor";
            this.MdiChildActivate += new System.EventHandler(this.MDIParent_MdiChildActivate);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Controls created by InitializeComponent. The handlers above enable, hide and rebuild
        /// items of these controls at run time.
        /// </summary>
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileMenu;
        private System.Windows.Forms.ToolStripMenuItem newConfigurationMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importLegacyMenuItem;
        private System.Windows.Forms.ToolStripSeparator fileSeparator1;
        private System.Windows.Forms.ToolStripMenuItem recentFilesMenuItem;
        private System.Windows.Forms.ToolStripSeparator fileSeparator2;
        private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem repositoryMenu;
        private System.Windows.Forms.ToolStripMenuItem connectMenuItem;
        private System.Windows.Forms.ToolStripMenuItem workOfflineMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newFromRepositoryMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFromRepositoryMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsMenu;
        private System.Windows.Forms.ToolStripMenuItem settingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectDeviceMenuItem;
        private System.Windows.Forms.ToolStripMenuItem legacyMenu;
        /// <summary>
        /// Set as the menu strip's MdiWindowListItem, so WinForms lists the open children under it.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem windowMenu;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton expandAllToolStripButton;
        private System.Windows.Forms.ToolStripButton collapseAllToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton moveUpToolStripButton;
        private System.Windows.Forms.ToolStripButton moveDownToolStripButton;
    }
}
