/*
 * Lets the user tick some of a given set of users and returns the ticked ones as an array. The
 * constructor stores the users. The load override fills a sorted, check-on-click list with them
 * before running the base load and setting the title. SaveFormData copies the checked items into
 * the array that PELTERIAUsersList returns.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Lets the administrator tick some of the given users (to add them to a profile, or remove them from it).
    /// After OK, PELTERIAUsersList holds the ticked users.
    /// </summary>
    public class AddUsersToProfileForm : BaseDialogForm
    {
        private PELTERIAUser[] m_users;
        /// <summary>
        /// Starts as an empty array, so PELTERIAUsersList never returns null, even before
        /// SaveFormData runs.
        /// </summary>
        private PELTERIAUser[] m_selectedUsers = new PELTERIAUser[0];
        private CheckedListBox clbUsers;

        public AddUsersToProfileForm(PELTERIAUser[] users, string title)
        {
            InitializeComponent();
            m_users = users;
            this.Text = title;
        }

        private void InitializeComponent()
        {
            this.clbUsers = new CheckedListBox();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Size = new System.Drawing.Size(266, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(96, 8);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(181, 8);
            // 
            // clbUsers
            // 
            this.clbUsers.CheckOnClick = true;
            this.clbUsers.Location = new System.Drawing.Point(8, 8);
            this.clbUsers.Name = "clbUsers";
            this.clbUsers.Size = new System.Drawing.Size(248, 212);
            this.clbUsers.Sorted = true;
            this.clbUsers.TabIndex = 1;
            // 
            // AddUsersToProfileForm
            // 
            this.ClientSize = new System.Drawing.Size(266, 266);
            this.Controls.Add(this.clbUsers);
            this.Name = "AddUsersToProfileForm";
            this.Controls.SetChildIndex(this.clbUsers, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The users ticked when the form was closed with OK.
        /// </summary>
        public PELTERIAUser[] PELTERIAUsersList
        {
            get { return m_selectedUsers; }
        }

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            clbUsers.Items.Clear();
            clbUsers.BeginUpdate();
            // The items are the user objects themselves, so CheckedItems gives back the same
            // instances. Because the list is sorted, its order can differ from m_users. m_users
            // must not be null here.
            foreach (PELTERIAUser user in m_users)
                clbUsers.Items.Add(user);
            clbUsers.EndUpdate();

            base.OnForm_Load(sender, e);
            SetFormTitle();
        }

        protected override void SaveFormData()
        {
            ArrayList selected = new ArrayList();
            foreach (PELTERIAUser user in clbUsers.CheckedItems)
                selected.Add(user);
            // ToArray with the element type builds a real PELTERIAUser[] that the cast accepts.
            // With nothing ticked the result is an empty array.
            m_selectedUsers = (PELTERIAUser[])selected.ToArray(typeof(PELTERIAUser));
        }
    }
}
