/*
 * Drives the account, database, contacts and group panels of the user wizard form, reading and
 * writing the shared DTOUserWizardData held in Controller.Data, mostly through its CurrentFilter.
 * The Init*PanelControls methods copy values from CurrentFilter and CurrentDBSetting into controls
 * and show or hide controls depending on IsInWizardMode. The two field-mapping link handlers fill
 * empty mapping lists from the database cache by user-name match, then open a modal mapping dialog
 * and write its result back to the filter. InitGroups builds the group tree around the auto-sync
 * parent group and its per-user child. OnGroupsBeforeCheck blocks unchecking that child, but only
 * after OnForm_Load has set m_isFormInitialized.
 */
using System;
using System.Collections;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.CommandManagement;
using MelneBex.ControlLib;
using MelneBex.Logging;
using MelneBex.PELTERIA.WinUI.BaseForms;
using System.Windows.Forms;
using System.Drawing;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    public partial class UserWizardForm : BaseWizardForm
    {
        /// <summary>
        /// The command argument is not read; the daily alerts link is simply enabled exactly when
        /// the enable checkbox is checked.
        /// </summary>
        private void UpdateCommandDailyAlerts(Command cmd)
        {
            llDailyAlerts.Enabled = this.cbEnableDailyAlerts.Checked;
        }

        /// <summary>
        /// The enable routines run before base.OnForm_Load so the credential-dependent controls
        /// start in a consistent state before the base load runs.
        /// </summary>
        protected override void OnForm_Load(object sender, System.EventArgs e)
        {
            this.EnableDBControls();
            this.EnableUserControls();

            base.OnForm_Load(sender, e);

            // Set only after base.OnForm_Load returns, so check events raised during the base load
            // see false: OnGroupsBeforeCheck then lets the auto-sync group change and
            // OnGroupsAfterCheck does not set IsFormDirty.
            m_isFormInitialized = true;
            // Secondary-contact controls are shown or hidden from configuration, after the panels
            // have been initialised.
            this.SetSecondaryContactsControlsVisible(ConfigurationMgr.IsSyncSecondaryContactsEnabled());
            this.SetFormTitle();
        }

        /// <summary>
        /// Opens the field mapping dialog for the current filter; when the filter has no mapping
        /// lists yet, it first copies them from the cached user matching the typed user names.
        /// </summary>
        private void OnChangeFieldMapping_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)this.Controller.Data;
            DTODBCache cache = ((UserWizardController)this.Controller).GetDBCache(dtoUserWizardData.CurrentDBSetting.CurrentDatabase);

            // Both lists are read once here, so the two null checks below test the original values
            // even after the first loop has filled the filter.
            PELTERIAFieldInfo[] fieldInfos = dtoUserWizardData.CurrentFilter.FieldInfoList;
            DTOFieldInfo[] dtoFieldInfos = dtoUserWizardData.CurrentFilter.DTOFieldInfoList;
            // Stays empty unless the filter is a PELTERIAUser or a cached user matches; it is
            // passed to CreateFieldInfoList when the dialog returns OK.
            string id = "";

            if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
                id = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).id;

            if (fieldInfos == null)
            {
                if (cache != null)
                {
                    // Names are compared case-insensitively by upper-casing both sides; there is
                    // no break, so with several matches the last one wins.
                    for (int i = 0; i < cache.DBUserInfoList.Length; i++)
                    {
                        if (cache.UserList[i].PELTERIAUserName.ToUpper() == tbPELTERIAUserName.Text.ToUpper())
                        {
                            PELTERIAUser u = cache.UserList[i];
                            dtoUserWizardData.CurrentFilter.FieldInfoList = u.FieldInfoList;
                            dtoUserWizardData.CurrentFilter.DTOFieldInfoList = u.DTOFieldInfoList;
                            id = u.id;
                        }
                    }
                }
            }
            // Because this checks the snapshot, when both lists started null this loop also runs
            // and a match on the DB user name overwrites whatever the PELTERIA user name match
            // copied above.
            if (dtoFieldInfos == null)
            {
                if (cache != null)
                {
                    for (int i = 0; i < cache.DBUserInfoList.Length; i++)
                        if (cache.UserList[i].DBUserName.ToUpper() == tbDBUserName.Text.ToUpper())
                        {
                            PELTERIAUser u = cache.UserList[i];
                            dtoUserWizardData.CurrentFilter.FieldInfoList = u.FieldInfoList;
                            dtoUserWizardData.CurrentFilter.DTOFieldInfoList = u.DTOFieldInfoList;
                            id = u.id;
                        }
                }
            }

            // Account type and security flag come from the fields set in
            // InitPELTERIAAccountPanelControls, so the dialog sees the account values loaded with
            // the panel; IsAccountBasic on the same name is also passed in.
            dtoUserWizardData.CurrentFilter.AccountTypeName = m_accountTypeName;
            dtoUserWizardData.CurrentFilter.SecurityPurchased = m_securityPurchased;

            FieldMappingForm f = new FieldMappingForm(cache, dtoUserWizardData.CurrentFilter, IsAccountBasic(m_accountTypeName));
            DialogResult result = f.ShowDialog();
            // Only an OK result writes back; on cancel the lists copied from the cache above
            // remain on the filter, but the form is not marked dirty.
            if (result == DialogResult.OK)
            {
                DTOFieldInfo[] list = f.GetDTOFieldInfoList();
                dtoUserWizardData.CurrentFilter.DTOFieldInfoList = list;
                // The DTO list from the dialog is stored as is, and the domain list is rebuilt
                // from it together with the previous FieldInfoList and the id found above.
                dtoUserWizardData.CurrentFilter.FieldInfoList = FieldMapUtil.CreateFieldInfoList(list, dtoUserWizardData.CurrentFilter.FieldInfoList, id);
                InitMappingInfoPane();

                IsFormDirty = true;
            }

            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // on both OK and cancel.
            f.Dispose();
        }

        /// <summary>
        /// Same flow as OnChangeFieldMapping_LinkClicked for the opportunity mapping lists, except
        /// that account type and security flag are not copied to the filter and no basic-account
        /// flag is given to the dialog.
        /// </summary>
        private void OnChangeOpportunityFieldMapping_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)this.Controller.Data;
            DTODBCache cache = ((UserWizardController)this.Controller).GetDBCache(dtoUserWizardData.CurrentDBSetting.CurrentDatabase);

            PELTERIAOpportunityFieldInfo[] fieldInfos = dtoUserWizardData.CurrentFilter.OpportunityFieldInfoList;
            DTOOpportunityFieldInfo[] dtoFieldInfos = dtoUserWizardData.CurrentFilter.DTOOpportunityFieldInfoList;
            string id = "";

            if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
                id = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).id;

            if (fieldInfos == null)
            {
                if (cache != null)
                {
                    for (int i = 0; i < cache.DBUserInfoList.Length; i++)
                    {
                        if (cache.UserList[i].PELTERIAUserName.ToUpper() == tbPELTERIAUserName.Text.ToUpper())
                        {
                            PELTERIAUser u = cache.UserList[i];
                            dtoUserWizardData.CurrentFilter.OpportunityFieldInfoList = u.OpportunityFieldInfoList;
                            dtoUserWizardData.CurrentFilter.DTOOpportunityFieldInfoList = u.DTOOpportunityFieldInfoList;
                            id = u.id;
                        }
                    }
                }
            }
            // Like the contact mapping handler, this tests the snapshot, so a DB user name match
            // can overwrite what the first loop copied.
            if (dtoFieldInfos == null)
            {
                if (cache != null)
                {
                    for (int i = 0; i < cache.DBUserInfoList.Length; i++)
                        if (cache.UserList[i].DBUserName.ToUpper() == tbDBUserName.Text.ToUpper())
                        {
                            PELTERIAUser u = cache.UserList[i];
                            dtoUserWizardData.CurrentFilter.OpportunityFieldInfoList = u.OpportunityFieldInfoList;
                            dtoUserWizardData.CurrentFilter.DTOOpportunityFieldInfoList = u.DTOOpportunityFieldInfoList;
                            id = u.id;
                        }
                }
            }
            
            OpportunityFieldMappingForm f = new OpportunityFieldMappingForm(cache, dtoUserWizardData.CurrentFilter);
            DialogResult result = f.ShowDialog();
            if (result == DialogResult.OK)
            {
                DTOOpportunityFieldInfo[] list = f.GetDTOOpportunityFieldInfoList();
                dtoUserWizardData.CurrentFilter.DTOOpportunityFieldInfoList = list;
                // The opportunity domain list is rebuilt from the dialog's DTO list, the previous
                // list and the id, then the info pane is refreshed.
                dtoUserWizardData.CurrentFilter.OpportunityFieldInfoList = FieldMapUtil.CreateOpportunityFieldInfoList(list, dtoUserWizardData.CurrentFilter.OpportunityFieldInfoList, id);
                InitOpportunityMappingInfoPane();

                IsFormDirty = true;
            }

            f.Dispose();           
        }

        /// <summary>
        /// Opens the account registration page through GlobalUtils.ProcessStart.
        /// </summary>
        private void OnRegister_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            MainController mainController = ((UserWizardController)Controller).GetMainController();
            PELTERIAAppSettingsMUP muAppSettings = (PELTERIAAppSettingsMUP)mainController.ConfigurationManager.AppSettings;
            GlobalUtils.ProcessStart("http://www.vendor.example/createaccount.php?ut=t");
        }

        /// <summary>
        /// Opens the password reset page through GlobalUtils.ProcessStart.
        /// </summary>
        private void OnRetrievePassword_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            MainController mainController = ((UserWizardController)Controller).GetMainController();
            PELTERIAAppSettingsMUP muAppSettings = (PELTERIAAppSettingsMUP)mainController.ConfigurationManager.AppSettings;
            GlobalUtils.ProcessStart("http://www.vendor.example/reset-password.php");
        }

        /// <summary>
        /// Lets the user choose the group that new contacts go into, offering only the groups
        /// currently checked in the group tree.
        /// </summary>
        private void OnChangeGroup_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            ArrayList groupList = new ArrayList();
            // FindSelectedGroups fills groupList from the tree nodes; with no checked groups a
            // warning is shown instead of the dialog.
            FindSelectedGroups(groupList, this.tstvGroups.Nodes);

            try
            {
                if (groupList.Count > 0)
                {
                    PickGroupForm f = null;
                    f = new PickGroupForm((PELTERIAGroup[])groupList.ToArray(typeof(PELTERIAGroup)));
                    
                    DialogResult result = f.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        // Clearing first means an OK with no selection leaves the box empty, while
                        // m_selectedNewContactGroup is only replaced when a group was actually
                        // chosen.
                        tbGroupForNewContacts.Text = "";
                        if (f.SelectedGroup != null)
                        {
                            m_selectedNewContactGroup = f.SelectedGroup;
                            tbGroupForNewContacts.Text = m_selectedNewContactGroup.Name;
                        }

                        IsFormDirty = true;
                    }

                    f.Dispose();
                }
                else
                    GlobalUtils.Message(WinUIUtils.getResourceString("warn.settings.parentgroup"), MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                // Any exception from building or showing the picker is logged as a warning and
                // shown to the user with its message appended.
                log.Warn("PickGroupFor NewContacts: " + ex.Message);

                GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.changegroup.error") + " " + ex.Message);
            }
        }
        /// <summary>
        /// Each text change re-runs EnableDBControls so the database controls follow the current
        /// credential text.
        /// </summary>
        private void OnDBUserName_TextChanged(object sender, System.EventArgs e)
        {
            this.EnableDBControls();
        }
        
        private void OnDBPassword_TextChanged(object sender, System.EventArgs e)
        {
            this.EnableDBControls();
        }

        /// <summary>
        /// Each text change re-runs EnableUserControls so the account controls follow the current
        /// credential text.
        /// </summary>
        private void OnPELTERIAPassword_TextChanged(object sender, System.EventArgs e)
        {
            this.EnableUserControls();
        }

        private void OnPELTERIAUserName_TextChanged(object sender, System.EventArgs e)
        {
            this.EnableUserControls();
        }

        /// <summary>
        /// Cancels unchecking of the auto-sync group once the form is initialised. It also sets the
        /// static Constants.IsProfileUsed on every call that finds a database cache.
        /// </summary>
        private void OnGroupsBeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            log.Debug("onTVGroupsBeforeCheck");

            TriStateTreeView tv = (TriStateTreeView)sender;
            string userName = "";
            DTODBCache cache = GetDatabaseCache();
            // Without a database cache nothing is protected, and the method returns before
            // Constants.IsProfileUsed is touched.
            if (cache == null)
                return;

            PELTERIAUser[] userList = cache.UserList;
            PELTERIAUser dbUser = null;
            // Finds the full name of the cached user whose DB user name matches the text box; with
            // no match userName stays empty and the protected name is just the bare prefix.
            for (int i = 0; i < userList.Length; i++)
            {
                dbUser = userList[i];
                if (dbUser.DBUserName.ToUpper().Equals(tbDBUserName.Text.ToUpper()))
                {
                    userName = dbUser.FullName;
                    break;
                }
            }

            String groupName = "";
            DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)this.Controller.Data;
            if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
            {
                // For a user filter the protected group is the prefix plus the full name, e.g.
                // full name "Sales" gives "-Auto-Sync-PELTERIA-Sales"; other filters protect the
                // bare prefix group and mark the profile as in use.
                groupName = "-Auto-Sync-PELTERIA-" + userName;
                Constants.IsProfileUsed = false;
            }
            else
            {
                groupName = "-Auto-Sync-PELTERIA-";
                Constants.IsProfileUsed = true;
            }
            // Nothing is checked unless the tree reports IsCheckedEventRaised.
            if (tv.IsCheckedEventRaised)
            {
                this.tstvGroups.BeginUpdate();

                log.Debug(String.Format("\tNode: {0} checked: {1}: ", e.Node.Text, e.Node.Checked.ToString()));

                // In BeforeCheck the node still has its old state, so Checked being true means
                // this change would uncheck the protected group.
                if (e.Node.Checked && e.Node.Text.Equals(groupName))
                {
                    log.Debug("m_isFormInitialized: " + m_isFormInitialized.ToString());

                    // Both branches act the same way: after initialisation the change is cancelled
                    // with a warning whether or not the form is in wizard mode.
                    if (this.IsInWizardMode)
                    {
                        // User wizard initial settings
                        if (m_isFormInitialized)
                        {
                            GlobalUtils.Message(WinUIUtils.getResourceString("warn.autosyncgroup.uncheck"), MessageBoxIcon.Warning);
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        // User wizard settings
                        if (m_isFormInitialized)
                        {
                            GlobalUtils.Message(WinUIUtils.getResourceString("warn.autosyncgroup.uncheck"), MessageBoxIcon.Warning);
                            e.Cancel = true;
                        }
                    }
                }

                this.tstvGroups.EndUpdate();
            }

            log.Debug("/onTVGroupsBeforeCheck");
        }
        
        /// <summary>
        /// After a check change the node is selected, the form is marked dirty only once
        /// initialised, and the new-contacts group text is cleared when no checked groups remain.
        /// </summary>
        private void OnGroupsAfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            log.Debug("onTVGroupsAfterCheck");

            TriStateTreeView tv = (TriStateTreeView)sender;
            if (tv.IsCheckedEventRaised)
            {
                this.tstvGroups.SelectedNode = e.Node;

                log.Debug("\tSelected node: " + e.Node.Text);

                if (m_isFormInitialized)
                    IsFormDirty = true;

                ArrayList groupsToSync = new ArrayList();
                FindSelectedGroups(groupsToSync, this.tstvGroups.Nodes);
                if (groupsToSync.Count == 0)
                    tbGroupForNewContacts.Text = "";
            }

            log.Debug("/onTVGroupsAfterCheck");
        }

        /// <summary>
        /// Copies the admin name and decrypted admin password of the selected database setting into
        /// the admin fields; nothing changes when the selection is cleared.
        /// </summary>
        private void OnDatabase_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lbActDatabases.SelectedItem != null)
            {
                HHCDBSettings dbSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
                tbDBAdmin.Text = dbSetting.AdminUserName;
                tbAdminPassword.Text = dbSetting.AdminPassword.getDecryptedText();
            }
        }

        /// <summary>
        /// Fills the database list from the configured settings; with none configured, the list is
        /// disabled and the database and admin fields come from the last login instead.
        /// </summary>
        private void InitDatabasePanelControls(DTOUserWizardData dtoUserWizardData)
        {
            log.Debug("InitDatabasePanelControls");

            MainController mainController = ((UserWizardController)Controller).GetMainController();
            HHCDBSettings[] dbSettingsList = mainController.ConfigurationManager.DBSettingsList;
            bool newUser = false;
            if (dbSettingsList == null || dbSettingsList.Length == 0)
            {
                lbActDatabases.Enabled = false;

                // Use info from last login-------------------------------------
                DBLoginInfo info = mainController.GetLastLoginInfo();
                tbDatabase.Text = info.CurrentDBFileName;
                tbDBAdmin.Text = info.CurrentUserName;
                // Create new User DBsettings if not exists---------------------
                HHCDBSettings dbSetting = new HHCDBSettings();
                dbSetting.DatabaseFileName = tbDatabase.Text;
                dbSetting.AdminUserName = tbDBAdmin.Text;

                lbActDatabases.DisplayMember = "CurrentDatabase";
                newUser = true;
            }
            else
            {
                lbActDatabases.Enabled = true;

                lbActDatabases.Items.Clear();
                for (int i = 0; i < dbSettingsList.Length; i++)
                {
                    lbActDatabases.Items.Add(dbSettingsList[i]);
                }

                // Sorting is switched on after adding, so index 0 below selects the first setting
                // in sorted order.
                lbActDatabases.Sorted = true;

                lbActDatabases.DisplayMember = "CurrentDatabase";

                if (lbActDatabases.SelectedItem == null)
                    lbActDatabases.SelectedIndex = 0;
            }

            // For a user filter, the admin fields are replaced with the user's DB credentials only
            // when settings existed; on the first-run path the last-login values stay.
            if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
            {
                if ((HHCDBSettings)lbActDatabases.SelectedItem != null)
                    tbDatabase.Text = ((HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase;
                if (newUser == false)
                {
                    tbDBAdmin.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBUserName;
                    tbAdminPassword.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBPassword.getDecryptedText();
                }
            }

            // The add-database button and the admin help link appear only in wizard mode.
            if (this.IsInWizardMode)
            {
                btnAddDatabase.Visible = true;
                llblAdminInfoHelp.Visible = true;
            }
            else
            {
                btnAddDatabase.Visible = false;
                llblAdminInfoHelp.Visible = false;
            }

            log.Debug("/InitDatabasePanelControls");
        }

        /// <summary>
        /// Owner-draw for the user list: non-renewed users are drawn gray and bold when selected,
        /// other selected users use the highlight text colour.
        /// </summary>
        private void OnUsers_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {

            // Draw the background of the ListBox control for each item.
            e.DrawBackground();

            System.Drawing.Brush myBrush = System.Drawing.SystemBrushes.ControlText;
            Font normalFont = e.Font;
            // An index of -1 means there is no item to draw; the background has already been drawn
            // before returning.
            if (e.Index < 0)
                return;
            if (((PELTERIAUser)lbUsers.Items[e.Index]).UserStatus == UserStatus.ITEM_NONRENEWED)
            {
                myBrush = Brushes.Gray;
                if ((e.State & DrawItemState.Selected) > 0)
                    normalFont = new Font(normalFont.FontFamily, normalFont.Size, FontStyle.Bold);
            }
            else if ((e.State & DrawItemState.Selected) > 0)
            {
                myBrush = System.Drawing.SystemBrushes.HighlightText;
            }

            // Draw the current item text based on the current Font 
            // and the custom brush settings.
            e.Graphics.DrawString(lbUsers.Items[e.Index].ToString(),
                normalFont, myBrush, e.Bounds);

        }


        /// <summary>
        /// Outside wizard mode the user list is rebuilt from the cache and the filter's user is
        /// selected; then the DB account fields are loaded from the filter and current setting.
        /// </summary>
        private void InitDBAccountPanelControls(DTOUserWizardData dtoUserWizardData)
        {
            log.Debug("InitDBAccountPanelControls");

            if (this.IsInWizardMode == false)
            {
                lbUsers.Items.Clear();

                DTODBCache cache = GetDatabaseCache();
                PELTERIAUser[] users = cache.UserList;
                // Removing before adding keeps exactly one handler attached however often this
                // runs; removing a handler that is not attached does nothing.
                this.lbUsers.DrawItem -= new DrawItemEventHandler(OnUsers_DrawItem);
                this.lbUsers.DrawItem += new DrawItemEventHandler(OnUsers_DrawItem);
                for (int i = 0; i < users.Length; i++)
                {
                    lbUsers.Items.Add(users[i]);
                }
                lbUsers.DisplayMember = "DBUserName";
                lbUsers.Sorted = true;

                if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
                {
                    for (int i = 0; i < lbUsers.Items.Count; i++)
                    {
                        // This match is an exact, case-sensitive Equals, unlike the upper-cased
                        // comparisons used elsewhere in this class.
                        if (((PELTERIAUser)lbUsers.Items[i]).DBUserName.Equals(((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBUserName))
                        {
                            lbUsers.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }

            // If this changes the selection, OnDatabase_SelectedIndexChanged runs and rewrites the
            // admin name and password fields.
            lbActDatabases.SelectedItem = dtoUserWizardData.CurrentDBSetting;

            if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
            {
                tbDBUserName.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBUserName;
                tbDBPassword.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBPassword.getDecryptedText();
                cbPrivateContacts.Checked = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).SyncPrivateContacts;
                cbSecondaryContacts.Checked = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).SyncSecondaryContacts;

                cbEnableDailyAlerts.Checked = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).EnableDailyAlerts;
                m_dailyAlerts = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).DailyAlerts;
            }

            // Basic accounts cannot sync secondary contacts: the checkbox is forced off and
            // disabled, overriding the value loaded from the user above.
            if (IsAccountBasic(dtoUserWizardData.CurrentFilter.AccountTypeName))
            {
                cbSecondaryContacts.Enabled = false;
                cbSecondaryContacts.Checked = false;
            }

            // The DB login test button is shown only outside wizard mode.
            if (this.IsInWizardMode)
            {
                btnTestActLogin.Visible = false;
            }
            else
            {
                btnTestActLogin.Visible = true;
            }

            if (dtoUserWizardData.CurrentDBSetting != null)
            {
                cbDeleteFromAct.Checked = dtoUserWizardData.CurrentDBSetting.DeleteFromDB;
            }

            log.Debug("/InitDBAccountPanelControls");
        }

        /// <summary>
        /// Loads the PELTERIA account fields and keeps the account type, security flag and plus
        /// type in fields that the field mapping handler reads later.
        /// </summary>
        private void InitPELTERIAAccountPanelControls(DTOUserWizardData dtoUserWizardData)
        {
            log.Debug("InitPELTERIAAccountPanelInfo");
            if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
            {
                tbPELTERIAUserName.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).PELTERIAUserName;
                tbPELTERIAPassword.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).PELTERIAPassword.getDecryptedText();
                cbUseProfile.Checked = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).UseProfile;
                if (dtoUserWizardData.CurrentDBSetting != null)
                {
                    cmbProfile.DataSource = dtoUserWizardData.CurrentDBSetting.SyncProfilesList;
                    cmbProfile.DisplayMember = "Name";
                    cmbProfile.SelectedItem = dtoUserWizardData.CurrentDBSetting.GetSyncProfileByID(((PELTERIAUser)dtoUserWizardData.CurrentFilter).SyncProfileID);
                }
            }

            m_accountTypeName = dtoUserWizardData.CurrentFilter.AccountTypeName;
            m_securityPurchased = dtoUserWizardData.CurrentFilter.SecurityPurchased;
            m_pelteriaPlusType = dtoUserWizardData.CurrentFilter.PELTERIAPlusType;

            if (this.IsInWizardMode)
            {
                MainController mainController = ((UserWizardController)Controller).GetMainController();
                ConfigurationMgr cMgr = mainController.ConfigurationManager;

                // The first-user path needs a settings list that exists but is empty; a null list
                // takes the else branch, which shows the register and password links.
                if (cMgr.DBSettingsList != null && cMgr.DBSettingsList.Length == 0)
                {
                    llblRegister.Visible = false;
                    llblRetrievePassword.Visible = false;;
                    m_isFirstUser = true;
                    
                    // The server picker shows each entry's Data and uses EnumValue as its value;
                    // the other-server box is prefilled and server controls start disabled.
                    cmbSelectServer.DataSource = ResourceUtils.createSyncServersList();
                    cmbSelectServer.DisplayMember = "Data";
                    cmbSelectServer.ValueMember = "EnumValue";
                    tbOtherServerUrl.Text = "https://mware3.vendor.example/PELTERIA2007/";

                    EnableServerControls(false, false);
                }
                else
                {
                    llblRegister.Visible = true;
                    llblRetrievePassword.Visible = true;
                    cmbSelectServer.Visible = false;
                    tbOtherServerUrl.Visible = false;                    
                }
                btnTestPelteriaLogin.Visible = false;
                // The login test button sits lower in wizard mode (y 176) than in settings mode (y
                // 137).
                btnTestPelteriaLogin.Location = new Point(369, 176);
                btnProxy.Visible = true;

                // Controls cause confusion for user
                SetProfileControlsVisible(false);
            }
            else
            {
                llblRegister.Visible = false;
                llblRetrievePassword.Visible = false;;
                btnTestPelteriaLogin.Visible = true;
                btnTestPelteriaLogin.Location = new Point(369, 137);
                btnProxy.Visible = false;

                // Controls cause confusion for user
                SetProfileControlsVisible(false);
            }

            log.Debug("/InitPELTERIAAccountPanelInfo");
        }

        /// <summary>
        /// The argument only matters when no database settings exist; with any settings the profile
        /// controls are hidden regardless.
        /// </summary>
        private void SetProfileControlsVisible(bool visible)
        {
            MainController mainController = ((UserWizardController)Controller).GetMainController();
            HHCDBSettings[] dbSettingsList = mainController.ConfigurationManager.DBSettingsList;
            if (dbSettingsList == null || dbSettingsList.Length == 0)
            {
                cbUseProfile.Visible = visible;
                btnCreateProfile.Visible = visible;
                cmbProfile.Visible = visible;
                lblSelectProfile.Visible = visible;
            }
            else
            {
                cbUseProfile.Visible = false;
                btnCreateProfile.Visible = false;
                cmbProfile.Visible = false;
                lblSelectProfile.Visible = false;
            }
        }

        /// <summary>
        /// Selects the radio button matching SyncAllContacts and builds the group tree only when
        /// both a database cache and a current filter exist.
        /// </summary>
        private void InitContactsPanelControls(DTOUserWizardData dtoUserWizardData)
        {
            log.Debug("InitContactsPanelControls");

            DTODBCache cache = GetDatabaseCache();
            if (dtoUserWizardData.CurrentFilter.SyncAllContacts)
                rbSyncAllContacts.Checked = true;
            else
                rbSyncContactsInGroups.Checked = true;

            // Read after the radio button is set, so Advanced is enabled exactly for group-based
            // sync.
            btnAdvanced.Enabled = !rbSyncAllContacts.Checked;

            if (cache != null)
            {
                ISyncFilter syncFilter = ((DTOUserWizardData)Controller.Data).CurrentFilter;
                if (syncFilter != null)
                    InitGroups(cache.GroupList, syncFilter.FullName);
            }

            log.Debug("/InitContactsPanelControls");
        }

        /// <summary>
        /// Builds the group tree from the top-level groups, keeping the auto-sync parent but
        /// skipping other groups whose names contain the prefix, and looks in the parent's
        /// sub-groups for the child named prefix plus fullName.
        /// </summary>
        private void InitGroups(PELTERIAGroup[] pelteriaGroupList, String fullName)
        {
            log.Debug("InitGroups");

            // The tree is cleared before BeginUpdate, then filled and the checked groups restored
            // before EndUpdate.
            this.tstvGroups.Nodes.Clear();
            this.tstvGroups.BeginUpdate();

            PELTERIAGroup group = null;
            PELTERIAGroup syncGroup = null;
            ArrayList topList = new ArrayList();
            PELTERIAGroup grp = null;
            for (int i = 0; i < pelteriaGroupList.Length; i++)
            {
                group = pelteriaGroupList[i];
                if (group == null)
                    continue;

                // With fullName "Sales", the parent "-Auto-Sync-PELTERIA-" is kept and its child
                // "-Auto-Sync-PELTERIA-Sales" becomes syncGroup; a top-level group named
                // "-Auto-Sync-PELTERIA-Other" is skipped.
                if (group.Name.Equals("-Auto-Sync-PELTERIA-"))
                {
                    if (group.SubGroupList != null)
                    {
                        for (int j = 0; j < group.SubGroupList.Count; j++)
                        {
                            grp = (PELTERIAGroup)group.SubGroupList[j];
                            if (grp != null)
                                if (grp.Name.Equals("-Auto-Sync-PELTERIA-" + fullName))
                                    syncGroup = grp;
                        }
                    }
                }
                else
                {
                    if (group.Name.IndexOf("-Auto-Sync-PELTERIA-") != -1)
                        continue;
                }

                // Duplicates, as judged by ArrayList.Contains, are added only once.
                if (!topList.Contains(group))
                    topList.Add(group);
            }

            // With no matching child, a new in-memory sync group is made and either added to the
            // existing parent in topList or placed under a new parent that is appended.
            if (syncGroup == null)
            {
                if (!fullName.Equals(""))
                {
                    syncGroup = new PELTERIAGroup();
                    syncGroup.Name = "-Auto-Sync-PELTERIA-" + fullName;
                    syncGroup.Description = "PELTERIA Auto Sync group";

                    PELTERIAGroup parentGroup = new PELTERIAGroup();
                    parentGroup.Name = "-Auto-Sync-PELTERIA-";
                    parentGroup.Description = "Do not change these groups or manually add contacts to them";

                    if (parentGroup.SubGroupList == null)
                    {
                        parentGroup.SubGroupList = new ArrayList();
                    }
                    parentGroup.SubGroupList.Add(syncGroup);

                    bool match = false;
                    for (int i = 0; i < topList.Count; i++)
                    {
                        if (((PELTERIAGroup)(topList[i])).Name.Equals(parentGroup.Name))
                        {
                            match = true;

                            if (((PELTERIAGroup)(topList[i])).SubGroupList == null)
                            {
                                ((PELTERIAGroup)(topList[i])).SubGroupList = new ArrayList();
                            }
                            ((PELTERIAGroup)(topList[i])).SubGroupList.Add(syncGroup);
                        }
                    }

                    if (!match)
                        topList.Add(parentGroup);
                }
                else
                {
                    // With an empty fullName no child is created; the method only makes sure an
                    // auto-sync parent with a sub-group list is present.
                    PELTERIAGroup parentGroup = new PELTERIAGroup();
                    parentGroup.Name = "-Auto-Sync-PELTERIA-";
                    parentGroup.Description = "Do not change these groups or manually add contacts to them";

                    if (parentGroup.SubGroupList == null)
                    {
                        parentGroup.SubGroupList = new ArrayList();
                    }

                    bool match = false;
                    for (int i = 0; i < topList.Count; i++)
                    {
                        if (((PELTERIAGroup)(topList[i])).Name.Equals(parentGroup.Name))
                        {
                            match = true;

                            if (((PELTERIAGroup)(topList[i])).SubGroupList == null)
                            {
                                ((PELTERIAGroup)(topList[i])).SubGroupList = new ArrayList();
                            }
                        }
                    }
                    if (!match)
                        topList.Add(parentGroup);
                }

                // no sync group matched - load top level groups
                for (int i = 0; i < pelteriaGroupList.Length; i++)
                {
                    if (!topList.Contains(pelteriaGroupList[i]))
                        topList.Add(pelteriaGroupList[i]);
                }
            }

            // The tree is loaded from topList, then InitSelectedGroupsToSync applies the checked
            // state for fullName.
            GroupHelper.loadTreeView((PELTERIAGroup[])topList.ToArray(typeof(PELTERIAGroup)), this.tstvGroups);
            InitSelectedGroupsToSync(fullName);

            this.tstvGroups.EndUpdate();

            log.Debug("/InitGroups");
        }

        /// <summary>
        /// Returns the first cached user whose DB user name matches case-insensitively, or null
        /// when none does.
        /// </summary>
        private PELTERIAUser GetPELTERIAUserFromCache(PELTERIAUser[] userList, string dbUserName)
        {
            PELTERIAUser user;
            for (int i = 0; i < userList.Length; i++)
            {
                user = userList[i];
                if (user.DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
                {
                    return user;
                }
            }
            return null;
        }
    }
}
