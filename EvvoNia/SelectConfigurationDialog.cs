/*
 * Shows the current repository files of one type in a details list and hands back the one chosen.
 * The constructor fills the list once and tags each row with its RepositoryFileInfo. The selection
 * handler keeps OK enabled only while a row is selected. Clicking OK, or double-clicking a row,
 * copies that row's tag into FileInfo before the button's DialogResult closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvvoNia
{
    /// <summary>
    /// Lists the repository's files of one type (current versions) and returns the chosen one.
    /// Files checked out to the given user are shown in bold.
    /// </summary>
    public class SelectConfigurationDialog : Form
    {
        public SelectConfigurationDialog(AceRepositoryInterface repository, string user, RepositoryFileType type, string title)
        {
            InitializeComponent();
            this.Text = title;
            foreach (RepositoryFileInfo info in repository.GetRepositoryFiles(type))
            {
                ListViewItem item = new ListViewItem(new string[] { info.FileName, info.Version.ToString(), info.RepositoryState.ToString(), info.UserName, info.Description });
                item.Tag = info;
                // Bold needs both the LOCKED state and an exact, case-sensitive match of the user
                // name.
                if (info.RepositoryState == RepositoryFileState.LOCKED && info.UserName.Equals(user))
                {
                    item.Font = new Font(listViewFiles.Font, FontStyle.Bold);
                }
                listViewFiles.Items.Add(item);
            }
            // OK starts disabled because nothing is selected yet, which lets buttonOK_Click index
            // SelectedItems[0].
            buttonOK.Enabled = false;
        }

        /// <summary>
        /// The chosen file
        /// </summary>
        public RepositoryFileInfo FileInfo
        {
            get;
            set;
        }

        private void listViewFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = listViewFiles.SelectedItems.Count > 0;
        }

        private void listViewFiles_DoubleClick(object sender, EventArgs e)
        {
            if (listViewFiles.SelectedItems.Count > 0)
            {
                // PerformClick runs buttonOK_Click and applies the button's DialogResult, so a
                // double-click ends the dialog exactly as OK does.
                buttonOK.PerformClick();
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so index 0 is the only selected row.
            FileInfo = (RepositoryFileInfo)listViewFiles.SelectedItems[0].Tag;
        }

        #region Windows Form Designer generated code

        private ListView listViewFiles;
        private ColumnHeader columnName;
        private ColumnHeader columnVersion;
        private ColumnHeader columnState;
        private ColumnHeader columnUser;
        private ColumnHeader columnDescription;
        private Button buttonOK;
        private Button buttonCancel;

        private void InitializeComponent()
        {
            this.listViewFiles = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnVersion = new System.Windows.Forms.ColumnHeader();
            this.columnState = new System.Windows.Forms.ColumnHeader();
            this.columnUser = new System.Windows.Forms.ColumnHeader();
            this.columnDescription = new System.Windows.Forms.ColumnHeader();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewFiles
            // 
            this.listViewFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnName, this.columnVersion, this.columnState, this.columnUser, this.columnDescription });
            this.listViewFiles.FullRowSelect = true;
            this.listViewFiles.HideSelection = false;
            this.listViewFiles.Location = new System.Drawing.Point(12, 12);
            this.listViewFiles.MultiSelect = false;
            this.listViewFiles.Name = "listViewFiles";
            this.listViewFiles.Size = new System.Drawing.Size(560, 300);
            this.listViewFiles.TabIndex = 0;
            this.listViewFiles.View = System.Windows.Forms.View.Details;
            this.listViewFiles.SelectedIndexChanged += new System.EventHandler(this.listViewFiles_SelectedIndexChanged);
            this.listViewFiles.DoubleClick += new System.EventHandler(this.listViewFiles_DoubleClick);
            // 
            // columnName
            // 
            this.columnName.Text = "Name";
            this.columnName.Width = 160;
            // 
            // columnVersion
            // 
            this.columnVersion.Text = "Version";
            this.columnVersion.Width = 60;
            // 
            // columnState
            // 
            this.columnState.Text = "State";
            this.columnState.Width = 80;
            // 
            // columnUser
            // 
            this.columnUser.Text = "User";
            this.columnUser.Width = 90;
            // 
            // columnDescription
            // 
            this.columnDescription.Text = "Description";
            this.columnDescription.Width = 160;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(416, 322);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(497, 322);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            // 
            // SelectConfigurationDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(584, 357);
            this.Controls.Add(this.listViewFiles);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MinimizeBox = false;
            this.Name = "SelectConfigurationDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
