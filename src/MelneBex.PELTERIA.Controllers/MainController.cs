/*
 * Coordinates the application as one shared instance. It owns the configuration manager, the
 * database manager, the database cache registry, the event channel, the sync actions manager and
 * the connection monitor. The configuration manager, database manager and event channel are
 * created on first access through their properties. Connection changes update CurrentState along
 * with a status text and icon, then are raised again through DetectInternetConnectionEventHandler.
 * Sync-type operations dispatch to the actions manager only while CurrentState is Connected;
 * otherwise they post a "connection not available" message. A dirty flag is set when the UI
 * changes the configuration and cleared when the configuration is saved.
 */
using System;
using System.Collections;
using System.Security.Principal;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Shared.ConnectionManagement;
using MelneBex.PELTERIA.Shared.Publisher;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBManager;
using System.Drawing;

namespace MelneBex.PELTERIA.Controllers
{
	public class MainController : IDisposable
	{
		/// <summary>
		/// Raised first by OnConfigurationUpdated, before the data is marked dirty and saved.
		/// </summary>
		public event DelegateConfigurationUpdated ConfigurationUpdated;
        public event DelegateDetectInternetConnection DetectInternetConnectionEventHandler;
        #region constructors and destructors
        /// <summary>
        /// The builder is created first because its ConnectionManager must exist before the handler
        /// is attached. Reading ConfigurationManager here loads the configuration and subscribes to
        /// its save notifications.
        /// </summary>
        private MainController ()
		{
            m_connectionManagerBuilder = new ConnectionManagerBuilder();
            m_connectionManagerBuilder.ConnectionManager.ConnectionStateChangedEvent +=new ConnectionStateChangedEventHandler(ConnectionManagerConnectionStateChangedEvent);
            ConfigurationManager.ConfigurationSaved +=new DelegateConfigurationSaved(OnConfigurationSaved);
        }

		private static readonly object padlock = new object();
        private static MainController mcSingleInstance = null ;

