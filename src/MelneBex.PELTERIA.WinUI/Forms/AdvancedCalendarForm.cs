/*
 * Edits the calendar part of a sync filter in place. The load override ticks the Act! users the
 * filter already lists and copies its start-date and open-activity settings into the controls.
 * SaveFormData writes the checked users and the three settings back into the same filter object,
 * so the caller sees the changes through its own reference.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Advanced activities settings of a user or profile: the Act! users whose calendars sync,
	/// activities from a start date on only, and open activities only.
	/// </summary>
	public class AdvancedCalendarForm : BaseDialogForm
	{
		private ISyncFilter m_filter;
		private DBUserInfo[] m_userList;
		private Label lblUsers;
		private CheckedListBox clbUsers;
		private CheckBox cbFilterByStartDate;
		private DateTimePicker dtpStartDate;
		private CheckBox cbOpenActivities;

		public AdvancedCalendarForm(ISyncFilter filter, HHCDBSettings dbSettings, DBUserInfo[] userList, MainController mainController)
		{
			m_filter = filter;
			// A null user list becomes an empty array, so FillUsers still has something to loop
			// over.
			m_userList = userList == null ? new DBUserInfo[0] : userList;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblUsers = new Label();
			this.clbUsers = new CheckedListBox();
			this.cbFilterByStartDate = new CheckBox();
			this.dtpStartDate = new DateTimePicker();
			this.cbOpenActivities = new CheckBox();
			this.lblUsers.Location = new Point(12, 10);
			this.lblUsers.Size = new Size(376, 18);
			this.lblUsers.Text = "Sync the calendars of these Act! users:";
			this.clbUsers.CheckOnClick = true;
			this.clbUsers.Location = new Point(12, 30);
			this.clbUsers.Name = "clbUsers";
			this.clbUsers.Size = new Size(376, 110);
			this.cbFilterByStartDate.Location = new Point(12, 150);
			this.cbFilterByStartDate.Name = "cbFilterByStartDate";
			this.cbFilterByStartDate.Size = new Size(220, 20);
			this.cbFilterByStartDate.Text = "Only activities starting on or after";
			this.cbFilterByStartDate.CheckedChanged += new EventHandler(this.OnFilterByStartDate_CheckedChanged);
			this.dtpStartDate.Format = DateTimePickerFormat.Short;
			this.dtpStartDate.Location = new Point(236, 150);
			this.dtpStartDate.Name = "dtpStartDate";
			this.dtpStartDate.Size = new Size(152, 20);
			this.cbOpenActivities.Location = new Point(12, 180);
			this.cbOpenActivities.Name = "cbOpenActivities";
			this.cbOpenActivities.Size = new Size(376, 20);
			this.cbOpenActivities.Text = "Only open (not cleared) activities";
			this.ClientSize = new Size(400, 266);
			this.Controls.Add(this.lblUsers);
			this.Controls.Add(this.clbUsers);
			this.Controls.Add(this.cbFilterByStartDate);
			this.Controls.Add(this.dtpStartDate);
			this.Controls.Add(this.cbOpenActivities);
			this.Name = "AdvancedCalendarForm";
			this.Text = "Advanced Activities Settings";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			AdvancedSettings.FillUsers(clbUsers, m_userList, m_filter.UserInfoList);
			cbFilterByStartDate.Checked = m_filter.FilterByActivitesStartDate;
			// The picker keeps its default value unless the stored date is later than MinDate,
			// because setting Value below MinDate (for example DateTime.MinValue) throws.
			if (m_filter.FilterActivitiesStartDate > dtpStartDate.MinDate)
				dtpStartDate.Value = m_filter.FilterActivitiesStartDate;
			// The picker is enabled only while the filter box is ticked. From then on, the
			// CheckedChanged handler keeps the two in step.
			dtpStartDate.Enabled = cbFilterByStartDate.Checked;
			cbOpenActivities.Checked = m_filter.FilterByOpenActivites;
			SetFormTitle();
			base.OnForm_Load(sender, e);
		}

		private void OnFilterByStartDate_CheckedChanged(object sender, EventArgs e)
		{
			dtpStartDate.Enabled = cbFilterByStartDate.Checked;
		}

		protected override void SaveFormData()
		{
			m_filter.UserInfoList = (DBUserInfo[])AdvancedSettings.CheckedUsers(clbUsers).ToArray(typeof(DBUserInfo));
			m_filter.FilterByActivitesStartDate = cbFilterByStartDate.Checked;
			// Only the date part is stored, so any time of day in the picker is dropped.
			m_filter.FilterActivitiesStartDate = dtpStartDate.Value.Date;
			m_filter.FilterByOpenActivites = cbOpenActivities.Checked;
		}
	}
}
