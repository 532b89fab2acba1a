/*
 * Moves user sync data between the local sync engine and a remote HTTP endpoint through
 * PELTERIAHttpManager, and reports each outcome over two message dispatchers. Start builds both
 * dispatchers and the reused message objects, and it must run before any transfer method. The SDS
 * dispatcher calls SendDataToMWare and ReceiveDataFromMWare by name. Received data goes back to
 * the sync manager through QueueUserXmlData, and progress or error notices go to the UI
 * dispatcher. Each transfer method sets the SendingFailed and StopSyncExecuteThread flags in its
 * catch blocks and consumes them in its finally block, which may abort
 * SyncManager.syncExecuteThread and record the static httpConnectionError. Defining DEBUG here
 * makes the Debug.WriteLine calls in this file compile in every build configuration.
 */
#define DEBUG

using System;
using System.Text;
using System.Diagnostics;
using Newtonsoft.Json;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;

namespace MelneBex.PELTERIA.SyncEngine
{
    /// <summary>
    /// Normally reached through GetInstance, but the constructor is public. Any extra instance gets
    /// its own dispatchers and message objects while sharing the static error fields with the
    /// singleton.
    /// </summary>
    public class PELTERIADataSender
    {
        /// <summary>
        /// Created in the constructor. The HttpManager getter recreates it if it has been set to
        /// null.
        /// </summary>
        private PELTERIAHttpManager m_httpManager;
        /// <summary>
        /// Every catch block in the three transfer methods sets this to true, and their finally
        /// blocks set it back to false, so it only has meaning during one call.
        /// </summary>
        private bool m_sendingFailed = false;
        /// <summary>
        /// Set only for PELTERIACommunicationException and unclassified exceptions. The finally
        /// blocks read it to abort SyncManager.syncExecuteThread and then clear it.
        /// </summary>
        private bool m_stopSyncExecuteThread = false;

        /// <summary>
        /// Backing field for the lazily created instance returned by GetInstance.
        /// </summary>
        private static PELTERIADataSender pelteriaDataSender = null;

        /// <summary>
        /// One object is reused for every outgoing message, both to the sync manager and to the UI.
        /// Each send overwrites Action, Body, Sender, Receiver and SentTime. MessageID is only set
        /// in QueueUserXmlData, so UI messages carry whatever MessageID was set last.
        /// </summary>
        private IPCMessage ipcMessage = null;
        /// <summary>
        /// Reused for every UI notification. SyncSummary and FormattedErrorDescription are only
        /// overwritten when a new value is supplied, so a later notice can still carry an earlier
        /// summary or error text.
        /// </summary>
        private UIMessage uiMesssage = null;
        /// <summary>
        /// Single summary shared by all calls. Each finally block writes only some fields, and the
        /// others keep the values from earlier runs.
        /// </summary>
        private SyncSummary syncSummary = null;

        /// <summary>
        /// Carries messages between this sender and the sync manager. It invokes the callbacks
        /// registered in Start and receives the replies queued by QueueUserXmlData.
        /// </summary>
        private MessageDispatcher msgDispatcherSDS;
        /// <summary>
        /// Used only to push notifications to the UI through Send.
        /// </summary>
        private MessageDispatcher msgDispatcherSDSToUI;

        /// <summary>
        /// Static, and reassigned to the same named logger by each constructor call.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("SyncEngine");

        //used to hold user xml for sync
        private PELTERIAUserXmlData m_userXmlData = null;

        /// <summary>
        /// Each catch block overwrites this, and the finally blocks only assign it while it is
        /// still null. A successful call therefore leaves an earlier error in place.
        /// </summary>
        public static SyncError httpConnectionError;

        private string xmlDataForTest = "";   
         

        /// <summary>
        /// Set to true just before SyncManager.syncExecuteThread is aborted. Nothing in this class
        /// sets it back to false.
        /// </summary>
        public static bool IsHttpException = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public PELTERIADataSender()
        {

            m_httpManager = new PELTERIAHttpManager();
            // Replaces the statically initialised logger with one of the same name.
            log = LogManager.GetLogger("SyncEngine");
        }