        /// <summary>
        /// Returns a singleton instance of the MainController
        /// </summary>
		public static MainController GetInstance()
		{
            // The lock makes the null check and the creation one step, so concurrent first calls
            // still produce a single instance.
            lock(padlock)
            {
                if (mcSingleInstance == null) 
                {
                    mcSingleInstance = new MainController() ;
                }
                return mcSingleInstance;
            }
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public void Dispose()
        {
            // Releases resources in turn and nulls each field. A later read of EventChannel or
            // DatabaseMgr would create or fetch a new object through the lazy getters.
            if(m_eventChannel != null) m_eventChannel.Dispose();
            m_eventChannel = null;
            if(m_actionsManager != null)
            {
                m_actionsManager.FinalizeMessageDispatcher();
                m_actionsManager=null;
            }
            m_dbManager = null;
            if(m_connectionManagerBuilder != null)
            {
                m_connectionManagerBuilder.Stop();
                m_connectionManagerBuilder = null;
            }
        }

        #endregion
        #region public Methods

        public void SetSyncInProcess(bool inProcess) 
        {
            m_isSyncInProcess = inProcess;
        }

        public void SetReviewInProcess(bool inProcess) 
        {
            m_isReviewInProcess = inProcess;
        }

        /// <summary>
        /// Marks the data dirty before saving. If the save raises ConfigurationSaved,
        /// OnConfigurationSaved clears the flag again.
        /// </summary>
        public void OnConfigurationUpdated(ControllerDataUpdatedArgs e)
        {
            ConfigurationUpdated(this, e);
            m_isDataDirty = true;
            ConfigurationManager.SaveConfigurationFromUI(false);
        }

        public void OnDetectInternetConnectionEventHandler(ConnectionStateChangedEventArgs args)
        {
            // The null check lets the method run when nothing is subscribed.
            if(DetectInternetConnectionEventHandler != null)DetectInternetConnectionEventHandler(this, args);
        }

        /// <summary>
        /// Replaces any existing registry with one built from the current DBSettingsList.
        /// GetDBCache, LoadDatabaseCacheRegistry and CreateFieldInfoListDataForUser all read this
        /// field.
        /// </summary>
        public void CreateDatabaseCacheRegistry()
        {
            m_dbCacheRegistry = new DatabaseCacheRegistry(DatabaseMgr, ConfigurationManager.DBSettingsList, EventChannel);
        }

        public DTODBCache GetDBCache(string dbName)
        {
            if(m_dbCacheRegistry != null) return m_dbCacheRegistry.getDBCache(dbName);
            return null;
        }
        public void LoadDatabaseCacheRegistry(HHCDBSettings dbSettings)
        {
            // There is no null check here, so CreateDatabaseCacheRegistry must already have run.
            m_dbCacheRegistry.loadCacheFromDatabase(DatabaseMgr, dbSettings, false);
        }

        public void AttachSubscriber(ISubscriber subscriber)
        {
            EventChannel.AttachSubscriber(subscriber);
        }

        public void DetachSubscriber(ISubscriber subscriber)
        {
            EventChannel.DetachSubscriber(subscriber);
        }

        public void PublishEvent(PublisherEvent newEvent)
        {
            EventChannel.PublishEvent(newEvent);
        }
        #endregion
        #region Properties
        /// <summary>
        /// One channel is shared by every wizard controller's Attach, Detach and Publish calls, and
        /// it is created on first use.
        /// </summary>
        private EventChannel EventChannel
        {
            get 
            {
                if(m_eventChannel == null)
                {
                    m_eventChannel = new EventChannel();
                }
                return m_eventChannel;
            }
        }
        public ConfigurationMgr ConfigurationManager
        {
            get 
            {
                if(m_cfgMgr == null)
                {
                    m_cfgMgr = ConfigurationMgr.GetConfiguration();
                }
                return m_cfgMgr;
            }
            // ReloadConfigurationManager uses the setter to install a freshly loaded
            // configuration.
            set {m_cfgMgr = value;}
        }

        public DatabaseManager DatabaseMgr
        {
            get 
            {
                if(m_dbManager == null)
                {
                    m_dbManager = DatabaseManager.GetInstance();
                }
                return m_dbManager;
            }
        }
        public bool IsReviewInProcess 
        {
            get {return m_isReviewInProcess;}
        }

        public bool IsSyncInProcess 
        {
            get {return m_isSyncInProcess;}            
        }

        public bool IsDataDirty 
        {
            get {return m_isDataDirty;}
        }

        #endregion
 
        #region Programmer defined classes and methods

        /// <summary>
        /// Must run before ReviewData, the cancel methods, or any connected SyncNow, SendAll or
        /// EraseData call, because those dereference m_actionsManager. Dispose stops the dispatcher
        /// that is started here.
        /// </summary>
        public void InitializeActionManager(DelegateUpdateSyncStatus delUpdateSyncStatus,
                                            DelegateUpdateSyncFinished delUpdateSyncFinished)
        {
             m_actionsManager = new Actions(delUpdateSyncStatus, delUpdateSyncFinished);
             m_actionsManager.InitiateMessageDispatcher();            
        }

        /// <summary>
        /// Returns a new list each call, but the list holds the same settings objects as the
        /// configuration, so edits to them are shared.
        /// </summary>
        public ArrayList GetDBSettings()
        {
            ArrayList dbSettingsList = new ArrayList();
            HHCDBSettings dbSettings;
            for(int i=0; i < ConfigurationManager.DBSettingsList.Length; i++)
            {
                dbSettings = (HHCDBSettings)ConfigurationManager.DBSettingsList[i];
                dbSettingsList.Add(dbSettings);
            }
            return dbSettingsList;
        }

        public void SaveDTODBWizardData(DTODBWizardData dtoDBWizardData)
        {
        }
        public DTOMultipleUsersWizardData CreateDTOMultipleUsersWizardData()
        {
            DTOMultipleUsersWizardData dtoMultipleUsersWizardData = new DTOMultipleUsersWizardData();
            return dtoMultipleUsersWizardData;
        }
        public void SaveDTOMultipleUsersWizardData(DTOMultipleUsersWizardData dtoMultipleUsersWizardData)
        {
        }

        /// <summary>
        /// Reads m_dbManager directly rather than through DatabaseMgr, so DatabaseMgr must have
        /// been accessed at least once first. The same holds for GetAllActGroups and
        /// GetQSalesFieldRealName.
        /// </summary>
        public DBLoginInfo GetLastLoginInfo()
        {
            return m_dbManager.DBGateway.GetLastLoginInfo();
        }

        public PELTERIAGroup[] GetAllActGroups()
        {
            return m_dbManager.DBGateway.GetAllActGroups();
        }

        /// <summary>
        /// The credentials get an empty fourth argument. The status text the gateway writes into
        /// the local variable is not returned.
        /// </summary>
        public DBLoginInfo GetDBLoginInfo(string dbName, string dbUserName, string dbPwd) 
        {
            DBCredentials dbCredentials = new DBCredentials (dbName, dbUserName, dbPwd, "");
            string status = "";
            return DatabaseMgr.DBGateway.GetDBLoginInfo(dbCredentials, ref status);
        }

        public void CreateFieldInfoListDataForUser(HHCDBSettings dbSettings, string dbUserName, string dbPassword, DTODBCache dtoDBCache, bool isCalledFromLogin, AccountTypeName accTypeName)
        {
            m_dbCacheRegistry.createFieldInfoListData(dbSettings, dbUserName, dbPassword, DatabaseMgr, dtoDBCache, isCalledFromLogin, accTypeName);
        }

        public string GetQSalesFieldRealName(string dbField, string realName)
        {
            return m_dbManager.DBGateway.GetQSalesFieldRealName(dbField, realName);
        }

        /// <summary>
        /// Opens internet connection.
        /// </summary>
        public void StartConnectionManager()
        {
            // A failure to start is shown as a message and is not thrown, so callers continue with
            // CurrentState still at its previous value.
            try
            {
                m_connectionManagerBuilder.Start();
            }
            catch (Exception ex)
            {
                GlobalUtils.Message("Error starting ConnectionManager: " + ex.Message);
            }
        }

        /// <summary>
        /// Repeated notifications for the same state are ignored, so subscribers hear only real
        /// changes. A state other than Connected or Disconnected updates only the status text and
        /// keeps the previous icon.
        /// </summary>
        private void ConnectionManagerConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs args)
        {
            //Update UI
            if (CurrentState == args.CurrentState) return;                 
            CurrentState = args.CurrentState;
            if (CurrentState == ConnectionState.Connected)
            {
                m_connectionStatus = ResourceMgr.getResourceString("connection.status.online");
                m_connectionIcon = ResourceMgr.getResourceIcon("connection.icon.online");
            }
            else if (CurrentState == ConnectionState.Disconnected)
            {
                m_connectionStatus = ResourceMgr.getResourceString("connection.status.offline");
                m_connectionIcon = ResourceMgr.getResourceIcon("connection.icon.offline");
            }
            else
            {
                m_connectionStatus = ResourceMgr.getResourceString("connection.status.unknown");
            }
            OnDetectInternetConnectionEventHandler(args);
        }

