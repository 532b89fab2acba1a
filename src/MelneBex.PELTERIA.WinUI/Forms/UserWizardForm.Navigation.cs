/*
 * Drives the user wizard and its single-page dialog mode through numbered states 0 to 8, each tied
 * to one panel in ActivateWizardView and to one validator in ValidateCurrentViewData. DoNext first
 * prepares controls for the current state. At state 0 that means loading the database cache behind
 * a progress form, and at later states it means filling lists from that cache and setting
 * NextStateId. It then hands off to base.DoNext or, on the sync-profile path, jumps straight to
 * state 6. State is shared through Controller.Data cast to DTOUserWizardData, the cbUseProfile
 * checkbox, errorMessageLoadDBCache, and IsChangedDBAdminLogin. ActivateWizardView sets
 * IsChangedDBAdminLogin at state 0, and RunLoadDBCacheThread reads it later.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	public partial class UserWizardForm : BaseWizardForm
    {
        #region Set Controls Values from Configuration Profile

        /// <summary>
        /// Get specific group names from GUIDs
        /// </summary>
        /// <param name="guids">guids</param>
        /// <param name="groups">groups</param>
        /// <param name="namesList">return result, group names list</param>
        private void GetGroupNamesFromGuids(string[] guids, PELTERIAGroup[] groups, ArrayList namesList, SyncProfile profile)
        {
            // The user is looked up by the name typed in tbDBUserName. If nothing matches,
            // fullName stays null and is used only for the generated group name at the end.
            PELTERIAUser user = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, tbDBUserName.Text);
            string fullName = user != null ? user.FullName : null;
            foreach (var g in groups)
            {
                if (g != null)
                {
                    // A group counts only when its id is non-empty and appears in guids. If it is
                    // also the profile's group for new contacts, its name goes into
                    // tbGroupForNewContacts.
                    if (IsGroupInGuidsList(g.id, guids) && g.id != "")
                    {
                        namesList.Add(g.Name);
                        if (g.id == profile.GroupForNewContactsGUID) tbGroupForNewContacts.Text = g.Name;
                    }
                    // Recursion passes the same namesList down, so names from every nesting depth
                    // accumulate in one list, parents before their subgroups. SubGroupList is
                    // converted to a typed array for the call.
                    if (g.SubGroupList != null)
                        GetGroupNamesFromGuids(guids, (PELTERIAGroup[])g.SubGroupList.ToArray(typeof(PELTERIAGroup)), namesList, profile);
                }
            }

            // This check runs at every recursion level, not only the top one. For a pro account
            // with an empty GroupForNewContactsGUID, the text box gets "-Auto-Sync-PELTERIA-" plus
            // the full name. A null fullName simply concatenates as nothing.
            if (IsAccountPro(profile.AccountTypeName))
            {
                if (profile.GroupForNewContactsGUID.Equals(""))
                    tbGroupForNewContacts.Text = "-Auto-Sync-PELTERIA-" + fullName;
            }
        }

        /// <summary>
        /// Check if Group's GUID is in GUIDs list
        /// </summary>
        /// <param name="guid">guid</param>
        /// <param name="guidList">list with GUIDs</param>
        /// <returns>true if Group's GUID is in GUIDs list</returns>
        private bool IsGroupInGuidsList(string guid, string[] guidList)
        {
            // The array is copied into an ArrayList only to use Contains, which compares with
            // string Equals, so matching is exact and case-sensitive. A null guidList throws in
            // the foreach.
            ArrayList list = new ArrayList();
            foreach (string g in guidList)
            {
                list.Add(g);
            }

            if (list.Contains(guid))
                return true;
            else
                return false;
        }

		/// <summary>
		/// Get activity type names from Sync Profile
		/// </summary>
		private string[] GetActivityTypeNames(SyncProfile profile)
		{
            // A null ActivityTypesToSync yields an empty array rather than null, so callers can
            // iterate the result directly.
            ArrayList list = new ArrayList();

            string[] names;

			if (profile.ActivityTypesToSync != null)
			{
				for (int i = 0; i < profile.ActivityTypesToSync.Length; i++)
				{
                    list.Add(profile.ActivityTypesToSync[i].name);
				}
			}

            // ToArray with typeof(String) builds a real string[], which is what makes the cast
            // legal.
            names = (string[])list.ToArray(typeof(String));

			return names;
          }

		/// <summary>
		/// Get Scheduled For text from active Sync Profile
		/// </summary>
		private string GetScheduledForText(SyncProfile profile)
		{
			// Turns the profile's enum value into its display text. It scans the list from
			// ResourceUtils and returns the Data of the first entry whose EnumValue equals the
			// enum's integer value. If no entry matches, it returns an empty string.
			ArrayList scheduledForList = ResourceUtils.createScheduledForList();

			int index = (int)(profile.SyncActivitiesFor);

			for (int i = 0; i < scheduledForList.Count; i++)
			{
				if (((EnumeratedDataSource)scheduledForList[i]).EnumValue.Equals(index))
					return ((EnumeratedDataSource)scheduledForList[i]).Data;
			}

			return "";
		}
		
		/// <summary>
		/// Get Activity Starting text from active Sync Profile
		/// </summary>
		private string GetStartingText(SyncProfile profile)
		{
			// Same lookup as GetScheduledForText, applied to the activity-starting list.
			ArrayList startingList = ResourceUtils.createActivityStartingList();

			int index = (int)(profile.SyncActivitiesStarting);

			for (int i = 0; i < startingList.Count; i++)
			{
				if (((EnumeratedDataSource)startingList[i]).EnumValue.Equals(index))
					return ((EnumeratedDataSource)startingList[i]).Data;
			}

			return "";
		}

		/// <summary>
		/// Get Activity Ending text from active Sync Profile
		/// </summary>
		private string GetEndingText(SyncProfile profile)
		{
			// Same lookup again, applied to the activity-ending list.
			ArrayList endingList = ResourceUtils.createActivityEndingList();

			int index = (int)(profile.SyncActivitiesEnding);

			for (int i = 0; i < endingList.Count; i++)
			{
				if (((EnumeratedDataSource)endingList[i]).EnumValue.Equals(index))
					return ((EnumeratedDataSource)endingList[i]).Data;
			}

			return "";
		}

		/// <summary>
		/// Get NH type names from Sync Profile
		/// </summary>
		private string[] GetNHTypeNames(SyncProfile profile)
		{
            // Like GetActivityTypeNames, a null NHTypesToSync gives an empty array.
            ArrayList list = new ArrayList();
            string[] names;

			if (profile.NHTypesToSync != null)
			{
				for (int i = 0; i < profile.NHTypesToSync.Length; i++)
				{
                    list.Add(profile.NHTypesToSync[i].name);
				}
			}

            names = (string[])list.ToArray(typeof(String));

			return names;
        }

        #endregion

        #region Init Controls Views

        #region Opp

        private void InitOpportunityPanelControls(DTOUserWizardData dtoUserWizardData)
        {
            log.Debug("InitOpportunityPanelControls");
            
            // Basic accounts get opportunity sync forced off and locked, whatever the saved filter
            // says. Other accounts take the filter's value.
            if (IsAccountBasic(m_accountTypeName))
            {
                cbSyncOpportunities.Checked = false;
                cbSyncOpportunities.Enabled = false;
            }
            else
            {
                cbSyncOpportunities.Enabled = true;
                cbSyncOpportunities.Checked = dtoUserWizardData.CurrentFilter.SyncOpportunities;
            }

            // This runs after the checkbox is set above. As a result, the status list is always
            // disabled for basic accounts, and for others it needs both SecurityPurchased and the
            // checkbox.
            clbOppsStatus.Enabled =   dtoUserWizardData.CurrentFilter.SecurityPurchased && cbSyncOpportunities.Checked;

            // Processes are filled only when a cache exists, while statuses are initialised
            // unconditionally.
            DTODBCache dtoDBCache = GetDatabaseCache();
            if (dtoDBCache!=null)
              InitProcesses(dtoDBCache.ProcessList, dtoUserWizardData.CurrentFilter.ProcessesToSync);

            InitStatuses(dtoUserWizardData.CurrentFilter.StatusesToSync);
            log.Debug("/InitOpportunityPanelControls");
        }

        private void InitProcesses(PELTERIAProcess[] pelteriaProcessList, PELTERIAProcess[] selectedProcessList)
        {
            log.Debug("InitProcesses");
            // The list is rebuilt from scratch on each call, so earlier ticks are discarded. Both
            // InitOpportunityPanelControls and state 2 of DoNext call this.
            clbProcesses.Items.Clear();
            clbProcesses.BeginUpdate();
           
            PELTERIAProcess process;
          
            for (int i = 0; i < pelteriaProcessList.Length; i++)
            {
                process = pelteriaProcessList[i];
                clbProcesses.Items.Add(process);
            }

            // A null selection means nothing was saved. In wizard mode every process is ticked,
            // along with the select-all box. In dialog mode nothing is ticked. An empty non-null
            // array ticks nothing in either mode.
            if (selectedProcessList != null)
                InitSelectedProcessesToSync(selectedProcessList);
             else
            {
                  if (IsInWizardMode)
                  {
                      for (int i = 0; i < clbProcesses.Items.Count; i++)
                      {
                          clbProcesses.SetItemChecked(i, true);
                      }
                      cbSelectAllProcesses.Checked = true;
                  }
              }
              clbProcesses.EndUpdate();

            log.Debug("/InitNHTypes");
		}

        private void InitSelectedProcessesToSync(PELTERIAProcess[] selectedProcessList)
        {
            log.Debug("InitSelectedProcessesToSync");
            PELTERIAProcess selectedProcess;
            PELTERIAProcess process;

            for (int i = 0; i < selectedProcessList.Length; i++)
            {
                selectedProcess = selectedProcessList[i];
                for (int j = 0; j < clbProcesses.Items.Count; j++)
                {
                    process = (PELTERIAProcess)clbProcesses.Items[j];
                    // Items are matched on their process field. Selected entries with no
                    // counterpart in the list are ignored, and duplicate selections just tick the
                    // same item again.
                    if (process.process == selectedProcess.process) clbProcesses.SetItemChecked(j, true);
                }
            }
            log.Debug("/InitSelectedProcessesToSync");
        }

        private void InitStatuses(string[] selectedStatuses)
        {
            log.Debug("InitStatus");
            clbOppsStatus.BeginUpdate();
            // Only ticks items already present in clbOppsStatus, matching on exact string
            // equality. With no saved selection the first item is ticked, which requires the list
            // to hold at least one item.
            if (selectedStatuses != null)
            {
                string selectedStatus;
                string status;

                for (int i = 0; i < selectedStatuses.Length; i++)
                {
                    selectedStatus = selectedStatuses[i];
                    for (int j = 0; j < clbOppsStatus.Items.Count; j++)
                    {
                        status = (string)clbOppsStatus.Items[j];
                        if (status.ToString() == selectedStatus) clbOppsStatus.SetItemChecked(j, true);
                    }
                }
            }
            else clbOppsStatus.SetItemChecked(0, true);
            clbOppsStatus.EndUpdate();
            log.Debug("/InitStatus");
        }
       #endregion

        #region Load Databases

        private bool LoadDBCache()
        {
            // The progress form is closed on both the success and the exception path. On failure
            // the exception text is kept in errorMessageLoadDBCache for DoNext to show, and false
            // is returned.
            try
            {
                //Load  DB thread
                string title = WinUIUtils.getResourceString("progressform.add.database");
                DisplayDBProgressForm(title);
                RunLoadDBCacheThread();
                ProgressForm.CloseForm();
            }
            catch (Exception ex)
            {
                ProgressForm.CloseForm();
                errorMessageLoadDBCache = ex.Message;

                log.Warn("LoadDBCache error: " + ex.Message);
                return false;
            }

            return true;
        }

        private void DisplayDBProgressForm(string title)
        {
            string line1 = "";
            // The progress line shows only the file name without directory or extension, for
            // example "data\Sales.db" becomes "Sales". The name comes from tbDatabase when it has
            // text, otherwise from the selected entry in lbActDatabases.
            if (!tbDatabase.Text.Equals(""))
                line1 = String.Format(WinUIUtils.getResourceString("loginform.database.name"), Path.GetFileNameWithoutExtension(tbDatabase.Text));
            else
                line1 = String.Format(WinUIUtils.getResourceString("loginform.database.name"), Path.GetFileNameWithoutExtension(((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName));

            // The progress form is displayed first and then attached to the controller as a
            // subscriber.
            ProgressForm.DisplayProgressForm(title, LayoutType.TwoLabels, line1, false, "");

            ((UserWizardController)Controller).AttachSubscriber(ProgressForm.progressForm);
        }

        private void RunLoadDBCacheThread()
        {
            HHCDBSettings dbSettings;

            // When IsChangedDBAdminLogin is true (dialog mode, per ActivateWizardView state 0),
            // the selected existing settings object is edited in place with the new admin
            // credentials. Otherwise a fresh SmartClient settings object is built from tbDatabase.
            if (IsChangedDBAdminLogin)
            {
                dbSettings = (HHCDBSettings)lbActDatabases.SelectedItem;

                dbSettings.DatabaseFileName = dbSettings.DatabaseFileName;

                dbSettings.AdminUserName = tbDBAdmin.Text;
                dbSettings.AdminPassword = new Password(tbAdminPassword.Text);
            }
            else
            {
                dbSettings = new HHCDBSettings(PELTERIAPluginMode.SmartClient);
                dbSettings.DatabaseFileName = tbDatabase.Text;

                dbSettings.AdminUserName = tbDBAdmin.Text;
                dbSettings.AdminPassword = new Password(tbAdminPassword.Text);
            }

            ((UserWizardController)Controller).LoadDBCache(dbSettings);

            ((DTOUserWizardData)Controller.Data).CurrentDBSetting = dbSettings;

            // After the load, the cache is fetched from the main controller by the settings'
            // CurrentDatabase. Its activity types, priorities, processes and products are copied
            // onto the settings held in Controller.Data.
            MainController mainController = ((UserWizardController)Controller).GetMainController();
            DTODBCache dtoDBCache = mainController.GetDBCache(dbSettings.CurrentDatabase);

            ((DTOUserWizardData)Controller.Data).CurrentDBSetting.ActivityTypeList = dtoDBCache.ActivityTypeList;
            ((DTOUserWizardData)Controller.Data).CurrentDBSetting.Priorities = dtoDBCache.Priorities;
            ((DTOUserWizardData)Controller.Data).CurrentDBSetting.ProcessList = dtoDBCache.ProcessList;
            ((DTOUserWizardData)Controller.Data).CurrentDBSetting.Products = dtoDBCache.Products;
        }

        #endregion
        #endregion

        #region Provide interface required by abstract base classes...
        /// <summary>
        /// Direct the controller maintaining the wizard state machine to proceed to the next
        /// state in the wizard state machine and transition controls/visuals for next state.
        /// </summary>
        protected override void DoNext()
		{
            DTODBCache dbSettings = null;
			pnlWizardBanner.Visible = true;
			lblWizardStepName.Visible = true;

            string ErrorMessage = "";

			// State 0 loads the cache before anything else. On failure the message falls back to
			// the generic login-incorrect text when no exception text was stored. Both credential
			// boxes are flagged, and the method returns without advancing.
			if( Controller.CurrentState.ID==0 )
			{
                if (!LoadDBCache())
                {
                    if (errorMessageLoadDBCache.Equals(""))
                        ErrorMessage = WinUIUtils.getResourceString("warn.settings.login.incorrect");
                    else
                        ErrorMessage = errorMessageLoadDBCache;

                    GlobalUtils.Message(ErrorMessage, MessageBoxIcon.Error);
                    epDialogErrorProvider.SetError(tbDBAdmin, ErrorMessage);
                    epDialogErrorProvider.SetError(tbAdminPassword, ErrorMessage);
                    return;
                }

                // Clears error markers left by an earlier failed attempt.
                epDialogErrorProvider.SetError(tbDBAdmin, "");
                epDialogErrorProvider.SetError(tbAdminPassword, "");

                //insert in lbActDatabases db with selected dbFileName
                string DBFileName = ((DTOUserWizardData)Controller.Data).CurrentDBSetting.DatabaseFileName;

                // The freshly loaded settings are added and selected only when their file is not
                // already listed. Whichever item is selected afterwards becomes CurrentDBSetting.
                if (!DatabaseExistInListBox(DBFileName))
                {
				    lbActDatabases.Items.Add(((DTOUserWizardData)Controller.Data).CurrentDBSetting);
				    lbActDatabases.Enabled = true;
				    lbActDatabases.Sorted = true;
				    lbActDatabases.SelectedItem = ((DTOUserWizardData)Controller.Data).CurrentDBSetting;
			    }

                if (lbActDatabases.SelectedItem != null)
                    ((DTOUserWizardData)Controller.Data).CurrentDBSetting = ((HHCDBSettings)lbActDatabases.SelectedItem);

				// Restores the contact, activity and opportunity options from the current filter
				// so the later panels open with the saved values.
				if(((DTOUserWizardData)Controller.Data).CurrentFilter.SyncAllContacts)
					rbSyncAllContacts.Checked = true;
				else
					rbSyncContactsInGroups.Checked = true;

                cbSyncActivities.Checked = ((DTOUserWizardData)Controller.Data).CurrentFilter.SyncActivities;                
                cmbScheduled.SelectedValue = (int)((DTOUserWizardData)Controller.Data).CurrentFilter.SyncActivitiesFor;
                cmbStarting.SelectedValue = (int)((DTOUserWizardData)Controller.Data).CurrentFilter.SyncActivitiesStarting;
                cmbEnding.SelectedValue = (int)((DTOUserWizardData)Controller.Data).CurrentFilter.SyncActivitiesEnding;
                cbSyncClearedActivities.Checked = ((DTOUserWizardData)Controller.Data).CurrentFilter.SyncClearedActivities;

				// The notes/history checkbox is cleared only when both the history and notes
				// counts are the None values. Any other combination ticks it.
				if (((DTOUserWizardData)Controller.Data).CurrentFilter.NumberHToSync.Equals(NumberHToSync.ActivitiesNone) && ((DTOUserWizardData)Controller.Data).CurrentFilter.NumberNToSync.Equals(NumberNToSync.NotesNone))
					cbSyncNH.Checked = false;
				else
					cbSyncNH.Checked = true;

				// Default to 1
				cmbNumberHToSync.SelectedValue = 1;
                cmbNumberNToSync.SelectedValue = 1;

                cbSyncOpportunities.Checked = ((DTOUserWizardData)Controller.Data).CurrentFilter.SyncOpportunities;

                lbUsers.Enabled = true;
                lbUsers.Items.Clear();
                // The user list is refilled from the cache, sorted by DBUserName, and the first
                // entry is selected when nothing else is.
                dbSettings = GetDatabaseCache();
				for(int i=0; i<dbSettings.UserList.Length; i++)
				{
                    lbUsers.Items.Add(dbSettings.UserList[i]);
                    lbUsers.DrawItem += new DrawItemEventHandler(OnUsers_DrawItem);
                }
				lbUsers.DisplayMember = "DBUserName";
				lbUsers.Sorted = true;

				if (lbUsers.SelectedItem == null)
					lbUsers.SelectedIndex = 0;

                lbActDatabases.Visible = true;
                lblDBName.Visible = true;
                int yLoc = 236;

                ChangeDBControlsLocation(yLoc);
   
            btnAddDatabase.Location = new System.Drawing.Point(472, 82);

				// The label wording depends on whether any database is listed.
				if (lbActDatabases.Items.Count == 0)
					lblActDbName.Text = WinUIUtils.getResourceString("userwizard.text.lastdbused");
				else
					lblActDbName.Text = WinUIUtils.getResourceString("userwizard.text.selecteddb");

                log.Debug("/InitActivitiesPanelControls");
            }

            //Select profile
			if(Controller.CurrentState.ID==1 )
			{
                // State 1 binds the profile combo to the selected database's profiles. When the
                // filter is a user with a non-empty SyncProfileID, that profile is preselected
                // from CurrentDBSetting.
                cmbProfile.DataSource = ((HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList;
                cmbProfile.DisplayMember = "Name";
 
				if (((DTOUserWizardData)Controller.Data).CurrentFilter is PELTERIAUser)// when Select Profile Wizard state is active and it is a User
                    if(((PELTERIAUser)((DTOUserWizardData)Controller.Data).CurrentFilter).SyncProfileID.Length != 0)
                    {
                        string guid = ((PELTERIAUser)((DTOUserWizardData)Controller.Data).CurrentFilter).SyncProfileID;
                        cmbProfile.SelectedItem = ((DTOUserWizardData)Controller.Data).CurrentDBSetting.GetSyncProfileByID(guid);
                    }
			}
			else if(Controller.CurrentState.ID==2)
			{
                // State 2 looks the typed user name up in the cache. It then refills groups,
                // activity types, notes/history types and processes, each with that user's saved
                // choices. An unknown name leaves those lists as they were.
                dbSettings = GetDatabaseCache();
                PELTERIAUser selectedUser = GetPELTERIAUserFromCache(dbSettings.UserList, tbDBUserName.Text);
				if (selectedUser != null)
				{
					InitGroups(dbSettings.GroupList, selectedUser.FullName);
					InitActivityTypes(dbSettings.ActivityTypeList, selectedUser.ActivityTypesToSync);
					InitNHTypes(dbSettings.NHTypeList, selectedUser.NHTypesToSync);
                    InitProcesses(dbSettings.ProcessList, selectedUser.ProcessesToSync);
				}

				// NextStateId -1 marks the profile path as complete, and DoFinish tests for
				// exactly that value.
				if (IsInWizardMode)
				{
					rbSyncAllContacts.Checked = true;

					// if use profile
					if (cbUseProfile.Checked)
						Controller.CurrentState.NextStateId = -1;
				}
			}
			else if(Controller.CurrentState.ID==3)
			{
				if (IsAccountEntry(m_accountTypeName)) // entry accounts skip ahead to the field mapping step
				{
                    // These NextStateId assignments are made before base.DoNext runs. Entry
                    // accounts go from 3 to 6, with the mapping pane prepared now; all other
                    // accounts go from 3 to 4.
                    Controller.CurrentState.NextStateId = 6;
                    InitMappingInfoPane();
				}
				else
                    Controller.CurrentState.NextStateId = 4;
			}
            else if (Controller.CurrentState.ID == 4)
            {
                 Controller.CurrentState.NextStateId = 5;
            }
            else if (Controller.CurrentState.ID == 5)
            {
                // State 5 prepares the field mapping pane before leaving for state 6.
                InitMappingInfoPane();
            }
            else if (Controller.CurrentState.ID == 6)
            {
                // State 6 locks the opportunity checkbox again for basic accounts, in case it was
                // changed since initialisation.
                if (IsAccountBasic(m_accountTypeName))
                {
                    cbSyncOpportunities.Checked = false;
                    cbSyncOpportunities.Enabled = false;
                }
            }
            else if (Controller.CurrentState.ID == 7)
            {
                // State 7 prepares the opportunity mapping pane shown at state 8.
                InitOpportunityMappingInfoPane();
            }

			DTOUserWizardData userWizardData = (DTOUserWizardData)Controller.Data; 

            // In wizard mode without a profile, leaving state 2 guarantees the filter is a
            // PELTERIAUser, so later panels edit a user filter. An existing user filter is kept.
            if (!cbUseProfile.Checked && Controller.CurrentState.ID == 2)
                if(IsInWizardMode)
                if (!(userWizardData.CurrentFilter is PELTERIAUser))
                    userWizardData.CurrentFilter = new PELTERIAUser();

			// if user wants to use a Sync Profile and Wizard is on "User Information Settings" page
			if (cbUseProfile.Checked  && Controller.CurrentState.ID==2)
			{
                if (IsInWizardMode)
				{
					Controller.GotoState(6);

                    // Get selected database and use this database and its profile for login
                    userWizardData.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
                    userWizardData.CurrentFilter = (SyncProfile)cmbProfile.SelectedValue;
				}
			}
			else
			{
				base.DoNext();
			}
		}

        /// <summary>
        /// Direct the controller maintaining the wizard state machine to return to the previous
        /// state in the wizard state machine and transition controls/visuals for that state.
        /// </summary>
        protected override void DoBack()
        {
			// Back from state 8 uses explicit targets: the profile path returns to state 1, and
			// entry accounts without a profile return to state 3. Outside wizard mode these
			// branches do nothing, and all other cases defer to base.DoBack.
			if (cbUseProfile.Checked && Controller.CurrentState.ID==8)
			{
				if (IsInWizardMode)
					SetViewState(1); // DataBase Setting and PELTERIA Account Settings page
			}
            else if (IsAccountEntry(m_accountTypeName) && !cbUseProfile.Checked && Controller.CurrentState.ID == 8)  // entry accounts go back to the contacts step
            {
                if (IsInWizardMode)
                    SetViewState(3);
            }
            else
                base.DoBack();
        }

        /// <summary>
        /// Direct the controller maintaining the wizard state machine to end presentation of the wizard
        /// workflow and finally transition controls/visuals for that state to the dialog location.
        /// </summary>
		protected override void DoFinish()
		{
			// Dialog mode finishes immediately without the checks below.
			if (!IsInWizardMode)
			{
				base.DoFinish();
			}
			else
			{
  				// The wizard's profile path finishes only if the account data validates. In that
  				// case the selected database and profile are committed first; a failed validation
  				// returns and leaves the wizard open.
  				if(cbUseProfile.Checked && Controller.CurrentState.NextStateId == -1)
				{
                    bool lastValidation = false;
                    
                    if (IsInWizardMode)
                    {
                        lastValidation = ValidatePELTERIAAccountData();
                    }

					if (lastValidation)
					{
                        if (IsInWizardMode)
                        {
                            DTOUserWizardData userWizardData = (DTOUserWizardData)Controller.Data;

                            // Get selected database and use this database and its profile for login
                            userWizardData.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
                            userWizardData.CurrentFilter = (SyncProfile)cmbProfile.SelectedValue;
                        }

                        base.DoFinish();
                    }

				    else
					  return;
                }

                // Otherwise the wizard can finish only from state 8.
                if (Controller.CurrentState.ID == 8 || !IsInWizardMode)
                    base.DoFinish();
            }
		}
		#endregion

		#region Provide interface required by BaseWizardForm abstract base class...
		protected override void InitializeView(object Data)
		{		
			// Every panel is initialised from the same data object in a fixed order. Dialog mode
			// also copies the one-way, products and permission flags from the filter into fields.
			// Basic accounts get all five allow flags set false regardless of the filter.
			DTOUserWizardData data = (DTOUserWizardData)Data;

			InitDatabasePanelControls(data);
            InitDBAccountPanelControls( data );
            InitPELTERIAAccountPanelControls( data );
            InitContactsPanelControls(data);
			InitActivitiesPanelControls(data);
			InitNotesHistoryPanelControls(data);
            InitOpportunityPanelControls(data);

			if (!IsInWizardMode)
			{
                ISyncFilter userFilter = data.CurrentFilter;

                m_OneWaySync = userFilter.OneWaySync;
    			m_syncProducts = userFilter.SyncProducts;
    			if (IsAccountBasic(m_accountTypeName))
    			{
    					m_AllowExport = false;
    					m_AllowImport = false;
    					m_AllowCalendarExport = false;
    					m_AllowCalendarImport = false;
    					m_AllowSendAllData = false;
				}
				else 
				{
					m_AllowExport = userFilter.AllowExport; 
					m_AllowImport = userFilter.AllowImport; 
					m_AllowCalendarExport = userFilter.AllowCalendarExport;
					m_AllowCalendarImport = userFilter.AllowCalendarImport;
					m_AllowSendAllData = userFilter.AllowSendAllData;
				}				
			}
        }

       
		protected override void ActivateWizardView(int state)
		{
			pnlWizardBanner.Visible = true;
			lblWizardStepName.Visible = true;

			// At state 0 the wizard shows Add Database and the help link and clears
			// IsChangedDBAdminLogin, so a new settings object is built on load. Dialog mode shows
			// the login test button and sets the flag, so the selected entry is edited instead.
			if (state == 0)
			{
				if (IsInWizardMode)
				{
                    btnBack.Enabled = false;
                    btnOKNext.Enabled = true;
					btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.next");
					btnAddDatabase.Visible = true;
                    llblAdminInfoHelp.Visible = true;
                    btnTestActLogin.Visible = false;                    
                    IsChangedDBAdminLogin = false;
				}
				else
				{
					btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.ok");
					btnAddDatabase.Visible = false;
                    llblAdminInfoHelp.Visible = false;
					btnTestActLogin.Visible = true;
                    IsChangedDBAdminLogin = true;
                }

                pnlAddDatabase.BringToFront();
			}
			else
			{
				// For every later state, the wizard enables Back and disables Next on arrival.
				// Dialog mode disables Back and labels the button OK.
				if (IsInWizardMode)
				{
					btnBack.Enabled = true;
					btnBack.Visible = true;
					btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.next");
					btnOKNext.Enabled = false;
				}
				else
				{
					btnBack.Enabled = false;
					btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.ok");
				}

                // Each state brings its own panel to the front.
                if (state == 1)
                {
                    pnlDBAccount.BringToFront();
                }
                else if (state == 2)
                {
                    pnlPELTERIAAccount.BringToFront();
                }
                else if (state == 3)
                {
                    pnlContacts.BringToFront();
                }
                else if (state == 4)
                {
                    pnlActivities.BringToFront();
                }
				else if (state == 5)
				{
					pnlNotesHistory.BringToFront();
				}
                else if (state == 6)
                {
                    pnlFieldMapping.BringToFront();
                }
                else if (state == 7)
                {
                    pnlOpportunities.BringToFront();               
                }
                else if (state == 8)
                {
					// At state 8 the wizard relabels Next as Finish.
					if (IsInWizardMode)
					{
						btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.finish");
					}
				    pnlOppFieldMapping.BringToFront();
				}
			}
		}
		/// <summary>
		/// Both abort warnings are read from resources each time they are accessed.
		/// </summary>
		protected override string WizardAbortedWarningMessage
		{ 
			get{ return WinUIUtils.getResourceString("warn.uwizard.aborted"); }
		}

		protected override string DialogAbortedWarningMessage
		{ 
			get{ return WinUIUtils.getResourceString("warn.uwizard.dialog.aborted"); }
		}
		#endregion

		#region Implement required Validations from BaseWizardForm
		/// <summary>
		/// Maps each view state to its validator. States 6 and 8, and any value not listed, pass
		/// without checks.
		/// </summary>
		protected override bool ValidateCurrentViewData(int viewState)
		{
			if (viewState == 0)
                return ValidateDatabaseData();
			
			if (viewState == 1)
                return ValidateDBAccountData();
			
			if (viewState == 2)
                return ValidatePELTERIAAccountData();
			
			if (viewState == 3)
				return ValidateContactsData();
			
			if (viewState == 4)
				return ValidateActivitiesData();

			if (viewState == 5)
				return ValidateNHData();

            if (viewState == 7)
                return ValidateOpportunitiesData();



			return true;
		}
		#endregion
    }
}
