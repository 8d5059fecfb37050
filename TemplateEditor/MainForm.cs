/*
 * Edits a tree of object types as a template, loading it from a local XML file, an XML file in the
 * Default folder beside the program, a legacy CFG configuration, or a remote repository service,
 * and saving it back to a local XML path with an optional upload. The fields template, fileInfo,
 * localFilePath and repository hold the shared state: a non-null fileInfo means a template is
 * open, and a non-null repository means the editor is connected. The tree edits look up the
 * AceNodeType whose type name matches a tree node's text, change the template model, and then set
 * IsFileModified, whose setter calls RefreshWindow to rebuild the title and menu states. Opening,
 * importing and exiting first go through CloseTemplate so unsaved edits can be saved. Repository
 * commands use a channel created in ConnectToRepository, and downloads use a second, streamed
 * channel.
 */
using EvvoNia;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;

namespace TemplateEditor
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Account name returned by the user account dialog. RefreshWindow compares it with
        /// fileInfo.UserName to decide whether a locked file belongs to this user, and it is
        /// cleared whenever the editor goes offline.
        /// </summary>
        private string repositoryUserAccount = string.Empty;
        /// <summary>
        /// Channel to the repository service. Null means offline, and Open, Save As and Save choose
        /// between local file dialogs and repository calls by testing it.
        /// </summary>
        private AceRepositoryInterface repository;
        /// <summary>
        /// Name, version, state and lock owner of the open file. Null means no template is open,
        /// which disables saving and skips the close prompt in MainForm_FormClosing.
        /// </summary>
        private RepositoryFileInfo fileInfo;

        /// <summary>
        /// Base folder resolved by AceApplicationSettings.DeterminePath and reset by each
        /// InitializeLocalStorage call; local template copies go in its TMP subfolder.
        /// </summary>
        private string AceDataFolder;

        /// <summary>
        /// Persisted user settings; each change in this form is followed by Save so it is kept for
        /// the next run.
        /// </summary>
        private TemplateSettings settings = new TemplateSettings();

        /// <summary>
        /// In-memory template model. Tree nodes map onto it by type name, so a node's text has to
        /// stay equal to its type's TypeName.
        /// </summary>
        private AceTemplate template;

        /// <summary>
        /// Tree node under the mouse at the last click. The context menu commands and label editing
        /// act on this node rather than on the selected one.
        /// </summary>
        private TreeNode contextTreeNode;
        /// <summary>
        /// Backing field for IsFileModified; changes should go through the property so the title
        /// and menus refresh.
        /// </summary>
        private bool isFileModified;

        /// <summary>
        /// Icons shared by the tree and the editing dialogs. Tree nodes hold indexes into it, so
        /// those indexes are recomputed whenever it is reloaded.
        /// </summary>
        private ImageList imageList = new ImageList();

        /// <summary>
        /// Path that SaveToXml writes to. Open, Save As, both imports and a repository download
        /// each set it.
        /// </summary>
        private string localFilePath = string.Empty;

        /// <summary>
        /// Messages gathered by PopulateObjectTree while a tree is built, shown together once
        /// loading ends; each load clears it first.
        /// </summary>
        private string templateIssues = string.Empty;

        /// <summary>
        /// Version text shown only in the About box.
        /// </summary>
        private string appVersion = string.Empty;

        /// <summary>
        /// Reads args[0] without a length check, so the caller must pass at least one argument. The
        /// local storage folder is then set up with a fallback to the Personal folder, and icons
        /// are loaded or requested.
        /// </summary>
        public MainForm(string[] args)
        {
            InitializeComponent();
            appVersion = args[0];

            // An empty saved location means no folder has been chosen yet, so the Personal
            // (Documents) folder is used and saved as the location.
            string localAppDataPath = settings.LocalStorageLocation;
            if (string.IsNullOrEmpty(localAppDataPath))
            {
                localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                settings.LocalStorageLocation = localAppDataPath;
                settings.Save();
            }

            // A failed setup at the saved location falls back once to the Personal folder and
            // stores that as the new location before trying again.
            if (!InitializeLocalStorage(localAppDataPath))
            {
                localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                settings.LocalStorageLocation = localAppDataPath;
                settings.Save();

                if (!InitializeLocalStorage(localAppDataPath))
                {
                    // Both the saved and the fallback folder failed, so no TMP folder is available
                    // for templates.
                    MessageBox.Show($"Unable to initialize local storage at path {localAppDataPath}", "ACE Template Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                }
            }

            // When LoadImages reports failure, the user is asked for an icon archive to import;
            // cancelling that dialog leaves the list as loaded.
            if (!LoadImages())
            {
                ChooseIconArchive();
            }
        }

        /// <summary>
        /// The image list is attached here so the ImageIndex values set on nodes index into it;
        /// RefreshWindow then sets the title and the menu states for the no-file case.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            tvw.ImageList = imageList;
            RefreshWindow();
        }

        /// <summary>
        /// Returns false if either subfolder cannot be created. AceDataFolder is assigned before
        /// the attempt, so even a failed call changes where later opens and saves look.
        /// </summary>
        private bool InitializeLocalStorage(string pathBase)
        {
            bool success = true;
            string basePath = AceApplicationSettings.DeterminePath(pathBase);
            AceDataFolder = basePath;
            try
            {
                // The subfolders are named after the enum members, "CFG" and "TMP".
                // Open, Save As and import all build their local paths from the TMP one.
                Directory.CreateDirectory(Path.Combine(basePath, RepositoryFileType.CFG.ToString()));
                Directory.CreateDirectory(Path.Combine(basePath, RepositoryFileType.TMP.ToString()));
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// The prompt appears only while a template is open. CloseTemplate returns false on Cancel
        /// or on a failed save, and that keeps the window open.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (fileInfo != null)
                if (!CloseTemplate())
                {
                    e.Cancel = true;
                }
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// OpenTemplate runs the close prompt and reads from a local file or the repository;
        /// RefreshWindow then updates the title and menus for whatever is open afterwards.
        /// </summary>
        private void openMenuItem_Click(object sender, EventArgs e)
        {
            OpenTemplate();
            templatePropertiesToolStripMenuItem.Enabled = true;
            RefreshWindow();
        }

        /// <summary>
        /// The setter refreshes only when the value actually changes, so setting true again after
        /// each edit costs nothing. RefreshWindow reads this property to add the '*' to the title.
        /// </summary>
        private bool IsFileModified 
        {
            get
            {
                return isFileModified;
            }
            set
            {
                if (isFileModified != value)
                {
                    isFileModified = value;
                    RefreshWindow();
                }
            }
        }

        /// <summary>
        /// Saves to the current file; SaveTemplate still asks for a name when no file is open yet.
        /// </summary>
        private void saveMenuItem_Click(object sender, EventArgs e)
        {
            SaveTemplate(false);
        }

        /// <summary>
        /// Forces the name prompt even when a file is already open.
        /// </summary>
        private void saveAsMenuItem_Click(object sender, EventArgs e)
        {
            SaveTemplate(true);
        }

        /// <summary>
        /// A mouse click arrives as MouseEventArgs with the click point. The node at that point is
        /// remembered for left and right clicks, and a click on empty space stores null. A right
        /// click also selects the node so the highlight matches the node the context menu will act
        /// on.
        /// </summary>
        private void tvw_Click(object sender, EventArgs e)
        {
            MouseEventArgs mouseArgs = e as MouseEventArgs;
            if (mouseArgs != null)
            {
                contextTreeNode = tvw.GetNodeAt(mouseArgs.X, mouseArgs.Y);
                if (contextTreeNode != null)
                {
                    if (mouseArgs.Button == MouseButtons.Right)
                    {
                        tvw.SelectedNode = contextTreeNode;
                    }
                }
            }
        }

        /// <summary>
        /// Runs just before the context menu appears; cancelling it keeps the menu from showing at
        /// all.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // The commands act on the node that was right-clicked; over empty space there is none.
            e.Cancel = contextTreeNode == null;
        }

        /// <summary>
        /// Removes the tree node and then the child's name from its parent's Children list. The
        /// type's own entry is not removed from the template, so other parents that list it keep
        /// showing it.
        /// </summary>
        private void deleteMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode parentNode = this.contextTreeNode.Parent;
            // Only the root tree node has no parent, and it cannot be deleted.
            if(parentNode == null)
            {
                MessageBox.Show("Cannot delete the ROOT node.", "Delete Object Error");
                return;
            }
            string nodeName = contextTreeNode.Text;
            // The node's text is its type name, so this finds the model for the clicked node.
            AceNodeType node = this.template.FindNodeOfType(nodeName);
            if(node != null)
            {
                // The wording changes when the type has children, since they disappear from the
                // tree along with it.
                string message = string.Format("Are you sure you want to delete the object [{0}]{1}?",
                                                node.TypeName,
                                                node.Children.Count > 0 ? " and all it's children" : string.Empty);

                if(MessageBox.Show(message, "Delete Template Object", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The parent is found through its tree node's text. The node variable is
                    // reused for the parent's model, so the child's name is copied out first.
                    contextTreeNode.Remove();
                    string childName = node.TypeName;
                    string parentName = parentNode.Text;
                    node = this.template.FindNodeOfType(parentName);
                    if (node != null)
                    {
                        node.Children.Remove(childName);
                    }
                    IsFileModified = true;
                }
            }
        }

        /// <summary>
        /// AddObjectDialog receives the template, the icon list, the clicked node and the legacy
        /// folder. On OK the chosen type name is appended to the clicked type's Children and its
        /// subtree is built under the clicked tree node.
        /// </summary>
        private void addChildMenuItem_Click(object sender, EventArgs e)
        {
            using(AddObjectDialog dlg = new AddObjectDialog(this.template, this.imageList, this.contextTreeNode, settings.AceLegacyFolder))
            {
                if(dlg.ShowDialog() == DialogResult.OK)
                {
                    string parentName = this.contextTreeNode.Text;
                    AceNodeType parentNode = this.template.FindNodeOfType(parentName);
                    if (parentNode != null)
                    {
                        string childName = dlg.SelectedObjectName;
                        parentNode.Children.Add(childName);
                        // PopulateObjectTree looks childName up in the template, so a name with no
                        // matching type adds nothing to the tree even though it was added to
                        // Children.
                        this.PopulateObjectTree(this.contextTreeNode, childName);
                        IsFileModified = true;
                    }
                    // The dialog reports when it changed the icon set; LoadImages refills the list
                    // and recomputes every node's icon index.
                    if(dlg.iconsChanged)
                    {
                        LoadImages();
                    }
                }
                // Checked whatever the dialog returned, so legacy additions made in the dialog
                // mark the file modified and store the legacy folder the user browsed to even
                // after Cancel.
                if(dlg.addedLegacy)
                {
                    IsFileModified = true;
                    settings.AceLegacyFolder = dlg.aceLegacyBaseFolder;
                    settings.Save();
                }
            }

        }

        /// <summary>
        /// ObjectEditorDialog returns an edited AceNodeType whose name may differ from the old one.
        /// The tree node text and icon, the parent's child entry, the template entry and, for the
        /// root, the template's root name are each updated in turn.
        /// </summary>
        private void editFieldsMenuItem_Click(object sender, EventArgs e)
        {
            string nodeName = this.contextTreeNode.Text;
            AceNodeType node = template.FindNodeOfType(nodeName);
            // The parent is looked up before the dialog runs so the old name can still be found in
            // its Children.
            AceNodeType parentNode = this.contextTreeNode.Parent == null ? null : template.FindNodeOfType(this.contextTreeNode.Parent.Text);
            if (node != null)
            {
                using (ObjectEditorDialog dlg = new ObjectEditorDialog(node, template, imageList))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        AceNodeType editedNode = dlg.AceObject;
                        contextTreeNode.Text = editedNode.TypeName;
                        // A disabled type shows the DISABLED.ICO icon in place of its own; see
                        // GetIconIndex.
                        int icon = GetIconIndex(editedNode.IconFileName, editedNode.Enabled);
                        contextTreeNode.ImageIndex = icon;
                        contextTreeNode.SelectedImageIndex = icon;

                        // The match ignores case, so a parent entry "pump" is replaced when the
                        // type "Pump" is renamed; the root has no parent, so childIndex stays -1.
                        int childIndex = parentNode == null ? -1 : parentNode.Children.FindIndex(child =>
                            {
                                return child.Equals(nodeName, StringComparison.OrdinalIgnoreCase);
                            }
                        );
                        if (node != null && childIndex > -1)
                        {
                            parentNode.Children[childIndex] = editedNode.TypeName;
                        }
                        // Puts the edited object into the template in place of node. The root's
                        // name is stored separately as a string, so it is updated on its own.
                        template.ReplaceChild(node.TypeName, editedNode); 
                        if (parentNode == null)
                        {
                            template.RootNodeType = editedNode.TypeName;
                        }
                        if(dlg.iconsChanged)
                        {
                            LoadImages();
                        }
                        IsFileModified = true;
                    }
                }
            }
        }

        /// <summary>
        /// e.Label is null when the user cancelled the edit and empty when the text was cleared;
        /// both keep the old name and cancel the edit so the tree keeps the old text.
        /// </summary>
        private void tvw_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            string nodeName = e.Label;
            // The renamed node is taken to be contextTreeNode, which tvw_Click sets on the click
            // that starts the edit.
            string oldName = contextTreeNode.Text;
            if (string.IsNullOrEmpty(nodeName))
            {
                nodeName = oldName;
                e.CancelEdit = true;
            }
            // The lookup uses the old name, because the template still holds the type under it.
            AceNodeType node = template.FindNodeOfType(oldName);
            // A name another type already has is refused, as Edit Properties refuses it.
            AceNodeType other = template.FindNodeOfType(nodeName);
            if (other != null && other != node)
            {
                MessageBox.Show($"The object type {nodeName} already exists.", "ACE Template Editor");
                e.CancelEdit = true;
                return;
            }
            // Renames the model and re-keys it in the template. After a cancelled edit nodeName
            // equals oldName, so the same name is written back.
            node.TypeName = nodeName;
            template.ReplaceChild(oldName, node);
            if (this.contextTreeNode.Parent == null)
            {
                template.RootNodeType = nodeName;
            }

            // also have to edit the Children collection of the parent
            AceNodeType parentNode = this.contextTreeNode.Parent == null ? null : template.FindNodeOfType(this.contextTreeNode.Parent.Text);
            // Same case-insensitive match as in Edit Properties; the parent's list keeps its order
            // with the new name at the same position.
            int childIndex = parentNode == null ? -1 : parentNode.Children.FindIndex(child =>
            {
                return child.Equals(oldName, StringComparison.OrdinalIgnoreCase);
            }
            );
            if (node != null && childIndex > -1)
            {
                parentNode.Children[childIndex] = nodeName;
            }
            // A cancelled or empty edit does not mark the file modified.
            if (!e.CancelEdit)
            {
                IsFileModified = true;
            }
        }

        /// <summary>
        /// Asks for the repository host, builds a BasicHttpBinding channel to port 8000, and lets
        /// UserAccountDialog check the account over that channel. Returns true only when both
        /// dialogs end with OK. The repository field is set before the account dialog, so a
        /// cancelled account leaves a channel that SetRepositoryState then clears.
        /// </summary>
        private bool ConnectToRepository()
        {
            bool result = false;
            try
            {
                string repositoryAddress = settings.RepositoryAddress;

                using (TextInputDialog dlg = new TextInputDialog("ACE", "Enter the address of the repository computer", repositoryAddress))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        repositoryAddress = dlg.Value;
                        settings.RepositoryAddress = dlg.Value;
                        settings.Save();
                        BasicHttpBinding myBinding = new BasicHttpBinding();
                        EndpointAddress myEndpoint = new EndpointAddress(string.Format("http://{0}:8000/AceRepository", repositoryAddress));
                        ChannelFactory<AceRepositoryInterface> myChannelFactory = new ChannelFactory<AceRepositoryInterface>(myBinding, myEndpoint);

                        repository = myChannelFactory.CreateChannel();

                        // verify user account

                        using (UserAccountDialog dlg2 = new UserAccountDialog(repository, repositoryUserAccount))
                        {
                            if (dlg2.ShowDialog() == DialogResult.OK)
                            {
                                // The account is kept in the field for lock checks and in the
                                // settings for the next run.
                                repositoryUserAccount = dlg2.UserAccount;
                                settings.RepositoryUserName = dlg2.UserAccount;
                                settings.Save();
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the dialogs or the channel is shown and the method returns
                // false, which makes SetRepositoryState go offline.
                MessageBox.Show($"Repository error: {e.Message}");
            }
            return result;
        }

        /// <summary>
        /// A file with no name yet, or a Save As, first gets a name and local path from
        /// SaveAsTemplate. The XML is then written locally and, when connected, uploaded in
        /// 1024-byte chunks once the server allows it for this account. Returns false on a
        /// cancelled name, a refusal or an exception; CloseTemplate relies on that to keep the
        /// window open.
        /// </summary>
        private bool SaveTemplate(bool forceSaveAs)
        {
            if (fileInfo == null || forceSaveAs)
            {
                if (!SaveAsTemplate())
                {
                    return false;
                }
                // Created is stamped only after a name was just chosen, so plain saves keep the
                // earlier creation time.
                this.template.DefaultProperties.Created = DateTime.Now;
            }
            try
            {
                // LastModified is set before the write so the saved XML carries it.
                this.template.DefaultProperties.LastModified = DateTime.Now;
                this.template.SaveToXml(localFilePath);

                if (repository != null)
                {
                    // The server decides whether this account may store the file; a false answer
                    // is reported as the file not being checked out, after the local copy has
                    // already been written.
                    if (repository.CanStoreRepositoryFile(fileInfo.FileName, repositoryUserAccount, RepositoryFileType.TMP))
                    {
                        using (FileStream sourceStream = new FileStream(localFilePath, FileMode.Open, FileAccess.Read))
                        {
                            // One buffer is reused for every chunk, so only its first bytes
                            // entries hold data on each pass.
                            byte[] fileBuffer = new byte[1024];
                            int bytes;
                            bool first = true;
                            while((bytes = sourceStream.Read(fileBuffer, 0, 1024)) != 0)
                            {
                                // first is true only for the opening chunk and false for every
                                // later one, and bytes passes the valid length because the last
                                // chunk is usually shorter than the buffer. For example, a
                                // 2500-byte file goes up as 1024, 1024 and 452 bytes. A false
                                // return from the server fails the save.
                                if (!repository.StoreRepositoryFile(fileInfo.FileName, first, fileBuffer, bytes, RepositoryFileType.TMP))
                                {
                                    MessageBox.Show($"File write failed. The repository refused the file {fileInfo.FileName}.", "ACE");
                                    return false;
                                }
                                first = false;
                            }
                        }
                        // Fetches the server's current info for the file, which can change its
                        // version and state, and refreshes the title and menus.
                        RefreshRepositoryState();
                    }
                    else
                    {
                        MessageBox.Show($"File write failed. The file {fileInfo.FileName} is not checked out.", "ACE");
                        return false;
                    }
                }
                else
                {
                    // Offline there is no state to fetch, but Save As may have just created
                    // fileInfo, so the title is rebuilt.
                    RefreshWindow();
                }
                // Cleared only after the local write and any upload succeed; the setter then drops
                // the '*' from the title.
                IsFileModified = false;
            }
            catch(Exception e)
            {
                MessageBox.Show($"Error: {e.Message}", "ACE - Failed to save");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Offline, a save dialog picks the path and the file name becomes both the template name
        /// and a new fileInfo. Connected, a name is asked for and refused if the repository has any
        /// version of it, and the local path is built under the TMP folder. Returns true only when
        /// a name was accepted.
        /// </summary>
        private bool SaveAsTemplate()
        {
            bool bResult = false;
            if (repository == null)
            {
                using(SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.Filter = "Configuration Files (*.xml)|*.xml|All Files (*.*)|*.*";

                    if (!string.IsNullOrEmpty(localFilePath))
                    {
                        dlg.InitialDirectory = Path.GetDirectoryName(localFilePath);
                    }

                    dlg.RestoreDirectory = true;
                    dlg.DefaultExt = "xml";
                    dlg.CheckFileExists = false;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        localFilePath = dlg.FileName;
                        // For example, the path C:\Data\Pump.xml gives the template name "Pump".
                        string name = Path.GetFileNameWithoutExtension(dlg.FileName);
                        this.template.Name = name;
                        fileInfo = new RepositoryFileInfo()
                        {
                            FileName = name,
                            FileType = RepositoryFileType.TMP
                        };
                        bResult = true;
                    }
                }
            }
            else
            {
                string name = fileInfo == null ? string.Empty : fileInfo.FileName;

                using (TextInputDialog dlg = new TextInputDialog("Configuration Save As", "Enter the new Template name", name))
                {
                    if(dlg.ShowDialog() == DialogResult.OK)
                    {
                        // A non-null current version means the name is taken in the repository;
                        // returning false leaves fileInfo and localFilePath unchanged.
                        if(repository.GetRepositoryCurrentFileVersion(dlg.Value, RepositoryFileType.TMP) != null)
                        {
                            MessageBox.Show("A file by this name already exists in the repository. Choose a different name.", "Save As Error");
                        }
                        else
                        {
                            name = dlg.Value;
                            this.template.Name = name;
                            // An existing fileInfo is kept and only renamed, so its other fields
                            // carry over from the previously open file.
                            if(this.fileInfo == null)
                            {
                                this.fileInfo = new RepositoryFileInfo();
                            }
                            this.fileInfo.FileName = name;

                            string templatePath = Path.Combine(AceDataFolder, RepositoryFileType.TMP.ToString());

                            if (!Directory.Exists(templatePath))
                            {
                                Directory.CreateDirectory(templatePath);
                            }

                            // The local path is <AceDataFolder>\TMP\<name>.xml. For example,
                            // the name "Pump" gives ...\TMP\Pump.xml, and ".xml" is not
                            // doubled if the name already ends in it.
                            templatePath = Path.Combine(templatePath, name);

                            if(!templatePath.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                            {
                                templatePath += ".xml";
                            }
                            localFilePath = templatePath;
                            bResult = true;
                        }
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Prompts only when there are unsaved edits. Yes saves through SaveTemplate and allows
        /// closing only if the save succeeded, No allows closing and drops the edits, and Cancel
        /// keeps the template open. With no edits it returns true without asking.
        /// </summary>
        private bool CloseTemplate()
        {
            bool okToClose = true;

            if (this.IsFileModified)
            {
                string filename = fileInfo == null ? "New File" : fileInfo.FileName;

                StringBuilder saveQuestion = new StringBuilder();

                saveQuestion.AppendLine($"Save changes to: {filename}");

                saveQuestion.AppendLine();
                saveQuestion.AppendLine("Press Yes to save this configuration.");
                saveQuestion.AppendLine("Press No to exit without saving.");
                saveQuestion.AppendLine("Press Cancel to not exit the application.");

                switch (MessageBox.Show(saveQuestion.ToString(), "ACE Template", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    case DialogResult.Yes:
                        okToClose = SaveTemplate(false);
                        break;

                    case DialogResult.Cancel:
                        okToClose = false;
                        break;
                }
            }

            return okToClose;
        }

        /// <summary>
        /// The open template is closed first, and the method stops if the user cancels the save
        /// prompt. Offline the file comes from a local dialog; connected it is chosen from the
        /// repository and downloaded. Returns true only when a new template was parsed and shown.
        /// </summary>
        private bool OpenTemplate()
        {
            bool opened = false;
            string filename = string.Empty;
            // Cleared so that only the issues found in this load are reported.
            templateIssues = string.Empty;
            if (fileInfo != null)
            {
                if (!CloseTemplate())
                {
                    return false;
                }
            }

            // Cleared here because CloseTemplate has either saved the edits or the user chose to
            // drop them.
            this.IsFileModified = false;

            if (repository == null)
            {
                // Offline browsing starts in the TMP folder under the storage location, which is
                // created if it is missing.
                string templatePath = Path.Combine(AceDataFolder, RepositoryFileType.TMP.ToString());

                if (!Directory.Exists(templatePath))
                {
                    Directory.CreateDirectory(templatePath);
                }

                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.Title = "Select template file";
                    dlg.InitialDirectory = templatePath;
                    dlg.Filter = "Template Files (*.xml)|*.xml|All Files (*.*)|*.*";
                    dlg.FilterIndex = 1;
                    dlg.RestoreDirectory = true;
                    dlg.Multiselect = false;

                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        Cursor = Cursors.WaitCursor;
                        // DoEvents lets the wait cursor paint before parsing blocks the UI thread.
                        Application.DoEvents();
                        filename = dlg.FileName;
                        try
                        {
                            // The open template stays until the new file has been read.
                            AceTemplate newTemplate = new AceTemplate();
                            newTemplate.ParseFromXml(filename);
                            template = newTemplate;
                            fileInfo = new RepositoryFileInfo();
                            // The file name without its extension names the file; offline, the
                            // other fileInfo fields keep their defaults.
                            fileInfo.FileName = Path.GetFileNameWithoutExtension(filename);
                            localFilePath = filename;
                            tvw.Nodes.Clear();
                            // Rebuilds the whole tree from the root type; names that do not match
                            // are collected in templateIssues.
                            PopulateObjectTree(null, template.RootNodeType);
                            RefreshWindow();
                            if (!templateIssues.Equals(string.Empty))
                            {
                                MessageBox.Show(templateIssues);
                            }
                            opened = true;
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show($"Error while creating file: {e.Message}");
                        }
                        Cursor = Cursors.Default;
                    }
                }
            }
            else
            {
                // The dialog lists the repository's TMP files for this account; its FileInfo
                // becomes fileInfo before the download so its name and version are used.
                using (SelectConfigurationDialog dlg = new SelectConfigurationDialog(repository, repositoryUserAccount, RepositoryFileType.TMP, "Select an ACE Template File"))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        Cursor = Cursors.WaitCursor;
                        Application.DoEvents();
                        // Kept so a failed download or parse can restore the file info that
                        // matches the template still shown.
                        RepositoryFileInfo previousFileInfo = this.fileInfo;
                        this.fileInfo = dlg.FileInfo;
                        filename = fileInfo.FileName;
                        try
                        {
                            if (!string.IsNullOrEmpty(filename))
                            {
                                string templatePath = Path.Combine(AceDataFolder, RepositoryFileType.TMP.ToString());

                                if (!Directory.Exists(templatePath))
                                {
                                    Directory.CreateDirectory(templatePath);
                                }

                                templatePath = Path.Combine(templatePath, fileInfo.FileName);

                                if (!templatePath.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                                {
                                    templatePath += ".xml";
                                }

                                // The repository copy is downloaded into
                                // <AceDataFolder>\TMP\<name>.xml and parsed from there. Later
                                // saves write back to that same local path.
                                if (StreamFileFromRepository(templatePath, settings.RepositoryAddress, fileInfo.FileName, fileInfo.Version, RepositoryFileType.TMP))
                                {
                                    AceTemplate newTemplate = new AceTemplate();
                                    newTemplate.ParseFromXml(templatePath);
                                    template = newTemplate;
                                    localFilePath = templatePath;
                                    tvw.Nodes.Clear();
                                    PopulateObjectTree(null, template.RootNodeType);
                                    template.Nodes = null;
                                    RefreshWindow();
                                    opened = true;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show($"Error while creating file: {e.Message}");
                        }
                        // A failed download leaves the open template and its file info.
                        if (!opened)
                        {
                            this.fileInfo = previousFileInfo;
                        }
                        Cursor = Cursors.Default;
                    }
                }
            }
            return opened;
        }

        /// <summary>
        /// Builds the tree depth-first: finds the type by name, adds a node labelled with that
        /// type's own name, then recurses into each child name in list order. A name with no
        /// matching type is skipped together with everything below it. When the type found has a
        /// name that differs from the one asked for, the difference is recorded in templateIssues.
        /// </summary>
        private void PopulateObjectTree(TreeNode parent, string nodeName)
        {
            AceNodeType node = this.template.FindNodeOfType(nodeName);
            if (node != null)
            {
                TreeNode treeNode = new TreeNode(node.TypeName);
                // The comparison is exact, so any difference between the parent's child entry and
                // the type's own name, even in letter case, is reported.
                if (!node.TypeName.Equals(nodeName))
                {
                    this.templateIssues += "(" + node.TypeName + ") doesn't match parent's Child list (" + nodeName + ")" + System.Environment.NewLine;
                }
                int icon = GetIconIndex(node.IconFileName, node.Enabled);
                treeNode.ImageIndex = icon;
                treeNode.SelectedImageIndex = icon;
                if (parent == null)
                {
                    tvw.Nodes.Add(treeNode);
                }
                else
                {
                    parent.Nodes.Add(treeNode);
                }
                // Children may be null, which is treated like an empty list.
                if (node.Children != null && node.Children.Count > 0)
                {
                    foreach (string child in node.Children)
                    {
                        PopulateObjectTree(treeNode, child);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads one version of a file through a separate channel on the same host and port, at
        /// the AceFileRepository endpoint, using streamed transfer. The whole stream is copied into
        /// memory and then written to pathToFile, replacing any local copy. Returns true on
        /// success; any exception shows a message and returns false.
        /// </summary>
        private bool StreamFileFromRepository(string pathToFile, string repoAddress, string fileName, int fileVersion, RepositoryFileType fileType)
        {
            bool bSuccess = false;
            try
            {
                BasicHttpBinding myBinding = new BasicHttpBinding();

                myBinding.TransferMode = TransferMode.Streamed;
                // 4194304 is 4 × 1024 × 1024; a larger message fails the download.
                myBinding.MaxReceivedMessageSize = 4194304; // 4 megabytes;

                EndpointAddress myEndpoint = new EndpointAddress(string.Format("http://{0}:8000/AceFileRepository", repoAddress));
                ChannelFactory<AceRepositoryFileInterface> myChannelFactory = new ChannelFactory<AceRepositoryFileInterface>(myBinding, myEndpoint);

                AceRepositoryFileInterface server = myChannelFactory.CreateChannel();
                Stream fileStream = server.GetRepositoryFile(fileName, fileVersion, fileType);

                MemoryStream ms = new MemoryStream();
                fileStream.CopyTo(ms);

                byte[] bytes = ms.ToArray();

                if (bytes != null)
                {
                    File.WriteAllBytes(pathToFile, bytes);
                }
                myChannelFactory.Close();
                bSuccess = true;
                fileStream.Close();
            }
            catch (Exception)
            {
                MessageBox.Show($"Failed to open the file: {Path.GetFileName(pathToFile)}", "ACE");
            }
            return bSuccess;
        }

        private bool LoadImages()
        {
            // The return value comes straight from AceApplicationSettings.LoadImages, which fills
            // the list at 32 × 32 pixels.
            bool loaded = AceApplicationSettings.LoadImages(imageList, new Size(32, 32));
            // The list is refilled in the folder's order, so the open tree's nodes take their
            // types' icons afresh.
            SetTreeIcons(tvw.Nodes);
            tvw.Invalidate();
            return loaded;
        }

        /// <summary>
        /// Walks every node recursively and recomputes its icon from its type. A node whose text no
        /// longer names a type keeps its old index. At startup the tree is empty, so the template
        /// is not read before one is loaded.
        /// </summary>
        private void SetTreeIcons(TreeNodeCollection treeNodes)
        {
            foreach (TreeNode treeNode in treeNodes)
            {
                AceNodeType node = template.FindNodeOfType(treeNode.Text);
                if (node != null)
                {
                    treeNode.ImageIndex = treeNode.SelectedImageIndex = GetIconIndex(node.IconFileName, node.Enabled);
                }
                SetTreeIcons(treeNode.Nodes);
            }
        }

        /// <summary>
        /// Image keys are upper-cased file names, so "pump.ico" is looked up as "PUMP.ICO". A
        /// disabled type takes DISABLED.ICO whatever its own icon, and an icon not in the list
        /// falls back to GENERIC.ICO; if that key is missing too, the result is -1.
        /// </summary>
        private int GetIconIndex(string iconName, bool enabled)
        {
            int icon = imageList.Images.IndexOfKey(iconName.ToUpper());
            if (!enabled)
            {
                icon = imageList.Images.IndexOfKey("DISABLED.ICO");
            }
            else if (icon == -1)
            {
                icon = imageList.Images.IndexOfKey("GENERIC.ICO");
            }
            return icon;
        }

        /// <summary>
        /// Toggles the connection: offline it connects, connected it goes offline. DropDownOpening
        /// keeps the item's text in step.
        /// </summary>
        private void repositoryMenuItem_Click(object sender, EventArgs e)
        {
            SetRepositoryState(repository == null);
        }

        /// <summary>
        /// The text is set each time the menu opens, so it matches the connection state at that
        /// moment.
        /// </summary>
        private void repositoryToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (repository == null)
            {
                this.repositoryMenuItem.Text = "Connect To Repository...";
            }
            else
            {
                this.repositoryMenuItem.Text = "Work Offline";
            }
        }

        /// <summary>
        /// A failed connect resets to offline. A successful connect with a file open replaces
        /// fileInfo with the server's current info so its state and lock owner drive the menus; if
        /// the server has no such file, fileInfo stays as it was. Going offline drops the channel
        /// and account but keeps the open template.
        /// </summary>
        private void SetRepositoryState(bool connect)
        {
            if (connect)
            {
                if (!ConnectToRepository())
                {
                    repository = null;
                    repositoryUserAccount = string.Empty;
                }
                else if (fileInfo != null)
                {
                    RepositoryFileInfo ri = repository.GetRepositoryCurrentFileVersion(fileInfo.FileName, RepositoryFileType.TMP);
                    if (ri != null)
                    {
                        fileInfo = new RepositoryFileInfo(ri);
                    }
                }
            }
            else
            {
                repository = null;
                repositoryUserAccount = string.Empty;
            }
            RefreshWindow();
        }

        /// <summary>
        /// Builds the title as "ACE Template Editor - name", with '*' for unsaved edits and " -
        /// READ-ONLY" when connected and unable to write, e.g. "ACE Template Editor - Pump* -
        /// READ-ONLY". Offline or with no file open, the repository items are disabled and saving
        /// depends only on whether a file is open.
        /// </summary>
        private void RefreshWindow()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ACE Template Editor");
            if (fileInfo != null)
            {
                sb.AppendFormat(" - {0}", fileInfo.FileName);
            }
            if (this.IsFileModified)
            {
                sb.Append('*');
            }

            if (repository == null || fileInfo == null)
            {
                this.Text = sb.ToString();
                this.checkInMenuItem.Enabled = false;
                this.checkOutMenuItem.Enabled = false;
                this.undoCheckoutMenuItem.Enabled = false;
                this.overrideCheckoutMenuItem.Enabled = false;
                this.versionHistoryMenuItem.Enabled = false;
                this.saveMenuItem.Enabled = (this.fileInfo != null);
                this.saveAsMenuItem.Enabled = (this.fileInfo != null);
                this.saveButton.Enabled = (this.fileInfo != null);

            }
            else
            {
                if (fileInfo != null)
                {
                    this.versionHistoryMenuItem.Enabled = true;

                    // Writable only when this account holds the lock or the file is not yet in the
                    // repository; any other state makes saving unavailable.
                    bool readOnly = true;
                    if (fileInfo.RepositoryState == RepositoryFileState.LOCKED && fileInfo.UserName.Equals(repositoryUserAccount))
                    {
                        readOnly = false;
                    }
                    else if (fileInfo.RepositoryState == RepositoryFileState.NOT_EXIST)
                    {
                        readOnly = false;
                    }

                    if (readOnly)
                    {
                        sb.Append(" - READ-ONLY");
                    }
                    this.Text = sb.ToString();

                    this.saveMenuItem.Enabled = !readOnly;
                    this.saveAsMenuItem.Enabled = !readOnly;
                    this.saveButton.Enabled = !readOnly;

                    // NOT_EXIST allows saving but offers no check-in or check-out, since there is
                    // nothing in the repository to lock yet.
                    if (fileInfo.RepositoryState == RepositoryFileState.NOT_EXIST)
                    {
                        this.checkInMenuItem.Enabled = false;
                        this.checkOutMenuItem.Enabled = false;
                        this.undoCheckoutMenuItem.Enabled = false;
                        this.overrideCheckoutMenuItem.Enabled = false;
                    }
                    else if (fileInfo.RepositoryState == RepositoryFileState.RELEASED)
                    {
                        this.checkInMenuItem.Enabled = false;
                        this.checkOutMenuItem.Enabled = true;
                        this.undoCheckoutMenuItem.Enabled = false;
                        this.overrideCheckoutMenuItem.Enabled = false;
                    }
                    else
                    {
                        // In the remaining state the lock owner decides. Equals compares exactly,
                        // so "USER1" and "user1" count as different accounts.
                        if (fileInfo.UserName.Equals(repositoryUserAccount))
                        {
                            this.checkInMenuItem.Enabled = true;
                            this.checkOutMenuItem.Enabled = false;
                            this.undoCheckoutMenuItem.Enabled = true;
                            this.overrideCheckoutMenuItem.Enabled = false;
                        }
                        else
                        {
                            this.checkInMenuItem.Enabled = false;
                            this.checkOutMenuItem.Enabled = false;
                            this.undoCheckoutMenuItem.Enabled = false;
                            this.overrideCheckoutMenuItem.Enabled = true;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Needs fileInfo set whenever a repository is connected. If the server has no current
        /// version, fileInfo is left unchanged, which keeps a not-yet-stored file's state.
        /// </summary>
        private void RefreshRepositoryState()
        {
            if (this.repository != null)
            {
                RepositoryFileInfo info = repository.GetRepositoryCurrentFileVersion(this.fileInfo.FileName, RepositoryFileType.TMP);
                if (info != null)
                {
                    this.fileInfo = new RepositoryFileInfo(info);
                    RefreshWindow();
                }
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the version string passed on the command line.
            using(AboutBoxDialog dlg = new AboutBoxDialog(this.appVersion))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// The version dialog can change the file's repository state, so the info is fetched again
        /// after it closes.
        /// </summary>
        private void versionHistoryMenuItem_Click(object sender, EventArgs e)
        {
            if (repository != null)
            {
                using (SelectVersionDialog dlg = new SelectVersionDialog(repository, fileInfo.FileName, RepositoryFileType.TMP, true))
                {
                    dlg.ShowDialog();
                }
                RefreshRepositoryState();
            }
        }

        /// <summary>
        /// Cancelling the comment dialog does not stop the check-out; a default comment is used
        /// instead. The state is refreshed whether or not the server accepted it.
        /// </summary>
        private void checkOutMenuItem_Click(object sender, EventArgs e)
        {
            if (repository != null)
            {
                string comment = string.Empty;
                using (TextInputDialog dlg = new TextInputDialog("ACE", "Enter a comment for Check-out", string.Empty))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        comment = dlg.Value;
                    }
                    else
                    {
                        comment = "Check out for edit";
                    }
                }

                if (!repository.CheckOutFile(fileInfo.FileName, repositoryUserAccount, comment, RepositoryFileType.TMP))
                {
                    MessageBox.Show("Check out failed", "ACE");
                }
                RefreshRepositoryState();
            }
        }

        /// <summary>
        /// The comment starts as "Check In" and is replaced only when the dialog ends with OK; a
        /// cancel still checks in with that default.
        /// </summary>
        private void checkInMenuItem_Click(object sender, EventArgs e)
        {
            if (repository != null)
            {
                string comment = "Check In";
                using (TextInputDialog dlg = new TextInputDialog("ACE", "Enter a comment for Check-In", comment))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        comment = dlg.Value;
                    }
                }
                if (!repository.CheckInFile(fileInfo.FileName, repositoryUserAccount, comment, RepositoryFileType.TMP))
                {
                    MessageBox.Show("Check In failed. Do you have the file checked-out to you?", "ACE");
                }
                RefreshRepositoryState();
            }

        }

        private void undoCheckoutMenuItem_Click(object sender, EventArgs e)
        {
            if (repository != null)
            {
                // The prompt names the version before the current one; with version 5 open it asks
                // about reverting to version 4.
                if (MessageBox.Show(string.Format("Are you sure you want to revert back to version {0} of this file?", fileInfo.Version - 1),
                                    "ACE", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    if (!repository.RevertFile(fileInfo.FileName, repositoryUserAccount, RepositoryFileType.TMP))
                    {
                        MessageBox.Show("The Undo-checkout operation failed.", "ACE");
                    }
                    else
                    {
                        // The local template no longer matches the reverted repository file, so
                        // the tree, template and file info are cleared and the user must open it
                        // again.
                        MessageBox.Show("The version has been reverted. You must re-open this file to view the proper template definition.", "ACE Template Reverted");
                        tvw.Nodes.Clear();
                        fileInfo = null;
                        template = null;
                        RefreshWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Takes over a lock held by another account after the user confirms, using a default
        /// comment unless a new one is entered with OK.
        /// </summary>
        private void overrideCheckoutMenuItem_Click(object sender, EventArgs e)
        {
            if (repository != null)
            {
                if (MessageBox.Show(string.Format("This file is presently checked-out to {0}. Are you sure you want to override that checkout?", fileInfo.UserName), "ACE", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    string comment = "Check out for edit";
                    using (TextInputDialog dlg = new TextInputDialog("ACE", "Enter a comment for Check-out", comment))
                    {
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            comment = dlg.Value;
                        }
                    }
                    if (!repository.CheckOutOverrideFile(fileInfo.FileName, repositoryUserAccount, comment, RepositoryFileType.TMP))
                    {
                        MessageBox.Show("Check out failed", "ACE");
                    }
                    RefreshRepositoryState();
                }
            }
        }

        /// <summary>
        /// Closes the current template first, then lets the user choose legacy configurations; only
        /// the first selected one is parsed, from "&lt;name&gt;.CFG" in the chosen folder. The
        /// result is a new, unsaved template whose local path is TMP\&lt;template name&gt;.xml.
        /// </summary>
        private void importLegacyMenuItem_Click(object sender, EventArgs e)
        {
            if (this.fileInfo != null)
            {
                if (!CloseTemplate())
                {
                    return;
                }
            }
            
            this.templateIssues = string.Empty;
            this.IsFileModified = false;

            using (ConfigChooser dlg = new ConfigChooser())
            {
                dlg.AceHomeFolder = settings.AceLegacyFolder;

                if(dlg.ShowDialog() == DialogResult.OK)
                {
                    List<string> result = dlg.SelectedConfigurationNames;
                    string folder = dlg.AceHomeFolder;
                    // The folder is saved even if nothing is selected, so the chooser opens there
                    // next time.
                    settings.AceLegacyFolder = dlg.AceHomeFolder;
                    settings.Save();

                    if(result.Count > 0)
                    { 
                        this.Cursor = Cursors.WaitCursor;
                        Application.DoEvents();
                        string filename = result[0];
                        LegacyTemplateFromConfigParser parser = new LegacyTemplateFromConfigParser(folder);
                        // For example, the selection "PLANT1" parses the file "PLANT1.CFG" in the
                        // chosen folder.
                        template = parser.Parse(filename + ".CFG");
                        fileInfo = new RepositoryFileInfo();
                        fileInfo.FileName = template.Name;
                        // When connected, picks up the repository's info for a file with the same
                        // name so its lock state decides whether saving is allowed; otherwise this
                        // does nothing.
                        RefreshRepositoryState();

                        string templatePath = Path.Combine(AceDataFolder, RepositoryFileType.TMP.ToString());

                        if (!Directory.Exists(templatePath))
                        {
                            Directory.CreateDirectory(templatePath);
                        }

                        templatePath = Path.Combine(templatePath, fileInfo.FileName + ".xml");
                        localFilePath = templatePath;
                        tvw.Nodes.Clear();
                        PopulateObjectTree(null, template.RootNodeType);
                        RefreshWindow();
                        // The imported template exists only in memory until it is saved, so it is
                        // marked as modified.
                        IsFileModified = true;
                        if (!templateIssues.Equals(string.Empty))
                        {
                            MessageBox.Show(templateIssues);
                        }
                        this.Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Opens an XML template from the Default folder beside the executable. localFilePath stays
        /// at that file, so a plain Save writes back into the Default folder.
        /// </summary>
        private void installDefaultMenuItem_Click(object sender, EventArgs e)
        {
            // Unsaved edits get the same save prompt as Open.
            if (this.fileInfo != null)
            {
                if (!CloseTemplate())
                {
                    return;
                }
            }
            string folder = Path.GetDirectoryName(Application.ExecutablePath);
            folder = Path.Combine(folder, "Default");
            templateIssues = string.Empty;
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Select template file";
                dlg.InitialDirectory = folder;
                dlg.Filter = "Template Files (*.xml)|*.xml|All Files (*.*)|*.*";
                dlg.FilterIndex = 1;
                dlg.RestoreDirectory = true;
                dlg.Multiselect = false;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;
                    Application.DoEvents();
                    string filename = dlg.FileName;
                    try
                    {
                        AceTemplate newTemplate = new AceTemplate();
                        newTemplate.ParseFromXml(filename);
                        template = newTemplate;
                        localFilePath = filename;
                        fileInfo = new RepositoryFileInfo();
                        // Unlike Open, the file name is taken from the template's Name rather than
                        // from the file name on disk.
                        fileInfo.FileName = this.template.Name;
                        tvw.Nodes.Clear();
                        PopulateObjectTree(null, template.RootNodeType);
                        // When connected, this loads the repository state for that name so the
                        // menus reflect any lock on it.
                        RefreshRepositoryState();
                        RefreshWindow();
                        if (!templateIssues.Equals(string.Empty))
                        {
                            MessageBox.Show(templateIssues);
                        }
                    }
                    catch (Exception error)
                    {
                        MessageBox.Show($"Failed to open file: {error.Message}");
                    }
                    Cursor = Cursors.Default;
                }
            }
        }

        private void iconLibraryMenuItem_Click(object sender, EventArgs e)
        {
            ChooseIconArchive();
        }

        /// <summary>
        /// Starts in the program's folder and accepts only .zip archives. After the import the
        /// icons are reloaded, whether or not extraction succeeded.
        /// </summary>
        private void ChooseIconArchive()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Select ACE icon archive file";
                dlg.Filter = "Archive files (*.zip)|*.zip";
                dlg.FilterIndex = 1;
                dlg.RestoreDirectory = true;
                dlg.Multiselect = false;
                dlg.InitialDirectory = Application.StartupPath;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;
                    Application.DoEvents();
                    ImportIconFiles(dlg.FileName);
                    this.LoadImages();
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Extracts every entry of the archive into an Images folder under the per-user local
        /// application data folder, overwriting files with the same name. Any *.tmp files there are
        /// deleted first. The completion message is shown after the attempt, including after an
        /// extraction error.
        /// </summary>
        private void ImportIconFiles(string archiveFileName)
        {

            string destinationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE", "Images");
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            if (Directory.Exists(destinationFolder))
            {
                string[] tempFiles = Directory.GetFiles(destinationFolder, "*.tmp");
                foreach (var s in tempFiles)
                {
                    File.Delete(s);
                }

                try
                {
                    using (ZipFile zip = ZipFile.Read(archiveFileName))
                    {
                        // Folder paths inside the archive are dropped, so an entry
                        // "icons/pump.ico" is written as "pump.ico".
                        zip.FlattenFoldersOnExtract = true;
                        zip.ExtractAll(destinationFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error while extracting icon archive");
                }
                
                MessageBox.Show("Icon(s) imported from file." + Environment.NewLine + Environment.NewLine + 
                    "To see the new icons in ACE Configuration Editor, select" + Environment.NewLine + 
                    "Tools | ACE Settings and click OK.");

            }
        }

        /// <summary>
        /// Changes storage only when a different folder is picked. InitializeLocalStorage re-points
        /// AceDataFolder, so later opens and saves use the new TMP folder, while the open file
        /// keeps its current localFilePath.
        /// </summary>
        private void settingsMenuItem_Click(object sender, EventArgs e)
        {
            string thePath = SelectLocalStorageDirectory(settings.LocalStorageLocation);
            if (!string.IsNullOrEmpty(thePath))
            {
                if(thePath != settings.LocalStorageLocation)
                {
                    settings.LocalStorageLocation = thePath;
                    InitializeLocalStorage(thePath);
                    settings.Save();
                }
            }
        }

        /// <summary>
        /// Returns null when the dialog is cancelled, which the caller treats as no change.
        /// </summary>
        private string SelectLocalStorageDirectory(string defaultFolder)
        {
            string dirName = null;
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = defaultFolder;
                StringBuilder message = new StringBuilder();
                message.AppendLine("Select the location of local file storage");
                message.AppendLine();
                // The description shows the current folder as the default.
                message.AppendFormat("Default: {0}", defaultFolder);

                dlg.Description = message.ToString();
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    dirName = dlg.SelectedPath;
                }
            }
            return dirName;
        }

        /// <summary>
        /// Toolbar handler that expands every node of the tree.
        /// </summary>
        private void expandAll(object sender, EventArgs e)
        {
            this.tvw.ExpandAll();
        }

        /// <summary>
        /// Toolbar handler that collapses every node of the tree.
        /// </summary>
        private void collapseAll(object sender, EventArgs e)
        {
            this.tvw.CollapseAll();
        }

        /// <summary>
        /// Edits the template's own properties; OK marks the file modified. The menu item becomes
        /// enabled after the first Open.
        /// </summary>
        private void templatePropertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (PropertiesEditorDialog dlg = new PropertiesEditorDialog(template))
            {
                if(dlg.ShowDialog() == DialogResult.OK)
                {
                    IsFileModified = true;
                }
            }
        }
    }
}
