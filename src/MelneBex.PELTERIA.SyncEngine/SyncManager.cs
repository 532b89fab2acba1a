/*
 * Runs sync and review passes that move contact data between configured local databases and a
 * remote server, and reports progress to a UI over message dispatchers. Start registers incoming
 * action names as callbacks. Each handler stores the requested SyncMode, plus SyncParams for MUP
 * requests, in shared fields and starts a worker thread running SyncExecute or ReviewExecute.
 * Those load and validate configuration and call StartDatabaseSync for each database, which calls
 * StartUserSync for each user to receive, acknowledge, serialize and queue data. Errors collect in
 * SyncErrorFactory.SyncErrorList and are deduplicated and formatted when a run ends. SUP failures
 * are rethrown to stop the run; MUP failures only set a flag.
 */
#region Using directives
using System;
using System.Text;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.DomainModel;
using System.Net.Sockets;
using System.Resources;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.Shared.Exceptions;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using Newtonsoft.Json;
#endregion

namespace MelneBex.PELTERIA.SyncEngine
{
    public class SyncManager
    {
        #region Private Fields

        /// <summary>
        /// Set by the catch blocks of SyncExecute, StartDatabaseSync and StartUserSync; the latter
        /// two set it only in MUP mode, since SUP rethrows instead. SyncExecute's finally block
        /// reads it to choose between the success, has-errors and failed UI messages, then resets
        /// it to false for the next run.
        /// </summary>
        private bool m_syncFailed = false;
        /// <summary>
        /// Review counterpart of m_syncFailed. It is set by ReviewExecute's catch blocks and by the
        /// MUP paths of StartDatabaseSync and StartUserSync when the mode is ReviewData.
        /// ReviewExecute's finally block reads and clears it.
        /// </summary>
        private bool m_reviewFailed = false;
        /// <summary>
        /// Set by CancelSendAllData before it aborts the worker. This lets the ThreadAbortException
        /// and SyncingCancelException handlers in SyncExecute tell a user cancel, which is logged
        /// as a warning with no failure, from an abort caused by an HTTP error. SyncExecute's
        /// finally block clears it again.
        /// </summary>
        private bool m_cancelSyncProcess = false;
        /// <summary>
        /// Set by CancelReviewData before it aborts the review thread. ReviewExecute's finally
        /// block reads it to replace the error summary sent to the UI with the literal text
        /// "Canceling", then clears it.
        /// </summary>
        private bool m_cancelReviewProcess = false;
        /// <summary>
        /// Created and started by Start. Its HasTimerFired flag marks a run as timer-driven, which
        /// turns on the schedule checks and the per-user SyncON filter. SyncExecute stops the timer
        /// while a run is active; its finally block resets HasTimerFired and starts the timer
        /// again.
        /// </summary>
        private PELTERIASyncTimer m_SyncTimer;

        /// <summary>
        /// These two flags gate the repeated in-process notices sent by StartAcknowledgeUI. Each
        /// run sets its own flag to true when it starts and to false just before its final result
        /// is sent. This keeps a final result from being followed by an in-process notice from a
        /// thread that was still sleeping.
        /// </summary>
        private bool acknowledgeUIAboutReview = true;
        private bool acknowledgeUIAboutSync = true;

        /// <summary>
        /// Result of the last isValidConfigurationManager call in SyncExecute. While it is false,
        /// SyncExecute's finally block sends no failure or error messages to the UI, but MUP error
        /// alerts are still sent.
        /// </summary>
        private bool m_isConfigValid = true;
        /// <summary>
        /// Change markers passed to configMgr.SaveConfigurationFromSE at the end of every sync that
        /// was neither a review nor skipped as unscheduled. m_isSecurityPurchasedChanged is raised
        /// when the server reports a different security flag for a user. m_pelteriaPlusType holds
        /// the last plus type returned by the account status request.
        /// </summary>
        private bool m_isUserAccountTypeChanged = false;
        private bool m_isSecurityPurchasedChanged = false;
        private PELTERIAPlusType m_pelteriaPlusType = PELTERIAPlusType.None;

        /// <summary>
        /// Raised in StartUserSync when the server asks for a full resend of data, or of
        /// activities, for a user not yet flagged for it. Both are passed to
        /// SaveConfigurationFromSE together with the other change markers.
        /// </summary>
        private bool m_isSetForSendAllDataChanged = false;
        private bool m_isSetForSendAllActivitiesChanged = false;

        /// <summary>
        /// In-memory guard for the sync worker. StartSyncExecuteThread sets it inside its lock
        /// before starting the thread, so a request arriving meanwhile is rejected. SyncExecute's
        /// finally block and CancelSendAllData clear it. AcknowledgeUI and StartAcknowledgeUI also
        /// read it.
        /// </summary>
        private bool m_isSyncInProcess;
        /// <summary>
        /// Set by ReviewExecute when the review worker begins, and cleared in its finally block or
        /// by CancelReviewData. StartReviewExecuteThread refuses a new review while it is true.
        /// </summary>
        private bool m_isReviewInProcess;
        /// <summary>
        /// Shared between the message handlers and the worker threads. A handler writes it, and the
        /// started thread reads it once through the SyncMode property when it begins. The worker
        /// therefore runs whichever mode was stored last before that read.
        /// </summary>
        private SyncMode m_syncMode;

        /// <summary>
        /// Created and connected lazily by InitializeSyncLogger, then handed to the data processor
        /// and used for first-sync detection and for status records. StartSyncExecute sets it back
        /// to null after a completed run, so the next run connects a new logger.
        /// </summary>
        private SyncLogger syncLogger = null;

        /// <summary>
        /// The most recent thread started by AcknowledgeUI. The finally blocks of SyncExecute and
        /// ReviewExecute interrupt it to stop the periodic notices.
        /// </summary>
        private Thread acknowledgeUIThread = null;

        /// <summary>
        /// Sync configuration objects built by evaluateSyncExecuteMode through the ref parameters
        /// of CreateConfigData and CreateConfigData1. StartUserSync picks one of them when sending
        /// configuration to the server. ReleaseSyncResources sets all three to null after every
        /// user, so each user's pass builds its own.
        /// </summary>
        private DTOSyncConfig dtoSyncConfigForSendAllData = null;
        private DTOSyncConfig dtoSyncConfigForSendAllActivities = null;
        private DTOSyncConfig dtoSyncConfigForSyncNow = null;

        /// <summary>
        /// Selection sent with MUP requests: database and user name lists. The non-MUP handlers
        /// never assign it, so it keeps the value from the last MUP request. SyncExecute,
        /// ReviewExecute and StartDatabaseSync filter databases and users with it. A null value in
        /// a user-requested MUP run selects no database.
        /// </summary>
        public SyncParams m_syncParams;
        /// <summary>
        /// One message object reused for every outgoing message. QueueUserXmlData, SendMessageToUI
        /// and SendErrorMessageToUI each overwrite its Action, Body, Sender, Receiver and SentTime
        /// before sending.
        /// </summary>
        private IPCMessage ipcMessage = null;
        /// <summary>
        /// msgDispatcherSync carries UI traffic both ways: the incoming action names registered in
        /// Start invoke this class's methods, and SendMessageToUI posts notifications on it.
        /// msgDispatcherSDP carries only request and reply traffic with the data sender, in
        /// QueueUserXmlData.
        /// </summary>
        private MessageDispatcher msgDispatcherSync;
        private MessageDispatcher msgDispatcherSDP;
        /// <summary>
        /// Reused notification body. SyncSummary and FormattedErrorDescription are replaced only
        /// when a new value is supplied, so a send with a null summary repeats the last summary
        /// that was set.
        /// </summary>
        private UIMessage uiMessage = null;

        /// <summary>
        /// Created once in the constructor and shared by every run. It serializes, deserializes and
        /// applies data, and moves sent, received and acknowledgement data to logs. It is handed
        /// the current syncLogger before each run and each user pass.
        /// </summary>
        private PELTERIADataProcessor dataProcessor;
        /// <summary>
        /// Obtained from DatabaseManager.GetInstance at the start of each user pass.
        /// ReleaseSyncResources and ReleaseReviewResources release its gateways, and
        /// evaluateSyncExecuteMode passes it to CreateDTOSyncConfig.
        /// </summary>
        private DatabaseManager dbManager;
        /// <summary>
        /// Reloaded from XML at the start of every sync or review run by LoadConfigurationManager,
        /// which disposes the previous instance first. The sync worker and the review worker use
        /// the same field.
        /// </summary>
        public ConfigurationMgr configMgr;

        /// <summary>
        /// The instance returned by GetInstance, created on its first call.
        /// </summary>
        private static SyncManager syncManager = null;
        private static ILogger log = LogManager.GetLogger("SyncEngine");
        /// <summary>
        /// Static table that maps a user name to that user's DTOUserSyncChunk of serialized chunks.
        /// SyncExecute and StartUserSync create fresh tables, ReleaseSyncResources sets it to null,
        /// and waitForSendingAllUserData blocks until its count is zero. Hashtable.Add throws
        /// ArgumentException for a key already present, so each user can be added once per table
        /// instance.
        /// </summary>
        public static Hashtable UserSyncChunksTable = null;


        /// <summary>
        /// SUP or MUP
        /// </summary>
        public static PELTERIAPluginMode m_pluginMode;

