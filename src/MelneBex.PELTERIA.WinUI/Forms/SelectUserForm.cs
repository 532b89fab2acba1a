/*
 * Lets the user pick exactly one user from the array passed to the constructor. On load the array
 * fills a sorted list; the Add command copies the highlighted entry into a second list, and Remove
 * empties that list again. Commands registered with the base dialog's CommandManager drive the
 * Add, Remove and OK buttons, and each update handler recomputes Enabled from the two lists'
 * current contents. Because Add is enabled only while the second list is empty, that list holds at
 * most one user. SaveFormData copies that user into SelectedUser, and ValidateFormData flags an
 * empty list through the error provider.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MelneBex.Logging;
using MelneBex.PELTERIA.WinUI;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	public class SelectUserForm : BaseDialogForm
	{
		private static ILogger log = LogManager.GetLogger("MUP");

		/// <summary>
		/// Stays null until SaveFormData assigns the single entry of the selected list.
		/// </summary>
		public PELTERIAUser SelectedUser = null;

		private PELTERIAUser[] m_pelteriaUsersList;
		private System.Windows.Forms.Label lblAllUsers;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Label lblSelectedUser;
		private System.Windows.Forms.ListBox lbSelectedUser;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.ListBox lbAvailableUsers;

		private System.ComponentModel.IContainer components = null;

		public SelectUserForm(PELTERIAUser[] pelteriaUsers)
		{
			InitializeComponent();
			
			m_pelteriaUsersList = pelteriaUsers;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectUserForm));
			this.lblAllUsers = new System.Windows.Forms.Label();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.lblSelectedUser = new System.Windows.Forms.Label();
			this.lbSelectedUser = new System.Windows.Forms.ListBox();
			this.lbAvailableUsers = new System.Windows.Forms.ListBox();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Size = new System.Drawing.Size(418, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(244, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(325, 8);
			// 
			// lblAllUsers
			// 
			this.lblAllUsers.Location = new System.Drawing.Point(24, 8);
			this.lblAllUsers.Name = "lblAllUsers";
			this.lblAllUsers.Size = new System.Drawing.Size(211, 18);
			this.lblAllUsers.TabIndex = 2;
			this.lblAllUsers.Text = "Available users to select from:";
			// 
			// btnAdd
			// 
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdd.Location = new System.Drawing.Point(176, 88);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 3;
			this.btnAdd.Text = "&Add >";
			// 
			// btnRemove
			// 
			this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemove.Location = new System.Drawing.Point(176, 128);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(75, 23);
			this.btnRemove.TabIndex = 4;
			this.btnRemove.Text = "< &Remove";
			// 
			// lblSelectedUser
			// 
			this.lblSelectedUser.Location = new System.Drawing.Point(264, 8);
			this.lblSelectedUser.Name = "lblSelectedUser";
			this.lblSelectedUser.Size = new System.Drawing.Size(136, 18);
			this.lblSelectedUser.TabIndex = 6;
			this.lblSelectedUser.Text = "Selected user:";
			// 
			// lbSelectedUser
			// 
			this.lbSelectedUser.Location = new System.Drawing.Point(264, 24);
			this.lbSelectedUser.Name = "lbSelectedUser";
			this.lbSelectedUser.Size = new System.Drawing.Size(136, 199);
			this.lbSelectedUser.TabIndex = 7;
			// 
			// lbAvailableUsers
			// 
			this.lbAvailableUsers.Location = new System.Drawing.Point(24, 24);
			this.lbAvailableUsers.Name = "lbAvailableUsers";
			this.lbAvailableUsers.Size = new System.Drawing.Size(136, 199);
			this.lbAvailableUsers.TabIndex = 8;
			// 
			// SelectUserForm
			// 
			this.ClientSize = new System.Drawing.Size(418, 266);
			this.Controls.Add(this.lbAvailableUsers);
			this.Controls.Add(this.lbSelectedUser);
			this.Controls.Add(this.lblSelectedUser);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.lblAllUsers);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SelectUserForm";
			this.Text = "Select User";
			this.Controls.SetChildIndex(this.lblAllUsers, 0);
			this.Controls.SetChildIndex(this.btnAdd, 0);
			this.Controls.SetChildIndex(this.btnRemove, 0);
			this.Controls.SetChildIndex(this.lblSelectedUser, 0);
			this.Controls.SetChildIndex(this.lbSelectedUser, 0);
			this.Controls.SetChildIndex(this.lbAvailableUsers, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#region Implementation of abstract methods

		/// <summary>
		/// Each command pairs an execute handler with an update handler that sets Enabled. OK has
		/// no execute handler here, so this form only decides when it is enabled. The commands are
		/// added before the buttons below are attached to them by name.
		/// </summary>
		protected override void InitializeCommandManager()
		{
			// Set commands
			CommandManager.Commands.Add
				(new CommandManagement.Command("OK", null, new CommandManagement.Command.UpdateHandler(this.UpdateCommandOK)));
			CommandManager.Commands.Add
				(new CommandManagement.Command("AddUser", new CommandManagement.Command.ExecuteHandler(this.OnCommandAddUser), new CommandManagement.Command.UpdateHandler(this.UpdateCommandAddUser)));
			CommandManager.Commands.Add
				(new CommandManagement.Command("DeleteUser", new CommandManagement.Command.ExecuteHandler(this.OnCommandRemoveUser), new CommandManagement.Command.UpdateHandler(this.UpdateCommandRemoveUser)));

			// Hook up buttons.
			CommandManager.Commands["AddUser"].CommandInstances.Add(new object[]{this.btnAdd});
			CommandManager.Commands["DeleteUser"].CommandInstances.Add(new object[]{this.btnRemove});
			CommandManager.Commands["OK"].CommandInstances.Add(new object[]{this.btnOKNext});
		}

		private void OnCommandAddUser(CommandManagement.Command cmd)
		{
			// Index 0 exists whenever the command is enabled, because UpdateCommandAddUser
			// requires at least one highlighted item. The user also stays in the available list.
			PELTERIAUser selectedUser = (PELTERIAUser)lbAvailableUsers.SelectedItems[0];
			lbSelectedUser.Items.Add(selectedUser);
			IsFormDirty = true;
		}

		private void OnCommandRemoveUser(CommandManagement.Command cmd)
		{
			// The selected list never holds more than one entry, so index 0 is the user being
			// removed.
			lbSelectedUser.Items.RemoveAt(0);
			IsFormDirty = true;
		}

		private void UpdateCommandAddUser(CommandManagement.Command cmd)
		{
			// Example: five available users, one highlighted and an empty selected list give true.
			// Once a user has been added the last test fails, which caps the selection at one
			// user.
			cmd.Enabled = lbAvailableUsers.Items.Count > 0 &&
				lbAvailableUsers.SelectedItems.Count > 0 &&
				lbSelectedUser.Items.Count < 1;
		}

		private void UpdateCommandRemoveUser(CommandManagement.Command cmd)
		{
			cmd.Enabled = lbSelectedUser.Items.Count > 0 &&
				lbSelectedUser.SelectedIndex > -1;
		}

		protected override void UpdateCommandOK(CommandManagement.Command cmd)
		{
			cmd.Enabled = lbSelectedUser.Items.Count > 0;
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
            // In the designer the method returns before the base load logic runs as well.
            if (this.DesignMode) return;
			InitializeUsersListBox();

			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override void SaveFormData()
		{
			SelectedUser = (PELTERIAUser)lbSelectedUser.Items[0];
		}

		protected override string DialogAbortedWarningMessage
		{
			get {return WinUIUtils.getResourceString("warn.changes.discarded");}
		}

		#endregion Implementation of abstract methods
		
		private void InitializeUsersListBox()
		{
			// Length is read directly, so a null array from the constructor throws here.
			for (int i=0; i<m_pelteriaUsersList.Length; i++)
			{
				lbAvailableUsers.Items.Add(m_pelteriaUsersList[i]);
			}
			// Setting Sorted after the loop sorts the items already added, so the array's own
			// order does not matter.
			lbAvailableUsers.Sorted = true;
		}

		protected override bool ValidateFormData()
		{
			// HasItemsValidator is applied to lbSelectedUser, with the nouser resource text passed
			// for epDialogErrorProvider. An empty selected list makes this method return false.
			FormValidator.ControlValidator listboxValidator =  new FormValidator.ControlValidator (FormValidator.HasItemsValidator);

			bool userIsValid = FormValidator.FieldIsValid(epDialogErrorProvider, lbSelectedUser,
				WinUIUtils.getResourceString("selectuser.validation.nouser"), listboxValidator);
		
			return   userIsValid;	
		}
	}
}
