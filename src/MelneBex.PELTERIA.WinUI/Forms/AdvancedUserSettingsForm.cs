/*
 * Edits the contact part of a sync filter in place: the checked Act! users and the flag for always
 * syncing contacts created on the handheld. It also holds AdvancedSettings, the list helper that
 * the calendar, opportunity and contact forms share. FillUsers fills and ticks a list at load, and
 * CheckedUsers collects the ticked user objects when the form saves.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Advanced contacts settings of a user or profile: the Act! users whose activities bring their contacts
	/// into the auto-sync group, and whether contacts created on the handheld always sync.
	/// </summary>
	public class AdvancedUserSettingsForm : BaseDialogForm
	{
		private ISyncFilter m_filter;
		private DBUserInfo[] m_userList;
		private Label lblUsers;
		private CheckedListBox clbUsers;
		private CheckBox cbAlwaysSyncCreated;

		public AdvancedUserSettingsForm(ISyncFilter filter, HHCDBSettings dbSettings, DBUserInfo[] userList, MainController mainController)
		{
			m_filter = filter;
			// A null user list becomes an empty array, so FillUsers can loop over it.
			m_userList = userList == null ? new DBUserInfo[0] : userList;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblUsers = new Label();
			this.clbUsers = new CheckedListBox();
			this.cbAlwaysSyncCreated = new CheckBox();
			this.lblUsers.Location = new Point(12, 10);
			this.lblUsers.Size = new Size(376, 18);
			this.lblUsers.Text = "Sync the contacts of the activities of these Act! users:";
			this.clbUsers.CheckOnClick = true;
			this.clbUsers.Location = new Point(12, 30);
			this.clbUsers.Name = "clbUsers";
			this.clbUsers.Size = new Size(376, 140);
			this.cbAlwaysSyncCreated.Location = new Point(12, 180);
			this.cbAlwaysSyncCreated.Name = "cbAlwaysSyncCreated";
			this.cbAlwaysSyncCreated.Size = new Size(376, 20);
			this.cbAlwaysSyncCreated.Text = "Always sync contacts created on the handheld";
			this.ClientSize = new Size(400, 266);
			this.Controls.Add(this.lblUsers);
			this.Controls.Add(this.clbUsers);
			this.Controls.Add(this.cbAlwaysSyncCreated);
			this.Name = "AdvancedUserSettingsForm";
			this.Text = "Advanced Contacts Settings";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			AdvancedSettings.FillUsers(clbUsers, m_userList, m_filter.UserInfoList);
			cbAlwaysSyncCreated.Checked = m_filter.AlwaysSyncContactsCreatedByPELTERIA;
			SetFormTitle();
			base.OnForm_Load(sender, e);
		}

		protected override void SaveFormData()
		{
			// Replaces the filter's list with the checked objects, which are the DBUserInfo
			// instances FillUsers added. ToArray with the type makes the typed cast work.
			m_filter.UserInfoList = (DBUserInfo[])AdvancedSettings.CheckedUsers(clbUsers).ToArray(typeof(DBUserInfo));
			m_filter.AlwaysSyncContactsCreatedByPELTERIA = cbAlwaysSyncCreated.Checked;
		}
	}

	/// <summary>
	/// Lists of Act! users in the advanced settings dialogs, shown by name and ticked when the filter has them.
	/// </summary>
	internal sealed class AdvancedSettings
	{
		private AdvancedSettings() {}

		/// <summary>
		/// Adds the users in array order and ticks each user as it is added when some non-null
		/// entry in selected has the same id. Matching is by id only, so a different object with an
		/// equal id still counts, and a null selected array leaves every user unticked.
		/// </summary>
		internal static void FillUsers(CheckedListBox list, object[] users, object[] selected)
		{
			list.Items.Clear();
			// Makes the list show each user's member named "name".
			list.DisplayMember = "name";
			foreach (object user in users)
			{
				bool isSelected = false;
				if (selected != null)
					foreach (object s in selected)
						if (s != null && UserId(s) == UserId(user))
							isSelected = true;
				list.Items.Add(user, isSelected);
			}
		}

		internal static ArrayList CheckedUsers(CheckedListBox list)
		{
			return new ArrayList(list.CheckedItems);
		}

		/// <summary>
		/// Anything that is not a DBUserInfo is cast to DBOpportunityUserInfo, so an object of any
		/// other type throws InvalidCastException.
		/// </summary>
		private static string UserId(object user)
		{
			if (user is DBUserInfo) return ((DBUserInfo)user).id;
			return ((DBOpportunityUserInfo)user).id;
		}
	}
}
