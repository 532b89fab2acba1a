/*
 * Shows the configured databases in a two-column list and lets the user add, edit and remove
 * entries before saving them back to the controller's configuration manager. Each list item stores
 * its settings object in Tag, and that Tag is what the commands read and replace and what saving
 * collects. Loading fills the list from the configuration manager, and the three command handlers
 * change only the list items and set IsFormDirty. SaveFormData then writes every item's Tag back
 * in list order. Edit and Remove are enabled only while an item is selected, and the Add button is
 * created hidden and disabled.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Shared;
using MelneBex.CommandManagement;
using MelneBex.Logging;
using MelneBex.PELTERIA.WinUI.Wizard;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	public class SelectDatabaseForm : BaseDialogForm
	{
		private  static ILogger log = LogManager.GetLogger("MUP");

		/// <summary>
		/// Set once in the constructor; it supplies the last login info, the database cache and the
		/// configuration manager, and is passed to the wizards.
		/// </summary>
		private MainController m_mainController = null;

		/// <summary>
		/// Item that was under the pointer at the last mouse move, or null, so the tooltip is set
		/// again only when the pointer moves onto a different item.
		/// </summary>
		private System.Windows.Forms.ListViewItem hoveredItem = null;

		private System.Windows.Forms.Label lblSelectDB;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnDelete;

		private System.Windows.Forms.ListView lvDatabases;
		private System.Windows.Forms.ColumnHeader colHeaderDBName;
		private System.Windows.Forms.ColumnHeader colHeaderDBAdmin;

		private System.ComponentModel.IContainer components = null;


		public SelectDatabaseForm(MainController controller)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_mainController = controller;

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDatabaseForm));
			this.lblSelectDB = new System.Windows.Forms.Label();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.lvDatabases = new System.Windows.Forms.ListView();
			this.colHeaderDBName = new System.Windows.Forms.ColumnHeader();
			this.colHeaderDBAdmin = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Size = new System.Drawing.Size(346, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(184, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(264, 8);
			// 
			// lblSelectDB
			// 
			this.lblSelectDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSelectDB.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSelectDB.Location = new System.Drawing.Point(16, 8);
			this.lblSelectDB.Name = "lblSelectDB";
			this.lblSelectDB.Size = new System.Drawing.Size(318, 18);
			this.lblSelectDB.TabIndex = 0;
			this.lblSelectDB.Text = "Click on the list to select database";
			// 
			// btnAdd
			// 
			this.btnAdd.Enabled = false;
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdd.Location = new System.Drawing.Point(262, 149);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "&Add...";
			this.btnAdd.Visible = false;
			// 
			// btnEdit
			// 
			this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnEdit.Location = new System.Drawing.Point(262, 25);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(75, 23);
			this.btnEdit.TabIndex = 3;
			this.btnEdit.Text = "&Edit...";
			// 
			// btnDelete
			// 
			this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDelete.Location = new System.Drawing.Point(262, 56);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(75, 23);
			this.btnDelete.TabIndex = 4;
			this.btnDelete.Text = "&Remove";
			// 
			// lvDatabases
			// 
			this.lvDatabases.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHeaderDBName,
            this.colHeaderDBAdmin});
			this.lvDatabases.FullRowSelect = true;
			this.lvDatabases.GridLines = true;
			this.lvDatabases.HideSelection = false;
			this.lvDatabases.Location = new System.Drawing.Point(16, 24);
			this.lvDatabases.MultiSelect = false;
			this.lvDatabases.Name = "lvDatabases";
			this.lvDatabases.Size = new System.Drawing.Size(240, 200);
			this.lvDatabases.TabIndex = 1;
			this.lvDatabases.UseCompatibleStateImageBehavior = false;
			this.lvDatabases.View = System.Windows.Forms.View.Details;
			this.lvDatabases.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnlvDatabases_MouseMove);
			// 
			// colHeaderDBName
			// 
			this.colHeaderDBName.Text = "Database Name";
			this.colHeaderDBName.Width = 115;
			// 
			// colHeaderDBAdmin
			// 
			this.colHeaderDBAdmin.Text = "Administrator";
			this.colHeaderDBAdmin.Width = 115;
			// 
			// SelectDatabaseForm
			// 
			this.ClientSize = new System.Drawing.Size(346, 266);
			this.Controls.Add(this.lvDatabases);
			this.Controls.Add(this.lblSelectDB);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnEdit);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SelectDatabaseForm";
			this.Text = "Select Database";
			this.Controls.SetChildIndex(this.btnEdit, 0);
			this.Controls.SetChildIndex(this.btnDelete, 0);
			this.Controls.SetChildIndex(this.btnAdd, 0);
			this.Controls.SetChildIndex(this.lblSelectDB, 0);
			this.Controls.SetChildIndex(this.lvDatabases, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Command Management
		/// <summary>
		/// Registers the three database commands after the base ones and binds each to its button.
		/// AddDB has no update handler, so selection does not change its state, while EditDB and
		/// DeleteDB take their Enabled state from EnableDatabaseCommand.
		/// </summary>
		protected override void InitializeCommandManager()
		{
			base.InitializeCommandManager ();
            CommandManager.Commands.Add(new Command("AddDB", new Command.ExecuteHandler(OnCommandAddDatabase), null));
            CommandManager.Commands.Add(new Command("EditDB", new Command.ExecuteHandler(OnCommandEditDatabase), new Command.UpdateHandler(UpdateCommandEditDatabase)));
            CommandManager.Commands.Add(new Command("DeleteDB", new Command.ExecuteHandler(OnCommandDeleteDatabase), new Command.UpdateHandler(UpdateCommandDeleteDatabase)));

            CommandManager.Commands["AddDB"].CommandInstances.Add(new object[] { btnAdd });
            CommandManager.Commands["EditDB"].CommandInstances.Add(new object[] { btnEdit });
            CommandManager.Commands["DeleteDB"].CommandInstances.Add(new object[] { btnDelete });
		}

		/// <summary>
		/// Pre-fills the wizard with the last login's database file name and user name; a null
		/// wizard result leaves the list and the dirty flag untouched.
		/// </summary>
		private void OnCommandAddDatabase(Command cmd)
		{
			DTODBWizardData newDbWizardData = new DTODBWizardData();
			DBLoginInfo loginInfo = m_mainController.GetLastLoginInfo();
			newDbWizardData.DatabaseFileName = loginInfo.CurrentDBFileName;
			newDbWizardData.AdminUserName = loginInfo.CurrentUserName;
			HHCDBSettings newDbSettings = WizardHelper.RunDatabaseWizard(newDbWizardData, m_mainController);

			if(newDbSettings != null)
			{
                // A file name already in the list is rejected with a warning and the new settings
                // are discarded.
                if(DatabaseExist(newDbSettings.DatabaseFileName))
                {
                    Shared.GlobalUtils.Message(string.Format(WinUIUtils.getResourceString("warn.settings.database.exist"), newDbSettings.DatabaseFileName));
                    return;
                }
				ListViewItem newItem = CreateDBListViewItem (newDbSettings);
				lvDatabases.Items.Add(newItem);
				IsFormDirty = true;
			} 
		}

        /// <summary>
        /// Case-insensitive match on DatabaseFileName, so "data.db" and "DATA.DB" count as the same
        /// file; an empty list returns false, and every item's Tag must be an HHCDBSettings or the
        /// cast throws.
        /// </summary>
        private bool DatabaseExist(string databaseFileName)
        {
            string tempDBFile;
            foreach(ListViewItem item in lvDatabases.Items)
            {
                tempDBFile = ((HHCDBSettings)item.Tag).DatabaseFileName; 
                if(tempDBFile.ToUpper().Equals(databaseFileName.ToUpper()))
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Edits a clone of the selected settings, so cancelling the wizard leaves the stored item
		/// unchanged. The field info lists come from the database cache rather than from the
		/// settings, so a database without a cache entry is refused with a warning.
		/// </summary>
		private void OnCommandEditDatabase(Command cmd)
		{
			if(lvDatabases.SelectedItems == null)
			{
				Shared.GlobalUtils.Message(WinUIUtils.getResourceString("selectdb.noselected.warning"));
				return;
			}
			// MultiSelect is false, so this is the only selected item.
			ListViewItem item = lvDatabases.SelectedItems[0];
			HHCDBSettings dbSettings = ((HHCDBSettings)item.Tag).Clone();
		    DTODBCache dbcache = m_mainController.GetDBCache(dbSettings.CurrentDatabase);
            if (dbcache == null)
            {
                string message = WinUIUtils.getResourceString("warn.database.doesnot.exist");
                GlobalUtils.Message(message);
                return;
            }        	
            DTODBWizardData dbWizardData = new DTODBWizardData(
                dbSettings.DatabaseFileName,
                dbSettings.AdminUserName,
                dbSettings.AdminPassword,
                dbSettings.SyncConfig.HHSyncSchedule.weekdayMorn,
                dbSettings.SyncConfig.HHSyncSchedule.weekdayEve,
                dbSettings.SyncConfig.HHSyncSchedule.weekend,
                dbSettings.DeleteFromDB,
                dbcache.DTOFieldInfoList,
                dbSettings.ActivityTypeList,
                dbSettings.Priorities,
                dbSettings.CurrentHost,
                dbSettings.CultureInfoName,
                dbSettings.CurrencyISO,
                dbSettings.ProcessList,
                dbSettings.Products,
                dbcache.DTOOpportunityFieldInfoList,
                dbSettings.EmailSettings);

            dbSettings = WizardHelper.RunDatabaseWizardAsDialog(dbWizardData, 2, m_mainController);
                
			if(dbSettings != null)
			{
				// The wizard result lacks the user list, sync profiles, sync status and the two
				// config timestamps, so they are copied from the original Tag before it is
				// replaced; without this an edit would wipe them.
				dbSettings.UserList = ((HHCDBSettings)item.Tag).UserList;
				dbSettings.SyncProfilesList = ((HHCDBSettings)item.Tag).SyncProfilesList;
				dbSettings.SyncStatus = ((HHCDBSettings)item.Tag).SyncStatus;
				dbSettings.SyncConfig.LastTimeConfigSaved = ((HHCDBSettings)item.Tag).SyncConfig.LastTimeConfigSaved;
				dbSettings.SyncConfig.LastTimeConfigSync = ((HHCDBSettings)item.Tag).SyncConfig.LastTimeConfigSync;
				item.Tag = dbSettings;
				IsFormDirty = true;
			} 
		}

		/// <summary>
		/// The confirmation names the database file and its user count, and only a Yes answer
		/// removes the item.
		/// </summary>
		private void OnCommandDeleteDatabase(Command cmd)
		{
			if(lvDatabases.SelectedItems == null)
			{
				Shared.GlobalUtils.Message(WinUIUtils.getResourceString("selectdb.noselected.warning"));
				return;
			}

			ListViewItem item = lvDatabases.SelectedItems[0];
			HHCDBSettings dbSettings = (HHCDBSettings)item.Tag;
			string message = String.Format(
				WinUIUtils.getResourceString("selectdb.delete.confirmation"),
				dbSettings.DatabaseFileName,
				dbSettings.UserList.Length);

			DialogResult answer = Shared.GlobalUtils.Dialog(message, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if (answer == DialogResult.Yes)
			{
				item.Remove();
				IsFormDirty = true;
			} 
		}

		/// <summary>
		/// Edit and Remove share one enabling rule.
		/// </summary>
		private void UpdateCommandEditDatabase(Command cmd)
		{
			cmd.Enabled = EnableDatabaseCommand();
		}

		private void UpdateCommandDeleteDatabase(Command cmd)
		{
			cmd.Enabled = EnableDatabaseCommand();
		}
		#endregion

		#region Form Handling
		/// <summary>
		/// Nothing is loaded in the designer, and the title is set only after the base load has
		/// run.
		/// </summary>
		protected override void OnForm_Load(object sender, System.EventArgs e)
		{
			if(DesignMode) return;
		
			InitializeListView();

			// must be after database stuff
			base.OnForm_Load (sender, e);

			SetFormTitle();
		}
		#endregion

		#region override from base dialog form
		protected override string DialogAbortedWarningMessage
		{
			get
			{
				return WinUIUtils.getResourceString("warn.changes.discarded");
			}
		}

		/// <summary>
		/// Replaces the whole configured list with the items in display order, so removed entries
		/// drop out and an empty list saves an empty array.
		/// </summary>
		protected override void SaveFormData ()
		{
			ArrayList DBSettingsList = new ArrayList();
			for (int i=0; i<lvDatabases.Items.Count; i++)
			{
				DBSettingsList.Add (
					(HHCDBSettings) lvDatabases.Items[i].Tag);
			}
			
			m_mainController.ConfigurationManager.DBSettingsList = 
				(HHCDBSettings[]) DBSettingsList.ToArray (typeof(HHCDBSettings));
		}
		#endregion

		#region user defined methods
		/// <summary>
		/// Clearing first keeps a repeated load from duplicating entries, and BeginUpdate/EndUpdate
		/// hold back redrawing while items are added.
		/// </summary>
		private void InitializeListView()
		{
			lvDatabases.Items.Clear();
			lvDatabases.BeginUpdate();

			foreach (HHCDBSettings dbSettings in m_mainController.ConfigurationManager.DBSettingsList)
			{
				ListViewItem item = CreateDBListViewItem (dbSettings);
				lvDatabases.Items.Add (item);
			}
			lvDatabases.EndUpdate();
		}

		/// <summary>
		/// The columns show CurrentDatabase and AdminUserName, while Tag keeps the settings object
		/// itself for the commands and SaveFormData.
		/// </summary>
		private ListViewItem CreateDBListViewItem (HHCDBSettings dbSettings)
		{
			ListViewItem item = new ListViewItem(
				new string[] {
								 dbSettings.CurrentDatabase,
								 dbSettings.AdminUserName});
 
			item.Tag = dbSettings;
			return item;
		}

		#endregion

		#region Event Handling Methods
		/// <summary>
		/// Shows the hovered item's database file name as the list's tooltip. colIndex 1 is the
		/// Administrator column, so an item with only one subitem gets no tooltip.
		/// </summary>
		private void OnlvDatabases_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ListView lv = (ListView)sender;
			ListViewItem item = lv.GetItemAt(e.X, e.Y);
			int colIndex = 1;

			// Staying on the same item, or over empty space again, changes nothing, which avoids
			// resetting the tooltip on every mouse move.
			if (item == hoveredItem) return;

			hoveredItem = item;
			if (item == null)
			{
				this.ttTooltip.SetToolTip(lv, "");			// remove the tooltip
			}
			else
			{
				if (item.SubItems.Count > colIndex)
				{
					this.ttTooltip.SetToolTip(
						lv, 
						((HHCDBSettings)item.Tag).DatabaseFileName);
				}
				else
				{
					this.ttTooltip.SetToolTip(lv, "");		// remove the tooltip
				}
			}
		}
		#endregion

		#region custom validation
		/// <summary>
		/// Returns false before the list exists or when nothing is selected.
		/// </summary>
		private bool EnableDatabaseCommand()
		{
			if (lvDatabases == null) return false;

			if (lvDatabases.SelectedItems == null) return false;

			return lvDatabases.SelectedItems.Count > 0;
		}

		/// <summary>
		/// Nothing on this form needs checking before save.
		/// </summary>
		protected override bool ValidateFormData()
		{
			return true;
		}
		#endregion


	}
}
