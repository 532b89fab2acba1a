/*
 * Builds and holds a per-database cache of lookup data, read through a DatabaseManager's gateway
 * while logged on as each database's admin user: groups, activity types, priorities, note-history
 * types, processes, products, users, field structures and field mappings. The constructor runs
 * loadCacheFromDatabase for every settings entry. Each load logs on, publishes a LoginEvent and a
 * ProgressEvent before each retrieval step, fills a DTODBCache, stores it in the hashtable keyed
 * by the settings' CurrentDatabase, and logs off in a finally block. createFieldInfoListData later
 * logs on as a specific user against a built cache and rebuilds that user's contact and
 * opportunity field mappings, recording non-admin field access in the cache's shared field-struct
 * tables. Consumers read entries through getDBCache or getEnumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Exceptions;
using MelneBex.PELTERIA.Shared.Publisher;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.Controllers
{
	/// <summary>
	/// Each instance owns its own hashtable of caches; loading a database again replaces its entry
	/// rather than merging into it.
	/// </summary>
	public class DatabaseCacheRegistry
	{
		/// <summary>
		/// Loads every entry of dbSettingsList in order with isCalledFromLoginForm set to true. A
		/// database whose load throws is therefore reported through events and left out of the
		/// cache instead of aborting construction. An empty array yields an empty registry.
		/// </summary>
		public DatabaseCacheRegistry(DatabaseManager dbManager, HHCDBSettings[] dbSettingsList,
            EventChannel eventChannel)
		{
			m_dbCacheInfo = new DbCacheInfo();
			m_hashDBCache = new Hashtable();
			// The channel must be assigned before the loop, because every load publishes events on
			// it.
			m_eventChannel = eventChannel;
			for (int i=0; i < dbSettingsList.Length; i++)
				loadCacheFromDatabase(dbManager, dbSettingsList[i], true);
		}

        #region Public Methods
		
		/// <summary>
		/// Replaces any existing entry under dbName; removing first avoids the ArgumentException
		/// that Hashtable.Add raises for a duplicate key.
		/// </summary>
		public void Add(string dbName, DTODBCache dtoDBCache)
		{
			Remove(dbName);
			m_hashDBCache.Add(dbName, dtoDBCache);
		}	

        /// <summary>
        /// A missing key is ignored, so removing an unknown database or removing twice has no
        /// effect.
        /// </summary>
        public void Remove(string dbName)
		{
			if (m_hashDBCache.ContainsKey(dbName))
				m_hashDBCache.Remove(dbName);
		}
		
		/// <summary>
		/// Returns null when no cache was stored under dbName, for example when that database's
		/// logon was rejected or its load threw during construction.
		/// </summary>
		public DTODBCache getDBCache(string dbName)
		{
			if (m_hashDBCache.ContainsKey(dbName))
				return (DTODBCache)m_hashDBCache[dbName];
			return null;
		}
		
		/// <summary>
		/// Logs on with the settings' admin credentials, fetches each kind of lookup data in a
		/// fixed sequence, and on success stores the filled DTODBCache through Add. When
		/// isCalledFromLoginForm is true, exceptions end in LoginFailed events only; otherwise they
		/// are rethrown after the events are published. The settings object is also updated in
		/// place: its host, its sync profiles' mappings, and its users' passwords and mappings.
		/// </summary>
		public void loadCacheFromDatabase(DatabaseManager dbManager, HHCDBSettings dbSettings,
            bool isCalledFromLoginForm)
		{
			#region Initialize data
			string dbFileName = dbSettings.DatabaseFileName;
			string adminUserName = dbSettings.AdminUserName;
			// The stored password is decrypted once here and reused both for logon and for
			// comparison with users' saved passwords further down.
			string adminPassword = dbSettings.AdminPassword.getDecryptedText();
			string dbHost = dbSettings.CurrentHost;
			string dbName = dbSettings.CurrentDatabase;
			object [] formattedText = new object[1];
			string arg1;
			string arg2;
			DBCredentials dbCreds = null;
			LoginEvent loginEvent = null;
			ProgressEvent updateProgressEvent = null;
			#endregion
			log.Info(string.Format("Loading dbCache for database:{0} using admin user: {1}", dbName, adminUserName));
			dbCreds = new DBCredentials(dbFileName, adminUserName, adminPassword, dbHost);
			// These fields are reset at the start of every load, because the same info object
			// carries state from the previous call, including an error message left in
			// DatabaseName by a failure.
			m_dbCacheInfo.DatabaseName = dbSettings.CurrentDatabase;
			m_dbCacheInfo.ActionType = ActionType.LoggingOn;

			try
			{
				// Each step follows one pattern: set ActionType, publish a LoginEvent carrying
				// m_dbCacheInfo, then publish an InProgress ProgressEvent before that step's
				// gateway calls run. The ProgressEvent's Data is the formatted database-name line
				// and its Name is the step text.
				loginEvent = new LoginEvent();
				loginEvent.Data = m_dbCacheInfo;
				m_eventChannel.PublishEvent(loginEvent);
				arg1 = String.Format(ResourceMgr.getResourceString("loginform.database.name"), m_dbCacheInfo.DatabaseName);
				arg2 = String.Format(ResourceMgr.getResourceString("loginform.logging.on"));
				updateProgressEvent = new ProgressEvent(ProgressFormState.InProgress);
				updateProgressEvent.Data = arg1;
				updateProgressEvent.Name = arg2;
				m_eventChannel.PublishEvent(updateProgressEvent);
				
				// A false result takes the rejection branch below, and an exception from LogOn
				// goes to the catch block; both leave the cache without an entry for this
				// database.
				if (dbManager.DBGateway.LogOn(dbCreds))
				{
                    // A PELTERIAException raised there is reported inside that method and does not
                    // stop the load; other exception types reach the outer catch and abort it.
                    addIsCreatedByPELTERIACustomField(dbManager, m_dbCacheInfo.DatabaseName, loginEvent, updateProgressEvent);

                    #region Create DB Cache
					DTODBCache dtoDBCache = new DTODBCache();
					// The cache key later comes from this property, which holds CurrentDatabase
					// rather than the settings' DatabaseFileName, so lookups through getDBCache
					// must use the CurrentDatabase value.
					dtoDBCache.DatabaseFileName = dbName;
					dtoDBCache.CurrentHost = dbManager.DBGateway.CurrentHost;
					// A blank host on the caller's settings is filled in with the host the gateway
					// actually connected to, so later credentials built from these settings carry
					// it.
					if (dbSettings.CurrentHost == null || dbSettings.CurrentHost == "")
						dbSettings.CurrentHost = dbManager.DBGateway.CurrentHost;
					
					DBCultureInfo cultureInfo = dbManager.DBGateway.GetDBCultureInfo();
					// With no culture info, the culture name and currency fields keep their
					// DTODBCache defaults.
					if (cultureInfo != null)
					{
						dtoDBCache.CultureInfoName = cultureInfo.CultureInfoName;
						dtoDBCache.CurrencyISO = cultureInfo.CurrencyISO;
					}

					loginEvent = new LoginEvent();
					// DatabaseName is set again here because addIsCreatedByPELTERIACustomField may
					// have overwritten it with an error message.
					m_dbCacheInfo.DatabaseName = dbSettings.CurrentDatabase;
					m_dbCacheInfo.ActionType = ActionType.RetrieveGroups;
					loginEvent.Data = m_dbCacheInfo;
					m_eventChannel.PublishEvent(loginEvent);
					updateProgressEvent = new ProgressEvent(ProgressFormState.InProgress);
					arg1 = String.Format(ResourceMgr.getResourceString("loginform.database.name"), m_dbCacheInfo.DatabaseName);
					arg2 = String.Format(ResourceMgr.getResourceString("loginform.retrieve.groups"));
					updateProgressEvent.Data = arg1;
					updateProgressEvent.Name = arg2;
					m_eventChannel.PublishEvent(updateProgressEvent);
					dtoDBCache.GroupList = dbManager.DBGateway.GetPELTERIAGroupList();
					dtoDBCache.AllGroupList = dbManager.DBGateway.GetAllActGroups();

					loginEvent = new LoginEvent();
					m_dbCacheInfo.DatabaseName = dbSettings.CurrentDatabase;
					m_dbCacheInfo.ActionType = ActionType.RetrieveActivities;
					loginEvent.Data = m_dbCacheInfo;
					m_eventChannel.PublishEvent(loginEvent);
					updateProgressEvent = new ProgressEvent(ProgressFormState.InProgress);
					arg1 = String.Format(ResourceMgr.getResourceString("loginform.database.name"), m_dbCacheInfo.DatabaseName);
					arg2 = String.Format(ResourceMgr.getResourceString("loginform.retrieve.activities"));
					updateProgressEvent.Data = arg1;
					updateProgressEvent.Name = arg2;
					m_eventChannel.PublishEvent(updateProgressEvent);
					dtoDBCache.ActivityTypeList = dbManager.DBGateway.GetPELTERIAActivityTypeList();
					dtoDBCache.Priorities = dbManager.DBGateway.GetPELTERIAPriorities();

					loginEvent = new LoginEvent();
					m_dbCacheInfo.DatabaseName = dbSettings.CurrentDatabase;
					m_dbCacheInfo.ActionType = ActionType.RetrieveNoteHistories;
					loginEvent.Data = m_dbCacheInfo;
					m_eventChannel.PublishEvent(loginEvent);
					updateProgressEvent = new ProgressEvent(ProgressFormState.InProgress);
					arg1 = String.Format(ResourceMgr.getResourceString("loginform.database.name"), m_dbCacheInfo.DatabaseName);
					arg2 = String.Format(ResourceMgr.getResourceString("loginform.retrieve.notehistories"));
					updateProgressEvent.Data = arg1;
					updateProgressEvent.Name = arg2;
					m_eventChannel.PublishEvent(updateProgressEvent);
	                log.Debug("GetNHTypes");
					dtoDBCache.NHTypeList = dbManager.DBGateway.GetPELTERIANoteHistoryTypeList();
                    log.Debug("/GetNHTypes");

					loginEvent = new LoginEvent();
					m_dbCacheInfo.DatabaseName = dbSettings.CurrentDatabase;
					m_dbCacheInfo.ActionType = ActionType.RetrieveOpportunities;
					loginEvent.Data = m_dbCacheInfo;
					m_eventChannel.PublishEvent(loginEvent);
					updateProgressEvent = new ProgressEvent(ProgressFormState.InProgress);
					arg1 = String.Format(ResourceMgr.getResourceString("loginform.database.name"), m_dbCacheInfo.DatabaseName);
					arg2 = String.Format(ResourceMgr.getResourceString("loginform.retrieve.opportunities"));
					updateProgressEvent.Data = arg1;
					updateProgressEvent.Name = arg2;
					m_eventChannel.PublishEvent(updateProgressEvent);
                    log.Debug("GetProcesses");
					dtoDBCache.ProcessList = dbManager.DBGateway.GetPELTERIAProcessList();
                    log.Debug("/GetProcesses");
                    log.Debug("GetProducts");
					dtoDBCache.Products = dbManager.DBGateway.GetPELTERIAProducts();
                    log.Debug("/GetProducts");

					loginEvent = new LoginEvent();
					m_dbCacheInfo.DatabaseName = dbSettings.CurrentDatabase;
					m_dbCacheInfo.ActionType = ActionType.RetrieveUsers;
					loginEvent.Data = m_dbCacheInfo;
					m_eventChannel.PublishEvent(loginEvent);
					updateProgressEvent = new ProgressEvent(ProgressFormState.InProgress);
					arg1 = String.Format(ResourceMgr.getResourceString("loginform.database.name"), m_dbCacheInfo.DatabaseName);
					arg2 = String.Format(ResourceMgr.getResourceString("loginform.retrieve.users"));
					updateProgressEvent.Data = arg1;
					updateProgressEvent.Name = arg2;
					m_eventChannel.PublishEvent(updateProgressEvent);
					dtoDBCache.UserList = dbManager.DBGateway.GetPELTERIAUserList();

					log.Debug("CreateFieldMapping");
					// The contact field list is built for the CONTACT account type, independent of
					// any user or profile.
					dtoDBCache.FieldInfoList = PELTERIAAppSettings.getInitFieldList(false, null, AccountTypeName.CONTACT);
                    dtoDBCache.DBUserInfoList = dbManager.DBGateway.GetDBUserInfoList();
                    dtoDBCache.DBOpportunityUserInfoList = dbManager.DBGateway.GetAllDBUserInfoList();

					// CustomFields must be loaded before the next lines, because both the
					// field-struct table and the mapping data source are built from it.
					dtoDBCache.DBContactsNumber = dbManager.DBGateway.GetDBContactsNumber();
					dtoDBCache.CustomFields = dbManager.DBGateway.GetContactCustomFields();
					dtoDBCache.FieldStructTable = getAllDBFieldNames(dtoDBCache.CustomFields, dbManager, AccountTypeName.CONTACT);
					// An empty PELTERIAUser serves as the filter for the database-wide mapping, as
					// opposed to the per-profile and per-user mappings built below.
					PELTERIAUser filter = new PELTERIAUser();
					dtoDBCache.DTOFieldInfoList = dbSettings.SyncConfig.CreateFieldMappingDataSource(dtoDBCache.CustomFields, dbManager, filter, AccountTypeName.CONTACT);
					//Update Sync Profiles
					if (dbSettings.SyncProfilesList != null)
					{
						// Each sync profile gets its own mapping, built for its own
						// AccountTypeName and written back into SyncConfig; a null profile list
						// skips this step.
						for (int i = 0; i < dbSettings.SyncProfilesList.Count; i++)
						{
							SyncProfile syncProfile = dbSettings.SyncProfilesList[i];
							syncProfile.DTOFieldInfoList = dbSettings.SyncConfig.CreateFieldMappingDataSource(dtoDBCache.CustomFields, dbManager, syncProfile, syncProfile.AccountTypeName);
							dbSettings.SyncConfig.setFieldInfoList(syncProfile.DTOFieldInfoList, syncProfile);
						}
					}

                    #region c# business rule methods
					log.Debug("CreateOppFieldMapping");
					dtoDBCache.OpportunityFieldInfoList = PELTERIAAppSettings.getOpportunityInitFieldList(false, null, AccountTypeName.CONTACT);
                    
                    // QSalesFields holds only those fixed field names that resolve to a real field
                    // in this database.
                    dtoDBCache.QSalesFields = getQSalesRealFieldNames(dbManager);
					// Opportunity custom fields follow the same order as contacts: they are loaded
					// first, and then the struct table and the mappings are built from them.
					dtoDBCache.CustomOpportunityFields = dbManager.DBGateway.GetOpportunityCustomFields();
					dtoDBCache.OpportunityFieldStructTable = getAllDBOpportunityFieldNames(dtoDBCache.CustomOpportunityFields, dbManager, AccountTypeName.CONTACT);
					dtoDBCache.DTOOpportunityFieldInfoList = dbSettings.SyncConfig.CreateOpportunityFieldMappingDataSource(dtoDBCache.CustomOpportunityFields, dbManager, filter, AccountTypeName.CONTACT);
					//Update Sync Profiles
					if (dbSettings.SyncProfilesList != null)
					{
						for (int i = 0; i < dbSettings.SyncProfilesList.Count; i++)
						{
							SyncProfile syncProfile = dbSettings.SyncProfilesList[i];
							syncProfile.DTOOpportunityFieldInfoList = dbSettings.SyncConfig.CreateOpportunityFieldMappingDataSource(dtoDBCache.CustomOpportunityFields, dbManager, syncProfile, syncProfile.AccountTypeName);
							dbSettings.SyncConfig.setOpportunityFieldInfoList(syncProfile.DTOOpportunityFieldInfoList, syncProfile);
						}
					}
                    #endregion

					// The loop walks dbSettings.UserList rather than the fetched list; the fetched
					// list only decides whether the loop runs.
					if (dtoDBCache.UserList != null)
					{
						//Update the user list from dbSettings
						for (int i = 0; i < dbSettings.UserList.Length; i++)
						{
							PELTERIAUser user = dbSettings.UserList[i];
							// Names match case-insensitively through ToUpper. For the admin user,
							// the saved password is replaced when it differs from the one just
							// used to log on, so the settings keep the working credentials.
							if (adminUserName.ToUpper().Equals(user.DBUserName.ToUpper()))
							{
                                if (!adminPassword.Equals(user.DBPassword.getDecryptedText()))
                                {
                                    //Update the password in dbSettings
                                    user.DBPassword = new Password(adminPassword);
                                }
							}
							// Mappings are built only while the connection is live and only for
							// users that have none yet, so existing per-user mappings are not
							// rebuilt here; createFieldInfoListData is what rebuilds them.
							if (dbManager.DBGateway.IsConnectionLive) 
							{
								//Update fields
								if (user.DTOFieldInfoList == null)
									user.DTOFieldInfoList = dbSettings.SyncConfig.CreateFieldMappingDataSource(dtoDBCache.CustomFields, dbManager, user, user.AccountTypeName);
								//Update opportunity fields
								if (user.DTOOpportunityFieldInfoList == null)
									user.DTOOpportunityFieldInfoList = dbSettings.SyncConfig.CreateOpportunityFieldMappingDataSource(dtoDBCache.CustomOpportunityFields, dbManager, user, user.AccountTypeName);
							}
						}
					}

                    log.Debug("End");
                    #endregion
					// Stored under the CurrentDatabase value, replacing any earlier cache for that
					// database.
					Add(dtoDBCache.DatabaseFileName, dtoDBCache);
					// The Success progress state marks the end of a completed load.
					ProgressEvent pe = new ProgressEvent(ProgressFormState.Success);
					m_eventChannel.PublishEvent(pe);
				}
				else
				{
					// The logon was refused without an exception, so a LoginFailed event is
					// published and no cache entry is made.
					log.Warn("\tloadCacheFromDatabase: logon rejected for database:" + dbName);
					loginEvent = new LoginEvent();
					m_dbCacheInfo.ActionType = ActionType.LoginFailed;
					loginEvent.Data = m_dbCacheInfo;
					m_eventChannel.PublishEvent(loginEvent);
					// The same Success progress state ends this path too; the failure itself is
					// carried by the LoginFailed event published just before.
					ProgressEvent pe = new ProgressEvent(ProgressFormState.Success);
					m_eventChannel.PublishEvent(pe);
				}
			}
			catch (Exception err) 
			{
				log.Warn("\tloadCacheFromDatabase error:" + err.Message);
				loginEvent = new LoginEvent();
				// Listeners receive the error message in the DatabaseName field. LoginFailed
				// events from this path therefore carry the message, while the rejection branch
				// carries the database name.
				m_dbCacheInfo.DatabaseName = err.Message;
				m_dbCacheInfo.ActionType = ActionType.LoginFailed;
				loginEvent.Data = m_dbCacheInfo;
				m_eventChannel.PublishEvent(loginEvent);
                ProgressEvent pe = new ProgressEvent(ProgressFormState.Success);
				m_eventChannel.PublishEvent(pe);
				// When called from the constructor (true), the failure is absorbed after
				// reporting; other callers get the original exception, and the bare throw keeps
				// its stack trace.
				if (!isCalledFromLoginForm)
					throw;
			}
			finally 
			{
				// Closes the admin session on every exit path, including a rethrow, whenever the
				// connection is still live.
				if (dbManager.DBGateway.IsConnectionLive)
                    dbManager.DBGateway.LogOff();
			}
			log.Info("/loadCacheFromDatabase");
		}

        #endregion

        #region private methods

        /// <summary>
        /// Adds one FieldAccess entry per field for the given user, keyed by pelteriaUserID, on the
        /// PELTERIAFieldStruct found under the field's DBName. Fields with no struct in the table
        /// are skipped, because the Hashtable indexer yields null for a missing key. An existing
        /// entry for the user is kept: with access A already recorded for user u1, a later call
        /// with access B leaves A.
        /// </summary>
        private void updateFieldStructTable(string dbName, string pelteriaUserID, Hashtable htFieldStructTable, DTOFieldInfo[] fieldInfoList)
        {
            for (int i = 0; i < fieldInfoList.Length; i++)
            {
                DTOFieldInfo dtoFieldInfo = fieldInfoList[i];
                object o = htFieldStructTable[dtoFieldInfo.DBName];
                if (o != null)
                {
                    PELTERIAFieldStruct fieldStruct = (PELTERIAFieldStruct)o;
                    if (!fieldStruct.FieldAccess.ContainsKey(pelteriaUserID))
                        fieldStruct.FieldAccess.Add(pelteriaUserID, dtoFieldInfo.FieldAccess);
                }
            }
        }

        /// <summary>
        /// Applies the same rule as updateFieldStructTable to opportunity field infos and the
        /// opportunity struct table.
        /// </summary>
        private void updateOpportunityFieldStructTable(string dbName, string pelteriaUserID, Hashtable htFieldStructTable, DTOOpportunityFieldInfo[] fieldInfoList)
        {
            for (int i = 0; i < fieldInfoList.Length; i++)
            {
                DTOOpportunityFieldInfo dtoFieldInfo = fieldInfoList[i];
                object o = htFieldStructTable[dtoFieldInfo.DBName];
                if (o != null)
                {
                    PELTERIAFieldStruct fieldStruct = (PELTERIAFieldStruct)o;
                    if (!fieldStruct.FieldAccess.ContainsKey(pelteriaUserID))
                        fieldStruct.FieldAccess.Add(pelteriaUserID, dtoFieldInfo.FieldAccess);
                }
            }
        }

        /// <summary>
        /// Reconnects as dbUserName rather than as the admin. It then rebuilds the contact and
        /// opportunity field lists and mappings of the first cached user whose name matches
        /// case-insensitively, and stops there. For non-admin users, field access is merged into
        /// the cache's shared struct tables. The session stays open when isCalledFromLogin is true
        /// and is closed otherwise.
        /// </summary>
        public void createFieldInfoListData(HHCDBSettings dbSettings, string dbUserName, string dbPassword, DatabaseManager dbManager,
            DTODBCache dtoDBCache, bool isCalledFromLogin, AccountTypeName accTypeName)
        {
            log.Debug("createFieldInfoListData ");
            DBCredentials dbCreds = new DBCredentials(dbSettings.DatabaseFileName, dbUserName, dbPassword, dbSettings.CurrentHost);
            try
            {
                #region Try Log on
                if (dbManager != null)
                    if (dbManager.DBGateway != null)
                    {
                        // Any existing session is closed and the gateway's registry and framework
                        // are released before the new logon, so the logon below does not reuse the
                        // previous session.
                        if (dbManager.DBGateway.IsConnectionLive)
                        {
                            dbManager.DBGateway.LogOff();
                            log.Info("/LogOFF");
                        }
                        dbManager.DBGateway.ClearRegistry();
                        dbManager.DBGateway.ReleaseFramework();
                    }

                // The rebuild below runs whether LogOn returns true or false; only an exception
                // diverts control to the catch block.
                dbManager.DBGateway.LogOn(dbCreds);

                // A user missing from the cached list leaves everything untouched, and the method
                // returns normally.
                for (int i = 0; i < dtoDBCache.UserList.Length; i++)
                {
                    PELTERIAUser user = dtoDBCache.UserList[i];
                    if (user.DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
                    {
                        //Update Contact Fields
                        user.FieldInfoList = PELTERIAAppSettings.getInitFieldList(false, null, accTypeName);
                        user.DTOFieldInfoList =
                            dbSettings.SyncConfig.CreateFieldMappingDataSource(dtoDBCache.CustomFields,
                                                                               dbManager, user, accTypeName);
                        dbSettings.SyncConfig.setFieldInfoList(user.DTOFieldInfoList, user);
                        //The user is not admin
                        if (!user.DBUserName.ToUpper().Equals(dbSettings.AdminUserName.ToUpper()))
                            updateFieldStructTable(dbSettings.DatabaseFileName, user.id, dtoDBCache.FieldStructTable, user.DTOFieldInfoList);
                        //Update Opportunity Fields
                        user.OpportunityFieldInfoList = PELTERIAAppSettings.getOpportunityInitFieldList(false, null, accTypeName);
                        user.DTOOpportunityFieldInfoList =
                            dbSettings.SyncConfig.CreateOpportunityFieldMappingDataSource(dtoDBCache.CustomOpportunityFields,
                                                                               dbManager, user, accTypeName);
                        dbSettings.SyncConfig.setOpportunityFieldInfoList(user.DTOOpportunityFieldInfoList, user);
                        //The user is not admin
                        if (!user.DBUserName.ToUpper().Equals(dbSettings.AdminUserName.ToUpper()))
                            updateOpportunityFieldStructTable(dbSettings.DatabaseFileName, user.id, dtoDBCache.OpportunityFieldStructTable, user.DTOOpportunityFieldInfoList);

                        // The real QSales field names are written onto the settings object, not
                        // into the cache.
                        dbSettings.QSalesRealFieldNames = getQSalesRealFieldNames(dbManager);

                        break;
                    }
                }
                #endregion
            }
            catch (Exception err)
            {
                // An exception whose message contains "Browse" is tolerated, and the same rebuild
                // as the try block runs for the matching user. Any other exception is logged and
                // rethrown.
                if (!err.Message.Contains("Browse"))
                {
                    log.Error(string.Format("User {0} cannot log to the database. Error is: {1}", dbUserName, err.Message), err);
                    throw err;
                }
                for (int i = 0; i < dtoDBCache.UserList.Length; i++)
                {
                    PELTERIAUser user = dtoDBCache.UserList[i];
                    if (user.DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
                    {
                        //Update Contact Fields
                        user.FieldInfoList = PELTERIAAppSettings.getInitFieldList(false, null, accTypeName);
                        user.DTOFieldInfoList =
                            dbSettings.SyncConfig.CreateFieldMappingDataSource(dtoDBCache.CustomFields,
                                                                               dbManager, user, accTypeName);
                        dbSettings.SyncConfig.setFieldInfoList(user.DTOFieldInfoList, user);
                        //The user is not admin
                        if (!user.DBUserName.ToUpper().Equals(dbSettings.AdminUserName.ToUpper()))
                            updateFieldStructTable(dbSettings.DatabaseFileName, user.id, dtoDBCache.FieldStructTable, user.DTOFieldInfoList);
                        //Update Opportunity Fields
                        user.OpportunityFieldInfoList = PELTERIAAppSettings.getOpportunityInitFieldList(false, null, accTypeName);
                        user.DTOOpportunityFieldInfoList =
                            dbSettings.SyncConfig.CreateOpportunityFieldMappingDataSource(dtoDBCache.CustomOpportunityFields,
                                                                               dbManager, user, accTypeName);
                        dbSettings.SyncConfig.setOpportunityFieldInfoList(user.DTOOpportunityFieldInfoList, user);
                        //The user is not admin
                        if (!user.DBUserName.ToUpper().Equals(dbSettings.AdminUserName.ToUpper()))
                            updateOpportunityFieldStructTable(dbSettings.DatabaseFileName, user.id, dtoDBCache.OpportunityFieldStructTable, user.DTOOpportunityFieldInfoList);

                        dbSettings.QSalesRealFieldNames = getQSalesRealFieldNames(dbManager);

                        break;
                    }
                }
            }
            finally
            {
                // From the login path the session stays open for the caller; otherwise it is
                // closed if still live.
                if (!isCalledFromLogin)
                {
                    if (dbManager.DBGateway.IsConnectionLive)
                        dbManager.DBGateway.LogOff();
                }
            }
            log.Debug("/createFieldInfoListData");
        }

        /// <summary>
        /// Asks the gateway to add the IsCreatedByPELTERIA field to the contact table. A
        /// PELTERIAException becomes a CustomFieldCreationFailed login event and a CreateFailed
        /// progress event carrying a localized message, and the caller continues; other exceptions
        /// propagate. The two event parameters are only reassigned locally, so the caller's
        /// references are unchanged.
        /// </summary>
        private void addIsCreatedByPELTERIACustomField(DatabaseManager dbManager, string dbName, LoginEvent loginEvent, ProgressEvent updateProgressEvent)
        {
            try
            {
                //Add the custom field IsCreatedByPELTERIA
                dbManager.DBGateway.AddIsCreatedByPELTERIAFieldToContactTable();
            }
            catch (PELTERIAException err)
            {
                string friendlyErrorMessage = String.Format(ResourceMgr.getResourceString("customfield.creation.failed"),
                    dbName, err.Message);
                loginEvent = new LoginEvent();
                // The message replaces DatabaseName on the shared info object, which is why each
                // later step in loadCacheFromDatabase sets DatabaseName again.
                m_dbCacheInfo.DatabaseName = friendlyErrorMessage;
                m_dbCacheInfo.ActionType = ActionType.CustomFieldCreationFailed;
                loginEvent.Data = m_dbCacheInfo;
                m_eventChannel.PublishEvent(loginEvent);
                updateProgressEvent = new ProgressEvent(ProgressFormState.CreateFailed);
                updateProgressEvent.Data = "";
                updateProgressEvent.Name = friendlyErrorMessage;
                m_eventChannel.PublishEvent(updateProgressEvent);
            }
        }

        /// <summary>
        /// Flattens the map options into a set of distinct field names and looks up each name's
        /// contact field struct once. getMapOptions returns a Hashtable whose values are ArrayLists
        /// of names, and the do-not-map placeholder is skipped. For example, values [A, B] and [B,
        /// do-not-map] give keys A and B, with GetContactFieldStruct called twice. Hashtable order
        /// is unspecified, but because duplicates are skipped the result does not depend on it.
        /// </summary>
        private Hashtable getAllDBFieldNames(ArrayList customFields, DatabaseManager dbManager, AccountTypeName accTypeName)
        {
            Hashtable allDBFieldNames = new Hashtable();
            Hashtable htMapOptions = new Hashtable();
            ArrayList alMapOptionsVal = new ArrayList();
            string fieldName = "";
            ArrayList fieldList = new ArrayList();
            string dontMapFieldName = ResourceUtils.getDoNotMapString();
            htMapOptions = PELTERIAAppSettings.getMapOptions(true, customFields, accTypeName);
            IDictionaryEnumerator htEnum =  htMapOptions.GetEnumerator();
            while (htEnum.MoveNext())
            {
            	alMapOptionsVal.Add(htEnum.Value);
            }

            for (int i = 0; i < alMapOptionsVal.Count; i++)
            {
                fieldList = (ArrayList)alMapOptionsVal[i];
                for (int j = 0; j < fieldList.Count; j++)				
                {
                    fieldName = (string)fieldList[j];
                    if (fieldName != dontMapFieldName)
                    {
                        // The Contains check prevents Hashtable.Add from throwing when a name
                        // appears in more than one option list.
                        if (!allDBFieldNames.Contains(fieldName))
                        {
                            allDBFieldNames.Add(fieldName, dbManager.DBGateway.GetContactFieldStruct(fieldName));
                        }
                    }					
                }
            }
            return allDBFieldNames;
        }

        /// <summary>
        /// Resolves seven fixed field names through GetQSalesFieldRealName, passing each name as
        /// both arguments, and maps each non-empty result to its contact field struct. Names that
        /// resolve to an empty string are left out, so the table holds from zero to seven entries.
        /// If two names resolved to the same real name, the second Add would throw, since
        /// Hashtable.Add rejects duplicate keys.
        /// </summary>
        private Hashtable getQSalesRealFieldNames(DatabaseManager dbManager)
        {
            Hashtable qSalesFields = new Hashtable();
            //CUST_QB_TotalBalance
            string realFieldName = dbManager.DBGateway.GetQSalesFieldRealName("CUST_QB_TotalBalance", "CUST_QB_TotalBalance");
            if (!realFieldName.Equals(""))
                qSalesFields.Add(realFieldName, dbManager.DBGateway.GetContactFieldStruct(realFieldName));
            //CUST_QB_PastDueTotal
            realFieldName = dbManager.DBGateway.GetQSalesFieldRealName("CUST_QB_PastDueTotal", "CUST_QB_PastDueTotal");
            if (!realFieldName.Equals(""))
                qSalesFields.Add(realFieldName, dbManager.DBGateway.GetContactFieldStruct(realFieldName));
            //CUST_STTotal
            realFieldName = dbManager.DBGateway.GetQSalesFieldRealName("CUST_STTotal", "CUST_STTotal");
            if (!realFieldName.Equals(""))
                qSalesFields.Add(realFieldName, dbManager.DBGateway.GetContactFieldStruct(realFieldName));
            //CUST_QB_Terms
            realFieldName = dbManager.DBGateway.GetQSalesFieldRealName("CUST_QB_Terms", "CUST_QB_Terms");
            if (!realFieldName.Equals(""))
                qSalesFields.Add(realFieldName, dbManager.DBGateway.GetContactFieldStruct(realFieldName));
            //CUST_QB_CreditLimit
            realFieldName = dbManager.DBGateway.GetQSalesFieldRealName("CUST_QB_CreditLimit", "CUST_QB_CreditLimit");
            if (!realFieldName.Equals(""))
                qSalesFields.Add(realFieldName, dbManager.DBGateway.GetContactFieldStruct(realFieldName));
            //CUST_STLastInvoiceDate
            realFieldName = dbManager.DBGateway.GetQSalesFieldRealName("CUST_STLastInvoiceDate", "CUST_STLastInvoiceDate");
            if (!realFieldName.Equals(""))
                qSalesFields.Add(realFieldName, dbManager.DBGateway.GetContactFieldStruct(realFieldName));
            //CUST_STFirstInvoiceDate
            realFieldName = dbManager.DBGateway.GetQSalesFieldRealName("CUST_STFirstInvoiceDate", "CUST_STFirstInvoiceDate");
            if (!realFieldName.Equals(""))
                qSalesFields.Add(realFieldName, dbManager.DBGateway.GetContactFieldStruct(realFieldName));

            return qSalesFields;
        }

        /// <summary>
        /// Uses the same flattening and de-duplication as getAllDBFieldNames, but with the
        /// opportunity map options and GetOpportunityFieldStruct.
        /// </summary>
        private Hashtable getAllDBOpportunityFieldNames(ArrayList customFields, DatabaseManager dbManager, AccountTypeName accTypeName)
        {
            Hashtable allDBFieldNames = new Hashtable();
            Hashtable htMapOptions = new Hashtable();
            ArrayList alMapOptionsVal = new ArrayList();
            string fieldName = "";
            ArrayList fieldList = new ArrayList();
            string dontMapFieldName = ResourceUtils.getDoNotMapString();
            htMapOptions = PELTERIAAppSettings.getOpportunityMapOptions(true, customFields, accTypeName);
            IDictionaryEnumerator htEnum =  htMapOptions.GetEnumerator();
            while (htEnum.MoveNext())
            {
            	alMapOptionsVal.Add(htEnum.Value);
            }

            for (int i = 0; i < alMapOptionsVal.Count; i++)
            {
                fieldList = (ArrayList)alMapOptionsVal[i];
                for (int j = 0; j < fieldList.Count; j++)				
                {
                    fieldName = (string)fieldList[j];
                    if (fieldName != dontMapFieldName)
                    {
                        if (!allDBFieldNames.Contains(fieldName))
                        {
                            allDBFieldNames.Add(fieldName, dbManager.DBGateway.GetOpportunityFieldStruct(fieldName));
                        }
                    }					
                }
            }
            return allDBFieldNames;
        }
        
        #endregion
        #region Properties

        /// <summary>
        /// Exposes a live enumerator over the cache that yields DictionaryEntry items of database
        /// key and DTODBCache. Calling Add or Remove during enumeration makes the enumerator throw
        /// InvalidOperationException on its next move.
        /// </summary>
        public IDictionaryEnumerator getEnumerator()
        {
            return m_hashDBCache.GetEnumerator();
        }
        #endregion

        #region Instance Variables

        /// <summary>
        /// Maps the CurrentDatabase value to its DTODBCache; entries are added only through Add.
        /// </summary>
        private Hashtable m_hashDBCache;
        private EventChannel m_eventChannel;
        /// <summary>
        /// A single instance is attached to every LoginEvent this class publishes; its DatabaseName
        /// and ActionType are overwritten at each step.
        /// </summary>
        private DbCacheInfo m_dbCacheInfo = null;
        public bool UpdateLoginForm = false;

        /// <summary>
        /// Static, so every registry instance writes through the same logger.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");
        #endregion
	}
}