        /// <summary>
        /// Retrieves next sync time based on current time & ConfigMgr
        /// </summary>
        /// <returns></returns>
        public DateTime GetNextScheduledSync(DateTime lastTimeSync)
        {
            DateTime retValue;

            int minutes = ConfigurationManager.GetMinutesBetweenSync();
            retValue = lastTimeSync.AddMinutes(minutes); 

            return retValue;
        }

        public void ReviewData(ArrayList dbNamesList, ArrayList userNamesList, DelegateUpdateReviewFinished del)
        {
            // The review flag is set before the work is handed to the actions manager.
            SetReviewInProcess(true);
            m_actionsManager.ReviewData(dbNamesList, userNamesList, del);
        }

        public void CancelReviewData()
        {
            // Passes true when no sync is running.
            m_actionsManager.CancelReviewData(!IsSyncInProcess);
            
        }

        public void CancelSync()
        {
            // The argument is computed from the flag before SetSyncInProcess(false) clears it, so
            // it reflects whether a sync was actually running.
            m_actionsManager.CancelSync(!IsSyncInProcess);
            UpdateSyncDisplayForCancelling();
            SetSyncInProcess(false);
        }
        public void SyncNow(ArrayList dbNamesList, ArrayList userNamesList)
        {
            // Before the first connection event CurrentState is Initiliazing, so a sync requested
            // this early takes the offline branch.
            if (CurrentState.Equals(ConnectionState.Connected))
            {
                SetSyncInProcess(true);
                m_actionsManager.SyncNow(dbNamesList, userNamesList);                
            }
            else
            {
                UpdateSyncDisplay();
                SetSyncInProcess(false);
            }
        }

