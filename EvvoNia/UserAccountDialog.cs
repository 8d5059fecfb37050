/*
 * Lists the repository's user names, shows the details of the selected one, and adds new users;
 * names, details and additions all go straight to the repository each time, with no local copy
 * kept. OK is enabled only while a name is selected. Its Click handler copies that name into
 * UserAccount, and the dialog then closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvvoNia
{
    /// <summary>
    /// Lets the user choose the repository account to work under, or add a new one.
    /// </summary>
    public class UserAccountDialog : Form
    {
        private AceRepositoryInterface repository;

        public UserAccountDialog(AceRepositoryInterface repository, string account)
        {
            InitializeComponent();
            this.repository = repository;
            // UserAccount starts as the account passed in, so after Cancel it still holds that
            // value.
            UserAccount = account;
            LoadUserNames(account);
        }

        /// <summary>
        /// The chosen account name
        /// </summary>
        public string UserAccount
        {
            get;
            set;
        }

        private void LoadUserNames(string selectedName)
        {
            listBoxUsers.Items.Clear();
            foreach (string name in repository.GetRepositoryUserNames())
            {
                listBoxUsers.Items.Add(name);
            }
            // A name that is not in the list leaves nothing selected, and OK stays disabled. A
            // found name raises SelectedIndexChanged, which fills the details box.
            listBoxUsers.SelectedItem = selectedName;
            buttonOK.Enabled = listBoxUsers.SelectedItem != null;
        }

        private void listBoxUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The box is cleared first, so a user without details, or no selection at all, leaves
            // it empty instead of showing the previous user.
            textBoxDetails.Text = string.Empty;
            if (listBoxUsers.SelectedItem != null)
            {
                RepositoryUserInfo info = repository.GetRepositoryUserDetails((string)listBoxUsers.SelectedItem);
                if (info != null)
                {
                    textBoxDetails.Text = string.Format("{0}\r\n{1}\r\n{2}", info.UserName, info.Description, info.ContactInfo);
                }
            }
            buttonOK.Enabled = listBoxUsers.SelectedItem != null;
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // The name is trimmed; a blank name adds nothing and shows no message.
            string name = textBoxName.Text.Trim();
            if (name.Length == 0)
            {
                return;
            }
            // When the repository refuses the user, the entry fields keep their text so the name
            // can be changed and tried again.
            if (!repository.AddRepositoryUser(new RepositoryUserInfo(name, textBoxDescription.Text, textBoxContact.Text)))
            {
                MessageBox.Show(string.Format("The user {0} could not be added. The name may already be in use.", name), "ACE");
                return;
            }
            textBoxName.Text = string.Empty;
            textBoxDescription.Text = string.Empty;
            textBoxContact.Text = string.Empty;
            // Reloading from the repository and selecting the new name shows its details and
            // enables OK.
            LoadUserNames(name);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            UserAccount = (string)listBoxUsers.SelectedItem;
        }

        #region Windows Form Designer generated code

        private ListBox listBoxUsers;
        private TextBox textBoxDetails;
        private GroupBox groupBoxNewUser;
        private Label labelName;
        private Label labelDescription;
        private Label labelContact;
        private TextBox textBoxName;
        private TextBox textBoxDescription;
        private TextBox textBoxContact;
        private Button buttonAdd;
        private Button buttonOK;
        private Button buttonCancel;

        private void InitializeComponent()
        {
            this.listBoxUsers = new System.Windows.Forms.ListBox();
            this.textBoxDetails = new System.Windows.Forms.TextBox();
            this.groupBoxNewUser = new System.Windows.Forms.GroupBox();
            this.labelName = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelContact = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.textBoxContact = new System.Windows.Forms.TextBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxNewUser.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBoxUsers
            // 
            this.listBoxUsers.Location = new System.Drawing.Point(12, 12);
            this.listBoxUsers.Name = "listBoxUsers";
            this.listBoxUsers.Size = new System.Drawing.Size(160, 160);
            this.listBoxUsers.TabIndex = 0;
            this.listBoxUsers.SelectedIndexChanged += new System.EventHandler(this.listBoxUsers_SelectedIndexChanged);
            // 
            // textBoxDetails
            // 
            this.textBoxDetails.Location = new System.Drawing.Point(184, 12);
            this.textBoxDetails.Multiline = true;
            this.textBoxDetails.Name = "textBoxDetails";
            this.textBoxDetails.ReadOnly = true;
            this.textBoxDetails.Size = new System.Drawing.Size(236, 160);
            this.textBoxDetails.TabIndex = 1;
            // 
            // groupBoxNewUser
            // 
            this.groupBoxNewUser.Controls.Add(this.labelName);
            this.groupBoxNewUser.Controls.Add(this.textBoxName);
            this.groupBoxNewUser.Controls.Add(this.labelDescription);
            this.groupBoxNewUser.Controls.Add(this.textBoxDescription);
            this.groupBoxNewUser.Controls.Add(this.labelContact);
            this.groupBoxNewUser.Controls.Add(this.textBoxContact);
            this.groupBoxNewUser.Controls.Add(this.buttonAdd);
            this.groupBoxNewUser.Location = new System.Drawing.Point(12, 180);
            this.groupBoxNewUser.Name = "groupBoxNewUser";
            this.groupBoxNewUser.Size = new System.Drawing.Size(408, 110);
            this.groupBoxNewUser.TabIndex = 2;
            this.groupBoxNewUser.TabStop = false;
            this.groupBoxNewUser.Text = "New user";
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(8, 22);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(80, 20);
            this.labelName.Text = "Name";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(92, 19);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(220, 20);
            this.textBoxName.TabIndex = 0;
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(8, 48);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(80, 20);
            this.labelDescription.Text = "Description";
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Location = new System.Drawing.Point(92, 45);
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new System.Drawing.Size(220, 20);
            this.textBoxDescription.TabIndex = 1;
            // 
            // labelContact
            // 
            this.labelContact.Location = new System.Drawing.Point(8, 74);
            this.labelContact.Name = "labelContact";
            this.labelContact.Size = new System.Drawing.Size(80, 20);
            this.labelContact.Text = "Contact";
            // 
            // textBoxContact
            // 
            this.textBoxContact.Location = new System.Drawing.Point(92, 71);
            this.textBoxContact.Name = "textBoxContact";
            this.textBoxContact.Size = new System.Drawing.Size(220, 20);
            this.textBoxContact.TabIndex = 2;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(322, 69);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(75, 23);
            this.buttonAdd.TabIndex = 3;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(264, 300);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(345, 300);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            // 
            // UserAccountDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(432, 335);
            this.Controls.Add(this.listBoxUsers);
            this.Controls.Add(this.textBoxDetails);
            this.Controls.Add(this.groupBoxNewUser);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserAccountDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Repository User Account";
            this.groupBoxNewUser.ResumeLayout(false);
            this.groupBoxNewUser.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
