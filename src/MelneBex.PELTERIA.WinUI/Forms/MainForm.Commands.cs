/*
 * Wires the main form's menu items and buttons to named commands and implements the handlers those
 * commands run. InitializeCommandManager registers each command with an execute handler and, for
 * some, an update handler, then attaches the UI elements that trigger it. Most handlers open a
 * dialog and, on OK, either notify the controller that configuration changed or send a sync
 * request tagged with the command's Tag. Loading a profile swaps in a new configuration manager,
 * shows the shared progress form, and copies cached database values into the loaded settings
 * before the form reloads. The Update* helpers all walk the same list of database settings and the
 * users in each, using the per-database cache from the controller.
 */
#region Using directives
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;

using System.IO;
using System.Data.SqlClient;
using System.Configuration;
using Steepvalley.Windows.Forms.ThemedControls;
using Steepvalley.Windows.Forms.Providers;
using MelneBex.Logging;
using MelneBex.CommandManagement;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Publisher;
using KQC.OAuth;
using System.ServiceProcess;
#endregion

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Main Form.
	/// </summary>
	public partial class MainForm : MelneBex.PELTERIA.WinUI.BaseForms.BaseForm    
	{

		/// <summary>
		/// Commands are looked up by the same string used to register them, so a name in the
		/// linking block must match its Add call character for character. "SyncSchedlue", for
		/// example, is spelled the same way in both places. A null update handler means the command
		/// is registered with no update callback.
		/// </summary>
		private void InitializeCommandManager()
		{			
			log.Debug("InitializeCommandManager");
			
			// Initialize the Command Manager 			
			m_cmdMgr = new MelneBex.CommandManagement.CommandManager();
			
			// Add commands
			m_cmdMgr.Commands.Add(new Command("Save", new Command.ExecuteHandler(OnCommandSave), new Command.UpdateHandler(UpdateCommandSave)));
			m_cmdMgr.Commands.Add(new Command("SaveAsProfile", new Command.ExecuteHandler(OnCommandSaveAsProfile), new Command.UpdateHandler(UpdateCommandSaveAsProfile)));
			m_cmdMgr.Commands.Add(new Command("Load", new Command.ExecuteHandler(OnCommandLoad), null));
			m_cmdMgr.Commands.Add(new Command("Exit", new Command.ExecuteHandler(OnCommandExit), null));
			
			m_cmdMgr.Commands.Add(new Command("UserSyncNow", new Command.ExecuteHandler(OnCommandUserSyncNow), new Command.UpdateHandler(UpdateCommandUserSyncNow)));
			m_cmdMgr.Commands.Add(new Command("SyncNow", new Command.ExecuteHandler(OnCommandSyncNow), new Command.UpdateHandler(UpdateCommandSyncNow)));
			m_cmdMgr.Commands.Add(new Command("SendAll", new Command.ExecuteHandler(OnCommandSendAll), new Command.UpdateHandler(UpdateCommandSendAll)));
			m_cmdMgr.Commands.Add(new Command("SendAllActivities", new Command.ExecuteHandler(OnCommandSendAllActivities), new Command.UpdateHandler(UpdateCommandSendAllActivities)));
			m_cmdMgr.Commands.Add(new Command("EraseData", new Command.ExecuteHandler(OnCommandEraseData), new Command.UpdateHandler(UpdateCommandEraseData)));
			m_cmdMgr.Commands.Add(new Command("ConfigureAutoSync", new Command.ExecuteHandler(OnCommandConfigureAutoSyncing), new Command.UpdateHandler(UpdateCommandConfigureAutoSyncing)));
			m_cmdMgr.Commands.Add(new Command("SyncSchedlue", new Command.ExecuteHandler(OnCommandCustomizeSyncSchedule), new Command.UpdateHandler(UpdateCommandCustomizeSyncSchedule)));
			
			m_cmdMgr.Commands.Add(new Command("ViewSyncDisplay", new Command.ExecuteHandler(OnCommandViewSyncDisplay), null));
			m_cmdMgr.Commands.Add(new Command("CustomizeColumns", new Command.ExecuteHandler(OnCommandCustomizeColumns), null));
			m_cmdMgr.Commands.Add(new Command("FindUser", new Command.ExecuteHandler(OnCommandFindUser), new Command.UpdateHandler(UpdateCommandFindUser)));
			m_cmdMgr.Commands.Add(new Command("RestartService", new Command.ExecuteHandler(OnCommandRestartService), new Command.UpdateHandler(UpdateCommandRestartService)));
			m_cmdMgr.Commands.Add(new Command("ChangeAdminLogin", new Command.ExecuteHandler(OnCommandChangeDBAdminLogin), new Command.UpdateHandler(UpdateCommandChangeDBAdminLogin)));
			m_cmdMgr.Commands.Add(new Command("AddUser", new Command.ExecuteHandler(OnCommandAddUser), null));
			m_cmdMgr.Commands.Add(new Command("DeleteUser", new Command.ExecuteHandler(OnCommandDeleteUser), new Command.UpdateHandler(UpdateCommandDeleteUser)));
			m_cmdMgr.Commands.Add(new Command("ManageDatabases", new Command.ExecuteHandler(OnCommandManageDatabases), null));
			m_cmdMgr.Commands.Add(new Command("ManageProfiles", new Command.ExecuteHandler(OnCommandManageProfiles), new Command.UpdateHandler(UpdateCommandManageProfiles)));
			m_cmdMgr.Commands.Add(new Command("EmailAlerts", new Command.ExecuteHandler(OnCommandEmailAlerts), new Command.UpdateHandler(UpdateCommandEmailAlerts)));
			m_cmdMgr.Commands.Add(new Command("Options", new Command.ExecuteHandler(OnCommandOptions), null));
			m_cmdMgr.Commands.Add(new Command("Security", new Command.ExecuteHandler(OnCommandSecurity), null));
            m_cmdMgr.Commands.Add(new Command("Update", new Command.ExecuteHandler(OnCommandUpdates), null));
            m_cmdMgr.Commands.Add(new Command("SyncDataInfo", new Command.ExecuteHandler(OnCommandSyncDataInfo), new Command.UpdateHandler(UpdateCommandSyncDataInfo)));
			m_cmdMgr.Commands.Add(new Command("ShowStatistics", new Command.ExecuteHandler(OnCommandUserStatistics), new Command.UpdateHandler(UpdateCommandUserStatistics)));
			m_cmdMgr.Commands.Add(new Command("ImportData", new Command.ExecuteHandler(OnCommandImportData), null));
			m_cmdMgr.Commands.Add(new Command("About", new Command.ExecuteHandler(OnCommandAbout), null));
			m_cmdMgr.Commands.Add(new Command("KnowledgeBase", new Command.ExecuteHandler(OnCommandKnowledgeBase), null));

			m_cmdMgr.Commands.Add(new Command("AddMultipleUsers", new Command.ExecuteHandler(OnCommandAddMultipleUsers), null));
			m_cmdMgr.Commands.Add(new Command("Profile", new Command.ExecuteHandler(OnCommandCreateProfile), new Command.UpdateHandler(UpdateCommandCreateProfile)));
			m_cmdMgr.Commands.Add(new Command("ResetPassword", new Command.ExecuteHandler(OnCommandResetPassword), new Command.UpdateHandler(UpdateCommandResetPassword)));

			// Link commands with menu items and tool bar buttons
			m_cmdMgr.Commands["SaveAsProfile"].CommandInstances.Add(new object [] { mnuSaveAs});
			m_cmdMgr.Commands["Load"].CommandInstances.Add(new object [] { mnuLoad});
			m_cmdMgr.Commands["Exit"].CommandInstances.Add(new object [] { mnuExit, tbbtnExit});

			m_cmdMgr.Commands["SyncNow"].CommandInstances.Add(new object [] { mnuSynchronizeUsers});
			m_cmdMgr.Commands["SendAll"].CommandInstances.Add(new object [] { mnuSendAll});
			m_cmdMgr.Commands["SendAllActivities"].CommandInstances.Add(new object [] { mnuSendAllActivities});
			m_cmdMgr.Commands["EraseData"].CommandInstances.Add(new object [] { mnuEraseData});
			m_cmdMgr.Commands["ConfigureAutoSync"].CommandInstances.Add(new object [] { mnuConfigureAutoSync});
			m_cmdMgr.Commands["SyncSchedlue"].CommandInstances.Add(new object [] { mnuCustomizeSyncSchedule});
			

			m_cmdMgr.Commands["AddUser"].CommandInstances.Add(new object [] { mnuAddUser, tbbtnAddUser});
			m_cmdMgr.Commands["DeleteUser"].CommandInstances.Add(new object [] { mnuDeleteUser});			
			m_cmdMgr.Commands["AddMultipleUsers"].CommandInstances.Add(new object [] { mnuMultipleUsers, tbbtnAddMultipleUsers});
			m_cmdMgr.Commands["ManageDatabases"].CommandInstances.Add(new object [] { mnuDatabases});
			m_cmdMgr.Commands["ManageProfiles"].CommandInstances.Add(new object [] { mnuProfiles});
			m_cmdMgr.Commands["EmailAlerts"].CommandInstances.Add(new object [] { mnuEmailAlerts});
			
			m_cmdMgr.Commands["SyncDataInfo"].CommandInstances.Add(new object [] { mnuSyncDataInfo, tbbtnCalculateDataToSync});
			m_cmdMgr.Commands["ShowStatistics"].CommandInstances.Add(new object [] { mnuStatistics, tbbtnStatistics});			

			m_cmdMgr.Commands["Options"].CommandInstances.Add(new object [] { mnuOptions});
			m_cmdMgr.Commands["Security"].CommandInstances.Add(new object [] { mnuSecurity});
            m_cmdMgr.Commands["Update"].CommandInstances.Add(new object[] { mnuUpdate });
			m_cmdMgr.Commands["RestartService"].CommandInstances.Add(new object [] { mnuRestartService});			
			m_cmdMgr.Commands["ChangeAdminLogin"].CommandInstances.Add(new object [] { mnuChangeDBAdminLogin});			
			m_cmdMgr.Commands["About"].CommandInstances.Add(new object [] { mnuAbout});			
			m_cmdMgr.Commands["KnowledgeBase"].CommandInstances.Add(new object [] { mnuKnowledgeBase});			

			m_cmdMgr.Commands["ViewSyncDisplay"].CommandInstances.Add(new object [] { mnuSyncDisplay});
			m_cmdMgr.Commands["CustomizeColumns"].CommandInstances.Add(new object [] { mnuCustomizeColumns});
			m_cmdMgr.Commands["FindUser"].CommandInstances.Add(new object [] { mnuFindUser, tbbtnFind});

			m_cmdMgr.Commands["UserSyncNow"].CommandInstances.Add(new object [] { btnUserSyncNow});
			m_cmdMgr.Commands["Profile"].CommandInstances.Add(new object [] { btnCreateProfile});			
			m_cmdMgr.Commands["ResetPassword"].CommandInstances.Add(new object [] { btnResetUserPassword});
			
			log.Debug("/InitializeCommandManager");
			
		}
		
		// COMMAND HANDLERS
		
		private void OnCommandSave(Command cmd)
		{
			// Writes the current UI state through the controller's configuration manager.
			m_mainController.ConfigurationManager.SaveConfigurationFromUI(false);
		}
		
		private void OnCommandSaveAsProfile(Command cmd)
		{
			// The save dialog opens in the install directory, and a blank file name writes
			// nothing.
			sfdSaveProfile.InitialDirectory = GlobalUtils.getInstallDir();
			
			if(sfdSaveProfile.ShowDialog()==DialogResult.OK)
			{
				if(!sfdSaveProfile.FileName.Equals(""))
				{
					// The profile is written from the controller's current configuration manager,
					// which is also stored in ProfileConfigurationManager.
					ProfileConfigurationManager = m_mainController.ConfigurationManager;
					ProfileConfigurationManager.SaveConfigurationToXML(sfdSaveProfile.FileName);
				}
			}
		}
				
		private void OnCommandLoad(Command cmd)
		{
			log.Info("OnCommandLoad");
			
			// The open dialog starts at the directory part of the install path returned by
			// GlobalUtils.
			ofdLoadProfile.InitialDirectory = Path.GetDirectoryName(GlobalUtils.getInstallDir());

			if(ofdLoadProfile.ShowDialog()==DialogResult.OK)
			{
				if(!ofdLoadProfile.FileName.Equals(""))
				{
					// The controller's configuration manager is replaced by the loaded one.
					// ConfigurationSaved is then subscribed on that returned object, because the
					// handler is attached to the specific instance.
					m_mainController.ConfigurationManager = ConfigurationMgr.loadProfile(ofdLoadProfile.FileName);
					m_mainController.ConfigurationManager.ConfigurationSaved += new DelegateConfigurationSaved(OnConfigurationSaved);

					string preWork = WinUIUtils.getResourceString("msg.load.settings");

					// Display progress form
					ProgressForm.DisplayProgressForm(preWork, LayoutType.OneLabel, WinUIUtils.getResourceString("msg.settings.loading"), false, "");					
					m_mainController.AttachSubscriber(ProgressForm.progressForm);					

					//otherwise this will not load the database dropdown box

					m_mainController.CreateDatabaseCacheRegistry();

					UpdateNoteHistoriesWithNHTypeID(m_mainController);
					UpdateActivityTypesAndPriorities(m_mainController);
					UpdateDBCultureInfo(m_mainController);

					// Setting the reload flag first makes the re-run form-load logic rebuild the
					// grid for the new configuration. The call passes null for sender and args.
					m_isReloadGrid = true;
					OnForm_Load(null,null);
			        ProgressForm.CloseForm();
			        m_mainController.DetachSubscriber(ProgressForm.progressForm);
					
			        this.xpAccountInfo.Expand();			   

			        // Tells subscribers that the configuration changed, with "Load" as the reason
			        // tag.
			        m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("Load"));
					
				}
			}
			log.Info("/OnCommandLoad");
		}

		/// <summary>
		/// Fills in note-history type ids that were loaded as 0 by matching names against the
		/// database cache. Example: a user's type {name "Call", id 0} with a cache entry {"Call",
		/// 12} ends with id 12. Types that already have a non-zero id are left alone. Because the
		/// inner loop does not stop at the first match, the last cache entry with a matching name
		/// wins. The parameter has the same name as the field, so the controller passed in is the
		/// one used.
		/// </summary>
		private void UpdateNoteHistoriesWithNHTypeID(MainController m_mainController)
		{
			HHCDBSettings dbSetting = null;
			PELTERIAUser pelteriaUser = null;
			DTODBCache dbCacheDTO;

			PELTERIANoteHistoryType nHType = null;
			PELTERIANoteHistoryType nHTypeFromDb = null;

			if(m_mainController == null || m_mainController.ConfigurationManager == null) return;
			if(m_mainController.ConfigurationManager.DBSettingsList == null || m_mainController.ConfigurationManager.DBSettingsList.Length == 0) return;
			
			for(var dbIdx = 0; dbIdx < m_mainController.ConfigurationManager.DBSettingsList.Length; dbIdx++)
			{
				dbSetting = m_mainController.ConfigurationManager.DBSettingsList[dbIdx];
				if(dbSetting != null)
				{
					for(int userIdx =0; userIdx < dbSetting.UserList.Length; userIdx++)
					{
						pelteriaUser = dbSetting.UserList[userIdx];
						dbCacheDTO = m_mainController.GetDBCache(dbSetting.CurrentDatabase);
						if(dbCacheDTO != null)
						{
							// Users that are null or have no note-history list are skipped. A
							// database whose cache is missing leaves all its users untouched.
							if(pelteriaUser != null && pelteriaUser.NHTypesToSync != null)
							{
								for(int noteHistoryTypeIndex = 0; noteHistoryTypeIndex < pelteriaUser.NHTypesToSync.Length; noteHistoryTypeIndex ++)
								{
									nHType = pelteriaUser.NHTypesToSync[noteHistoryTypeIndex];
									if(nHType.id == 0)
									{
										for(int i=0; i<dbCacheDTO.NHTypeList.Length; i++)
										{
											nHTypeFromDb = dbCacheDTO.NHTypeList[i];
											if(nHType.name.Equals(nHTypeFromDb.name))
												nHType.id = nHTypeFromDb.id;
										}
									}
								}
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// Fills in lists that are missing after load and refreshes each user's activity types from
		/// the database cache. Activity types, priorities, processes and products are copied from
		/// the cache only when the setting's own list is null, so values already loaded from the
		/// profile are kept.
		/// </summary>
		private void UpdateActivityTypesAndPriorities(MainController m_mainController)
		{
			HHCDBSettings dbSetting = null;
			DTODBCache dbCacheDTO;
			PELTERIAActivityType aType = null;
			PELTERIAActivityType aTypeFromDb = null;
			PELTERIAUser pelteriaUser = null;

			if(m_mainController == null || m_mainController.ConfigurationManager == null) return;
			if(m_mainController.ConfigurationManager.DBSettingsList == null || m_mainController.ConfigurationManager.DBSettingsList.Length == 0) return;

			for(int dbIdx = 0; dbIdx < m_mainController.ConfigurationManager.DBSettingsList.Length; dbIdx++)
			{
				dbSetting = m_mainController.ConfigurationManager.DBSettingsList[dbIdx];
				if(dbSetting != null)
				{
					dbCacheDTO = m_mainController.GetDBCache(dbSetting.CurrentDatabase);

					if(dbCacheDTO != null)
					{
						if(dbSetting.ActivityTypeList == null)
							dbSetting.ActivityTypeList = dbCacheDTO.ActivityTypeList;

						if(dbSetting.Priorities == null)
							dbSetting.Priorities = dbCacheDTO.Priorities;

						if(dbSetting.ProcessList == null)
							dbSetting.ProcessList = dbCacheDTO.ProcessList;

						if(dbSetting.Products == null)
							dbSetting.Products = dbCacheDTO.Products;

					}

					// Each user activity type is matched to a cache entry by id. On a match, the
					// cache entry's note-history types replace the user's, so activity types that
					// are not in the cache keep their loaded note-history types.
					for(int userIdx =0; userIdx < dbSetting.UserList.Length; userIdx++)
					{
						pelteriaUser = dbSetting.UserList[userIdx];
						
						if(dbCacheDTO != null)
						{
							if(pelteriaUser != null && pelteriaUser.ActivityTypesToSync != null)
							{
								for(int activityTypeIndex = 0; activityTypeIndex < pelteriaUser.ActivityTypesToSync.Length; activityTypeIndex ++)
								{
									aType = pelteriaUser.ActivityTypesToSync[activityTypeIndex];
									for(int i=0; i<dbCacheDTO.ActivityTypeList.Length; i++)
									{
										aTypeFromDb = dbCacheDTO.ActivityTypeList[i];
										if(aType.id.Equals(aTypeFromDb.id))
										{
											aType.id = aTypeFromDb.id;
											aType.noteHistoryTypes = aTypeFromDb.noteHistoryTypes;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For each database setting, hands every non-null user's and every non-null sync profile's
		/// field-info list to that database's SyncConfig, passing the owner along with the list.
		/// </summary>
		private void UpdateDropDownLists(MainController m_mainController)
		{
			HHCDBSettings dbSetting = null;
			PELTERIAUser pelteriaUser = null;
			SyncProfile syncProfile = null;
			
			if(m_mainController == null || m_mainController.ConfigurationManager == null) return;
			if(m_mainController.ConfigurationManager.DBSettingsList == null || m_mainController.ConfigurationManager.DBSettingsList.Length == 0) return;
			for(int dbIdx = 0; dbIdx < m_mainController.ConfigurationManager.DBSettingsList.Length; dbIdx++)
			{
				dbSetting = m_mainController.ConfigurationManager.DBSettingsList[dbIdx];
				if(dbSetting != null)
				{
					for(int userIdx =0; userIdx < dbSetting.UserList.Length; userIdx++)
					{
						pelteriaUser = dbSetting.UserList[userIdx];
						if(pelteriaUser != null)
						{							
							dbSetting.SyncConfig.setFieldInfoList(pelteriaUser.DTOFieldInfoList, pelteriaUser);
						}
					}

					for(int idx =0; idx < dbSetting.SyncProfilesList.Count; idx++)
					{
						syncProfile = dbSetting.SyncProfilesList[idx];
						if(syncProfile != null)
						{							
							dbSetting.SyncConfig.setFieldInfoList(syncProfile.DTOFieldInfoList, syncProfile);
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike the list filling above, this overwrites the culture name and currency code with
		/// the cache's values whenever a cache exists for the database.
		/// </summary>
		private void UpdateDBCultureInfo(MainController m_mainController)
		{
			HHCDBSettings dbSetting = null;
			PELTERIAUser pelteriaUser = null;
			
			if(m_mainController == null || m_mainController.ConfigurationManager == null) return;
			if(m_mainController.ConfigurationManager.DBSettingsList == null || m_mainController.ConfigurationManager.DBSettingsList.Length == 0) return;

			for(int dbIdx = 0; dbIdx < m_mainController.ConfigurationManager.DBSettingsList.Length; dbIdx++)
			{
				dbSetting = m_mainController.ConfigurationManager.DBSettingsList[dbIdx];
				if(dbSetting != null)
				{
					DTODBCache dbCache = m_mainController.GetDBCache(dbSetting.CurrentDatabase);
					if(dbCache != null)
					{
						dbSetting.CultureInfoName = dbCache.CultureInfoName;
						dbSetting.CurrencyISO = dbCache.CurrencyISO;

					}
				}
			}
		}

		/// <summary>
		/// The maintenance dialog is built with the command's Tag and all database settings. Data
		/// is sent only after OK in the dialog and Yes on the warning. Any other answer just
		/// disposes the dialog.
		/// </summary>
		private void OnCommandEraseData(Command cmd)
		{
			MaintenanceForm dlg = new MaintenanceForm(cmd.Tag, m_mainController.ConfigurationManager.DBSettingsList);
			if(dlg.ShowDialog()==DialogResult.OK)
			{
				DialogResult result = GlobalUtils.Dialog(WinUIUtils.getResourceString("mainform.erasedata.confirmation"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning );
				if(result == DialogResult.Yes)						
				SendSyncRequest(cmd.Tag, dlg.GetSelectedPELTERIAUserNamesList());							
			}
			dlg.Dispose();
		}
			
		/// <summary>
		/// Same flow as erasing data, with a different confirmation text. SendSyncRequest receives
		/// this command's Tag, which tells the two requests apart.
		/// </summary>
		private void OnCommandSendAll(Command cmd)
		{
			log.Info("OnCommandSendAll");
			MaintenanceForm dlg = new MaintenanceForm(cmd.Tag, m_mainController.ConfigurationManager.DBSettingsList);
			if(dlg.ShowDialog()==DialogResult.OK)
			{
				DialogResult result = GlobalUtils.Dialog(WinUIUtils.getResourceString("mainform.senddata.confirmation"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning );
				if(result == DialogResult.Yes)						
				SendSyncRequest(cmd.Tag, dlg.GetSelectedPELTERIAUserNamesList());							
			}
			dlg.Dispose();
			log.Info("/OnCommandSendAll");
		}

		/// <summary>
		/// Same dialog-then-confirm flow. Only the confirmation resource and the Tag passed to
		/// SendSyncRequest differ.
		/// </summary>
		private void OnCommandSendAllActivities(Command cmd)
		{
			log.Info("OnCommandSendAllActivities");
			MaintenanceForm dlg = new MaintenanceForm(cmd.Tag, m_mainController.ConfigurationManager.DBSettingsList);
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				DialogResult result = GlobalUtils.Dialog(WinUIUtils.getResourceString("mainform.sendactivities.confirmation"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning );
				if(result == DialogResult.Yes)						
					SendSyncRequest(cmd.Tag, dlg.GetSelectedPELTERIAUserNamesList());							
			}
			dlg.Dispose();
			log.Info("/OnCommandSendAll");
		}

		/// <summary>
		/// Unlike the erase and send commands, this asks for no confirmation: choosing users and
		/// pressing OK sends the request at once.
		/// </summary>
		private void OnCommandSyncNow(Command cmd)
		{		
			log.Info("OnCommandSyncNow");
			MaintenanceForm dlg = new MaintenanceForm(cmd.Tag, m_mainController.ConfigurationManager.DBSettingsList);
			if(dlg.ShowDialog() == DialogResult.OK)
			{						
				SendSyncRequest(cmd.Tag, dlg.GetSelectedPELTERIAUserNamesList());				
			}
			dlg.Dispose();
			log.Info("/OnCommandSyncNow");
		}

		/// <summary>
		/// Syncs only the selected user. It shows a message instead when no user is selected or
		/// when the controller reports a sync already running. The request carries a one-element
		/// list holding that user's name.
		/// </summary>
		private void OnCommandUserSyncNow(Command cmd)
		{
			log.Info("OnCommandUserSyncNow");
			string msg;
			PELTERIAUser usr = GetSelectedUser();
			if(usr == null)
			{
				msg = WinUIUtils.getResourceString("msg.sync.selectuser") + " " + WinUIUtils.getResourceString("warn.actuser.doesnot.exist");
				GlobalUtils.Message(msg);
			}
			else if(m_mainController.IsSyncInProcess)
			{
				msg = WinUIUtils.getResourceString("msg.sync.inprocess");
				GlobalUtils.Message(msg);
			}
			else
			{
				ArrayList users = new ArrayList();
				users.Add(usr.PELTERIAUserName);
				SendSyncRequest(cmd.Tag, users);				
				log.Info("/OnCommandUserSyncNow");
			}
		}

		/// <summary>
		/// Toggles the menu check, the sync panel and its splitter together, so all three stay in
		/// step.
		/// </summary>
		private void OnCommandViewSyncDisplay(Command cmd)
		{
			if(mnuSyncDisplay.Checked)
			{				
				mnuSyncDisplay.Checked = false;
				pnlSyncDisplay.Hide();
				splSyncDisplay.Hide();

			}
			else
			{
				mnuSyncDisplay.Checked = true;
				pnlSyncDisplay.Show();
				splSyncDisplay.Show();
			}			
		}

		/// <summary>
		/// Does nothing unless the grid has a "PELTERIAUsers" table style. The grid is passed by
		/// reference to the dialog, and its layout is suspended while the dialog is open. The grid
		/// is refreshed only after OK, but layout is resumed either way.
		/// </summary>
		private void OnCommandCustomizeColumns(Command cmd)
		{			
			if(dgUserAccounts.TableStyles["PELTERIAUsers"] != null)
			{
				CustomizeColumnsForm dlg=new CustomizeColumnsForm(ref dgUserAccounts, ConfigurationMgr.IsSyncSecondaryContactsEnabled());
				dgUserAccounts.SuspendLayout();
				DialogResult result = dlg.ShowDialog();
				if(result == DialogResult.OK)
					dgUserAccounts.Refresh();
				dgUserAccounts.ResumeLayout(true);
			}
		}

		/// <summary>
		/// Searches the user accounts table. The name the dialog returns is resolved to a user, and
		/// that user is selected only if the lookup finds one.
		/// </summary>
		private void OnCommandFindUser(Command cmd)
		{				
			log.Info("OnCommandFindUser");
			FindUserForm dlg = new FindUserForm(m_userAccountsTable);
			if(dlg.ShowDialog()==DialogResult.OK)
			{
				PELTERIAUser user = GetSelectedUser(dlg.pelteriaUserName);
				if(user != null)
				SetSelectedUser(user, true);
			}
			log.Info("/OnCommandFindUser");
		}

		/// <summary>
		/// The cast throws InvalidCastException if the app settings are not the MUP type.
		/// Configuration subscribers are notified only after OK, while the upgrade bar is refreshed
		/// after every outcome.
		/// </summary>
		private void OnCommandOptions(Command cmd)
		{			
			PELTERIAAppSettingsMUP pelteriaAppSettingsMUP = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
			OptionsForm dlg = new OptionsForm(pelteriaAppSettingsMUP);
			if(dlg.ShowDialog()==DialogResult.OK)
			{
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));				
			}
			dlg.Dispose();			
			SetUpgradeBar();
		}

		/// <summary>
		/// The gate dialog depends on whether a password is in use: the disable form when one is
		/// set, otherwise the enable form. The gate must return OK before the security dialog
		/// opens. After that, the configuration-updated notice is raised once on the security
		/// dialog's OK and again after enableSecurityOptions, whatever the security dialog
		/// returned.
		/// </summary>
		private void OnCommandSecurity(Command cmd)
		{
			PELTERIAAppSettingsMUP pelteriaAppSettingsMUP = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;

			if(pelteriaAppSettingsMUP.UsePassword)
			{
				DisableAdminSecurityForm dlgA = new DisableAdminSecurityForm(pelteriaAppSettingsMUP,true);
				if(dlgA.ShowDialog()==DialogResult.OK)
				{
					SecurityForm dlg = new SecurityForm(pelteriaAppSettingsMUP);
					if(dlg.ShowDialog()==DialogResult.OK)
					{
						m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));				
					}
					dlg.Dispose();			
					enableSecurityOptions();
					m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));				
				}
				dlgA.Dispose();
			}
			else
			{
				EnableAdminSecurityForm dlgA = new EnableAdminSecurityForm(pelteriaAppSettingsMUP,true);
				if(dlgA.ShowDialog()==DialogResult.OK)
				{
					SecurityForm dlg = new SecurityForm(pelteriaAppSettingsMUP);
					if(dlg.ShowDialog()==DialogResult.OK)
					{
						m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));				
					}
					dlg.Dispose();			
					enableSecurityOptions();
					m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));				
				}
				dlgA.Dispose();
			}	
			SetUpgradeBar();
		}


        /// <summary>
        /// Reads the latest version numbers and download path from a remote XML file and compares
        /// them with the file version of the running assembly. Major, then minor, then build are
        /// compared in that order. Example: remote 5.2.10 against installed 5.2.9 reports an
        /// update, 5.3.0 against 5.2.9 also does, and 5.2.9 against 5.2.9 reports the latest
        /// version. The fourth part is shown in the message but takes no part in the comparison.
        /// </summary>
        private void OnCommandUpdates(Command cmd)
        {
            axcsCheck4Update.axMain MyObj = new axcsCheck4Update.axMain("http://downloads.melnebex.example/ACT2013/Installers64/CurrentVersion.xml");
            int VersionMajor = MyObj.GetVersion(axcsCheck4Update.enVerion.Major);
            int VersionMinor = MyObj.GetVersion(axcsCheck4Update.enVerion.Minor);
            int VersionBuild = MyObj.GetVersion(axcsCheck4Update.enVerion.Build);
            int VersionPrivate = MyObj.GetVersion(axcsCheck4Update.enVerion.Private);
            string url = MyObj.GetNewVersionPath();

            //compare xml file with currently installed version            
            System.Reflection.Assembly codeBase =
                System.Reflection.Assembly.GetExecutingAssembly();
            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(codeBase.Location);
            int pelteriaVersionMajor = fvi.FileMajorPart;
            int pelteriaVersionMinor = fvi.FileMinorPart;
            int pelteriaVersionBuild = fvi.FileBuildPart;
            int pelteriaVersionPrivate = fvi.FileBuildPart;

            
            if (VersionMajor > pelteriaVersionMajor || (VersionMajor == pelteriaVersionMajor && (VersionMinor > pelteriaVersionMinor || (VersionMinor == pelteriaVersionMinor && VersionBuild > pelteriaVersionBuild))))
            {
                GlobalUtils.Message("New update is available:" + System.Environment.NewLine + "Version: " + VersionMajor + "." + VersionMinor + "." + VersionBuild + "." + VersionPrivate + System.Environment.NewLine + "For more details and download visit: " + url, "MelneBex update available", MessageBoxIcon.Asterisk);           
            }
            else
            {
                GlobalUtils.Message("You have the latest version of MelneBex Classic", "MelneBex - Classic", MessageBoxIcon.None);          
            }
        }

		/// <summary>
		/// Same pattern as Options, but the dialog also receives the controller. Subscribers are
		/// notified on OK, and the upgrade bar is refreshed every time.
		/// </summary>
		private void OnCommandEmailAlerts(Command cmd)
		{
			PELTERIAAppSettingsMUP pelteriaAppSettingsMUP = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
			EmailAlertsForm dlg = new EmailAlertsForm(pelteriaAppSettingsMUP, m_mainController);
			if(dlg.ShowDialog()==DialogResult.OK)
			{
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));				
			}
			dlg.Dispose();
			SetUpgradeBar();
		}

	}
}
