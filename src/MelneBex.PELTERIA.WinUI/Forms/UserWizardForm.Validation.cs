/*
 * Collects the user wizard's control values into a sync filter, which is either a PELTERIAUser or
 * a SyncProfile, and registers the result with the selected database setting. GetWizardData reads
 * the filter from the controller's DTOUserWizardData and fills it from controls and m_ fields. For
 * a profile in wizard mode it calls CreatePELTERIAUser to build a user from that profile. The
 * _next validators only check that required text or checked items are present for one wizard view.
 * The fuller validators run connection tests, store their results in control Tag values, and mark
 * each field through FormValidator.FieldIsValid and the dialog error provider.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using log4net;

using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.CommunicationManager;


namespace MelneBex.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Form to handle the Creation of an PELTERIA Account
    /// </summary>
    public partial class UserWizardForm : BaseWizardForm
    {
        /// <summary>
        /// Constructs the User and Assigns it to the IProvider data member
        /// </summary>
        /// <returns></returns>
        protected override Object GetWizardData()
        {
            log.Debug("GetWizardData");

            // The filter taken from data is the same object held in data.CurrentFilter, so every
            // assignment to filter below also changes the data this method returns.
            DTOUserWizardData data = (DTOUserWizardData)Controller.Data;

            ISyncFilter filter = data.CurrentFilter;
            MainController controller = ((UserWizardController)Controller).GetMainController();
            // These app settings are only read for UsePassword, which with SecurityPurchased turns
            // off export and calendar export.
            PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)controller.ConfigurationManager.AppSettings;

            // If we are not in this state then we will default with the values from the filter when the form and data were loaded.
            if (!IsInWizardMode || !cbUseProfile.Checked)
            {
                // USER - START
                if (filter is PELTERIAUser)
                {
                    // The switch check below runs only when a database setting was already chosen.
                    // On the first pass CurrentDBSetting is null and it is first set near the end
                    // of the method.
                    if (data.CurrentDBSetting != null)
                    {
                        //before overwritting previous database info, check if this is a change of database in this form
                        //if yes, we need to remove the user info from previous selection so we can load new database with userinfo
                        if (!data.CurrentDBSetting.CurrentDatabase.Equals(((HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase))
                        {
                            // When the selected database differs from the stored one, the user is
                            // looked up in the old database's cache and removed from the old
                            // setting before the setting is replaced. Without this, the old
                            // setting would keep an entry for the user.
                            MainController mainController = ((UserWizardController)Controller).GetMainController();
                            DTODBCache dbCache = mainController.GetDBCache(data.CurrentDBSetting.CurrentDatabase);
                            PELTERIAUser user = GetPELTERIAUserFromCache(dbCache.UserList, ((PELTERIAUser)data.CurrentFilter).DBUserName);
                            // An empty user name is rebuilt from the old setting first, because
                            // RemovePELTERIAUser is given the name as its key.
                            if (user.PELTERIAUserName.Equals("")) user.PELTERIAUserName = data.CurrentDBSetting.GetPELTERIAUserName(user, data.CurrentDBSetting);//issue 657
                            data.CurrentDBSetting.RemovePELTERIAUser(user, user.PELTERIAUserName);
                        }

                        // The selection is stored here, and email settings collected in
                        // ValidateDBAccountData replace the setting's own settings when present.
                        data.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
                        if (m_emailSettings != null) data.CurrentDBSetting.EmailSettings = m_emailSettings;
                    }

                    // Set the database fields that are not bound directly to the filter.
                    PELTERIAUser cachedUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, tbDBUserName.Text);
                    // The cache lookup can return null when no database user matches the text box.
                    // In that case id and FullName keep the values they had when the filter was
                    // loaded.
                    if (cachedUser != null) ((PELTERIAUser)filter).id = cachedUser.id;
                    if (cachedUser != null) ((PELTERIAUser)filter).FullName = cachedUser.FullName;
                    filter.AccountTypeName = m_accountTypeName;
                    filter.SecurityPurchased = m_securityPurchased;
                    //Issue#120
                    ((PELTERIAUser)filter).PELTERIAUserName = tbPELTERIAUserName.Text.Trim();
                    
                    ((PELTERIAUser)filter).PELTERIAPassword = new Password(tbPELTERIAPassword.Text);

                    ((PELTERIAUser)filter).UseProfile = cbUseProfile.Checked;

                    ((PELTERIAUser)filter).IsBrowseUser = m_isBrowseUser;
                    // A browse user always gets one-way sync, whatever m_OneWaySync holds.
                    if (m_isBrowseUser) ((PELTERIAUser)filter).OneWaySync = true;
                    else ((PELTERIAUser)filter).OneWaySync = m_OneWaySync;

                    // Export is forced off for a basic account, or when security was purchased and
                    // the app uses passwords. For example, a basic account with m_AllowExport true
                    // still ends with AllowExport false.
                    if ((((PELTERIAUser)filter).SecurityPurchased && appSettings.UsePassword) || IsAccountBasic(m_accountTypeName)) ((PELTERIAUser)filter).AllowExport = false; 
                    else 
                        ((PELTERIAUser)filter).AllowExport = m_AllowExport;

                    // Import is forced off only for basic accounts, so the security and password
                    // rule does not apply here.
                    if (IsAccountBasic(m_accountTypeName)) ((PELTERIAUser)filter).AllowImport = false; 
                    else  
                        ((PELTERIAUser)filter).AllowImport = m_AllowImport;

                    ((PELTERIAUser)filter).AllowSendAllData = m_AllowSendAllData;

                    // Calendar export follows the same two-part rule as AllowExport.
                    if ((((PELTERIAUser)filter).SecurityPurchased && appSettings.UsePassword) || IsAccountBasic(m_accountTypeName)) ((PELTERIAUser)filter).AllowCalendarExport = false;
                    else
                        ((PELTERIAUser)filter).AllowCalendarExport = m_AllowCalendarExport;

                    // Calendar import follows the same basic-only rule as AllowImport.
                    if (IsAccountBasic(m_accountTypeName)) ((PELTERIAUser)filter).AllowCalendarImport = false;
                    else 
                        ((PELTERIAUser)filter).AllowCalendarImport = m_AllowCalendarImport;
                    
                    ((PELTERIAUser)filter).IsOneWaySyncChanged = m_isOneWaySyncChanged;
                    ((PELTERIAUser)filter).IsAllowExportChanged = m_isAllowExportChanged;
                    ((PELTERIAUser)filter).IsAllowImportChanged = m_isAllowImportChanged;
                    ((PELTERIAUser)filter).IsAllowCalendarExportChanged = m_isAllowCalendarExportChanged;
                    ((PELTERIAUser)filter).IsAllowCalendarImportChanged = m_isAllowCalendarImportChanged;
                    ((PELTERIAUser)filter).IsAllowSendAllDataChanged = m_isAllowSendAllDataChanged;

                    ((PELTERIAUser)filter).PELTERIAPlusType = m_pelteriaPlusType;
                    ((PELTERIAUser)filter).IsSyncProductsChanged = m_isSyncProductsChanged;

                    // We are building a profile so notify the user that the account will be detached from the profile
                    if (((PELTERIAUser)filter).UseProfile && 
                        !(GlobalUtils.Dialog(ResourceMgr.getResourceString("warn.profile.detached"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK))
                    {
                        // If the detach warning is cancelled, the method returns early. Fields
                        // assigned above stay on the filter, but the group, activity and
                        // field-info settings below are skipped, and the user is not added to the
                        // database setting.
                        DialogResult = DialogResult.Cancel;
                        return data;
                    }

                    // If we are using a profile then set the Profile Id
                    if (cbUseProfile.Checked)
                    {
                        // With no profile selected, SyncProfileID keeps its previous value rather
                        // than being cleared.
                        if (((SyncProfile)cmbProfile.SelectedValue) != null)
                            ((PELTERIAUser)filter).SyncProfileID = ((SyncProfile)cmbProfile.SelectedValue).id;
                    }
                    else (((PELTERIAUser)filter)).SyncProfileID = "";

                    ((PELTERIAUser)filter).DBUserName = tbDBUserName.Text;
                    ((PELTERIAUser)filter).DBPassword = new Password(tbDBPassword.Text);
                    ((PELTERIAUser)filter).SyncPrivateContacts = cbPrivateContacts.Checked;
                    // Secondary contacts are forced off for basic accounts, in the same way as
                    // import.
                    if (IsAccountBasic(m_accountTypeName)) ((PELTERIAUser)filter).SyncSecondaryContacts = false;
                    else  
                        ((PELTERIAUser)filter).SyncSecondaryContacts = cbSecondaryContacts.Checked;

                    //dailyAlerts settings
                    ((PELTERIAUser)filter).EnableDailyAlerts = cbEnableDailyAlerts.Checked;
                    // The form's m_dailyAlerts object is created on demand and then assigned to
                    // the filter.
                    if (m_dailyAlerts == null) m_dailyAlerts = new EmailDailyAlerts();
                    ((PELTERIAUser)filter).DailyAlerts = m_dailyAlerts;                
                }
                // USER - STOP

                // PROFILE - START

                // Applies to both Users and Profiles            

                filter.SyncAllContacts = false;
                // From here on the code applies to both users and profiles.
                if (rbSyncAllContacts.Checked) filter.SyncAllContacts = true;

                // selectedNodes receives the checked groups found by the recursive walk over the
                // group tree. syncGroups receives the strings stored on the filter.
                ArrayList selectedNodes = new ArrayList();
                ArrayList syncGroups = new ArrayList();
                FindSelectedGroups(selectedNodes, tstvGroups.Nodes);
                
                string syncGroup = "";
                // For a profile, a group whose name starts with the auto-sync prefix is stored as
                // the prefix itself, or as an empty string for a Pro account. Every other group is
                // stored by id. For example, a Pro profile with one auto group and one group "g2"
                // gives ["", "g2"].
                for (int i = 0; i < selectedNodes.Count; i++)
                {
                    if (filter is SyncProfile && 
                        ((PELTERIAGroup)selectedNodes[i]).Name.StartsWith("-Auto-Sync-PELTERIA-"))
                    {  
                        if (!IsAccountPro(filter.AccountTypeName)) 
                            syncGroup = "-Auto-Sync-PELTERIA-";
                        else 
                            syncGroup = "";
                        syncGroups.Add(syncGroup);
                    }
                    else
                    {
                        syncGroup = ((PELTERIAGroup)selectedNodes[i]).id;
                        syncGroups.Add(syncGroup);
                    }
                }

                // ToArray with typeof(String) is needed to get a String[]. No selected groups
                // gives an empty array.
                filter.GroupsToSyncGUIDs = (String[])syncGroups.ToArray(typeof(String));
                // This assumes m_selectedNewContactGroup is set, which ValidateContactsData_next's
                // required text box is meant to reflect.
                filter.GroupForNewContactsGUID = m_selectedNewContactGroup.id;
                
                // Entry accounts never sync activities, whatever the check box shows.
                if (IsAccountEntry(filter.AccountTypeName)) filter.SyncActivities = false;
                else 
                    filter.SyncActivities = cbSyncActivities.Checked;

                filter.SyncClearedActivities = cbSyncClearedActivities.Checked;

                // A combo with no selection leaves the value that was on the filter when it was
                // loaded. The same applies to the starting and ending combos.
                if (cmbScheduled.SelectedValue != null)
                    filter.SyncActivitiesFor = (SyncActivitiesFor)cmbScheduled.SelectedValue;
                
                if (cmbStarting.SelectedValue != null)
                    filter.SyncActivitiesStarting = (SyncStartBefore)cmbStarting.SelectedValue;
                
                if (cmbEnding.SelectedValue != null)
                    filter.SyncActivitiesEnding = (SyncEndAfter)cmbEnding.SelectedValue;

                if (!cbSyncNH.Checked)
                {
                    // Turning the NH sync off zeroes both counts, so no stale counts survive.
                    filter.NumberHToSync = 0;
                    filter.NumberNToSync = 0;
                }
                else
                {
                    // When the NH sync is on, a combo without a selection keeps the filter's
                    // earlier count.
                    if (cmbNumberHToSync.SelectedValue != null)
                        filter.NumberHToSync = (NumberHToSync)cmbNumberHToSync.SelectedValue;

                    if (cmbNumberNToSync.SelectedValue != null)
                        filter.NumberNToSync = (NumberNToSync)cmbNumberNToSync.SelectedValue;
                }

                filter.SyncOpportunities = cbSyncOpportunities.Checked;
                // Products come from m_syncProducts, which is set outside this method, rather than
                // from a control read here.
                filter.SyncProducts = m_syncProducts;

                // Mark fields for MappedToQSales
                filter.MapQSalesFields = cbQSales.Checked; 

                // The four type, process and status lists come from helper methods that read the
                // form's checked list boxes.
                filter.ActivityTypesToSync = GetSelectedActivityTypes();
                filter.NHTypesToSync = GetSelectedNHTypes();

                filter.ProcessesToSync = GetSelectedProcesses();
                filter.StatusesToSync = GetSelectedStatuses();

                // Clearing this flag makes later ValidatePELTERIAAccountData calls skip the server
                // account status request.
                m_isFirstUser = false;

                // PROFILE - STOP

                // USER - START
                controller = ((UserWizardController)Controller).GetMainController();

                // Field info lists are needed before the user is added. If the filter has none,
                // they are taken from the cached database user, and the sync config is given them
                // first.
                if (filter is PELTERIAUser)
                {
                    // Set FieldInfo from the PELTERIAUser
                    if (filter.DTOFieldInfoList == null)
                    {
                        //Issue#163
                        DTODBCache dbCache = GetDatabaseCache();
                        // The user is looked up by the database user name in the text box.
                        PELTERIAUser user = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, tbDBUserName.Text);
                        // Field info is generated for the user only when either the contact list
                        // or the opportunity list is missing. CreateFieldInfoListDataForUser
                        // receives the plain-text passwords and the database cache.
                        if (user.DTOFieldInfoList == null || user.DTOOpportunityFieldInfoList == null)
                            controller.CreateFieldInfoListDataForUser((HHCDBSettings)lbActDatabases.SelectedItem, tbDBUserName.Text, tbDBPassword.Text,
                                                                        dbCache, false, filter.AccountTypeName);
                        ((HHCDBSettings)lbActDatabases.SelectedItem).SyncConfig.setFieldInfoList(user.DTOFieldInfoList, user);
                        // FieldInfoList is read after setFieldInfoList, so the filter gets
                        // whatever the sync config call left on the user.
                        filter.FieldInfoList = user.FieldInfoList;

                        //---
                        ((HHCDBSettings)lbActDatabases.SelectedItem).SyncConfig.setOpportunityFieldInfoList(user.DTOOpportunityFieldInfoList, user);
                        // Opportunity lists follow the same order: the config call first, then the
                        // copy to the filter.
                        filter.OpportunityFieldInfoList = user.OpportunityFieldInfoList;
                    }
                    else
                    {
                        ((HHCDBSettings)lbActDatabases.SelectedItem).SyncConfig.setFieldInfoList(((PELTERIAUser)filter).DTOFieldInfoList, (PELTERIAUser)filter);
                        // If the filter already carries DTO lists, those lists are pushed through
                        // the sync config, and the filter's own resulting lists are kept.
                        filter.FieldInfoList = ((PELTERIAUser)filter).FieldInfoList;

                        //---
                        ((HHCDBSettings)lbActDatabases.SelectedItem).SyncConfig.setOpportunityFieldInfoList(((PELTERIAUser)filter).DTOOpportunityFieldInfoList, (PELTERIAUser)filter);
                        filter.OpportunityFieldInfoList = ((PELTERIAUser)filter).OpportunityFieldInfoList;
                    }
                }
                else
                {
                    // A profile outside wizard mode that has no lists borrows both the contact
                    // lists and the DTO lists from the database admin user in the cache.
                    if (filter.DTOFieldInfoList == null && !IsInWizardMode)
                    {
                        DTODBCache dbCache = GetDatabaseCache();
                        PELTERIAUser user = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, data.CurrentDBSetting.AdminUserName);
                        filter.FieldInfoList = user.FieldInfoList;
                        filter.DTOFieldInfoList = user.DTOFieldInfoList;
                    }
                    
                    // Opportunity lists are borrowed separately, so a profile that lacks only one
                    // kind gets only that kind.
                    if (filter.DTOOpportunityFieldInfoList == null && !IsInWizardMode)
                    {
                        DTODBCache dbCache = GetDatabaseCache();
                        PELTERIAUser user = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, data.CurrentDBSetting.AdminUserName);
                        filter.OpportunityFieldInfoList = user.OpportunityFieldInfoList;
                        filter.DTOOpportunityFieldInfoList = user.DTOOpportunityFieldInfoList;
                    }
                }
                // USER - STOP
            }
            // The cache is read even when the block above was skipped, because culture and
            // currency come from it in both branches below.
            DTODBCache cache = GetDatabaseCache();

            if (filter is PELTERIAUser)
            {
                // A user is always stored under the database currently selected in the list box,
                // together with the delete option, culture and currency from the cache.
                data.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
                data.CurrentDBSetting.AddPELTERIAUser((PELTERIAUser)filter);
                data.CurrentDBSetting.DeleteFromDB = cbDeleteFromAct.Checked;//Issue#39
                data.CurrentDBSetting.CultureInfoName = cache.CultureInfoName;
                data.CurrentDBSetting.CurrencyISO = cache.CurrencyISO;

            }
            else
            {
                // A profile is turned into a user and stored only in wizard mode. Outside wizard
                // mode the profile changes remain only on the filter.
                if (IsInWizardMode) //Only want to transfer data to the current config when in Wizard Mode, otherwise it just ignores
                {
                    // CreatePELTERIAUser copies the profile's sync settings onto a new user that
                    // carries this form's account fields.
                    PELTERIAUser user = CreatePELTERIAUser((SyncProfile)filter);
                    data.CurrentDBSetting.AddPELTERIAUser(user);
                    data.CurrentDBSetting.DeleteFromDB = cbDeleteFromAct.Checked;//Issue#39
                    data.CurrentDBSetting.CultureInfoName = cache.CultureInfoName;
                    data.CurrentDBSetting.CurrencyISO = cache.CurrencyISO;
                    
                }
            }

            log.Debug("/GetWizardData");
            return data;
        }

        /// <summary>
        /// Creates an PELTERIAUser based on a SyncProfile. If we are in Wizard mode this is used to build
        /// Profile users.
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private PELTERIAUser CreatePELTERIAUser(SyncProfile profile)
        {
            // The new user takes its per-account fields from the form and its sync settings from
            // the profile.
            log.Debug("CreatePELTERIAUser");

            PELTERIAUser retVal = new PELTERIAUser();
            // The cached database user supplies id and FullName. No null check is made here,
            // unlike GetWizardData.
            PELTERIAUser cachedUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, tbDBUserName.Text);
            retVal.id = cachedUser.id;
            retVal.FullName = cachedUser.FullName;
            retVal.PELTERIAUserName = tbPELTERIAUserName.Text;
            retVal.PELTERIAPassword = new Password(tbPELTERIAPassword.Text);
            retVal.UseProfile = cbUseProfile.Checked;
            // Unlike GetWizardData, this method copies the permission fields unchanged, without
            // the browse-user or account-type restrictions.
            retVal.OneWaySync = m_OneWaySync;
            retVal.AllowExport = m_AllowExport;
            retVal.AllowImport = m_AllowImport;
            retVal.AllowCalendarExport = m_AllowCalendarExport;
            retVal.AllowCalendarImport = m_AllowCalendarImport;

            // As in GetWizardData, the shared m_dailyAlerts is created on demand so the new user
            // never gets a null DailyAlerts.
            if (m_dailyAlerts == null) m_dailyAlerts = new EmailDailyAlerts();
            retVal.AllowSendAllData = m_AllowSendAllData;
            // Daily alerts come from m_enableDailyAlerts here, while GetWizardData reads the check
            // box instead.
            retVal.EnableDailyAlerts = m_enableDailyAlerts;
            retVal.DailyAlerts = m_dailyAlerts;

            // When UseProfile is set, a profile must be selected. Otherwise the cast and the .id
            // access fail on a null SelectedValue.
            if (retVal.UseProfile)
                retVal.SyncProfileID = ((SyncProfile)cmbProfile.SelectedValue).id;
            else
                retVal.SyncProfileID = "";

            retVal.DBUserName = tbDBUserName.Text;
            retVal.DBPassword = new Password(tbDBPassword.Text);
            retVal.SyncPrivateContacts = cbPrivateContacts.Checked;
            retVal.SyncSecondaryContacts = cbSecondaryContacts.Checked;


            // From here on, every sync setting is taken from the profile, so the user's behaviour
            // follows the profile.
            retVal.SyncAllContacts = profile.SyncAllContacts;
            retVal.GroupsToSyncGUIDs = profile.GroupsToSyncGUIDs;
            retVal.GroupForNewContactsGUID = profile.GroupForNewContactsGUID;
            retVal.SyncActivities = profile.SyncActivities;
            retVal.SyncActivitiesFor = profile.SyncActivitiesFor;
            retVal.SyncActivitiesStarting = profile.SyncActivitiesStarting;
            retVal.SyncActivitiesEnding = profile.SyncActivitiesEnding;
            retVal.SyncClearedActivities = profile.SyncClearedActivities;
            retVal.NumberHToSync = profile.NumberHToSync;
            retVal.NumberNToSync = profile.NumberNToSync;
            retVal.ActivityTypesToSync = profile.ActivityTypesToSync;
            retVal.NHTypesToSync = profile.NHTypesToSync;
            // These two list references are replaced below by the results of the FieldMapUtil
            // clone calls.
            retVal.FieldInfoList = profile.FieldInfoList;
            retVal.OpportunityFieldInfoList = profile.OpportunityFieldInfoList;
            retVal.SyncOpportunities = profile.SyncOpportunities;
            retVal.SyncProducts = profile.SyncProducts;
            retVal.ProcessesToSync = profile.ProcessesToSync;
            retVal.StatusesToSync = profile.StatusesToSync;
            retVal.AlwaysSyncContactsCreatedByPELTERIA = profile.AlwaysSyncContactsCreatedByPELTERIA;
            retVal.FilterActivitiesStartDate = profile.FilterActivitiesStartDate;
            retVal.FilterByActivitesStartDate = profile.FilterByActivitesStartDate;
            retVal.FilterByOpenActivites = profile.FilterByOpenActivites;
            retVal.UserInfoList = profile.UserInfoList;
            retVal.AccountTypeName = profile.AccountTypeName;
            // Set the value on the PELTERIAUser
            retVal.MapQSalesFields = profile.MapQSalesFields;
            
            //GUIDMIGRATION - START
            //DTOs to Object Instance
            retVal.FieldInfoList = FieldMapUtil.CloneFieldInfoList(profile.FieldInfoList);
            // The DTO lists are also passed through FieldMapUtil, so every field and opportunity
            // list on the user comes from a clone call rather than the profile's own reference.
            retVal.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(profile.DTOFieldInfoList);
            
            retVal.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(profile.OpportunityFieldInfoList);
            retVal.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(profile.DTOOpportunityFieldInfoList);
            //GUIDMIGRATION - END

            retVal.OpportunityUserInfoList = profile.OpportunityUserInfoList;

            log.Debug("/CreatePELTERIAUser");
            return retVal;
        }

        /// <summary>
        /// Validates the current Control View.
        /// </summary>
        /// <param name="viewState"></param>
        /// <returns></returns>
        private bool ValidateCurrentViewData_next(int viewState)
        {
            // Each view index maps to one required-input check. Index 6, and any index other than
            // 0 to 5 and 7, passes with true.
            if (viewState == 0) return ValidateDatabaseData_next();
            if (viewState == 1) return ValidateDBAccountData_next();
            if (viewState == 2) return ValidatePELTERIAAccountData_next();
            if (viewState == 3) return ValidateContactsData_next();
            if (viewState == 4) return ValidateActivitiesData_next();
            if (viewState == 5) return ValidateNHData_next();
            if (viewState == 7) return ValidateOpportunitiesData_next();

            return true;
        }
        private bool ValidateDatabaseData_next()
        {
            // The non-short-circuit & runs both validators, so every empty field is checked even
            // when the first one fails.
            FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            bool retVal = ValidateData(this.tbDatabase) &
                          ValidateData(this.tbDBAdmin);

            return retVal;
        }
        private bool ValidateDBAccountData_next()
        {
            FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            // Only the database user name is required on this view. An empty password passes.
            bool retVal = ValidateData(this.tbDBUserName);
            return retVal;
        }
        private bool ValidatePELTERIAAccountData_next()
        {
            FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            // Both the user name and the password must have text. The & evaluates both checks.
            bool retVal = ValidateData(this.tbPELTERIAUserName) &
                          ValidateData(this.tbPELTERIAPassword);
            return retVal;
        }
        private bool ValidateContactsData_next()
        {
            FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            // The group for new contacts is checked through its display text box.
            bool retVal = ValidateData(this.tbGroupForNewContacts);
            return retVal;
        }
        private bool ValidateActivitiesData_next()
        {
            bool retVal = true;
            // Activity types are required only when activity sync is checked. Otherwise the view
            // passes.
            if (cbSyncActivities.Checked)
            {
                FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);
                retVal = ValidateData(this.clbActivities);
            }
            return retVal;
        }
        private bool ValidateNHData_next()
        {
            bool retVal = true;
            // The NH types list is required only when NH sync is on.
            if (cbSyncNH.Checked)
            {
                FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);
                retVal = ValidateData(this.clbNHistories);
            }
            return retVal;
        }
        private bool ValidateOpportunitiesData_next()
        {
            bool retVal = true;
            if (cbSyncOpportunities.Checked)
            {
                FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);
                // Both the process list and the status list need at least one checked item, and &
                // checks both.
                retVal = ValidateData(this.clbProcesses) & ValidateData(this.clbOppsStatus);
            }
            return retVal;
        }



        /// <summary>
        /// Validates the Database Data
        /// </summary>
        /// <returns></returns>
        private bool ValidateDatabaseData()
        {
            FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            // Unlike the _next version, FieldIsValid attaches a resource message to each failing
            // control through the error provider. The & marks both controls.
            bool retVal = FormValidator.FieldIsValid(this.epDialogErrorProvider, this.tbDatabase, WinUIUtils.getResourceString("warn.database.cannot.empty"), ValidateData) &
                          FormValidator.FieldIsValid(this.epDialogErrorProvider, this.tbDBAdmin, WinUIUtils.getResourceString("warn.admin.cannot.empty"), ValidateData);
            if (!retVal)
            {
                // Only one message box is shown. An empty database wins, so when both fields are
                // empty only the database warning appears.
                if (tbDatabase.Text == "")
                    GlobalUtils.Message(WinUIUtils.getResourceString("warn.database.cannot.empty"), MessageBoxIcon.Warning);
                else GlobalUtils.Message(WinUIUtils.getResourceString("warn.admin.cannot.empty"), MessageBoxIcon.Warning);
            }
            return retVal;
        }
        /// <summary>
        /// Validates the Admin Data
        /// </summary>
        /// <returns></returns>
        private bool ValidateDBAccountData()
        {
            string databaseFileName = "";
            // The file to test comes from the selected database when there is one, otherwise from
            // the database text box.
            if (lbActDatabases.SelectedItem != null)
                databaseFileName = ((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName;
            else databaseFileName = tbDatabase.Text;

            FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            FormValidator.ControlValidator ValidateDatabaseData = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            FormValidator.ControlValidator ValidateEmailSettings = new FormValidator.ControlValidator(FormValidator.IsDataValid);

            // The connection test result is stored in the password box's Tag before the
            // IsDataValid validator runs on that box below.
            tbDBPassword.Tag = (Object)TestDatabaseConnection(tbDBUserName.Text, tbDBPassword.Text, databaseFileName);
            // Email settings are taken from the selected database only if none were set earlier,
            // so settings entered on the form take precedence.
            if (m_emailSettings == null && lbActDatabases.SelectedItem != null) 
                m_emailSettings = ((HHCDBSettings)lbActDatabases.SelectedItem).EmailSettings;

            if (m_dailyAlerts == null) m_dailyAlerts = new EmailDailyAlerts();

            
            DTOUserWizardData data = (DTOUserWizardData)Controller.Data; 
            PELTERIAUser filter = (PELTERIAUser)data.CurrentFilter;
            // The current filter must be a PELTERIAUser here, because the cast fails for a profile
            // filter.
            filter.DailyAlerts = m_dailyAlerts;
            // The daily-alerts check box gets a Tag of true or false. The email-settings validator
            // below reads that Tag.
            if (cbEnableDailyAlerts.Checked && m_dailyAlerts == null && m_emailSettings == null)
            {
                cbEnableDailyAlerts.Tag = false;
            }
            else cbEnableDailyAlerts.Tag = true;

            // All three checks run through &, so the user name, the connection result and the
            // email settings are all marked on failure. The password field shows
            // m_dbConnectionErrorMessage.
            bool retVal =
                FormValidator.FieldIsValid(this.epDialogErrorProvider, this.tbDBUserName, WinUIUtils.getResourceString("warn.admin.cannot.empty"), ValidateData) &
                FormValidator.FieldIsValid(this.epDialogErrorProvider, this.tbDBPassword, m_dbConnectionErrorMessage, ValidateDatabaseData) &
                FormValidator.FieldIsValid(this.epDialogErrorProvider, this.cbEnableDailyAlerts, "Add email setttings and email addresses ", ValidateEmailSettings);

            // A recorded connection error is only logged, and the error provider carries its text.
            // Without one, the admin-empty warning is shown.
            if (!retVal) 
            {
                //Error occurred in connection to database or email settings not defined.Display proper error message
                
                    if (m_dbConnectionErrorMessage != "")
                        log.Warn("DB connection error");
                    else
                        GlobalUtils.Message(WinUIUtils.getResourceString("warn.admin.cannot.empty"), MessageBoxIcon.Warning);

               
                }
            
            return retVal;


        }
        /// <summary>
        /// Validates the PELTERIA Account Data
        /// </summary>
        /// <returns></returns>
        private bool ValidatePELTERIAAccountData()
        {
            FormValidator.ControlValidator ValidateData = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            FormValidator.ControlValidator ValidatePELTERIAUserConnection = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            FormValidator.ControlValidator ValidatePELTERIAPasswordExists = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            // The default response stands in when the server check below is skipped.
            DTOAccountStatusResponse accountResponse = new DTOAccountStatusResponse();

            //check if account exists on the sync server
            try
            {
                //Check if this is new user addition/first user of database
                //If new user is added from a different database than its previous one
                if (m_isFirstUser && !cmbSelectServer.Visible)

                {
                    string Message = "Validating username " + tbPELTERIAUserName.Text;
                    DisplayProgressForm(Message);
                    PELTERIAHttpManager pelteriaHttpManager = new PELTERIAHttpManager();
                    accountResponse = pelteriaHttpManager.AccountStatusRequest(@"https://sync.example/server/", tbPELTERIAUserName.Text, tbPELTERIAPassword.Text);
                    // A null response, or one saying the account does not exist, clears
                    // m_isUserExistInPELTERIAServer. This code never sets it to true.
                    if (accountResponse == null || (accountResponse != null && !accountResponse.IsAccountExistOnServer)) m_isUserExistInPELTERIAServer = false;
      
                    MainController mainController = ((UserWizardController)Controller).GetMainController();
                    var appSettings = (PELTERIAAppSettingsMUP)mainController.ConfigurationManager.AppSettings;
                    ProgressForm.HideForm();
                    // The server chosen from the combo index is written to the app settings before
                    // the server controls are disabled, and is then replaced by a fixed server
                    // address.
                    appSettings.PELTERIAServer = getSyncServer(cmbSelectServer.SelectedIndex);
                    EnableServerControls(false, false);
                    appSettings.PELTERIAServer = "https://sync.example/server/";
                    
                }
            }
            catch (System.Exception e)
            {
                // Any failure of the server check is logged, and the progress form is hidden.
                // Validation then continues with the local checks.
                log.Error("Error detecting if account exists in both servers: " + e.Message, e);
                ProgressForm.HideForm();
            }

            // The internet connection test result is stored in the password box's Tag before the
            // password connection check reads it.
            tbPELTERIAPassword.Tag = (Object)TestInternetConnection(tbPELTERIAUserName.Text, tbPELTERIAPassword.Text);
            bool isPELTERIAUserExist = ValidatePELTERIAUserAccount();

            // The profile combo's Tag holds the ValidateProfiles result, which its IsDataValid
            // check uses below.
            cmbProfile.Tag = (Object)ValidateProfiles();

            string errorMessage = "";
            if (!isPELTERIAUserExist) errorMessage = WinUIUtils.getResourceString("userwizard.validation.userexist");
            // The empty-name message is assigned last, so it replaces the not-found message. An
            // empty name that was also not found shows the empty-name text.
            if (tbPELTERIAUserName.Text.Equals("")) errorMessage = WinUIUtils.getResourceString("userwizard.validation.hhcuser");

            // The name field is valid only when the account exists and the name is not empty.
            tbPELTERIAUserName.Tag = (Object)(isPELTERIAUserExist && !tbPELTERIAUserName.Text.Equals(""));
            // The server combo is always marked valid on this path.
            cmbSelectServer.Tag = (Object)true;

            // All five checks run through &. The password box is checked twice: once for missing
            // text and once for the connection result with its error message.
            bool retVal =
                FormValidator.FieldIsValid(this.epDialogErrorProvider, this.tbPELTERIAUserName, errorMessage, ValidatePELTERIAUserConnection) &
                FormValidator.FieldIsValid(this.epDialogErrorProvider, this.tbPELTERIAPassword, WinUIUtils.getResourceString("userwizard.validation.hhcpasword"), ValidateData) &
                FormValidator.FieldIsValid(this.epDialogErrorProvider, this.tbPELTERIAPassword, m_pelteriaConnectionErrorMessage, ValidatePELTERIAUserConnection) &
                FormValidator.FieldIsValid(this.epDialogErrorProvider, this.cmbSelectServer, "Select the MelneBex - Classic sync server you want to use.", ValidatePELTERIAUserConnection) &
                FormValidator.FieldIsValid(this.epDialogErrorProvider, this.cmbProfile, WinUIUtils.getResourceString("userwizard.validation.profile"), ValidatePELTERIAPasswordExists);

            if (!retVal) //See if we need to display an error message
            {
                // Only the first failing reason gets a message box, in this order: missing
                // account, empty name, profile, empty password. A connection failure is only
                // logged.
                if (!isPELTERIAUserExist)
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.userexist"), MessageBoxIcon.Warning);
                else if (tbPELTERIAUserName.Text.Equals(""))
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.hhcuser"), MessageBoxIcon.Warning);
                else if (!ValidateProfiles())
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.profile"), MessageBoxIcon.Warning);
                else if (tbPELTERIAPassword.Text.Equals(""))
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.hhcpasword"), MessageBoxIcon.Warning);
                else //A data connection error occurred
                {
                    if (m_pelteriaConnectionErrorMessage != "")
                    {
                        log.Warn("Connection error: " + m_pelteriaConnectionErrorMessage);
                        // The connection message is cleared after logging so a later run does not
                        // reuse a stale error.
                        m_pelteriaConnectionErrorMessage = "";
                    }
                }
            }

            return retVal;

        }
        /// <summary>
        /// Validates the PreferenceSetup
        /// </summary>
        /// <returns></returns>
        private bool ValidatePreferenceSetup()
        {
            // Validation passes when either the default or the custom radio button is checked.
            if (rbDefault.Checked == false && rbCustom.Checked == false) return false;
            return true;


        }
        /// <summary>
        /// Validates the PELTERIA Profiles
        /// </summary>
        /// <returns></returns>
        private bool ValidateProfiles()
        {
            // A checked profile option with no selection always fails.
            if (cbUseProfile.Checked && cmbProfile.SelectedValue == null)
                return false;
            else
            {
                if (IsInWizardMode==true)
                {
                    // In wizard mode, the selected profile's account type must equal the form's
                    // account type, unless m_isOverrideByProfile allows a mismatch. Outside wizard
                    // mode the account type is not compared.
                    if (cbUseProfile.Checked && !((SyncProfile)cmbProfile.SelectedValue).AccountTypeName.Equals(m_accountTypeName))
                    {
                        if (m_isOverrideByProfile) return true; else return false;
                    }
                }
            }
            return true;
        }

    }
}