        /// <summary>
        /// Builds a Ready message that carries the last sync time and sends it both as a failure
        /// and as a status update, so both kinds of listener refresh.
        /// </summary>
        private void UpdateSyncDisplay()
        {
            UIMessage displayMessage = new UIMessage();
            displayMessage.Notification = ProcessingType.Ready;
            displayMessage.FormattedErrorDescription = ResourceMgr.getResourceString("status.internet.connection.notavailable");
            displayMessage.SyncSummary = new SyncSummary();
            displayMessage.SyncSummary.LastTimeSync = ConfigurationManager.LastTimeSynced;
            m_actionsManager.NotifyAboutSyncFailure(displayMessage);
            m_actionsManager.NotifyAboutSyncStatus(displayMessage);
        }

        private void UpdateSyncDisplayForCancelling()
        {
            UIMessage displayMessage = new UIMessage();
            displayMessage.Notification = ProcessingType.Ready;
            displayMessage.FormattedErrorDescription = "Synchronization was cancelled by user.";
            ResourceMgr.getResourceString("status.internet.connection.notavailable");
            displayMessage.SyncSummary = new SyncSummary();
            displayMessage.SyncSummary.LastTimeSync = ConfigurationManager.LastTimeSynced;
            m_actionsManager.NotifyAboutSyncFailure(displayMessage);
            m_actionsManager.NotifyAboutSyncStatus(displayMessage);
        }

        public void SendAll(ArrayList dbNamesList, ArrayList userNamesList)
        {
            if (CurrentState.Equals(ConnectionState.Connected))
            {
                SetSyncInProcess(true);
                m_actionsManager.SendAllData(dbNamesList, userNamesList);                
            }
            else
            {
                UpdateSyncDisplay();
                SetSyncInProcess(false);
            }
        }

        public void SendAllActivities(ArrayList dbNamesList, ArrayList userNamesList)
        {
            if (CurrentState.Equals(ConnectionState.Connected))
            {
                SetSyncInProcess(true);
                m_actionsManager.SendAllActivities(dbNamesList, userNamesList);                
            }
            else
            {
                UpdateSyncDisplay();
                SetSyncInProcess(false);
            }
        }
        
        /// <summary>
        /// Uses the same connected check as SyncNow and passes the lists to
        /// m_actionsManager.SyncNow.
        /// </summary>
        public void EraseData(ArrayList dbNamesList, ArrayList userNamesList)
        {
            if (CurrentState.Equals(ConnectionState.Connected))
            {
                SetSyncInProcess(true);
                m_actionsManager.SyncNow(dbNamesList, userNamesList);                
            }
            else
            {
                UpdateSyncDisplay();
                SetSyncInProcess(false);
            }
        }

        #endregion

