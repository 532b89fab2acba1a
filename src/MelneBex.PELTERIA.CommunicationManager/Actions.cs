/*
 * Sends sync, send and review requests from the MUP side to the PELTERIA sync manager, and turns
 * the replies into calls on delegates supplied by the application. Each request goes through
 * SendMessageToPELTERIASync, which fills one shared IPCMessage and SyncParams, creates the message
 * dispatcher on first use, sends, records that a sync or review is running and starts a repeating
 * 20-second CheckConnectionTimer. Replies reach the Notify methods through the action-to-method
 * pairs registered in InitiateMessageDispatcher. Progress messages mark the connection as alive,
 * while success, failure or cancellation stop the timer and fire a finished delegate. If a timer
 * tick finds no progress since the previous tick, CheckConnection reports ConnectionLost for
 * whatever is running.
 */
using System;
using System.Collections;
using MelneBex.PELTERIA.Shared;
using MelneBex.Logging;


namespace MelneBex.PELTERIA.CommunicationManager
{
    /// <summary> The MUP puts messages to the IPS which signal to 
    /// take an action such as syncing, sending data or reviewing data.
    ///  </summary>
    public class Actions
    {
        /// <summary>
        /// InitiateMessageDispatcher creates this on demand and FinalizeMessageDispatcher sets it
        /// back to null. The cancel methods use it directly, so they need a prior send or
        /// InitiateMessageDispatcher call.
        /// </summary>
        private MessageDispatcher msgDispatcherMUP = null;

        private DelegateUpdateReviewFinished m_delUpdateReviewFinished = null;
        private DelegateUpdateSyncStatus m_delUpdateSyncStatus = null;
        private DelegateUpdateSyncFinished m_delUpdateSyncFinished = null;
        private ArrayList m_databaseNames = null;
        private ArrayList m_userNames = null;
        /// <summary>
        /// Heartbeat flag. Progress notifications set it and each successful timer check clears it,
        /// so it records whether any progress arrived during the last interval.
        /// </summary>
        private bool isConnectionAlive = false;

        /// <summary>
        /// Every CreateIPCMessage call reuses and overwrites this one message and one SyncParams. A
        /// message built earlier therefore changes when the next one is built.
        /// </summary>
        private IPCMessage ipcMessage = null;
        private SyncSummary syncSummary = null;
        private SyncParams syncParams = null;
        private UIMessage uiMesssage = null;
        /// <summary>
        /// These are set while a sync or review is running. CheckConnection uses them to choose
        /// which finished delegate to fire on ConnectionLost.
        /// </summary>
        private bool m_isSyncInProcess = false;
        private bool m_isReviewInProcess = false;
        private CheckConnectionTimer checkConnectionTimer = null;


        /// <summary>
        /// The timer is created here but not started. The review-finished delegate is not taken
        /// here because ReviewData supplies it on each call.
        /// </summary>
        public Actions(DelegateUpdateSyncStatus delUpdateSyncStatus,
                        DelegateUpdateSyncFinished delUpdateSyncFinished)
        {

            checkConnectionTimer = CreateConnectionTimer();

            ipcMessage = new IPCMessage();
            syncSummary = new SyncSummary();
            syncParams = new SyncParams();
            uiMesssage = new UIMessage();

            m_delUpdateSyncStatus = delUpdateSyncStatus;
            m_delUpdateSyncFinished = delUpdateSyncFinished;
        }
        //Sync
        public void SyncNow(ArrayList databaseNames, ArrayList userNames)
        {
                SendMessageToPELTERIASync("MUPSyncNow", databaseNames, userNames);
        }



        /// <summary> Send all the current unset activities and contacts to
        /// the server, without syncing.
        /// </summary>
        public void SendAllData(ArrayList databaseNames, ArrayList userNames)
        {
            {
                SendMessageToPELTERIASync("MUPSendAllData", databaseNames, userNames);
            }

        }

        /// <summary> Send all the current unset activities to
        /// the server. This is a virtual sync just for activities,
        /// and no reviewing is done.
        /// </summary>
        public void SendAllActivities(ArrayList databaseNames, ArrayList userNames)
        {
            {

                SendMessageToPELTERIASync("MUPSendAllActivities", databaseNames, userNames);
            }

        }

