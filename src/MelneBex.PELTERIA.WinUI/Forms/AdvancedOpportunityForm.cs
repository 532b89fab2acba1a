/*
 * Edits the opportunity user list of a sync filter in place and carries the sync-products flag
 * separately. The flag is read from the filter at construction. SaveFormData writes the checked
 * users into the filter but does not write the flag back; the flag is only exposed through
 * SyncProducts and IsSyncProductsChanged.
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
	/// Advanced opportunities settings of a user or profile: the Act! users whose opportunities sync,
	/// and whether products sync with them (handed back to the wizard).
	/// </summary>
	public class AdvancedOpportunityForm : BaseDialogForm
	{
		private ISyncFilter m_filter;
		private DBOpportunityUserInfo[] m_userList;
		private bool m_syncProducts;
		private bool m_isSyncProductsChanged;
		private Label lblUsers;
		private CheckedListBox clbUsers;
		private CheckBox cbSyncProducts;

		public AdvancedOpportunityForm(ISyncFilter filter, HHCDBSettings dbSettings, DBOpportunityUserInfo[] userList, MainController mainController)
		{
			m_filter = filter;
			// A null user list becomes an empty array, so FillUsers can loop over it.
			m_userList = userList == null ? new DBOpportunityUserInfo[0] : userList;
			m_syncProducts = filter.SyncProducts;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblUsers = new Label();
			this.clbUsers = new CheckedListBox();
			this.cbSyncProducts = new CheckBox();
			this.lblUsers.Location = new Point(12, 10);
			this.lblUsers.Size = new Size(376, 18);
			this.lblUsers.Text = "Sync the opportunities of these Act! users:";
			this.clbUsers.CheckOnClick = true;
			this.clbUsers.Location = new Point(12, 30);
			this.clbUsers.Name = "clbUsers";
			this.clbUsers.Size = new Size(376, 140);
			this.cbSyncProducts.Location = new Point(12, 180);
			this.cbSyncProducts.Name = "cbSyncProducts";
			this.cbSyncProducts.Size = new Size(376, 20);
			this.cbSyncProducts.Text = "Sync products";
			this.ClientSize = new Size(400, 266);
			this.Controls.Add(this.lblUsers);
			this.Controls.Add(this.clbUsers);
			this.Controls.Add(this.cbSyncProducts);
			this.Name = "AdvancedOpportunityForm";
			this.Text = "Advanced Opportunities Settings";
		}

		public bool SyncProducts
		{
			get { return m_syncProducts; }
		}

		public bool IsSyncProductsChanged
		{
			get { return m_isSyncProductsChanged; }
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// Ticks each user whose id matches an entry in the filter's OpportunityUserInfoList. A
			// null list leaves every user unticked.
			AdvancedSettings.FillUsers(clbUsers, m_userList, m_filter.OpportunityUserInfoList);
			cbSyncProducts.Checked = m_syncProducts;
			SetFormTitle();
			base.OnForm_Load(sender, e);
		}

		protected override void SaveFormData()
		{
			m_filter.OpportunityUserInfoList = (DBOpportunityUserInfo[])AdvancedSettings.CheckedUsers(clbUsers).ToArray(typeof(DBOpportunityUserInfo));
			// Compared before m_syncProducts is overwritten. With the two lines swapped, no change
			// would ever be reported.
			m_isSyncProductsChanged = cbSyncProducts.Checked != m_syncProducts;
			m_syncProducts = cbSyncProducts.Checked;
		}
	}
}
