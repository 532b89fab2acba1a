/*
 * Sends daily alert summaries to configured users on a background thread, driven by a
 * PELTERIADailyAlertTimer. Start creates and starts the timer, and SendDailySummary spawns a
 * thread named "DailySummary" that runs DailySummary with the current SyncParams. DailySummary
 * reloads the XML configuration, stops the timer and validates the configuration. It then walks
 * each database and, in MUP mode, each user with EnableDailyAlerts whose alerts are scheduled,
 * logging on as that user and sending the alert. The timer's HasDailySummaryTimerFired flag is
 * read before every database and user, and when a timer exists the run ends by clearing that flag
 * and restarting it.
 */
using System;
using System.Threading;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Shared;
using System.Diagnostics;


using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared.Exceptions;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.SyncEngine
{
    public class PELTERIADailySummary
    {
        /// <summary>
        /// The one shared instance that GetInstance hands out, created on the first request.
        /// </summary>
        private static PELTERIADailySummary mDailySummary = null;

        /// <summary>
        /// Created in Start and read by DailySummary and StartDatabaseSendDailySummary. If Start
        /// never ran, stopDailySummaryTimer throws NullReferenceException, which is caught and
        /// logged, and no timer is restarted.
        /// </summary>
        private PELTERIADailyAlertTimer m_DailyAlertTimer;
        public SyncParams m_syncParams;

        /// <summary>
        /// Replaced by each StartDailySummaryThread call, so it refers only to the most recently
        /// started run.
        /// </summary>
        public static Thread sendDailySummaryThread = null;
        
        private static ILogger log = LogManager.GetLogger("SyncEngine");

        /// <summary>
        /// Set per user in StartUserSendDailySummary; ReleaseDailySummaryResources uses it to reach
        /// the gateway.
        /// </summary>
        private DatabaseManager dbManager = null;

        //config params:
        public ConfigurationMgr configMgr = null;
        private bool m_isConfigValid = true;

        /// <summary>
        /// Loads ConfigDataValues at construction, before LoadConfigurationManager reads any
        /// configuration file.
        /// </summary>
        public PELTERIADailySummary()
        {
            ConfigDataValues.LoadConfigDataValues();
        }

        public static PELTERIADailySummary GetInstance()
        {
            if (mDailySummary == null)
                mDailySummary = new PELTERIADailySummary();
            return mDailySummary;
        }

        /// <summary>
        /// Failures creating or starting the timer are logged as fatal and are not rethrown to the
        /// caller.
        /// </summary>
        public void Start()
        {
            SyncError syncError = null;

            try
            {
                log.Debug("Starting DailySummary thread ...");
                m_DailyAlertTimer = new PELTERIADailyAlertTimer();
                m_DailyAlertTimer.startDailySummaryTimer();
                log.Debug("/Starting DailySummary ...");
            }
            catch (Exception e)
            {
                var message = "Error starting Daily alert timer" + e.Message;
                log.Fatal("Starting DailySummary failed", e);
                Debug.WriteLine(message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.SendingFailed;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "PELTERIADailySummary";
                syncError.MethodName = "Start";
            }

        }

        /// <summary>
        /// Returns as soon as the thread is started; the summary itself runs asynchronously.
        /// </summary>
        public void SendDailySummary()
        {
            log.Debug("sendingDailySummary");
            StartDailySummaryThread();
        }

        public void DBGateway_LogOn(object[] args)
        {
            DBCredentials pDBCredentials = (DBCredentials)args[0];
        }

        private void StartDailySummaryThread()
        {
            sendDailySummaryThread = new Thread(new ThreadStart(StartDailySummary));
            sendDailySummaryThread.Name = "DailySummary";
            sendDailySummaryThread.Start();
        }

        /// <summary>
        /// Only ThreadAbortException is caught here because DailySummary already catches every
        /// other exception.
        /// </summary>
        private void StartDailySummary()
        {
            try
            {
                // Reads the SyncParams property on the worker thread, so the value held when the
                // thread runs is the one that is used.
                DailySummary(SyncParams);
            }
            catch (ThreadAbortException)
            {
                Debug.WriteLine("PELTERIASyncManager:StartSyncExecute: Syncing cancelled - thread aborted.");
            }
        }


        /// <summary>
        /// Configuration is loaded before the timer is stopped. Any exception after that, including
        /// an invalid configuration, is logged, and the finally block still restarts the timer.
        /// </summary>
        private void DailySummary (SyncParams syncParams)
		{
            SyncSummary SyncSummary = new SyncSummary();
			try
			{
				log.Info(String.Format("Daily summary", new object[]{}));

				LoadConfigurationManager(SyncMode.Full);

                log.Debug("ConfigurationManager loaded");

                // Stops the timer for the length of this run; the finally block restarts it.
                m_DailyAlertTimer.stopDailySummaryTimer();

                // The rules are in isValidConfigurationManager. The exception thrown here is
                // caught below, so it only ends this run.
                if (!isValidConfigurationManager(configMgr))
                {
                    m_isConfigValid = false;
                    log.Warn(String.Format("Attempting sync in mode:{0}. Invalid configuration manager - abort", SyncMode.Full));
                    Debug.WriteLine("PELTERIASyncmanager:isValidConfigurationManager: not succeed");
                    throw new InvalidConfigurationException("The configuration file is not valid!. Configuration must have at least one PELTERIA user account for each database!");
                }

                HHCDBSettings pelteriaDBSettings;

                for (int i = 0; i < configMgr.DBSettingsList.Length; i++)
                {
                    pelteriaDBSettings = configMgr.DBSettingsList[i];
                    // When the fired flag is false, this database is skipped and nothing is sent
                    // for it.
                    if (m_DailyAlertTimer.HasDailySummaryTimerFired)
                    {
                        // Passes a null gateway; StartUserSendDailySummary fetches the real one
                        // from DatabaseManager.
                        StartDatabaseSendDailySummary(SyncMode.Full, pelteriaDBSettings, configMgr, syncParams, null);   
                    }
				}

			}
			catch (Exception ex)
			{

                log.Error("\tError sending daily summary: ", ex);

			}
			finally
			{
                //re-starting the daily summary timer thread ...
                if (m_DailyAlertTimer != null)
                {
                    // The flag is cleared before the restart, so a later run does not find it
                    // still set from this one.
                    m_DailyAlertTimer.HasDailySummaryTimerFired = false;
                    m_DailyAlertTimer.startDailySummaryTimer();
                }
			}
		}

        //MUP sync mode: PELTERIA users determined by user account
        public void StartDatabaseSendDailySummary (SyncMode syncMode, HHCDBSettings pelteriaDBSettings, ConfigurationMgr configMgr, SyncParams syncParams, DBGateway dbGateway)
		{
			PELTERIAUser pelteriaUser = null;
			SyncMode originalSyncMode = syncMode;
            SyncSummary SyncSummary = new SyncSummary();
			try
			{
                if (configMgr.PluginMode == PELTERIAPluginMode.MUP)
                {
                    for (int i = 0; i < pelteriaDBSettings.UserList.Length; i++)
                    {
                        pelteriaUser = pelteriaDBSettings.UserList[i];

                        if (m_DailyAlertTimer.HasDailySummaryTimerFired)
                        {
                            if (pelteriaUser.EnableDailyAlerts) //Only MUPs from this list will be able to receive daily alerts
                                StartUserSendDailySummary(originalSyncMode, pelteriaDBSettings, pelteriaUser, configMgr, dbGateway, syncParams);
                        }
                    }
                }
            }			
			catch (Exception e)
			{
				log.Error("Sending daily summary failed", e);
			}
            finally
            {
            }
		}

        /// <summary>
        /// Sends one user's alert only when PELTERIADailyAlertTimer.IsUserDailyAlertsScheduled
        /// agrees. It uses the DatabaseManager singleton's gateway in place of the passed
        /// dbGateway, logs on as the user, then calls SendDailyAlert.
        /// </summary>
        public void StartUserSendDailySummary(SyncMode originalSyncMode, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, ConfigurationMgr configMgr, DBGateway dbGateway, SyncParams syncParams)
		{
			SyncMode syncMode = originalSyncMode;

			try
			{
                if (PELTERIADailyAlertTimer.IsUserDailyAlertsScheduled(pelteriaUser))
                {
                    dbManager = DatabaseManager.GetInstance();
                    dbGateway = dbManager.DBGateway;

                    // Logon must succeed before SendDailyAlert. A failed logon throws
                    // DBLogonFailedException or SyncingCancelException, which the catch below
                    // logs, so the next user is still tried.
                    InitializeDatabaseManager(configMgr.PluginMode, pelteriaDBSettings, pelteriaUser, dbGateway);

                    PELTERIADailyAlertTimer.SendDailyAlert(pelteriaDBSettings, pelteriaUser, dbGateway);
                }
                else
                {
                    log.Debug("\tMUP is not scheduled for sending daily alerts - abort");
                }
			}
			catch (Exception e)
			{
				Debug.WriteLine("PELTERIASyncManager:StartUserSync: " + e.Message);

                log.Fatal("Syncing user data failed", e);
			}
			finally
			{
				// Logged in finally, so the closing line appears whether the send succeeded or
				// failed.
				log.Info("\t\t/Syncing user:" + pelteriaUser.DBUserName);

                if(!SyncManager.GetInstance().SyncInProcess)
                {
				}
			}
		}

		/// <summary>
		/// Disposes any earlier ConfigurationMgr before loading a fresh one from XML with
		/// isPocketPC false, so each run works from the current file.
		/// </summary>
		private void LoadConfigurationManager(SyncMode syncMode)
		{
			log.Debug("\tSetConfiguration Manager");

		    if (configMgr != null) 
                configMgr.Dispose();

            bool isPocketPC = false;
		    configMgr = ConfigurationMgr.loadConfigurationFromXML(isPocketPC);


			log.Debug("\t/SetConfiguration Manager");
		}

		/// <summary>
		/// ACT mode needs exactly one database holding exactly one user. MUP mode needs at least
		/// one database, and when there is exactly one it must list a user. For example, MUP with
		/// two databases of zero users each returns true, but one database with zero users returns
		/// false. Any other mode passes once configMgr is non-null.
		/// </summary>
		private bool isValidConfigurationManager(ConfigurationMgr configMgr)
		{
			if (configMgr == null)
				return false;

			if (configMgr.PluginMode == PELTERIAPluginMode.ACT)
			{
				if (configMgr.DBSettingsList.Length != 1)
					return false;
				HHCDBSettings pelteriaDBSettings = configMgr.DBSettingsList[0];
				if (pelteriaDBSettings.UserList.Length != 1)
					return false;
			}
			if (configMgr.PluginMode == PELTERIAPluginMode.MUP)
			{
				if (configMgr.DBSettingsList.Length == 0)
					return false;

				for (int i = 0; i < configMgr.DBSettingsList.Length; i++)
				{
					HHCDBSettings pelteriaDBSettings = configMgr.DBSettingsList[i];                    

					if (configMgr.DBSettingsList.Length == 1 && pelteriaDBSettings.UserList.Length == 0)
						return false;
				}
			}

			return true;
		}
		public SyncParams SyncParams
		{
			get
			{
				return m_syncParams;
			}
			set
			{
				m_syncParams = value;
			}
		}
		
		/// <summary>
		/// Clears the registry and releases the framework on the gateway held by dbManager,
		/// skipping both when either is null. It then blocks until pending finalizers have run.
		/// </summary>
		private void ReleaseDailySummaryResources()
		{
			log.Debug("ReleaseSyncResources");

			if (dbManager != null)
			{
				if (dbManager.DBGateway != null)
				{
					dbManager.DBGateway.ClearRegistry();
					dbManager.DBGateway.ReleaseFramework();
				}
			}

			GC.WaitForPendingFinalizers();
			log.Debug("/ReleaseSyncResources");
		}

		/// <summary>
		/// Logs on with the database's admin account and an empty host, after clearing the gateway
		/// registry. A PELTERIAInvalidLogonException whose message contains "Thread was being
		/// aborted" becomes SyncingCancelException. Any other becomes DBLogonFailedException
		/// carrying a new Critical SendingFailed error, or the error already attached when
		/// IsAddedToErrorList is set.
		/// </summary>
		private void InitializeDatabaseManager (HHCDBSettings pelteriaDBSettings,DBGateway dbGateway)
		{
			log.Debug("\tConnecting to ACT Database: " + pelteriaDBSettings.CurrentDatabase);

			DBCredentials pDBCredentials;
			SyncError syncError = null;

			dbGateway.ClearRegistry();
			pDBCredentials = new DBCredentials(pelteriaDBSettings.DatabaseFileName,pelteriaDBSettings.AdminUserName, pelteriaDBSettings.AdminPassword.getDecryptedText(), "");

			try
			{
				dbGateway.LogOn(pDBCredentials);
			}
			catch(ThreadAbortException e)
			{
				throw e;
			}
			catch(PELTERIAInvalidLogonException e)
			{
				if(e.Message.IndexOf("Thread was being aborted",0) != -1)
				{
					log.Debug("User requested cancelling send all data/review process...");
					throw new SyncingCancelException(e.Message);
				}


				if(!e.IsAddedToErrorList)
				{
					syncError = SyncErrorFactory.CreateSyncError();
					syncError.SyncStatus = SyncingStatus.SendingFailed;
					syncError.Severity = SyncErrorSeverity.Critical;
					syncError.Category = SyncErrorCategory.User;
					syncError.ErrorMessage = e.Message;
					syncError.ClassName = "SyncManager";
					syncError.MethodName = "InitializeDatabaseManager";
					syncError.DBUserName = pelteriaDBSettings.AdminUserName;
					syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
				}
				else syncError = e.SyncError;

				log.Fatal("InitializeDatabaseManager failed", e);
				Debug.WriteLine("PELTERIASyncManager:InitializeDatabaseManager:" + e.Message);
				DBLogonFailedException ex = null;
				ex = new DBLogonFailedException(e.Message, pelteriaDBSettings.AdminUserName, pelteriaDBSettings.CurrentDatabase, syncError, true);
				ex.IsAddedToErrorList = true;
				throw ex;
			}			
		}
		/// <summary>
		/// User-level logon: only MUP mode logs on, using the user's own credentials and the
		/// database's CurrentHost, and other modes return without touching the gateway. Unlike the
		/// admin overload it does not clear the registry first, and a new error record is
		/// SyncingFailed with Error severity naming the user.
		/// </summary>
		private void InitializeDatabaseManager (PELTERIAPluginMode pluginMode, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, DBGateway dbGateway)
		{
			DBCredentials pDBCredentials;
			SyncError syncError = null;

			if (pluginMode == PELTERIAPluginMode.MUP)
			{
				pDBCredentials = new DBCredentials(pelteriaDBSettings.DatabaseFileName, pelteriaUser.DBUserName, pelteriaUser.DBPassword.getDecryptedText(), pelteriaDBSettings.CurrentHost);

				try
				{
					dbGateway.LogOn(pDBCredentials);
				}
				catch (ThreadAbortException e)
				{
					throw e;
				}
				catch (PELTERIAInvalidLogonException e)
				{
					if (e.Message.IndexOf("Thread was being aborted", 0) != -1)
					{
						log.Debug("User requested cancelling send all data/review process...");
						throw new SyncingCancelException(e.Message);
					}


					if (!e.IsAddedToErrorList)
					{
						syncError = SyncErrorFactory.CreateSyncError();
						syncError.SyncStatus = SyncingStatus.SyncingFailed;
						syncError.Severity = SyncErrorSeverity.Error;
						syncError.Category = SyncErrorCategory.User;
						syncError.ErrorMessage = e.Message;
						syncError.ClassName = "SyncManager";
						syncError.MethodName = "InitializeDatabaseManager";
						syncError.DBUserName = pelteriaUser.DBUserName;
						syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
					}
					else syncError = e.SyncError;

					log.Fatal("Initializing database manager failed", e);
					Debug.WriteLine("PELTERIASyncManager:InitializeDatabaseManager:" + e.Message);
					DBLogonFailedException ex = null;
					ex = new DBLogonFailedException(e.Message, pelteriaDBSettings.AdminUserName, pelteriaDBSettings.CurrentDatabase, syncError, true);
					ex.IsAddedToErrorList = true;
					throw ex;
				}
			}
		}
    }
}