        /// <summary> Send all the current unset activities and contacts to
        /// the server, get an updated copy down, and update the current data.
        /// </summary>
        public void ReviewData(ArrayList databaseNames, ArrayList userNames, DelegateUpdateReviewFinished delUpdateReviewFinished)
        {
            {
                // The delegate is stored before sending, so a reply that arrives quickly already
                // finds the delegate for this request.
                m_delUpdateReviewFinished = delUpdateReviewFinished;

                SendMessageToPELTERIASync("MUPReviewData", databaseNames, userNames);
                m_isReviewInProcess = true;

            }

        }

        /// <summary> Cancel the current review process, if any,  
        /// </summary>
        public void CancelReviewData(bool stopTimer)
        {

            // Both list arguments are null, which also clears the lists in the shared SyncParams.
            // The timer keeps running unless stopTimer is true, and the review flag is not cleared
            // here. Without further progress, a later tick can still report ConnectionLost.
            ipcMessage = CreateIPCMessage("CancelReviewData", null, null);
            msgDispatcherMUP.Send(ipcMessage, false);
            if (stopTimer)
                checkConnectionTimer.Stop();

        }

        /// <summary> Cancel the current sync process, if any,  
        /// </summary>
        public void CancelSync(bool stopTimer)
        {

            // Sync is cancelled with the CancelSendAllData action, sent the same way as in
            // CancelReviewData.
            ipcMessage = CreateIPCMessage("CancelSendAllData", null, null);
            msgDispatcherMUP.Send(ipcMessage, false);
            if (stopTimer)
                checkConnectionTimer.Stop();

        }


        #region Notification methods
        /// <summary>
        /// All three stages are accepted with no action. Results reach the application through the
        /// SyncInProcess, SyncFailed and SyncStatusInfo callbacks.
        /// </summary>
        public void NotifyAboutSendAllDataProcessing(UIMessage uiMessage)
        {
            switch (uiMessage.Notification)
            {
                case ProcessingType.Starting:

                    break;
                case ProcessingType.InProcess:

                    break;

                case ProcessingType.Finishing:

                    break;
            }
        }

        public void NotifyAboutSendAllActivitiesProcessing(UIMessage uiMessage)
        {
            switch (uiMessage.Notification)
            {
                case ProcessingType.Starting:

                    break;
                case ProcessingType.InProcess:

                    break;

                case ProcessingType.Finishing:

                    break;
            }
        }

        public void NotifyAboutSyncNowProcessing(UIMessage uiMessage)
        {
            switch (uiMessage.Notification)
            {
                case ProcessingType.Finishing:
                    break;
            }
        }


        public void NotifyAboutReviewDataProcessing(UIMessage uiMessage)
        {
            switch (uiMessage.Notification)
            {
                case ProcessingType.Starting:
                    updateReviewFinished(uiMessage);
                    break;
            }
        }


        /// <summary>
        /// SyncInProcess and ConnectionEstablish only count as a heartbeat for the timer.
        /// AlreadySyncInProcess ends the request the same way as success: the timer stops and the
        /// sync-finished delegate fires.
        /// </summary>
        public void NotifyAboutSyncInProcess(UIMessage uiMessage)
        {
            switch (uiMessage.Notification)
            {

                case ProcessingType.SyncInProcess:
                case ProcessingType.ConnectionEstablish:
                    isConnectionAlive = true;
                    break;

                case ProcessingType.AlreadySyncInProcess:
                case ProcessingType.SyncSuccess:
                    checkConnectionTimer.Stop();
                    updateSyncFinished(uiMessage);
                    break;
            }
        }


        /// <summary>
        /// Unlike the sync path, AlreadyReviewInProcess only stops the timer. The review flag stays
        /// set and the review-finished delegate is not called.
        /// </summary>
        public void NotifyAboutReviewInProcess(UIMessage uiMessage)
        {
            switch (uiMessage.Notification)
            {
                case ProcessingType.ReviewInProcess:
                case ProcessingType.ConnectionReviewEstablish:

                    isConnectionAlive = true;
                    break;

                case ProcessingType.AlreadyReviewInProcess:
                    checkConnectionTimer.Stop();
                    break;

                case ProcessingType.ReviewSuccess:
                    checkConnectionTimer.Stop();
                    updateReviewFinished(uiMessage);
                    break;
            }
        }



        public void NotifyAboutReviewFailure(UIMessage uiMessage)
        {
            switch (uiMessage.Notification)
            {
                case ProcessingType.ReviewFailed:
                case ProcessingType.ReviewHasErrors:
                    checkConnectionTimer.Stop();
                    updateReviewFinished(uiMessage);
                    break;
            }

        }

