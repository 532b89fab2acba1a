/*
 * Drives the main form's user-account grid and the collapsible detail panels beside it. A change
 * of grid row resolves the selected user into m_selectedPELTERIAUser, and InitMainFormControls
 * then fills the account, contacts, activities, history, opportunity and mapping panels from that
 * user. The grid table is rebuilt from the configured database settings, keeping the previous row
 * and sort where it can and marking rows whose user or database cache cannot be found. The two
 * mapping links load field data through the main controller, show a modal mapping form, store the
 * result in the database settings' sync config and raise a configuration update. Several helpers
 * re-read the selected user, so m_selectedPELTERIAUser is shared state that many of these methods
 * overwrite.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.WinUI.BaseForms;
using KQC.OAuth;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    public partial class MainForm : BaseForm
    {
    #region Event Handlers

        /// <summary>
        /// OnChangeFieldMapping_LinkClicked ... 
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void OnChangeFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // The database name, settings and cache are all resolved for the user selected at the
            // moment of the click, and the same cache object is filled below and then handed to
            // the mapping form.
            string dbName = GetDBNameForSelectedUser();
            HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
            // Captured before the dialog opens, so the detach warning and the UseProfile reset
            // further down depend on the profile state at click time, not on anything the form
            // changes.
            bool syncProfileSelected = m_selectedPELTERIAUser.UseProfile; //Need to detach from profile if field mapping is changed.
            DTODBCache dbCache = m_mainController.GetDBCache(dbName);

            // The progress form stays up only while the controller builds the field list, and it
            // is closed before the modal mapping form is shown.
            ProgressForm.DisplayProgressForm("Loading field information. Please wait...", LayoutType.OneLabel, WinUIUtils.getResourceString("msg.fields.loading"), false, "");      			
            // The stored password is passed decrypted, together with the user name, the cache and
            // the account type name, so the field list is built for this user's account before the
            // form reads the cache.
            m_mainController.CreateFieldInfoListDataForUser(dbSettings, m_selectedPELTERIAUser.DBUserName, m_selectedPELTERIAUser.DBPassword.getDecryptedText(), dbCache, false,m_selectedPELTERIAUser.AccountTypeName);
            ProgressForm.CloseForm();

            // The selected user is read again from the grid after loading, so the form edits the
            // grid's current user object.
            m_selectedPELTERIAUser = GetSelectedUser();
            // The third argument tells the form whether the user's account is of the basic kind.
            FieldMappingForm fieldMappingForm = new FieldMappingForm(dbCache, m_selectedPELTERIAUser,IsPELTERIAUserAccountBasic(m_selectedPELTERIAUser));
            DialogResult dialogResult = fieldMappingForm.ShowDialog();
            if (dialogResult == DialogResult.OK) {
                // Only users attached to a profile get the warning; users already on custom
                // settings save the mapping directly.
                if (syncProfileSelected) {
                    // Any answer other than OK returns at once, so no mapping is stored and the
                    // user stays attached to the profile.
                    if (GlobalUtils.Dialog(ResourceMgr.getResourceString("warn.profile.detached"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK) {
                        return;
                    }
                }
                // The list is stored on the user first and then given, with the user, to the sync
                // config; only after that is the profile flag cleared and the update raised, so
                // listeners reload a configuration that already holds the new mapping.
                DTOFieldInfo[] dtoFieldInfoList = fieldMappingForm.GetDTOFieldInfoList();
                m_selectedPELTERIAUser.DTOFieldInfoList = dtoFieldInfoList;
                
                dbSettings.SyncConfig.setFieldInfoList(m_selectedPELTERIAUser.DTOFieldInfoList, m_selectedPELTERIAUser);
                if (syncProfileSelected) m_selectedPELTERIAUser.UseProfile = false;
                //Will reload user mapping and field properties, so hide the form.
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("FieldMapping"));
            }
            // The modal form is disposed once its result and list have been read.
            fieldMappingForm.Dispose();
        }

        /// <summary>
        /// Same flow as the general field mapping handler, but for opportunity fields: it opens the
        /// opportunity mapping form, which takes no basic-account flag, stores the list in
        /// DTOOpportunityFieldInfoList and raises the update under the "OpportunityFieldMapping"
        /// key.
        /// </summary>
        private void OnChangeOpportunityFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            string dbName = GetDBNameForSelectedUser();
            HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
            bool syncProfileSelected = m_selectedPELTERIAUser.UseProfile; //Need to detach from profile if field mapping is changed.
            DTODBCache dbCache = m_mainController.GetDBCache(dbName);
            // Field information is built the same way as for the general mapping, so both forms
            // read the same cache.
            ProgressForm.DisplayProgressForm("Loading field information. Please wait...", LayoutType.OneLabel, WinUIUtils.getResourceString("msg.fields.loading"), false, "");
            m_mainController.CreateFieldInfoListDataForUser(dbSettings, m_selectedPELTERIAUser.DBUserName, m_selectedPELTERIAUser.DBPassword.getDecryptedText(), dbCache, false,m_selectedPELTERIAUser.AccountTypeName);
            ProgressForm.CloseForm();

            // Re-read after loading so the form edits the grid's current user object.
            m_selectedPELTERIAUser = GetSelectedUser();
            OpportunityFieldMappingForm fieldMappingForm = new OpportunityFieldMappingForm(dbCache, m_selectedPELTERIAUser);
            DialogResult dialogResult = fieldMappingForm.ShowDialog();
            if (dialogResult == DialogResult.OK) {
                // As in the general mapping, a user on a profile must confirm detaching before
                // anything is stored.
                if (syncProfileSelected) {
                    if (GlobalUtils.Dialog(ResourceMgr.getResourceString("warn.profile.detached"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK) {
                        return;
                    }
                }
                // The opportunity list goes to the user and to the sync config before the profile
                // flag is cleared and the update is raised.
                DTOOpportunityFieldInfo[] dtoFieldInfoList = fieldMappingForm.GetDTOOpportunityFieldInfoList();
                m_selectedPELTERIAUser.DTOOpportunityFieldInfoList = dtoFieldInfoList;
                dbSettings.SyncConfig.setOpportunityFieldInfoList(m_selectedPELTERIAUser.DTOOpportunityFieldInfoList, m_selectedPELTERIAUser);
                if (syncProfileSelected) m_selectedPELTERIAUser.UseProfile = false;
                //Will reload user mapping and field properties, so hide the form.
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("OpportunityFieldMapping"));
            }
            // The form is disposed after its result has been read.
            fieldMappingForm.Dispose();
        }
        /// <summary>
        /// OnUserAccounts_CurrentCellChanged ... 
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void OnUserAccounts_CurrentCellChanged(object sender, EventArgs e) {
            // With no current row, all seven detail panels are disabled. With a row, only the
            // account panel is enabled here; the others are switched on by InitMainFormControls or
            // kept off by SetSyncStatusUserDoesNotExist.
            DataRow row = GetCurrentRow();
            if (row == null) {
                xpAccountInfo.Enabled = false;
                xpContactsInfo.Enabled = false;
                xpActivitiesInfo.Enabled = false;
                xpNHistoriesInfo.Enabled = false;
                xpMappingInfo.Enabled = false;
                xpOpportunityInfo.Enabled = false;
                xpOpportunityMappingInfo.Enabled = false;
            }
            else {
                xpAccountInfo.Enabled = true;
                
                // The row index alone is not used: the user object is resolved again and stored in
                // the shared field that the Init methods read.
                m_selectedPELTERIAUser = GetSelectedUser();

                // A row whose user cannot be resolved gets a status cell instead of detail panels.
                if (null == m_selectedPELTERIAUser) {
                    SetSyncStatusUserDoesNotExist();
                }
                else {
                    // The label shows the profile name when SyncProfileID resolves in this
                    // database's settings, else the generic change-profile text.
                    // InitMainFormControls then runs InitUserAccountInfo, which can overwrite it
                    // with "Custom".
                    HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
                    SyncProfile syncProfile = dbSettings.GetSyncProfileByID(m_selectedPELTERIAUser.SyncProfileID);
                    if (syncProfile != null)
                        llblChangeProfile.Text = syncProfile.Name;
                    else
                        llblChangeProfile.Text = WinUIUtils.getResourceString("mainform.changeprofile.label");
                    // Fills every panel for the newly selected user.
                    InitMainFormControls();
                }
            }
        }

        /// <summary>
        /// Finds the grid row for the selected database and user name and does nothing if none
        /// matches. Otherwise it sets SyncStatus to DbDoesNotExist when the row's database has no
        /// cache, else UserDoesNotExist, and disables every detail panel.
        /// </summary>
        private void SetSyncStatusUserDoesNotExist() {
            DataRow row = FilterTableByDBUser(GetDBNameForSelectedUser(), GetSelectedPELTERIAUserName());
            if (null == row) {
                return; //Probably user is not selected.
            }
            // The database name is taken from the matched row itself, and its cache decides which
            // of the two statuses applies.
            string dbName = (string) row["DBName"];
            DTODBCache dbCache = m_mainController.GetDBCache(dbName);
            // The status write is wrapped in BeginEdit and EndEdit so the row applies it as one
            // edit.
            row.BeginEdit();
            if (null == dbCache) {
                row["SyncStatus"] = SyncStatus.DbDoesNotExist;
            }
            else {
                row["SyncStatus"] = SyncStatus.UserDoesNotExist;
            }
            row.EndEdit();
            xpAccountInfo.Enabled = false;
            xpContactsInfo.Enabled = false;
            xpActivitiesInfo.Enabled = false;
            xpNHistoriesInfo.Enabled = false;
            xpOpportunityInfo.Enabled = false;
            xpMappingInfo.Enabled = false;
            xpOpportunityMappingInfo.Enabled = false;
        }

        /// <summary>
        /// OnAEActivitiesInfo_Collapsed ...
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void OnActivitiesInfo_Collapsed(object sender, EventArgs e) {
            // Collapsing also reruns InitActivitiesInfo, which checks IsExpanded and removes the
            // controls that are shown only when the panel is expanded. Without a data source this
            // handler does nothing.
            if (UserAccountsDataSourceExist()) 
                InitActivitiesInfo();
        }

        /// <summary>
        /// OnActivitiesInfo_Expanded ... 
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void OnActivitiesInfo_Expanded(object sender, EventArgs e) {
            // Expanding fills the panel when grid data exists; without it the activities controls
            // are removed.
            if (UserAccountsDataSourceExist()) 
                InitActivitiesInfo();
            else RemoveActivitiesControls();
        }

        /// <summary>
        /// OnNHistoriesInfo_Collapsed ...
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void OnNHistoriesInfo_Collapsed(object sender, EventArgs e) {
            // Collapsing reruns InitNHInfo when grid data exists, otherwise it removes the history
            // controls.
            if (UserAccountsDataSourceExist()) 
                InitNHInfo();
            else RemoveNHistoriesControls();            
        }

        /// <summary>
        /// OnNHistoriesInfo_Expanded ... 
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void OnNHistoriesInfo_Expanded(object sender, EventArgs e) {
            // Expanding fills the history panel only when grid data exists.
            if (UserAccountsDataSourceExist()) 
                InitNHInfo();
        }

        /// <summary>
        /// OnOpportunityInfo_Collapsed ...
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void OnOpportunityInfo_Collapsed(object sender, EventArgs e) {
            // Collapsing reruns InitOpportunityInfo when grid data exists, otherwise it removes
            // the opportunity controls.
            if (UserAccountsDataSourceExist()) 
                InitOpportunityInfo();
            else RemoveOpportunityControls();            
        }

        /// <summary>
        /// OnOpportunityInfo_Expanded ... 
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void OnOpportunityInfo_Expanded(object sender, EventArgs e) {
            // Expanding fills the opportunity panel only when grid data exists.
            if (UserAccountsDataSourceExist()) 
                InitOpportunityInfo();
        }

        /// <summary>
        /// OnUserAccounts_MouseUp ... 
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void OnUserAccounts_MouseUp(object sender, MouseEventArgs e) {
            // A left click on a cell makes that cell current and selects its whole row, so a click
            // anywhere highlights the row. Changing the current cell raises CurrentCellChanged,
            // which refreshes the panels. Clicks on headers or empty space, and other buttons, are
            // left to the grid.
            Point p = new Point(e.X,e.Y);
            DataGrid.HitTestInfo hit = this.dgUserAccounts.HitTest(p);
            if (hit.Type == DataGrid.HitTestType.Cell && e.Button == MouseButtons.Left) {
                dgUserAccounts.CurrentCell = new DataGridCell(hit.Row, hit.Column);
                dgUserAccounts.Select(hit.Row);
            }
        }

        /// <summary>
        /// The user grid is read-only: its Delete key leaves the rows as they are (Mono's DataGrid would remove them).
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // Returning true marks the key as handled, so neither the grid nor the form acts on
            // it. Delete outside the grid, and every other key, go to the base handler.
            if (keyData == Keys.Delete && dgUserAccounts.ContainsFocus) return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }
      
        /// <summary>
        /// OnUserAccountsTable_ItemChanged ... 
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="args"></param> 
        private void OnUserAccountsTable_ItemChanged(object sender, ItemChangedEventArgs args) {
            // Does nothing until a user has been selected.
            if (m_selectedPELTERIAUser != null) {
                //Need to make sure we update user info after a user has finished
                //edit the user. When user edits the name field, no one updates
                //the user object in the datagrid's data table (which is the source  
                // for selected user.
                SetSelectedUser(m_selectedPELTERIAUser);
            }
        }
            
    #endregion Event Handlers
    #region Private Methods


        /// <summary>
        /// Disables all seven panels, then collapses six of them. xpAccountInfo keeps whatever
        /// expansion state it had.
        /// </summary>
        private void DisableXPControls() {
            xpAccountInfo.Enabled = false;
            xpContactsInfo.Enabled = false;
            xpActivitiesInfo.Enabled = false;
            xpNHistoriesInfo.Enabled = false;
            xpOpportunityInfo.Enabled = false;
            xpMappingInfo.Enabled = false;
            xpOpportunityMappingInfo.Enabled = false;
            xpContactsInfo.Collapse();
            xpActivitiesInfo.Collapse();
            xpNHistoriesInfo.Collapse();
            xpOpportunityInfo.Collapse();
            xpMappingInfo.Collapse();
            xpOpportunityMappingInfo.Collapse();
        }
            
        /// <summary>
        /// Replaces any existing table style with a new one whose columns depend on whether
        /// secondary-contact sync is enabled, then rebuilds and binds the table.
        /// </summary>
        private void InitializeUserAccountsDatagrid() {
            log.Info("\tInitializeUserAccountsDatagrid");
            dgUserAccounts.TableStyles.Clear();
            dgUserAccounts.TableStyles.Add(ColumnStyles.MainFormDgStyle.CreateUserAccountsTableStyle(ConfigurationMgr.IsSyncSecondaryContactsEnabled()));
            CreateUsersAccountsDataTable();
            log.Info("\t/InitializeUserAccountsDatagrid");
        }
        
      /// <summary>
      /// hitRow and hitColumn start at -1, an index that no grid cell has, and the new tooltip
      /// shows after a 200 ms delay.
      /// </summary>
      private void InitializeDataGridToolTip() {

         hitRow = -1;
         hitColumn = -1;

         this.dataGridToolTip = new System.Windows.Forms.ToolTip();
         this.dataGridToolTip.InitialDelay = 200;
      }

        private void CreateUsersAccountsDataTable() {
            log.Info("\tCreateUsersAccountsDataTable");

         // The current row and sort are remembered only when a row was current. Otherwise the
         // saved sort stays an empty string and is never applied.
         int currentRowIndex = dgUserAccounts.CurrentRowIndex;
         string currentSortSettings = "";
         
         if (currentRowIndex >= 0) {
                currentSortSettings = m_userAccountsTable.DefaultView.Sort;
            }

            // The same secondary-contacts setting chooses the table columns here as it chose the
            // style in InitializeUserAccountsDatagrid, so style and table agree.
            bool enableSecondaryContacts = ConfigurationMgr.IsSyncSecondaryContactsEnabled();
            // A new table is built from the configured database settings and replaces the old one.
            // Rows and views of the old table no longer feed the grid.
            m_userAccountsTable = ColumnStyles.MainFormDgStyle.CreateUsersAccountsDataTable(m_mainController.ConfigurationManager.DBSettingsList, enableSecondaryContacts);
            // AllowNew set to false keeps the grid from offering an empty row for appending.
            m_userAccountsTable.DefaultView.AllowNew = false;          
            
            // Only the first run sorts by DBUserName. Later rebuilds get their sort back from the
            // saved setting below.
            if (this.m_isFirstTimeRun) {
                this.m_userAccountsTable.DefaultView.Sort = "[DBUserName]"; //must use columns names from the datatable, because if they don not match the view will not be sorted.
            }
            // Binding to the view rather than the table lets the view's sort and AllowNew settings
            // apply in the grid.
            dgUserAccounts.DataSource = m_userAccountsTable.DefaultView;
            dgUserAccounts.Focus();

            // The old sort and row index are put back only when the new view has rows. The
            // selection handler is detached while the index is set, so restoring the old position
            // does not run a full panel refresh, and it is attached again right after. For
            // example, row 3 under "[DBUserName] DESC" returns to row 3 under that sort.
            if (currentRowIndex >= 0 && m_userAccountsTable.DefaultView.Count > 0) {
                m_userAccountsTable.DefaultView.Sort = currentSortSettings;
                this.dgUserAccounts.CurrentCellChanged -= new EventHandler(OnUserAccounts_CurrentCellChanged);
                dgUserAccounts.CurrentRowIndex = currentRowIndex;
                this.dgUserAccounts.CurrentCellChanged += new EventHandler(OnUserAccounts_CurrentCellChanged);                
            }
            
            // If a row is current after binding, the shared selected user is refreshed from it and
            // the row is highlighted.
            if (dgUserAccounts.CurrentRowIndex >= 0 && m_userAccountsTable.DefaultView.Count > 0) {
                m_selectedPELTERIAUser = GetSelectedUser();
                dgUserAccounts.Select(dgUserAccounts.CurrentRowIndex);
            }

            // Each row whose PELTERIA user name resolves to no user is marked: DbDoesNotExist when
            // the row's database has no cache, else UserDoesNotExist. Rows with a resolvable user
            // keep the status the table was built with.
            for (int rowIndex = 0; rowIndex < this.m_userAccountsTable.Rows.Count; rowIndex++) {
                DataRow row = this.m_userAccountsTable.Rows[rowIndex];
                string pelteriaUserName = (string)row["PELTERIAUserName"];
                PELTERIAUser rowUser = GetSelectedUser(pelteriaUserName);

                if (null == rowUser) {
                    string dbName = (string) row["DBName"];
                    DTODBCache dbCache = m_mainController.GetDBCache(dbName);
                    row.BeginEdit();
                    if (null == dbCache) {
                        row["SyncStatus"] = SyncStatus.DbDoesNotExist;    
                    }
                    else {
                        row["SyncStatus"] = SyncStatus.UserDoesNotExist;
                    }
                    row.EndEdit();
                }
            }

            // The currency manager belongs to the new table, so ItemChanged is hooked on each
            // rebuild. Row edits then push the selected user back through SetSelectedUser.
            m_dataTableCurrencyManager = (CurrencyManager) dgUserAccounts.BindingContext[this.m_userAccountsTable];
            m_dataTableCurrencyManager.ItemChanged += new ItemChangedEventHandler(OnUserAccountsTable_ItemChanged);
            log.Info("\t/CreateUsersAccountsDataTable");
        }

        /// <summary>
        /// Optionally moves to the first row, then calls the selection handler directly with null
        /// arguments to refresh the panels. Any exception from either step is swallowed.
        /// </summary>
        private void ResetDataGrid(bool selectFirstRow) {
            try {
                if (selectFirstRow) dgUserAccounts.CurrentRowIndex = 0;
                OnUserAccounts_CurrentCellChanged(null, null);
            }
            catch {}
        }

        private void InitMainFormControls() {
            log.Info("\tInitMainFormControls");
            //Reset settings based on the class variables. They could be
            //modified in other dialogs, if the user chose to cancel, we need to
            //undo the changes.
            if (!m_hasFormBeenOpened) {
                // UI settings are restored only on the first call, and the flag keeps later calls
                // from restoring them again.
                RestoreUISettings();
                this.m_hasFormBeenOpened = true;
            }

            // Without a selected user, the labels show the not-set text and the panels are
            // disabled and collapsed. The closing log line is written only on the selected path.
            if (!IsUserSelected()) {
                ClearUserAccountInfo();
                DisableXPControls();
            }
            else {
                // A pending reload request causes one table rebuild, and the flag is cleared so
                // the next call does not rebuild again.
                if (m_isReloadGrid) {
                    CreateUsersAccountsDataTable();
                    m_isReloadGrid = false;
                }
                //Do not enable controls if there are no users
                if (m_mainController.ConfigurationManager.DBSettingsList == null ||
                    m_mainController.ConfigurationManager.DBSettingsList.Length == 0) {
                    //can't enable controls XPelements will not collapse
                    DisableXPControls();
                }
                else {
                    // The panels are enabled before the Init methods run, because those methods
                    // check the panels' expansion state and add or remove controls inside them.
                    xpAccountInfo.Enabled  = true;
                    xpContactsInfo.Enabled = true;
                    xpActivitiesInfo.Enabled = true;
                    xpNHistoriesInfo.Enabled = true;
                    xpMappingInfo.Enabled = true;
                    xpOpportunityInfo.Enabled = true;
                    xpOpportunityMappingInfo.Enabled = true;
                    InitUserAccountInfo();
                    InitContactsInfo();
                    InitActivitiesInfo();
                    InitNHInfo();
                    InitMappingInfo();
                    InitOpportunityInfo();
                    InitOpportunityMappingInfo();
                }
                // These three panels have controls added or removed at run time, so they are
                // repainted after the Init calls.
                xpActivitiesInfo.Refresh();
                xpNHistoriesInfo.Refresh();
                xpOpportunityInfo.Refresh();

                SetUpgradeBar();
                log.Info("\t/InitMainFormControls");
            }
        }

        private void ClearUserAccountInfo() {
            llblPELTERIAUserInfo.Text = WinUIUtils.getResourceString("text.notset");
            llblDBUserInfo.Text = WinUIUtils.getResourceString("text.notset");
        }
        
        /// <summary>
        /// Fills the account labels from the selected user. When the user is on a profile that no
        /// longer resolves by SyncProfileID, UseProfile is switched off on the user object, the
        /// label falls back to "Custom" and the account type comes from the user instead of the
        /// profile. Any exception is shown in a message and logged.
        /// </summary>
        private void InitUserAccountInfo() {
            log.Debug("InitUserAccountInfo");
            try {
                m_selectedPELTERIAUser = GetSelectedUser();
                if (null == m_selectedPELTERIAUser) return;                
                llblPELTERIAUserInfo.Text = m_selectedPELTERIAUser.PELTERIAUserName;
                llblDBUserInfo.Text = m_selectedPELTERIAUser.DBUserName;
                // The profile link is enabled only for users on a profile. It is set before the
                // lookup below, so it follows the flag as it was on entry.
                llblChangeProfile.Enabled = m_selectedPELTERIAUser.UseProfile;

                if (m_selectedPELTERIAUser.UseProfile) {
                    HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
                    // With a profile, the account type shown is the profile's, because a profile
                    // user takes its account type from the profile.
                    SyncProfile syncProfile = dbSettings.GetSyncProfileByID(m_selectedPELTERIAUser.SyncProfileID);
                    if (syncProfile != null) {
                        llblChangeProfile.Text = syncProfile.Name;
                        InitAccountTypeNameText(syncProfile);
                    }
                    else {
                        m_selectedPELTERIAUser.UseProfile = false;
                        llblChangeProfile.Text = "Custom";
                        InitAccountTypeNameText(m_selectedPELTERIAUser);
                    }
                }
                else {
                    llblChangeProfile.Text = "Custom";
                    InitAccountTypeNameText(m_selectedPELTERIAUser);
                }
            }
            catch (Exception ex) {
                GlobalUtils.Message(ex.Message);
                log.Error(ex.Message, ex);
            }
            log.Debug("InitUserAccountInfo");
        }


        /// <summary>
        /// Maps the account type of a user or a profile (both pass in as ISyncFilter) to its
        /// display label by testing each known AccountTypeName in turn. A value that matches none
        /// of them shows the Android label.
        /// </summary>
        private void InitAccountTypeNameText(MelneBex.PELTERIA.DomainModel.ISyncFilter syncFilter) {

            if (syncFilter.AccountTypeName.Equals(AccountTypeName.BlackBerryEntry))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.bb.entry");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.BlackBerryBasic))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.bb.basic");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.WindowsMobileEntry))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.wm.entry");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.WindowsMobileBasic))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.wm.basic");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.WindowsMobilePro))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.wm.pro");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.iPhoneEntry))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.iPhone.entry");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.iPhoneBasic))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.iPhone.basic");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.iPhonePro))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.iPhone.pro");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.Android))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.android");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.AndroidBasic))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.android.basic");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.iPad))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.iPad");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.iPadBasic))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.iPad.basic");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.PlayBook))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.playbook");
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.BlackBerryQNX))
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.bb.qnx");
            else
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.android");
        }


        /// <summary>
        /// InitContactsInfo ... 
        /// </summary>
        private void InitContactsInfo() {
            // The new-contact group box is cleared first and then filled by the group lookups, or
            // with "-Auto-Sync-PELTERIA-" followed by the user's full name. For example, a user
            // named Field User with no group GUID gets "-Auto-Sync-PELTERIA-Field User".
            log.Debug("InitContactsInfo");
            m_selectedPELTERIAUser = GetSelectedUser();
            tbNewContactGroup.Text = "";
            if (null == m_selectedPELTERIAUser) {
                SetSyncStatusUserDoesNotExist();
            }
            else {
                // When all contacts sync, the group list is disabled and emptied, the label is set
                // to bold, and only the new-contact group is resolved from its GUID in the
                // database cache.
                if (m_selectedPELTERIAUser.SyncAllContacts) {
                    tbGroups.Enabled = false;
                    lblGroups.Text = WinUIUtils.getResourceString("sync.allcontacts");

                    // Building the font from the current one keeps its family and size and adds
                    // the bold style.
                    lblGroups.Font = new Font(lblGroups.Font, lblGroups.Font.Style
                                              | FontStyle.Bold);
                    DTODBCache dbCache = m_mainController.GetDBCache(GetDBNameForSelectedUser());

                    // Searches the cache's group tree, subgroups included, and writes the matching
                    // name into the new-contact box.
                    GetGroupNameFromGuid(m_selectedPELTERIAUser.GroupForNewContactsGUID, dbCache.GroupList);
                    if (!IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) || IsPELTERIAUserAccountNative(m_selectedPELTERIAUser)
                        && m_selectedPELTERIAUser.UseProfile) {
                        // An empty GroupForNewContactsGUID means no group was chosen, so the
                        // auto-sync name is shown.
                        if (m_selectedPELTERIAUser.GroupForNewContactsGUID.Equals(""))
                            tbNewContactGroup.Text = "-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName;
                    }
                    else {
                        if (m_selectedPELTERIAUser.GroupForNewContactsGUID.Equals(""))
                            tbNewContactGroup.Text = "-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName;
                    }

                    tbGroups.Text = "";
                }
                else {
                    // Otherwise only chosen groups sync: the list is enabled, the label is set
                    // back to regular, and the names of the GUIDs in GroupsToSyncGUIDs are
                    // collected from the cache tree.
                    tbGroups.Enabled = true;
                    lblGroups.Text = WinUIUtils.getResourceString("mainform.groups.selected.label");
                    lblGroups.Font = new Font(lblGroups.Font, lblGroups.Font.Style
                                              | FontStyle.Regular);
                    string dbName = GetDBNameForSelectedUser();

                    if (null == dbName) return; //SCR[8185.] SyncAllContacts is not set to 0 if no user is selected - cause is: Group was not selected because no user was selected. Code block was not entered.

                    DTODBCache dbCache = m_mainController.GetDBCache(dbName);
                    ArrayList namesList = new ArrayList();
                    /*Get the names of the corresponding groups */
                    GetGroupNamesFromGuids(m_selectedPELTERIAUser.GroupsToSyncGUIDs, dbCache.GroupList,namesList);
                    // The condition reduces to this: the account is not native, or it is native on
                    // a profile with no names found, or some GUIDs did not resolve to a name; and
                    // the auto-sync name is not already listed. For example, 3 GUIDs with only 2
                    // names found adds the auto-sync name as a third line.
                    if ((!(IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) && (!IsPELTERIAUserAccountNative(m_selectedPELTERIAUser)
                         || !m_selectedPELTERIAUser.UseProfile || namesList.Count != 0)) || (namesList.Count !=
                        m_selectedPELTERIAUser.GroupsToSyncGUIDs.Length)) && (!namesList.Contains("-Auto-Sync-PELTERIA-"
                                                                                         + m_selectedPELTERIAUser.FullName)))
                        namesList.Add("-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName);

                    // Each name goes on its own CRLF-terminated line, so the box shows one group
                    // per line.
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < namesList.Count; i++) {
                        sb.Append(namesList[i] + "\r\n");
                    }
                    tbGroups.Text = sb.ToString();
                    sb = null;

                    // The condition reduces to this: the account is not native, or it is on a
                    // profile, or exactly one name is listed; and no new-contact group was set by
                    // the lookup. For example, a native user without a profile, with two names and
                    // no matched new-contact group, leaves the box empty.
                    if  ((!(IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) && (!IsPELTERIAUserAccountNative(m_selectedPELTERIAUser)
                        || !m_selectedPELTERIAUser.UseProfile)) || namesList.Count == 1) && (tbNewContactGroup.Text.Equals("")))
                            tbNewContactGroup.Text = "-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName;
                }

                log.Debug("/InitContactsInfo");
            }
        } 

        /// <summary>
        /// Walks the group tree depth first and adds the name of every group whose non-empty id is
        /// in guids, recursing into each SubGroupList. A match that is also the user's new-contact
        /// GUID sets the new-contact box. The closing auto-sync check runs at every recursion
        /// level.
        /// </summary>
        private void GetGroupNamesFromGuids(string[] guids, PELTERIAGroup[] groups, ArrayList namesList) {

            foreach (PELTERIAGroup group in groups) {
                if (group != null) {                
                    if (IsGroupInGuidsList(group.id, guids) && (group.id != "")) {                    
                        namesList.Add(group.Name);
                        if (group.id == m_selectedPELTERIAUser.GroupForNewContactsGUID) tbNewContactGroup.Text = group.Name;
                    }
                    if (group.SubGroupList != null)
                        GetGroupNamesFromGuids(guids,(PELTERIAGroup[]) group.SubGroupList.ToArray(typeof(PELTERIAGroup)), namesList);
                }
            }
            // For accounts that are not native, or that are on a profile, an empty new-contact
            // GUID or one equal to the bare auto-sync prefix shows the auto-sync name with the
            // user's full name.
            if ((!IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) || IsPELTERIAUserAccountNative(m_selectedPELTERIAUser)
                && m_selectedPELTERIAUser.UseProfile ))
                if (m_selectedPELTERIAUser.GroupForNewContactsGUID.Equals("") || m_selectedPELTERIAUser.GroupForNewContactsGUID.Equals("-Auto-Sync-PELTERIA-"))
                    tbNewContactGroup.Text = "-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName;
        }

        /// <summary>
        /// Searches depth first for a group whose id equals guid and shows its name in the
        /// new-contact box. A null array returns at once. The break stops only the current level,
        /// so outer levels keep looping after a match found in a subgroup.
        /// </summary>
        private void GetGroupNameFromGuid(string guid, PELTERIAGroup[] groups) {
            if (groups == null) return;
            foreach (PELTERIAGroup group in groups) {
                if (group != null) {
                    if ((group.id).Equals(guid)) {
                        tbNewContactGroup.Text = group.Name;
                        break;
                    }
                    if (group.SubGroupList != null)
                        GetGroupNameFromGuid(guid,(PELTERIAGroup[]) group.SubGroupList.ToArray(typeof(PELTERIAGroup)));
                }
            }
        }


        /// <summary>
        /// Copies guidList into an ArrayList and uses Contains, which compares strings with Equals,
        /// so matching is exact and case-sensitive. A null list gives false.
        /// </summary>
        private bool IsGroupInGuidsList(string guid,string[] guidList) {
            if (guidList == null) return false;
            else {
                ArrayList stringArray = new ArrayList();
                foreach (string id in guidList) {
                    stringArray.Add(id);
                }
                if (stringArray.Contains(guid)) return true;
            }
            return false;
        }

        /// <summary>
        /// InitActivitiesInfo ... 
        /// </summary>
        private void InitActivitiesInfo() {
            // The activities controls are added and filled only when syncing is on and the panel
            // is expanded; when the panel is collapsed, just the type list is removed. With
            // syncing off, the controls are removed and the disabled message is shown while the
            // panel is expanded.
            log.Debug("InitActivitiesInfo");
            m_selectedPELTERIAUser = GetSelectedUser();

            if (null == m_selectedPELTERIAUser) {
                SetSyncStatusUserDoesNotExist();
            }
            else {
                if (m_selectedPELTERIAUser.SyncActivities) {
                    if (xpActivitiesInfo.IsExpanded) {
                        AddActivitiesControls();
                        FillScheduledTextBox();
                        FillStartingTextBox();
                        FillEndingTextBox();
                        FillActivityTypesTextBox();
                    }
                    else {
                        xpActivitiesInfo.Controls.Remove(tbActivityTypes);
                    }
                }
                else {
                    RemoveActivitiesControls();
                    if (xpActivitiesInfo.IsExpanded) {
                        lblSyncing.Visible = true;
                        lblSyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                    }
                    else {
                        xpActivitiesInfo.Controls.Remove(lblSyncing);
                    }
                }
                // AE Entry does not support releated Activities yet. Entry account type must
                // have SyncActivities set to false by default
                if (IsPELTERIAUserAccountEntry(m_selectedPELTERIAUser)) {
                    // Setting SyncActivities to false changes the user object itself, so later
                    // refreshes take the syncing-off branch above. Here the message depends on the
                    // account panel's expansion, and the change link and label are disabled.
                    m_selectedPELTERIAUser.SyncActivities = false;
                    if (xpAccountInfo.IsExpanded) {
                        lblSyncing.Visible = true;
                        lblSyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                    }
                    RemoveActivitiesControls();
                    llblActivitiesChange.Enabled = false;
                    lblSyncing.Enabled = false;
                }
                else {
                    // Other account types get the change link and label back, undoing an earlier
                    // pass for an Entry user.
                    llblActivitiesChange.Enabled = true;
                    lblSyncing.Enabled = true;
                }

                log.Debug("/InitActivitiesInfo");
            }
        }

        /// <summary>
        /// FillScheduledTextBox ... 
        /// </summary>
        private void FillScheduledTextBox() {
            // Shows the Data text of the entry whose EnumValue equals the user's SyncActivitiesFor
            // cast to int. The loop runs to the end, so the last match wins; with no match the box
            // keeps its previous text.
            ArrayList scheduledDataSource = ResourceUtils.createScheduledForList();
            int schedFor = (int) m_selectedPELTERIAUser.SyncActivitiesFor;



            for (int i = 0; i < scheduledDataSource.Count; i++) {
                if (((EnumeratedDataSource) scheduledDataSource[i]).EnumValue.Equals(schedFor)) tbScheduled.Text = ((EnumeratedDataSource) scheduledDataSource[i]).Data;;
            }
        }

        /// <summary>
        /// FillStartingTextBox ... 
        /// </summary>
        private void FillStartingTextBox() {
            // Same lookup as FillScheduledTextBox, over the activity-starting list and
            // SyncActivitiesStarting.
            ArrayList startingDataSource = ResourceUtils.createActivityStartingList();
            int actStarting = (int) m_selectedPELTERIAUser.SyncActivitiesStarting;
            for (int i = 0; i < startingDataSource.Count; i++) {
                if (((EnumeratedDataSource) startingDataSource[i]).EnumValue.Equals(actStarting)) {
                    tbStarting.Text = ((EnumeratedDataSource) startingDataSource[i]).Data;
                }
            }
        }

        /// <summary>
        /// FillEndingTextBox ... 
        /// </summary>
        private void FillEndingTextBox() {
            // Same lookup again, over the activity-ending list and SyncActivitiesEnding.
            ArrayList endingDataSource = ResourceUtils.createActivityEndingList();
            int actEnding = (int) m_selectedPELTERIAUser.SyncActivitiesEnding;
            for (int i = 0; i < endingDataSource.Count; i++) {
                if (((EnumeratedDataSource) endingDataSource[i]).EnumValue.Equals(actEnding)) {
                    tbEnding.Text = ((EnumeratedDataSource) endingDataSource[i]).Data;
                }
            }
        }

        /// <summary>
        /// FillActivityTypesTextBox ... 
        /// </summary>
        private void FillActivityTypesTextBox() {
            // A stored list of types is shown one per line. With none stored and syncing on, the
            // cache's default types are saved on the user first, so later calls take this branch.
            // With syncing off, the box is left unchanged.
            if (m_selectedPELTERIAUser.ActivityTypesToSync != null) {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < m_selectedPELTERIAUser.ActivityTypesToSync.Length; i++) {
                    sb.Append(m_selectedPELTERIAUser.ActivityTypesToSync[i] + "\r\n");
                }
                tbActivityTypes.Text = sb.ToString();
                sb = null;
            }
            else {
                if (m_selectedPELTERIAUser.SyncActivities) {
                    string dbName = GetDBNameForSelectedUser();

                    if (null == dbName) return; //Selecting syncing activities does not necessarily mean that user is selected

                    DTODBCache dbCache = m_mainController.GetDBCache(dbName);
                    // The defaults are written to the user object as well as displayed, so they
                    // become the user's list.
                    m_selectedPELTERIAUser.ActivityTypesToSync =
                    GetDefaultActivityTypes(dbCache.ActivityTypeList);
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < m_selectedPELTERIAUser.ActivityTypesToSync.Length; i++) {
                        sb.Append(m_selectedPELTERIAUser.ActivityTypesToSync[i] + "\r\n");
                    }
                    tbActivityTypes.Text = sb.ToString();
                    sb = null;
                }
            }
        }

        /// <summary>
        /// Keeps the non-null types for which IsDefaultType returns true when given their own id. A
        /// null input gives an empty array, never null.
        /// </summary>
        private PELTERIAActivityType[] GetDefaultActivityTypes(PELTERIAActivityType[] pelteriaActivityTypes) {
            ArrayList defaultActivityTypes = new ArrayList();
            if (pelteriaActivityTypes != null) {
                foreach (PELTERIAActivityType pelteriaActivityType in pelteriaActivityTypes) {
                    if (pelteriaActivityType != null) {
                        if (pelteriaActivityType.IsDefaultType(pelteriaActivityType.id))
                            defaultActivityTypes.Add(pelteriaActivityType);
                    }
               }
            }

            return (PELTERIAActivityType[]) defaultActivityTypes.ToArray(typeof(PELTERIAActivityType));
        }


        /// <summary>
        /// Copies every non-null process into a new array. Null entries are dropped, and a null
        /// input gives an empty array.
        /// </summary>
        private PELTERIAProcess[] GetDefaultProcesses(PELTERIAProcess[] pelteriaProcesses) {
            ArrayList defaultProcesstypes = new ArrayList();
            if (pelteriaProcesses != null) {
                foreach (PELTERIAProcess pelteriaProcess in pelteriaProcesses) {
                    if (pelteriaProcess != null) {
                            defaultProcesstypes.Add(pelteriaProcess);
                    }
                }
            }

            return (PELTERIAProcess[])defaultProcesstypes.ToArray(typeof(PELTERIAProcess));
        }



    #endregion Private Methods
    }
}