        /// <summary>
        /// Swaps in a freshly loaded configuration and subscribes to its save notifications. It
        /// then carries per-user field info lists, opportunity field info lists and last-sync
        /// status, plus each profile's field info lists, over from the old configuration. Entries
        /// are matched by position and only at indices present in both. For example, with 2 old and
        /// 3 new databases the third is skipped, and with 3 old and 2 new users only the first 2
        /// receive values.
        /// </summary>
        public void ReloadConfigurationManager()
        {
            ConfigurationMgr oldCfgMgr = ConfigurationManager;
            ConfigurationManager = ConfigurationMgr.GetConfiguration();
            ConfigurationManager.ConfigurationSaved +=new DelegateConfigurationSaved(OnConfigurationSaved);
            // The cache registry is rebuilt only when the new settings list is null or empty.
            if(ConfigurationManager.DBSettingsList==null || ConfigurationManager.DBSettingsList.Length==0) CreateDatabaseCacheRegistry();

            HHCDBSettings newDBSettings, oldDBSettings; 
            for(int i=0; i < ConfigurationManager.DBSettingsList.Length; i++)
            {
                newDBSettings = ConfigurationManager.DBSettingsList[i];
                // A database past the end of the old list has nothing to inherit.
                if (i >= oldCfgMgr.DBSettingsList.Length) continue;
                oldDBSettings = oldCfgMgr.DBSettingsList[i];
                //Reload UI Configuration
                for (int j = 0; j < newDBSettings.UserList.Length && j < oldDBSettings.UserList.Length; j++)
                {
                    PELTERIAUser newUser = newDBSettings.UserList[j];
                    newUser.DTOFieldInfoList = oldDBSettings.UserList[j].DTOFieldInfoList;
                    newUser.DTOOpportunityFieldInfoList = oldDBSettings.UserList[j].DTOOpportunityFieldInfoList;
                    newUser.LastTimeSyncedStatus = oldDBSettings.UserList[j].LastTimeSyncedStatus;
                }
                for (int j = 0; j < newDBSettings.SyncProfilesList.Count && j < oldDBSettings.SyncProfilesList.Count; j++)
                {
                    newDBSettings.SyncProfilesList[j].DTOFieldInfoList = oldDBSettings.SyncProfilesList[j].DTOFieldInfoList;
                    newDBSettings.SyncProfilesList[j].DTOOpportunityFieldInfoList = oldDBSettings.SyncProfilesList[j].DTOOpportunityFieldInfoList;
                }
            }
        }

        /// <summary>
        /// Bound in the constructor and in ReloadConfigurationManager, so any save of the
        /// configuration clears the dirty flag.
        /// </summary>
        private void OnConfigurationSaved(object sender, ConfigurationSavedArgs e)
        {
            m_isDataDirty = false;
        }

        public void SetDataSaved() 
        {
            m_isDataDirty = false;
        }
    
        public string GetConnectionStatus()
        {
            return m_connectionStatus;
        }

        public Icon GetConnectionIcon()
        {
            return m_connectionIcon;
        }

        #region Private Members

        private DatabaseCacheRegistry m_dbCacheRegistry;
        private ConfigurationMgr      m_cfgMgr;
        private DatabaseManager       m_dbManager;
        private EventChannel          m_eventChannel;
        private Actions               m_actionsManager = null;
        private SyncSummary           m_syncSummaryDTO;
        private ConnectionManagerBuilder m_connectionManagerBuilder;
        /// <summary>
        /// Public and starts as Initiliazing. It is written only by the connection handler, and the
        /// sync methods gate on it being Connected.
        /// </summary>
        public ConnectionState               CurrentState     = ConnectionState.Initiliazing;

        private bool                 m_isReviewInProcess = false;
        private bool                 m_isSyncInProcess   = false;
        /// <summary>
        /// To keep track unsaved settings changed from ConfigurationManager (using ConfigurationManager) or
        /// Changed from UI of different components (using MainController) 
        /// </summary>
        private bool                 m_isDataDirty    = false;

        /// <summary>
        /// Stays null until the first connection state change. The icon also stays null until the
        /// state is Connected or Disconnected.
        /// </summary>
        private string               m_connectionStatus = null;
        private Icon                 m_connectionIcon = null;
        #endregion
    }

}