        /// <summary>
        /// Worker threads for the current sync and review. They are kept so CancelSendAllData and
        /// CancelReviewData can Abort and Join them; each new request replaces the reference.
        /// </summary>
        public static Thread syncExecuteThread = null;
        public static Thread reviewExecuteThread = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SyncManager"/> class.
        /// </summary>
        public SyncManager()
        {
            // Both in-process flags start false so the first request is accepted. The data
            // processor is created once here, and ConfigDataValues.LoadConfigDataValues is called
            // once per instance, before Start or any run.
            m_isSyncInProcess = false;
            m_isReviewInProcess = false;
            dataProcessor = new PELTERIADataProcessor();
            
            ConfigDataValues.LoadConfigDataValues();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Must run before any request is handled, because it creates the dispatchers, the shared
        /// message objects and the auto-sync timer. Until it has created uiMessage, SendMessageToUI
        /// drops every notification without an error.
        /// </summary>
        public void Start()
        {
            SyncError syncError = null;

            try
            {
                #region MSMQ
                log.Debug("Starting SyncEngine thread ...");

                // Each registration maps an incoming action name to the method of this instance
                // named by the second string. Every pair uses the same name except
                // "DBGatewayProxy_LogOn", which is routed to DBGateway_LogOn. The MUP handlers
                // take a SyncParams argument; the others take none.
                msgDispatcherSync = new MessageDispatcher(SenderType.SyncEngine, this, true);
                msgDispatcherSync.AddCallBackMethod("SendAllData", "SendAllData");
                msgDispatcherSync.AddCallBackMethod("SendAllActivities", "SendAllActivities");
                msgDispatcherSync.AddCallBackMethod("SyncNow", "SyncNow");
                msgDispatcherSync.AddCallBackMethod("EraseAllData", "EraseAllData");
                msgDispatcherSync.AddCallBackMethod("ReviewData", "ReviewData");
                msgDispatcherSync.AddCallBackMethod("CancelSendAllData", "CancelSendAllData");

                msgDispatcherSync.AddCallBackMethod("MUPSendAllData", "MUPSendAllData");
                msgDispatcherSync.AddCallBackMethod("MUPSendAllActivities", "MUPSendAllActivities");
                msgDispatcherSync.AddCallBackMethod("MUPSyncNow", "MUPSyncNow");
                msgDispatcherSync.AddCallBackMethod("MUPReviewData", "MUPReviewData");
                msgDispatcherSync.AddCallBackMethod("CancelReviewData", "CancelReviewData");
                msgDispatcherSync.AddCallBackMethod("DBGatewayProxy_LogOn", "DBGateway_LogOn");

                // The second dispatcher registers no callbacks. QueueUserXmlData sends requests
                // through it and, for receive actions, reads the reply. Both dispatchers have
                // their queues cleared before anything is sent.
                msgDispatcherSDP = new MessageDispatcher(SenderType.SDP, this, true);
                msgDispatcherSync.ClearQueues();
                msgDispatcherSDP.ClearQueues();

                // These are created only after both dispatchers exist. If a dispatcher constructor
                // throws, they stay null: SendMessageToUI then returns at once, and
                // QueueUserXmlData would dereference a null message.
                ipcMessage = new IPCMessage();
                uiMessage = new UIMessage();
                #endregion

                #region Setting the timer for autosyncing
                // The timer starts here for the first time. SyncExecute later stops it for the
                // duration of each run and restarts it in its finally block.
                m_SyncTimer = new PELTERIASyncTimer();
                m_SyncTimer.startSyncTimer();
                #endregion

                log.Debug("/Starting SyncEngine ...");
            }
            catch (MSMQInitializationFailedException msmqInitFailedException)
            {
                // Neither catch block rethrows, so Start returns normally after a failed
                // initialization. The failure is logged as fatal and described by a critical
                // SyncError with category MSMQInitializationError; the generic catch below uses
                // the same category.
                string strMsg = "MSMQ initialization failed. Error is: " + msmqInitFailedException.Message;
                log.Fatal(strMsg, msmqInitFailedException);
                Debug.WriteLine(strMsg);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.None;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.MSMQInitializationError;
                syncError.ErrorMessage = msmqInitFailedException.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "Start";
            }
            catch (Exception ex)
            {
                string strMsg = getResourceString("error.starting.pelteriaSync") + ex.Message;
                log.Fatal("Starting SyncManager failed", ex);
                Debug.WriteLine(strMsg);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.None;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.MSMQInitializationError;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "Start";
            }
        }

        /// <summary>
        /// UI request without a selection. It stores the mode and starts the worker, which takes
        /// whatever SyncParams was stored before (null if no MUP request has arrived).
        /// </summary>
        public void SyncNow()
        {
            log.Debug("syncNOW");

            SyncMode = SyncMode.SyncNow;
            StartSyncExecuteThread();
        }

        /// <summary>
        /// SyncParams is stored before StartSyncExecuteThread so the worker, which reads both
        /// shared properties when it starts, sees this request's selection. If a sync is already
        /// running, the mode and selection are still overwritten, but no thread starts.
        /// </summary>
        public void MUPSyncNow(SyncParams syncParams)
        {
            log.Debug("syncNOW");

            SyncMode = SyncMode.SyncNow;
            SyncParams = syncParams;
            StartSyncExecuteThread();
        }

        public void DBGateway_LogOn(object[] args)
        {
            DBCredentials dbCred = (DBCredentials)args[0];
        }

        /// <summary>
        /// MUP full resend: mode SendAllData plus the database and user selection. StartUserSync
        /// flags only the selected users for the resend.
        /// </summary>
        public void MUPSendAllData(SyncParams syncParams)
        {
            log.Debug("SendAllData");

            SyncMode = SyncMode.SendAllData;
            SyncParams = syncParams;
            StartSyncExecuteThread();
        }

        /// <summary>
        /// MUP activities resend. StartDatabaseSync marks every database it syncs with
        /// IsSetForSendAllActivities.
        /// </summary>
        public void MUPSendAllActivities(SyncParams syncParams)
        {
            log.Debug("SendAllActivities");
            SyncMode = SyncMode.SendAllActivities;
            SyncParams = syncParams;
            StartSyncExecuteThread();
        }

        /// <summary>
        /// Review requests run on their own thread with their own guard, so a review can overlap a
        /// running sync. Both share SyncMode, SyncParams and configMgr.
        /// </summary>
        public void MUPReviewData(SyncParams syncParams)
        {
            log.Debug("ReviewData");

            SyncMode = SyncMode.ReviewData;
            SyncParams = syncParams;
            StartReviewExecuteThread();
        }

        /// <summary>
        /// Full resend without a selection. If SyncParams is still null, StartUserSync makes every
        /// user whose configuration was never sent eligible for the resend flag. A selection left
        /// over from an earlier MUP request is used instead when present.
        /// </summary>
        public void SendAllData()
        {
            log.Debug("SendAllData");

            SyncMode = SyncMode.SendAllData;
            StartSyncExecuteThread();
        }

        /// <summary>
        /// Activities-only resend without a selection. Apart from the mode, it takes the same path
        /// as SyncNow.
        /// </summary>
        public void SendAllActivities()
        {
            log.Debug("SendAllActivities");
            SyncMode = SyncMode.SendAllActivities;
            StartSyncExecuteThread();
        }

        /// <summary>
        /// Stores mode EraseDataOnHandheld. StartUserSync then receives pending server data,
        /// applies it, clears the user's sync log entries, sends a flush request with no contacts,
        /// and sets the user's SyncON to false.
        /// </summary>
        public void EraseAllData()
        {
            log.Debug("EraseDataOnHandheld");

            SyncMode = SyncMode.EraseDataOnHandheld;
            StartSyncExecuteThread();
        }

        /// <summary>
        /// Review without a selection. In MUP mode, ReviewExecute reviews only databases named in
        /// SyncParams, so without an earlier MUP request nothing is reviewed.
        /// </summary>
        public void ReviewData()
        {
            log.Debug("ReviewData");

            SyncMode = SyncMode.ReviewData;
            StartReviewExecuteThread();
        }

        /// <summary>
        /// The cancel flag is set before Abort so the handlers that catch the abort see a user
        /// cancel rather than a failure. Join waits until the worker has finished its finally
        /// blocks, which reset the flags, the registry marker and the timer; SyncInProcess is then
        /// cleared again here. Nothing happens when no sync is running.
        /// </summary>
        public void CancelSendAllData()
        {
            log.Debug("CancelSendAllData");

            if (SyncInProcess)
            {
                CancelSyncProcess = true;
                syncExecuteThread.Abort();
                syncExecuteThread.Join();
                SyncInProcess = false;
            }
        }

        /// <summary>
        /// Acts only while a review runs and the shared SyncMode still reads ReviewData. A sync
        /// request received after the review started changes SyncMode, and this call then does
        /// nothing. Otherwise it mirrors CancelSendAllData using the review flags.
        /// </summary>
        public void CancelReviewData()
        {
            log.Debug("CancelReviewData");

            if (ReviewInProcess)
            {
                if (SyncMode == SyncMode.ReviewData)
                {
                    CancelReviewProcess = true;
                    reviewExecuteThread.Abort();
                    reviewExecuteThread.Join();
                    ReviewInProcess = false;
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Rejects a new sync when either guard is set: the in-memory flag, or the SyncInProcess
        /// registry value written by setSyncInProcessTrue and setSyncInProcessFalse.
        /// Convert.ToInt16 turns a missing value (null) into 0, so an absent registry entry lets
        /// the run start.
        /// </summary>
        private void StartSyncExecuteThread()
        {
            // The lock makes checking and setting SyncInProcess one step. Of two simultaneous
            // requests, only the first starts a thread; the second sees the flag and returns after
            // logging.
            lock (this)
            {
                object syncInProcess = GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess");
                int syncInProcessInt = Convert.ToInt16(syncInProcess);
                if (this.SyncInProcess || syncInProcessInt == 1)
                {
                    log.Info(String.Format("Attempting sync in mode:{0}. Sync already in process - abort", SyncMode));
                    return;
                }

                // SyncInProcess is set before Start, so later callers see a running sync at once.
                // The registry value is written only later, by SyncExecute.
                syncExecuteThread = new Thread(new ThreadStart(StartSyncExecute));
                syncExecuteThread.Name = "SyncExecute";
                this.SyncInProcess = true;
                syncExecuteThread.Start();
            }
        }

        /// <summary>
        /// Checks only the in-memory review flag, which ReviewExecute sets once the new thread is
        /// running. Unlike the sync path, there is no lock and no registry check here.
        /// </summary>
        private void StartReviewExecuteThread()
        {
            if (ReviewInProcess)
            {
                log.Info("Review already in process");
                return;
            }

            reviewExecuteThread = new Thread(new ThreadStart(StartReviewExecute));
            reviewExecuteThread.Name = "ReviewExecute";
            reviewExecuteThread.Start();
        }

        /// <summary>
        /// Thread body for syncs. The mode and selection are read from the shared properties at
        /// this moment. After a normal return, the run's resources are released and syncLogger is
        /// dropped so InitializeSyncLogger connects a new one next time. On abort both steps are
        /// skipped; the runtime re-raises ThreadAbortException at the end of the catch block, which
        /// ends the thread.
        /// </summary>
        private void StartSyncExecute()
        {
            try
            {
                SyncExecute(SyncMode, SyncParams);
                ReleaseSyncResources();
                syncLogger = null;
            }
            catch (ThreadAbortException)
            {
                Debug.WriteLine("PELTERIASyncManager:StartSyncExecute: Syncing cancelled - thread aborted.");
            }
        }

        /// <summary>
        /// Thread body for reviews, following the same pattern as StartSyncExecute. Only the review
        /// gateway is released here, and syncLogger is kept.
        /// </summary>
        private void StartReviewExecute()
        {
            try
            {
                ReviewExecute(SyncMode, SyncParams);
                ReleaseReviewResources();
            }
            catch (ThreadAbortException)
            {
                Debug.WriteLine("PELTERIASyncManager:StartReviewExecute: Review cancelled - thread aborted");
            }
        }

        /// <summary>
        /// Runs after each user pass, from StartUserSync's finally block, and again after each sync
        /// run. It clears the three DTO sync configs, the data sender's HTTP manager and its
        /// recorded connection error. The next user therefore starts without stale configuration or
        /// a stale error, which matters because StartUserSync's receive retry loop stops on that
        /// error.
        /// </summary>
        private void ReleaseSyncResources()
        {

            log.Debug("ReleaseSyncResources");
            dtoSyncConfigForSendAllData = null;
            dtoSyncConfigForSendAllActivities = null;
            dtoSyncConfigForSyncNow = null;
            
            if (dbManager != null)
            {
                if (dbManager.DBGateway != null)
                {
                    // Gateway cleanup runs only when both the manager and its gateway exist. A
                    // call made before any user pass therefore performs only the non-gateway
                    // steps.
                    dbManager.DBGateway.ClearRegistry();
                    dbManager.DBGateway.ReleaseFramework();
                    dbManager.DBGateway.ActivitiesScheduledForUsers = null;
                    dbManager.DBGateway.ActivitiesScheduledByUsers = null;
                }
            }

            PELTERIADataSender.GetInstance().HttpManager = null;


            PELTERIADataSender.httpConnectionError = null;
            // Because the static table is set to null here, StartUserSync and the cancel handlers
            // create a new table before adding to it.
            UserSyncChunksTable = null;
            // Temporary and log files are pruned on every release, so this runs once per user pass
            // as well as once per run. removeAdditionalSettingsBackupFile needs configMgr to be
            // loaded.
            removeUploadFiles();
            removeDownloadFiles();
            removeLogFiles();
            removeAdditionalSettingsBackupFile();

            log.Debug("/ReleaseSyncResources");
        }
        /// <summary>
        /// Review counterpart of the gateway part of ReleaseSyncResources. StartUserSync's finally
        /// block calls both after every user pass.
        /// </summary>
        private void ReleaseReviewResources()
        {
            if (dbManager != null)
            {
                if (dbManager.ReviewDBGateway != null)
                {
                    dbManager.ReviewDBGateway.ClearRegistry();
                    dbManager.ReviewDBGateway.ReleaseFramework();
                    dbManager.ReviewDBGateway.ActivitiesScheduledForUsers = null;
                    dbManager.ReviewDBGateway.ActivitiesScheduledByUsers = null;
                }

            }
        }
        /// <summary>
        /// The folder path is built by plain concatenation, so getInstallDir must return a path
        /// that ends in a separator: "C:\App\" gives "C:\App\Upload\". Only *.tmp files are passed
        /// to the age-based cleanup; the download folder below follows the same rule.
        /// </summary>
        private void removeUploadFiles()
        {
            string strUploadFolder = GlobalUtils.getInstallDir() + "Upload" + Path.DirectorySeparatorChar;
            GlobalUtils.RemoveFilesOlderThenNDays(strUploadFolder, "*.tmp");
        }
        private void removeDownloadFiles()
        {
            string strDownloadFolder = GlobalUtils.getInstallDir() + "Download" + Path.DirectorySeparatorChar;
            GlobalUtils.RemoveFilesOlderThenNDays(strDownloadFolder, "*.tmp");
        }
        /// <summary>
        /// Unlike the upload and download folders, the Log folder is cleaned with the pattern *.*,
        /// so every file type there is subject to the age-based cleanup.
        /// </summary>
        private void removeLogFiles()
        {
            string strLogFolder = GlobalUtils.getInstallDir() + "Log" + Path.DirectorySeparatorChar;
            GlobalUtils.RemoveFilesOlderThenNDays(strLogFolder, "*.*");

        }
        /// <summary>
        /// Keeps a settings backup in the install directory while old *.tmp files there are pruned.
        /// The copy is written when absent, then the install directory's *.tmp files, which include
        /// this copy, go through the age cleanup. When that call returns true, the copy is written
        /// again so a current one remains. configMgr must not be null here.
        /// </summary>
        private void removeAdditionalSettingsBackupFile()
        {
            string installDir = GlobalUtils.getInstallDir();
            string settingsFilePath = installDir + "settings.pelteria.tmp";
            FileInfo settingsFile = new FileInfo(settingsFilePath);
            DirectoryInfo filedir = settingsFile.Directory;
            // FileInfo.Directory for a file directly in the install directory is the install
            // directory itself, so this creates it when missing before anything is written there.
            if (!filedir.Exists)
                filedir.Create();
            if (File.Exists(settingsFilePath) == false)
                configMgr.SaveConfigurationToXML(settingsFilePath);
            bool ans = GlobalUtils.RemoveFilesOlderThenNDays(installDir, "*.tmp");
            if (ans == true)
                configMgr.SaveConfigurationToXML(settingsFilePath);
        }
        /// <summary>
        /// Starts a new notice thread, but only while a sync or review is in process. Each call
        /// replaces acknowledgeUIThread, so the finally blocks interrupt only the latest thread.
        /// Earlier threads stop by themselves within 10 seconds once both in-process flags are
        /// false.
        /// </summary>
        private void AcknowledgeUI()
        {
            if (SyncInProcess || ReviewInProcess)
            {
                acknowledgeUIThread = new Thread(new ThreadStart(StartAcknowledgeUI));
                acknowledgeUIThread.Name = "Acknowledge UI";
                acknowledgeUIThread.Start();
            }
        }
        /// <summary>
        /// This thread is needed because of timer - sync in process message has to be sent to UI again
        /// in process is not finished, So, this thread is started when sync in process starts.  
        /// </summary>
        private void StartAcknowledgeUI()
        {
            // Every 10000 ms (10 s) it resends the in-process notice for each run that is active
            // and still allowed by its acknowledge flag. Interrupt from a finally block raises
            // ThreadInterruptedException in Sleep and ends the loop; otherwise the loop ends at
            // the first check after both flags are false.
            while (SyncInProcess || ReviewInProcess)
            {
                try
                {
                    if (SyncInProcess && acknowledgeUIAboutSync)
                        SendMessageToUI("SyncInProcess", ProcessingType.SyncInProcess, null);
                    if (ReviewInProcess && acknowledgeUIAboutReview)
                        SendMessageToUI("ReviewInProcess", ProcessingType.ReviewInProcess, null);
                    Thread.Sleep(10000);
                }
                catch (ThreadInterruptedException)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Body of one sync run. It resets per-run state, reloads and validates configuration,
        /// decides for each database whether to sync it, and maps every failure to a SyncError. Its
        /// finally block always runs, including after the early returns for unscheduled timer runs.
        /// There it saves configuration, reports one final outcome to the UI, and resets the flags,
        /// the registry marker and the timer.
        /// </summary>
        private void SyncExecute(SyncMode syncMode, SyncParams syncParams)
        {
            SyncMode originalSyncMode = syncMode;
            SyncMode userSyncMode = syncMode;
            SyncError syncError = null;
            SyncSummary syncSummary = new SyncSummary();
            bool isDisabled = false;
            PELTERIAAppSettingsMUP mupSettings = null;

            try
            {
                #region Start SyncExecute
                log.Info(String.Format("Syncing in mode: {0}", syncMode));

                // Marks the run in memory and in the registry and enables the periodic notices. It
                // drops the previous run's error list so only this run's errors are reported, and
                // gives the run a fresh chunk table.
                SyncInProcess = true;
                acknowledgeUIAboutSync = true;
                setSyncInProcessTrue();
                SyncErrorFactory.SyncErrorList = null;
                UserSyncChunksTable = new Hashtable();                
                #endregion

                #region Loading ConfigurationManager
                LoadConfigurationManager(syncMode);

                // Proxy handling applies only in MUP mode and only when a Proxy object exists. An
                // enabled proxy sets the static proxy used by the HTTP manager and a disabled one
                // clears it; a missing Proxy leaves whatever value an earlier run set.
                if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                {
                    mupSettings = (PELTERIAAppSettingsMUP)configMgr.AppSettings;
                    if (mupSettings.Proxy != null)
                    {
                        if (mupSettings.Proxy.Enabled)
                            PELTERIAHttpManager.ProxySetting = mupSettings.Proxy;
                        else
                            PELTERIAHttpManager.ProxySetting = null;
                    }
                }

                log.Debug("ConfigurationManager loaded");
                #region Setup extensive logging
                // Extensive logging follows the setting loaded for this run, so a configuration
                // change takes effect at the next run.
                bool CreateExtensiveLogFiles = configMgr.AppSettings.CreateExtensiveLogFiles;
                log.Debug(string.Format("\tEnable extensive logs:{0}", CreateExtensiveLogFiles));
                LogManager.EnableExtensiveLogs(CreateExtensiveLogFiles);
                log.Debug("/Extensive logs enabled");
                #endregion

                userSyncMode = syncMode;

                // The timer stays stopped until the finally block restarts it. HasTimerFired, read
                // after stopping, tells whether the timer started this run or a UI request did.
                SyncTimer.stopSyncTimer();
                // Timer-driven MUP runs end here unless the configuration schedules MUP syncs.
                // isDisabled then makes the finally block skip saving LastTimeSynced and the
                // success message. Scheduled timer runs start the notice thread now;
                // user-requested runs get it from StartDatabaseSync.
                if (SyncTimer.HasTimerFired)
                {
                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        if (!configMgr.IsMUPSyncScheduled())
                        {
                            log.Debug("\tTimer fired, but MUP is not scheduled for syncing - abort");
                            isDisabled = true;
                            return;
                        }
                    }
                    AcknowledgeUI();
                }

                // An invalid configuration throws InvalidConfigurationException, which the
                // matching catch below handles. m_isConfigValid stays false until the next run
                // validates again, and while false it suppresses UI failure messages in the
                // finally block.
                m_isConfigValid = isValidConfigurationManager(configMgr);
                if (!m_isConfigValid)
                {
                    log.Warn(String.Format("Attempting sync in mode:{0}. Invalid configuration manager - abort", syncMode));
                    Debug.WriteLine("PELTERIASyncmanager:isValidConfigurationManager: not succeed");
                    throw new InvalidConfigurationException("The configuration file is not valid!. Configuration must have at least one PELTERIA user account for each database!");
                }

                #endregion

                #region InitializeSyncLogger
                // The same logger is handed to the data processor here and again in StartUserSync,
                // but it is created only once per run.
                InitializeSyncLogger();
                dataProcessor.SetSyncLogger(syncLogger);
                #endregion
                                
                #region Data processing
                UserSyncChunksTable.Clear();
                // The static PluginMode is copied from configuration before any database pass,
                // because SetSyncStatus and the finally block read the static value rather than
                // configMgr.
                PluginMode = configMgr.PluginMode;

                // Database selection. A timer run in SUP syncs a database only if it schedules SUP
                // syncs, and ends the whole run at the first database that does not. A timer run
                // in MUP syncs every database. A user run in SUP syncs every database, and
                // validation allows only one. A user run in MUP syncs only databases named in
                // SyncParams.DatabaseNamesList: with the list {"Sales"} and databases "Sales" and
                // "Support", only "Sales" runs. A null SyncParams or list syncs none.
                for (int i = 0; i < configMgr.DBSettingsList.Length; i++)
                {
                    HHCDBSettings pelteriaDBSettings = configMgr.DBSettingsList[i];
                    if (SyncTimer.HasTimerFired)
                    {
                        if (configMgr.PluginMode.Equals(PELTERIAPluginMode.SUP))
                        {
                            if (!pelteriaDBSettings.IsSUPSyncScheduled())
                            {
                                log.Debug("\tTimer fired, but SUP is not scheduled for syncing - abort");
                                isDisabled = true;
                                return;
                            }
                        }
                        // In SUP mode StartDatabaseSync rethrows user failures, so the first
                        // failure leaves this loop and lands in a catch block below. In MUP mode
                        // failures are recorded and the loop continues with the next database.
                        StartDatabaseSync(syncMode, userSyncMode, pelteriaDBSettings, configMgr, syncParams, null);
                    }
                    else
                    {
                        if (configMgr.PluginMode.Equals(PELTERIAPluginMode.SUP))
                        {
                            StartDatabaseSync(syncMode, userSyncMode, pelteriaDBSettings, configMgr, syncParams, null);
                        }
                        else
                        {
                            if (this.SyncParams != null && this.SyncParams.DatabaseNamesList != null && this.SyncParams.DatabaseNamesList.Contains(pelteriaDBSettings.CurrentDatabase))
                            {
                                StartDatabaseSync(syncMode, userSyncMode, pelteriaDBSettings, configMgr, syncParams, null);
                            }
                        }
                    }
                }

                #endregion
            }
            catch (ConfigurationFileNotFoundException cfgNotFoundException)
            {
                // Every catch block here follows one pattern. It marks the run failed, then either
                // creates a new SyncError or reuses the SyncError carried by the exception when
                // IsAddedToErrorList says a deeper method already built one, so the same failure
                // is not recorded twice. The error kept in syncError feeds the MUP single-error
                // message in the finally block.
                this.SyncFailed = true;
                if (cfgNotFoundException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.ConfigurationFileNotFound;
                    syncError.ErrorMessage = cfgNotFoundException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                }
                else
                    syncError = cfgNotFoundException.SyncError;
                log.Error("\tConfiguration file not found: ", cfgNotFoundException);
                Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + cfgNotFoundException.Message);
            }
            catch (ConfigurationLoadingFailedException configFailedException)
            {
                // A configuration loading failure has no user or database yet, so only the message
                // and source are filled.
                this.SyncFailed = true;
                if (configFailedException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.ConfigurationLoadingFailed;
                    syncError.ErrorMessage = configFailedException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                }
                else
                    syncError = configFailedException.SyncError;
                log.Error("\tFailed to load configuration file", configFailedException);
                Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + configFailedException.Message);
            }
            catch (InvalidConfigurationException invalidConfigException)
            {
                this.SyncFailed = true;
                if (invalidConfigException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.InvalidConfiguration;
                    syncError.ErrorMessage = invalidConfigException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                }
                else
                    syncError = invalidConfigException.SyncError;
                log.Error("\tInvalid configuration", invalidConfigException);
                Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + invalidConfigException.Message);
            }
            catch (DBLogonFailedException dbLogonException)
            {
                // Logon failures come from InitializeDatabaseManager, which throws
                // DBLogonFailedException with IsAddedToErrorList already true. The carried
                // SyncError is normally reused, and the new-error branch covers other code that
                // throws this type.
                this.SyncFailed = true;
                if (dbLogonException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.DBLogonFailed;
                    syncError.ErrorMessage = dbLogonException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                    syncError.DBUserName = dbLogonException.DBUserName;
                    syncError.DatabaseName = dbLogonException.DBName;
                }
                else
                    syncError = dbLogonException.SyncError;
                log.Error("\tFailed to logon to database", dbLogonException);
                Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + dbLogonException.Message);
            }
            catch (MaxContactsLimitExceededException maxContactsLimitException)
            {
                // StartUserSync attaches a SyncError and sets IsAddedToErrorList before it
                // rethrows this exception in SUP mode, so that error, with its user and database,
                // is reused here.
                this.SyncFailed = true;
                if (maxContactsLimitException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.MaxContactsLimitExceeded;
                    syncError.ErrorMessage = maxContactsLimitException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                    syncError.DBUserName = maxContactsLimitException.DBUserName;
                    syncError.DatabaseName = maxContactsLimitException.DBName;
                }
                else
                    syncError = maxContactsLimitException.SyncError;

                Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + maxContactsLimitException.Message);
                log.Fatal("\tMax contacts limit exceeded. Error is: " + maxContactsLimitException.Message, null);
            }
            catch (ConfigDataMaxSizeExceededException maxSizeExceededException)
            {
                // This exception reaches here only from SUP passes. StartUserSync has already
                // attached a SyncError and set IsAddedToErrorList, so that error is reused.
                this.SyncFailed = true;
                if (maxSizeExceededException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.ConfigDataMaxSizeExceeded;
                    syncError.ErrorMessage = maxSizeExceededException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                    syncError.DBUserName = maxSizeExceededException.DBUserName;
                    syncError.DatabaseName = maxSizeExceededException.DBName;
                }
                else
                    syncError = maxSizeExceededException.SyncError;
                Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + maxSizeExceededException.Message);
                log.Warn("\tMaximum size of configuration data exceeded. Error is: " + maxSizeExceededException.Message);
            }
            catch (ThreadAbortException tae)
            {
                // A user cancel is only logged and leaves SyncFailed false. Otherwise, if the data
                // sender flagged an HTTP failure, its recorded connection error becomes this run's
                // error and the flag is cleared; the object passed to Thread.Abort, when present,
                // is appended to the message. An abort that matches neither case sets no failure.
                // The runtime re-raises the abort after this catch block, but the finally block
                // still runs first.
                if (this.CancelSyncProcess == true)
                {
                    Debug.WriteLine("PELTERIASyncManager:SyncExecute: Syncing process has been cancelled by the user");
                    log.Warn("\tThreadAbortException: Syncing process has been cancelled by the user");
                }
                else
                {
                    if (PELTERIADataSender.IsHttpException == true)
                    {
                        this.SyncFailed = true;
                        PELTERIADataSender.IsHttpException = false;
                        syncError = PELTERIADataSender.httpConnectionError;
                        if (syncError != null && tae.ExceptionState != null)
                            syncError.ErrorMessage += tae.ExceptionState.ToString();
                        log.Error("\tThreadAbortException: Syncing failed.", tae);
                        Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + tae.Message);
                    }
                }
            }
            catch (SyncingCancelException sce)
            {
                // Makes the same decision as the abort handler, but leaves the connection error's
                // message as it was recorded.
                if (this.CancelSyncProcess == true)
                {
                    Debug.WriteLine("PELTERIASyncManager:SyncExecute: Syncing process has been cancelled by the user");
                    log.Warn("\tSyncingCancelException: Syncing process has been cancelled by the user");
                }
                else
                {
                    if (PELTERIADataSender.IsHttpException == true)
                    {
                        this.SyncFailed = true;
                        PELTERIADataSender.IsHttpException = false;
                        syncError = PELTERIADataSender.httpConnectionError;
                        Debug.WriteLine("SyncingCancelException: PELTERIASyncManager:SyncExecute: " + sce.Message);
                    }
                }
            }
            catch (PELTERIAException pelteriaException)
            {
                // PELTERIAException is the common type StartDatabaseSync and StartUserSync use to
                // rethrow SUP failures. When no error was attached yet, a new one with Emergency
                // severity is built from the user and database carried by the exception.
                this.SyncFailed = true;
                if (pelteriaException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Emergency;
                    syncError.Category = SyncErrorCategory.SyncingFailed;
                    syncError.ErrorMessage = pelteriaException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                    syncError.DBUserName = pelteriaException.DBUserName;
                    syncError.DatabaseName = pelteriaException.DBName;
                }
                else
                    syncError = pelteriaException.SyncError;

                log.Error("\tSyncing failed", pelteriaException);
                Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + pelteriaException.Message);
            }
            catch (Exception ex)
            {
                // Any other exception becomes a critical SyncingFailed error without user or
                // database details.
                this.SyncFailed = true;
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.None;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SyncingFailed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "SyncExecute";

                log.Error("\tError in syncExecute", ex);
                Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + ex.Message);
            }
            finally
            {
                // The notice thread reports on both kinds of run, so it is interrupted only when
                // no review is still in process.
                if (acknowledgeUIThread != null && !ReviewInProcess)
                    acknowledgeUIThread.Interrupt();
                if (configMgr != null)
                {
                    // LastTimeSynced is updated and configuration saved after every sync that was
                    // not skipped as unscheduled, whether it failed or not, so status and change
                    // markers collected during the run are written. A save failure replaces the
                    // local syncError with a Warning error.
                    if (syncMode != SyncMode.ReviewData && !isDisabled)
                    {
                        configMgr.LastTimeSynced = DateTime.Now;
                        try
                        {
                            configMgr.SaveConfigurationFromSE(m_isUserAccountTypeChanged, m_isSecurityPurchasedChanged, m_pelteriaPlusType, m_isSetForSendAllDataChanged, false, m_isSetForSendAllActivitiesChanged);
                        }
                        catch (Exception ex)
                        {
                            syncError = SyncErrorFactory.CreateSyncError();
                            syncError.SyncStatus = SyncingStatus.SyncingFinished;
                            syncError.Severity = SyncErrorSeverity.Warning;
                            syncError.Category = SyncErrorCategory.InvalidConfiguration;
                            syncError.ErrorMessage = ex.Message;
                            syncError.ClassName = "SyncManager";
                            syncError.MethodName = "SyncExecute";

                            log.Error("\tError in syncExecute", ex);
                            Debug.WriteLine("PELTERIASyncManager:SyncExecute: " + ex.Message);
                        }
                    }
                }

                // Duplicates by class, method and category are removed before anything is counted
                // or formatted, so the checks below see one entry per distinct failure.
                SyncErrorFactory.SyncErrorList = FilterSyncErrorList();
                // Periodic in-process notices for this sync stop before the final outcome is sent.
                acknowledgeUIAboutSync = false;
                if (configMgr != null)
                {
                    // Three outcomes are possible. No failure and no recorded errors sends
                    // SyncSuccess with LastTimeSync. No failure but recorded errors sends
                    // SyncHasErrors with the formatted list. A failure sends SyncFailed. The last
                    // two also send an error alert in MUP mode, and send UI messages only while
                    // the configuration was valid.
                    if (SyncFailed == false && SyncErrorFactory.SyncErrorList.Count == 0)
                    {
                        if (isDisabled == false)
                        {
                            if (syncMode != SyncMode.ReviewData)
                            {
                                syncSummary.LastTimeSync = configMgr.LastTimeSynced;
                                SendMessageToUI("SyncInProcess", ProcessingType.SyncSuccess, syncSummary);
                                // A successful sync also clears acknowledgeUIAboutReview, so the
                                // in-process notices of a concurrent review stop as well.
                                acknowledgeUIAboutReview = false;
                            }
                        }
                    }
                    else if (SyncFailed == false && SyncErrorFactory.SyncErrorList.Count > 0)
                    {
                        string formattedErrorMessages = FormatErrorMessages();

                        log.Info("SYNC ERROR SUMMARY:\r\n" + formattedErrorMessages);
                        syncSummary.LastTimeSync = configMgr.LastTimeSynced;
                        // In SUP mode a user cancel replaces the formatted summary with the
                        // literal "Canceling" only after the summary has been logged, so the log
                        // keeps the real list.
                        if (PluginMode == PELTERIAPluginMode.SUP && CancelSyncProcess == true)//redmine #1070
                            formattedErrorMessages = "Canceling";
                        if (m_isConfigValid)
                            SendErrorMessageToUI("SyncFailed", ProcessingType.SyncHasErrors, syncSummary, formattedErrorMessages);
                        if (PluginMode == PELTERIAPluginMode.MUP)
                            SendErrorAlert();
                    }
                    else //from exceptions
                    {
                        string formattedErrorMessage2 = FormatErrorMessages();

                        log.Info("SYNC ERROR SUMMARY:\r\n" + formattedErrorMessage2);
                        syncSummary.LastTimeSync = configMgr.LastTimeSynced;
                        if (PluginMode == PELTERIAPluginMode.SUP && CancelSyncProcess == true)//redmine #1070
                            formattedErrorMessage2 = "Canceling";
                        // syncSummary is local to this method and nothing above sets its UserName.
                        // The user and database are therefore taken from the exception's SyncError
                        // when it names a user; an empty DBUserName leaves them unset.
                        if (syncSummary.UserName == null)
                        {
                            if (syncError != null && syncError.DBUserName != "")
                            {
                                syncSummary.UserName = syncError.DBUserName;
                                syncSummary.DatabaseName = syncError.DatabaseName;
                            }
                        }
                        if (m_isConfigValid)
                            SendErrorMessageToUI("SyncFailed", ProcessingType.SyncFailed, syncSummary, formattedErrorMessage2);
                        if (PluginMode == PELTERIAPluginMode.MUP)
                            SendErrorAlert();
                    }

                    // MUP mode also reports the single exception-derived error as a SyncStatusInfo
                    // line that carries its database and user.
                    if (syncError != null && configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP)) //single syncError from exceptions
                    {
                        string formattedErrorMessages = FormatErrorMessage(syncError);
                        syncSummary.LastTimeSync = configMgr.LastTimeSynced;
                        syncSummary.DatabaseName = syncError.DatabaseName;
                        syncSummary.UserName = syncError.DBUserName;
                        if (m_isConfigValid)
                            SendErrorMessageToUI("SyncStatusInfo", ProcessingType.SyncFailed, syncSummary, formattedErrorMessages);
                    }
                }

                // Per-run state is reset in this order: the failure flag, the timer (HasTimerFired
                // is cleared before the restart), the logger reset, the in-process flag, the
                // cancel flag and the registry marker.
                SyncFailed = false;
                if (SyncTimer != null)
                {
                    SyncTimer.HasTimerFired = false;
                    SyncTimer.startSyncTimer();
                }
                try
                {
                    ResetSyncLogger();
                }
                catch (Exception ex)
                {
                    log.Warn("Error resetting SyncLogger: " + ex.Message);
                }
                SyncInProcess = false;
                CancelSyncProcess = false;
                setSyncInProcessFalse();

                try
                {
                    // Failures of GlobalUtils.ReplaceLocation are only logged as warnings, so they
                    // cannot escape the finally block.
                    GlobalUtils.ReplaceLocation();
                }
                catch (Exception ex)
                {
                    log.Warn("Error detecting new version: " + ex.Message);
                }

                log.Info(String.Format("/Syncing in mode {0}", syncMode));
            }
        }

        /// <summary>
        /// Body of a review run. Like SyncExecute, it loads and validates configuration and walks
        /// the databases, but it has no timer or schedule checks and saves no configuration.
        /// StartUserSync's review branch only counts and measures the data and reports it in a
        /// ReviewData message; nothing is sent to the server. LoadConfigurationManager replaces the
        /// shared configMgr, which a concurrent sync also uses.
        /// </summary>
        private void ReviewExecute(SyncMode syncMode, SyncParams syncParams)
        {
            SyncError syncError = null;
            SyncMode userSyncMode = syncMode;
            SyncSummary syncSummary = new SyncSummary();

            try
            {
                log.Info("Review mode");

                // Marks the review in memory and in the registry and enables its periodic notices.
                // StartDatabaseSync starts the notice thread itself for each database.
                ReviewInProcess = true;
                acknowledgeUIAboutReview = true;
                setReviewInProcessTrue();

                LoadConfigurationManager(syncMode);
                log.Debug("ConfigurationManager loaded");

                #region Setup extensive logging
                bool CreateExtensiveLogFiles = configMgr.AppSettings.CreateExtensiveLogFiles;
                log.Debug(string.Format("\tEnable extensive logs:{0}", CreateExtensiveLogFiles));
                LogManager.EnableExtensiveLogs(CreateExtensiveLogFiles);
                log.Debug("/Extensive logs enabled");
                #endregion

                // Same validation as for syncs, but m_isConfigValid is not updated here, so review
                // failures are always reported to the UI.
                if (!isValidConfigurationManager(configMgr))
                {
                    log.Warn(String.Format("Attempting sync in mode:{0}. Invalid configuration manager - abort", syncMode));
                    Debug.WriteLine("PELTERIASyncmanager:isValidConfigurationManager: not succeed");
                    throw new InvalidConfigurationException("The configuration file is not valid");
                }

                #region Data processing
                // Database selection matches user-requested syncs: every database in SUP mode, and
                // in MUP mode only databases named in SyncParams.DatabaseNamesList.
                PluginMode = configMgr.PluginMode;
                for (int i = 0; i < configMgr.DBSettingsList.Length; i++)
                {
                    HHCDBSettings pelteriaDBSettings = configMgr.DBSettingsList[i];
                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.SUP))
                    {
                        StartDatabaseSync(syncMode, userSyncMode, pelteriaDBSettings, configMgr, syncParams, null);
                    }
                    else
                    {
                        if (this.SyncParams != null && this.SyncParams.DatabaseNamesList != null && this.SyncParams.DatabaseNamesList.Contains(pelteriaDBSettings.CurrentDatabase))
                        {
                            StartDatabaseSync(syncMode, userSyncMode, pelteriaDBSettings, configMgr, syncParams, null);
                        }
                    }
                }
                #endregion
            }
            catch (ConfigurationFileNotFoundException cfgNotFoundException)
            {
                // These catch blocks mirror SyncExecute's, but they set ReviewFailed and record
                // ReviewExecute as MethodName.
                this.ReviewFailed = true;
                if (cfgNotFoundException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.ConfigurationFileNotFound;
                    syncError.ErrorMessage = cfgNotFoundException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                }
                else
                    syncError = cfgNotFoundException.SyncError;

                log.Error("\tConfiguration file not found: ", cfgNotFoundException);
                Debug.WriteLine("PELTERIASyncManager:ReviewExecute: " + cfgNotFoundException.Message);
            }
            catch (ConfigurationLoadingFailedException configFailedException)
            {
                this.ReviewFailed = true;
                if (configFailedException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.ConfigurationLoadingFailed;
                    syncError.ErrorMessage = configFailedException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                }
                else
                    syncError = configFailedException.SyncError;
                log.Error("\tFailed to load configuration file", configFailedException);
                Debug.WriteLine("PELTERIASyncManager:ReviewExecute: " + configFailedException.Message);
            }
            catch (InvalidConfigurationException invalidConfigException)
            {
                this.ReviewFailed = true;
                if (invalidConfigException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.InvalidConfiguration;
                    syncError.ErrorMessage = invalidConfigException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                }
                else
                    syncError = invalidConfigException.SyncError;
                log.Error("\tInvalid configuration", invalidConfigException);
                Debug.WriteLine("PELTERIASyncManager:ReviewExecute: " + invalidConfigException.Message);
            }
            catch (DBLogonFailedException dbLogonException)
            {
                this.ReviewFailed = true;
                if (dbLogonException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.DBLogonFailed;
                    syncError.ErrorMessage = dbLogonException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                    syncError.DBUserName = dbLogonException.DBUserName;
                    syncError.DatabaseName = dbLogonException.DBName;
                }
                else
                    syncError = dbLogonException.SyncError;

                log.Error("\tFailed to logon to database", dbLogonException);
                Debug.WriteLine("PELTERIASyncManager:ReviewExecute: " + dbLogonException.Message);
            }
            catch (MaxContactsLimitExceededException maxContactsLimitException)
            {
                this.ReviewFailed = true;
                if (maxContactsLimitException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Critical;
                    syncError.Category = SyncErrorCategory.MaxContactsLimitExceeded;
                    syncError.ErrorMessage = maxContactsLimitException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                    syncError.DBUserName = maxContactsLimitException.DBUserName;
                    syncError.DatabaseName = maxContactsLimitException.DBName;
                }
                else
                    syncError = maxContactsLimitException.SyncError;

                Debug.WriteLine("PELTERIASyncManager:ReviewExecute: " + maxContactsLimitException.Message);
                log.Fatal("\tMax contacts limit exceeded. Error is: " + maxContactsLimitException.Message, null);
            }
            catch (ThreadAbortException)
            {
                // A cancel sets no failure flag here. Whether the finally block reports success or
                // failure depends on whether a deeper handler in StartDatabaseSync or
                // StartUserSync already set ReviewFailed.
                log.Warn("\tReview process has been cancelled by the user");
                Debug.WriteLine("PELTERIASyncManager:SyncExecute: Review process has been cancelled by the user");
            }
            catch (SyncingCancelException)
            {
                log.Warn("\tReview process has been cancelled by the user");
                Debug.WriteLine("PELTERIASyncManager:SyncExecute: Review process has been cancelled by the user");
            }
            catch (PELTERIAException pelteriaException)
            {
                this.ReviewFailed = true;
                if (pelteriaException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.None;
                    syncError.Severity = SyncErrorSeverity.Emergency;
                    syncError.Category = SyncErrorCategory.SyncingFailed;
                    syncError.ErrorMessage = pelteriaException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                    syncError.DBUserName = pelteriaException.DBUserName;
                    syncError.DatabaseName = pelteriaException.DBName;
                }
                else
                    syncError = pelteriaException.SyncError;
                log.Error("\tSyncing failed", pelteriaException);
                Debug.WriteLine("PELTERIASyncManager:ReviewExecute: " + pelteriaException.Message);
            }
            catch (Exception ex)
            {
                this.ReviewFailed = true;
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.None;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SyncingFailed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "ReviewExecute";
                log.Error("\tError in syncExecute", ex);
                Debug.WriteLine("PELTERIASyncManager:ReviewExecute: " + ex.Message);
            }
            finally
            {
                // Errors are deduplicated first so FormatErrorMessages below lists each distinct
                // failure once.
                SyncErrorFactory.SyncErrorList = FilterSyncErrorList();

                // Interrupted only when no sync is still in process, because the same notice
                // thread serves both kinds of run.
                if (acknowledgeUIThread != null && !SyncInProcess)
                    acknowledgeUIThread.Interrupt();

                if (configMgr != null)
                {
                    // Success sends a bare ReviewSuccess notice. Failure stops review notices and
                    // sends ReviewHasErrors with the formatted list, which is replaced by
                    // "Canceling" whenever the review was cancelled.
                    if (ReviewFailed == false)
                        SendMessageToUI("ReviewInProcess", ProcessingType.ReviewSuccess, null);   // keeps the reviewed user's counts and sizes, sent last
                    else
                    {
                        string formattedErrorMessages = FormatErrorMessages();
                        if (CancelReviewProcess == true)//redmine #1070
                            formattedErrorMessages = "Canceling";
                        log.Info("REVIEW ERROR SUMMARY:\r\n" + formattedErrorMessages);
                        acknowledgeUIAboutReview = false;
                        SendErrorMessageToUI("ReviewFailed", ProcessingType.ReviewHasErrors, syncSummary, formattedErrorMessages);
                    }

                }
                // Flags and the registry marker are reset in every case, so a failed or cancelled
                // review does not block the next StartReviewExecuteThread.
                ReviewFailed = false;
                ReviewInProcess = false;
                CancelReviewProcess = false;
                setReviewInProcessFalse();

                log.Info("/Review mode");
            }
        }

        /// <summary>
        /// Syncs or reviews one database. It marks the database for a full or activities resend as
        /// requested, chooses the users to pass to StartUserSync, and records start time, end time
        /// and a status text in the database's SyncStatus. Failures become Warning errors. In SUP
        /// mode they are rethrown so SyncExecute ends the run; in MUP mode the matching failure
        /// flag is set and the caller moves on. StartUserSync replaces the dbGateway argument with
        /// the manager's gateway.
        /// </summary>
        public void StartDatabaseSync(SyncMode syncMode, SyncMode initialSyncMode, HHCDBSettings pelteriaDBSettings, ConfigurationMgr configMgr, SyncParams syncParams, DBGateway dbGateway)
        {
            PELTERIAUser selectedPELTERIAUser = null;
            SyncMode mode = syncMode;
            string synStatusDescription = "";
            string status = "";
            SyncError syncError = null;
            SyncSummary syncSummary = new SyncSummary();
            // Reviews send no start notice; a sync sends SyncStatusInfoSyncingStarted with only
            // the start time filled.
            if (syncMode != SyncMode.ReviewData)
            {
                syncSummary.SyncStartTime = DateTime.Now;
                SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoSyncingStarted, syncSummary);
            }

            log.Debug("AcknowledgeUI");


            // The notice thread is started for every database pass, including reviews and
            // user-requested syncs, because SyncExecute starts it only for timer runs.
            AcknowledgeUI();

            // The start time is stamped even for reviews, while end time and status are written
            // only for syncs, in the finally block.
            pelteriaDBSettings.SyncStatus.LastTimeSyncStart = DateTime.Now;
            log.Info(string.Format("Syncing database:{0} in mode: {1}", pelteriaDBSettings.CurrentDatabase, syncMode));

            try
            {
                // StartUserSync reads the database's IsSetForSendAllData to decide which users to
                // mark for the resend, then clears it. That is why it is set again here on every
                // database pass.
                if (syncMode == SyncMode.SendAllData)
                {
                    pelteriaDBSettings.IsSetForSendAllData = true;
                    log.Debug("pelteriaDBSettings.IsSetForSendAllData is set to true -1.");
                }

                //bug #893 fix: Updates are not sent while doing "Send All Activities"
                if (syncMode == SyncMode.SendAllActivities)
                {
                    pelteriaDBSettings.IsSetForSendAllActivities = true;
                    log.Debug("pelteriaDBSettings.IsSetForSendAllActivities is set to true -1.");
                }

                log.Debug(string.Format("\tPlugin mode:{0}; Timer fired:{1};", configMgr.PluginMode, SyncTimer.HasTimerFired));
                // SUP uses only the first user, which validation guarantees is the only one. A
                // timer run skips that user when its SyncON is false; a user request always syncs
                // it.
                if (configMgr.PluginMode == PELTERIAPluginMode.SUP) // initial app configurator settings will have only on user
                {

                    selectedPELTERIAUser = pelteriaDBSettings.UserList[0];
                    log.Debug(string.Format("\t\tUser:{0}; Auto sync:{1}", selectedPELTERIAUser.DBUserName, selectedPELTERIAUser.SyncON));
                    #region StartUserSync

                    if (SyncTimer.HasTimerFired)
                    {
                        if (selectedPELTERIAUser.SyncON)
                            StartUserSync(mode, initialSyncMode, pelteriaDBSettings, selectedPELTERIAUser, configMgr, dbGateway, syncParams);
                    }
                    else
                        StartUserSync(mode, initialSyncMode, pelteriaDBSettings, selectedPELTERIAUser, configMgr, dbGateway, syncParams);
                    #endregion
                }
                // MUP user selection. A timer run syncs every user with SyncON true. A user
                // request syncs the users named in SyncParams.PELTERIAUserNamesList, or every user
                // when that list is null or empty: with users "u1", "u2", "u3" and the list
                // {"u2"}, only "u2" is synced. This reads the shared SyncParams property, which a
                // user-requested MUP sync or review reaches only when it is non-null, since the
                // database filter requires it.
                if (configMgr.PluginMode == PELTERIAPluginMode.MUP)
                {
                    for (int j = 0; j < pelteriaDBSettings.UserList.Length; j++)
                    {
                        selectedPELTERIAUser = pelteriaDBSettings.UserList[j];
                        log.Debug(string.Format("\t\tUser:{0} Autosync:{1}", selectedPELTERIAUser.DBUserName, selectedPELTERIAUser.SyncON));
                        #region StartUserSync

                        if (SyncTimer.HasTimerFired)
                        {
                            if (selectedPELTERIAUser.SyncON)
                                StartUserSync(mode, initialSyncMode, pelteriaDBSettings, selectedPELTERIAUser, configMgr, dbGateway, syncParams);
                        }
                        else
                        {
                            if (SyncParams.PELTERIAUserNamesList != null && SyncParams.PELTERIAUserNamesList.Count > 0)
                            {
                                if (SyncParams.PELTERIAUserNamesList.Contains(selectedPELTERIAUser.PELTERIAUserName))
                                {
                                    StartUserSync(mode, initialSyncMode, pelteriaDBSettings, selectedPELTERIAUser, configMgr, dbGateway, syncParams);
                                }
                            }
                            else
                            {
                                StartUserSync(mode, initialSyncMode, pelteriaDBSettings, selectedPELTERIAUser, configMgr, dbGateway, syncParams);
                            }
                        }
                        #endregion
                    }
                }
                // The OK status is set once every chosen user finished without an escaping
                // exception. Users skipped by the filters also leave the status OK.
                synStatusDescription = getResourceString("sync.status.description.ok");
                status = getResourceString("sync.status.ok");
            }
            #region Catch exceptions
            catch (SyncingCancelException sce)
            {
                // For a cancel that reached this level, an empty holder is split; this yields one
                // chunk with no contacts, because the split always appends a final chunk. That
                // chunk is serialized with the same first-chunk flags as a normal send, registered
                // under the user's name and sent, so the server still receives an empty payload
                // for the interrupted user. The exception is then rethrown for SyncExecute to log
                // as a cancel.
                synStatusDescription = getResourceString("sync.status.description.failed") + sce.Message;
                status = getResourceString("sync.status.failed");

                PELTERIAUserXmlData pelteriaUserXmlData = null;
                PELTERIADataHolder pelteriaDataHolder = new PELTERIADataHolder();
                PELTERIADataHolder[] alPELTERIADataHolders = SplitDataHolderInChunks(pelteriaDataHolder);
                DTOUserSyncChunk userSyncChunk = new DTOUserSyncChunk(selectedPELTERIAUser);
                string flagSendAllData;
                string flagSendAllActivities;

                for (int i = 0; i < alPELTERIADataHolders.Length; i++)
                {
                    // The resend flags are strings passed to SerializeUserData. They are "true"
                    // only for the first chunk of a SendAllData or SendAllActivities pass.
                    if (syncMode == SyncMode.SendAllData && i == 0)
                        flagSendAllData = "true"; // see web service part why we are doing this thing
                    else
                        flagSendAllData = "false";

                    if (syncMode == SyncMode.SendAllActivities && i == 0)
                        flagSendAllActivities = "true"; // see web service part why we are doing this thing
                    else
                        flagSendAllActivities = "false";

                    pelteriaUserXmlData = dataProcessor.SerializeUserData(alPELTERIADataHolders[i], syncMode, configMgr.PluginMode, pelteriaDBSettings.SyncConfig, selectedPELTERIAUser, configMgr.AppSettings.PELTERIAServer, flagSendAllData, flagSendAllActivities);
                    pelteriaUserXmlData.DBUserName = selectedPELTERIAUser.DBUserName;
                    pelteriaUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    userSyncChunk.UserXmlDataList.Add(pelteriaUserXmlData);
                    dataProcessor.MoveSentDataToLog();
                }

                if (UserSyncChunksTable == null)
                    UserSyncChunksTable = new Hashtable();
                UserSyncChunksTable.Add(selectedPELTERIAUser.PELTERIAUserName, userSyncChunk);
                log.Debug("Send empty xml file from SyncingCancelException-db");
                SendUserData(pelteriaUserXmlData);

                throw sce;
            }
            catch (ThreadAbortException tae)
            {
                // A thread abort at this level is recorded as a Warning for the database and also
                // answered with an empty payload. The table insert is guarded because the user may
                // already be in the table, and Hashtable.Add throws for a duplicate key. SUP
                // converts the abort into a PELTERIAException, while MUP sets the failure flag for
                // the current mode. The runtime still re-raises the abort after this block.
                synStatusDescription = getResourceString("sync.status.description.failed") + tae.Message;
                status = getResourceString("sync.status.failed");

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Syncing;
                syncError.Severity = SyncErrorSeverity.Warning;
                syncError.Category = SyncErrorCategory.SyncingFailed;
                syncError.ErrorMessage = tae.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "StartDatabaseSync";
                syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                synStatusDescription = getResourceString("sync.status.description.failed") + tae.Message;
                status = getResourceString("sync.status.failed");

                PELTERIAUserXmlData pelteriaUserXmlData = null;
                PELTERIADataHolder pelteriaDataHolder = new PELTERIADataHolder();
                PELTERIADataHolder[] alPELTERIADataHolders = SplitDataHolderInChunks(pelteriaDataHolder);
                DTOUserSyncChunk userSyncChunk = new DTOUserSyncChunk(selectedPELTERIAUser);
                string flagSendAllData;
                string flagSendAllActivities;

                for (int i = 0; i < alPELTERIADataHolders.Length; i++)
                {
                    if (syncMode == SyncMode.SendAllData && i == 0)
                        flagSendAllData = "true"; // see web service part why we are doing this thing
                    else
                        flagSendAllData = "false";

                    if (syncMode == SyncMode.SendAllActivities && i == 0)
                        flagSendAllActivities = "true"; // see web service part why we are doing this thing
                    else
                        flagSendAllActivities = "false";

                    pelteriaUserXmlData = dataProcessor.SerializeUserData(alPELTERIADataHolders[i], syncMode, configMgr.PluginMode, pelteriaDBSettings.SyncConfig, selectedPELTERIAUser, configMgr.AppSettings.PELTERIAServer, flagSendAllData, flagSendAllActivities);
                    pelteriaUserXmlData.DBUserName = selectedPELTERIAUser.DBUserName;
                    pelteriaUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    userSyncChunk.UserXmlDataList.Add(pelteriaUserXmlData);
                    dataProcessor.MoveSentDataToLog();
                }
                try
                {
                    if (UserSyncChunksTable == null)
                        UserSyncChunksTable = new Hashtable();
                    UserSyncChunksTable.Add(selectedPELTERIAUser.PELTERIAUserName, userSyncChunk);
                }
                catch (Exception exUTC)
                {
                    log.Warn("sync chunks table add: " + exUTC.Message);
                }

                log.Debug("Send empty xml file from ThreadAbortException-db");

                SendUserData(pelteriaUserXmlData);
                if (configMgr.PluginMode == PELTERIAPluginMode.SUP)
                    throw new PELTERIAException(tae.Message, "", pelteriaDBSettings.CurrentDatabase);

                if (syncMode != SyncMode.ReviewData)
                    this.SyncFailed = true;
                else this.ReviewFailed = true;
            }
            catch (PELTERIAException pelteriaException)
            {
                // The error is attached to the exception together with the database name before
                // SUP rethrows it. In MUP mode only the failure flag for the current mode is set,
                // and the next database follows.
                log.Fatal("Syncing database failed", pelteriaException);
                Debug.WriteLine("PELTERIASyncManager:StartDatabaseSync: " + pelteriaException.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Syncing;
                syncError.Severity = SyncErrorSeverity.Warning;
                syncError.Category = SyncErrorCategory.SyncingFailed;
                syncError.ErrorMessage = pelteriaException.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "StartDatabaseSync";
                syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;

                pelteriaException.SyncError = syncError;
                synStatusDescription = getResourceString("sync.status.description.failed") + pelteriaException.Message;
                status = getResourceString("sync.status.failed");
                pelteriaException.DBName = pelteriaDBSettings.CurrentDatabase;
                if (configMgr.PluginMode == PELTERIAPluginMode.SUP)
                    throw pelteriaException;

                if (syncMode != SyncMode.ReviewData)
                    this.SyncFailed = true;
                else this.ReviewFailed = true;
            }
            catch (Exception ex)
            {
                // An unexpected exception becomes a Warning error. SUP wraps its message in a
                // PELTERIAException that carries the database name, so SyncExecute handles it as a
                // PELTERIAException.
                log.Fatal("Syncing database failed", ex);
                Debug.WriteLine("PELTERIASyncManager:StartDatabaseSync: " + ex.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Syncing;
                syncError.Severity = SyncErrorSeverity.Warning;
                syncError.Category = SyncErrorCategory.SyncingFailed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "StartDatabaseSync";
                syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;

                synStatusDescription = getResourceString("sync.status.description.failed") + ex.Message;
                status = getResourceString("sync.status.failed");

                if (configMgr.PluginMode == PELTERIAPluginMode.SUP)
                    throw new PELTERIAException(ex.Message, "", pelteriaDBSettings.CurrentDatabase);
                if (syncMode != SyncMode.ReviewData)
                    this.SyncFailed = true;
                else this.ReviewFailed = true;
            }
            #endregion
            finally
            {
                // Only syncs store end time and status. synStatusDescription and status hold
                // either the OK texts or the failure texts with the exception message appended.
                if (syncMode != SyncMode.ReviewData)
                {
                    pelteriaDBSettings.SyncStatus.LastTimeSyncEnd = DateTime.Now;
                    pelteriaDBSettings.SyncStatus.SyncStatusDescription = synStatusDescription;
                    pelteriaDBSettings.SyncStatus.Status = status;
                }

                // In MUP mode a failure of this database is also reported as one
                // SyncStatusInfoError message carrying the database name.
                if (syncMode != SyncMode.ReviewData && syncError != null && configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP)) //single syncError for a single database
                {
                    string formattedErrorMessage = FormatErrorMessage(syncError);
                    syncSummary.DatabaseName = syncError.DatabaseName;
                    SendErrorMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoError, syncSummary, formattedErrorMessage);
                }

                log.Info(string.Format("/Syncing database:{0} in mode: {1}", pelteriaDBSettings.CurrentDatabase, syncMode));
            }
        }

        /// <summary>
        /// Runs one user's pass in this order: log on; settle the final mode (SyncNow can become
        /// SendAllData, SendAllActivities or EraseDataOnHandheld); handle erase or review and
        /// return. Otherwise: receive and acknowledge server data, refresh account status, send
        /// configuration when needed, build local data, apply server updates per mode, then split,
        /// queue and wait for the data chunks. Failures become Warning errors; SUP rethrows and MUP
        /// sets the failure flag.
        /// </summary>
        public void StartUserSync(SyncMode originalSyncMode, SyncMode initialSyncMode, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, ConfigurationMgr configMgr, DBGateway dbGateway, SyncParams syncParams)
        {
            PELTERIAUserXmlData pelteriaReceivedXmlData = null;
            PELTERIAUserXmlData pelteriaUserXmlData = null;
            PELTERIADataHolder pelteriaDataHolder = null;
            PELTERIADataHolder pelteriaReceivedDataHolder = null;
            SyncError syncError = null;
            string strActMyRecordID = "";
            string strActUserGUID = "";
            PELTERIAUserXmlData pelteriaUserConfigXmlData = null;
            SyncMode syncMode = originalSyncMode;
            DTOSyncConfig dtoSyncConfig = null;
            SyncSummary syncSummary = new SyncSummary();
            // The secondary-contacts setting is read once and used for the rest of the pass, in
            // the update, sync log and logging calls.
            bool isSecondaryContactsEnabled = ConfigurationMgr.IsSyncSecondaryContactsEnabled();

            log.Info("Original sync mode: " + originalSyncMode.ToString());

            try
            {
                #region Set the DatabaseManager

                // The dbGateway argument, which StartDatabaseSync passes as null, is replaced by
                // the singleton manager's gateway. The rest of the pass and the finally block use
                // that gateway.
                dbManager = DatabaseManager.GetInstance();
                dbGateway = dbManager.DBGateway;
                InitializeSyncLogger();
                dataProcessor.SetSyncLogger(syncLogger);
                #endregion

                // A new table is created for each user, so entries from an earlier user in the
                // same run are not kept; ReleaseSyncResources also drops the table after each
                // user.
                UserSyncChunksTable = new Hashtable();
                UserSyncChunksTable.Clear();

                #region LogOn DB
                // In MUP mode this logs on with the user's own database credentials. In SUP mode
                // this overload performs no logon.
                InitializeDatabaseManager(configMgr.PluginMode, pelteriaDBSettings, pelteriaUser, dbGateway);
                #endregion

                #region Checking configuration for updates
                // A user whose configuration has never been sent is not synced incrementally:
                // SyncNow becomes SendAllData before the configuration check.
                if (syncMode.Equals(SyncMode.SyncNow) && !pelteriaUser.IsConfigSent)
                {
                    syncMode = SyncMode.SendAllData;
                    log.Info("\tConfiguration has not been sent - switch to SendAllData mode");
                }
                #endregion

                #region CreateConfigData
                // CreateConfigData builds this user's DTO sync configs and can raise the mode when
                // the configuration changed; reviews skip it. AppSettings is cast to
                // PELTERIAAppSettingsMUP in both plugin modes, so the loaded settings must be of
                // that type.
                if (!syncMode.Equals(SyncMode.ReviewData)) // Bypass this method for Review Mode
                {
                    syncMode = CreateConfigData(syncMode, pelteriaDBSettings, pelteriaUser, (PELTERIAAppSettingsMUP)configMgr.AppSettings);
                }
                #endregion
                if (syncMode == SyncMode.SendAllActivities)
                {
                    pelteriaDBSettings.IsSetForSendAllActivities = true;
                    log.Debug("pelteriaDBSettings.IsSetForSendAllActivities is set to true-2.");
                }
                #region Reset DBSyncLog tables on Send All Data
                if (syncMode == SyncMode.SendAllData)
                {
                    log.Info("\tSendAllDataMode - reseting the DBSyncLog");
                    pelteriaDBSettings.IsSetForSendAllData = true;
                    log.Debug("pelteriaDBSettings.IsSetForSendAllData is set to true-2.");
                }
                #endregion

                #region Flag only selected users for SendAlldata
                // When the database is marked for a full resend, users are flagged one by one.
                // With a selection, only the current user can be flagged, and only if the list
                // names it: a list {"u1","u3"} flags "u3" during u3's pass and nothing during
                // u2's. Without a selection, every user whose configuration was never sent is
                // flagged. The database flag is cleared afterwards, so later users are flagged
                // only if their own pass sets it again.
                if (pelteriaDBSettings.IsSetForSendAllData)
                {
                    log.Debug("\tFlag only selected users for SendAlldata");
                    for (int i = 0; i < pelteriaDBSettings.UserList.Length; i++)
                    {
                        PELTERIAUser currentPELTERIAUser = pelteriaDBSettings.UserList[i];
                        if (syncParams != null)
                        {
                            for (int j = 0; j < syncParams.PELTERIAUserNamesList.Count; j++)
                            {
                                string userName = (string)syncParams.PELTERIAUserNamesList[j];
                                if (userName.Equals(currentPELTERIAUser.PELTERIAUserName))
                                {
                                    if (userName.Equals(pelteriaUser.PELTERIAUserName))
                                    {
                                        currentPELTERIAUser.IsSetForSendAllData = true;
                                        log.Debug("selectedPELTERIAUser.IsSetForSendAllData is set to true -1:" + currentPELTERIAUser.PELTERIAUserName);
                                    }
                                }
                            }
                        }
                    }
                    //This case occurs when we want to sync all users in selected databases
                    if (syncParams == null)
                    {
                        for (int i = 0; i < pelteriaDBSettings.UserList.Length; i++)
                        {
                            PELTERIAUser currentPELTERIAUser = pelteriaDBSettings.UserList[i];
                            if (!currentPELTERIAUser.IsConfigSent)
                                currentPELTERIAUser.IsSetForSendAllData = true;

                            log.Debug("selectedPELTERIAUser.IsSetForSendAllData is set to true -2:" + currentPELTERIAUser.PELTERIAUserName);
                        }
                    }
                    pelteriaDBSettings.IsSetForSendAllData = false;
                    log.Debug("pelteriaDBSettings.IsSetForSendAllData is set to false.");
                }
                #endregion

                #region Set status sync info "SyncingOfUserStarted"
                // MUP announces the user pass with the originally requested mode, before any
                // per-user change. Reviews send no such notice.
                if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                {
                    syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                    syncSummary.SyncMode = initialSyncMode;
                    syncSummary.UserSyncStartTime = DateTime.Now;
                    if (!syncMode.Equals(SyncMode.ReviewData))
                        SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoSyncingOfUserStarted, syncSummary);
                }
                #endregion

                #region Change of SyncMode from SyncNow

                // Escalation from SyncNow by the user's flags and UI request. The activities check
                // comes first and changes the mode, so the data check below no longer matches: a
                // user flagged for both resends gets SendAllActivities here. Each condition is
                // (SyncNow and flag) or (SyncNow and request).
                if (syncMode == SyncMode.SyncNow && pelteriaUser.IsSetForSendAllActivities ||
                    syncMode == SyncMode.SyncNow && pelteriaUser.SyncModeUIRequest == SyncModeUIRequest.SendAllActivities)
                {
                    log.Info(String.Format("\t\tSyncing user: {0}; SyncMode is switching from SyncNow to SendAllActivities; IsSetForSendAllActivities: {1}, SyncModeUIRequest: {2}", pelteriaUser.PELTERIAUserName, pelteriaUser.IsSetForSendAllActivities, pelteriaUser.SyncModeUIRequest));
                    syncMode = SyncMode.SendAllActivities;
                }

                if (syncMode == SyncMode.SyncNow && pelteriaUser.IsSetForSendAllData ||
                    syncMode == SyncMode.SyncNow && pelteriaUser.SyncModeUIRequest == SyncModeUIRequest.SendAllData)
                {
                    log.Info(String.Format("\t\tSyncing user: {0}; SyncMode is switching from SyncNow to SendAllData; IsSetForSendAllData: {1}, SyncModeUIRequest: {2}", pelteriaUser.PELTERIAUserName, pelteriaUser.IsSetForSendAllData, pelteriaUser.SyncModeUIRequest));
                    syncMode = SyncMode.SendAllData;
                }

                // If the mode is still SyncNow, an erase request from the UI wins. Otherwise, a
                // user with no GUID record in the sync logger (IsUserGUIDExist returns -1) is on a
                // first sync and gets SendAllData. MUP tells the UI about either switch.
                if (syncMode == SyncMode.SyncNow)
                {
                    if (pelteriaUser.SyncModeUIRequest == SyncModeUIRequest.EraseDataOnHandheld)
                    {
                        log.Info(String.Format("\t\tSyncing user: {0}; SyncMode is switching from SyncNow to EraseData", pelteriaUser.DBUserName));
                        syncMode = SyncMode.EraseDataOnHandheld;
                        if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                        {
                            syncSummary.SyncMode = SyncMode.EraseDataOnHandheld;
                            syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                            SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoUserSyncModeChanged, syncSummary);
                        }
                    }
                    else
                    {
                        if (syncLogger.IsUserGUIDExist(pelteriaUser.id, pelteriaDBSettings.CurrentDatabase, pelteriaUser.PELTERIAUserName) == -1)
                        {
                            log.Info(String.Format("\t\tSyncing user: {0}; SyncMode is switching from SyncNow to SendAllData. This is first syncing for this user.", pelteriaUser.PELTERIAUserName));
                            syncMode = SyncMode.SendAllData;
                            if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                            {
                                syncSummary.SyncMode = SyncMode.SendAllData;
                                syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                                syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                                SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoUserSyncModeChanged, syncSummary);
                            }
                        }
                    }
                }
                log.Info(String.Format("\t\tSyncing user: {0}; SyncMode is: {1}", pelteriaUser.DBUserName, syncMode));

                #endregion
                // Container for this user's serialized chunks. It is stored in UserSyncChunksTable
                // under the user name before sending.
                DTOUserSyncChunk userSyncChunk = new DTOUserSyncChunk(pelteriaUser);

                #region Sync mode Erase Data On Handheld
                // Erase pass: receive what the server holds, apply it locally, clear the user's
                // sync log entries, then send a flush request with no contacts and wait for the
                // chunk table to empty. The user's UI request is cleared and SyncON is set to
                // false, so later timer runs skip this user until it is switched on again.
                if (syncMode == SyncMode.EraseDataOnHandheld)
                {
                    log.Info("\t\tReceive updates from mWare");
                    // A null payload makes ReceiveUserData build the default request with an empty
                    // acknowledgement list.
                    pelteriaReceivedXmlData = ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, null);

                    if (pelteriaReceivedXmlData != null)
                    {
                        pelteriaReceivedDataHolder = dataProcessor.DeserializeUserData(pelteriaReceivedXmlData);
                        dataProcessor.MoveReceivedDataToLog();

                        // The received-time stamp moves only when contacts actually arrived.
                        if (pelteriaReceivedDataHolder.contacts.Length != 0)
                            pelteriaUser.LastTimeDataReceived = DateTime.Now;
                    }
                    else
                    {
                        log.Debug("PELTERIASyncmanager, ReceiveUserData: No updates received from MWare");
                    }
                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        if (pelteriaReceivedDataHolder != null)
                        {
                            syncSummary.ContactReceivedCount = pelteriaReceivedDataHolder.GetContactsCount();
                            syncSummary.ActivityReceivedCount = pelteriaReceivedDataHolder.GetActivitiesCount();
                            syncSummary.NoteHistoryReceivedCount = pelteriaReceivedDataHolder.GetNHistoriesCount();
                            syncSummary.OpportunityReceivedCount = pelteriaReceivedDataHolder.GetOpportunitiesCount();
                            syncSummary.SecondaryContactReceivedCount = pelteriaReceivedDataHolder.GetSecondaryContactsCount();
                        }
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        syncSummary.LastTimeDataReceived = pelteriaUser.LastTimeDataReceived;
                        // The sent counters are zeroed because an erase sends no contact data.
                        pelteriaUser.ContactsSent = 0;
                        pelteriaUser.ActivitiesSent = 0;
                        pelteriaUser.NHSent = 0;
                        pelteriaUser.OpportunitiesSent = 0;
                        if (!syncMode.Equals(SyncMode.ReviewData))
                            SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoDataReceived, syncSummary);

                    }

                    #region Apply Updates
                    log.Info("\t\tApplyUpdates from mWare");
                    // pelteriaDataHolder is still null in this branch, so ApplyUpdatesFromMWare is
                    // given no local holder.
                    dataProcessor.ApplyUpdatesFromMWare(isSecondaryContactsEnabled, pelteriaDBSettings, pelteriaUser, pelteriaDataHolder, pelteriaReceivedDataHolder, dbGateway);

                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        if (!syncMode.Equals(SyncMode.ReviewData))
                            SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoUploadCompleted, syncSummary);
                    }
                    #endregion

                    // The erase clears the user's sync log entries, with false as the third
                    // argument, before the flush request is sent.
                    dataProcessor.ClearSyncLoggerForUser(pelteriaDBSettings.CurrentDatabase, pelteriaUser, false, isSecondaryContactsEnabled);

                    #region Send updates to MWare
                    log.Info("\t\tPrepare xml data for sending");
                    // Flag for erase data on handheld

                    if (pelteriaDataHolder != null)
                    {
                        pelteriaUserXmlData = dataProcessor.SerializeUserData(pelteriaDataHolder, syncMode, configMgr.PluginMode, pelteriaDBSettings.SyncConfig, pelteriaUser, configMgr.AppSettings.PELTERIAServer, "true", "false");
                    }
                    else
                    {
                        // The request is built by hand: flush is true, the contact array is empty
                        // and both resend flags are false. It is serialized with Json.NET,
                        // omitting nulls and HTML-escaping strings, and addressed to the update
                        // endpoint with a PLUGIN connection type.
                        pelteriaUserXmlData = new PELTERIAUserXmlData();
                        pelteriaUserXmlData.UserName = pelteriaUser.PELTERIAUserName;
                        pelteriaUserXmlData.UserPassword = pelteriaUser.PELTERIAPassword.getDecryptedText();
                        pelteriaUserXmlData.URL = configMgr.AppSettings.PELTERIAServer + "/api/v2/sync/update?connectionType=PLUGIN";
                        JsonSerializerSettings jsSettings = new JsonSerializerSettings();
                        jsSettings.NullValueHandling = NullValueHandling.Ignore;
                        jsSettings.StringEscapeHandling = StringEscapeHandling.EscapeHtml;
                        PELTERIADataHolder sendDataHolder = new PELTERIADataHolder();
                        sendDataHolder.flush = true;
                        sendDataHolder.flushActivities = false;
                        sendDataHolder.contactCount = 0;
                        sendDataHolder.accountTypeName = pelteriaUser.AccountTypeName;
                        sendDataHolder.contacts = new PELTERIAContact[0];
                        sendDataHolder.databaseName = "";
                        sendDataHolder.desktopOs = SyncConfig.GetOSName();
                        sendDataHolder.deviceType = "MWare";
                        sendDataHolder.pluginName = "MUP";
                        sendDataHolder.pluginVersion = SyncConfig.GetPluginVersion();
                        sendDataHolder.securityPurchased = pelteriaUser.SecurityPurchased;
                        sendDataHolder.setForSendAllActivities = false;
                        sendDataHolder.setForSendAllData = false;
                        sendDataHolder.syncRemaining = new PELTERIASyncRemaining();
                        string jsonString = JsonConvert.SerializeObject(sendDataHolder, Newtonsoft.Json.Formatting.Indented, jsSettings);
                        pelteriaUserXmlData.UserXmlData = jsonString;
                    }
                    pelteriaUserXmlData.DBUserName = pelteriaUser.DBUserName;
                    pelteriaUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    userSyncChunk.UserXmlDataList.Add(pelteriaUserXmlData);
                    // The chunk is registered before sending, so waitForSendingAllUserData has an
                    // entry to wait on. Hashtable.Add requires the user name to be absent, which
                    // the fresh table for each user provides.
                    UserSyncChunksTable.Add(pelteriaUser.PELTERIAUserName, userSyncChunk);

                    // MUP reports on the status channel and SUP on the EraseAllData action.
                    // Reviews never reach this branch, so the ReviewData checks always pass.
                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        if (!syncMode.Equals(SyncMode.ReviewData))
                            SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoDataEraseRequestSending, syncSummary);
                    }
                    else
                    {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        if (!syncMode.Equals(SyncMode.ReviewData))
                            SendMessageToUI("EraseAllData", ProcessingType.SyncStatusInfoDataEraseRequestSending, syncSummary);
                    }
                    log.Info("\t\tSending xml data");                    
                    SendUserData(pelteriaUserXmlData);
                    waitForSendingAllUserData(syncMode);
                    dataProcessor.MoveSentDataToLog();
                    #endregion

                    // The erase request is consumed here, so the next SyncNow does not repeat it.
                    pelteriaUser.SyncModeUIRequest = SyncModeUIRequest.None;
                    pelteriaUser.SyncON = false;
                    SetSyncStatus(pelteriaDBSettings.CurrentDatabase, pelteriaUser.id, pelteriaReceivedDataHolder, pelteriaDataHolder, pelteriaUser.PELTERIAUserName);
                    return;
                }
                #endregion
                #region SyncMode review data
                // Review pass: data is always built as SendAllData, so counts and sizes describe
                // the full scope a resend would cover. Reaching the contact limit throws
                // MaxContactsLimitExceededException. Otherwise the figures go to the UI in a
                // ReviewData message and the pass returns without contacting the server.
                if (syncMode == SyncMode.ReviewData)
                {
                    SyncMode userSyncMode = SyncMode.SendAllData;
                    log.Info("\t\tRetrieve user data");
                    
                    ArrayList alDataHolder = dataProcessor.CreateUserSyncData(userSyncMode, pelteriaDBSettings, pelteriaUser, configMgr, dbGateway);
                    pelteriaDataHolder = (PELTERIADataHolder)alDataHolder[0];
                    dataProcessor.SetUpdateTypeForEntities(userSyncMode, pelteriaDataHolder, pelteriaUser.id, pelteriaDBSettings.CurrentDatabase, false, pelteriaUser.SyncClearedActivities, pelteriaUser.PELTERIAUserName);
                    syncSummary.ContactCount = pelteriaDataHolder.GetContactsCount();
                    syncSummary.ActivityCount = pelteriaDataHolder.GetActivitiesCount();
                    syncSummary.NoteHistoryCount = pelteriaDataHolder.GetNHistoriesCount();
                    syncSummary.OpportunityCount = pelteriaDataHolder.GetOpportunitiesCount();
                    syncSummary.SecondaryContactCount = pelteriaDataHolder.GetSecondaryContactsCount(); 
                    syncSummary.ContactSize = pelteriaDataHolder.GetContactsSize();
                    syncSummary.ActivitySize = pelteriaDataHolder.GetActivitiesSize();
                    syncSummary.NoteHistorySize = pelteriaDataHolder.GetNHistoriesSize();
                    syncSummary.OpportunitySize = pelteriaDataHolder.GetOpportunitiesSize();
                    syncSummary.SecondaryContactSize = pelteriaDataHolder.GetSecondaryContactsSize();
                    log.Info(String.Format("\t\t/Retrieve user data - contacts:{0}; activities:{1}, notes:{2}, opportunities:{3}, sec.Contacts: {4}", syncSummary.ContactCount, syncSummary.ActivityCount, syncSummary.NoteHistoryCount, syncSummary.OpportunityCount,syncSummary.SecondaryContactCount));

                    if (areMaximLimitsExceeded(pelteriaDataHolder, pelteriaUser))
                        throw new MaxContactsLimitExceededException("Max contacts limit exceeded", pelteriaUser.DBUserName, pelteriaDBSettings.CurrentDatabase, pelteriaDataHolder.GetContactsCount(), GetMaxContactsNo(pelteriaUser.AccountTypeName, pelteriaUser.PELTERIAPlusType));
                    //Review Data
                    SendMessageToUI("ReviewData", ProcessingType.SyncStatusInfoDataPreparingToSend, syncSummary);

                    return;
                }
                #endregion

                #region SyncMode  Send All Activities, Send All Data or Sync Now
                // Receive stage. The first request carries no acknowledgement; null makes
                // ReceiveUserData build the default empty one.
                log.Info("\t\tRetrieve updates from mWare");
                PELTERIAUserXmlData dataToSend = null;
                pelteriaReceivedXmlData = ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, dataToSend); //No report progress here 
                // Retries while nothing was received and the data sender's recorded error is
                // either absent or outside the listed categories: ServerError, Timeout,
                // HttpConnectionSyncFail, UnknownError, SubscriptionExpiration, UserAuthentication
                // and WebOrderServiceAccessDenied. Each retry sends an acknowledgement built from
                // pelteriaReceivedDataHolder, which is still null here, and deletes the saved
                // acknowledgement log. There is no delay between attempts.
                while (pelteriaReceivedXmlData == null && (PELTERIADataSender.httpConnectionError == null || !(PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.ServerError) || PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.Timeout) || PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.HttpConnectionSyncFail) || PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.UnknownError) || PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.SubscriptionExpiration) || PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.UserAuthentication) || PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.WebOrderServiceAccessDenied))))
                {
                    log.Debug("No updates received from m-ware - return xml data is null. Trying again...");
                    dataToSend = dataProcessor.SerializeAcknowledgeUserData(pelteriaReceivedDataHolder, pelteriaUser, configMgr.AppSettings.PELTERIAServer);
                    log.Debug("Acknowledge data serialized before retrying...");
                    dataProcessor.DeleteAcknowledgeDataToLog();
                    pelteriaReceivedXmlData = ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, dataToSend); //No report progress here 
                    log.Debug("Acknowledge file sent with retrying...");
                }
                // Collection stage. Each response is deserialized and kept for merging unless it
                // deserialized to a holder with zero contacts. Its account type, security flag and
                // resend flags are remembered for the merge. After the acknowledgement request,
                // pelteriaReceivedXmlData holds the server's reply to it, and that reply decides
                // the branch taken below.
                bool canRetry = true;
                ArrayList alhhcreceiveddataholdlist = new ArrayList();
                MelneBex.PELTERIA.Shared.AccountTypeName act = MelneBex.PELTERIA.Shared.AccountTypeName.Entry;
                bool secPur = false;
                bool setAllData = false;
                bool setAllActvities = false;
                while (pelteriaReceivedXmlData != null && canRetry)
                {
                    #region Received xml data not equal to null

                    PELTERIADataHolder pelteriaRecivedDhtmp = dataProcessor.DeserializeUserData(pelteriaReceivedXmlData);
                    if (pelteriaRecivedDhtmp != null && pelteriaRecivedDhtmp.GetContactsCount() == 0)
                    {
                        canRetry = false;
                    }
                    else
                    {
                        canRetry = true;
                        alhhcreceiveddataholdlist.Add(pelteriaRecivedDhtmp);

                    }

                    canRetry = false;  // since this loop is only for getting data, can retry never becomes true
                    // The acknowledgement for the deserialized chunk is moved to the log when the
                    // chunk carried contacts and deleted otherwise. The request that sends it also
                    // fetches the next reply.
                    dataToSend = dataProcessor.SerializeAcknowledgeUserData(pelteriaRecivedDhtmp, pelteriaUser, configMgr.AppSettings.PELTERIAServer);

                    if (pelteriaRecivedDhtmp != null)
                    {
                        if (pelteriaRecivedDhtmp.contacts.Length != 0)
                            dataProcessor.MoveAcknowledgeDataToLog();
                        else
                            dataProcessor.DeleteAcknowledgeDataToLog();
                        pelteriaReceivedXmlData = ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, dataToSend);
                        dataToSend = dataProcessor.SerializeAcknowledgeUserData(pelteriaRecivedDhtmp, pelteriaUser, configMgr.AppSettings.PELTERIAServer);
                        log.Debug("Acknowledge data serialized...");

                        if (pelteriaRecivedDhtmp.contacts.Length != 0)
                            dataProcessor.MoveAcknowledgeDataToLog();
                        else
                            dataProcessor.DeleteAcknowledgeDataToLog();
                        dataProcessor.MoveReceivedDataToLog();
                        act = pelteriaRecivedDhtmp.accountTypeName;
                        secPur = pelteriaRecivedDhtmp.securityPurchased;
                        setAllData = pelteriaRecivedDhtmp.setForSendAllData;
                        setAllActvities = pelteriaRecivedDhtmp.setForSendAllActivities;
                        pelteriaRecivedDhtmp = null; // to save memory
                    }

                    #endregion
                }
                // The merged holder takes its flags from the last processed chunk. With no chunk
                // processed, they are Entry and false, and the contact list is empty.
                pelteriaReceivedDataHolder = MergeDataHolderChunks(alhhcreceiveddataholdlist, act, secPur, setAllData, setAllActvities);
                if (pelteriaReceivedXmlData != null)
                {
                    log.Debug("Updates received from m-ware - return xml data is not null.");
                    pelteriaUser.ContactsReceived = pelteriaReceivedDataHolder.GetContactsCount();
                    pelteriaUser.ActivitiesReceived = pelteriaReceivedDataHolder.GetActivitiesCount();
                    pelteriaUser.NHReceived = pelteriaReceivedDataHolder.GetNHistoriesCount();
                    pelteriaUser.OpportunitiesReceived = pelteriaReceivedDataHolder.GetOpportunitiesCount();
                    pelteriaUser.SecondaryContactsReceived = pelteriaReceivedDataHolder.GetSecondaryContactsCount();
                    
                    // A changed security flag from the server is adopted and marked for saving.
                    // Resend flags are adopted only when the server sets one the user did not
                    // have, which also switches the mode. Data is checked after activities, so a
                    // server setting both turns the mode into SendAllData.
                    if (!pelteriaUser.SecurityPurchased.Equals(pelteriaReceivedDataHolder.securityPurchased))
                    {
                        pelteriaUser.SecurityPurchased = pelteriaReceivedDataHolder.securityPurchased;
                        m_isSecurityPurchasedChanged = true;
                        
                    }

                    if (!pelteriaUser.IsSetForSendAllActivities.Equals(pelteriaReceivedDataHolder.setForSendAllActivities))
                    {
                        if (pelteriaReceivedDataHolder.setForSendAllActivities)
                        {
                            pelteriaUser.IsSetForSendAllActivities = pelteriaReceivedDataHolder.setForSendAllActivities;
                            m_isSetForSendAllActivitiesChanged = true;
                            syncMode = SyncMode.SendAllActivities;
                            log.Info("\tRequest has been sent from the device - switch to SendAllActivities mode");
                        }
                    }

                    if (!pelteriaUser.IsSetForSendAllData.Equals(pelteriaReceivedDataHolder.setForSendAllData))
                    {
                        if (pelteriaReceivedDataHolder.setForSendAllData)
                        {
                            pelteriaUser.IsSetForSendAllData = pelteriaReceivedDataHolder.setForSendAllData;
                            m_isSetForSendAllDataChanged = true;
                            syncMode = SyncMode.SendAllData;
                            log.Info("\tRequest has been sent from the device - switch to SendAllData mode");
                        }
                    }

                    if (pelteriaUser.ContactsReceived != 0)
                        pelteriaUser.LastTimeDataReceived = DateTime.Now;
                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.ContactReceivedCount = pelteriaUser.ContactsReceived;
                        syncSummary.ActivityReceivedCount = pelteriaUser.ActivitiesReceived;
                        syncSummary.NoteHistoryReceivedCount = pelteriaUser.NHReceived;
                        syncSummary.SecondaryContactReceivedCount = pelteriaUser.SecondaryContactsReceived;
                        syncSummary.OpportunityReceivedCount = pelteriaUser.OpportunitiesReceived;
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        syncSummary.LastTimeDataReceived = pelteriaUser.LastTimeDataReceived;
                        SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoDataReceived, syncSummary);
                    }
                    if(isSecondaryContactsEnabled)
                        log.Info(String.Format("\t\t/Retrieve updates from mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Secondary contacts:{3};  Opportunities:{4}", pelteriaUser.ContactsReceived, pelteriaUser.ActivitiesReceived, pelteriaUser.NHReceived, pelteriaUser.SecondaryContactsReceived, pelteriaUser.OpportunitiesReceived));
                    else
                        log.Info(String.Format("\t\t/Retrieve updates from mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}", pelteriaUser.ContactsReceived, pelteriaUser.ActivitiesReceived, pelteriaUser.NHReceived, pelteriaUser.OpportunitiesReceived));


                    dataProcessor.MoveReceivedDataToLog();

                    // When the original request was SendAllData and contacts were received, the UI
                    // is told that data is being prepared.
                    if (pelteriaReceivedDataHolder.contacts.Length != 0)
                    {
                        log.Debug("ReceivedDataHolder contactList count: " + pelteriaReceivedDataHolder.contacts.Length.ToString());
                        if (initialSyncMode == SyncMode.SendAllData)
                            SendMessageToUI("SendAllData", ProcessingType.SyncStatusInfoDataPreparingToSend, null);
                    }

                    // The merged data is acknowledged once more with the same rule: the
                    // acknowledgement log is kept when contacts arrived and deleted otherwise.
                    dataToSend = dataProcessor.SerializeAcknowledgeUserData(pelteriaReceivedDataHolder, pelteriaUser, configMgr.AppSettings.PELTERIAServer);
                    log.Debug("Acknowledge data serialized...");

                    if (pelteriaReceivedDataHolder.contacts.Length != 0)
                        dataProcessor.MoveAcknowledgeDataToLog();
                    else
                        dataProcessor.DeleteAcknowledgeDataToLog();
                    pelteriaReceivedXmlData = ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, dataToSend);
                    log.Debug("Acknowledge file sent...");

                    #region No updates received from m-ware - return xml data is null
                }
                else
                {
                    // No reply to the acknowledgement is treated as a communication error.
                    // Received counters are zeroed and MUP reports zero counts, but the pass
                    // continues with account status and sending.
                    log.Debug("PELTERIASyncmanager, ReceiveUserData: No updates received from MWare - comm. error.");
                    log.Info(String.Format("\t\t/Retrieve updates from mWare - No updates received from MWare - comm. error."));
                    pelteriaUser.ContactsReceived = 0;
                    pelteriaUser.ActivitiesReceived = 0;
                    pelteriaUser.NHReceived = 0;
                    pelteriaUser.OpportunitiesReceived = 0;
                    pelteriaUser.SecondaryContactsReceived = 0;
                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.ContactReceivedCount = 0;
                        syncSummary.ActivityReceivedCount = 0;
                        syncSummary.NoteHistoryReceivedCount = 0;
                        syncSummary.OpportunityReceivedCount = 0;
                        syncSummary.SecondaryContactReceivedCount = 0;
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        syncSummary.LastTimeDataReceived = pelteriaUser.LastTimeDataReceived;
                        SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoDataReceived, syncSummary);
                    }
                }
                #endregion
                #endregion
                // The account status request refreshes the user's plus type, which raises the
                // contact limit in GetMaxContactsNo, and keeps it in m_pelteriaPlusType for the
                // configuration save. A null response leaves both unchanged.
                PELTERIAHttpManager httpMgr = new PELTERIAHttpManager();
                DTOAccountStatusResponse accStatusResponse = httpMgr.AccountStatusRequest(configMgr.AppSettings.PELTERIAServer, pelteriaUser.PELTERIAUserName, pelteriaUser.PELTERIAPassword.getDecryptedText());
                if (accStatusResponse != null)
                {
                    pelteriaUser.PELTERIAPlusType = accStatusResponse.PELTERIAPlusType;
                    m_pelteriaPlusType = accStatusResponse.PELTERIAPlusType;
                }

                #region SyncMode SendAllActivities, SendAllData or SyncNow

                // Configuration is sent for full and activities resends, and in SyncNow mode when
                // the SyncNow config made by CreateConfigData has an update type other than None.
                // That config must exist whenever this point is reached in SyncNow mode.
                if (pelteriaUser.IsSetForSendAllData || syncMode == SyncMode.SendAllData || syncMode == SyncMode.SendAllActivities ||
                   !dtoSyncConfigForSyncNow.updateType.Equals(ConfigUpdateType.None))
                {

                    #region Create DTOSyncConfig
                    // The SendAllData config is rebuilt by CreateConfigData1 because the mode or
                    // the user flag may have changed after CreateConfigData ran, for example
                    // through a server request. The mode it returns is not used.
                    if (pelteriaUser.IsSetForSendAllData || syncMode == SyncMode.SendAllData)
                    {
                        CreateConfigData1(syncMode, pelteriaDBSettings, pelteriaUser, (PELTERIAAppSettingsMUP)configMgr.AppSettings);
                        dtoSyncConfig = dtoSyncConfigForSendAllData;
                        log.Debug(String.Format("dtoSyncConfig is SendAllData. IsSetForSendAlldata: {0}, syncMode: {1}", pelteriaUser.IsSetForSendAllData, syncMode));
                    }
                    else if (pelteriaUser.IsSetForSendAllActivities || syncMode == SyncMode.SendAllActivities)
                    {
                        if (pelteriaUser.IsSetForSendAllData || syncMode == SyncMode.SendAllData)
                        {
                            dtoSyncConfig = dtoSyncConfigForSendAllData;
                            //since you are syncing SendAllData do a full sync
                            dtoSyncConfig.flush = true;
                            dtoSyncConfig.flushActivities = false;                           
                        }
                        else
                        {
                            // An activities resend uses the activities config with flushActivities
                            // set.
                            dtoSyncConfig = dtoSyncConfigForSendAllActivities;
                            dtoSyncConfig.flushActivities = true;
                        }

                        log.Debug(String.Format("dtoSyncConfig is SendAllActivities. syncMode: {0}", syncMode));
                    }
                    else
                    {
                        // A plain SyncNow with a changed configuration uses the SyncNow config.
                        dtoSyncConfig = dtoSyncConfigForSyncNow;
                        log.Debug(String.Format("dtoSyncConfig is SyncNow. IsSetForSendAlldata: {0}, syncMode: {1}", pelteriaUser.IsSetForSendAllData, syncMode));
                    }
                    log.Info(String.Format("\tPrepare Config data for sending - updateType:{0}", dtoSyncConfig.updateType));
                    // GetCurrentUserIDAndName returns the record id and fills the GUID through the
                    // ref argument. Together with the database name, both are written into the
                    // config before it is sent.
                    strActMyRecordID = dbGateway.GetCurrentUserIDAndName(ref strActUserGUID);
                    dtoSyncConfig.actUserId = strActUserGUID;
                    dtoSyncConfig.actMyRecordId = strActMyRecordID;
                    dtoSyncConfig.actDbFileName = pelteriaDBSettings.CurrentDatabase;

                    #region fieldInfo BBTime = eTime
                    // Each config field takes the ETime stored in the user's field list under the
                    // same dbName; config fields with no match keep their own value. The
                    // opportunity fields below follow the same rule.
                    if (dtoSyncConfig.fieldInfo != null)
                    {
                        PELTERIAFieldInfo userFieldInfo = null;
                        PELTERIAFieldInfo syncFieldInfo = null;

                        for (int j = 0; j < dtoSyncConfig.fieldInfo.Length; j++)
                        {
                            syncFieldInfo = dtoSyncConfig.fieldInfo[j];
                            for (int i = 0; i < pelteriaUser.FieldInfoList.Length; ++i)
                            {
                                userFieldInfo = pelteriaUser.FieldInfoList[i];
                                if (userFieldInfo.dbName == syncFieldInfo.dbName)
                                    syncFieldInfo.ETime = userFieldInfo.ETime;
                            }
                        }
                    }
                    #endregion
                    #region opportunityFieldInfo BBTime = eTime
                    PELTERIAOpportunityFieldInfo opportunityFieldInfo = null;
                    PELTERIAOpportunityFieldInfo syncOpportunityFieldInfo = null;
                    if (dtoSyncConfig.opportunityFieldInfo != null)
                    {
                        for (int j = 0; j < dtoSyncConfig.opportunityFieldInfo.Length; j++)
                        {
                            syncOpportunityFieldInfo = dtoSyncConfig.opportunityFieldInfo[j];
                            for (int i = 0; i < pelteriaUser.OpportunityFieldInfoList.Length; ++i)
                            {
                                opportunityFieldInfo = pelteriaUser.OpportunityFieldInfoList[i];
                                if (opportunityFieldInfo.dbName == syncOpportunityFieldInfo.dbName)
                                    syncOpportunityFieldInfo.ETime = opportunityFieldInfo.ETime;
                            }
                        }
                    }
                    #endregion
                    dtoSyncConfig.cultureInfoName = pelteriaDBSettings.CultureInfoName;
                    dtoSyncConfig.currencyIso = pelteriaDBSettings.CurrencyISO;

                    // The length in characters of the prepared payload's UserXmlData is checked
                    // against the configured limit. A payload that is too long throws
                    // ConfigDataMaxSizeExceededException, handled below: SUP rethrows, MUP records
                    // the error and continues.
                    pelteriaUserConfigXmlData = dataProcessor.PrepareConfigDataToSend(dtoSyncConfig);
                    if (ConfigDataValues.IsValidConfigDataSize(pelteriaUserConfigXmlData.UserXmlData.Length) == false)
                    {
                        string strMsg = ResourceMgr.getResourceString("msg.configdata.maxsize.exceeded");
                        throw new ConfigDataMaxSizeExceededException(strMsg, pelteriaUser.DBUserName, pelteriaDBSettings.CurrentDatabase);
                    }

                    pelteriaUserConfigXmlData.UserName = pelteriaUser.PELTERIAUserName;
                    pelteriaUserConfigXmlData.UserPassword = pelteriaUser.PELTERIAPassword.getDecryptedText();
                    pelteriaUserConfigXmlData.URL = configMgr.AppSettings.PELTERIAServer;
                    pelteriaUserConfigXmlData.DBUserName = pelteriaUser.DBUserName;
                    pelteriaUserConfigXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;

                    #endregion

                    #region Sending config data
                    // Only after the server accepts the configuration does the pass clear sync log
                    // entries for resends, copy the updated field lists back to the user, refresh
                    // activity types, priorities, processes and products from the database, and
                    // stamp the config times. A refused send returns at once, and the finally
                    // block still logs off and releases resources.
                    if (SendConfigurationData(pelteriaUserConfigXmlData))
                    {
                        ISyncFilter filter;
                        if (pelteriaUser.UseProfile == true)
                        {
                            // A profile ID that the database does not contain throws
                            // InvalidOperationException, which the generic catch below handles.
                            filter = pelteriaDBSettings.GetSyncProfileByID(pelteriaUser.SyncProfileID);
                            if (filter == null)
                                throw new InvalidOperationException(string.Format("Profile with ID:{0} is not found in Database:{1}!", pelteriaUser.SyncProfileID, pelteriaDBSettings.CurrentDatabase));
                            filter.IsBrowseUser = pelteriaUser.IsBrowseUser;
                        }
                        else
                        {
                            filter = pelteriaUser;
                        }

                        if (syncMode.Equals(SyncMode.SendAllData))
                            dataProcessor.ClearSyncLoggerForUser(pelteriaDBSettings.CurrentDatabase, pelteriaUser, true, isSecondaryContactsEnabled);

                        //bug #893 fix: Updates are not sent while doing "Send All Activities"
                        if (syncMode.Equals(SyncMode.SendAllActivities))
                            dataProcessor.ClearSyncLoggerForUserActivities(pelteriaDBSettings.CurrentDatabase, pelteriaUser, true, isSecondaryContactsEnabled);

                        #region Update fieldInfo ETime from new Sync Config
                        // The sync config's field lists are updated from the sent config through
                        // the chosen filter. The filter's lists are then copied onto the user.
                        pelteriaDBSettings.SyncConfig.updateFieldInfoList(dtoSyncConfig, filter);
                        #endregion

                        #region Update opportunityFieldInfo ETime from new Sync Config
                        pelteriaDBSettings.SyncConfig.updateOpportunityFieldInfoList(dtoSyncConfig, filter);
                        #endregion

                        pelteriaUser.FieldInfoList = filter.FieldInfoList;
                        pelteriaUser.OpportunityFieldInfoList = filter.OpportunityFieldInfoList;
                        #region Update ActivityTypeList and Processes list
                        pelteriaDBSettings.ActivityTypeList = dbGateway.GetPELTERIAActivityTypeList();
                        pelteriaDBSettings.Priorities = dbGateway.GetPELTERIAPriorities();
                        pelteriaDBSettings.ProcessList = dbGateway.GetPELTERIAProcessList();
                        // Products are fetched only when the user syncs both opportunities and
                        // products; otherwise an empty list is stored.
                        if (pelteriaUser.SyncOpportunities && pelteriaUser.SyncProducts)
                            pelteriaDBSettings.Products = dbGateway.GetPELTERIAProducts();
                        else
                            pelteriaDBSettings.Products = new PELTERIAProduct[0];
                        #endregion

                        pelteriaDBSettings.SyncConfig.LastTimeConfigSync = DateTime.Now;
                        pelteriaDBSettings.SyncConfig.LastTimeConfigSaved = DateTime.Now;
                        pelteriaUser.LastTimeConfigSaved = DateTime.Now;
                        pelteriaUser.LastTimeConfigSync = DateTime.Now;
                        dataProcessor.MoveConfigDataToLog();

                        if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                        {
                            syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                            syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                            SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoConfigDataSendingFinished, syncSummary);
                        }

                        log.Info(String.Format("\t/Prepare Config data for sending - Config data sent"));
                    }

                    else
                    {
                        log.Info(String.Format("\t/Prepare Config data for sending - Config data not sent"));
                        return; // Configure data sending exception occur - Cant Contiue sending data
                    }

                    #endregion

                }
                #endregion

                #region Retrieve pelteriaDataHolder
                log.Info("\t\tRetrieve user data");
                // CreateUserSyncData returns a list whose element 0 is the data holder and whose
                // element 1 is the DTOFilter that UpdateSyncLogger and DetectDeletedEntities use
                // below.
                ArrayList alSyncData = dataProcessor.CreateUserSyncData(syncMode, pelteriaDBSettings, pelteriaUser, configMgr, dbGateway);
                pelteriaDataHolder = (PELTERIADataHolder)alSyncData[0];
                dataProcessor.SetUpdateTypeForEntities(syncMode, pelteriaDataHolder, pelteriaUser.id, pelteriaDBSettings.CurrentDatabase, true, pelteriaUser.SyncClearedActivities, pelteriaUser.PELTERIAUserName);
                if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                {
                    syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                    SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoDataPreparingToSend, syncSummary);
                }

                // The limit check uses >=. With no plus type the limit is 15000, so exactly 15000
                // contacts already throws.
                if (areMaximLimitsExceeded(pelteriaDataHolder, pelteriaUser))
                    throw new MaxContactsLimitExceededException("Max contacts limit exceeded", pelteriaUser.DBUserName, pelteriaDBSettings.CurrentDatabase, pelteriaDataHolder.GetContactsCount(), GetMaxContactsNo(pelteriaUser.AccountTypeName, pelteriaUser.PELTERIAPlusType));
                #endregion

                #region  Send All Data
                // Full resend: the sync log is filled with the data about to be sent, status is
                // stored, server updates are applied, and update types are recomputed.
                // resetBBIDForSendAllData then clears the BBID value on the received contacts. The
                // sent counters cover every entity type.
                if (syncMode == SyncMode.SendAllData)
                {
                    log.Debug("Populate sync logger");
                    dataProcessor.PopulateSyncLogger(pelteriaDBSettings.CurrentDatabase, pelteriaUser.id, pelteriaDataHolder, pelteriaUser.PELTERIAUserName);

                    log.Debug("SetSyncStatus");
                    SetSyncStatus(pelteriaDBSettings.CurrentDatabase, pelteriaUser.id, pelteriaReceivedDataHolder, pelteriaDataHolder, pelteriaUser.PELTERIAUserName);

                    #region Apply updates
                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoDataDownloadCompleted, syncSummary);
                    }
                    log.Debug("ApplyUpdatesFromMWare");
                    dataProcessor.ApplyUpdatesFromMWare(isSecondaryContactsEnabled, pelteriaDBSettings, pelteriaUser, pelteriaDataHolder, pelteriaReceivedDataHolder, dbGateway);
                    log.Debug("SetUpdateTypeForEntities");     
                    dataProcessor.SetUpdateTypeForEntities(syncMode, pelteriaDataHolder, pelteriaUser.id, pelteriaDBSettings.CurrentDatabase, true, pelteriaUser.SyncClearedActivities, pelteriaUser.PELTERIAUserName);

                    if (syncMode == SyncMode.SendAllData)
                    {
                        if (pelteriaReceivedDataHolder == null)
                            log.Debug("pelteriaReceivedDataHolder is null");
                        resetBBIDForSendAllData(pelteriaReceivedDataHolder);
                    }
                    log.Debug("Data count");
                    pelteriaUser.ContactsSent = pelteriaDataHolder.GetContactsCount();
                    pelteriaUser.ActivitiesSent = pelteriaDataHolder.GetActivitiesCount();
                    pelteriaUser.NHSent = pelteriaDataHolder.GetNHistoriesCount();
                    pelteriaUser.OpportunitiesSent = pelteriaDataHolder.GetOpportunitiesCount();
                    pelteriaUser.SecondaryContactsSent = pelteriaDataHolder.GetSecondaryContactsCount();
                    #region Update sync logger
                    // Received contacts are written to the sync log only when some arrived;
                    // ignored entities are then removed from the received holder.
                    if (pelteriaReceivedDataHolder != null && pelteriaReceivedDataHolder.GetContactsCount() > 0)//updates from m-ware added to ACT
                    {
                        log.Debug("\tUpdate SyncLogger tables");
                        dataProcessor.UpdateSyncLogger(pelteriaDBSettings, pelteriaUser, pelteriaReceivedDataHolder, dbGateway, (DTOFilter)alSyncData[1], syncLogger, true);
                        log.Debug("\tClearIgnoredEntities");
                        dataProcessor.ClearIgnoredEntities(pelteriaReceivedDataHolder);
                    }
                    #endregion
                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoUploadCompleted, syncSummary);
                    }
                    #endregion
                }
                #endregion

                #region SyncMode  Send All Activities
                // An activities resend repeats the full-resend steps but fills the sync log for
                // activities only. The sent counters for notes, histories, opportunities and
                // secondary contacts are forced to 0.
                if (syncMode == SyncMode.SendAllActivities)
                {
                    log.Debug("Populate sync logger");
                    dataProcessor.PopulateSyncLoggerForActivities(pelteriaDBSettings.CurrentDatabase, pelteriaUser.id, pelteriaDataHolder, pelteriaUser.PELTERIAUserName);

                    log.Debug("SetSyncStatus");
                    SetSyncStatus(pelteriaDBSettings.CurrentDatabase, pelteriaUser.id, pelteriaReceivedDataHolder, pelteriaDataHolder, pelteriaUser.PELTERIAUserName);

                    #region Apply updates
                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoDataDownloadCompleted, syncSummary);
                    }
                    log.Debug("ApplyUpdatesFromMWare");
                    dataProcessor.ApplyUpdatesFromMWare(isSecondaryContactsEnabled ,pelteriaDBSettings, pelteriaUser, pelteriaDataHolder, pelteriaReceivedDataHolder, dbGateway);
                    log.Debug("SetUpdateTypeForEntities");
                    dataProcessor.SetUpdateTypeForEntities(syncMode, pelteriaDataHolder, pelteriaUser.id, pelteriaDBSettings.CurrentDatabase, true, pelteriaUser.SyncClearedActivities, pelteriaUser.PELTERIAUserName);

                    if (syncMode == SyncMode.SendAllData)
                    {
                        if (pelteriaReceivedDataHolder == null)
                            log.Debug("pelteriaReceivedDataHolder is null");
                        resetBBIDForSendAllData(pelteriaReceivedDataHolder);
                    }
                    log.Debug("Data count");
                    pelteriaUser.ContactsSent = pelteriaDataHolder.GetContactsCount();
                    pelteriaUser.ActivitiesSent = pelteriaDataHolder.GetActivitiesCount();
                    pelteriaUser.NHSent = 0;
                    pelteriaUser.OpportunitiesSent = 0;
                    pelteriaUser.SecondaryContactsSent = 0;
                    #region Update sync logger
                    if (pelteriaReceivedDataHolder != null && pelteriaReceivedDataHolder.GetContactsCount() > 0)//updates from m-ware added to ACT
                    {
                        log.Debug("\tUpdate SyncLogger tables");
                        dataProcessor.UpdateSyncLogger(pelteriaDBSettings, pelteriaUser, pelteriaReceivedDataHolder, dbGateway, (DTOFilter)alSyncData[1], syncLogger, true);
                        log.Debug("\tClearIgnoredEntities");
                        dataProcessor.ClearIgnoredEntities(pelteriaReceivedDataHolder);
                    }
                    #endregion

                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoUploadCompleted, syncSummary);
                    }
                    #endregion
                }
                #endregion

                #region Sync Now
                // Incremental sync. Server updates are applied first. The sync log is then updated
                // from the local holder with false as the last argument, deletions are detected,
                // ignored entities are removed, and status is recorded.
                if (syncMode == SyncMode.SyncNow)
                {
                    #region Apply Updates
                    log.Info("\t\tApply updates to ACT");
                    try
                    {
                        // Adding the secondary contact columns is best effort: any failure is
                        // ignored and the pass goes on.
                        syncLogger.InserSecondaryContactsColumnsIfNotExist();
                    }
                    catch (Exception) { }

                    dataProcessor.ApplyUpdatesFromMWare(isSecondaryContactsEnabled, pelteriaDBSettings, pelteriaUser, pelteriaDataHolder, pelteriaReceivedDataHolder, dbGateway);

                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoUploadCompleted, syncSummary);
                    }
                    #endregion

                    log.Debug("\tUpdateSyncLoggerTables");
                    dataProcessor.UpdateSyncLogger(pelteriaDBSettings, pelteriaUser, pelteriaDataHolder, dbGateway, (DTOFilter)alSyncData[1], syncLogger, false);

                    log.Debug("\tDetectDeletedEntities");
                    dataProcessor.DetectDeletedEntities(pelteriaUser, pelteriaDataHolder, pelteriaDBSettings, dbGateway, (DTOFilter)alSyncData[1]);
                    log.Debug("\tClearIgnored Entities");
                    dataProcessor.ClearIgnoredEntities(pelteriaDataHolder);
                    SetSyncStatus(pelteriaDBSettings.CurrentDatabase, pelteriaUser.id, pelteriaReceivedDataHolder, pelteriaDataHolder, pelteriaUser.PELTERIAUserName);
                    if (syncMode == SyncMode.SyncNow)
                    {
                        if (initialSyncMode == SyncMode.SendAllData)
                            SendMessageToUI("SendAllData", ProcessingType.SyncStatusInfoDataDownloadCompleted, null);
                    }

                    if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP))
                    {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoDataDownloadCompleted, syncSummary);
                    }

                    pelteriaUser.ContactsSent = pelteriaDataHolder.GetContactsCount();
                    pelteriaUser.ActivitiesSent = pelteriaDataHolder.GetActivitiesCount();
                    pelteriaUser.NHSent = pelteriaDataHolder.GetNHistoriesCount();
                    pelteriaUser.OpportunitiesSent = pelteriaDataHolder.GetOpportunitiesCount();
                    pelteriaUser.SecondaryContactsSent = pelteriaDataHolder.GetSecondaryContactsCount();
                    // With no local contacts to send, the UI gets a no-updates notice; MUP also
                    // gets zero counts and a user-finished notice. If no configuration was sent
                    // either, the change markers are cleared and the pass ends without sending. If
                    // configuration was sent, an empty data chunk is still sent below.
                    if (pelteriaDataHolder.contacts.Length == 0)
                    {
                        SendMessageToUI("SyncNow", ProcessingType.SyncStatusInfoNoUpdates, null);
                        if (configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP)) //no updates message needs to be send only for mup UI
                        {
                            syncSummary.ContactCount = 0;
                            syncSummary.ActivityCount = 0;
                            syncSummary.NoteHistoryCount = 0;
                            syncSummary.OpportunityCount = 0;
                            syncSummary.SecondaryContactCount = 0;
                            syncSummary.SyncMode = syncMode;
                            syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                            syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                            syncSummary.LastTimeSync = DateTime.Now;
                            syncSummary.LastTimeDataReceived = pelteriaUser.LastTimeDataReceived;
                            SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoNoUpdates, syncSummary); 
                            //also let the UI know that sync was successful
                            SendMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoSyncingOfUserFinished, syncSummary);
                        }
                        if(isSecondaryContactsEnabled)
                            log.Info(String.Format("\t\tSend user data to mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}; Secondary contacts: {4}", pelteriaUser.ContactsSent, pelteriaUser.ActivitiesSent, pelteriaUser.NHSent, pelteriaUser.OpportunitiesSent, pelteriaUser.SecondaryContactsSent));
                        else
                            log.Info(String.Format("\t\tSend user data to mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}", pelteriaUser.ContactsSent, pelteriaUser.ActivitiesSent, pelteriaUser.NHSent, pelteriaUser.OpportunitiesSent));
                        if (pelteriaUserConfigXmlData == null)
                        {
                            pelteriaUser.IsSyncingScopeChanged = false;
                            pelteriaUser.IsOneWaySyncChanged = false;
                            pelteriaUser.IsAllowExportChanged = false;
                            pelteriaUser.IsAllowImportChanged = false;
                            pelteriaUser.IsAllowCalendarExportChanged = false;
                            pelteriaUser.IsAllowCalendarImportChanged = false;
                            pelteriaUser.IsAllowSendAllDataChanged = false;
                            pelteriaUser.IsSyncProductsChanged = false;
                            ((PELTERIAAppSettingsMUP)configMgr.AppSettings).IsAdminSecurityChanged = false;
                            return;
                        }
                    }
                }
                #endregion

                #region Split xml data into chunks
                // Chunks are serialized in order. Only the first carries the resend flags as
                // "true", and each serialized chunk is moved to the sent log right away.
                log.Debug("\tSplit xml data into chunks");

                PELTERIADataHolder[] alPELTERIADataHolders = SplitDataHolderInChunks(pelteriaDataHolder);

                for (int i = 0; i < alPELTERIADataHolders.Length; i++)
                {
                    string flagSendAllData;
                    string flagSendAllActivities;

                    if (syncMode == SyncMode.SendAllData && i == 0)
                        flagSendAllData = "true"; // see web service part why we are doing this thing
                    else
                        flagSendAllData = "false";

                    if (syncMode == SyncMode.SendAllActivities && i == 0)
                        flagSendAllActivities = "true"; // see web service part why we are doing this thing
                    else
                        flagSendAllActivities = "false";
                    
                    // The database user and database name are stamped on each payload after
                    // serialization.
                    pelteriaUserXmlData = dataProcessor.SerializeUserData(alPELTERIADataHolders[i], syncMode, configMgr.PluginMode, pelteriaDBSettings.SyncConfig, pelteriaUser, configMgr.AppSettings.PELTERIAServer, flagSendAllData, flagSendAllActivities);
                    pelteriaUserXmlData.DBUserName = pelteriaUser.DBUserName;
                    pelteriaUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    userSyncChunk.UserXmlDataList.Add(pelteriaUserXmlData);
                    dataProcessor.MoveSentDataToLog();
                }
                // The whole chunk list travels in the table under the user name, while
                // SendUserData below receives only the last serialized chunk.
                UserSyncChunksTable.Add(pelteriaUser.PELTERIAUserName, userSyncChunk);
                #endregion

                #region Send xml data
                log.Debug("\tSendUserData");

                // The send is queued without waiting. Review passes never reach this point, so the
                // wait below always applies.
                SendUserData(pelteriaUserXmlData);
                if(isSecondaryContactsEnabled)
                    log.Info(String.Format("\t\tSend user data to mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}; SecondaryContacts:{4}", pelteriaUser.ContactsSent, pelteriaUser.ActivitiesSent, pelteriaUser.NHSent, pelteriaUser.OpportunitiesSent, pelteriaUser.SecondaryContactsSent));
                else
                    log.Info(String.Format("\t\tSend user data to mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}", pelteriaUser.ContactsSent, pelteriaUser.ActivitiesSent, pelteriaUser.NHSent, pelteriaUser.OpportunitiesSent));

                if (!syncMode.Equals(SyncMode.ReviewData))
                {
                    // A completed SendAllData marks the user's configuration as sent, so the next
                    // SyncNow is not forced back to SendAllData. The pass then blocks until the
                    // chunk table is empty.
                    if (syncMode == SyncMode.SendAllData)
                        pelteriaUser.IsConfigSent = true;
                    waitForSendingAllUserData(syncMode);
                }

                // Change markers are cleared after the send, so the next pass does not report the
                // same configuration changes.
                pelteriaUser.IsSyncingScopeChanged = false;
                pelteriaUser.IsAllowExportChanged = false;
                pelteriaUser.IsAllowImportChanged = false;
                pelteriaUser.IsAllowCalendarExportChanged = false;
                pelteriaUser.IsAllowCalendarImportChanged = false;
                pelteriaUser.IsOneWaySyncChanged = false;
                pelteriaUser.IsAllowSendAllDataChanged = false;
                pelteriaUser.IsSyncProductsChanged = false;
                ((PELTERIAAppSettingsMUP)configMgr.AppSettings).IsAdminSecurityChanged = false;
                #endregion

            }

            #region Catch exceptions
            catch (SyncingCancelException sce)
            {
                // Cancel inside a user pass. Whatever local data was built, or an empty holder, is
                // serialized and sent so the server gets a payload for the interrupted pass. The
                // exception then propagates to StartDatabaseSync's cancel handler.
                if (pelteriaDataHolder == null)
                {

                    pelteriaDataHolder = new PELTERIADataHolder();
                }


                PELTERIADataHolder[] alPELTERIADataHolders = SplitDataHolderInChunks(pelteriaDataHolder);

                DTOUserSyncChunk userSyncChunk = new DTOUserSyncChunk(pelteriaUser);

                for (int i = 0; i < alPELTERIADataHolders.Length; i++)
                {
                    string flagSendAllData;
                    string flagSendAllActivities;

                    if (syncMode == SyncMode.SendAllData && i == 0)
                        flagSendAllData = "true"; // see web service part why we are doing this thing
                    else
                        flagSendAllData = "false";

                    if (syncMode == SyncMode.SendAllActivities && i == 0)
                        flagSendAllActivities = "true"; // see web service part why we are doing this thing
                    else
                        flagSendAllActivities = "false";
 
                    pelteriaUserXmlData = dataProcessor.SerializeUserData(alPELTERIADataHolders[i], syncMode, configMgr.PluginMode, pelteriaDBSettings.SyncConfig, pelteriaUser, configMgr.AppSettings.PELTERIAServer, flagSendAllData, flagSendAllActivities);
                    pelteriaUserXmlData.DBUserName = pelteriaUser.DBUserName;
                    pelteriaUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    userSyncChunk.UserXmlDataList.Add(pelteriaUserXmlData);
                    dataProcessor.MoveSentDataToLog();

                }
                if (UserSyncChunksTable == null)
                    UserSyncChunksTable = new Hashtable();
                UserSyncChunksTable.Add(pelteriaUser.PELTERIAUserName, userSyncChunk);
                log.Debug("Send empty xml file from SyncingCancelAbortException-user");

                SendUserData(pelteriaUserXmlData);
                throw sce;
            }
            catch (MaxContactsLimitExceededException maxContactsLimitException)
            {
                // The error is attached to the exception and marked as added before SUP rethrows
                // it, so SyncExecute reuses it instead of creating another.
                if (maxContactsLimitException.IsAddedToErrorList == false)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.SendingDataToMWare;
                    syncError.Severity = SyncErrorSeverity.Warning;
                    syncError.Category = SyncErrorCategory.MaxContactsLimitExceeded;
                    syncError.ErrorMessage = maxContactsLimitException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "StartUserSync";
                    syncError.DBUserName = maxContactsLimitException.DBUserName;
                    syncError.DatabaseName = maxContactsLimitException.DBName;
                    maxContactsLimitException.SyncError = syncError;
                    maxContactsLimitException.IsAddedToErrorList = true;
                }
                else
                    syncError = maxContactsLimitException.SyncError;
                Debug.WriteLine("PELTERIASyncManager:StartUserSync: " + maxContactsLimitException.Message);
                log.Fatal("\tMax contacts limit exceeded. Error is: " + maxContactsLimitException.Message, null);

                if (configMgr.PluginMode == PELTERIAPluginMode.SUP)
                    throw maxContactsLimitException;
                if (syncMode != SyncMode.ReviewData)
                    this.SyncFailed = true;
                else this.ReviewFailed = true;
            }
            catch (ConfigDataMaxSizeExceededException maxSizeExceededException)
            {
                // A new error is always built and attached to the exception. SUP rethrows the same
                // exception, so SyncExecute reuses that error.
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.SendingDataToMWare;
                syncError.Severity = SyncErrorSeverity.Warning;
                syncError.Category = SyncErrorCategory.ConfigDataMaxSizeExceeded;
                syncError.ErrorMessage = maxSizeExceededException.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "StartUserSync";
                syncError.DBUserName = maxSizeExceededException.DBUserName;
                syncError.DatabaseName = maxSizeExceededException.DBName;
                maxSizeExceededException.SyncError = syncError;
                maxSizeExceededException.IsAddedToErrorList = true;
                Debug.WriteLine("PELTERIASyncManager:StartUserSync: " + maxSizeExceededException.Message);
                log.Warn("\tMaximum size of configuration data exceeded. Error is: " + maxSizeExceededException.Message);
                if (configMgr.PluginMode == PELTERIAPluginMode.SUP)
                    throw maxSizeExceededException;
                if (syncMode != SyncMode.ReviewData)
                    this.SyncFailed = true;
                else this.ReviewFailed = true;
            }
            catch (PELTERIAException pelteriaException)
            {

                // An error already carried by the exception is reused; otherwise a Warning error
                // naming this user and database is created.
                Debug.WriteLine("PELTERIASyncManager:StartUserSync: " + pelteriaException.Message);
                log.Fatal("Syncing user data failed,", pelteriaException);
                if (!pelteriaException.IsAddedToErrorList)
                {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.SendingDataToMWare;
                    syncError.Severity = SyncErrorSeverity.Warning;
                    syncError.Category = SyncErrorCategory.SyncingFailed;
                    syncError.ErrorMessage = pelteriaException.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "StartUserSync";
                    syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    syncError.DBUserName = pelteriaUser.DBUserName;
                    log.Debug("Adding error to the list:" + pelteriaException.Message);
                }
                else
                    syncError = pelteriaException.SyncError;

                if (configMgr.PluginMode == PELTERIAPluginMode.SUP)
                    throw pelteriaException;
                if (syncMode != SyncMode.ReviewData)
                    this.SyncFailed = true;
                else
                    this.ReviewFailed = true;
            }
            catch (Exception ex)
            {
                // Any other failure becomes a Warning error for this user and database. SUP
                // rethrows it; MUP sets the failure flag for the current mode.
                Debug.WriteLine("PELTERIASyncManager:StartUserSync: " + ex.Message);
                log.Fatal("Syncing user data failed", ex);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.SendingDataToMWare;
                syncError.Severity = SyncErrorSeverity.Warning;
                syncError.Category = SyncErrorCategory.SyncingFailed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "StartUserSync";
                syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                syncError.DBUserName = pelteriaUser.DBUserName;

                if (configMgr.PluginMode == PELTERIAPluginMode.SUP)
                    throw ex;
                if (syncMode != SyncMode.ReviewData)
                    this.SyncFailed = true;
                else
                    this.ReviewFailed = true;
            }
            #endregion
            finally
            {
                // Runs after every user pass, including the early returns. MUP reports a per-user
                // error, a live database connection is logged off, a status alert is sent with the
                // sync logger, and both release methods run, so the next user starts with cleared
                // configs, chunk table and gateways.
                log.Info("\t\t/Syncing user:" + pelteriaUser.DBUserName);

                if (syncMode != SyncMode.ReviewData && syncError != null && configMgr.PluginMode.Equals(PELTERIAPluginMode.MUP)) //single syncError for a single user
                {
                    string formattedErrorMessage = FormatErrorMessage(syncError);
                    syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                    syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    SendErrorMessageToUI("SyncStatusInfo", ProcessingType.SyncStatusInfoUserError, syncSummary, formattedErrorMessage);
                }

                if (dbGateway.IsConnectionLive == true)
                {
                    dbGateway.LogOff();
                }
                PELTERIAStatusAlertTimer.SendStatusAlert(syncLogger);
                try
                {
                    ResetSyncLogger();
                }
                catch (Exception ex)
                {
                    log.Warn("Error resetting SyncLogger: " + ex.Message);
                }
                ReleaseSyncResources();
                ReleaseReviewResources();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The limit is 15000 plus a bonus that depends on the plus type: 15000 with no plus type,
        /// 15000 + 15000 = 30000 for PELTERIAPlus, and 15000 + 30000 = 45000 for PELTERIAPlusGPS.
        /// </summary>
        private int GetMaxContactsNo(AccountTypeName accTypeName, PELTERIAPlusType pelteriaPlusType)
        {
            int pelteriaPlusBonus = 0;

            if (pelteriaPlusType.Equals(PELTERIAPlusType.PELTERIAPlus))
                pelteriaPlusBonus = 15000;
            else if (pelteriaPlusType.Equals(PELTERIAPlusType.PELTERIAPlusGPS))
                pelteriaPlusBonus = 30000;

            int maxContactsLimit = 15000; 
            int result = maxContactsLimit + pelteriaPlusBonus;

            return result;
        }

        /// <summary>
        /// When ConfigUpdateType is not None for one more user we need to send all corresponding DBSyncLog records as well as configuration data to the server.
        /// </summary>
        /// <param name="syncMode"></param>
        /// <param name="pelteriaDBSettings"></param>
        /// <param name="pelteriaUser"></param>
        /// <param name="mupSettings"></param>
        private SyncMode CreateConfigData(SyncMode syncMode, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, PELTERIAAppSettingsMUP mupSettings)
        {
            #region Check config and field list for updates
            // Erase and review modes are returned unchanged. SendAllData and SendAllActivities
            // each evaluate their own config. SyncNow first evaluates the SendAllData and
            // SendAllActivities configs, which StartUserSync uses when it switches mode later, and
            // returns the mode from the SyncNow evaluation only.
            SyncMode retSyncMode = syncMode;
            if (syncMode != SyncMode.EraseDataOnHandheld && syncMode != SyncMode.ReviewData)
            {
                log.Info("\tChecking SyncConfig and FieldInfo for updates");

                if (syncMode == SyncMode.SendAllData)
                    retSyncMode = evaluateSyncExecuteMode(syncMode, pelteriaDBSettings, ref dtoSyncConfigForSendAllData, pelteriaUser, mupSettings, ref dtoSyncConfigForSendAllActivities);
                if (syncMode == SyncMode.SendAllActivities)
                    retSyncMode = evaluateSyncExecuteMode(syncMode, pelteriaDBSettings, ref dtoSyncConfigForSendAllActivities, pelteriaUser, mupSettings, ref dtoSyncConfigForSendAllActivities);
                if (syncMode == SyncMode.SyncNow)
                {                     
                    evaluateSyncExecuteMode(SyncMode.SendAllData, pelteriaDBSettings, ref dtoSyncConfigForSendAllData, pelteriaUser, mupSettings, ref dtoSyncConfigForSendAllActivities);
                    evaluateSyncExecuteMode(SyncMode.SendAllActivities, pelteriaDBSettings, ref dtoSyncConfigForSendAllData, pelteriaUser, mupSettings, ref dtoSyncConfigForSendAllActivities);
                    retSyncMode = evaluateSyncExecuteMode(syncMode, pelteriaDBSettings, ref dtoSyncConfigForSyncNow, pelteriaUser, mupSettings, ref dtoSyncConfigForSendAllActivities); 
                }

                log.Info("\t/Checking SyncConfig and FieldInfo for updates - syncMode:" + retSyncMode.ToString());
            }
            #endregion
            return retSyncMode;
        }

        /// <summary>
        /// When ConfigUpdateType is not None for one more user we need to send all corresponding DBSyncLog records as well as configuration data to the server.
        /// </summary>
        /// <param name="syncMode"></param>
        /// <param name="pelteriaDBSettings"></param>
        /// <param name="pelteriaUser"></param>
        /// <param name="mupSettings"></param>
        private SyncMode CreateConfigData1(SyncMode syncMode, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, PELTERIAAppSettingsMUP mupSettings)
        {
            #region Check config and field list for updates
            // Rebuilds only the SendAllData config; any other mode is returned unchanged without
            // an evaluation.
            SyncMode retSyncMode = syncMode;
            if (syncMode != SyncMode.EraseDataOnHandheld && syncMode != SyncMode.ReviewData)
            {
                if (syncMode == SyncMode.SendAllData)
                    retSyncMode = evaluateSyncExecuteMode(syncMode, pelteriaDBSettings, ref dtoSyncConfigForSendAllData, pelteriaUser, mupSettings, ref dtoSyncConfigForSendAllActivities);
            }
            #endregion
            return retSyncMode;
        }

        /// <summary>
        /// Splits the holder's contacts into chunks. A new chunk starts when adding the next
        /// contact would push the size above 135000 getSize units, or when the chunk already holds
        /// 100 contacts. A contact is never split, so a single large contact forms its own chunk.
        /// Each closed chunk carries the counts remaining after it, and the flags are copied to
        /// every chunk. A null holder gives an empty array.
        /// </summary>
        private PELTERIADataHolder[] SplitDataHolderInChunks(PELTERIADataHolder dataHolder)
        {
            log.Debug("\tSplitDataHolder");
            ArrayList alPELTERIAUserXmlDataList = new ArrayList();
            ArrayList alContactList = new ArrayList();
            PELTERIADataHolder pelteriaDataHolder;
            PELTERIAContact contact;

            int dataSize = 0;
            int contactSize = 0;
            int chunkCount = 0;
            int rest = 0;
            int activitiesSize = 0;
            int activitiesSentSoFar = 0;
            int activitiesLeft = 0;
            int notesSize = 0;
            int notesSentSoFar = 0;
            int notesLeft = 0;
            int opportunitiesSize = 0;
            int opportunitiesSentSoFar = 0;
            int opportunitiesLeft = 0;
            int secondaryContactsSize = 0;
            int secondaryContactsSentSoFar = 0;
            int secondaryContactsLeft = 0;

            if (dataHolder == null)
                return (PELTERIADataHolder[])alPELTERIAUserXmlDataList.ToArray(typeof(PELTERIADataHolder));
            bool flush = dataHolder.flush;
            bool flushActivities = dataHolder.flushActivities;
            int totalActSent = dataHolder.GetActivitiesCount();
            int totalNSent = dataHolder.GetNHistoriesCount();
            int totalOppSent = dataHolder.GetOpportunitiesCount();
            int totalSecondaryContactsSent = dataHolder.GetSecondaryContactsCount();

            for (int i = 0; i < dataHolder.contacts.Length; i++)
            {
                contact = dataHolder.contacts[i];
                contactSize = contact.getSize();
                activitiesSize = contact.activities.Length;
                notesSize = contact.notesHistory.Length;
                opportunitiesSize = contact.opportunities.Length;
                secondaryContactsSize = contact.secondaryContacts.Length;
                // Example with 250 small contacts: at contact 100 the first chunk closes with rest
                // 250 - 1*100 = 150, at contact 200 the second closes with 250 - 2*100 = 50, and
                // the last 50 go out in the final chunk. Remaining activities: if the closed
                // chunks hold 4 of 6 activities, activitiesLeft is 6 - 4 = 2, because the counters
                // grow when each contact is added.
                if (dataSize + contactSize > 135000 || alContactList.Count >= 100)
                {
                    log.Debug(string.Format("\t\tcreate new chunk - count:{0}; size{1}", alContactList.Count, dataSize));
                    chunkCount++;
                    rest = dataHolder.contacts.Length - (chunkCount * alContactList.Count);
                    activitiesLeft = totalActSent - activitiesSentSoFar;
                    notesLeft = totalNSent - notesSentSoFar;
                    opportunitiesLeft = totalOppSent - opportunitiesSentSoFar;
                    secondaryContactsLeft = totalSecondaryContactsSent - secondaryContactsSentSoFar;
                    pelteriaDataHolder = new PELTERIADataHolder((PELTERIAContact[])alContactList.ToArray(typeof(PELTERIAContact)), flush, rest, activitiesLeft, notesLeft, dataHolder.accountTypeName, dataHolder.securityPurchased, opportunitiesLeft, secondaryContactsLeft, dataHolder.setForSendAllData, flushActivities, dataHolder.setForSendAllActivities);
                    alPELTERIAUserXmlDataList.Add(pelteriaDataHolder);
                    alContactList = new ArrayList();
                    alContactList.Add(contact);
                    dataSize = contactSize;
                    activitiesSentSoFar += activitiesSize;
                    notesSentSoFar += notesSize;
                    opportunitiesSentSoFar += opportunitiesSize;
                    secondaryContactsSentSoFar += secondaryContactsSize;
                }
                else
                {
                    alContactList.Add(contact);
                    dataSize += contactSize;
                    activitiesSentSoFar += activitiesSize;
                    notesSentSoFar += notesSize;
                    opportunitiesSentSoFar += opportunitiesSize;
                    secondaryContactsSentSoFar += secondaryContactsSize;
                }
            }
            log.Debug(string.Format("\t\tAdd {0} contacts to chunk", alContactList.Count));
            
            // The final chunk always exists, even with zero contacts, and carries zero remaining
            // counts.
            pelteriaDataHolder = new PELTERIADataHolder((PELTERIAContact[])alContactList.ToArray(typeof(PELTERIAContact)), flush, 0, 0, 0, dataHolder.accountTypeName, dataHolder.securityPurchased, 0, 0, dataHolder.setForSendAllData, flushActivities, dataHolder.setForSendAllActivities);
            alPELTERIAUserXmlDataList.Add(pelteriaDataHolder);

            
            log.Debug("\t/SplitDataHolder");
            return (PELTERIADataHolder[])alPELTERIAUserXmlDataList.ToArray(typeof(PELTERIADataHolder));
        }

        /// <summary>
        /// Concatenates the contacts of all non-null chunks in list order. Account type, security
        /// flag and resend flags come from the parameters, not from the chunks.
        /// </summary>
        private PELTERIADataHolder MergeDataHolderChunks(ArrayList alReceivedDataHolderList, MelneBex.PELTERIA.Shared.AccountTypeName accTypeName, bool securityPurchased, bool isSetForSendAllData, bool isSetForSendAllActivities)
        {
            PELTERIADataHolder mergedDataHolder = new PELTERIADataHolder();
            mergedDataHolder.accountTypeName = accTypeName;
            mergedDataHolder.securityPurchased = securityPurchased;
            mergedDataHolder.setForSendAllData = isSetForSendAllData;
            mergedDataHolder.setForSendAllActivities = isSetForSendAllActivities;

            ArrayList alContactList = new ArrayList();
            for (int i = 0; i < alReceivedDataHolderList.Count; i++)
            {
                PELTERIADataHolder dataHolder = (PELTERIADataHolder)alReceivedDataHolderList[i];
                if (dataHolder != null)
                {
                    for (int j = 0; j < dataHolder.contacts.Length; j++)
                    {
                        alContactList.Add(dataHolder.contacts[j]);
                    }
                }
            }
            mergedDataHolder.contacts = (PELTERIAContact[])alContactList.ToArray(typeof(PELTERIAContact));
            return mergedDataHolder;
        }

        /// <summary>
        /// Data chunks go through the queue to the data sender without waiting for a reply
        /// (isReceiver false), and any return value is discarded.
        /// </summary>
        private void SendUserData(PELTERIAUserXmlData userXmlData)
        {
            string actionName = "";

            actionName = "SendDataToMWare";

            QueueUserXmlData(userXmlData, actionName);
        }

        /// <summary>
        /// Receive requests always go through QueueUserXmlData with isReceiver true and return the
        /// reply's body, or null when no reply came back. Without a payload, a default request is
        /// built with the user's credentials, the server address and a JSON acknowledgement holding
        /// an empty contact array, serialized without nulls and with HTML-escaped strings.
        /// </summary>
        private PELTERIAUserXmlData ReceiveUserData(PELTERIAUser pelteriaUser, string pelteriaServer, PELTERIAUserXmlData userXmlData)
        {
            string actionName = "";
            PELTERIAUserXmlData retXmlData = null;
            if (userXmlData == null)
            {                
                userXmlData = new PELTERIAUserXmlData();
                userXmlData.UserName = pelteriaUser.PELTERIAUserName;
                userXmlData.UserPassword = pelteriaUser.PELTERIAPassword.getDecryptedText();
                userXmlData.URL = pelteriaServer;

                PELTERIAAcknowledgeDataHolder acknowledgeDataHolder = new PELTERIAAcknowledgeDataHolder();
                PELTERIAAcknowledgeContact ackContact = new PELTERIAAcknowledgeContact();
                acknowledgeDataHolder.contacts = new PELTERIAAcknowledgeContact[0]; // bug fix: for BBID = 0 in PELTERIA Server
                JsonSerializerSettings jsSettings = new JsonSerializerSettings();
                jsSettings.NullValueHandling = NullValueHandling.Ignore;
                jsSettings.StringEscapeHandling = StringEscapeHandling.EscapeHtml;
                userXmlData.UserXmlData = JsonConvert.SerializeObject(acknowledgeDataHolder, Newtonsoft.Json.Formatting.Indented, jsSettings);
            }
            actionName = "ReceiveDataFromMWare";
            retXmlData = QueueUserXmlData(userXmlData, actionName);

            return retXmlData;
        }

        /// <summary>
        /// The previous configuration is disposed before loading, and review runs pass isReview
        /// true to the loader.
        /// </summary>
        private void LoadConfigurationManager(SyncMode syncMode)
        {
            log.Debug("\tSetConfiguration Manager");
            if(configMgr!=null)
                configMgr.Dispose();

            bool isReview = false;
            if (syncMode == SyncMode.ReviewData)
                isReview = true;

            configMgr = ConfigurationMgr.loadConfigurationFromXML(isReview);
            log.Debug("\t/SetConfiguration Manager");
        }

        /// <summary>
        /// Validation rules: SUP needs exactly one database with exactly one user. MUP needs at
        /// least one database, and a database without users is rejected only when it is the only
        /// one: databases with 2 and 0 users pass, while a single database with 0 users fails. A
        /// null manager fails, and any other plugin mode passes.
        /// </summary>
        private bool isValidConfigurationManager(ConfigurationMgr configMgr)
        {
            if (configMgr == null)
                return false;

            if (configMgr.PluginMode == PELTERIAPluginMode.SUP)
            {
                //for SUP we must have only one database and one PELTERIA user in configuration file
                if (configMgr.DBSettingsList.Length != 1)
                    return false;
                HHCDBSettings dbSettings = configMgr.DBSettingsList[0];
                if (dbSettings.UserList.Length != 1)
                    return false;
            }

            if (configMgr.PluginMode == PELTERIAPluginMode.MUP)
            {
                //for MUP there must be at least one database
                if (configMgr.DBSettingsList.Length == 0)
                    return false;
                for (int i = 0; i < configMgr.DBSettingsList.Length; i++)
                {
                    HHCDBSettings dbSettings = configMgr.DBSettingsList[i];
                    if (configMgr.DBSettingsList.Length == 1 && dbSettings.UserList.Length == 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a DTO sync config for the requested mode through the user's profile when
        /// UseProfile is set, or through the user itself, and stores the same object in both ref
        /// parameters. CompleteSyncConfigForActivity maps to SendAllActivities, CompleteSyncConfig
        /// and CompleteRebuildConfig map to SendAllData, and other update types keep the mode. Any
        /// exception, including a missing profile, is logged and rethrown as a PELTERIAException
        /// carrying only the message.
        /// </summary>
        public SyncMode evaluateSyncExecuteMode(SyncMode syncMode, HHCDBSettings pelteriaDBSettings, ref DTOSyncConfig dtoSyncConfig, PELTERIAUser pelteriaUser, PELTERIAAppSettingsMUP mupSettings, ref DTOSyncConfig dtoSyncConfigActivities)
        {
            SyncMode newMode = syncMode;
            try
            {
                ISyncFilter filter;
                if (pelteriaUser.UseProfile == true)
                {
                    filter = pelteriaDBSettings.GetSyncProfileByID(pelteriaUser.SyncProfileID);
                    if (filter == null)
                        throw new InvalidOperationException(string.Format("Profile with ID:{0} is not found in Database:{1}!", pelteriaUser.SyncProfileID, pelteriaDBSettings.CurrentDatabase));
                }
                else
                {
                    filter = pelteriaUser;
                }
                dtoSyncConfig = pelteriaDBSettings.SyncConfig.CreateDTOSyncConfig(dbManager, syncMode, pelteriaUser, filter, pelteriaDBSettings, mupSettings);         
                dtoSyncConfigActivities = dtoSyncConfig;

                if (dtoSyncConfig.updateType == ConfigUpdateType.CompleteSyncConfigForActivity)
                {
                    newMode = SyncMode.SendAllActivities;
                }
                if (dtoSyncConfig.updateType == ConfigUpdateType.CompleteSyncConfig || dtoSyncConfig.updateType == ConfigUpdateType.CompleteRebuildConfig)
                {
                    newMode = SyncMode.SendAllData;
                }
            }
            catch (Exception ex)
            {
               
                log.Fatal("EvaluateSyncExecuteMode failed", ex);
                Debug.WriteLine("PELTERIASyncmanager:evaluateSyncExecuteMode: " + ex.Message);

                throw new PELTERIAException(ex.Message);
            }

            return newMode;
        }

        private void InitializeDatabaseManager(HHCDBSettings pelteriaDBSettings, DBGateway dbGateway)
        {
            log.Debug("\tConnecting to ACT Database: " + pelteriaDBSettings.CurrentDatabase);
            DBCredentials dbCredentials;
            SyncError syncError = null;

            dbGateway.ClearRegistry();
            dbCredentials = new DBCredentials(pelteriaDBSettings.DatabaseFileName, pelteriaDBSettings.AdminUserName, pelteriaDBSettings.AdminPassword.getDecryptedText(), "");
            try
            {
                dbGateway.LogOn(dbCredentials);
            }
            catch (System.Threading.ThreadAbortException tae)
            {
                throw tae;
            }
            catch (PELTERIAInvalidLogonException exc)
            {
                if (exc.Message.IndexOf("Thread was being aborted", 0) != -1)
                {
                    log.Debug("User requested cancelling send all data/review process...");
                    throw new SyncingCancelException(exc.Message);
                }
                else
                {

                    if (exc.IsAddedToErrorList == false)
                    {
                        syncError = SyncErrorFactory.CreateSyncError();
                        syncError.SyncStatus = SyncingStatus.None;
                        syncError.Severity = SyncErrorSeverity.Critical;
                        syncError.Category = SyncErrorCategory.DBLogonFailed;
                        syncError.ErrorMessage = exc.Message;
                        syncError.ClassName = "SyncManager";
                        syncError.MethodName = "InitializeDatabaseManager";
                        syncError.DBUserName = pelteriaDBSettings.AdminUserName;
                        syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    }
                    else
                        syncError = exc.SyncError;
                    log.Fatal("InitializeDatabaseManager failed", exc);
                    Debug.WriteLine("PELTERIASyncManager:InitializeDatabaseManager:" + exc.Message);
                    DBLogonFailedException dbLogonFailedException = null;
                    dbLogonFailedException = new DBLogonFailedException(exc.Message, pelteriaDBSettings.AdminUserName, pelteriaDBSettings.CurrentDatabase, syncError, true);
                    dbLogonFailedException.IsAddedToErrorList = true;
                    throw dbLogonFailedException;
                }
            }
        }

        /// <summary>
        /// MUP-only logon with the user's database credentials and host. A logon error mentioning
        /// "Browse" marks the user as a browse user and lets the pass continue. An error text about
        /// an aborted thread becomes SyncingCancelException, so callers send an empty payload. Any
        /// other logon error becomes DBLogonFailedException, already marked as added, carrying the
        /// admin user name and database.
        /// </summary>
        private void InitializeDatabaseManager(PELTERIAPluginMode pluginMode, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, DBGateway dbGateway)
        {
            DBCredentials dbCredentials;
            SyncError syncError = null;

            if (pluginMode == PELTERIAPluginMode.MUP)
            {
                dbCredentials = new DBCredentials(pelteriaDBSettings.DatabaseFileName, pelteriaUser.DBUserName, pelteriaUser.DBPassword.getDecryptedText(), pelteriaDBSettings.CurrentHost);
                try
                {
                    dbGateway.LogOn(dbCredentials);
                }
                catch (System.Threading.ThreadAbortException tae)
                {
                    throw tae;
                }
                catch (PELTERIAInvalidLogonException exc)
                {
                    if (exc.Message.Contains("Browse"))
                    {
                        pelteriaUser.IsBrowseUser = true;
                    }
                    else
                    {
                        if (exc.Message.IndexOf("Thread was being aborted", 0) != -1)
                        {
                            log.Debug("User requested cancelling send all data/review process...");
                            throw new SyncingCancelException(exc.Message);
                        }
                        else
                        {
                            if (exc.IsAddedToErrorList == false)
                            {
                                syncError = SyncErrorFactory.CreateSyncError();
                                syncError.SyncStatus = SyncingStatus.SendingDataToMWare;
                                syncError.Severity = SyncErrorSeverity.Warning;
                                syncError.Category = SyncErrorCategory.DBLogonFailed;
                                syncError.ErrorMessage = exc.Message;
                                syncError.ClassName = "SyncManager";
                                syncError.MethodName = "InitializeDatabaseManager";
                                syncError.DBUserName = pelteriaUser.DBUserName;
                                syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                            }
                            else
                                syncError = exc.SyncError;
                            log.Fatal("Initializing database manager failed", exc);
                            Debug.WriteLine("PELTERIASyncManager:InitializeDatabaseManager:" + exc.Message);
                            DBLogonFailedException dbLogonFailedException = null;


                            dbLogonFailedException = new DBLogonFailedException(exc.Message, pelteriaDBSettings.AdminUserName, pelteriaDBSettings.CurrentDatabase, syncError, true);
                            dbLogonFailedException.IsAddedToErrorList = true;
                            throw dbLogonFailedException;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the maximum limits exceeding.
        /// </summary>
        /// <param name="pelteriaDataHolder"></param>
        /// <param name="pelteriaUser"></param>
        /// <returns></returns>
        private bool areMaximLimitsExceeded(PELTERIADataHolder pelteriaDataHolder, PELTERIAUser pelteriaUser)
        {
            // True at or above the limit: 30000 contacts with plus type PELTERIAPlus, whose limit
            // is 30000, already count as exceeded.
            if (pelteriaDataHolder.GetContactsCount() >= this.GetMaxContactsNo(pelteriaUser.AccountTypeName, pelteriaUser.PELTERIAPlusType))
                return true;
            return false;
        }

        /// <summary>
        /// Polls the static chunk table every 100 ms until its count is zero. The loop itself
        /// removes nothing from the table.
        /// </summary>
        private void waitForSendingAllUserData(SyncMode syncMode)
        {
            while (UserSyncChunksTable.Count > 0)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Creates and connects the logger only when none exists, so repeated calls during a run
        /// reuse one connection.
        /// </summary>
        private void InitializeSyncLogger()
        {
            if (syncLogger == null)
            {
                syncLogger = SyncLoggerFactory.CreateSyncLogger();
                syncLogger.Connect();
            }
            log.Debug("\t/InitializeSyncLogger");

        }

        private void ResetSyncLogger()
        {
            log.Debug("\t/PELTERIASyncManager: ResetSyncLogger");
        }

        /// <summary>
        /// Configuration is sent synchronously through the data sender singleton, unlike data
        /// chunks, which go through the message queue. The result decides whether StartUserSync
        /// continues.
        /// </summary>
        private bool SendConfigurationData(PELTERIAUserXmlData userXmlData)
        {
            PELTERIADataSender httpDataSender = PELTERIADataSender.GetInstance();
            if (httpDataSender.SendConfigDataToMWare(userXmlData) == true)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns the same one afterwards.
        /// </summary>
        public static SyncManager GetInstance()
        {
            if (syncManager == null)
                syncManager = new SyncManager();
            return syncManager;
        }

        /// <summary>
        /// Looks up the localized text and passes it through GlobalUtils.returnIfExists before
        /// returning it.
        /// </summary>
        public string getResourceString(string key)
        {
            return GlobalUtils.returnIfExists(ResourceMgr.getResourceString(key));
        }
        #endregion

        #region Public Properties
        public bool SyncInProcess
        {
            get { return m_isSyncInProcess; }
            set { m_isSyncInProcess = value; }
        }

        public bool ReviewInProcess
        {
            get { return m_isReviewInProcess; }
            set { m_isReviewInProcess = value; }
        }

        public bool SyncFailed
        {
            get { return m_syncFailed; }
            set { m_syncFailed = value; }
        }

        public bool ReviewFailed
        {
            get { return m_reviewFailed; }
            set { m_reviewFailed = value; }
        }

        public SyncMode SyncMode
        {
            get { return m_syncMode; }
            set { m_syncMode = value; }
        }

        public SyncParams SyncParams
        {
            get { return m_syncParams; }
            set { m_syncParams = value; }
        }

        /// <summary>
        /// Static, so every instance shares it. SyncExecute and ReviewExecute set it from the
        /// loaded configuration on each run.
        /// </summary>
        public static PELTERIAPluginMode PluginMode
        {
            get { return m_pluginMode; }
            set { m_pluginMode = value; }
        }

        public bool CancelSyncProcess
        {
            get { return m_cancelSyncProcess; }
            set { m_cancelSyncProcess = value; }
        }

        public bool CancelReviewProcess
        {
            get { return m_cancelReviewProcess; }
            set { m_cancelReviewProcess = value; }
        }

        public PELTERIASyncTimer SyncTimer
        {
            get { return m_SyncTimer; }
            set { m_SyncTimer = value; }
        }
        #endregion

        #region Misc

        /// <summary>
        /// Keeps the first error for each key "ClassName.MethodName.Category". Two
        /// ContactUpdatingFailed errors from the same method collapse to one, while the same
        /// category from two methods stays twice. The result follows Hashtable key enumeration, not
        /// insertion order. A null or empty list returns null.
        /// </summary>
        private ArrayList FilterSyncErrorList()
        {
            string key = "";
            SyncError syncError = null;
            Hashtable htSyncErrors = new Hashtable();
            ArrayList alSyncErrorList = null;
            ArrayList alFilteredSyncErrorList = null;

            alSyncErrorList = SyncErrorFactory.SyncErrorList;
            if (alSyncErrorList == null || alSyncErrorList.Count == 0)
                return null;
            else
            {
                for (int i = 0; i < alSyncErrorList.Count; i++)
                {
                    syncError = (SyncError)alSyncErrorList[i];
                    key = syncError.ClassName + "." + syncError.MethodName + "." + syncError.Category.ToString();
                    if (!htSyncErrors.ContainsKey(key))
                        htSyncErrors.Add(key, syncError);
                }
                alFilteredSyncErrorList = new ArrayList();
                foreach (string syncErrorKey in htSyncErrors.Keys)
                {
                    alFilteredSyncErrorList.Add(htSyncErrors[syncErrorKey]);
                }
                return alFilteredSyncErrorList;
            }
        }

        /// <summary>
        /// Formats one error for the UI. The configuration, logon, limit, size and SyncingFailed
        /// categories use resource templates filled with user, database and message; most other
        /// categories append the raw message. Categories with no case, such as ServerError or
        /// SubscriptionExpiration, give an empty string, and so does a null error.
        /// </summary>
        public string FormatErrorMessage(SyncError syncError)
        {
            StringBuilder sbErrorMessage = new StringBuilder();

            if (syncError == null)
                return "";
            switch (syncError.Category)
            {
                case SyncErrorCategory.ConfigurationLoadingFailed:
                    sbErrorMessage.Append(string.Format(getResourceString("configuration.loading.failed"), syncError.ErrorMessage));
                    break;
                case SyncErrorCategory.InvalidConfiguration:
                    sbErrorMessage.Append(string.Format(getResourceString("configuration.invalid"), syncError.ErrorMessage));
                    break;
                case SyncErrorCategory.DBLogonFailed:
                    sbErrorMessage.Append(string.Format(getResourceString("db.logon.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage));
                    break;
                case SyncErrorCategory.MaxContactsLimitExceeded:
                    // The MaxContactsLimitExceeded template is filled with the error's data1 and
                    // data2 in addition to the user and database.
                    sbErrorMessage.Append(string.Format(getResourceString("max.contacts.limit.exceeded"), syncError.DBUserName, syncError.DatabaseName, syncError.data1, syncError.data2));
                    break;
                case SyncErrorCategory.ConfigDataMaxSizeExceeded:
                    sbErrorMessage.Append(string.Format(getResourceString("configData.maxsize.exceeded"), syncError.DBUserName, "www.support-portal.example"));
                    break;
                case SyncErrorCategory.HttpConnectionSyncFail:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.Timeout:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UnknownError:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SyncingFailed:
                    sbErrorMessage.Append(string.Format(getResourceString("syncing.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage));
                    break;
                case SyncErrorCategory.ActivityCreatingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ActivityCreatingHasErrors:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ActivityDeletingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ActivityInsertingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ActivityRetrievingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ActivityUpdatingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ActivityUpdatingHasErrors:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ActivityUpdatingRecurringFieldsFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ApplyUpdatesFromMWareFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ContactCreatingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ContactCreatingHasErrors:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ContactCustomFieldsRetrievingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ContactDeletingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ContactFieldStructRetrievingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ContactInsertingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ContactRetrievingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ContactUpdatingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.CreatingAutoSyncGroupFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.CreatingDTOFilterFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.DataSendingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.DeserializationOfReturnedDataFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.DetectingDeletedContactsFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.GroupCreatingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.GroupInsertingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.GroupRetrievingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.MSMQInitializationError:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.NoteHistoryCreatingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.NoteHistoryDeletingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.NoteHistoryInsertingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.NoteHistoryRetrievingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.NoteHistoryTypeRetrievingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.NoteHistoryUpdatingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.PopulatingAutoSyncGroupFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.PreparingACTData:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.PreparingConfigurationDataToSendFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.RetrievingUserDataFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SerializationOfRetrievedDataFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SetUpdateTypeFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SetUpdateTypeForEntitiesFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SyncingUserFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SyncingCanceled:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SyncLoggerUpdatingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UserRetrievingFailed:
                    sbErrorMessage.Append(syncError.ErrorMessage);
                    break;
            }
            return sbErrorMessage.ToString();
        }

        /// <summary>
        /// Builds the multi-error summary used in logs, UI messages and alerts: a header with
        /// plugin mode and plugin version, then a numbered block per error with status, severity,
        /// category, source and a description chosen by category. Any exception, including one
        /// caused by a null error list in the loop, is logged, and the text built so far is
        /// returned.
        /// </summary>
        private string FormatErrorMessages()
        {
            StringBuilder sbErrorMessage = new StringBuilder();
            string strMsg = "";
            string strNewLine = System.Environment.NewLine;
            int cnt = 0;

            try
            {
                string strPluginVersion = SyncConfig.GetPluginVersion();
                sbErrorMessage.Append(string.Format(getResourceString("error.alerts.PluginVersion"), configMgr.PluginMode, strPluginVersion) + strNewLine + strNewLine);
                foreach (SyncError syncError in SyncErrorFactory.SyncErrorList)
                {
                    cnt++;
                    sbErrorMessage.Append(string.Format(getResourceString("error.alerts.errorNumber"), cnt.ToString()) + strNewLine);
                    sbErrorMessage.Append(string.Format(getResourceString("error.alerts.SyncStatus"), syncError.SyncStatus.ToString()) + strNewLine);
                    sbErrorMessage.Append(string.Format(getResourceString("error.alerts.severity"), syncError.Severity.ToString()) + strNewLine);
                    sbErrorMessage.Append(string.Format(getResourceString("error.alerts.category"), syncError.Category.ToString()) + strNewLine);
                    sbErrorMessage.Append(string.Format(getResourceString("error.alerts.errorSource"), syncError.ClassName, syncError.MethodName) + strNewLine);
                    switch (syncError.Category)
                    {
                        case SyncErrorCategory.ConfigurationLoadingFailed:
                            strMsg = string.Format(getResourceString("configuration.loading.failed"), syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.InvalidConfiguration:
                            strMsg = string.Format(getResourceString("configuration.invalid"), syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.DBLogonFailed:
                            strMsg = string.Format(getResourceString("db.logon.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.MaxContactsLimitExceeded:
                            strMsg = string.Format(getResourceString("max.contacts.limit.exceeded"), syncError.DBUserName, syncError.DatabaseName, syncError.data1, syncError.data2) + strNewLine;
                            break;
                        case SyncErrorCategory.ConfigDataMaxSizeExceeded:
                            strMsg = string.Format(getResourceString("configData.maxsize.exceeded"), syncError.DBUserName, "www.support-portal.example") + strNewLine;
                            break;
                        case SyncErrorCategory.HttpConnectionSyncFail:
                            strMsg = syncError.ErrorMessage + strNewLine;
                            break;
                        case SyncErrorCategory.Timeout:
                            strMsg = syncError.ErrorMessage + strNewLine;
                            break;
                        case SyncErrorCategory.UnknownError:
                            strMsg = syncError.ErrorMessage + strNewLine;
                            break;
                        case SyncErrorCategory.SyncingFailed:
                            strMsg = string.Format(getResourceString("syncing.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ActivityCreatingFailed:
                            strMsg = string.Format(getResourceString("activity.creating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ActivityCreatingHasErrors:
                            strMsg = string.Format(getResourceString("activity.creating.haserrors"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ActivityDeletingFailed:
                            strMsg = string.Format(getResourceString("activity.deleting.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ActivityInsertingFailed:
                            strMsg = string.Format(getResourceString("activity.inserting.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ActivityRetrievingFailed:
                            strMsg = string.Format(getResourceString("activity.retrieving.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ActivityUpdatingFailed:
                            strMsg = string.Format(getResourceString("activity.updating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ActivityUpdatingHasErrors:
                            strMsg = string.Format(getResourceString("activity.updating.haserrors"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ActivityUpdatingRecurringFieldsFailed:
                            strMsg = string.Format(getResourceString("activity.updating.recurringfields.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ApplyUpdatesFromMWareFailed:
                            strMsg = string.Format(getResourceString("apply.updates.frommware.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ContactCreatingFailed:
                            strMsg = string.Format(getResourceString("contact.creating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ContactCreatingHasErrors:
                            strMsg = string.Format(getResourceString("contact.creating.haserrors"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ContactCustomFieldsRetrievingFailed:
                            strMsg = string.Format(getResourceString("contact.retrieving.customfields.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ContactDeletingFailed:
                            strMsg = string.Format(getResourceString("contact.deleting.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ContactFieldStructRetrievingFailed:
                            strMsg = string.Format(getResourceString("contact.retrieving.fieldstruct.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ContactInsertingFailed:
                            strMsg = string.Format(getResourceString("contact.inserting.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ContactRetrievingFailed:
                            strMsg = string.Format(getResourceString("contact.retrieving.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.ContactUpdatingFailed:
                            strMsg = string.Format(getResourceString("contact.updating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.CreatingAutoSyncGroupFailed:
                            strMsg = string.Format(getResourceString("autosyncgroup.creation.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.CreatingDTOFilterFailed:
                            strMsg = string.Format(getResourceString("DTOFilter.creation.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.DataSendingFailed:
                            strMsg = string.Format(getResourceString("data.sending.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.DeserializationOfReturnedDataFailed:
                            strMsg = string.Format(getResourceString("userdata.deserialization.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.DetectingDeletedContactsFailed:
                            strMsg = string.Format(getResourceString("contact.property.retrieving.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.GroupCreatingFailed:
                            strMsg = string.Format(getResourceString("group.creating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.GroupInsertingFailed:
                            strMsg = string.Format(getResourceString("group.inserting.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.GroupRetrievingFailed:
                            strMsg = string.Format(getResourceString("group.retrieving.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.MSMQInitializationError:
                            strMsg = string.Format(getResourceString("msmq.initialization.failed"), syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.NoteHistoryCreatingFailed:
                            strMsg = string.Format(getResourceString("notehistory.creation.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.NoteHistoryDeletingFailed:
                            strMsg = string.Format(getResourceString("notehistory.deleting.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.NoteHistoryInsertingFailed:
                            strMsg = string.Format(getResourceString("notehistory.inserting.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.NoteHistoryRetrievingFailed:
                            strMsg = string.Format(getResourceString("notehistory.retrieving.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.NoteHistoryTypeRetrievingFailed:
                            strMsg = string.Format(getResourceString("notehistorytype.retrieving.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.NoteHistoryUpdatingFailed:
                            strMsg = string.Format(getResourceString("notehistory.updating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.PopulatingAutoSyncGroupFailed:
                            strMsg = string.Format(getResourceString("autosyncgroup.populating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.PreparingACTData:
                            strMsg = string.Format(getResourceString("autosyncgroup.populating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.PreparingConfigurationDataToSendFailed:
                            strMsg = string.Format(getResourceString("configdata.preparingtosend.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.RetrievingUserDataFailed:
                            strMsg = string.Format(getResourceString("userdata.retrieving.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.SerializationOfRetrievedDataFailed:
                            strMsg = string.Format(getResourceString("userdata.serialization.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.SetUpdateTypeFailed:
                            strMsg = string.Format(getResourceString("udpatetype.setting.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.SetUpdateTypeForEntitiesFailed:
                            strMsg = string.Format(getResourceString("entity.udpatetype.updating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.SyncingCanceled:
                            strMsg = string.Format(getResourceString("syncing.canceled"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.SyncLoggerUpdatingFailed:
                            strMsg = string.Format(getResourceString("synclogger.updating.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                        case SyncErrorCategory.UserRetrievingFailed:
                            strMsg = string.Format(getResourceString("user.retrieving.failed"), syncError.DBUserName, syncError.DatabaseName, syncError.ErrorMessage) + strNewLine;
                            break;
                    }
                    sbErrorMessage.Append(string.Format(getResourceString("error.alerts.ErrorDescription"), strMsg) + strNewLine);
                }
    
            }
            catch (Exception ex)
            {
                Debug.WriteLine("PELTERIASyncManager:FormatErrorMessages: " + ex.Message);
                log.Warn("\tFormating error messages failed. Error is: " + ex.Message);
            }

            return sbErrorMessage.ToString();
        }

        /// <summary>
        /// Fills the shared ipcMessage for the data sender and sends it on the SDP dispatcher.
        /// isReceiver is true only for ReceiveDataFromMWare, and in that case the reply message's
        /// body is returned as the received data. Any other action name is sent with isReceiver
        /// false.
        /// </summary>
        private PELTERIAUserXmlData QueueUserXmlData(PELTERIAUserXmlData userXmlData, string actionName)
        {
            log.Info(String.Format("\t\tSend request to mWare:{0}; server:{1}; user:{2};", actionName,userXmlData.URL, userXmlData.UserName));

            IPCMessage msg;
            PELTERIAUserXmlData retXmlData = null;
            bool isReceiver = false;

            ipcMessage.Action = actionName;
            ipcMessage.Body = userXmlData;
            ipcMessage.Sender = "PELTERIASyncManager";
            ipcMessage.Receiver = "PELTERIADataSender";
            ipcMessage.SentTime = DateTime.Now;
            if (actionName == "SendDataToMWare")
                isReceiver = false;
            if (actionName == "ReceiveDataFromMWare")
                isReceiver = true;

            msg = msgDispatcherSDP.Send(ipcMessage, isReceiver);
            if (msg != null)
                retXmlData = (PELTERIAUserXmlData)msg.Body;

            return retXmlData;
        }


        /// <summary>
        /// Posts a notification to the UI on the sync dispatcher. It returns quietly before Start
        /// has run, reuses the shared uiMessage (a null summary keeps the previous one), and
        /// swallows every exception, so UI delivery problems never interrupt a sync.
        /// </summary>
        private void SendMessageToUI(string actionName, ProcessingType notification, SyncSummary syncSummary)
        {
            if (uiMessage == null)
                return;
            try
            {
                uiMessage.Notification = notification;
                if (syncSummary != null)
                    uiMessage.SyncSummary = syncSummary;

                ipcMessage.Action = actionName;
                ipcMessage.Body = uiMessage;
                ipcMessage.Sender = "PELTERIASyncManager";
                ipcMessage.Receiver = "HHCSUP";
                ipcMessage.SentTime = DateTime.Now;

                msgDispatcherSync.Send(ipcMessage);
            }
            catch (Exception) { }
            
        }

        /// <summary>
        /// Works like SendMessageToUI and also carries the formatted error text; an empty
        /// description keeps the one stored before.
        /// </summary>
        private void SendErrorMessageToUI(string actionName, ProcessingType notification, SyncSummary syncSummary, string formattedErrorDescription)
        {
            if (uiMessage == null)
                return;
            try
            {

                uiMessage.Notification = notification;
                if (syncSummary != null)
                    uiMessage.SyncSummary = syncSummary;
                if (formattedErrorDescription != "")
                    uiMessage.FormattedErrorDescription = formattedErrorDescription;

                ipcMessage.Action = actionName;
                ipcMessage.Body = uiMessage;
                ipcMessage.Sender = "PELTERIASyncManager";
                ipcMessage.Receiver = "HHCSUP";
                ipcMessage.SentTime = DateTime.Now;

                msgDispatcherSync.Send(ipcMessage);
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Disposes and clears both dispatchers. Later UI sends then fail inside SendMessageToUI's
        /// try block and are ignored, while QueueUserXmlData has no dispatcher left to send
        /// through.
        /// </summary>
        public void FinalizeSyncManager()
        {
            if (msgDispatcherSync != null)
            {
                msgDispatcherSync.Dispose();
                msgDispatcherSync = null;
            }
            if (msgDispatcherSDP != null)
            {
                msgDispatcherSDP.Dispose();
                msgDispatcherSDP = null;
            }
        }

        /// <summary>
        /// MUP only. Records the received and sent counts of one user pass in the sync logger, then
        /// reads the status back for the debug log. Either holder may be null, which leaves its
        /// counts at the info object's defaults.
        /// </summary>
        private void SetSyncStatus(string databaseName, string userGUID, PELTERIADataHolder pelteriaReceivedDataHolder, PELTERIADataHolder pelteriaDataHolder, string pelteriaUserName)
        {
            if (PluginMode.Equals(PELTERIAPluginMode.SUP))
                return;
            bool isSecondaryContactsenabled = ConfigurationMgr.IsSyncSecondaryContactsEnabled();
            log.Debug("Sync Status");
            UserSyncStatusInfo userSyncStatusInfo = new UserSyncStatusInfo();

            userSyncStatusInfo.UserGUID = userGUID;
            userSyncStatusInfo.DatabaseName = databaseName;

            if (pelteriaReceivedDataHolder != null)
            {
                userSyncStatusInfo.ContactReceived = pelteriaReceivedDataHolder.GetContactsCount();
                userSyncStatusInfo.ActivityReceived = pelteriaReceivedDataHolder.GetActivitiesCount();
                userSyncStatusInfo.NHReceived = pelteriaReceivedDataHolder.GetNHistoriesCount();
                userSyncStatusInfo.OpportunityReceived = pelteriaReceivedDataHolder.GetOpportunitiesCount();
                userSyncStatusInfo.SecondaryContactsReceived = pelteriaReceivedDataHolder.GetSecondaryContactsCount();
            }
            if (pelteriaDataHolder != null)
            {
                userSyncStatusInfo.ContactSent = pelteriaDataHolder.GetContactsCount();
                userSyncStatusInfo.ActivitySent = pelteriaDataHolder.GetActivitiesCount();
                userSyncStatusInfo.NHSent = pelteriaDataHolder.GetNHistoriesCount();
                userSyncStatusInfo.OpportunitySent = pelteriaDataHolder.GetOpportunitiesCount();
                userSyncStatusInfo.SecondaryContactsSent = pelteriaDataHolder.GetSecondaryContactsCount(); 
            }
            log.Debug("\tuserID = " + userSyncStatusInfo.UserGUID);
            log.Debug("\tContactReceived = " + userSyncStatusInfo.ContactReceived);
            log.Debug("\tContactSent = " + userSyncStatusInfo.ContactSent);
            log.Debug("\tActivityReceived = " + userSyncStatusInfo.ActivityReceived);
            log.Debug("\tActivitySent = " + userSyncStatusInfo.ActivitySent);
            log.Debug("\tNHReceived = " + userSyncStatusInfo.NHReceived);
            log.Debug("\tNHSent = " + userSyncStatusInfo.NHSent);
            log.Debug("\tOppReceived = " + userSyncStatusInfo.OpportunityReceived);
            log.Debug("\tOppSent = " + userSyncStatusInfo.OpportunitySent);
            if (isSecondaryContactsenabled)
            {
                log.Debug("\tSecondaryContactsReceived = " + userSyncStatusInfo.SecondaryContactsReceived);
                log.Debug("\tSecondaryContactsSent = " + userSyncStatusInfo.SecondaryContactsSent);
            }

            //delete databases which are not in the config file
            string[] dbNames = syncLogger.GetDBNames();
            // Pruning runs only when the logger lists more databases than the configuration has. A
            // logger with {A,B,C} and a configuration with {A,B} deletes C, while a logger with
            // {A,C} and a configuration with {A,B} deletes nothing.
            if (dbNames.Length > configMgr.DBSettingsList.Length)
            {
                ArrayList alDBNames = new ArrayList();
                for (int i = 0; i < dbNames.Length; i++)
                {
                    alDBNames.Add(dbNames[i]);
                }

                ArrayList alCnfgDBNames = new ArrayList();
                for (int i = 0; i < configMgr.DBSettingsList.Length; i++)
                {
                    alCnfgDBNames.Add(configMgr.DBSettingsList[i].CurrentDatabase);
                }

                for (int i = 0; i < alDBNames.Count; i++)
                {
                    string strDBName = (string)alDBNames[i];
                    if (!alCnfgDBNames.Contains(strDBName))
                        syncLogger.DeleteDatabase(strDBName);
                }
            }

            syncLogger.SetSyncStatus(userSyncStatusInfo, isSecondaryContactsenabled, pelteriaUserName);
            string strDataSet = syncLogger.GetSyncStatus(isSecondaryContactsenabled);
            log.Debug(string.Format("/SyncStatus: {0}", strDataSet));
        }

        /// <summary>
        /// If sending alerts is enabled, sends the alerts to the admin of this 
        /// application, as stated in the configuration manager.
        /// </summary>
        public void SendErrorAlert()
        {
            // Needs MUP settings, because AppSettings is cast to PELTERIAAppSettingsMUP and
            // ErrorAlerts to EMailAlerts; when alerts are off it returns early. The formatted
            // summary is sent through a mail manager built from the MUP settings, and any failure,
            // including a failed cast, is only logged.
            log.Debug("SendErrorAlert");
            try
            {
                PELTERIAAppSettings appSettings = configMgr.AppSettings;
                PELTERIAAppSettingsMUP appSettingsMUP = (PELTERIAAppSettingsMUP)appSettings;
                if (!((EMailAlerts)appSettingsMUP.ErrorAlerts).SendAlerts)
                {
                    log.Debug("\tMUP is not set for sending error alerts - abort");
                    return;
                }

                string errorMessages = FormatErrorMessages();
                //create mail manager and set some networking options like proxy
                PELTERIAMailManager mailMgr = new PELTERIAMailManager(appSettingsMUP);
                mailMgr.SendErrorAlert(errorMessages, appSettingsMUP.EmailSettings, appSettingsMUP.ErrorAlerts);
            }
            catch (Exception ex)
            {
                log.Error("Send error alert error", ex);
            }
            log.Debug("/SendErrorAlert");
        }

        /// <summary>
        /// Clears each received contact's BBID through resetBBID("BBID"); a null holder and null
        /// contacts are skipped.
        /// </summary>
        private void resetBBIDForSendAllData(PELTERIADataHolder pelteriaReceivedDataHolder)
        {
            log.Debug("resetBBIDForSendAllData");
            if (pelteriaReceivedDataHolder == null)
                return;

            PELTERIAContact pelteriaContact;
            for (int i = 0; i < pelteriaReceivedDataHolder.contacts.Length; i++)
            {
                pelteriaContact = pelteriaReceivedDataHolder.contacts[i];
                if (pelteriaContact != null)
                {
                    pelteriaContact.resetBBID("BBID");
                }
            }
            log.Debug("/resetBBIDForSendAllData");
        }

        /// <summary>
        /// Registry marker read by StartSyncExecuteThread: 1 while a sync runs, and set back to 0
        /// by SyncExecute's finally block.
        /// </summary>
        private void setSyncInProcessTrue()
        {
            GlobalUtils.setRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess", 1);
        }

        private void setSyncInProcessFalse()
        {
            GlobalUtils.setRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess", 0);
        }

        /// <summary>
        /// Review marker under the same registry key, written when a review starts and ends.
        /// </summary>
        private void setReviewInProcessTrue()
        {
            GlobalUtils.setRegistryValue("Software\\MelneBex\\PELTERIA", "ReviewInProcess", 1);
        }

        private void setReviewInProcessFalse()
        {
            GlobalUtils.setRegistryValue("Software\\MelneBex\\PELTERIA", "ReviewInProcess", 0);
        }

        /// <summary>
        /// This metod compares new and old account types and triggers logic for account upgrade.    
        /// </summary>
        /// <param name="oldAccTypeName"></param>
        /// <param name="newAccTypeName"></param>
        /// <param name="pelteriaUser"></param>
        /// <returns></returns>
        private bool IsAccountUpgraded(AccountTypeName oldAccTypeName, AccountTypeName newAccTypeName, ref PELTERIAUser pelteriaUser)
        {
            //upgrading datastructures after type of of account has been changed
            string oldTypeName = oldAccTypeName.ToString();
            string newTypeName = newAccTypeName.ToString();
            if (oldTypeName.EndsWith("Entry") && newTypeName.EndsWith("Basic"))
            {
                pelteriaUser.SyncActivities = true;
                pelteriaUser.SyncOpportunities = true;
                pelteriaUser.SyncProducts = true;
                pelteriaUser.IsSyncingScopeChanged = true;
                return true;

            }
            else if (oldTypeName.EndsWith("Entry") && newTypeName.EndsWith("Pro"))
            {
                pelteriaUser.SyncActivities = true;
                pelteriaUser.SyncOpportunities = true;
                pelteriaUser.SyncProducts = true;
                pelteriaUser.IsConfigSent = false; // after upgrading device needs to get all data and config
                pelteriaUser.FieldInfoList = PELTERIAAppSettings.getInitFieldList(true, dbManager.DBGateway.GetContactCustomFields(), newAccTypeName);
                return true;
            }
            else if (oldTypeName.EndsWith("Basic") && newTypeName.EndsWith("Pro"))
            {
                pelteriaUser.SyncActivities = true;
                pelteriaUser.SyncOpportunities = true;
                pelteriaUser.SyncProducts = true;
                pelteriaUser.IsConfigSent = false; // after upgrading device needs to get all data and config
                pelteriaUser.FieldInfoList = PELTERIAAppSettings.getInitFieldList(true, dbManager.DBGateway.GetContactCustomFields(), newAccTypeName);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// This metod compares new and old account types and triggers logic for account downgrade.    
        /// </summary>
        /// <param name="oldAccTypeName"></param>
        /// <param name="newAccTypeName"></param>
        /// <param name="pelteriaUser"></param>
        /// <returns></returns>
        private bool IsAccountDowngraded(AccountTypeName oldAccTypeName, AccountTypeName newAccTypeName, ref PELTERIAUser pelteriaUser)
        {
            //upgrading datastructures after type of of account has been changed
            string oldTypeName = oldAccTypeName.ToString();
            string newTypeName = newAccTypeName.ToString();
            if (oldTypeName.EndsWith("Pro") && newTypeName.EndsWith("Basic"))
            {
                pelteriaUser.IsConfigSent = false;
                pelteriaUser.NumberNToSync = NumberNToSync.None;
                pelteriaUser.NumberHToSync = NumberHToSync.None;
                pelteriaUser.FieldInfoList = PELTERIAAppSettings.getInitFieldList(false, null, newAccTypeName);
                //When downgrading Act! from Pro to basic we will delete other users in PELTERIA account.                
                if (pelteriaUser.UserInfoList != null && pelteriaUser.UserInfoList.Length > 1)
                {
                    DBUserInfo userInfo = new DBUserInfo();
                    userInfo.id = pelteriaUser.id;
                    userInfo.name = pelteriaUser.DBUserName;
                    ArrayList alUserInfoList = new ArrayList();
                    alUserInfoList.Add(userInfo);
                    pelteriaUser.UserInfoList = (DBUserInfo[])alUserInfoList.ToArray(typeof(DBUserInfo));
                }
                return true;

            }
            else if (oldTypeName.EndsWith("Pro") && newTypeName.EndsWith("Entry"))
            {
                pelteriaUser.IsConfigSent = false;
                pelteriaUser.SyncActivities = false;
                pelteriaUser.SyncOpportunities = false;
                pelteriaUser.SyncProducts = false;
                pelteriaUser.NumberNToSync = NumberNToSync.None;
                pelteriaUser.NumberHToSync = NumberHToSync.None;
                pelteriaUser.FieldInfoList = PELTERIAAppSettings.getInitFieldList(false, null, newAccTypeName);
                //When downgrading Act! from Pro to Entry we will delete other users in PELTERIA account.
                if (pelteriaUser.UserInfoList != null && pelteriaUser.UserInfoList.Length > 1)
                {
                    DBUserInfo userInfo = new DBUserInfo();
                    userInfo.id = pelteriaUser.id;
                    userInfo.name = pelteriaUser.DBUserName;
                    ArrayList alUserInfoList = new ArrayList();
                    alUserInfoList.Add(userInfo);
                    pelteriaUser.UserInfoList = (DBUserInfo[])alUserInfoList.ToArray(typeof(DBUserInfo));
                }

                return true;
            }
            else if (oldTypeName.EndsWith("Basic") && newTypeName.EndsWith("Entry"))
            {
                pelteriaUser.SyncActivities = false;
                pelteriaUser.SyncOpportunities = false;
                pelteriaUser.SyncProducts = false;
                pelteriaUser.NumberHToSync = NumberHToSync.None;
                pelteriaUser.NumberNToSync = NumberNToSync.None;
                return true;
            }
            else return false;
        }

        #endregion
    }
}
