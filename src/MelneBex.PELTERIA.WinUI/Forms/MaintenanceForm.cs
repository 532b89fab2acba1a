/*
 * Shows a checkable list of the users from every database settings entry passed in and, on save,
 * turns the checked rows into per-user sync settings. The mode string given to the constructor
 * picks the warning text, title and OK label in OnForm_Load. It also decides in SaveFormData
 * whether a check sets SyncON or a SyncModeUIRequest. Each row's Tag carries its PELTERIAUser, so
 * SaveFormData edits those objects in place. It also collects the names of checked users, which
 * callers read back through GetSelectedPELTERIAUserNamesList after the dialog closes.
 */
using System.Windows.Forms;
using System.Collections;

using MelneBex.CommandManagement;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Summary description for MaintenanceForm.
	/// </summary>
	public class MaintenanceForm : BaseDialogForm
	{
		private static ILogger log = LogManager.GetLogger("MUP");

		/// <summary>
		/// Mode key that the constructor overwrites. OnForm_Load accepts only SyncNow, SendAll,
		/// SendAllActivities, EraseData and ConfigureAutoSync, and any other value throws there
		/// after the list has been filled.
		/// </summary>
		private string m_formMode = "SyncNow";
		private HHCDBSettings[] m_dbSettingsList;
		/// <summary>
		/// Filled by SaveFormData with one user name per checked row in every mode except
		/// ConfigureAutoSync. GetSelectedPELTERIAUserNamesList returns this same list instance.
		/// </summary>
		private System.Collections.ArrayList m_selectedPELTERIAUserNamesList = new System.Collections.ArrayList();

		#region controls
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.Label lblWarningDescription;
		private System.Windows.Forms.CheckBox cbSelectAll;
		private System.Windows.Forms.ListView lvMaintenance;
		private System.Windows.Forms.ColumnHeader colHeaderDatabase;
		private System.Windows.Forms.ColumnHeader colHeaderUserName;
		private System.Windows.Forms.ColumnHeader colHeaderSelect;
		private System.Windows.Forms.ColumnHeader colHeaderPELTERIAUser;
		#endregion
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public MaintenanceForm(string mode, HHCDBSettings[] dbSettingsList)
		{
			InitializeComponent();

			m_formMode = mode;
			m_dbSettingsList = dbSettingsList;
		}

		#region Cleanup

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaintenanceForm));
			this.lblWarning = new System.Windows.Forms.Label();
			this.lblWarningDescription = new System.Windows.Forms.Label();
			this.cbSelectAll = new System.Windows.Forms.CheckBox();
			this.lvMaintenance = new System.Windows.Forms.ListView();
			this.colHeaderSelect = new System.Windows.Forms.ColumnHeader();
			this.colHeaderDatabase = new System.Windows.Forms.ColumnHeader();
			this.colHeaderUserName = new System.Windows.Forms.ColumnHeader();
			this.colHeaderPELTERIAUser = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Size = new System.Drawing.Size(522, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(344, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(432, 8);
			// 
			// lblWarning
			// 
			this.lblWarning.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWarning.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWarning.Location = new System.Drawing.Point(16, 8);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(72, 18);
			this.lblWarning.TabIndex = 1;
			this.lblWarning.Text = "WARNING:";
			// 
			// lblWarningDescription
			// 
			this.lblWarningDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWarningDescription.Location = new System.Drawing.Point(16, 24);
			this.lblWarningDescription.Name = "lblWarningDescription";
			this.lblWarningDescription.Size = new System.Drawing.Size(496, 32);
			this.lblWarningDescription.TabIndex = 2;
			// 
			// cbSelectAll
			// 
			this.cbSelectAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSelectAll.Location = new System.Drawing.Point(16, 200);
			this.cbSelectAll.Name = "cbSelectAll";
			this.cbSelectAll.Size = new System.Drawing.Size(220, 24);
			this.cbSelectAll.TabIndex = 4;
			this.cbSelectAll.Text = "Select all";
			// 
			// lvMaintenance
			// 
			this.lvMaintenance.CheckBoxes = true;
			this.lvMaintenance.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.colHeaderSelect,
																							this.colHeaderDatabase,
																							this.colHeaderUserName,
																							this.colHeaderPELTERIAUser});
			this.lvMaintenance.GridLines = true;
			this.lvMaintenance.HideSelection = false;
			this.lvMaintenance.Location = new System.Drawing.Point(16, 56);
			this.lvMaintenance.Name = "lvMaintenance";
			this.lvMaintenance.Size = new System.Drawing.Size(496, 144);
			this.lvMaintenance.TabIndex = 5;
			this.lvMaintenance.UseCompatibleStateImageBehavior = false;
			this.lvMaintenance.View = System.Windows.Forms.View.Details;
			// 
			// colHeaderSelect
			// 
			this.colHeaderSelect.Text = "Select";
			this.colHeaderSelect.Width = 50;
			// 
			// colHeaderDatabase
			// 
			this.colHeaderDatabase.Text = "Database";
			this.colHeaderDatabase.Width = 140;
			// 
			// colHeaderUserName
			// 
			this.colHeaderUserName.Text = "Act! User Name";
			this.colHeaderUserName.Width = 140;
			// 
			// colHeaderPELTERIAUser
			// 
			this.colHeaderPELTERIAUser.Text = "PELTERIA User Name";
			this.colHeaderPELTERIAUser.Width = 159;
			// 
			// MaintenanceForm
			// 
			this.ClientSize = new System.Drawing.Size(522, 266);
			this.Controls.Add(this.lvMaintenance);
			this.Controls.Add(this.cbSelectAll);
			this.Controls.Add(this.lblWarningDescription);
			this.Controls.Add(this.lblWarning);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MaintenanceForm";
			this.Text = "Maintenance";
			this.Controls.SetChildIndex(this.lblWarning, 0);
			this.Controls.SetChildIndex(this.lblWarningDescription, 0);
			this.Controls.SetChildIndex(this.cbSelectAll, 0);
			this.Controls.SetChildIndex(this.lvMaintenance, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnForm_Load(object sender, System.EventArgs e)
		{
			if(this.DesignMode)
				return;

			// Rows are built before the two handlers are attached, so the initial check states set
			// for ConfigureAutoSync do not mark the form dirty.
			InitMaintenanceListView();
			cbSelectAll.CheckedChanged += new System.EventHandler(this.OnSelectAll_CheckedChanged);
			lvMaintenance.ItemCheck += new ItemCheckEventHandler(OnMaintenance_ItemCheck);

			base.OnForm_Load(sender, e);
			SetFormTitle();

			if (m_formMode.Equals("SyncNow"))
			{
				lblWarningDescription.Text = WinUIUtils.getResourceString("maintenance.warn.label.sync_now");
				this.Text = WinUIUtils.getResourceString("maintenance.text.sync_now");
				btnOKNext.Text = WinUIUtils.getResourceString("maintenance.button_ok.label.sync_now");
			}
			else if (m_formMode.Equals("SendAll"))
			{
				lblWarningDescription.Text = WinUIUtils.getResourceString("maintenance.warn.label.send_all");
				this.Text = WinUIUtils.getResourceString("maintenance.text.send_all");
				btnOKNext.Text = WinUIUtils.getResourceString("maintenance.button_ok.label.send_all");
			}
			else if (m_formMode.Equals("SendAllActivities"))
			{
				lblWarningDescription.Text = WinUIUtils.getResourceString("maintenance.warn.label.send_all_activities");
				this.Text = WinUIUtils.getResourceString("maintenance.text.send_all_activities");
				btnOKNext.Text = WinUIUtils.getResourceString("maintenance.button_ok.label.send_all_activities");
				// The longer label needs a wider button: 95 wide at x 335 ends at 430, just left
				// of Cancel at 432.
				btnOKNext.Size = new System.Drawing.Size(95, 23);
				btnOKNext.Location = new System.Drawing.Point(335, 8);
			}
			else if (m_formMode.Equals("EraseData"))
			{
				lblWarningDescription.Text = WinUIUtils.getResourceString("maintenance.warn.label.erase_data");
				this.Text = WinUIUtils.getResourceString("maintenance.text.erase_data");
				btnOKNext.Text = WinUIUtils.getResourceString("maintenance.button_ok.label.erase_data");
			}
			else if (m_formMode.Equals("ConfigureAutoSync"))
			{
				lblWarningDescription.Text = WinUIUtils.getResourceString("maintenance.warn.label.auto_sync");
				// Unlike the other modes, this one leaves the OK button label as it is.
				this.Text = WinUIUtils.getResourceString("maintenance.text.auto_sync");
			}
			else
				throw new System.InvalidOperationException(string.Format(WinUIUtils.getResourceString("maintenance.warn.label.error"), m_formMode));
		}

		protected override void UpdateCommandOK(Command cmd)
		{
			// ConfigureAutoSync uses the base rule, so an empty selection is not blocked here,
			// since unchecking users is itself a valid change in that mode. Every other mode
			// enables OK only while at least one row is checked.
			if (m_formMode.Equals("ConfigureAutoSync"))
				base.UpdateCommandOK(cmd);
			else
			{
				cmd.Enabled = (lvMaintenance.CheckedItems.Count > 0);
			}
		}

		private void InitMaintenanceListView()
		{
			this.Cursor = Cursors.WaitCursor;
			try
			{
				lvMaintenance.Items.Clear();
				lvMaintenance.BeginUpdate();
				HHCDBSettings dbSettings;
				PELTERIAUser[] selUsers;
				PELTERIAUser selUser;

				// Adds one row per user of every settings entry; for example, two databases with 3
				// and 2 users give 5 rows.
				for (int i = 0; i < m_dbSettingsList.Length; i++)
				{
					dbSettings = m_dbSettingsList[i];
					selUsers = dbSettings.UserList;
					for (int j = 0; j < selUsers.Length; j++)
					{
						selUser = selUsers[j];
						// The empty first cell lines the row checkbox up under the Select column.
						ListViewItem item = new ListViewItem(new string[]{"", dbSettings.CurrentDatabase, selUser.DBUserName, selUser.PELTERIAUserName});
						if (m_formMode.Equals("ConfigureAutoSync"))
							item.Checked = selUser.SyncON;
						// SaveFormData reads this user object back and changes it directly.
						item.Tag = selUser;
						lvMaintenance.Items.Add(item);
					}
				}
				lvMaintenance.EndUpdate();
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void OnSelectAll_CheckedChanged(object sender, System.EventArgs e)
		{
			for (int i = 0; i < lvMaintenance.Items.Count; i++)
			{
				// Each change of Checked raises ItemCheck for that row, which marks the form
				// dirty.
				lvMaintenance.Items[i].Checked = cbSelectAll.Checked;
			}
		}

		protected override void SaveFormData()
		{
			PELTERIAUser pelteriaUser = null;
			for (int i = 0; i < lvMaintenance.Items.Count; i++)
			{
				pelteriaUser = (PELTERIAUser)lvMaintenance.Items[i].Tag;
				// In auto-sync mode every row is written, so unchecked users get SyncON turned
				// off. No names are collected in this mode.
				if (m_formMode.Equals("ConfigureAutoSync"))
				{
					 pelteriaUser.SyncON = lvMaintenance.Items[i].Checked;
				}
				else if (lvMaintenance.Items[i].Checked)
				{
					if (m_formMode.Equals("SendAll"))
						pelteriaUser.SyncModeUIRequest = Shared.SyncModeUIRequest.Submit_RebuildAll;
					if (m_formMode.Equals("SendAllActivities"))
						pelteriaUser.SyncModeUIRequest = Shared.SyncModeUIRequest.Submit_RebuildActivitiesAndNotes;
					if (m_formMode.Equals("EraseData"))
					{
						pelteriaUser.SyncModeUIRequest = Shared.SyncModeUIRequest.EraseAllData;
						// Inside this branch the row is always checked, so this always clears
						// SyncON for a user whose data is erased.
						pelteriaUser.SyncON = !lvMaintenance.Items[i].Checked; // reverse. Erase all Data.
					}
					if (m_formMode.Equals("SyncNow"))
						pelteriaUser.SyncModeUIRequest = Shared.SyncModeUIRequest.SubmitReceive_IncrementalEClientAndEStore;

					// Collected once per checked row for the caller to read through
					// GetSelectedPELTERIAUserNamesList.
					m_selectedPELTERIAUserNamesList.Add(pelteriaUser.PELTERIAUserName);
				}
			}
		}

		protected override string DialogAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("warn.changes.discarded"); }
		}

		private void OnMaintenance_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Any check change counts as an unsaved edit, which leads the base dialog to show
			// DialogAbortedWarningMessage on cancel.
			IsFormDirty = true;
		}

		protected override bool ValidateFormData()
		{
			return true;
		}

		public ArrayList GetSelectedPELTERIAUserNamesList()
		{
			return m_selectedPELTERIAUserNamesList;
		}
	}
}
