/*
 * Binds the user wizard's buttons, checkboxes and radio buttons to named commands, and implements
 * those commands. InitializeCommandManager registers each command by name with an execute handler,
 * an update handler or both, then attaches the matching controls. Execute handlers open dialogs or
 * run login tests: the file picker, user picker, profile editor, advanced, proxy and mobile
 * settings. Update handlers enable, disable, show or hide dependent controls based on the current
 * form state. Dialog handlers fetch the main controller and the wizard data, and on OK they write
 * results back and set IsFormDirty, which UpdateCommandOK uses to enable the OK button outside
 * wizard mode.
 */
using MelneBex.CommandManagement;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.Shared;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	public partial class UserWizardForm : BaseWizardForm
	{
		/// <summary>
		/// Commands are looked up later by these string keys, so a key used in the indexer below
		/// must match a registered name exactly. A null execute handler leaves a command with only
		/// an update handler, and a null update handler leaves it with only an action. "AddDB" and
		/// "AddDatabase" are separate commands: the first opens a file dialog and is bound to
		/// btnAddDatabase, while the second copies the selected list item. Within this method
		/// "AddDatabase", "AddUser" and "ChangeUser" get no control instances.
		/// </summary>
		protected override void InitializeCommandManager()
		{
			CommandManager.Commands.Add(new Command("OK", null, new Command.UpdateHandler(UpdateCommandOK)));
			CommandManager.Commands.Add(new Command("SyncActivities", null, new Command.UpdateHandler(UpdateCommandSyncActivities)));
			CommandManager.Commands.Add(new Command("SyncNHistories", null, new Command.UpdateHandler(UpdateCommandNHistories)));
			CommandManager.Commands.Add(new Command("SyncOpportunities", null, new Command.UpdateHandler(UpdateCommandSyncOpportunities)));
			CommandManager.Commands.Add(new Command("SyncAllContacts", null, new Command.UpdateHandler(UpdateCommandSyncAllContacts)));
			CommandManager.Commands.Add(new Command("SyncGroups", null, new Command.UpdateHandler(UpdateCommandSyncGroups)));
			CommandManager.Commands.Add(new Command("AddDB", new Command.ExecuteHandler(OnCommandAddDatabase),  
				new Command.UpdateHandler(UpdateCommandAddDatabase)));
			CommandManager.Commands.Add(new Command("ChangeUser", new Command.ExecuteHandler(OnCommandChangeUser), 
				new Command.UpdateHandler(UpdateCommandChangeUser)));
			CommandManager.Commands.Add(new Command("Profile", new Command.ExecuteHandler(OnCommandCreateProfile), 
				new Command.UpdateHandler(UpdateCommandCreateProfile)));
			CommandManager.Commands.Add(new Command("Advanced", new Command.ExecuteHandler(OnCommandAdvanced), null));
			CommandManager.Commands.Add(new Command("AdvancedMobile", new Command.ExecuteHandler(OnCommandAdvancedMobileSettings), null));
			CommandManager.Commands.Add(new Command("UseEncryption", new Command.ExecuteHandler(OnCommandUseEncryption), null));
			CommandManager.Commands.Add(new Command("AdvancedCalendar", new Command.ExecuteHandler(OnCommandAdvancedCalendar), 
				new Command.UpdateHandler(UpdateCommandAdvancedCalendar)));
			CommandManager.Commands.Add(new Command("AdvancedOpportunity", new Command.ExecuteHandler(OnCommandAdvancedOpportunity), 
				new Command.UpdateHandler(UpdateCommandAdvancedOpportunity)));
			CommandManager.Commands.Add(new Command("TestPelteriaAccount", new Command.ExecuteHandler(OnCommandTestPelteriaAccount), null));
			CommandManager.Commands.Add(new Command("TestActAccount", new Command.ExecuteHandler(OnCommandTestActAccount), null));
			CommandManager.Commands.Add(new Command("AddDatabase", new Command.ExecuteHandler(OnCommandAdd), null));
			CommandManager.Commands.Add(new Command("AddUser", new Command.ExecuteHandler(OnCommandAddUser), null));
			CommandManager.Commands.Add(new Command("UseProfile", new Command.ExecuteHandler(OnCommandUseProfile), 
				new Command.UpdateHandler(UpdateCommandUseProfile)));
			CommandManager.Commands.Add(new Command("Proxy", new Command.ExecuteHandler(OnCommandProxy), null));
			CommandManager.Commands.Add(new Command("Default", new Command.ExecuteHandler(OnCommandDefault), null));
			CommandManager.Commands.Add(new Command("Custom", new Command.ExecuteHandler(OnCommandCustom), null));
			CommandManager.Commands.Add(new Command("EnableDailyAlerts", new Command.ExecuteHandler(OnCommandEnableDailyAlerts), new Command.UpdateHandler(UpdateCommandDailyAlerts)));
			CommandManager.Commands["OK"].CommandInstances.Add(new object[] {this.btnOKNext});
			CommandManager.Commands["SyncActivities"].CommandInstances.Add(new object[] {this.cbSyncActivities});
			CommandManager.Commands["SyncNHistories"].CommandInstances.Add(new object[] {this.cbSyncNH});
			CommandManager.Commands["SyncOpportunities"].CommandInstances.Add(new object[] {this.cbSyncOpportunities});
			CommandManager.Commands["SyncAllContacts"].CommandInstances.Add(new object[] 
			{this.rbSyncAllContacts});
			CommandManager.Commands["SyncGroups"].CommandInstances.Add(new object[] 
			{this.rbSyncContactsInGroups});
			CommandManager.Commands["AddDB"].CommandInstances.Add(new object[]{this.btnAddDatabase});
			CommandManager.Commands["Profile"].CommandInstances.Add(new object[]{this.btnCreateProfile});
			CommandManager.Commands["Advanced"].CommandInstances.Add(new object[]{this.btnAdvanced});
			CommandManager.Commands["AdvancedCalendar"].CommandInstances.Add(new object[]{this.btnAdvancedCalendar});
			CommandManager.Commands["AdvancedOpportunity"].CommandInstances.Add(new object[]{this.btnAdvancedOpportunity});
			CommandManager.Commands["AdvancedMobile"].CommandInstances.Add(new object[] {this.btnAdvancedMobile});
			CommandManager.Commands["UseEncryption"].CommandInstances.Add(new object[] {this.cbUseEncryption});
			CommandManager.Commands["UseProfile"].CommandInstances.Add(new object[] {this.cbUseProfile});
			CommandManager.Commands["TestPelteriaAccount"].CommandInstances.Add(new object[] {this.btnTestPelteriaLogin});
			CommandManager.Commands["TestActAccount"].CommandInstances.Add(new object[] {this.btnTestActLogin});
			CommandManager.Commands["Proxy"].CommandInstances.Add(new object[] {this.btnProxy});
			CommandManager.Commands["Default"].CommandInstances.Add(new object[] {this.rbDefault});
			CommandManager.Commands["Custom"].CommandInstances.Add(new object[] {this.rbCustom});
			CommandManager.Commands["EnableDailyAlerts"].CommandInstances.Add(new object[] {this.cbEnableDailyAlerts});
		}


		/// <summary>
		/// Lets the user pick a .pad file, puts its path in tbDatabase and marks the form dirty.
		/// Cancelling the dialog changes nothing.
		/// </summary>
		private void OnCommandAddDatabase(Command cmd)
		{
			log.Info("OnCommandAddDatabase");

			// open file dialog's initial directory uses the last login info's current database file name
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Act! Databases";
			openFileDialog.Filter = "Act! Database files(*.pad)|*.pad";

			MainController controller = ((UserWizardController) this.Controller).GetMainController();
			DBLoginInfo lastloginInfo = controller.GetLastLoginInfo();
			// The initial directory is set only when an earlier login recorded a non-empty
			// database file name. Otherwise the dialog uses its own default folder.
			if (lastloginInfo != null && lastloginInfo.CurrentDBFileName != "")
				openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(lastloginInfo.CurrentDBFileName);

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				this.tbDatabase.Text = openFileDialog.FileName;
				// clear DB Admin and PW text
				this.tbDBAdmin.Text = "";
				this.tbAdminPassword.Text = "";

				this.tbDBUserName.Focus();
				this.IsFormDirty = true;
			}

			log.Info("/OnCommandAddDatabase");
		}

		/// <summary>
		/// Requires at least one selected item in lbActDatabases and uses only the first one.
		/// </summary>
		private void OnCommandAdd(Command cmd)
		{
			this.tbDatabase.Text = ((HHCDBSettings) (this.lbActDatabases.SelectedItems[0])).DatabaseFileName;
		}

		/// <summary>
		/// Requires at least one selected item in lbUsers and copies the first one's database user
		/// name.
		/// </summary>
		private void OnCommandAddUser(Command cmd)
		{
			this.tbDBUserName.Text = ((PELTERIAUser) (this.lbUsers.SelectedItems[0])).DBUserName;
		}

		private void OnCommandUseProfile(Command cmd)
		{
		}

		/// <summary>
		/// Despite its name, this sets the sync server in the shared app settings from the server
		/// combo's selected index. Errors are shown as a warning box and are not rethrown.
		/// </summary>
		private void OnCommandUseEncryption(Command cmd)
		{
			try
			{
				MainController controller = ((UserWizardController) this.Controller).GetMainController();
				PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP) controller.ConfigurationManager.AppSettings;
				appSettings.PELTERIAServer = getSyncServer(cmbSelectServer.SelectedIndex);
			}
			catch (Exception ex)
			{
				GlobalUtils.Message(ex.Message, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Edits the proxy in place on the shared app settings object. Only an OK result replaces
		/// appSettings.Proxy. Any exception is reported in a message box, and IsFormDirty is not
		/// touched.
		/// </summary>
		private void OnCommandProxy(Command cmd)
		{
			try
			{
				MainController controller = ((UserWizardController) this.Controller).GetMainController();
				PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP) controller.ConfigurationManager.AppSettings;
				MUPSyncProxySettinsForm form = new MUPSyncProxySettinsForm(appSettings.Proxy);
				if (form.ShowDialog() == DialogResult.OK)
				{
					appSettings.Proxy = form.ProxySettings;
				}
				form.Dispose();
			}
			catch (Exception ex)
			{
				GlobalUtils.Message(ex.Message, MessageBoxIcon.Exclamation);
			}
		}

		private void OnCommandDefault(Command cmd)
		{
		}

		private void OnCommandCustom(Command cmd)
		{
		}

		private void OnCommandEnableDailyAlerts(Command cmd)
		{
		}

		private void OnCommandChangeUser(Command cmd)
		{
			log.Info("OnCommandChangeUser");

			MainController controller = ((UserWizardController) this.Controller).GetMainController();
			// The cache is looked up by the database list's displayed text. A null result means no
			// cached data exists for that name, and the handler stops after warning the user.
			DTODBCache dbCache = controller.GetDBCache(this.lbActDatabases.Text);
			PELTERIAUser[] users = null;
			if (dbCache == null)
				GlobalUtils.Message(WinUIUtils.getResourceString("warn.database.doesnot.exist"));
			else
			{
				users = dbCache.UserList;
				SelectUserForm form = new SelectUserForm(users);
				if (form.ShowDialog() == DialogResult.OK)
				{
					if (form.SelectedUser != null)
					{
						PELTERIAUser newuser = ((UserWizardController)Controller).GetNewUser();
						// The new user's cached field info belongs to the previously chosen
						// database user. It is dropped only when the selection names a different
						// user, so choosing the same user again keeps it.
						if (newuser.DBUserName != form.SelectedUser.DBUserName)
						{
							newuser.DTOFieldInfoList = null;
							newuser.FieldInfoList = null;
						}
						tbDBUserName.Text = form.SelectedUser.DBUserName;
						SetCurrentPELTERIAUserID(form.SelectedUser.id, form.SelectedUser.FullName);
					}
					// The form is marked dirty on any OK result, even if no user was selected in
					// the dialog.
					this.IsFormDirty = true;
				}
				form.Dispose();

				log.Info("/OnCommandChangeUser");
			}
		}

		/// <summary>
		/// Opens the profile editor for the selected database settings and its cache.
		/// </summary>
		private void OnCommandCreateProfile(Command cmd)
		{
			log.Info("OnCommandCreateProfile");
			MainController controller = ((UserWizardController) this.Controller).GetMainController();
			ProfileEditorForm form = new ProfileEditorForm((HHCDBSettings)(this.lbActDatabases.SelectedItem), controller.GetDBCache(this.lbActDatabases.Text), controller);
			DialogResult res = form.ShowDialog();
			if (res == DialogResult.OK)
			{
				// The combo is rebound to the settings' profile list so a newly created profile
				// appears. It then selects form.CreatedProfile, with Name as the displayed text.
				this.cmbProfile.DataSource = ((HHCDBSettings) this.lbActDatabases.SelectedItem).SyncProfilesList;

				this.cmbProfile.DisplayMember = "Name";
				this.cmbProfile.SelectedItem = form.CreatedProfile;
				this.IsFormDirty = true;
			}
			form.Dispose();

			log.Info("/OnCommandCreateProfile");
		}

		/// <summary>
		/// Runs a live login test with the typed credentials. Success shows the confirm icon and
		/// clears the password error. Failure shows the cancel icon and the stored connection error
		/// message.
		/// </summary>
		private void OnCommandTestPelteriaAccount(Command cmd)
		{
			if (this.TestInternetConnection(this.tbPELTERIAUserName.Text, this.tbPELTERIAPassword.Text, false))
			{
				this.pbTestPelteriaLogin.Image = WinUIUtils.getResourceImage("icon.general.confirm");
				this.epDialogErrorProvider.SetError(this.tbPELTERIAPassword, "");
			}
			else
			{
				this.pbTestPelteriaLogin.Image = WinUIUtils.getResourceImage("icon.general.cancel");
				GlobalUtils.Message(this.m_pelteriaConnectionErrorMessage, MessageBoxIcon.Hand);
			}
		}
		
		private void OnCommandTestActAccount(Command cmd)
		{
			// With no database selected, an empty path is passed to the connection test instead of
			// reading a null item.
			string dbPath = "";
			if (this.lbActDatabases.SelectedItem != null)
				dbPath = ((HHCDBSettings) (this.lbActDatabases.SelectedItem)).DatabaseFileName;
			if (this.TestDatabaseConnection(this.tbDBUserName.Text, this.tbDBPassword.Text, dbPath, false))
			{
				this.pbTestActLogin.Image = WinUIUtils.getResourceImage("icon.general.confirm");
				this.epDialogErrorProvider.SetError(this.tbDBPassword, "");
			}
			else
			{
				this.pbTestActLogin.Image = WinUIUtils.getResourceImage("icon.general.cancel");
				GlobalUtils.Message(this.m_dbConnectionErrorMessage, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Shows database details for the current DB setting from the wizard data, passing the
		/// dirty flag and m_syncSummaryDTO. The dialog result is not checked.
		/// </summary>
		private void OnCommandSyncDataInfo(Command cmd)
		{
			log.Info("OnCommandSyncDataInfo");
			MainController controller = ((UserWizardController) this.Controller).GetMainController();

			DTOUserWizardData data = (DTOUserWizardData) this.GetWizardData();
			ISyncFilter filter =  data.CurrentFilter;
			HHCDBSettings currHHCDBSettings = data.CurrentDBSetting ;


			DBDetailsForm form = new DBDetailsForm(this.IsFormDirty, m_syncSummaryDTO, controller, this.tbPELTERIAUserName.Text, currHHCDBSettings);
			form.ShowDialog();

			log.Info("/OnCommandSyncDataInfo");
		}
		
		/// <summary>
		/// The advanced, calendar and opportunity handlers share one pattern. Each requires a
		/// database cache and warns and returns without one. Each builds its dialog from the wizard
		/// data's current filter and DB setting plus a user list from the cache, and marks the form
		/// dirty only on OK.
		/// </summary>
		private void OnCommandAdvanced(Command cmd)
		{
			log.Info("OnCommandAdvanced");
			MainController controller = ((UserWizardController)this.Controller).GetMainController();
			DTODBCache currDBCache = this.GetDatabaseCache();
			if (currDBCache == null)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("warn.database.doesnot.exist"));
				return;
			}

			DTOUserWizardData data = (DTOUserWizardData)this.GetWizardData();
			ISyncFilter filter = data.CurrentFilter;
			DBUserInfo[] userList = currDBCache.DBUserInfoList;
			HHCDBSettings currHHCDBSettings = data.CurrentDBSetting;

			AdvancedUserSettingsForm form = new AdvancedUserSettingsForm(filter, currHHCDBSettings, userList, controller);
			if (form.ShowDialog() == DialogResult.OK)
			{
				this.IsFormDirty = true;
			}
			
			form.Dispose();

			log.Info("/OnCommandAdvanced");
		}
				
		private void OnCommandAdvancedCalendar(Command cmd)
		{
			log.Info("OnCommandAdvancedCalendar");
			MainController controller = ((UserWizardController)this.Controller).GetMainController();
			DTODBCache currDBCache = this.GetDatabaseCache();
			if (currDBCache == null)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("warn.database.doesnot.exist"));
				return;
			}

			DTOUserWizardData data = (DTOUserWizardData)this.GetWizardData();
			ISyncFilter filter = data.CurrentFilter;
			DBUserInfo[] userList = currDBCache.DBUserInfoList;
			HHCDBSettings currHHCDBSettings = data.CurrentDBSetting;

			AdvancedCalendarForm form = new AdvancedCalendarForm(filter, currHHCDBSettings, userList, controller);
			if (form.ShowDialog() == DialogResult.OK)
			{
				this.IsFormDirty = true;
			}
			
			form.Dispose();

			log.Info("/OnCommandAdvancedCalendar");
		}
				
		private void OnCommandAdvancedOpportunity(Command cmd)
		{
			log.Info("OnCommandAdvancedOpportunity");
			MainController controller = ((UserWizardController)this.Controller).GetMainController();
			DTODBCache currDBCache = this.GetDatabaseCache();
			if (currDBCache == null)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("warn.database.doesnot.exist"));
				return;
			}
			
			DTOUserWizardData data = (DTOUserWizardData)this.GetWizardData();
			ISyncFilter filter = data.CurrentFilter;
			// The opportunity dialog gets the opportunity-specific user list instead of
			// DBUserInfoList.
			DBOpportunityUserInfo[] userList = currDBCache.DBOpportunityUserInfoList;
			HHCDBSettings currHHCDBSettings = data.CurrentDBSetting;

			AdvancedOpportunityForm form = new AdvancedOpportunityForm(filter, currHHCDBSettings, userList, controller);
			if (form.ShowDialog() == DialogResult.OK)
			{
				// Product sync choices are kept on the form along with whether they were changed,
				// so they can be applied apart from the filter.
				this.m_syncProducts = form.SyncProducts;
				this.m_isSyncProductsChanged = form.IsSyncProductsChanged;
				this.IsFormDirty = true;
			}
			
			form.Dispose();

			log.Info("/OnCommandAdvancedOpportunity");
		}
				
		/// <summary>
		/// Outside wizard mode, each flag is seeded from the current user filter only if no earlier
		/// run of this dialog changed it. This keeps edits made earlier in the session when the
		/// dialog is reopened. In wizard mode the stored fields are used as they are, and security
		/// counts as not purchased.
		/// </summary>
		private void OnCommandAdvancedMobileSettings(Command cmd)
		{
			log.Info("OnCommandAdvancedMobileSettings");
			MainController controller = ((UserWizardController)this.Controller).GetMainController();
			PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP) controller.ConfigurationManager.AppSettings;
			ISyncFilter filter = null;

			if (!this.IsInWizardMode)
			{
				DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)this.Controller.Data;
				filter = dtoUserWizardData.CurrentFilter;

				if (!m_isAllowExportChanged)
				{

					// The double negation reduces to "security purchased and passwords in use", or
					// a basic account. In either case export is forced off; otherwise the user's
					// stored AllowExport is used. Example: security purchased, UsePassword on,
					// non-basic account gives m_AllowExport = false.
					if(!(!((PELTERIAUser)filter).SecurityPurchased ||
						!appSettings.UsePassword) ||
                        IsAccountBasic(m_accountTypeName))
						m_AllowExport = false;
					else
						m_AllowExport = ((PELTERIAUser)filter).AllowExport;
				}

				if(!m_isAllowImportChanged)
					m_AllowImport = ((PELTERIAUser)filter).AllowImport;

				// This check sits outside the change-flag guard, so a basic account forces import
				// off even after the user turned it on in an earlier run of the dialog.
				if (IsAccountBasic(m_accountTypeName))
					m_AllowImport = false;

				if (!m_isOneWaySyncChanged) 
					m_OneWaySync = ((PELTERIAUser)filter).OneWaySync;

				if (!m_isAllowCalendarExportChanged)
				{
					// Same rule as export: calendar export is forced off when security is
					// purchased and passwords are used, or the account is basic. Otherwise the
					// stored value is used.
					if(!(!((PELTERIAUser)filter).SecurityPurchased ||
						!appSettings.UsePassword) ||
						IsAccountBasic(m_accountTypeName))
						m_AllowCalendarExport = false;
					else
						m_AllowCalendarExport = ((PELTERIAUser)filter).AllowCalendarExport;
				}

				if(!m_isAllowCalendarImportChanged)
					m_AllowCalendarImport = ((PELTERIAUser)filter).AllowCalendarImport;

				// Like import, calendar import is forced off for basic accounts whether or not it
				// was changed before.
				if (IsAccountBasic(m_accountTypeName))
					m_AllowCalendarImport = false;

				if (!m_isAllowSendAllDataChanged)
					m_AllowSendAllData = ((PELTERIAUser)filter).AllowSendAllData;
			}

			bool securityPurchased = false;
			if (!this.IsInWizardMode)
				securityPurchased = ((PELTERIAUser)filter).SecurityPurchased;
			
			AdvancedMobileSettingsForm form = new AdvancedMobileSettingsForm(m_OneWaySync, m_AllowExport, m_AllowImport,
				m_AllowCalendarExport, securityPurchased, m_AllowSendAllData, m_AllowCalendarImport, 
				appSettings, IsAccountBasic(m_accountTypeName), m_isBrowseUser);
			// On OK, both the changed flags and the values are copied back. The flags then stop
			// the next run from reseeding those values from the filter.
			if (form.ShowDialog() == DialogResult.OK)
			{
				m_isAllowExportChanged = form.IsAllowExportChanged;
				m_isAllowImportChanged = form.IsAllowImportChanged;
				m_isAllowCalendarExportChanged = form.IsAllowCalendarExportChanged;
				m_isAllowCalendarImportChanged = form.IsAllowCalendarImportChanged;
				m_isOneWaySyncChanged = form.IsOneWaySyncChanged;
				m_isAllowSendAllDataChanged = form.IsAllowSendAllDataChanged;
			
				m_OneWaySync = form.OneWaySync;
				m_AllowExport = form.AllowExport;
				m_AllowImport = form.AllowImport;
				m_AllowCalendarExport = form.AllowCalendarExport;
				m_AllowCalendarImport = form.AllowCalendarImport;
				m_AllowSendAllData = form.AllowSendAllData;
				this.IsFormDirty = true;
			}
			
			form.Dispose();

			log.Info("/OnCommandAdvancedMobileSettings");
		}

		/// <summary>
		/// Outside wizard mode, OK is enabled only when something changed. In wizard mode it is
		/// disabled on any step after the first while no databases are listed; otherwise it follows
		/// the validation for the current state's ID.
		/// </summary>
		protected override void UpdateCommandOK(Command cmd)
		{
			State state = ((UserWizardController) this.Controller).CurrentState;
			if (!IsInWizardMode)
				this.btnOKNext.Enabled = IsFormDirty;
			else
			{
				if (this.lbActDatabases.Items.Count == 0 && !state.IsFirst)
					this.btnOKNext.Enabled = false;
				else
					this.btnOKNext.Enabled = ValidateCurrentViewData_next(state.ID);
			}
		}

		/// <summary>
		/// Turning off activity sync disables the activity filters and list. Checked items are
		/// shown as Indeterminate instead of being cleared.
		/// </summary>
		private void UpdateCommandSyncActivities(Command cmd)
		{
			Boolean b = this.cbSyncActivities.Checked;
			this.cmbScheduled.Enabled = b;
			this.cmbStarting.Enabled = b;
			this.cmbEnding.Enabled = b;
			this.clbActivities.Enabled = b;

			if (!this.clbActivities.Enabled)
			{
				for (int i=0; i<this.clbActivities.Items.Count; i++)
				{
					if (this.clbActivities.GetItemChecked(i))
						this.clbActivities.SetItemCheckState(i, CheckState.Indeterminate);
				}
			}
			else
			{
				// GetItemChecked is true for both Checked and Indeterminate items. Re-enabling
				// therefore turns the greyed items back into Checked, restoring the selection that
				// was held while the list was disabled.
				for (int i=0; i<this.clbActivities.Items.Count; i++)
				{
					if (this.clbActivities.GetItemChecked(i))
						this.clbActivities.SetItemCheckState(i, CheckState.Checked);
					else
						this.clbActivities.SetItemCheckState(i, CheckState.Unchecked);
				}
			}

			cbSyncClearedActivities.Enabled = b;
			cbSelectAll.Enabled = b;
		}

		/// <summary>
		/// The history/notes list is disabled when the first history-count option is selected, even
		/// if the sync checkbox is on. Both combos still follow the checkbox.
		/// </summary>
		private void UpdateCommandNHistories(Command cmd)
		{
			Boolean b = this.cbSyncNH.Checked;
			this.cmbNumberHToSync.Enabled = b;
			this.cmbNumberNToSync.Enabled = b;
			if (this.cmbNumberHToSync.SelectedIndex == 0)
				this.clbNHistories.Enabled = false;
			else
				this.clbNHistories.Enabled = b;

			// The same Indeterminate save-and-restore pattern as the activities list, driven by
			// the list's final Enabled value.
			if (!this.clbNHistories.Enabled)
			{
				for (int i=0; i<this.clbNHistories.Items.Count; i++)
				{
					if (this.clbNHistories.GetItemChecked(i))
						this.clbNHistories.SetItemCheckState(i, CheckState.Indeterminate);
				}
			}
			else
			{
				for (int i=0; i<this.clbNHistories.Items.Count; i++)
				{
					if (this.clbNHistories.GetItemChecked(i))
						this.clbNHistories.SetItemCheckState(i, CheckState.Checked);
					else
						this.clbNHistories.SetItemCheckState(i, CheckState.Unchecked);
				}
			}
		}

		/// <summary>
		/// The process list follows the opportunities checkbox. The status list also needs
		/// m_securityPurchased, so with security off it stays disabled and greyed even while
		/// opportunity sync is on.
		/// </summary>
		private void UpdateCommandSyncOpportunities(Command cmd)
		{
			Boolean b = this.cbSyncOpportunities.Checked;
			this.clbProcesses.Enabled = b;

			if (!this.clbProcesses.Enabled)
			{
				for (int i=0; i<this.clbProcesses.Items.Count; i++)
				{
					if (this.clbProcesses.GetItemChecked(i))
						this.clbProcesses.SetItemCheckState(i, CheckState.Indeterminate);
				}
			}
			else
			{
				for (int i=0; i<this.clbProcesses.Items.Count; i++)
				{
					if (this.clbProcesses.GetItemChecked(i))
						this.clbProcesses.SetItemCheckState(i, CheckState.Checked);
					else
						this.clbProcesses.SetItemCheckState(i, CheckState.Unchecked);
				}
			}

			this.cbSelectAllProcesses.Enabled = b;

			this.clbOppsStatus.Enabled = b && m_securityPurchased;

			if (!this.clbOppsStatus.Enabled)
			{
				for (int i=0; i<this.clbOppsStatus.Items.Count; i++)
				{
					if (this.clbOppsStatus.GetItemChecked(i))
						this.clbOppsStatus.SetItemCheckState(i, CheckState.Indeterminate);
				}
			}
			else
			{
				for (int i=0; i<this.clbOppsStatus.Items.Count; i++)
				{
					if (this.clbOppsStatus.GetItemChecked(i))
						this.clbOppsStatus.SetItemCheckState(i, CheckState.Checked);
					else
						this.clbOppsStatus.SetItemCheckState(i, CheckState.Unchecked);
				}
			}
		}

		/// <summary>
		/// If the current database has more contacts than the account's limit, "sync all" is
		/// disabled, the group option is forced, and a label shows the limit. Without a cache the
		/// radio buttons are left as they are.
		/// </summary>
		private void UpdateCommandSyncAllContacts(Command cmd)
		{
			DTODBCache currDBCache = this.GetDatabaseCache();
			if(currDBCache != null)
			{
				int maxContactsNo = GetMaxContactsNo(this.m_accountTypeName, this.m_pelteriaPlusType);
				if(currDBCache.DBContactsNumber > maxContactsNo)
				{
					rbSyncAllContacts.Enabled = false;
					rbSyncContactsInGroups.Checked = true;
					lblMaxContactsNumber.Visible = true;
					lblMaxContactsNumber.Text = string.Format(WinUIUtils.getResourceString("message.syncallcontacts.maxcontactsnumber"), maxContactsNo);
				}
				else
				{
					rbSyncAllContacts.Enabled = true;
					lblMaxContactsNumber.Visible = false;
				}
			}

			// The radio state is read after any forced change above, so the contact controls
			// reflect the corrected choice.
			Boolean b = this.rbSyncAllContacts.Checked;
			
			EnableContactsControls(!b);
		}

		/// <summary>
		/// The limit is a 15000 base plus an extra amount for the plus type. MyPELTERIA gives 15000
		/// + 15000 = 30000, MyPELTERIAPlus gives 15000 + 30000 = 45000, and any other type gives
		/// 15000. For example, a MyPELTERIA database with 32000 contacts exceeds 30000 and cannot
		/// use "sync all".
		/// </summary>
		private int GetMaxContactsNo(AccountTypeName accTypeName, PELTERIAPlusType pelteriaPlusType)
		{
			int extraContacts = 0;
			if (pelteriaPlusType.Equals(PELTERIAPlusType.MyPELTERIA))
				extraContacts = 15000;
			else if (pelteriaPlusType.Equals(PELTERIAPlusType.MyPELTERIAPlus))
				extraContacts = 30000;
			return 15000 + extraContacts;
		}

		/// <summary>
		/// Mirrors UpdateCommandSyncAllContacts: contact controls are enabled when syncing by
		/// groups is selected.
		/// </summary>
		private void UpdateCommandSyncGroups(Command cmd)
		{
			Boolean b = this.rbSyncContactsInGroups.Checked;

			EnableContactsControls(b);
		}

		private void UpdateCommandCreateProfile(Command cmd)
		{ 
		}

		/// <summary>
		/// Change User is enabled only while the database list shows non-empty text, which is the
		/// key OnCommandChangeUser uses to find the cache.
		/// </summary>
		private void UpdateCommandChangeUser(Command cmd)
		{
			cmd.Enabled = this.lbActDatabases.Text.Length > 0;
		}

		/// <summary>
		/// Profiles can be chosen only once both the account user name and password are filled in.
		/// The dependent controls follow the checkbox's Checked state, not its Enabled state.
		/// </summary>
		private void UpdateCommandUseProfile(Command cmd)
		{
			if (!this.tbPELTERIAUserName.Text.Equals("") && !this.tbPELTERIAPassword.Text.Equals(""))
				this.cbUseProfile.Enabled = true;
			else
				this.cbUseProfile.Enabled = false;

			this.cmbProfile.Enabled = this.cbUseProfile.Checked;
			this.btnCreateProfile.Enabled = this.cbUseProfile.Checked;
			this.lblSelectProfile.Enabled = this.cbUseProfile.Checked;
		}

		/// <summary>
		/// Advanced calendar and advanced opportunity settings are available only for pro accounts.
		/// </summary>
		private void UpdateCommandAdvancedCalendar(Command cmd)
		{
			if (this.IsAccountPro(this.m_accountTypeName))
				this.btnAdvancedCalendar.Enabled = true;
			else
				this.btnAdvancedCalendar.Enabled = false;
		}

		private void UpdateCommandAdvancedOpportunity(Command cmd)
		{
			if (this.IsAccountPro(this.m_accountTypeName))
				this.btnAdvancedOpportunity.Enabled = true;
			else
				this.btnAdvancedOpportunity.Enabled = false;
		}

		/// <summary>
		/// The add-database button and the admin help link are shown only in wizard mode and hidden
		/// in settings mode.
		/// </summary>
		private void UpdateCommandAddDatabase(Command cmd)
		{
			if (IsInWizardMode)
			{
				this.btnAddDatabase.Visible = true;
				this.llblAdminInfoHelp.Visible = true;
			}
			else
			{
				this.btnAddDatabase.Visible = false;
				this.llblAdminInfoHelp.Visible = false;
			}
		}
	}
}
