/*
 * Drives the validation, connection tests and control state behind a multi-step wizard that sets
 * up a sync user against a local database and a remote sync account. Each page's validator checks
 * its controls through FormValidator, marks failing controls on epDialogErrorProvider and shows
 * one message box, so a page only advances when its validator returns true. The two connection
 * tests open a progress form, call the main controller (reached through the wizard controller),
 * and report the outcome either as a popup or as a tooltip on a test button. The account status
 * returned by the remote test is stored in form fields that later steps use, such as the contact
 * limit check and field-info creation. Event handlers near the end steer the wizard by setting the
 * next state id and the Next/Finish caption.
 */
using System;
using System.Windows.Forms;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	public partial class UserWizardForm : MelneBex.PELTERIA.WinUI.BaseForms.BaseWizardForm 
	{
		/// <summary>
		/// Checks if account already exists
		/// </summary>
		/// <returns>true if there are no settings for specified account</returns>
		private bool ValidatePELTERIAUserAccount()
		{
			// An empty name always fails; outside wizard mode (editing an existing user) any
			// non-empty name passes without a duplicate search.
			if(tbPELTERIAUserName.Text.Equals("")) return false;
			else if (!IsInWizardMode) return true;
			else
			{
				// In wizard mode the name must not already be used by any user in any database's
				// settings.
				Controllers.MainController MAC = ((Controllers.UserWizardController)Controller).GetMainController();
				ConfigurationManager.HHCDBSettings[] dbSettingsList = MAC.ConfigurationManager.DBSettingsList;
				DomainModel.PELTERIAUser aPELTERIAUser;

				foreach (MelneBex.PELTERIA.ConfigurationManager.HHCDBSettings dbSettings in dbSettingsList)
				{
					//check each user info in the list
					for(int i = 0; i < dbSettings.UserList.Length; i++)
					{
						aPELTERIAUser = dbSettings.UserList[i];
						// The comparison uppercases both sides, so "abc" and "ABC" count as the
						// same account and the method returns false.
						if (aPELTERIAUser.PELTERIAUserName.ToUpper().Equals(tbPELTERIAUserName.Text.ToUpper())) return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Form data validation mehtod for Contacts Sync tab
		/// </summary>
		/// <returns></returns>
		private bool ValidateContactsData()
		{
			// HasTextValidator is applied to the new-contacts group box in both branches below.
			FormValidator.ControlValidator groupFieldValidator  = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

			bool retVal;

			// The contact limit check only runs once the form is initialized, because it needs the
			// account type and plus type that the account status request filled in.
			if(m_isFormInitialized)
			{
				int contactsMaxCount = this.GetMaxContactsNo(m_accountTypeName, m_pelteriaPlusType);
				MelneBex.PELTERIA.DomainModel.DTODBCache dbCache = this.GetDatabaseCache();
				// This only informs the user; it never changes retVal, so a database over the
				// limit can still pass validation. Example: with a limit of 500 and 620 contacts
				// in the cache the message shows, yet the page can still advance.
				if(dbCache.DBContactsNumber > contactsMaxCount)
					GlobalUtils.Message("If your combined contacts count in selected groups exceeds " + this.GetMaxContactsNo(m_accountTypeName, m_pelteriaPlusType).ToString() 
						+ " contacts, syncing will not work!!!", MessageBoxIcon.Information);
			}

			System.Collections.ArrayList selectedGroups = new System.Collections.ArrayList();		
			// The list is filled from every checked node at any depth of the group tree.
			FindSelectedGroups(selectedGroups,  tstvGroups.Nodes);



			// Selected groups count only in "sync contacts in groups" mode; with "sync all
			// contacts" only the new-contacts group box has to be filled in.
			if(rbSyncContactsInGroups.Checked)
				retVal = FormValidator.FieldIsValid(epDialogErrorProvider, tbGroupForNewContacts, "userwizard.validation.group.newcontacts", groupFieldValidator) && selectedGroups.Count > 0;
			else
				retVal = FormValidator.FieldIsValid(epDialogErrorProvider, tbGroupForNewContacts, "userwizard.validation.group.newcontacts", groupFieldValidator);

			if( !retVal)
			{
				// An empty group box takes priority in the message; otherwise the failure must
				// come from an empty group selection, so the group message is shown.
				if(tbGroupForNewContacts.Text == "")
					GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.group.newcontacts"), MessageBoxIcon.Exclamation);
				else
					GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.group"), MessageBoxIcon.Exclamation);
			}

			return retVal;
		}

		/// <summary>
		/// Form data validation mehtod for Activities Sync tab
		/// </summary>
		/// <returns></returns>
		private bool ValidateActivitiesData()
		{
			
			// Starts as true, so the page passes whenever activity sync is switched off.
			bool retVal = true;

			if (cbSyncActivities.Checked)
			{
				FormValidator.ControlValidator multipleSelectValidator = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);
				// At least one activity type must be checked; the same resource text is used for
				// the error indicator and for the popup.
				retVal = FormValidator.FieldIsValid(epDialogErrorProvider, clbActivities, WinUIUtils.getResourceString("userwizard.validation.activity"), multipleSelectValidator);
				if(!retVal) GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.activity"), MessageBoxIcon.Exclamation);
			}
			return retVal;
		}

		/// <summary>
		/// Form data validation mehtod for Notes/Histories Sync tab
		/// </summary>
		/// <returns></returns>
		private bool ValidateNHData()
		{
			
			bool retVal = true;

			FormValidator.ControlValidator dataValidator = new FormValidator.ControlValidator(FormValidator.IsDataValid);

			// The range result is stored on both combos' Tag before the validators run, so it has
			// to be recomputed here each time the page is validated.
			cmbNumberNToSync.Tag = isSelectedValueInRange();
			cmbNumberHToSync.Tag = isSelectedValueInRange();

			// With notes/histories sync off, only the informational count message below can
			// appear, and the page passes.
			if(cbSyncNH.Checked)
			{
				FormValidator.ControlValidator multipleSelectInNHValidator = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);

				// When the history count combo is at index 0, the checked list of note/history
				// types is not validated; otherwise at least one type must be checked.
				if (cmbNumberHToSync.SelectedIndex == 0)
				{
					// The non-short-circuit & runs every FieldIsValid call, so each failing
					// control gets its own error indicator rather than only the first.
					retVal = FormValidator.FieldIsValid(epDialogErrorProvider, cmbNumberNToSync, "You can sync maximum 20 most recent items combined per contact in total.", dataValidator)
						& FormValidator.FieldIsValid(epDialogErrorProvider, cmbNumberHToSync, "You can sync maximum 20 most recent items combined per contact in total.", dataValidator);
				}
				else
				{
					retVal = FormValidator.FieldIsValid(epDialogErrorProvider, clbNHistories, WinUIUtils.getResourceString("userwizard.validation.na"), multipleSelectInNHValidator)
						& FormValidator.FieldIsValid(epDialogErrorProvider, cmbNumberNToSync, "You can sync maximum 20 most recent items combined per contact in total.", dataValidator)
						& FormValidator.FieldIsValid(epDialogErrorProvider, cmbNumberHToSync, "You can sync maximum 20 most recent items combined per contact in total.", dataValidator);
				}

				if(!retVal)
				{
					// A range failure gets the specific combined-limit message; any other failure
					// means no note/history type was checked.
					if(!isSelectedValueInRange())
						GlobalUtils.Message("You can sync maximum 20 most recent items combined (notes and histories) per contact in total. Please update your selection so that total number does not exceed 20.", MessageBoxIcon.Exclamation);
					else
						GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.na"), MessageBoxIcon.Exclamation);
				}
			}

			// This check runs even when notes/histories sync is off and does not affect the
			// result. Example: indices 3 and 3 sum to 6, which is over 5, so the message shows.
			if (cmbNumberNToSync.SelectedIndex + cmbNumberHToSync.SelectedIndex > 5)
				GlobalUtils.Message("Selecting more than 5 most recent items combined will significantly increase syncing time, especially during Resend all data procedure.", MessageBoxIcon.Information);

			return retVal;
		}

		/// <summary>
		/// Compares the summed selected indices of the two count combos against 12. Example:
		/// indices 7 and 6 sum to 13, which is over 12, so the result is false; 6 and 6 sum to 12
		/// and pass.
		/// </summary>
		private bool isSelectedValueInRange()
		{
			bool retVal = true;
			if (cmbNumberNToSync.SelectedIndex + cmbNumberHToSync.SelectedIndex > 12)
				retVal = false ;
			else
				retVal = true;

			return retVal;
		}

		/// <summary>
		/// Form data validation mehtod for Opporunities Sync tab
		/// </summary>
		/// <returns></returns>
		private bool ValidateOpportunitiesData()
		{
			// True by default, so the page passes whenever opportunity sync is off.
			bool retVal = true;
			if (cbSyncOpportunities.Checked)
			{				
				FormValidator.ControlValidator multipleSelectInOppsValidator = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);
				// Both the process list and the status list need at least one checked item; &
				// evaluates both, so each empty list is marked.
				retVal = FormValidator.FieldIsValid(epDialogErrorProvider, clbProcesses, WinUIUtils.getResourceString("userwizard.validation.opportunity"), multipleSelectInOppsValidator)
					& FormValidator.FieldIsValid(epDialogErrorProvider, clbOppsStatus, WinUIUtils.getResourceString("userwizard.validation.opportunitystatus"), multipleSelectInOppsValidator);

				if(!retVal)
				{
					// An empty process list is reported first; only when processes are checked is
					// the status message used.
					if(clbProcesses.CheckedItems.Count == 0)
						GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.opportunity"), MessageBoxIcon.Exclamation);
					else
						GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.opportunitystatus"), MessageBoxIcon.Exclamation);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns a fixed server address and does not depend on the server combo.
		/// </summary>
		private string getServerUrl()
		{
			return "https://mware3.mobilesync.example/Sync2007/";
		}

		/// <summary>
		/// Walks the tree depth-first and appends the group stored in each checked node's Tag to
		/// alGroups, which the caller owns and must create first.
		/// </summary>
		private void FindSelectedGroups(System.Collections.ArrayList alGroups, System.Windows.Forms.TreeNodeCollection nodes)
		{
			if(nodes != null)
			{				
				System.Windows.Forms.TreeNode treeNode;
				DomainModel.PELTERIAGroup aPELTERIAGroup;
				for (int i=0; i< nodes.Count; i++)
				{
					treeNode = nodes[i];
					// Children are visited in both branches, so a checked child under an unchecked
					// parent is still collected.
					if(tstvGroups.GetChecked(treeNode) == MelneBex.ControlLib.CheckState.Checked)
					{
						// The cast assumes every node's Tag holds a group; any other Tag type
						// throws InvalidCastException.
						aPELTERIAGroup = (DomainModel.PELTERIAGroup)treeNode.Tag;
						alGroups.Add(aPELTERIAGroup);
						if(treeNode.Nodes.Count > 0)
							FindSelectedGroups(alGroups, treeNode.Nodes);
					}
					else
					{					
						FindSelectedGroups(alGroups, treeNode.Nodes);
					}
				}
			}
		}
		
		/// <summary>
		/// Overload that always shows errors as a popup.
		/// </summary>
		private bool TestInternetConnection(string userName, string pwd)
		{
			return TestInternetConnection(userName,pwd,true);
		}
		/// <summary>
		/// Checks if account is valid
		/// </summary>
		/// <param name="userName">Account username</param>
		/// <param name="pwd">Account password</param>
		/// <param name="displayError">A flag wether validation error popup should be displayed or not</param>
		/// <returns></returns>
		private bool TestInternetConnection(string userName, string pwd, bool displayError)
		{
			// retVal becomes true only after a successful login, and the API-subscription check
			// can set it back to false.
			bool retVal = false;
			// Set by the API-subscription check or by the outer catch; decides in finally between
			// showing the error and setting the success tooltip.
			bool isErrorMessageDisplay = false;
			string errMessage = "";

			CommunicationManager.PELTERIAHttpManager HHTTP = null;
			try
			{
				string initialMessage = WinUIUtils.getResourceString("userwizard.testconnection.pb") + tbPELTERIAUserName.Text;
				// The progress form is opened before any network call and closed in finally on
				// every path through the try.
				DisplayProgressForm(initialMessage);

				Cursor.Current = Cursors.WaitCursor;

				HHTTP = new CommunicationManager.PELTERIAHttpManager();
				Controllers.MainController MAC = ((Controllers.UserWizardController)Controller).GetMainController();
					
				ConfigurationManager.MUP.PELTERIAAppSettingsMUP HHCAS = (ConfigurationManager.MUP.PELTERIAAppSettingsMUP)MAC.ConfigurationManager.AppSettings;
				//update proxy settings
				ConfigurationManager.MUP.ProxySettings proxySettings = HHCAS.Proxy;
				// The proxy on the HTTP manager is static, so it is shared by every manager
				// instance; when no proxy settings exist, whatever was set before is left in
				// place.
				if (proxySettings != null)
				{
					if (proxySettings.Enabled)
						CommunicationManager.PELTERIAHttpManager.ProxySetting = proxySettings;
					else
						CommunicationManager.PELTERIAHttpManager.ProxySetting = null;
				}
					
				// The server address comes from the application settings, which the server combo
				// handler writes to.
				bool isLoginOK = HHTTP.TestLoginRequest(MAC.ConfigurationManager.AppSettings.PELTERIAServer, userName, pwd);
				if(isLoginOK)
				{
					retVal = true;

					#region Process AccountStatus Response
					// Account status failures are caught here and only logged, so a good login
					// still returns true even when the status request throws.
					DTOAccountStatusResponse accountStatus = new DTOAccountStatusResponse();
					try{
					accountStatus = HHTTP.AccountStatusRequest(
										MAC.ConfigurationManager.AppSettings.PELTERIAServer,
										userName,
										pwd);
				
					if(accountStatus != null){
						// These fields feed later steps: the contact limit check in
						// ValidateContactsData and the account type passed to field-info creation
						// below.
						m_accountTypeName = accountStatus.PELTERIAAccountTypeName;
						m_securityPurchased = accountStatus.SecurityPurchased;
						m_pelteriaPlusType = accountStatus.PELTERIAPlusType;
						m_subscriptionType = accountStatus.SubscriptionType;

						//SubscriptionType is used to restrict the user from logging into the classic application with an API account
						if(m_subscriptionType.Equals(Shared.SubscriptionType.StandardAPISubscription) || m_subscriptionType.Equals(Shared.SubscriptionType.PremiumAPISubscription))
						{
							isErrorMessageDisplay = true;
							errMessage = "This username is configured as an API account.  It cannot be used with Mobile Sync Classic software. \r\nPlease contact Mobile Sync Support.";
							m_pelteriaConnectionErrorMessage = errMessage;
							retVal = false;
						}
					}
					}catch(Exception ex)
					{
						log.Error("Error - testInternetConnection AccountStatusResponse error: " + ex.Message,ex);
					}//end catch
					#endregion

					string dbName = lbActDatabases.Text;
                    // Field info for the selected database and DB user is built with the account
                    // type just received, or with the one kept from an earlier test if the status
                    // request failed.
                    MAC.CreateFieldInfoListDataForUser((ConfigurationManager.HHCDBSettings)lbActDatabases.SelectedItem, tbDBUserName.Text, tbDBPassword.Text, this.GetDatabaseCache(), false, m_accountTypeName);
				}
			}
			catch(Exception ex)
			{
				// Any exception from the progress form, settings or login leaves retVal at its
				// current value and shows the resource error text with the exception message
				// appended.
				errMessage = WinUIUtils.getResourceString("userwizard.testconnection.error") + ex.Message;
				m_pelteriaConnectionErrorMessage = errMessage;
				isErrorMessageDisplay = true;
				log.Error("Error - testInternetConnection: " + ex.Message,ex);
			}
			finally
			{
				// Runs on every path, including after an exception, so the progress form and the
				// wait cursor never outlive the test.
				ProgressForm.CloseForm();

				// The displayError flag only chooses how the error appears: a popup, or a tooltip
				// on the login test button that stays up for 10 seconds.
				if (isErrorMessageDisplay)
					if (displayError)
					{
						// The form is brought back to the front after the popup so the wizard
						// keeps focus.
						GlobalUtils.Message(errMessage, MessageBoxIcon.Exclamation);
						this.BringToFront();
					}
					else
					{
						ttTooltip.AutoPopDelay = 10000;
						ttTooltip.SetToolTip(this.pbTestPelteriaLogin, errMessage);
					}
				else ttTooltip.SetToolTip(this.pbTestPelteriaLogin, WinUIUtils.getResourceString("msg.test.login.success"));

				Cursor.Current = Cursors.Default;

				HHTTP = null;

				log.Debug("/TestInternetConnection");
			}
			return retVal;
		}

		
		/// <summary>
		/// Gets cached database user instance using selected data in form
		/// </summary>
		/// <returns>DBUser instance</returns>
		private DomainModel.PELTERIAUser GetDBUserFromCache(DomainModel.DTODBCache dtoDBCache)
		{
			// Returns the first cached user whose DB user name matches the text box, ignoring
			// case, or null when the cache holds no match.
			DomainModel.PELTERIAUser dbUser;

			for(int i = 0; i < dtoDBCache.UserList.Length; i++)
			{
				dbUser = dtoDBCache.UserList[i];
				if (dbUser.DBUserName.ToUpper().Equals(tbDBUserName.Text.ToUpper()))
				{
					return dbUser;
				}
			}

			return null;

		}

		/// <summary>
		/// Checks if user info has been changed
		/// </summary>
		/// <returns>true when User name or password has changed</returns>
		private bool IsUserInfoChanged()
		{
			// The current filter is cast to a user, so this must only be called while the wizard
			// data holds a user rather than a sync profile.
			DomainModel.PELTERIAUser pelteriaUser = (DomainModel.PELTERIAUser)((Controllers.DTOUserWizardData)Controller.Data).CurrentFilter;
			
			// Both name and decrypted password are compared after uppercasing, so a change in
			// letter case alone does not count as a change.
			if(pelteriaUser.DBUserName.ToUpper().Equals(tbDBUserName.Text.ToUpper()) 
				&& pelteriaUser.DBPassword.getDecryptedText().ToUpper().Equals(tbDBPassword.Text.ToUpper()))
				return false;
			
			return true;
		}

		/// <summary>
		/// Finds cached database in Controller object using "name" from selected listbox item
		/// </summary>
		/// <returns>Cached database</returns>
		private DomainModel.DTODBCache GetDatabaseCache()
		{
			// Wizard mode reads the database from the list box selection; edit mode reads it from
			// the wizard data's current DB setting.
			Controllers.MainController MAC = ((Controllers.UserWizardController)Controller).GetMainController();

			if(IsInWizardMode)
			{
				// Returns null with nothing selected, so callers in wizard mode have to handle a
				// null cache.
				if((ConfigurationManager.HHCDBSettings)lbActDatabases.SelectedItem != null)
					return MAC.GetDBCache(((ConfigurationManager.HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase);
				else
					return null;
			}
			else
				return MAC.GetDBCache(((Controllers.DTOUserWizardData)Controller.Data).CurrentDBSetting.CurrentDatabase);
		}

		/// <summary>
		/// Checks wether ACT database can be connected
		/// </summary>
		/// <param name="dbUserName">Database user name</param>
		/// <param name="dbPwd">Database password</param>
		/// <param name="dbName">Database file name</param>
		/// <returns>true if connect is valid</returns>
		private bool TestDatabaseConnection(string dbUserName, string dbPwd, string dbName)
		{
			// Overload that always shows errors as a popup.
			return TestDatabaseConnection(dbUserName,dbPwd,dbName,true);
		}
		/// <summary>
		/// Checks if selected database is valid
		/// </summary>
		/// <param name="dbUserName">Database user name</param>
		/// <param name="dbPwd">Database password</param>
		/// <param name="dbName">Database file name</param>
		/// <param name="displayError"> Flag displaying the popup error message</param>
		/// <returns>true if connect is valid</returns>
		private bool TestDatabaseConnection(string dbUserName, string dbPwd, string dbName, bool displayError)
		{
			log.Debug("TestDatabaseConnection for user: " + tbDBUserName.Text);
			string errorMessage = WinUIUtils.getResourceString("msg.test.login.failed");            

			bool retVal = false;
			bool isErrorMessageDisplay = false;
			Cursor.Current = Cursors.WaitCursor;

			// With an empty database name nothing is tested and the method returns false with no
			// progress form and no message.
			if(!dbName.Equals(""))
			{
				string initialMessage = string.Format(WinUIUtils.getResourceString("loginform.database.name"), lbActDatabases.Text);
				DisplayProgressForm(initialMessage);


				Controllers.MainController MAC = ((Controllers.UserWizardController)Controller).GetMainController();
                DomainModel.DTODBCache dtoCache = null;

				try
				{
                    // The cache is fetched inside the try so it is also available to the Browse
                    // branch in the catch.
                    dtoCache = GetDatabaseCache();
					DomainModel.DBLoginInfo dbLoginInfo = MAC.GetDBLoginInfo(dbName, tbDBUserName.Text, tbDBPassword.Text);
					// A null login info counts as a failed login and keeps the default failure
					// text as the message.
					if(dbLoginInfo != null)
					{
						retVal = true;

                        // Field info is built with the premium account type here, whatever account
                        // type the remote test may have stored.
                        MAC.CreateFieldInfoListDataForUser((ConfigurationManager.HHCDBSettings)lbActDatabases.SelectedItem, tbDBUserName.Text, tbDBPassword.Text, dtoCache, false, Shared.AccountTypeName.PremiumAccount);
					}
					else 
					{
						isErrorMessageDisplay = true;
					}


				}
				catch(Exception e)
				{
					errorMessage = e.Message;
					// An exception whose message contains "Browse" is treated as a successful
					// connection: m_isBrowseUser is set and field info is still created.
					if(errorMessage.Contains("Browse"))
					{
						retVal = true;
						m_isBrowseUser = true;

                        MAC.CreateFieldInfoListDataForUser((ConfigurationManager.HHCDBSettings)lbActDatabases.SelectedItem, tbDBUserName.Text, tbDBPassword.Text, dtoCache, false, Shared.AccountTypeName.PremiumAccount);
					}
					else isErrorMessageDisplay = true;
					log.Error("testDatabaseConnection error: " + e.Message,e);
				}
				finally
				{
					// Stored on every path, so after a success it holds the default failure text
					// rather than an empty string.
					m_dbConnectionErrorMessage = errorMessage;
					ProgressForm.CloseForm();
					// As in the remote test, displayError chooses between a popup and a 10-second
					// tooltip on the database test button.
					if (isErrorMessageDisplay)
						if (displayError)
							GlobalUtils.Message(errorMessage, MessageBoxIcon.Error);
						else
						{
							ttTooltip.AutoPopDelay = 10000;
							ttTooltip.SetToolTip(this.pbTestActLogin, errorMessage);
						}
					else
					{
						ttTooltip.SetToolTip(this.pbTestActLogin, WinUIUtils.getResourceString("msg.test.login.success"));
					}
					Cursor.Current = Cursors.Default;
					
					log.Debug("/TestDatabaseConnection");
				}
			}

			return retVal;
		}

		/// <summary>
		/// Initializes and shows ProgressForm form
		/// </summary>
		/// <param name="initialMessage">Initial messge</param>
		private void DisplayProgressForm(string initialMessage)
		{
			string title = WinUIUtils.getResourceString("msg.uwizard.progressform");
			// Opens the one-label progress form with a fixed title.
			ProgressForm.DisplayProgressForm(title, LayoutType.OneLabel, initialMessage, false, "");
			((Controllers.UserWizardController)Controller).AttachSubscriber(ProgressForm.progressForm);
		}
		/// <summary>
		/// Enables or disabled server controls
		/// </summary>
		/// <param name="isOtherServerSelected">Flag wether custom server is selected</param>
		private void EnableServerControls(bool isOtherServerSelected, bool visible)
		{
            // Every server control is hidden and the custom URL box disabled, whatever the
            // arguments are.
            lblSelectServer.Visible = false;
			cmbSelectServer.Visible = false;

			cbUseEncryption.Visible = false;
						
			lblOtherServerUrl.Visible = false;
			tbOtherServerUrl.Visible = false;

			tbOtherServerUrl.Enabled = false;
		}

		/// <summary>
		/// Enables or disables controls for groups sync
		/// </summary>
		/// <param name="enabled">true or false</param>
		private void EnableContactsControls(bool enabled)
		{
			tstvGroups.Enabled = enabled;
			
			// With no groups loaded, the group-related controls stay disabled even when enabled is
			// true; only the tree itself follows the flag.
			if(tstvGroups.Nodes == null || tstvGroups.Nodes.Count == 0)
			{
				llblChangeGroup.Enabled = false;
				llblSearchGroups.Enabled = false;
				btnAdvanced.Enabled = false;
				lblNewContactsGroup.Enabled = false;
				tbGroupForNewContacts.Enabled = false;
			}
			else
			{
				llblChangeGroup.Enabled = enabled;
				llblSearchGroups.Enabled = enabled;
				btnAdvanced.Enabled = enabled;
				lblNewContactsGroup.Enabled = enabled;
				tbGroupForNewContacts.Enabled = enabled;
			}
		}
		/// <summary>
		/// Enables/disables database controls
		/// </summary>
		private void EnableDBControls()
		{
			int dbTextBoxPositionX = 236;
			int dbTextBoxPositionY = 125;

			// Every list box count passes this test, so the layout below is always applied.
			if(lbActDatabases.Items.Count >= 0)
			{
				SetDBControlsEnabled(true);
				// With no databases in the list, the list and its label are hidden and the
				// database fields move left to fill the gap.
				if(lbActDatabases.Items.Count == 0)
				{
					lbActDatabases.Visible = false;
					lblDBName.Visible = false;

					// Only the X coordinate changes: 125 with an empty list, 236 when the list is
					// shown beside the fields.
					ChangeDBControlsLocation(dbTextBoxPositionY);

					lblActDbName.Text = WinUIUtils.getResourceString("userwizard.text.lastdbused");

					btnAddDatabase.Location = new System.Drawing.Point(369, 81);
				}
				else
				{
					// Selects the first database when nothing is selected, which also raises the
					// selection handler that fills the database fields.
					if(lbActDatabases.SelectedItem == null)
						lbActDatabases.SelectedIndex = 0;

					lblActDbName.Text = WinUIUtils.getResourceString("userwizard.text.selecteddb");

					lbActDatabases.Visible = true;
					lblDBName.Visible = true;
					ChangeDBControlsLocation(dbTextBoxPositionX);
					// The add-database button moves with the fields: X 369 with no list, X 472
					// with a list.
					btnAddDatabase.Location = new System.Drawing.Point(472, 81);
				}
			}
		}

		/// <summary>
		/// Moves the database labels, boxes and help link to column x; each keeps its fixed Y
		/// position.
		/// </summary>
		private void ChangeDBControlsLocation(int x)
		{
			lblActDbName.Location = new System.Drawing.Point(x, 58);
			tbDatabase.Location = new System.Drawing.Point(x, 82);
			lblDBAdmin.Location = new System.Drawing.Point(x, 128);
			tbDBAdmin.Location = new System.Drawing.Point(x, 153);
			lblAdminPassword.Location = new System.Drawing.Point(x, 198);
			tbAdminPassword.Location = new System.Drawing.Point(x, 221);
			llblAdminInfoHelp.Location = new System.Drawing.Point(x, 253);
		}

		/// <summary>
		/// Enables/disables database controls
		/// </summary>
		/// <param name="enabled">true or false</param>
		private void SetDBControlsEnabled(bool enabled)
		{
			// The password box is enabled only when a DB user name has been typed; the enabled
			// argument plays no part.
			if(tbDBUserName.Text.Equals(""))tbDBPassword.Enabled = false;
			else tbDBPassword.Enabled = true;
		}

		private void EnableUserControls()
		{
			// The password box and password retrieval link are enabled only once an account name
			// has been typed.
			if(tbPELTERIAUserName.Text.Equals(""))
			{
				tbPELTERIAPassword.Enabled = false;
				llblRetrievePassword.Enabled = false;
			}
			else
			{
				tbPELTERIAPassword.Enabled = true;
				llblRetrievePassword.Enabled = true;
			}
		}

		/// <summary>
		/// Checks if database with specified name exists in AppSettings
		/// </summary>
		/// <param name="databaseFileName">Database file name</param>
		/// <returns>true if exists</returns>
		private bool DatabaseExist(string databaseFileName)
		{
			string dbName;
			Controllers.MainController MAC = ((Controllers.UserWizardController)Controller).GetMainController();
			// Matches the file name, ignoring case, against the controller's configured database
			// settings rather than the list box.
			System.Collections.ArrayList dbSettingsList = MAC.GetDBSettings();

			for(int i = 0; i < dbSettingsList.Count; i++)
			{
				dbName = ((ConfigurationManager.HHCDBSettings)dbSettingsList[i]).DatabaseFileName;
				// Returns true on the first match; an empty settings list returns false.
				if (dbName.ToUpper().Equals(databaseFileName.ToUpper())) return true;
			}
			return false;
		}

		/// <summary>
		/// Checks if database with specified name exists in list of databases
		/// </summary>
		/// <param name="databaseFileName">Database file name</param>
		/// <returns>true if exists</returns>
		private bool DatabaseExistInListBox(string databaseFileName)
		{
			string dbName;
			Controllers.MainController MAC = ((Controllers.UserWizardController)Controller).GetMainController();

			// Checks the list box items instead, so databases added during the wizard but not yet
			// saved are also found.
			for(int i = 0; i < lbActDatabases.Items.Count; i++)
			{
				dbName = ((ConfigurationManager.HHCDBSettings)lbActDatabases.Items[i]).DatabaseFileName;
				if (dbName.ToUpper().Equals(databaseFileName.ToUpper())) return true;
			}
			return false;
		}

		/// <summary>
		/// Gets array of selected Note/History types
		/// </summary>
		/// <returns>Array of selected Note/History types</returns>
		private DomainModel.PELTERIANoteHistoryType[] GetSelectedNHTypes()
		{
			System.Collections.ArrayList nhTypes = new System.Collections.ArrayList();
			// Each checked item must be a note/history type; ToArray with a Type throws
			// InvalidCastException if any item is not.
			for(int i = 0; i < clbNHistories.CheckedItems.Count; i++)
			{
				nhTypes.Add((DomainModel.PELTERIANoteHistoryType)clbNHistories.CheckedItems[i]);
			}

			return (DomainModel.PELTERIANoteHistoryType[])nhTypes.ToArray(typeof(DomainModel.PELTERIANoteHistoryType));
		}

		/// <summary>
		/// Gets array of selected Activity types
		/// </summary>
		/// <returns>Array of selected activity types</returns>
		private DomainModel.PELTERIAActivityType[] GetSelectedActivityTypes()
		{
			System.Collections.ArrayList actTypes = new System.Collections.ArrayList();
			// Checked items are copied in the order the checked list returns them.
			for(int i = 0; i < clbActivities.CheckedItems.Count; i++)
			{
				actTypes.Add((DomainModel.PELTERIAActivityType)clbActivities.CheckedItems[i]);
			}

			return (DomainModel.PELTERIAActivityType[])actTypes.ToArray(typeof(DomainModel.PELTERIAActivityType));
		}

		/// <summary>
		/// Gets array of selected processes
		/// </summary>
		/// <returns>Array of selected processes</returns>
		private DomainModel.PELTERIAProcess[] GetSelectedProcesses()
		{
			System.Collections.ArrayList procs = new System.Collections.ArrayList();
			for(int i = 0; i < clbProcesses.CheckedItems.Count; i++)
			{
				procs.Add((DomainModel.PELTERIAProcess)clbProcesses.CheckedItems[i]);
			}

			return (DomainModel.PELTERIAProcess[])procs.ToArray(typeof(DomainModel.PELTERIAProcess));
		}

		/// <summary>
		/// Gets array of opportunity statuses
		/// </summary>
		/// <returns>Array of selected opportunity statuses</returns>
		private string[] GetSelectedStatuses()
		{
			System.Collections.ArrayList statusList = new System.Collections.ArrayList();
			// The status list items must be strings for the typed ToArray to succeed.
			for(int i = 0; i < clbOppsStatus.CheckedItems.Count; i++)
			{
				statusList.Add(clbOppsStatus.CheckedItems[i]);
			}

			return (string[])statusList.ToArray(typeof(string));
		}

		/// <summary>
		/// Sets current user Id and Full name from account
		/// </summary>
		/// <param name="userId">User ID</param>
		/// <param name="fullName">Full user name</param>
		private void SetCurrentPELTERIAUserID(string userId, string fullName)
		{
			((DomainModel.PELTERIAUser)((Controllers.DTOUserWizardData)Controller.Data).CurrentFilter).id = userId;
			((DomainModel.PELTERIAUser)((Controllers.DTOUserWizardData)Controller.Data).CurrentFilter).FullName = fullName;
		}

		/// <summary>
		/// Gets DBSettings strongly typed ArrayList represntation from array
		/// </summary>
		/// <param name="dbSettingsList"></param>
		/// <returns></returns>
		private System.Collections.ArrayList GetDBSettingsAsArrayList(ConfigurationManager.HHCDBSettings[] dbSettingsList)
		{
			System.Collections.ArrayList retVal = new System.Collections.ArrayList();

			Controllers.MainController MAC = ((Controllers.UserWizardController)Controller).GetMainController();

			// A null array falls back to the controller's settings list instead of returning an
			// empty list.
			if(dbSettingsList == null) return MAC.GetDBSettings();

			for (int i = 0; i < dbSettingsList.Length; i++)
			{
				retVal.Add(dbSettingsList[i]);
			}
			return retVal;
		}

		/// <summary>
		/// Only show secondary contact controls when secondary contacts sync is enabled in sync profile
		/// Else, when secondary contacts sync is disabled in sync profile, or users logged in with other account types, do not show secondary contact controls
		/// </summary>
		private void SetSecondaryContactsControlsVisible(bool isSyncSecondaryContactsEnabled)
		{
			cbSecondaryContacts.Visible = isSyncSecondaryContactsEnabled;
		}

		/// <summary>
		/// Check if account is a none trial standard or none trial premium account
		/// </summary>
		/// <param name="accType">AccountTypeName</param>
		/// <returns>true/false</returns>
		private bool IsAccountEntry(Shared.AccountTypeName accType)
		{
			// Returns true for the entry standard, limited entry and entry premium types only.
			if (accType.Equals(Shared.AccountTypeName.EntryStandardAccount) ||
				accType.Equals(Shared.AccountTypeName.LimitedEntry) ||
				accType.Equals(Shared.AccountTypeName.EntryPremiumAccount))
				   return true;
			else
				return false;
		}
		/// <summary>
		/// Check if account is a none trial basic or trial basic account
		/// </summary>
		/// <param name="accType">AccountTypeName</param>
		/// <returns>true/false</returns>
		private bool IsAccountBasic(Shared.AccountTypeName accType)
		{
			// The browse user type counts as basic along with the four basic variants.
			if (accType.Equals(Shared.AccountTypeName.BasicAccount) ||
				accType.Equals(Shared.AccountTypeName.TrialBasicAccount) ||
				accType.Equals(Shared.AccountTypeName.PremierBasic) ||
				accType.Equals(Shared.AccountTypeName.LimitedBasic))
				return true;
			else if(accType.Equals(Shared.AccountTypeName.BrowseUser))
				return true;
			else
				return false;
		}
		/// <summary>
		/// Check if account is a trial pro or none trial pro user
		/// </summary>
		/// <param name="accType">AccountTypeName</param>
		/// <returns>true/false</returns>
		private bool IsAccountPro(Shared.AccountTypeName accType)
		{
			// Enterprise counts as pro together with the premium and trial types listed.
			if (accType.Equals(Shared.AccountTypeName.PremiumAccount) ||
				accType.Equals(Shared.AccountTypeName.TrialPremiumAccount) ||
				accType.Equals(Shared.AccountTypeName.LimitedPremium) ||
				accType.Equals(Shared.AccountTypeName.TrialOptimize) ||
				accType.Equals(Shared.AccountTypeName.TrialPremier) ||
				accType.Equals(Shared.AccountTypeName.TrialBasicPlus) ||
				accType.Equals(Shared.AccountTypeName.TrialEnterprise))
				return true;
			else if (accType.Equals(Shared.AccountTypeName.Enterprise))
				return true;
			else
				return false;
		}

		#region Event handlers

		private void OnDefault_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbDefault.Checked)
			{
				// -1 as the next state ends the wizard at this page, so the button reads Finish.
				Controller.CurrentState.NextStateId = -1;
				btnOKNext.Text = Shared.Resources.ResourceMgr.getResourceString("wizard.button.finish");
			}
		}

		private void OnCustom_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbCustom.Checked)
			{
				// Choosing custom settings sends the wizard on to the contacts selection page.
				Controller.CurrentState.NextStateId = (int)UserWizardState.SelectContactsToSync;
				btnOKNext.Text = Shared.Resources.ResourceMgr.getResourceString("wizard.button.next");
			}
		}

		private void OnUsers_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if (lbUsers.Items.Count > 0 && lbUsers.SelectedItems.Count > 0)
			{
				// The first selected user's DB name is copied into the DB user name box.
				log.Debug("Selected user name: " + ((DomainModel.PELTERIAUser)lbUsers.SelectedItems[0]).DBUserName);
				tbDBUserName.Text = ((DomainModel.PELTERIAUser)lbUsers.SelectedItems[0]).DBUserName;
			}
		}

		private void OnDatabase_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// The file name comes from the first selected item, and the admin fields are filled
			// from the same selection with the password decrypted.
			if (lbActDatabases.Items.Count > 0 && lbActDatabases.SelectedItems.Count > 0)
				tbDatabase.Text = ((ConfigurationManager.HHCDBSettings)lbActDatabases.SelectedItems[0]).DatabaseFileName;
			if(lbActDatabases.SelectedItem != null)
			{
				ConfigurationManager.HHCDBSettings db = (ConfigurationManager.HHCDBSettings)lbActDatabases.SelectedItem;
				tbDBAdmin.Text = db.AdminUserName;
				tbAdminPassword.Text = db.AdminPassword.getDecryptedText();
			}

		}

		private void OnSyncAllContacts_CheckedChanged(object sender, System.EventArgs e)
		{
			// Fills the group box with the saved new-contacts group only if the box is empty and a
			// group was saved, so typed text is never overwritten.
			if (rbSyncAllContacts.Checked && tbGroupForNewContacts.Text == "")
			{
				if(m_selectedNewContactGroup != null)
					tbGroupForNewContacts.Text = m_selectedNewContactGroup.Name;
			}
		}

		private void OnUseProfile_CheckedChanged(object sender, System.EventArgs e)
		{
			if (cbUseProfile.Checked)
			{
				// Using a saved profile skips the remaining setup pages and finishes the wizard.
				Controller.CurrentState.NextStateId = -1;
				btnOKNext.Text = Shared.Resources.ResourceMgr.getResourceString("wizard.button.finish");   
				if (IsInWizardMode) 
				{				
					Controllers.DTOUserWizardData data = (Controllers.DTOUserWizardData)Controller.Data;
					// In wizard mode the wizard jumps to field mapping, and the selected database
					// and chosen profile become the current setting and filter.
					Controller.GotoState((int)UserWizardState.FieldMapping);
					data.CurrentDBSetting = (ConfigurationManager.HHCDBSettings)lbActDatabases.SelectedItem;
					data.CurrentFilter = (DomainModel.SyncProfile)this.cmbProfile.SelectedValue;
				}
			}
			else
			{
				btnOKNext.Text = Shared.Resources.ResourceMgr.getResourceString("wizard.button.next");
				// Unchecking restores the account page and the normal route to contacts selection.
				SetViewState((int)UserWizardState.PELTERIAAccount);
				Controller.CurrentState.NextStateId = (int)UserWizardState.SelectContactsToSync;
				Controllers.DTOUserWizardData data = (Controllers.DTOUserWizardData)Controller.Data;
				if (IsInWizardMode) 
				{
					// A profile left in CurrentFilter from an earlier check is swapped for a new,
					// empty user, so later user casts work.
					if (!(data.CurrentFilter is DomainModel.PELTERIAUser)) 
						data.CurrentFilter = new DomainModel.PELTERIAUser();
				}
			}
		}

		private void OnProfile_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The override flag is reset first and is set to true only when the user accepts the
			// warning.
			m_isOverrideByProfile = false;
			if(!ValidateProfiles())
			{
				DialogResult retVal = MessageBox.Show(WinUIUtils.getResourceString("warn.settings.deviceappselection"), "Mobile Sync - Classic", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if(retVal == DialogResult.No)
				{
					// Answering No rebinds the combo to the selected database's profiles, which
					// drops the new selection.
					cmbProfile.DataSource = ((ConfigurationManager.HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList;
					cmbProfile.DisplayMember = "Name";
					m_isOverrideByProfile = false;
				}
				else m_isOverrideByProfile = true;
			}
		}

		private void OnGroupForNewContacts_TextChanged(object sender, System.EventArgs e)
		{
			if(this.tbGroupForNewContacts.Text == "")
				epDialogErrorProvider.SetError(tbGroupForNewContacts, "Please add group for contacts created on the device.");
			else
				epDialogErrorProvider.SetError(tbGroupForNewContacts, "");
		}

		private void OnAdminInfoHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens a help article in the default browser.
			GlobalUtils.ProcessStart("http://support.mobilesync.example/Knowledgebase/Article/View/68/0/when-i-am-setting-up-the-mobile-sync-software-i-get-stuck-on-the-act-administrator-and-password-screen");
		}

		private void OnSelectServer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Controllers.MainController MAC = ((Controllers.UserWizardController)Controller).GetMainController();
			ConfigurationManager.MUP.PELTERIAAppSettingsMUP HHCAS = (ConfigurationManager.MUP.PELTERIAAppSettingsMUP)MAC.ConfigurationManager.AppSettings;
			// The chosen server is written into the shared application settings that
			// TestInternetConnection reads for its requests.
			HHCAS.PELTERIAServer = this.getSyncServer(cmbSelectServer.SelectedIndex);
		}
		#endregion
	}
}
