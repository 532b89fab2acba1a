using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.CommunicationManager
{
    /// <summary>
    /// One side of an MSMQ conversation: sends IPC messages through the queue pair of its sender type
    /// and, when listening, calls on its target the method registered for the action of each message received.
    ///   MUP            (console)                 reads HHCUIOutcoming,   writes HHCUIIncoming
    ///   SyncEngine/SYNC/SUP (sync engine to UI)  reads HHCUIIncoming,    writes HHCUIOutcoming
    ///   SDP            (sync manager)            reads HHCSyncIncoming,  writes HHCSyncOutcoming
    ///   SDS            (data sender)             reads HHCSyncOutcoming, writes HHCSyncIncoming
    /// A callback method takes no argument, the message body, or the body and the message id (to SendBack to).
    /// </summary>
    public class MessageDispatcher : IDisposable
    {
        /// <summary>
        /// Sender name of the console; the sync engine answers messages carrying it with a
        /// connection notice.
        /// </summary>
        private const string MUPSender = "HHCMUP";

        private SenderType m_senderType;
        private object m_target;
        private Hashtable m_callBackMethods = new Hashtable();
        private CommunicationMgr m_communicationMgr;

        public MessageDispatcher(SenderType senderType, object target, bool isListening)
        {
            m_senderType = senderType;
            m_target = target;
            m_communicationMgr = new CommunicationMgr(this, isListening);
            try
            {
                switch (senderType)
                {
                    case SenderType.MUP:
                        m_communicationMgr.InitializeQueuesForUI();
                        break;
                    case SenderType.SDP:
                        m_communicationMgr.InitializeQueuesForSyncDataProcessor();
                        break;
                    case SenderType.SDS:
                        m_communicationMgr.InitializeQueuesForSyncDataSender();
                        break;
                    // SyncEngine, SYNC and SUP all share the sync engine's queues.
                    default:
                        m_communicationMgr.InitializeQueuesForSyncEngine();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the message text is kept; the inner exception and its stack are dropped.
                throw new MSMQInitializationFailedException(ex.Message);
            }
        }

        /// <summary>
        /// Messages with the given action call the target's method of the given name.
        /// </summary>
        public void AddCallBackMethod(string action, string methodName)
        {
            // A later registration for the same action replaces the earlier one: one method per
            // action.
            m_callBackMethods[action] = methodName;
        }

        public void Send(IPCMessage ipcMessage)
        {
            // Sends share one lock so messages from several threads are written to the queue one
            // at a time.
            lock (m_communicationMgr)
                m_communicationMgr.Send(ipcMessage);
        }

        /// <summary>
        /// Sends and, if waitForResponse, returns the message sent back correlated to it (null if none came).
        /// </summary>
        public IPCMessage Send(IPCMessage ipcMessage, bool waitForResponse)
        {
            lock (m_communicationMgr)
                return m_communicationMgr.Send(ipcMessage, waitForResponse);
        }

        public void SendBack(IPCMessage ipcMessage)
        {
            lock (m_communicationMgr)
                m_communicationMgr.SendBack(ipcMessage);
        }

        public void ClearQueues()
        {
            m_communicationMgr.ClearQueues();
        }

        /// <summary>
        /// Called by the listener for each message received.
        /// </summary>
        public void ProcessMessage(IPCMessage ipcMessage)
        {
            if (ipcMessage == null)
                return;
            // The connection notice goes out before any callback, so the console gets it even when
            // no callback exists or the callback throws.
            if (m_senderType == SenderType.SyncEngine && ipcMessage.Sender == MUPSender)
                AnswerConnectionEstablish(ipcMessage);

            string methodName = (string)m_callBackMethods[ipcMessage.Action];
            // GetMethod finds public methods only, and throws AmbiguousMatchException if the name
            // is overloaded.
            MethodInfo method = (methodName == null || m_target == null) ? null : m_target.GetType().GetMethod(methodName);
            if (method == null)
            {
                Debug.WriteLine("MessageDispatcher:ProcessMessage: no callback for action " + ipcMessage.Action);
                return;
            }

            // Null args suits a parameterless method; with three or more parameters Invoke throws
            // a parameter count error.
            object[] args = null;
            int paramCount = method.GetParameters().Length;
            if (paramCount == 1)
                args = new object[] { ipcMessage.Body };
            else if (paramCount == 2)
                args = new object[] { ipcMessage.Body, ipcMessage.MessageID };
            // An exception in the callback reaches the caller wrapped in
            // TargetInvocationException.
            method.Invoke(m_target, args);
        }

        /// <summary>
        /// The sync engine tells the console it got its request: the console's connection check
        /// (Actions.CheckConnection) counts the sync or review as alive once this arrives.
        /// </summary>
        private void AnswerConnectionEstablish(IPCMessage request)
        {
            bool isReview = request.Action == "MUPReviewData" || request.Action == "CancelReviewData";
            UIMessage uiMessage = new UIMessage();
            uiMessage.Notification = isReview ? ProcessingType.ConnectionReviewEstablish : ProcessingType.ConnectionEstablish;

            IPCMessage answer = new IPCMessage();
            answer.Action = isReview ? "ReviewInProcess" : "SyncInProcess";
            answer.Body = uiMessage;
            answer.Sender = "PELTERIASyncManager";
            answer.Receiver = MUPSender;
            answer.SentTime = DateTime.Now;
            // Goes through the same lock as other sends; the lock is reentrant on this thread.
            Send(answer);
        }

        public void Dispose()
        {
            // A second Dispose does nothing; a Send after Dispose throws, since locking on null
            // raises ArgumentNullException.
            if (m_communicationMgr != null)
            {
                m_communicationMgr.FinalizeQueues();
                m_communicationMgr = null;
            }
        }
    }
}
