/*
 * Serves the main window's user-account screen. It finds the grid's selected row and turns it into
 * a user object by searching the configuration manager's per-database settings, then fills in
 * details from the controller's database cache. The link handlers each open the user wizard on a
 * given page and put the returned settings into the configuration manager's list. They then raise
 * a named configuration update, which comes back through OnConfigurationUpdated to refresh the
 * grid and controls. On its first run, form load shows the login dialog and runs the wizard when
 * no database is configured. The sync-service restart stops the service on the calling thread and
 * restarts it from thread-pool workers that share _resetEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.ServiceProcess;
using System.Security.Principal;

using MelneBex.Logging;
using KQC.OAuth;
using MelneBex.CommandManagement;

using MelneBex.ControlLib;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Publisher;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.WinUI.Wizard;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    public partial class MainForm : BaseForm
    {
        #region OnConfigurationUpdated

        //Event Handlers
        private void OnConfigurationUpdated(object sender, ControllerDataUpdatedArgs e)
        {
            log.Info("OnConfigurationUpdated");
            // Subjects that change which databases or users exist rebuild the accounts table
            // before the controls are reinitialized, so the grid picks up added or removed rows.
            if (e.SubjectName.Equals("ConfigureAutoSync") ||
                e.SubjectName.Equals("ManageDatabases"))
            {
                CreateUsersAccountsDataTable();
                InitMainFormControls();
            }
            // These subjects change details of existing users, so only the reload flag is set and
            // the controls reinitialized; OnForm_Load reads m_isReloadGrid and rebuilds the table
            // when it is set.
            if (e.SubjectName.Equals("ContactsChanged") ||
                e.SubjectName.Equals("ActivitiesChanged") ||
                e.SubjectName.Equals("NHChanged") ||
                e.SubjectName.Equals("OpportunityChanged") ||
                e.SubjectName.Equals("PELTERIAUserInfoChanged") ||
                e.SubjectName.Equals("DBUserInfoChanged") ||
                e.SubjectName.Equals("UserSummary") ||
                e.SubjectName.Equals("ChangeProfile") ||
                e.SubjectName.Equals("ManageProfiles") ||
                e.SubjectName.Equals("FieldMapping") ||
                e.SubjectName.Equals("OpportunityFieldMapping") ||
                e.SubjectName.Equals("Load"))
            {
                m_isReloadGrid = true;
                InitMainFormControls();
            }
            log.Info("/OnConfigurationUpdated");
        }

        #endregion OnConfigurationUpdated

        #region User accounts

        #region SetSelectedUser

        //Set selected user
        private void SetSelectedUser(PELTERIAUser pelteriaUser)
        {
            // Passing false makes the search below detach OnUserAccounts_CurrentCellChanged while
            // it steps through rows.
            SetSelectedUser(pelteriaUser, false);
        }

        /// <summary>
        /// Moves the grid's current row to each row in turn until the user read from that row
        /// matches both the DB user name and the PELTERIA user name of the argument. If no row
        /// matches, the row that was current on entry is restored. Example: three rows, current row
        /// 2, match at row 1: the search stops on row 1 and leaves it selected.
        /// </summary>
        private void SetSelectedUser(PELTERIAUser pelteriaUser, bool RefreshGrid)
        {
            // Remembered so the starting row can be put back when no row matches.
            int beginIndex = dgUserAccounts.CurrentRowIndex;
            int i = 0;
            for (; i < m_userAccountsTable.Rows.Count; i++)
            {
                // Only one row is selected at a time, so the previous current row is unselected
                // before moving on.
                dgUserAccounts.UnSelect(dgUserAccounts.CurrentRowIndex);
                // With RefreshGrid false, the handler is removed before CurrentRowIndex changes
                // and re-added afterwards, so stepping through rows raises no cell-changed
                // handling. With true, the handler runs for every row visited.
                if (RefreshGrid == false)
                    dgUserAccounts.CurrentCellChanged -= new EventHandler(OnUserAccounts_CurrentCellChanged);
                dgUserAccounts.CurrentRowIndex = i;
                if (RefreshGrid == false)
                    dgUserAccounts.CurrentCellChanged += new EventHandler(OnUserAccounts_CurrentCellChanged);
                dgUserAccounts.Select(i);
                // GetSelectedUser reads the row just made current, so each pass compares the user
                // on row i; both names must match exactly.
                if (GetSelectedUser() != null &&
                    GetSelectedUser().DBUserName == pelteriaUser.DBUserName &&
                    GetSelectedUser().PELTERIAUserName == pelteriaUser.PELTERIAUserName)
                {
                    // Setting i to 1000 ends the search; after the loop increment i is 1001, and
                    // the test below reads i of 1000 or more as a match found.
                    i = 1000; //Poor mans break
                }
            }
            // Without a match the grid is left on the last row visited, so that row is unselected
            // and the starting row made current again. An empty table skips the loop with i at 0
            // and takes the same path.
            if (i < 1000)
                if (!(dgUserAccounts.CurrentRowIndex == beginIndex))
                {
                    dgUserAccounts.UnSelect(dgUserAccounts.CurrentRowIndex);
                    dgUserAccounts.CurrentRowIndex = beginIndex;
                }
            // Repaints so the changed selection shows at once.
            dgUserAccounts.Refresh();
        }

        #endregion SetSelectedUser

        #region GetSelectedUserName

        //Gets the name of the selected user
        private string GetSelectedUserName()
        {
            // Returns an empty string, never null, when no row is selected, so callers can compare
            // the result without a null check.
            if (!IsUserSelected()) return "";
            string name = "";
            DataRow currentUser = GetCurrentRow();
            if (currentUser == null) return "";
            name = (string)currentUser["DBUserName"];
            return name;
        }

        /// <summary>
        /// Same steps as GetSelectedUserName, but reads the PELTERIAUserName column of the current
        /// row.
        /// </summary>
        private string GetSelectedPELTERIAUserName()
        {
            if (!IsUserSelected()) return "";
            string name = "";
            DataRow currentUser = GetCurrentRow();
            if (currentUser == null) return "";
            name = (string)currentUser["PELTERIAUserName"];
            return name;
        }

        #endregion GetSelectedUserName

        #region GetSelectedUser

        //Gets the selected user
        private PELTERIAUser GetSelectedUser()
        {
            // Resolves the selected row to a user object through its PELTERIA user name; returns
            // null when the grid has no data or no current row.
            if (!IsUserSelected()) return null;
            DataRow currentUser = GetCurrentRow();
            if (currentUser == null) return null;
            string selectedPELTERIAUserName = (string)currentUser["PELTERIAUserName"];
            return GetSelectedUser(selectedPELTERIAUserName);
        }

        /// <summary>
        /// Searches each database settings entry's user list for users whose PELTERIAUserName
        /// equals the argument exactly (case-sensitive). A user is returned only when that database
        /// has a cache holding a user with the same DB user name; otherwise the search goes on
        /// through later entries and ends with null. The returned object is the configured user
        /// itself, updated in place.
        /// </summary>
        private PELTERIAUser GetSelectedUser(string pelteriaUserName)
        {
            HHCDBSettings dbSettings = null;
            PELTERIAUser user = null;
            PELTERIAUser cachedUser = null;
            DTODBCache dbCache;

            for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
            {
                dbSettings = m_mainController.ConfigurationManager.DBSettingsList[i];
                for (int j = 0; j < dbSettings.UserList.Length; j++)
                {
                    user = dbSettings.UserList[j];
                    if (user.PELTERIAUserName.Equals(pelteriaUserName))
                    {
                        // The cache is looked up by the settings' CurrentDatabase name; a null
                        // cache skips this user.
                        dbCache = m_mainController.GetDBCache(dbSettings.CurrentDatabase);
                        if (dbCache != null)
                        {
                            cachedUser = GetPELTERIAUserFromCache(dbCache.UserList, user.DBUserName);
                            if (cachedUser != null)
                            {
                                // The user object belongs to DBSettingsList, so the full name
                                // copied here stays in the configuration. The full name is always
                                // replaced, while the field lists are filled only when empty.
                                user.FullName = cachedUser.FullName;
                                // The null checks keep field lists the user already carries and
                                // take the cached lists only as a fallback.
                                if (user.DTOFieldInfoList == null)
                                    user.DTOFieldInfoList = cachedUser.DTOFieldInfoList;
                                if (user.DTOOpportunityFieldInfoList == null)
                                    user.DTOOpportunityFieldInfoList = cachedUser.DTOOpportunityFieldInfoList;
                                return user;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search that compares upper-cased names, so "jsmith" matches "JSMITH"; returns the
        /// first match or null when none matches or the list is empty.
        /// </summary>
        private PELTERIAUser GetPELTERIAUserFromCache(PELTERIAUser[] userList, string dbUserName)
        {
            PELTERIAUser user;
            for (int i = 0; i < userList.Length; i++)
            {
                user = userList[i];
                if (user.DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
                {
                    user.DTOFieldInfoList = userList[i].DTOFieldInfoList;
                    user.DTOOpportunityFieldInfoList = userList[i].DTOOpportunityFieldInfoList;
                    return user;
                }
            }
            return null;
        }

        #endregion GetSelectedUser

        #region GetDatabaseSettingsForSelectedUser

        //Get selected Users Database settings
        private HHCDBSettings GetDBSettingsForSelectedUser()
        {
            // Returns the first settings entry whose CurrentDatabase equals the name from
            // GetDBNameForSelectedUser. Returns null when no row is selected or no entry has that
            // database name.
            if (!IsUserSelected()) return null;
            DataRow currentUser = GetCurrentRow();
            if (currentUser == null) return null;
            string PELTERIAUserName = (string)currentUser["PELTERIAUserName"];
            string dbName = GetDBNameForSelectedUser();
            HHCDBSettings dbSettings = null;
            for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
            {
                dbSettings = m_mainController.ConfigurationManager.DBSettingsList[i];
                if (dbSettings.CurrentDatabase.Equals(dbName))
                    return dbSettings;
            }
            return null;
        }

        #endregion GetDatabaseSettingsForSelectedUser

        #region IsUserSelected

        //Check whether the user is selecte or not
        private bool IsUserSelected()
        {
            // A selection needs both a bound data source with rows and a current row; either
            // missing gives false.
            if (!UserAccountsDataSourceExist()) return false;
            if (GetCurrentRow() == null) return false;
            return true;
        }

        #endregion IsUserSelected

        #region enableSecurityOptions

        //Enables the security options
        private void enableSecurityOptions()
        {
            // Sets three permission flags on every user of every database from two inputs: the
            // user's SecurityPurchased and the app's UsePassword setting. Only a user with
            // security purchased, under a password-protected app, loses export and calendar
            // export. AllowSendAllData is set true in every branch.
            HHCDBSettings[] dbSettings = m_mainController.ConfigurationManager.DBSettingsList;
            PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
            HHCDBSettings db = null;
            PELTERIAUser user = null;
            for (int i = 0; i < dbSettings.Length; i++)
            {
                db = dbSettings[i];
                // Null entries and empty or missing user lists are skipped instead of iterated.
                if (db != null && db.UserList != null && db.UserList.Length != 0)
                {
                    for (int j = 0; j < db.UserList.Length; j++)
                    {
                        user = db.UserList[j];
                        if (user.SecurityPurchased)
                        {
                            if (appSettings.UsePassword)
                            {
                                user.AllowExport = false;
                                user.AllowCalendarExport = false;
                                user.AllowSendAllData = true;
                            }
                            else
                            {
                                user.AllowExport = true;
                                user.AllowCalendarExport = true;
                                user.AllowSendAllData = true;
                            }
                        }
                        else
                        {
                            user.AllowExport = true;
                            user.AllowCalendarExport = true;
                            user.AllowSendAllData = true;
                        }
                    }
                }
            }
        }

        #endregion enableSecurityOptions

        #region setResetUserPasswordVisibility

        //hide or show the reset user password link
        private void setResetUserPasswordVisibility()
        {
            // The reset-password button is shown only when a user is selected, UsePassword is on
            // and the selected user has SecurityPurchased; every other path hides it.
            if (!IsUserSelected())
            {
                btnResetUserPassword.Visible = false;
            }
            else if (((PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings).UsePassword)
            {
                PELTERIAUser user = GetSelectedUser();
                if (user != null && user.SecurityPurchased)
                    btnResetUserPassword.Visible = true;
                else
                    btnResetUserPassword.Visible = false;
            }
            else
                btnResetUserPassword.Visible = false;
        }

        #endregion setResetUserPasswordVisibility

        #region UserAccountsDataSourceExist

        private bool UserAccountsDataSourceExist()
        {
            // Data counts as present only when a source is bound and the grid has a table style
            // mapped as "PELTERIAUsers". The source is then cast to DataView, and rows are counted
            // on its underlying table, not on the filtered view.
            if (dgUserAccounts.DataSource == null ||
                !dgUserAccounts.TableStyles.Contains("PELTERIAUsers"))
                return false;
            else
            {
                DataView dv = (DataView)dgUserAccounts.DataSource;
                return (dv.Table.Rows.Count > 0);
            }
        }

        #endregion UserAccountsDataSourceExist

        #region HasProfiles

        private bool HasProfiles()
        {
            // Replaces the cached profile manager with the main controller's manager, so later
            // reads of the property return that same instance instead of creating one. The method
            // returns true as soon as any database has a non-empty SyncProfilesList.
            ProfileConfigurationManager = m_mainController.ConfigurationManager;
            if (ProfileConfigurationManager.DBSettingsList != null &&
                ProfileConfigurationManager.DBSettingsList.Length > 0)
            {
                HHCDBSettings dbSettings;
                for (int i = 0; i < ProfileConfigurationManager.DBSettingsList.Length; i++)
                {
                    dbSettings = ProfileConfigurationManager.DBSettingsList[i];
                    if (dbSettings.SyncProfilesList != null && dbSettings.SyncProfilesList.Count > 0)
                        return true;
                }
            }
            return false;
        }

        #endregion HastProfiles

        #endregion User accounts

        #region MUP specific

        #region Display MUPLoginForm

        private DialogResult DisplayLoginForm()
        {
            // The login form is attached as a subscriber only while its modal dialog runs, so it
            // gets controller notifications during login and none after it closes. Refresh
            // repaints the main form behind the closed dialog.
            MUPLoginForm loginForm = new MUPLoginForm(m_mainController);
            m_mainController.AttachSubscriber(loginForm);
            DialogResult dr = loginForm.ShowDialog();
            this.Refresh();
            m_mainController.DetachSubscriber(loginForm);
            return dr;
        }

        #endregion Display MUPLoginForm

        #region GetDBNamesForPELTERIAUserNames

        /// <summary>
        /// Collects the CurrentDatabase names of settings that hold at least one of the given
        /// users. Each name is kept once, in DBSettingsList order, and an empty input list gives an
        /// empty result.
        /// </summary>
        private ArrayList GetDatabaseNamesForUsers(ArrayList pelteriaUserNamesList)
        {
            ArrayList dbNamesList = new ArrayList();

            HHCDBSettings[] dbSettings = m_mainController.ConfigurationManager.DBSettingsList;
            foreach (HHCDBSettings db in dbSettings)
            {
                foreach (PELTERIAUser user in db.UserList)
                {
                    // ArrayList.Contains compares with Equals, so user names must match exactly.
                    if (pelteriaUserNamesList.Contains(user.PELTERIAUserName))
                    {
                        if (!dbNamesList.Contains(db.CurrentDatabase))
                            dbNamesList.Add(db.CurrentDatabase);
                    }
                }
            }
            return dbNamesList;
        }

        #endregion GetDBNamesForPELTERIAUserNames

        #region RestartSyncService

        /// <summary>
        /// Asks IsSyncEngineServiceStoppable first and does nothing when the user declines.
        /// Otherwise it stops the service if it is running and hands the wait-and-start to a
        /// thread-pool worker, so the UI thread returns at once. Failures while creating or
        /// stopping the service are logged and shown as a warning.
        /// </summary>
        private void RestartSyncService()
        {
            ServiceController sc = null;

            try
            {
                if (IsSyncEngineServiceStoppable())
                {
                    sc = new ServiceController("PELTERIA7Service");
                    if (sc != null &&
                        sc.Status.Equals(ServiceControllerStatus.Running))
                        sc.Stop();

                    // The lambda captures sc and runs StopServiceAndWait off the UI thread. If
                    // that worker throws, the exception is logged and _resetEvent is still set, so
                    // the second worker does not stay blocked.
                    ThreadPool.QueueUserWorkItem(_ => { try { StopServiceAndWait(sc); } catch (Exception ex) { log.Warn("RestartSyncService: " + ex.Message); _resetEvent.Set(); } });
                    // This second worker blocks on _resetEvent until the first worker sets it,
                    // after starting the service or after failing.
                    ThreadPool.QueueUserWorkItem(_ => ResetEvent());
                }
            }
            catch (Exception e)
            {
                log.Warn("RestartSyncService: " + e.Message);
                GlobalUtils.Message(WinUIUtils.getResourceString("warn.restart.service.error") + e.Message, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Polls until the service reports Stopped, then starts it and releases the controller.
        /// Each round refreshes the status, clears the controller's sync flag and both registry
        /// flags, then sleeps RestartServiceAfter seconds; with a value of 5 the status is checked
        /// every five seconds. The status is checked before the first sleep, so an already stopped
        /// service is started at once.
        /// </summary>
        private void StopServiceAndWait(ServiceController sc)
        {

            System.Console.WriteLine("Doing somthing.");
            PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
            while (true)
            {
                if (sc.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    break;
                }

                // ServiceController caches Status until Refresh, so without this the loop would
                // keep seeing the old state.
                sc.Refresh();
                m_mainController.SetSyncInProcess(false);
                // Clearing both registry flags to 0 lets IsSyncEngineServiceStoppable find no sync
                // or review in progress next time, without prompting.
                GlobalUtils.setRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess", 0);
                GlobalUtils.setRegistryValue("Software\\MelneBex\\PELTERIA", "ReviewInProcess", 0);
                Thread.Sleep(appSettings.RestartServiceAfter * 1000);
            }
            // Start is issued only after the Stopped state is seen; Dispose then releases the
            // controller's handle. Setting sc to null changes only the local parameter.
            sc.Start();
            sc.Dispose();
            sc = null;

            // Signal the waiting thread.
            _resetEvent.Set();
        }

        private void ResetEvent()
        {
            _resetEvent.WaitOne();
        }


        //Check whether the service can be stopped
        private bool IsSyncEngineServiceStoppable()
        {
            // Reads both registry flags. Convert.ToInt16 turns a missing (null) value into 0, so
            // absent flags count as idle and the method returns true without prompting. When
            // either flag is non-zero, the user is warned and the result is true only for Yes.
            // Every pass through the loop returns, so it runs once.
            object syncInProcess = null;
            object reviewInProcess = null;

            while (true)
            {
                syncInProcess = GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess");
                reviewInProcess = GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "ReviewInProcess");

                int iSyncInProcess = Convert.ToInt16(syncInProcess);
                int iReviewInProcess = Convert.ToInt16(reviewInProcess);

                if (iSyncInProcess == 0 && iReviewInProcess == 0)
                    return true;

                string message = WinUIUtils.getResourceString("msg.syncinprocess");
                DialogResult dr = GlobalUtils.Dialog(message, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dr == DialogResult.Yes)
                    return true;
                return false;
            }
        }

        #endregion

        #endregion MUP Specific

        #region DataGrid

        /// <summary>
        /// Shows a tooltip for the cell or column header under hitPoint. The tooltip is
        /// re-evaluated only when the hit lands on a cell other than the one recorded in hitRow and
        /// hitColumn.
        /// </summary>
        private void DisplayDataGridToolTip(DataGrid dataGrid, Point hitPoint)
        {
            if (dataGrid.DataSource == null)
                return;
            DataGrid.HitTestInfo hitTestInfo = dataGrid.HitTest(hitPoint);
            // The binding manager's Count bounds the hit row, so hits past the last bound row are
            // ignored.
            BindingManagerBase bindingManagerBase = this.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
            Graphics g = dataGrid.CreateGraphics();

            DataGridTableStyle dgts = null;
            DataGridColumnStyle dgcs = null;
            string toolTip = "";
            string selectedText = "";
            try
            {
                // toggle tooltip only when changing cells
                if (hitTestInfo.Row < bindingManagerBase.Count &&
                    (hitTestInfo.Type == DataGrid.HitTestType.Cell ||
                    hitTestInfo.Type == DataGrid.HitTestType.ColumnHeader)
                    &&
                    (hitTestInfo.Row != hitRow || hitTestInfo.Column != hitColumn))
                {
                    // toggle tooltip off
                    if (dataGridToolTip != null && dataGridToolTip.Active)
                        dataGridToolTip.Active = false;
                    // Only the first table style is used; the hit column indexes its column styles
                    // directly.
                    dgts = dataGrid.TableStyles[0];
                    dgcs = dgts.GridColumnStyles[hitTestInfo.Column];

                    if (hitTestInfo.Type == DataGrid.HitTestType.Cell)
                    {
                        selectedText = dataGrid[hitTestInfo.Row, hitTestInfo.Column].ToString();
                        // Text and column width are compared in pixels. For example, text
                        // measuring 140 in a column 100 wide gets the full text as its tooltip,
                        // while shorter text is checked for the status codes below.
                        int width = (int)(g.MeasureString(selectedText, dataGrid.Font).Width);
                        if (width > dgcs.Width)
                            toolTip = selectedText;
                        else
                        {
                            // Short cell values are matched as status codes: 0 and 1 auto-sync off
                            // or on, 2 to 6 sync in process, 7 user missing, 8 invalid logon, 17
                            // and 18 the secure off and on variants. Any other value leaves the
                            // tooltip empty.
                            if (selectedText.Equals("0"))
                                toolTip = WinUIUtils.getResourceString("tooltip.autosync.off");
                            if (selectedText.Equals("1"))
                                toolTip = WinUIUtils.getResourceString("tooltip.autosync.on");
                            if (selectedText.Equals("2") ||
                                selectedText.Equals("3") ||
                                selectedText.Equals("4") ||
                                selectedText.Equals("5") ||
                                selectedText.Equals("6"))
                                toolTip = WinUIUtils.getResourceString("tooltip.sync.inprocess");
                            if (selectedText.Equals("7"))
                                toolTip = WinUIUtils.getResourceString("tooltip.user.doesnot.exist");
                            if (selectedText.Equals("8"))
                                toolTip = WinUIUtils.getResourceString("tooltip.invalid.logon");
                            if (selectedText.Equals("17"))
                                toolTip = WinUIUtils.getResourceString("tooltip.autosync.off.secure");
                            if (selectedText.Equals("18"))
                                toolTip = WinUIUtils.getResourceString("tooltip.autosync.on.secure");
                        }
                    }
                    // Headers get a tooltip only when their text is wider than the column.
                    if (hitTestInfo.Type == DataGrid.HitTestType.ColumnHeader)
                    {
                        int width = (int)(g.MeasureString(dgcs.HeaderText, dataGrid.Font).Width);
                        if (width > dgcs.Width)
                            toolTip = dgcs.HeaderText;
                    }

                    // The hit cell is recorded only when a tooltip is shown. An empty tooltip
                    // resets the record to -1, so the same cell is evaluated again on the next
                    // hover.
                    if (toolTip != "")
                    {
                        hitRow = hitTestInfo.Row;
                        hitColumn = hitTestInfo.Column;
                        if (dataGridToolTip != null)
                        {
                            dataGridToolTip.SetToolTip(dataGrid, toolTip);
                            dataGridToolTip.Active = true;
                        }
                    }
                    else
                    {
                        hitRow = -1;
                        hitColumn = -1;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion DataGrid

        #region ProfileConfigurationManager

        /// <summary>
        /// On the first read with nothing assigned, a MUP-mode manager is created with the version
        /// read from the registry. The registry is read on every get, even when a manager is
        /// already cached. HasProfiles assigns the controller's manager through the setter.
        /// </summary>
        private ConfigurationMgr ProfileConfigurationManager
        {
            get
            {
                string version = (string)GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "Version");
                if (m_profileConfigMgr == null)
                    m_profileConfigMgr = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, version);
                return m_profileConfigMgr;
            }
            set
            {
                m_profileConfigMgr = value;
            }
        }

        #endregion ProfileConfigurationManager

        #region Event Handlers

        #region OnForm_Load

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            log.Info("OnForm_Load");

            // Login, the first-user wizard, settings migration and grid setup run only on the
            // first load; later loads reach only the steps after this block.
            if (m_isFirstTimeRun)
            {
                DisableXPControls();
                // Cancelling login closes the form before any control is initialized.
                if (DisplayLoginForm() == DialogResult.Cancel)
                {
                    Close();
                    return;
                }

                //Run user wizard
                if (m_mainController.ConfigurationManager.DBSettingsList.Length == 0)
                {
                    #region Run user wizard

                    // With no database configured, the wizard must produce one; a null result
                    // means it was cancelled, and the form closes.
                    log.Info("OnCommandAddUser");
                    DTOUserWizardData wizardData = new DTOUserWizardData();
                    ArrayList dbSettingsList = m_mainController.GetDBSettings();
                    HHCDBSettings dbSettings = WizardHelper.RunUserWizard(wizardData, m_mainController);

                    if (dbSettings == null)
                    {
                        Close();
                        return;
                    }
                    // Contains avoids adding the entry twice when the wizard returns settings
                    // already in the list. The array then replaces the configuration's list.
                    if (!dbSettingsList.Contains(dbSettings))
                        dbSettingsList.Add(dbSettings);

                    m_mainController.ConfigurationManager.DBSettingsList =
                        (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

                    CreateUsersAccountsDataTable();
                    InitMainFormControls();
                    // OnConfigurationUpdated takes no action for the subject "adduser"; the table
                    // and controls are rebuilt just above.
                    m_mainController.OnConfigurationUpdated(
                        new ControllerDataUpdatedArgs("adduser"));
                    log.Info("/OnCommandAddUser");

                    #endregion Run user wizard
                }


                #region Replace Keystoke string in Registry
                // Every occurrence of "Keystroke" in the log location is replaced with the new
                // folder name, and the changed value is written back to the app settings.
                PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
                string key = appSettings.LogFilesLocation;
                if (key.Contains("Keystroke"))
                {
                    key = key.Replace("Keystroke", "MelneBex");
                    appSettings.LogFilesLocation = key;
                }

                #endregion Replace Keystoke string in Registry

                // These updates run on the controller's data before OnCommandSave, so the save
                // stores their results.
                UpdateNoteHistoriesWithNHTypeID(m_mainController);
                UpdateActivityTypesAndPriorities(m_mainController);
                UpdateDBCultureInfo(m_mainController);

                OnCommandSave(null);

                // The grid was just built, so the reload flag is cleared to skip a second rebuild
                // below.
                InitializeUserAccountsDatagrid();
                m_isReloadGrid = false;
                this.WindowState = FormWindowState.Maximized;
            }

            // On later loads the table is rebuilt only when OnConfigurationUpdated set
            // m_isReloadGrid; both flags are cleared afterwards.
            if (m_isReloadGrid)
                CreateUsersAccountsDataTable();
            m_isFirstTimeRun = false;
            m_isReloadGrid = false;

            //Initialize controls
            InitMainFormControls();

            //Initialize status bar
            InitializeStatusBar();

            InitializeDataGridToolTip();

            // The caption is cleared before the base load runs. The connection text and icon are
            // read from the controller after it.
            this.Text = "";
            base.OnForm_Load(sender, e);

            sbpConnectionStatus.Text = m_mainController.GetConnectionStatus();
            sbpConnectionStatus.Icon = m_mainController.GetConnectionIcon();

            log.Info("/OnForm_Load");
        }

        #endregion OnForm_Load

        #region OnForm_Closing

        /// <summary>
        /// When data is dirty the user chooses: Cancel keeps the form open, Yes saves, No discards.
        /// UI settings are saved after Yes or No. An exception is shown and logged but does not
        /// cancel closing.
        /// </summary>
        private void OnForm_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                //Save user confirmation if data is dirty
                if (m_mainController.IsDataDirty)
                {
                    DialogResult dr = GlobalUtils.Dialog(
                        WinUIUtils.getResourceString("mainform.save.confirmation"),
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Warning);
                    if (dr == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                    if (dr == DialogResult.Yes)
                    {
                        OnCommandSave(null);
                    }
                }

                //Save UI settings
                SaveUISettings();
            }
            catch (Exception exception)
            {
                GlobalUtils.Message(
                    WinUIUtils.getResourceString("msg.mainform.closing.error") + exception.Message);
                log.Error(exception.Message, exception);
            }
        }

        #endregion OnForm_Closing

        #region OnPELTERIAUserInfo_LinkClicked

        /// <summary>
        /// Runs the wizard on page 2 for the selected user and does nothing when no wizard data can
        /// be built or the dialog returns null. The returned settings replace any equal entry and
        /// are appended, so edited settings move to the end of the list. "PELTERIAUserInfoChanged"
        /// then makes OnConfigurationUpdated flag the grid for reload.
        /// </summary>
        private void OnPELTERIAUserInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData wizardData = CreateDTOUserWizardData();
            if (wizardData == null) return;

            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(wizardData, 2, m_mainController);

            if (dbSettings != null)
            {
                ArrayList dbSettingsList = m_mainController.GetDBSettings();
                if (dbSettingsList.Contains(dbSettings))
                    dbSettingsList.Remove(dbSettings);
                dbSettingsList.Add(dbSettings);

                m_mainController.ConfigurationManager.DBSettingsList =
                    (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

                m_selectedPELTERIAUser = GetSelectedUser();
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("PELTERIAUserInfoChanged"));
            }
        }

        #endregion OnPELTERIAUserInfo_LinkClicked

        #region OnDBUserInfo_LinkClicked

        /// <summary>
        /// Same steps as the PELTERIA user-info link, but on wizard page 1. The re-read user is
        /// marked as having a changed syncing scope when one is found.
        /// </summary>
        private void OnDBUserInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData wizardData = CreateDTOUserWizardData();
            if (wizardData == null) return;

            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(wizardData, 1, m_mainController);

            if (dbSettings != null)
            {
                ArrayList dbSettingsList = m_mainController.GetDBSettings();
                if (dbSettingsList.Contains(dbSettings))
                    dbSettingsList.Remove(dbSettings);

                dbSettingsList.Add(dbSettings);
                m_mainController.ConfigurationManager.DBSettingsList =
                    (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

                m_selectedPELTERIAUser = GetSelectedUser();
                if (m_selectedPELTERIAUser != null)
                    m_selectedPELTERIAUser.IsSyncingScopeChanged = true;
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("DBUserInfoChanged"));
            }
        }

        #endregion OnDBUserInfo_LinkClicked

        #region OnChangeProfile_LinkClicked

        private void OnChangeProfile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            PELTERIAUser selectedUser = GetSelectedUser();
            HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
            // The profile is found by the selected user's SyncProfileID, and it takes the user's
            // field list when it has none.
            SyncProfile profileToEdit = dbSettings.GetSyncProfileByID(selectedUser.SyncProfileID);
            if (profileToEdit.DTOFieldInfoList == null)
                profileToEdit.DTOFieldInfoList = selectedUser.DTOFieldInfoList;

            ProfileEditorForm profileEditorForm = new ProfileEditorForm(m_mainController, dbSettings.CurrentDatabase, profileToEdit);
            DialogResult dr = profileEditorForm.ShowDialog();

            // After OK, the edited profile and every user in that database who uses it (UseProfile
            // with a matching SyncProfileID) are marked as having a changed syncing scope. The
            // editor is disposed on both outcomes.
            if (dr == DialogResult.OK)
            {
                SyncProfile editedProfile = null;
                for (int i = 0; i < dbSettings.SyncProfilesList.Count; i++)
                {
                    editedProfile = dbSettings.SyncProfilesList[i];
                    if (editedProfile.id.Equals(profileToEdit.id))
                    {
                        editedProfile.IsSyncingScopeChanged = true;
                        for (int j = 0; j < dbSettings.UserList.Length; j++)
                        {
                            if (dbSettings.UserList[j].UseProfile &&
                                dbSettings.UserList[j].SyncProfileID.Equals(editedProfile.id))
                                dbSettings.UserList[j].IsSyncingScopeChanged = true;
                        }
                    }
                }
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ChangeProfile"));
            }
            profileEditorForm.Dispose();
        }

        #endregion OnChangeProfile_LinkClicked

        #region OnContactsChange_LinkClicked

        private void OnContactsChange_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Info("OnContactsChange_LinkClicked");

            DTOUserWizardData wizardData = CreateDTOUserWizardData();
            if (wizardData == null) return;
            // UseProfile is read before the wizard runs, and when it was true it is turned off
            // after the settings are replaced.
            bool hasProfile = m_selectedPELTERIAUser.UseProfile;
            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(wizardData, 3, m_mainController);
            if (dbSettings != null)
            {
                ArrayList dbSettingsList = m_mainController.GetDBSettings();
                // An equal entry is removed first. When there is none, the first entry with the
                // same DatabaseFileName is removed, so a new settings object for the same file
                // replaces the old one instead of sitting beside it.
                if (dbSettingsList.Contains(dbSettings))
                    dbSettingsList.Remove(dbSettings);
                else
                {
                    for (int i = 0; i < dbSettingsList.Count; i++)
                    {
                        if (((HHCDBSettings)dbSettingsList[i]).DatabaseFileName.Equals(dbSettings.DatabaseFileName))
                        {
                            dbSettingsList.Remove((HHCDBSettings)dbSettingsList[i]);
                            break;
                        }
                    }
                }
                dbSettingsList.Add(dbSettings);
                m_mainController.ConfigurationManager.DBSettingsList =
                    (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

                // The selected user is re-read from the updated list before its flags are changed,
                // so the flags land on the object now stored in the configuration.
                m_selectedPELTERIAUser = GetSelectedUser();
                if (hasProfile) m_selectedPELTERIAUser.UseProfile = false; //reset to default when opening the mapping dialog
                m_selectedPELTERIAUser.IsSyncingScopeChanged = true;
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ContactsChanged"));
            }
            log.Info("/OnContactsChange_LinkClicked");
        }

        #endregion OnContactsChange_LinkClicked

        #region OnActivitiesChange_LinkClicked

        private void OnActivitiesChange_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData wizardData = CreateDTOUserWizardData();
            if (wizardData == null) return;

            // Same steps as the contacts link, on wizard page 4, and it raises
            // "ActivitiesChanged".
            bool hasProfile = m_selectedPELTERIAUser.UseProfile;
            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(wizardData, 4, m_mainController);
            if (dbSettings != null)
            {
                ArrayList dbSettingsList = m_mainController.GetDBSettings();
                if (dbSettingsList.Contains(dbSettings))
                    dbSettingsList.Remove(dbSettings);
                else
                {
                    for (int i = 0; i < dbSettingsList.Count; i++)
                    {
                        if (((HHCDBSettings)dbSettingsList[i]).DatabaseFileName.Equals(dbSettings.DatabaseFileName))
                        {
                            dbSettingsList.Remove((HHCDBSettings)dbSettingsList[i]);
                            break;
                        }
                    }
                }

                dbSettingsList.Add(dbSettings);
                m_mainController.ConfigurationManager.DBSettingsList =
                    (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

                m_selectedPELTERIAUser = GetSelectedUser();
                if (hasProfile) m_selectedPELTERIAUser.UseProfile = false; //reset to default when opening the mapping dialog
                m_selectedPELTERIAUser.IsSyncingScopeChanged = true;
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ActivitiesChanged"));
            }
        }

        #endregion OnActivitiesChange_LinkClicked

        #region OnNHChange_LinkClicked

        private void OnNHChange_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData wizardData = CreateDTOUserWizardData();
            if (wizardData == null) return;

            // Same steps as the contacts link, on wizard page 5. It also enables the note-history
            // type controls only when tbMostRecent does not read "None".
            bool hasProfile = m_selectedPELTERIAUser.UseProfile;
            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(wizardData, 5, m_mainController);
            if (dbSettings != null)
            {
                ArrayList dbSettingsList = m_mainController.GetDBSettings();
                if (dbSettingsList.Contains(dbSettings))
                    dbSettingsList.Remove(dbSettings);
                else
                {
                    for (int i = 0; i < dbSettingsList.Count; i++)
                    {
                        if (((HHCDBSettings)dbSettingsList[i]).DatabaseFileName.Equals(dbSettings.DatabaseFileName))
                        {
                            dbSettingsList.Remove((HHCDBSettings)dbSettingsList[i]);
                            break;
                        }
                    }
                }
                dbSettingsList.Add(dbSettings);
                m_mainController.ConfigurationManager.DBSettingsList =
                    (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

                m_selectedPELTERIAUser = GetSelectedUser();
                if (hasProfile) m_selectedPELTERIAUser.UseProfile = false; //reset to default when opening the mapping dialog
                m_selectedPELTERIAUser.IsSyncingScopeChanged = true;
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("NHChanged"));

                // Compares the literal text "None", so the check depends on how that text box is
                // filled after the update.
                if (tbMostRecent.Text == "None")
                {
                    lblNHTypes.Enabled = false;
                    tbNHTypes.Enabled = false;
                }
                else
                {
                    lblNHTypes.Enabled = true;
                    tbNHTypes.Enabled = true;
                }
            }
        }

        #endregion OnNHChange_LinkClicked

        #region OnOpportunityChanged_LinkClicked

        private void OnOpportunityChanged_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData wizardData = CreateDTOUserWizardData();
            if (wizardData == null) return;
            // Same steps as the contacts link, on wizard page 7, and it raises
            // "OpportunityChanged".
            bool hasProfile = m_selectedPELTERIAUser.UseProfile;
            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(wizardData, 7, m_mainController);
            if (dbSettings != null)
            {
                ArrayList dbSettingsList = m_mainController.GetDBSettings();
                if (dbSettingsList.Contains(dbSettings))
                    dbSettingsList.Remove(dbSettings);
                else
                {
                    for (int i = 0; i < dbSettingsList.Count; i++)
                    {
                        if (((HHCDBSettings)dbSettingsList[i]).DatabaseFileName.Equals(dbSettings.DatabaseFileName))
                        {
                            dbSettingsList.Remove((HHCDBSettings)dbSettingsList[i]);
                            break;
                        }
                    }
                }
                dbSettingsList.Add(dbSettings);
                m_mainController.ConfigurationManager.DBSettingsList =
                    (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

                m_selectedPELTERIAUser = GetSelectedUser();
                if (hasProfile) m_selectedPELTERIAUser.UseProfile = false; //reset to default when opening the mapping dialog
                m_selectedPELTERIAUser.IsSyncingScopeChanged = true;
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("OpportunityChanged"));
            }
        }
        #endregion OnOpportunityChanged_LinkClicked

        #endregion Event Handlers
    }
}
