/*
 * Lets the user pick one sync profile from a sorted list and exposes the choice through the public
 * SelectedProfile field. OnForm_Load fills the list box from the profiles passed to the
 * constructor. Selecting an entry enables the OK button, and the OK command copies the selected
 * item into SelectedProfile.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Steepvalley.Windows.Forms.ThemedControls;

using MelneBex.CommandManagement;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.WinUI.BaseForms;


namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Summary description for MoveUserToProfileForm.
	/// </summary>
	public class MoveUserToProfileForm : BaseDialogForm
	{
		/// <summary>
		/// Stays null until the OK command runs, then holds the list box's selected item.
		/// </summary>
		public SyncProfile		SelectedProfile;
		private SyncProfilesList m_profiles;
		private System.Windows.Forms.ListBox lbProfiles;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region consructors
		public MoveUserToProfileForm(SyncProfilesList profiles)
		{
			InitializeComponent();
			m_profiles = profiles;
		}
		#endregion

		#region Cleanup

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveUserToProfileForm));
			this.lbProfiles = new System.Windows.Forms.ListBox();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Size = new System.Drawing.Size(226, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(56, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(141, 8);
			// 
			// lbProfiles
			// 
			this.lbProfiles.Location = new System.Drawing.Point(8, 8);
			this.lbProfiles.Name = "lbProfiles";
			this.lbProfiles.Size = new System.Drawing.Size(208, 212);
			this.lbProfiles.TabIndex = 1;
			this.lbProfiles.SelectedIndexChanged += new System.EventHandler(this.OnProfiles_SelectedIndexChanged);
			// 
			// MoveUserToProfileForm
			// 
			this.ClientSize = new System.Drawing.Size(226, 266);
			this.Controls.Add(this.lbProfiles);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MoveUserToProfileForm";
			this.Text = "Move User to Profile";
			this.Controls.SetChildIndex(this.lbProfiles, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		protected override void InitializeCommandManager()
		{
			// Binds the OK command to btnOKNext, so a click runs OnCommandOK.
			CommandManager.Commands.Add(new Command("OK", new Command.ExecuteHandler(OnCommandOK), null));
			CommandManager.Commands["OK"].CommandInstances.Add(new object[]{btnOKNext});
		}

		private void OnCommandOK(Command cmd)
		{
			// The cast works because the list box items are the profile objects themselves, not
			// their text.
			SelectedProfile = (SyncProfile) lbProfiles.SelectedItem; 
		}

		protected override void OnForm_Load(object sender, System.EventArgs e)
		{
			InitProfilesListBox();

			base.OnForm_Load(sender, e);

			SetFormTitle();

		}

		private void InitProfilesListBox()
		{
			lbProfiles.Items.Clear();
			lbProfiles.BeginUpdate();
			for (int i = 0; i < m_profiles.Count; i++)
			{
				lbProfiles.Items.Add(m_profiles[i]);
			}

			// Sorting is switched on after the fill, so entries show ordered by their display text
			// rather than by their position in m_profiles.
			lbProfiles.Sorted = true;
			lbProfiles.EndUpdate();
		}

		private void OnProfiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// OK stays usable after the first selection.
			btnOKNext.Enabled = true;
		}
	}
}