        public void NotifyAboutSyncFailure(UIMessage uiMessage)
        {
            switch (uiMessage.Notification)
            {
                case ProcessingType.SyncFailed:
                case ProcessingType.SyncHasErrors:
                    updateSyncFinished(uiMessage);
                    checkConnectionTimer.Stop();
                    break;
                case ProcessingType.SyncCancelled:
                    updateSyncFinished(uiMessage);
                    checkConnectionTimer.Stop();
                    break;
            }
        }

        /// <summary>
        /// Every status message goes straight to the application and also marks a sync as running
        /// through updateSyncStatus. A later ConnectionLost therefore reports sync finished.
        /// </summary>
        public void NotifyAboutSyncStatus(UIMessage uiMessage)
        {
            updateSyncStatus(uiMessage);
        }
        #endregion

        /// <summary>Calls the App's delegate method to update the review finished.</summary>
        private void updateReviewFinished(UIMessage message)
        {
            m_isReviewInProcess = false;
            if (m_delUpdateReviewFinished != null)
                m_delUpdateReviewFinished(message);
        }

        /// <summary>Calls the App's delegate method to update the sync status.</summary>
        private void updateSyncStatus(UIMessage message)
        {
            m_isSyncInProcess = true;
            if (m_delUpdateSyncStatus != null)
                m_delUpdateSyncStatus(message);
        }


        /// <summary>Calls the app's delegate method to update the sync finished.</summary>
        private void updateSyncFinished(UIMessage message)
        {
            m_isSyncInProcess = false;
            if (m_delUpdateSyncFinished != null)
                m_delUpdateSyncFinished(message);
        }


        public void InitiateMessageDispatcher()
        {
            // Calling this again while a dispatcher exists does nothing, which is why every send
            // can call it.
            if (msgDispatcherMUP == null)
            {
                // The dispatcher is given this object. The second string in each pair is the name
                // of a public Notify method above, so the two must stay in step. Queues are
                // cleared only after all pairs are registered.
                msgDispatcherMUP = new MessageDispatcher(SenderType.MUP, this, true);
                msgDispatcherMUP.AddCallBackMethod("SendAllData", "NotifyAboutSendAllDataProcessing");
                msgDispatcherMUP.AddCallBackMethod("SendAllActivities", "NotifyAboutSendAllActivitiesProcessing");
                msgDispatcherMUP.AddCallBackMethod("SyncNow", "NotifyAboutSyncNowProcessing");


                msgDispatcherMUP.AddCallBackMethod("SyncInProcess", "NotifyAboutSyncInProcess");
                msgDispatcherMUP.AddCallBackMethod("SyncFailed", "NotifyAboutSyncFailure");
                msgDispatcherMUP.AddCallBackMethod("SyncStatusInfo", "NotifyAboutSyncStatus");

                msgDispatcherMUP.AddCallBackMethod("ReviewData", "NotifyAboutReviewDataProcessing");
                msgDispatcherMUP.AddCallBackMethod("ReviewInProcess", "NotifyAboutReviewInProcess");
                msgDispatcherMUP.AddCallBackMethod("ReviewFailed", "NotifyAboutReviewFailure");

                msgDispatcherMUP.ClearQueues();
            }
        }

        public void FinalizeMessageDispatcher()
        {
            if (msgDispatcherMUP != null)
            {
                // Setting the field back to null lets the next send or InitiateMessageDispatcher
                // call build a fresh dispatcher and register all callbacks again.
                msgDispatcherMUP.Dispose();
                msgDispatcherMUP = null;
            }
        }

        private void SendMessageToPELTERIASync(string actionName,
            ArrayList databaseNames, ArrayList userNames)
        {

            IPCMessage ipcMessage = null;
            // Both branches build and send the message the same way. They differ only in that a
            // non-review action records the lists and marks a sync as running, while MUPReviewData
            // marks a review as running.
            if (actionName != "MUPReviewData")
            {
                ipcMessage = CreateIPCMessage(actionName, databaseNames, userNames);
                InitiateMessageDispatcher();

                msgDispatcherMUP.Send(ipcMessage, false);

                m_databaseNames = databaseNames;
                m_userNames = userNames;
                m_isSyncInProcess = true;
            }
            else
            {
                ipcMessage = CreateIPCMessage(actionName, databaseNames, userNames);
                InitiateMessageDispatcher();

                msgDispatcherMUP.Send(ipcMessage, false);
                m_isReviewInProcess = true;
            }

            // The heartbeat flag is not reset here. A true value left from an earlier run lets the
            // first tick pass.
            checkConnectionTimer.Start();
        }