        /// <summary>
        /// Get Singleton instance
        /// </summary>
        /// <returns></returns>
        public static PELTERIADataSender GetInstance()
        {
            // Check-then-create: the instance is built on the first call, and every later call
            // returns that same object.
            if (pelteriaDataSender == null)
                pelteriaDataSender = new PELTERIADataSender();

            return pelteriaDataSender;
        }

        /// <summary>
        /// Start never throws. Failures are logged as fatal, and any field assigned after the
        /// failing step stays null, which later makes the transfer and notification methods fail
        /// when they use it.
        /// </summary>
        public void Start()
        {
            SyncError syncError = null;

            try
            {
                log.Debug(@"Starting DataSender thread ...");

                // The SDS dispatcher gets this instance as its target. The registered strings
                // match the names of the public methods below, so renaming either method means
                // updating these strings too.
                msgDispatcherSDS = new MessageDispatcher(SenderType.SDS, this, true);
                msgDispatcherSDS.AddCallBackMethod("SendDataToMWare", "SendDataToMWare");
                msgDispatcherSDS.AddCallBackMethod("ReceiveDataFromMWare", "ReceiveDataFromMWare");

                // No target object is passed, so this dispatcher is only used for outgoing UI
                // messages.
                msgDispatcherSDSToUI = new MessageDispatcher(SenderType.SUP, null, false);

                // Clear the queue if something stayed there from a prevoius run 
                msgDispatcherSDS.ClearQueues();
                // Both queues are emptied before any message objects exist, so leftovers from a
                // previous run are never processed as new work.
                msgDispatcherSDSToUI.ClearQueues();

                // IPCMsg is used for communication from this thread to UI
                ipcMessage = new IPCMessage();
                // ipcMessage wraps uiMesssage as its Body for UI sends, and both are reused by all
                // later notifications.
                uiMesssage = new UIMessage();

                syncSummary = new SyncSummary();

                m_userXmlData = new PELTERIAUserXmlData();
            }
            catch (MSMQInitializationFailedException initEx)
            {
                // Raised while the dispatchers are being created, so ipcMessage, uiMesssage,
                // syncSummary and m_userXmlData are not assigned on this path.
                string message = @"MSMQ initialization failed. Error is: " + initEx.Message;

                log.Fatal(message, initEx);
                System.Diagnostics.Debug.WriteLine(message);

                // The SyncError is kept in a local variable only. Start neither stores it in
                // httpConnectionError nor sends it to the UI.
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.MSMQ;
                syncError.ErrorMessage = initEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "Start";
            }
            catch (Exception ex)
            {
                string message = @"Error starting sync engine. Error is: " + ex.Message;

                log.Fatal(message, ex);
                System.Diagnostics.Debug.WriteLine(message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.MSMQ;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "Start";
            }
        }

        /// <summary>
        /// Sends one configuration payload and returns the result from the HTTP manager. The data
        /// cast and the property reads happen before the try block, so a null or wrongly typed
        /// argument throws straight to the caller instead of producing a SyncError.
        /// </summary>
        public bool SendConfigDataToMWare(Object data)
        {
            string URL, userName, userPassword, userXmlData, methodName = "SendConfigDataToMWare";
            bool result = false;
            SyncError syncError = null;
            PELTERIAUserXmlData userXmlData1;

            userXmlData1 = (PELTERIAUserXmlData)data;
            URL = userXmlData1.URL;
            userName = userXmlData1.UserName;
            userPassword = userXmlData1.UserPassword;
            userXmlData = userXmlData1.UserXmlData;

            try
            {
                // The result is true only when the HTTP manager returns true. Any exception leaves
                // it false, and the catch blocks below record why.
                result = HttpManager.SendJsonConfigDataToMWare(URL, userName, userPassword, userXmlData);
            }
            catch (AuthorizationFailedException authEx)
            {
                // Authorisation, subscription and forbidden failures mark the send as failed but
                // leave the sync execute thread running.
                this.SendingFailed = true;

                log.Error(authEx.Message, authEx);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + authEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.UserAuthentication;
                syncError.ErrorMessage = authEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                // Publishes the error on the static field so other code can read the most recent
                // failure category.
                PELTERIADataSender.httpConnectionError = syncError;
            }
            catch (SubscriptionExpiredException subEx)
            {
                this.SendingFailed = true;

                log.Error(subEx.Message, subEx);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + subEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.SubscriptionExpiration;
                syncError.ErrorMessage = subEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;


                PELTERIADataSender.httpConnectionError = syncError;
            }
            catch (ForbiddenException forbiddenEx)
            {
                this.SendingFailed = true;

                log.Error(forbiddenEx.Message, forbiddenEx);
                Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + forbiddenEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.WebOrderServiceAccessDenied;
                syncError.ErrorMessage = forbiddenEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;


                PELTERIADataSender.httpConnectionError = syncError;
            }
            catch (PELTERIACommunicationException comEx)
            {
                this.SendingFailed = true;
                // Communication failures also request that the sync execute thread be stopped, and
                // the finally block carries this out.
                this.StopSyncExecuteThread = true;

                log.Error(methodName, comEx);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + comEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.Communication;
                syncError.ErrorMessage = comEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;
                // Only communication errors record the database and user names on the SyncError.
                syncError.DatabaseName = userXmlData1.DatabaseName;
                syncError.DBUserName = userName;
                
                PELTERIADataSender.httpConnectionError = syncError;
            }
            catch (Exception e)
            {
                this.SendingFailed = true;
                this.StopSyncExecuteThread = true;

                log.Error(methodName, e);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.Communication;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                PELTERIADataSender.httpConnectionError = syncError;
            }
            finally
            {
                // Cleared first, so SendingFailed is false whenever this method returns.
                SendingFailed = false;

                // IsHttpException is set before the abort so that the flag is already in place
                // once the sync execute thread is aborted.
                if (StopSyncExecuteThread == true)
                {
                    StopSyncExecuteThread = false;
                    IsHttpException = true;
                    SyncManager.syncExecuteThread.Abort();
                }
                // The UI only hears about an error in NonPlugin mode. In other modes the error is
                // only logged and stored in httpConnectionError.
                if (syncError != null)
                {
                    if (SyncManager.PluginMode == PELTERIAPluginMode.NonPlugin)
                    {
                        string formattedErrorDescription = syncError.ErrorMessage;

                        syncSummary.UserName = userXmlData1.UserName;
                        syncSummary.DatabaseName = userXmlData1.DatabaseName;
                        SendErrorMessageToUI(@"SyncStatusInfo", ProcessingType.AbnormalTerminationOcurred, syncSummary, formattedErrorDescription);
                    }
                }
                if (httpConnectionError == null) httpConnectionError = syncError;
            }

            return result;
        }

        /// <summary>
        /// Actual sending (POST) to MWare webmethod
        /// </summary>
        /// <param name="obj"></param>
        public void SendDataToMWare(Object data)
        {
            string URL, userName, userPassword, methodName = "SendDataToMWare"; 
            PELTERIAUserXmlData userXmlData1;
            PELTERIAUser pelteriaUser = null;
            SyncError syncError = null;
            SyncMode executedSyncMode = SyncMode.SYNCNOW;

            // A null argument is only logged. No UI message is sent and httpConnectionError is
            // left unchanged.
            if (data == null)
            {
                log.Warn(@"SendDataToMWare: Parametar 'data' is null");
                return;
            }

            userXmlData1 = (PELTERIAUserXmlData)data;
            URL = userXmlData1.URL;
            userName = userXmlData1.UserName;
            userPassword = userXmlData1.UserPassword;

            DTOUserSyncChunk userSyncChunk = null;

            try
            {
                // Chunks are looked up by the user name taken from the argument. When the table
                // yields null for that name, the whole send block is skipped.
                userSyncChunk = (DTOUserSyncChunk)SyncManager.UserSyncChunksTable[userName];

                if (userSyncChunk != null)
                {
                    // Chunks go out in list order. With three chunks, the log shows numbers 0, 1
                    // and 2.
                    for (int i = 0; i < userSyncChunk.UserXmlDataList.Count; i++)
                    {
                        PELTERIAUserXmlData huser = (PELTERIAUserXmlData)userSyncChunk.UserXmlDataList[i];

                        log.Debug(@"Sending chunk number: " + i.ToString());

                        try
                        {

                            // Only each chunk's own UserXmlData is posted. The UserXmlData of the
                            // argument itself is never sent here.
                            HttpManager.SendJsonDataToMWare(URL, userName, userPassword, huser.UserXmlData);
                        }
                        catch (EncoderFallbackException efEx)
                        {
                            log.Error(@"Error sending json chunk " + i.ToString() + @";  Error: " + efEx.Message, efEx);
                        }                        
                    }

                    pelteriaUser = userSyncChunk.User;

                    // Reached only when no chunk threw anything other than
                    // EncoderFallbackException. On any other failure the user's LastTimeSync and
                    // send-all flags keep their old values.
                    pelteriaUser.LastTimeSync = pelteriaUser.CurrentTimeSync;
                    pelteriaUser.IsSetForSendAllData = false;
                    pelteriaUser.IsSetForSendAllActivities = false;

                    log.Debug(@"pelteriaUser.IsSetForSendAllData is set to false - " + pelteriaUser.PELTERIAUserName);
                    log.Debug(@"pelteriaUser.IsSetForSendAllActivities is set to false - " + pelteriaUser.PELTERIAUserName);

                    // Marks the user's send-all-data request as finished.
                    pelteriaUser.SyncModeUIRequest = SyncModeUIRequest.SendAllDataFinished;
                    // Web Order data sending is finished
                    if (SyncManager.UserSyncChunksTable != null) userSyncChunk.RemoveUserSyncChunks();
                }
                
            }
            catch (AuthorizationFailedException authEx)
            {
                this.SendingFailed = true;

                log.Error(authEx.Message, authEx);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + authEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.UserAuthentication;
                syncError.ErrorMessage = authEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                PELTERIADataSender.httpConnectionError = syncError;

                // Authorisation, subscription and forbidden failures discard the user's pending
                // chunks. The communication and generic catches below leave the chunks in the
                // table.
                if (SyncManager.UserSyncChunksTable != null && userSyncChunk != null) userSyncChunk.RemoveUserSyncChunks();
            }
            catch (SubscriptionExpiredException subEx)
            {
                this.SendingFailed = true;

                log.Error(subEx.Message, subEx);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + subEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.SubscriptionExpiration;
                syncError.ErrorMessage = subEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                PELTERIADataSender.httpConnectionError = syncError;

                if (SyncManager.UserSyncChunksTable != null && userSyncChunk != null) userSyncChunk.RemoveUserSyncChunks();
            }
            catch (ForbiddenException forbiddenEx)
            {
                this.SendingFailed = true;

                log.Error(forbiddenEx.Message, forbiddenEx);
                Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + forbiddenEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.WebOrderServiceAccessDenied;
                syncError.ErrorMessage = forbiddenEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                PELTERIADataSender.httpConnectionError = syncError;

                if (SyncManager.UserSyncChunksTable != null && userSyncChunk != null) userSyncChunk.RemoveUserSyncChunks();
            }
            catch (PELTERIACommunicationException comEx)
            {
                this.SendingFailed = true;
                // Communication and unclassified errors also request that the sync execute thread
                // be stopped.
                this.StopSyncExecuteThread = true;

                log.Error(@"SendDataToMWare error", comEx);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + comEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.Communication;
                syncError.ErrorMessage = comEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;
                syncError.DBUserName = userXmlData1.UserName;
                syncError.DatabaseName = userXmlData1.DatabaseName;

                PELTERIADataSender.httpConnectionError = syncError;
            }
            catch (Exception e)
            {
                this.SendingFailed = true;
                this.StopSyncExecuteThread = true;

                log.Error(@"SendDataToMWare error", e);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.Communication;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                PELTERIADataSender.httpConnectionError = syncError;
            }
            finally
            {
                // In this branch SendingFailed is cleared before the check below. If execution
                // continues past the abort, the success notifications below also run.
                if (StopSyncExecuteThread == true)
                {
                    StopSyncExecuteThread = false;
                    
                    SendingFailed = false;

                    IsHttpException = true;

                    syncSummary.UserName = userXmlData1.UserName;
                    syncSummary.DatabaseName = userXmlData1.DatabaseName;

                    SyncManager.syncExecuteThread.Abort();
                }
                // The mode is matched by comparing ExecuteSyncMode with enum names as strings. For
                // example, "SENDALLDATA" sends a SendAllData notice and records SENDALLDATA. An
                // unmatched string sends no mode notice and leaves the recorded mode as SYNCNOW.
                if (!SendingFailed)
                {
                    // Send all data process succesfully finished, inform UI
                    if (userXmlData1.ExecuteSyncMode == SyncMode.SENDALLDATA.ToString())
                    {
                        executedSyncMode = SyncMode.SENDALLDATA;
                        SendMessageToUI(@"SendAllData", ProcessingType.SyncInProgress, null);
                    }

                    // Sync now process succesfully finished, inform UI
                    if (userXmlData1.ExecuteSyncMode == SyncMode.SYNCNOW.ToString())
                    {
                        executedSyncMode = SyncMode.SYNCNOW;
                        SendMessageToUI(@"SyncNow", ProcessingType.SyncInProgress, null);
                    }
                    // SYNCERROR only changes the mode recorded in the summary. It sends no
                    // separate UI notice.
                    if (userXmlData1.ExecuteSyncMode == SyncMode.SYNCERROR.ToString())
                        executedSyncMode = SyncMode.SYNCERROR;

                    // In NonPlugin mode the UI gets the per-type sent and received counts.
                    if (SyncManager.PluginMode == PELTERIAPluginMode.NonPlugin)
                    {
                        // When no chunk was found, pelteriaUser is null. The counts and user name
                        // then keep whatever an earlier run left in syncSummary.
                        if (pelteriaUser != null)
                        {
                            syncSummary.ContactCount = pelteriaUser.ContactsSent;
                            syncSummary.ActivityCount = pelteriaUser.ActivitiesSent;
                            syncSummary.NoteHistoryCount = pelteriaUser.NHSent;
                            syncSummary.OpportunityCount = pelteriaUser.OpportunitiesSent;
                            syncSummary.SecondaryContactCount = pelteriaUser.SecondaryContactsSent;
                            syncSummary.ContactReceivedCount = pelteriaUser.ContactsReceived;
                            syncSummary.ActivityReceivedCount = pelteriaUser.ActivitiesReceived;
                            syncSummary.NoteHistoryReceivedCount = pelteriaUser.NHReceived;
                            syncSummary.OpportunityReceivedCount = pelteriaUser.OpportunitiesReceived;
                            syncSummary.SecondaryContactReceivedCount = pelteriaUser.SecondaryContactsReceived;
                            syncSummary.LastTimeDataReceived = pelteriaUser.LastTimeDataReceived;
                            syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        }
                        // Local wall-clock time when this summary is built, not the user's
                        // CurrentTimeSync.
                        syncSummary.LastTimeSync = DateTime.Now;
                        syncSummary.DatabaseName = userXmlData1.DatabaseName;
                        syncSummary.SyncMode = executedSyncMode;
                        // The same summary is sent twice, once with each notification type.
                        SendMessageToUI(@"SyncStatusInfo", ProcessingType.SyncInProgress, syncSummary);
                        SendMessageToUI(@"SyncStatusInfo", ProcessingType.BuildInTypeNotification, syncSummary);
                    }
                }
                // Error notices follow any success notices, so the UI receives the
                // abnormal-termination message last.
                if (syncError != null)
                {
                    if (SyncManager.PluginMode == PELTERIAPluginMode.NonPlugin)
                    {
                        string formattedErrorDescription = syncError.ErrorMessage;

                        syncSummary.UserName = userXmlData1.UserName;
                        syncSummary.DatabaseName = userXmlData1.DatabaseName;
                        SendErrorMessageToUI(@"SyncStatusInfo", ProcessingType.AbnormalTerminationOcurred, syncSummary, formattedErrorDescription);
                    }
                }
                // Reset again because the catch blocks for authorisation, subscription and
                // forbidden failures leave it set, and the branch above does not clear it.
                SendingFailed = false;

                if (httpConnectionError == null) httpConnectionError = syncError;
            }   // finally
        }

        /// <summary>
        /// Posts the user's JSON request, writes the response text over UserXmlData on the caller's
        /// object, and queues that object back to the sync manager under the given messageID. The
        /// UI is only told about authorisation, subscription and forbidden failures. Communication
        /// and unclassified failures instead stop the sync execute thread.
        /// </summary>
        public void ReceiveDataFromMWare(Object data, object messageID)
        {
            log.Debug(@"ReceiveDataFromMWare - start: " + DateTime.Now.ToString());
            string URL, userName, userPassword, userXmlData, methodName = "ReceiveDataFromMWare";
            PELTERIAUserXmlData userXmlData1;
            string action;
            string messageIDToXML = "";

            bool notifyUI = false;

            SyncError syncError = null;
            userXmlData1 = (PELTERIAUserXmlData)data;
            // The messageID must be a string or null. Any other type throws InvalidCastException
            // before the try block, as does a wrongly typed data argument.
            messageIDToXML = (string)messageID;

            URL = userXmlData1.URL;
            userName = userXmlData1.UserName;
            userPassword = userXmlData1.UserPassword;
            userXmlData = userXmlData1.UserXmlData;

            try
            {
                // The request payload is replaced by the response, so userXmlData holds the
                // received JSON from here on.
                userXmlData = HttpManager.ReceiveJsonDataFromMWare(URL, userName, userPassword, userXmlData);
                log.Debug(@"ReceiveDataFromMWare - data received ");
                // This changes the caller's object, which is then queued as the message body.
                userXmlData1.UserXmlData = userXmlData;
                action = "ReceiveDataFromMWare";
                //add item to queue for processing
                QueueUserXmlData(userXmlData1, action, messageIDToXML);
            }

            catch (AuthorizationFailedException authEx)
            {
                this.SendingFailed = true;
                

                log.Error(authEx.Message, authEx);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + authEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.UserAuthentication;
                syncError.ErrorMessage = authEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                PELTERIADataSender.httpConnectionError = syncError;

                // Only these three failure kinds ask the finally block to notify the UI.
                notifyUI = true;
            }
            catch (SubscriptionExpiredException subEx)
            {
                this.SendingFailed = true;

                log.Error(subEx.Message, subEx);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + subEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.SubscriptionExpiration;
                syncError.ErrorMessage = subEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                PELTERIADataSender.httpConnectionError = syncError;

                notifyUI = true;
            }
            catch (ForbiddenException forbiddenEx)
            {
                this.SendingFailed = true;

                log.Error(forbiddenEx.Message, forbiddenEx);
                Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + forbiddenEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.WebOrderServiceAccessDenied;
                syncError.ErrorMessage = forbiddenEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                PELTERIADataSender.httpConnectionError = syncError;

                notifyUI = true;
            }
            catch (PELTERIACommunicationException comEx)
            {
                this.SendingFailed = true;
                // No UI notice is sent for this failure. The thread stop in the finally block is
                // the only outward effect besides logging and httpConnectionError.
                this.StopSyncExecuteThread = true;

                log.Error(@"ReceiveDataFromMWare error", comEx);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + comEx.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.Communication;
                syncError.ErrorMessage = comEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;
                syncError.DatabaseName = userXmlData1.DatabaseName;
                syncError.DBUserName = userXmlData1.UserName;

                PELTERIADataSender.httpConnectionError = syncError;
            }
            catch (Exception e)
            {
                this.SendingFailed = true;
                this.StopSyncExecuteThread = true;

                log.Error(@"	ReceiveDataFromMWare error", e);
                System.Diagnostics.Debug.WriteLine("PELTERIADataSender:" + methodName + ": " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.Communication;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = methodName;

                PELTERIADataSender.httpConnectionError = syncError;
            }
            finally
            {
                // All three conditions must hold: an error occurred, the mode is NonPlugin, and
                // the catch block requested a UI notice.
                if (syncError != null && SyncManager.PluginMode == PELTERIAPluginMode.NonPlugin && notifyUI == true)
                {
                    string formattedErrorDescription = syncError.ErrorMessage;

                    syncSummary.UserName = userXmlData1.UserName;
                    syncSummary.DatabaseName = userXmlData1.DatabaseName;
                    SendErrorMessageToUI(@"SyncStatusInfo", ProcessingType.AbnormalTerminationOcurred, syncSummary, formattedErrorDescription);
                }
                SendingFailed = false;

                // Unlike the other transfer methods, this one aborts the thread before clearing
                // StopSyncExecuteThread.
                if (StopSyncExecuteThread == true)
                {
                    IsHttpException = true;
                    SyncManager.syncExecuteThread.Abort();
                    StopSyncExecuteThread = false;
                }
                if (httpConnectionError == null) httpConnectionError = syncError;

                userXmlData1 = null;
            }   // finally            
            // Logged only when the method returns normally through the finally block.
            log.Debug(@"ReceiveDataFromMWare - end: " + DateTime.Now.ToString());
        }

        /// <summary>
        /// Fills the shared ipcMessage and sends it back through the SDS dispatcher, addressed to
        /// the sync manager, with the received data as its Body.
        /// </summary>
        private void QueueUserXmlData(PELTERIAUserXmlData userXmlData, string actionName, string messageID)
        {
            ipcMessage.Action = actionName;
            ipcMessage.MessageID = messageID;
            ipcMessage.Body = userXmlData;
            ipcMessage.Sender = @"PELTERIADataSender";
            ipcMessage.Receiver = @"PELTERIASyncManager";
            ipcMessage.SentTime = DateTime.Now;
            
            msgDispatcherSDS.SendBack(ipcMessage);
        }

        /// <summary>
        /// Passing a null summary keeps the summary already stored on uiMesssage. The actionName
        /// becomes the message Action, for example "SyncNow" or "SyncStatusInfo".
        /// </summary>
        private void SendMessageToUI(string actionName, ProcessingType notification, SyncSummary syncSummary)
        {
            uiMesssage.Notification = notification;
            if (syncSummary != null) uiMesssage.SyncSummary = syncSummary;
            ipcMessage.Action = actionName;
            ipcMessage.Body = uiMesssage;
            ipcMessage.Sender = @"PELTERIADataSender";
            ipcMessage.Receiver = @"HHCSUP";
            ipcMessage.SentTime = DateTime.Now;

            // Inform the UI that HttpExecutor has finished
            msgDispatcherSDSToUI.Send(ipcMessage);
        }

        /// <summary>
        /// Like SendMessageToUI, but it also attaches the error text to the shared uiMesssage.
        /// </summary>
        private void SendErrorMessageToUI(string actionName, ProcessingType notification, SyncSummary syncSummary, string formattedErrorDescription)
        {
            uiMesssage.Notification = notification;
            if (syncSummary != null) uiMesssage.SyncSummary = syncSummary;
            // Only an empty string keeps the previous description. A null value is not equal to
            // the empty string, so it overwrites the description with null.
            if (formattedErrorDescription != @"") uiMesssage.FormattedErrorDescription = formattedErrorDescription;
            ipcMessage.Action = actionName;
            ipcMessage.Body = uiMesssage;
            ipcMessage.Sender = @"PELTERIADataSender";
            ipcMessage.Receiver = @"HHCSUP";
            ipcMessage.SentTime = DateTime.Now;

            // Inform the UI that HttpExecutor has finished
            msgDispatcherSDSToUI.Send(ipcMessage);
        }

        /// <summary>
        /// Disposes both dispatchers and sets them to null, so a second call does nothing. Start
        /// must run again before any further transfer, because the send helpers use the dispatchers
        /// without null checks.
        /// </summary>
        public void FinalizeDataSender()
        {
            if (msgDispatcherSDS != null)
            {
                msgDispatcherSDS.Dispose();
                msgDispatcherSDS = null;
            }
            if (msgDispatcherSDSToUI != null)
            {
                msgDispatcherSDSToUI.Dispose();
                msgDispatcherSDSToUI = null;
            }

        }

        /// <summary>
        /// Setting null is allowed. The next get creates a fresh PELTERIAHttpManager.
        /// </summary>
        public PELTERIAHttpManager HttpManager
        {
            get
            {
                if (m_httpManager == null)
                    m_httpManager = new PELTERIAHttpManager();
                return m_httpManager;
            }
            set
            {
                m_httpManager = value;
            }
        }

        public bool SendingFailed
        {
            get
            {
                return m_sendingFailed;
            }
            set
            {
                m_sendingFailed = value;
            }
        }
        /// <summary>
        /// Read and cleared only in the finally blocks of the transfer methods. Setting it
        /// elsewhere takes effect at the end of the next transfer call.
        /// </summary>
        public bool StopSyncExecuteThread
        {
            get
            {
                return m_stopSyncExecuteThread;
            }
            set
            {
                m_stopSyncExecuteThread = value;
            }
        }
    }
}
