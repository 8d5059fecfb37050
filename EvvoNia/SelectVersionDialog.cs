/*
 * Lists every version of one repository file, one row per version with its state, timestamp, user
 * and description. Rows carry no tag, so a caller learns only which button closed the form. In
 * read-only mode the OK button is hidden and Cancel is relabelled Close.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvvoNia
{
    /// <summary>
    /// Shows every version of a repository file. Read-only, the history is only viewed and the
    /// dialog offers just Close; otherwise a version is picked with OK.
    /// </summary>
    public class SelectVersionDialog : Form
    {
        public SelectVersionDialog(AceRepositoryInterface repository, string fileName, RepositoryFileType type, bool readOnly)
        {
            InitializeComponent();
            this.Text = string.Format("Version History - {0}", fileName);
            foreach (RepositoryFileInfo info in repository.GetRepositoryFileVersionHistory(fileName, type))
            {
                listViewVersions.Items.Add(new ListViewItem(new string[] { info.Version.ToString(), info.RepositoryState.ToString(), info.Timestamp, info.UserName, info.Description }));
            }
            if (readOnly)
            {
                // Cancel keeps DialogResult.Cancel, so closing the read-only view still returns
                // Cancel.
                buttonOK.Visible = false;
                buttonCancel.Text = "Close";
            }
        }

        #region Windows Form Designer generated code

        private ListView listViewVersions;
        private ColumnHeader columnVersion;
        private ColumnHeader columnState;
        private ColumnHeader columnDate;
        private ColumnHeader columnUser;
        private ColumnHeader columnDescription;
        private Button buttonOK;
        private Button buttonCancel;

        private void InitializeComponent()
        {
            this.listViewVersions = new System.Windows.Forms.ListView();
            this.columnVersion = new System.Windows.Forms.ColumnHeader();
            this.columnState = new System.Windows.Forms.ColumnHeader();
            this.columnDate = new System.Windows.Forms.ColumnHeader();
            this.columnUser = new System.Windows.Forms.ColumnHeader();
            this.columnDescription = new System.Windows.Forms.ColumnHeader();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewVersions
            // 
            this.listViewVersions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewVersions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnVersion, this.columnState, this.columnDate, this.columnUser, this.columnDescription });
            this.listViewVersions.FullRowSelect = true;
            this.listViewVersions.HideSelection = false;
            this.listViewVersions.Location = new System.Drawing.Point(12, 12);
            this.listViewVersions.MultiSelect = false;
            this.listViewVersions.Name = "listViewVersions";
            this.listViewVersions.Size = new System.Drawing.Size(560, 300);
            this.listViewVersions.TabIndex = 0;
            this.listViewVersions.View = System.Windows.Forms.View.Details;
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
            // columnDate
            // 
            this.columnDate.Text = "Date";
            this.columnDate.Width = 120;
            // 
            // columnUser
            // 
            this.columnUser.Text = "User";
            this.columnUser.Width = 90;
            // 
            // columnDescription
            // 
            this.columnDescription.Text = "Description";
            this.columnDescription.Width = 200;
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
            // SelectVersionDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(584, 357);
            this.Controls.Add(this.listViewVersions);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MinimizeBox = false;
            this.Name = "SelectVersionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