        private IPCMessage CreateIPCMessage(string actionName, ArrayList databaseNames, ArrayList userNames)
        {
            syncParams.DatabaseNamesList = databaseNames;
            syncParams.PELTERIAUserNamesList = userNames;
            ipcMessage.Action = actionName;
            ipcMessage.Body = syncParams;
            ipcMessage.Sender = "HHCMUP";
            ipcMessage.Receiver = "PELTERIASyncManager";
            ipcMessage.SentTime = DateTime.Now;

            return ipcMessage;
        }

        /// <summary>
        /// Unlike the overload above, the body here is the argument array itself, and the shared
        /// SyncParams is left untouched.
        /// </summary>
        private IPCMessage CreateIPCMessage(string actionName, object[] args)       
        {
            ipcMessage.Action = actionName;
            ipcMessage.Body = args;
            ipcMessage.Sender = "HHCMUP";
            ipcMessage.Receiver = "PELTERIASyncManager";
            ipcMessage.SentTime = DateTime.Now;

            return ipcMessage;
        }

        /// <summary>
        /// The timer calls this on each tick. Example with the 20-second interval: a send at 0 s
        /// and a SyncInProcess at 5 s make the tick at 20 s clear the flag and return true. If
        /// nothing arrives by 40 s, that tick stops the timer, reports ConnectionLost to the sync
        /// and/or review delegate marked running, and returns false so the timer stays off.
        /// </summary>
        public bool CheckConnection()
        {
            if (!isConnectionAlive)
            {
                checkConnectionTimer.Stop();
                uiMesssage.Notification = ProcessingType.ConnectionLost;
                uiMesssage.SyncSummary = syncSummary;
                // This uses the shared SyncSummary, so its LastTimeSync is overwritten with the
                // time the loss was detected.
                uiMesssage.SyncSummary.LastTimeSync = DateTime.Now;

                if (m_isSyncInProcess)
                    updateSyncFinished(uiMesssage);
                if (m_isReviewInProcess)
                    updateReviewFinished(uiMesssage);
                return false;
            }
            else
            {
                isConnectionAlive = false;
                return true;
            }
        }


        private CheckConnectionTimer CreateConnectionTimer()
        {
            double waitTime = 20000; //wait 20 seconds
            CheckConnectionTimer result = null;
            
            result = new CheckConnectionTimer(waitTime, this);
            return result;
        }

    }



    /// <summary>
    /// Wraps a repeating System.Timers.Timer that calls Actions.CheckConnection. No synchronizing
    /// object is set, so Elapsed runs on a thread-pool thread, and the delegates it triggers may
    /// run off the thread that started the sync.
    /// </summary>
    public class CheckConnectionTimer
    {

        private System.Timers.Timer timer;
        private Actions m_actions = null;



        /// <summary>
        /// This leaves the timer null. Start and Stop work only on an instance made by the other
        /// constructor.
        /// </summary>
        public CheckConnectionTimer()
        {

        }


        /// <summary>
        /// Create a repeating timer
        /// </summary>
        /// <param name="waitTime"></param>
        /// <param name="actions"></param>
        public CheckConnectionTimer(double waitTime, Actions actions)
        {
            m_actions = actions;
            // we need a repeating timer
            timer = new System.Timers.Timer(waitTime);
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
        }



        public void Start()
        {

            timer.Start();
        }
        public void Stop()
        {

            timer.Stop();
        }


        /// <summary>
        /// Check Connection and notify if it's dead
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs ea)
        {
            try
            {
                // The timer is disabled during the check so ticks cannot overlap, and re-enabled
                // only while the connection is alive. If the check throws, the exception is caught
                // and the timer stays disabled until Start is called again.
                timer.Enabled = false;
                if(m_actions.CheckConnection())
                    timer.Enabled = true;


            }
            catch (Exception e)
            {
                string s = e.Message;

            }
        }





    }


    #region Data Structure
    /// <summary>
  /// Message data transferred by the IPS.
  /// </summary>
    [Serializable]
    public class IPCMessage
    {
        /// <summary>
        /// This holds either a SyncParams or an object array, depending on which CreateIPCMessage
        /// overload built the message.
        /// </summary>
        public object Body;
        public string Sender;
        public string Receiver;
        public string Action;
        public DateTime SentTime;
        public string MessageID;

        /// <summary>
        /// Strings start empty rather than null. SentTime keeps its default value until
        /// CreateIPCMessage sets it.
        /// </summary>
        public IPCMessage()
        {
            Body = null;
            Sender = "";
            Receiver = "";
            Action = "";
            MessageID = "";
        }
    }
    #endregion
}
