/*
 * Runs the main window's menu and toolbar commands, decides when each command is enabled, and
 * saves and restores the window layout in the current user's registry. Most handlers open a dialog
 * or wizard. On success they write the changed database settings back to the configuration manager
 * as a full array, then call OnConfigurationUpdated on the main controller with a tag that names
 * the change. The UpdateCommand methods set each command's Enabled flag from the controller's
 * dirty, sync and connection state, a SyncInProcess registry value, and the grid selection. Sync
 * commands go through SendSyncRequest, which marks a sync as running and passes the request to the
 * controller by tag. SaveUISettings writes the registry value names that RestoreSizeMainForm and
 * RestoreUISettings read, so the writer and readers must change together.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;

using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.ConnectionManagement;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.WinUI.Wizard;
using MelneBex.CommandManagement;
using MelneBex.Logging;
using DataTable = System.Data.DataTable;
using DataColumn = System.Data.DataColumn;
using ConnectionState = MelneBex.PELTERIA.Shared.ConnectionManagement.ConnectionState;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    public partial class MainForm : BaseForm
    {
        #region Command Events Handlers

		/// <summary>
		/// The about box is modal, so Dispose runs only after the user closes it.
		/// </summary>
		private void OnCommandAbout(Command cmd)
		{
			AboutForm aboutDlg = new AboutForm();
			aboutDlg.ShowDialog();
			aboutDlg.Dispose();
			return ;
		}
        /// <summary>
        /// Opens a fixed web address with Process.Start, which hands it to the system's default
        /// handler.
        /// </summary>
        private void OnCommandKnowledgeBase(Command cmd)
        {
            System.Diagnostics.Process.Start("http://www.mobilesync.example/faqs.php");
            return;
        }

        private void OnCommandRestartService(Command cmd)
        {
            log.Info("OnCommandRestartService");

			// The service restarts only on Yes. The wait cursor covers just the RestartSyncService
			// call and is set back to the default once that call returns.
			DialogResult dlgResult = GlobalUtils.Dialog(WinUIUtils.getResourceString("msg.restart.service"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (dlgResult == DialogResult.Yes)
			{
				Cursor.Current = Cursors.WaitCursor;
                RestartSyncService();
				Cursor.Current = Cursors.Default;
			}

            log.Info("/OnCommandRestartService");
        }

        private void OnCommandChangeDBAdminLogin(Command cmd)
        {
            DTODBWizardData dbData = new DTODBWizardData();
            // A null result means the wizard was cancelled, and the configuration is left
            // unchanged.
            HHCDBSettings dbSettings = WizardHelper.RunDatabaseWizardAsDialog(dbData, 3, m_mainController);
            if (dbSettings != null)
            {
                ArrayList dbSettingsList = m_mainController.GetDBSettings();

                // Every configured entry whose DatabaseFileName equals the wizard's gets the new
                // admin name and password. If two entries point at the same file, both are
                // updated.
                for (int i = 0; i < dbSettingsList.Count; i++)
                {
                    HHCDBSettings tmp = (HHCDBSettings)dbSettingsList[i];
                    if (tmp.DatabaseFileName.Equals(dbSettings.DatabaseFileName))
                    {
                        tmp.AdminUserName = dbSettings.AdminUserName;
                        tmp.AdminPassword = dbSettings.AdminPassword;
                    }
                }
                // The whole list goes back as a typed array, because the configuration manager
                // stores the set as an array rather than the ArrayList.
                m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

                // The selected user is read again before the change is announced, so later code
                // works with the current grid row.
                m_selectedPELTERIAUser = GetSelectedUser();
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("DBUserInfoChanged"));
            }
        }

		private void OnCommandQuickHelp(Command cmd)
		{
            System.Diagnostics.Process.Start("http://mobilesync.example/resource.php?consoledocumentation");
            return;
        }
        
		private void OnCommandExit(Command cmd)
		{
			Close();
		}

        private void OnCommandAddUser(Command cmd)
        {
            log.Info("OnCommandAddUser");
            DTOUserWizardData wizardData = new DTOUserWizardData();
            ArrayList dbSettingsList = m_mainController.GetDBSettings();

            // If the wizard returns null, the method returns before anything is written, so a
            // cancelled wizard leaves the configuration untouched.
            HHCDBSettings dbSettings = WizardHelper.RunUserWizard(wizardData, m_mainController);
            if (dbSettings == null)
                return;

            // Contains compares with Equals. If the wizard returned settings already in the list,
            // they are not added a second time. New settings are appended.
            if (!dbSettingsList.Contains(dbSettings))
                dbSettingsList.Add(dbSettings);

            m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));
            
            // The user table and the controls are rebuilt before the change is announced, so the
            // grid already shows the new user when listeners react to the "adduser" tag.
            CreateUsersAccountsDataTable();
            InitMainFormControls();

            m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("adduser"));

            log.Info("/OnCommandAddUser");
        }


        private void OnCommandDeleteUser(Command cmd)
		{
            log.Info("OnCommandDeleteUser");

			PELTERIAUser user = GetSelectedUser();
			// With no selected row the generic delete message is used. Otherwise the per-user
			// format is filled in with the user's name.
			string msg = WinUIUtils.getResourceString("msg.delete.selected.user");
			string msgFormat = WinUIUtils.getResourceString("msg.delete.user");
			if (user != null)
				msg = string.Format(msgFormat, user.PELTERIAUserName);
			
			DialogResult dlgResult = GlobalUtils.Dialog(msg, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (dlgResult == DialogResult.Yes)
			{
                DeleteSelectedUser();
                
                // The change is announced with the command's own Tag. The controls are
                // re-initialised afterwards so the deleted row disappears.
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));

                InitMainFormControls();
			}

            log.Info("/OnCommandDeleteUser");
        }

        private void OnCommandAddMultipleUsers(Command cmd)
        {
            log.Info("OnCommandAddMultipleUsers");
            DTOMultipleUsersWizardData wizardData = new DTOMultipleUsersWizardData();
            ArrayList dbSettingsList = m_mainController.GetDBSettings();

            // Works like OnCommandAddUser but runs the multiple-users wizard. It announces the
            // result with the same "adduser" tag.
            HHCDBSettings dbSettings = WizardHelper.RunMultipleUsersWizard(wizardData, m_mainController);
            if (dbSettings == null)
                return;

            if (!dbSettingsList.Contains(dbSettings))
                dbSettingsList.Add(dbSettings);

            m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

            CreateUsersAccountsDataTable();
            InitMainFormControls();

            m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("adduser"));

            log.Info("/OnCommandAddMultipleUsers");
        }

        private void OnCommandManageDatabases(Command cmd)
        {
            SelectDatabaseForm selectDatabaseForm = new SelectDatabaseForm(m_mainController);
            DialogResult dlgResult = selectDatabaseForm.ShowDialog();
            // The change is announced only when the dialog returns OK. The form is disposed either
            // way.
            if (dlgResult == DialogResult.OK)
            {
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
            }
            selectDatabaseForm.Dispose();
        }

        private void OnCommandManageProfiles(Command cmd)
        {
            ProfileEditorForm profileEditorForm = new ProfileEditorForm(m_mainController);
            // As with database management, only OK counts as a change. Any other result just
            // disposes the editor.
            DialogResult dlgResult = profileEditorForm.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
            }
            profileEditorForm.Dispose();            
        }

        private void OnCommandSyncDataInfo(Command cmd)
        {
            SyncDataInfo();
        }

        private void OnCommandConfigureAutoSyncing(Command cmd)
        {
            log.Info("OnCommandConfigureAutoSyncing");
            // The maintenance form receives the command's Tag and the current settings array. The
            // same Tag is used as the change name if the form returns OK.
            MaintenanceForm maintenanceForm = new MaintenanceForm(cmd.Tag, m_mainController.ConfigurationManager.DBSettingsList);

            if (maintenanceForm.ShowDialog() == DialogResult.OK)
            {
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
            }
            maintenanceForm.Dispose();
            log.Info("/OnCommandConfigureAutoSyncing");
        }

        private void OnCommandCustomizeSyncSchedule(Command cmd)
        {
            log.Info("OnCommandCustomizeSyncSchedule");
            // This cast requires AppSettings to be a PELTERIAAppSettingsMUP at run time; any other
            // type makes it throw InvalidCastException.
            PELTERIAAppSettingsMUP settings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
            
            SchedulingForm syncSchedulingForm = new SchedulingForm(settings);
            if (syncSchedulingForm.ShowDialog() == DialogResult.OK)
            {
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
            }
            syncSchedulingForm.Dispose();
            log.Info("/OnCommandCustomizeSyncSchedule");
        }

        private void OnCommandImportData(Command cmd)
        {
            // For each configured database, loads the controller's cache of its current database.
            // Each configured user then copies six sync-related properties from the cached user
            // with the same DBUserName.
            for (int dbIndex = 0; dbIndex < m_mainController.ConfigurationManager.DBSettingsList.Length; dbIndex++)
            {
                DTODBCache dbCache = m_mainController.GetDBCache(m_mainController.ConfigurationManager.DBSettingsList[dbIndex].CurrentDatabase);

                for (int userIndex = 0; userIndex < m_mainController.ConfigurationManager.DBSettingsList[dbIndex].UserList.Length; userIndex++)
                {
                    PELTERIAUser user = m_mainController.ConfigurationManager.DBSettingsList[dbIndex].UserList[userIndex];
                    PELTERIAUser dbUser = null;
                    // The search compares names in upper case and does not stop at the first hit,
                    // so the last matching cache entry wins. For example, a configured "jsmith"
                    // matches a cached "JSMITH".
                    for (int i = 0; i < dbCache.UserList.Length; i++)
                    {
                        if (dbCache.UserList[i].DBUserName.ToUpper().Equals(user.DBUserName.ToUpper()))
                            dbUser = dbCache.UserList[i];
                    }

                    // Configured users with no match in the cache keep their settings as they are.
                    if (dbUser == null)
                        continue;

                    user.FieldInfoList = dbUser.FieldInfoList;
                    user.ActivityTypesToSync = dbUser.ActivityTypesToSync;
                    user.DTOFieldInfoList = dbUser.DTOFieldInfoList;
                    user.NHTypesToSync = dbUser.NHTypesToSync;
                    user.GroupForNewContactsGUID = dbUser.GroupForNewContactsGUID;
                    user.GroupsToSyncGUIDs = dbUser.GroupsToSyncGUIDs;
                }
            }
            // Everything copied above is persisted in one call after both loops finish.
            m_mainController.ConfigurationManager.SaveConfigurationFromUI(false);
        }

        private void OnCommandUserStatistics(Command cmd)
        {
            DisplayUserStatistics();
        }

        private void OnCommandCreateProfile(Command cmd)
        {
            log.Info("OnCommandCreateProfile");

            // The selection is read fresh each time. With no user selected, only a warning is
            // shown and no profile editor opens.
            m_selectedPELTERIAUser = GetSelectedUser();

            if (m_selectedPELTERIAUser == null)
            {
                GlobalUtils.Message(WinUIUtils.getResourceString("warn.actuser.doesnot.exist"));
            }
            else
            {
                DialogResult dlgResult = GlobalUtils.Dialog(WinUIUtils.getResourceString("msg.mainform.createprofile"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (dlgResult == DialogResult.OK)
                {
                    HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
                    // The editor is opened for the selected user, on the current database of the
                    // settings entry that contains that user.
                    ProfileEditorForm profileEditorForm = new ProfileEditorForm(m_mainController, m_selectedPELTERIAUser, dbSettings.CurrentDatabase);
                    if (profileEditorForm.ShowDialog() == DialogResult.OK)
                    {
                        m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ChangeProfile"));

                        // If the user's profile is found by ID, the profile is flagged as having a
                        // changed scope. So is every user in the same settings entry who has
                        // UseProfile set with that same profile id. The link label then shows the
                        // profile's name.
                        SyncProfile profile = dbSettings.GetSyncProfileByID(m_selectedPELTERIAUser.SyncProfileID);
                        if (profile != null)
                        {
                            profile.IsSyncingScopeChanged = true;

                            for (int i = 0; i < dbSettings.UserList.Length; i++)
                            {
                                if (dbSettings.UserList[i].UseProfile &&
                                    dbSettings.UserList[i].SyncProfileID.Equals(profile.id))
                                    dbSettings.UserList[i].IsSyncingScopeChanged = true;
                            }

                            llblChangeProfile.Text = profile.Name;
                        }

                        InitMainFormControls();
                    }
                    profileEditorForm.Dispose();
                }

                log.Info("/OnCommandCreateProfile");
            }
        }

        private void OnCommandResetPassword(Command cmd)
        {
            log.Info("OnCommandResetPassword");
            // Like profile creation, this works only on the currently selected user and just warns
            // when there is none.
            m_selectedPELTERIAUser = GetSelectedUser();

            if (m_selectedPELTERIAUser == null)
            {
                GlobalUtils.Message(WinUIUtils.getResourceString("warn.actuser.doesnot.exist"));
            }
            else
            {
                HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();

                bool userAccountStatus = false;
                PELTERIAHttpManager httpManager = new PELTERIAHttpManager();
                DTOAccountStatusResponse response = new DTOAccountStatusResponse();
                try
                {
                    // Asks the server for the account's status, sending the decrypted password. If
                    // the call throws, the error is logged and userAccountStatus stays false.
                    response = httpManager.AccountStatusRequest(m_mainController.ConfigurationManager.AppSettings.PELTERIAServer, m_selectedPELTERIAUser.PELTERIAUserName, m_selectedPELTERIAUser.PELTERIAPassword.getDecryptedText());
                    if (response != null)
                    {
                        userAccountStatus = response.IsMobileDisabled;
                    }
                }
                catch (Exception err)
                {
                    log.Error("Error - testInternetConnection AccountStatusResponse error: " + err.Message, err);
                }

                // When the server reports mobile use disabled, the reset dialog opens directly.
                // Otherwise the account is treated as active, which includes a failed status
                // query, and a Yes/No confirmation comes first.
                if (userAccountStatus)
                {
                    ResetPasswordForm resetPasswordForm =
                        new ResetPasswordForm(m_mainController, m_selectedPELTERIAUser);

                    if (resetPasswordForm.ShowDialog() == DialogResult.OK)
                    {
                        // The typed password replaces the user's password as a new Password object
                        // before the "ResetPassword" change is announced.
                        m_selectedPELTERIAUser.PELTERIAPassword = new Password(resetPasswordForm.NewUserPassword);

                        m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ResetPassword"));
                        InitMainFormControls();
                    }
                    resetPasswordForm.Dispose();
                }
                else
                {
                    DialogResult dlgResult = GlobalUtils.Dialog("This account is active and resetting the password will prevent the end user from using the mobile app. Are you sure you want to reset the password for account " + m_selectedPELTERIAUser.PELTERIAUserName + "?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (dlgResult == DialogResult.Yes)
                    {
                        ResetPasswordForm resetPasswordForm =
                            new ResetPasswordForm(m_mainController, m_selectedPELTERIAUser);

                        if (resetPasswordForm.ShowDialog() == DialogResult.OK)
                        {
                            m_selectedPELTERIAUser.PELTERIAPassword = new Password(resetPasswordForm.NewUserPassword);

                            m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ResetPassword"));
                            InitMainFormControls();
                        }
                        resetPasswordForm.Dispose();
                    }
                }

                log.Info("/OnCommandResetPassword");
            }
        }

        #endregion

        #region UpdateCommands

        private void UpdateCommandSave(Command cmd)
		{
			// Save is enabled only while the controller reports unsaved data.
			cmd.Enabled = m_mainController.IsDataDirty;
        }
        
		private void UpdateCommandSaveAsProfile(Command cmd)
		{
			// Enabled whenever UserAccountsDataSourceExist reports a user data source, with or
			// without a selected row.
			cmd.Enabled = UserAccountsDataSourceExist();
        }
        
		private void UpdateCommandSendAll(Command cmd)
		{
			// Send-all, send-all-activities, erase and sync-now share EnableSyncingCommands, so
			// they are always enabled and disabled together.
			cmd.Enabled = EnableSyncingCommands();
        }
        
		private void UpdateCommandSendAllActivities(Command cmd)
		{
			cmd.Enabled = EnableSyncingCommands();
        }
        
		private void UpdateCommandEraseData(Command cmd)
		{
			cmd.Enabled = EnableSyncingCommands();
        }
        
		private void UpdateCommandSyncNow(Command cmd)
		{
			cmd.Enabled = EnableSyncingCommands();
        }

        private void UpdateCommandRestartService(Command cmd)
        {
        }

        private void UpdateCommandUserSyncNow(Command cmd)
        {
            // The registry value counts as the in-process flag. Convert.ToInt16 of a missing
            // (null) value gives 0, so a missing value reads as "not syncing".
            object oLeft = GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess");
            Int16 iLeft = Convert.ToInt16(oLeft);
            // Unlike EnableSyncingCommands, this needs a selected user instead of just a data
            // source. It also needs the connection state to equal ConnectingToServer.
            cmd.Enabled = (!m_mainController.IsSyncInProcess &&
                iLeft == 0 && !m_mainController.IsDataDirty &&
				IsUserSelected() &&
				m_mainController.CurrentState.Equals(ConnectionState.ConnectingToServer));
        }

        private void UpdateCommandFindUser(Command cmd)
		{
			cmd.Enabled = UserAccountsDataSourceExist();
		}

        private void UpdateCommandConfigureAutoSyncing(Command cmd)
        {
            cmd.Enabled = UserAccountsDataSourceExist();
        }

        private void UpdateCommandEditUser(Command cmd)
		{
			cmd.Enabled = IsUserSelected();
		}

        private void UpdateCommandDeleteUser(Command cmd)
        {
            cmd.Enabled = IsUserSelected();
        }

        private void UpdateCommandSyncDataInfo(Command cmd)
        {
            object oLeft = GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess");
            Int16 iLeft = Convert.ToInt16(oLeft);
            // Sync info checks only the selection and the two sync-in-process flags. It ignores
            // dirty data and connection state.
            cmd.Enabled = IsUserSelected() && !m_mainController.IsSyncInProcess && iLeft == 0;
        }

        private void UpdateCommandUserStatistics(Command cmd)
        {
            cmd.Enabled = IsUserSelected();
        }

        private void UpdateCommandCreateProfile(Command cmd)
        {
            cmd.Enabled = IsUserSelected();
        }

        private void UpdateCommandResetPassword(Command cmd)
        {
            // This update sets the reset option's visibility through
            // setResetUserPasswordVisibility and leaves cmd.Enabled as it was.
            setResetUserPasswordVisibility();
        }

        private void UpdateCommandCustomizeSyncSchedule(Command cmd)
        {
            cmd.Enabled = UserAccountsDataSourceExist();
        }

		private void UpdateCommandEmailAlerts(Command cmd)
		{
			cmd.Enabled = UserAccountsDataSourceExist();
		}
		
		private void UpdateCommandManageProfiles(Command cmd)
        {
            // Profile management needs both a user data source and at least one profile.
            cmd.Enabled = UserAccountsDataSourceExist() && HasProfiles();
        }

        private void UpdateCommandChangeDBAdminLogin(Command cmd)
        {
            cmd.Enabled = UserAccountsDataSourceExist();
        }
        #endregion //UpdateCommands

        #region Routines
        /// <summary>
        /// Reads the size and position written by SaveUISettings. If the key is missing, the method
        /// returns and the designer's size and position stay.
        /// </summary>
        private void RestoreSizeMainForm()
        {
            log.Debug("RestoreSizeMainForm");
            Microsoft.Win32.RegistryKey hkHHCUI = null;
            try
            {
                hkHHCUI = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\MelneBex\\HHCUI");
                if (hkHHCUI == null)
                    return;

                int iSize_X = 0, iSize_Y = 0;
                object oLeft = hkHHCUI.GetValue("MainForm_size_X");
                if (oLeft != null)
                    iSize_X = Convert.ToInt16(oLeft);

                oLeft = hkHHCUI.GetValue("MainForm_size_Y");
                if (oLeft != null)
                    iSize_Y = Convert.ToInt16(oLeft);

                // Size is applied only when both stored values are positive. For example, 800 by
                // 600 resizes the form, while a width of 0 keeps the default size.
                if (iSize_X > 0 && iSize_Y > 0)
                    Size = new Size(iSize_X, iSize_Y);

                // A value of -1 marks a coordinate that was not found. Position is applied only
                // when both coordinates are 0 or more. For example, X=100 and Y=-5 leaves the
                // start position alone.
                int iPos_X = -1, iPos_Y = -1;
                oLeft = hkHHCUI.GetValue("MainForm_pos_X");
                if (oLeft != null)
                    iPos_X = Convert.ToInt16(oLeft);

                oLeft = hkHHCUI.GetValue("MainForm_pos_Y");
                if (oLeft != null)
                    iPos_Y = Convert.ToInt16(oLeft);

                if (iPos_X > -1 && iPos_Y > -1)
                {
                    // StartPosition must be Manual, or Windows Forms would ignore the assigned
                    // Location when the form is shown.
                    StartPosition = FormStartPosition.Manual;
                    Location = new Point(iPos_X, iPos_Y);
                }
            }
            catch (Exception err)
            {
                GlobalUtils.Message(WinUIUtils.getResourceString("msg.setting.restoring.error") + " " + err.Message);
                log.Error(err.Message, err);
            }
            finally
            {
                if (hkHHCUI != null)
                    hkHHCUI.Close();
                log.Debug("/RestoreSizeMainForm");
            }
        }

        /// <summary>
        /// Restores window state, splitter position, grid column widths and order, panel expansion,
        /// and sync-display visibility. Values not found in the registry leave the current settings
        /// as they are.
        /// </summary>
        private void RestoreUISettings()
        {
            log.Debug("RestoreUISettings");
            Microsoft.Win32.RegistryKey hkHHCUI = null;
            Microsoft.Win32.RegistryKey hkHHCUIColumns = null;
            try
            {
                hkHHCUI = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\MelneBex\\HHCUI");
                hkHHCUIColumns = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\MelneBex\\HHCUI\\Columns");

                if (hkHHCUI == null)
                    return;

                // SaveUISettings stores the state as an Int32, so the boxed value can be unboxed
                // straight into FormWindowState.
                if (hkHHCUI.GetValue("WindowState") != null)
                    WindowState = (FormWindowState)hkHHCUI.GetValue("WindowState");

                object oLeft = hkHHCUI.GetValue("SyncDisplaySplitterY");
                if (oLeft != null)
                {
                    splSyncDisplay.SplitPosition = (int)oLeft;
                }

                // Holds the columns by their saved position. The grid is then rebuilt in that
                // order.
                DataGridColumnStyle[] arrDataGridColumnStyle = new DataGridColumnStyle[15];
                DataGridTableStyle tableStyle = dgUserAccounts.TableStyles["PELTERIAUsers"];

                if (hkHHCUIColumns != null && hkHHCUIColumns.ValueCount > 0)
                {
                    if (tableStyle != null)
                    {
                        foreach (DataGridColumnStyle dataGridColumnStyle in tableStyle.GridColumnStyles)
                        {
                            oLeft = hkHHCUIColumns.GetValue("Col_" + dataGridColumnStyle.MappingName + "_width");
                            if (oLeft != null)
                            {
                                dataGridColumnStyle.Width = (int)Convert.ToInt16(oLeft);
                                // A zero-width column moves its header text into NullText and
                                // blanks the header, so nothing shows in the collapsed column's
                                // heading.
                                if (dataGridColumnStyle.Width == 0)
                                {
                                    dataGridColumnStyle.NullText = dataGridColumnStyle.HeaderText;
                                    dataGridColumnStyle.HeaderText = "";
                                }

                                oLeft = hkHHCUIColumns.GetValue("Col_" + dataGridColumnStyle.MappingName + "_Pos");
                                // The saved position chooses the slot. A missing position converts
                                // from null to 0.
                                arrDataGridColumnStyle[(int)Convert.ToInt16(oLeft)] = dataGridColumnStyle;

                            }
                        }

                        // The column set is cleared and refilled in slot order. Only columns that
                        // had a stored width get a slot back. Example: columns A, B and C saved at
                        // positions 2, 0 and 1 come back as B, C, A.
                        int columnsCount = tableStyle.GridColumnStyles.Count;
                        tableStyle.GridColumnStyles.Clear();
                        for (int i = 0; i < columnsCount; i++)
                        {
                            if (arrDataGridColumnStyle[i] != null)
                                tableStyle.GridColumnStyles.Add(arrDataGridColumnStyle[i]);
                        }
                    }
                }

                // Each panel is expanded or collapsed only when its value is present. Without a
                // value, the panel keeps its designer state.
                oLeft = hkHHCUI.GetValue("xpContacts");
                if (oLeft != null)
                {
                    if (Convert.ToBoolean(oLeft))
                        xpContactsInfo.Expand();
                    else
                        xpContactsInfo.Collapse();
                }

                oLeft = hkHHCUI.GetValue("xpActivities");
                if (oLeft != null)
                {
                    if (Convert.ToBoolean(oLeft))
                        xpActivitiesInfo.Expand();
                    else
                        xpActivitiesInfo.Collapse();
                }

                oLeft = hkHHCUI.GetValue("xpNHistories");
                if (oLeft != null)
                {
                    if (Convert.ToBoolean(oLeft))
                        xpNHistoriesInfo.Expand();
                    else
                        xpNHistoriesInfo.Collapse();
                }

                oLeft = hkHHCUI.GetValue("xpOpportunity");
                if (oLeft != null)
                {
                    if (Convert.ToBoolean(oLeft))
                        xpOpportunityInfo.Expand();
                    else
                        xpOpportunityInfo.Collapse();
                }

                oLeft = hkHHCUI.GetValue("xpMappingInfo");
                if (oLeft != null)
                {
                    if (Convert.ToBoolean(oLeft))
                        xpMappingInfo.Expand();
                    else
                        xpMappingInfo.Collapse();
                }

                oLeft = hkHHCUI.GetValue("xpOpportunityMappingInfo");
                if (oLeft != null)
                {
                    if (Convert.ToBoolean(oLeft))
                        xpOpportunityMappingInfo.Expand();
                    else
                        xpOpportunityMappingInfo.Collapse();
                }
                
                // The menu check, the panel and the splitter are switched together, so the
                // checkmark always matches what is shown.
                oLeft = hkHHCUI.GetValue("SyncDisplay");
                if (oLeft != null)
                {
                    if (Convert.ToBoolean(oLeft))
                    {
                        mnuSyncDisplay.Checked = true;
                        pnlSyncDisplay.Show();
                        splSyncDisplay.Show();
                    }
                    else
                    {
                        mnuSyncDisplay.Checked = false;
                        pnlSyncDisplay.Hide();
                        splSyncDisplay.Hide();
                    }
                }
            }
            catch (Exception err)
            {
                GlobalUtils.Message(WinUIUtils.getResourceString("msg.setting.restoring.error") + " " + err.Message);
                log.Error(err.Message, err);
            }
            finally
            {
                if (hkHHCUI != null)
                    hkHHCUI.Close();
                if (hkHHCUIColumns != null)
                    hkHHCUIColumns.Close();
                log.Debug("/RestoreUISettings");
            }
        }

        /// <summary>
        /// Writes the layout that RestoreSizeMainForm and RestoreUISettings read. CreateSubKey
        /// opens the keys, or creates them if they do not exist yet.
        /// </summary>
        private void SaveUISettings()
        {
            log.Info("SaveUISettings");
            try
            {
                Microsoft.Win32.RegistryKey hkHHCUI = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\MelneBex\\HHCUI");
                Microsoft.Win32.RegistryKey hkHHCUIColumns = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\MelneBex\\HHCUI\\Columns");


                hkHHCUI.SetValue("xpContacts", xpContactsInfo.IsExpanded);
                hkHHCUI.SetValue("xpActivities", xpActivitiesInfo.IsExpanded);
                hkHHCUI.SetValue("xpNHistories", xpNHistoriesInfo.IsExpanded);
                hkHHCUI.SetValue("xpOpportunity", xpOpportunityInfo.IsExpanded);
                hkHHCUI.SetValue("xpMappingInfo", xpMappingInfo.IsExpanded);
                hkHHCUI.SetValue("xpOpportunityMappingInfo", xpOpportunityMappingInfo.IsExpanded);
                hkHHCUI.SetValue("SyncDisplaySplitterY", splSyncDisplay.SplitPosition);
                hkHHCUI.SetValue("SyncDisplay", mnuSyncDisplay.Checked);


                // Size and position are saved even when the form is maximized or minimized, so the
                // stored values are whatever the form reports at that moment.
                hkHHCUI.SetValue("MainForm_size_X", Size.Width);
                hkHHCUI.SetValue("MainForm_size_Y", Size.Height);

                hkHHCUI.SetValue("MainForm_pos_X", Location.X);
                hkHHCUI.SetValue("MainForm_pos_Y", Location.Y);

                DataGridTableStyle tableStyle = dgUserAccounts.TableStyles["PELTERIAUsers"];
                int iColumnIndex = 0;
                if (tableStyle != null)
                {
                    foreach (DataGridColumnStyle dataGridColumnStyle in tableStyle.GridColumnStyles)
                    {
                        hkHHCUIColumns.SetValue("Col_" + dataGridColumnStyle.MappingName + "_width", dataGridColumnStyle.Width);
                        // A column's position is its current index in GridColumnStyles.
                        // RestoreUISettings reads it back to put the column order together again.
                        hkHHCUIColumns.SetValue("Col_" + dataGridColumnStyle.MappingName + "_Pos", iColumnIndex);
                        iColumnIndex++;
                    }
                }

                // A minimized state is not written, so the previously stored state is kept and the
                // window does not reopen minimized.
                if (WindowState != FormWindowState.Minimized)
                {
                    hkHHCUI.SetValue("WindowState", Convert.ToInt32(WindowState));
                }

                hkHHCUI.Close();
                hkHHCUIColumns.Close();
            }
            catch (Exception err)
            {
                GlobalUtils.Message(WinUIUtils.getResourceString("msg.setting.saving.error") + " " + err.Message);
                log.Error(err.Message, err);
            }
            log.Info("/SaveUISettings");
        }

        /// <summary>
        /// Starts one of the sync-type requests for the given user names. The tag selects both the
        /// title shown in the busy warning and the controller call.
        /// </summary>
        private void SendSyncRequest(string tag, ArrayList selectedUserNamesList)
		{
			string commandTitle="";
            // Only four tags have a title. "UserSyncNow" leaves commandTitle empty, so its busy
            // warning is formatted with an empty title.
            if (tag.Equals("SyncNow"))
				commandTitle = WinUIUtils.getResourceString("mainform.sync.cmd_sync_now");
			if (tag.Equals("SendAll"))
                commandTitle = WinUIUtils.getResourceString("mainform.sync.cmd_send_all");
			if (tag.Equals("SendAllActivities"))
                commandTitle = WinUIUtils.getResourceString("mainform.sync.cmd_send_all_activities");
			if (tag.Equals("EraseData"))
                commandTitle = WinUIUtils.getResourceString("mainform.sync.cmd_erase_data");

			// The loop exists for the Yes answer. Yes leaves the busy check in place and repeats
			// it, so the warning comes back until the sync finishes or the user answers No or
			// Cancel.
			while (true)
			{
				if (m_mainController.IsSyncInProcess)
				{
					string msg = string.Format(WinUIUtils.getResourceString("warn.mainform.sync.inprocess"), commandTitle);
					DialogResult dlgResult = GlobalUtils.Dialog(msg, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
					// No announces the change under this tag and runs the save hook, then returns
					// without sending a request. Cancel returns with nothing done.
					if (dlgResult == DialogResult.No)
					{
                        m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(tag));
                        OnCommandSave(null);
						return;
					}
					else if (dlgResult == DialogResult.Cancel)
					{
						return;
					}
				}
				else
				{
					// The sync is marked as running before the status display and the dispatch, so
					// the UpdateCommand checks disable the sync commands at once. "SyncNow" and
					// "UserSyncNow" both go to SyncNow.
					m_mainController.SetSyncInProcess(true);
					DisplaySendSyncRequest(tag);
					if (tag.Equals("SyncNow"))
						SyncNow(selectedUserNamesList);
					if (tag.Equals("SendAll"))
						SendAll(selectedUserNamesList);
					if (tag.Equals("SendAllActivities"))
						SendAllActivities(selectedUserNamesList);
					if (tag.Equals("EraseData"))
						EraseData(selectedUserNamesList);
					if (tag.Equals("UserSyncNow"))
						SyncNow(selectedUserNamesList);

					return;
				}
			}
        }
        
        private void EraseData(ArrayList pelteriaUserNamesList)
        {
            // The save hook runs before the database names are resolved and the erase request
            // reaches the controller.
            OnCommandSave(null);
            ArrayList databases = GetDatabaseNamesForUsers(pelteriaUserNamesList);
            m_mainController.EraseData(databases, pelteriaUserNamesList);
        }

        private void SendAll(ArrayList pelteriaUserNamesList)
        {
            // Each of these request methods maps the user names to their database names with
            // GetDatabaseNamesForUsers. It then passes both lists to the matching controller call.
            ArrayList databases = GetDatabaseNamesForUsers(pelteriaUserNamesList);
            m_mainController.SendAll(databases, pelteriaUserNamesList);
        }

        private void SendAllActivities(ArrayList pelteriaUserNamesList)
        {
            ArrayList databases = GetDatabaseNamesForUsers(pelteriaUserNamesList);
            m_mainController.SendAllActivities(databases, pelteriaUserNamesList);
        }

        private void SyncNow(ArrayList pelteriaUserNamesList)
        {
            ArrayList databases = GetDatabaseNamesForUsers(pelteriaUserNamesList);
            m_mainController.SyncNow(databases, pelteriaUserNamesList);
        }

        private void DisplaySendSyncRequest(string tag)
        {
            // The status bar shows the in-progress text with the current time, and the next-sync
            // panel is cleared. The sync display is emptied, then given a single "Command X sent
            // at" line.
            string statusSyncInProgress = string.Format(WinUIUtils.getResourceString("statusbar.sync.inprogress"), DateTime.Now);
            sbpSyncStatus.Text = statusSyncInProgress;
            sbpNextSyncSchedule.Text = "";
            
            string message = String.Format("Command {0} sent at {1}", tag, DateTime.Now);
            
            tbSyncDisplay.Clear();

            UpdateSyncDisplay(message);
        }

        private bool EnableSyncingCommands()
        {
            object oLeft = GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess");
            Int16 iLeft = Convert.ToInt16(oLeft);
            // Every condition must hold: no unsaved data, no sync running per the controller, a
            // zero or missing registry flag, a user data source present, and a connection state
            // equal to ConnectingToServer.
            return (!m_mainController.IsDataDirty &&
                !m_mainController.IsSyncInProcess &&
                iLeft == 0 &&
                UserAccountsDataSourceExist() &&
                m_mainController.CurrentState.Equals(ConnectionState.ConnectingToServer));
        }

        private string GetDBNameForSelectedUser()
        {
            DataRow drCurrent = GetCurrentRow();
            // Returns null when the grid has no current row. Otherwise it returns the row's DBName
            // column as a string.
            if (drCurrent == null)
                return null;
            return (string)drCurrent["DBName"];
        }

        private DTOUserWizardData CreateDTOUserWizardData()
        {
            // Returns null when no user is selected. Otherwise the factory builds the wizard data
            // from the user and the settings entry that holds that user.
            PELTERIAUser pelteriaUser = GetSelectedUser();
            if (pelteriaUser == null)
                return null;

            HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();

            DTOUserWizardData dto = DTOUserWizardDataFactory.GetDTOUserWizardDataForUser(pelteriaUser, dbSettings);
            return dto;
        }
        #endregion //Routines

    }
}
