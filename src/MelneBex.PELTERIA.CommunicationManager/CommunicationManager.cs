/*
 * Builds a two-way message channel over a pair of local private message queues and dispatches
 * incoming messages to a MessageDispatcher. Each Initialize method opens or creates the same two
 * queues with the roles swapped, so one side's outgoing queue is the other side's incoming one.
 * Queue setup retries once a second and grants full control to the local administrators and users
 * groups, with group names picked by culture or looked up by SID. Send writes to the outgoing
 * queue. SendBack replies to a dispatched message by setting its CorrelationId to the transport id
 * that DispatchMessage stamped on it, so a caller of Send with waitForResponse can match the reply
 * with ReceiveByCorrelationID. All reads go through a formatter whose binder lets only PELTERIA
 * message types and ArrayList be deserialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Management;
using System.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using MelneBex.PELTERIA.Shared;
using System.Diagnostics;

namespace MelneBex.PELTERIA.CommunicationManager
{
	/// <summary>
	/// Implements a queue reader that listens to a queue and dispatch messages.
	/// </summary>
	public class CommunicationMgr : MSMQListener
	{
        /// <summary>
        /// Set by the constructor; when true, each Initialize method calls StartListening once the
        /// queues are set up.
        /// </summary>
        private bool m_isListening;
        /// <summary>
        /// Receives every message that DispatchMessage decodes; the parameterless constructor
        /// leaves it null.
        /// </summary>
        private MessageDispatcher m_msgDispatcher;

        /// <summary>
        /// The UI pair: the sync engine reads HHCUIIncoming and writes HHCUIOutcoming, and the UI
        /// does the reverse, so each side's sends arrive in the other's input.
        /// </summary>
        private string HHCUIIncomingPath = @".\private$\HHCUIIncoming";
        private string HHCUIOutcomingPath = @".\private$\HHCUIOutcoming";

        /// <summary>
        /// The sync pair works the same way: the data processor reads HHCSyncIncoming and the data
        /// sender reads HHCSyncOutcoming.
        /// </summary>
        private string PELTERIASyncIncomingPath = @".\private$\HHCSyncIncoming";
        private string PELTERIASyncOutcomingPath = @".\private$\HHCSyncOutcoming";

        //groups names could be different on not french/ensglish systems
        private string administratorsGroupName = "Administrators";
        private string usersGroupName = "Users";
        /// <summary>
        /// Well-known SIDs of the built-in Administrators and Users groups; RetrieveGroupNames
        /// matches on them because the group names are localized and the SIDs are not.
        /// </summary>
        private string administratorsSID = "S-1-5-32-544";
        private string usersSID = "S-1-5-32-545";
        /// <summary>
        /// Filled by the constructor with the Windows account name; only the French branch of
        /// InitializeQueues grants rights to it.
        /// </summary>
        private string currentPrincipalName = "";

        /// <summary>
        /// Declared as BinaryMessageFormatter but holds an IPCMessageFormatter; it is assigned
        /// through Message.Formatter, an IMessageFormatter, so reads reach the type-checking Read.
        /// </summary>
        private BinaryMessageFormatter m_bmfMessageFormatter = new IPCMessageFormatter();
        private Message message = new System.Messaging.Message();

		#region ctor
        public CommunicationMgr() { }
        /// <summary>
        /// Fixes the group names used for queue permissions from the thread culture and captures
        /// the current account name.
        /// </summary>
        public CommunicationMgr(MessageDispatcher msgDispatcher, bool isListening)
        {
            this.m_msgDispatcher = msgDispatcher;
            this.m_isListening = isListening;

            // Makes the UI culture follow the regional culture, so the "fr" test here and in
            // InitializeQueues follows the format settings; this affects only the constructing
            // thread.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.AppDomain CurrentDomain = System.AppDomain.CurrentDomain;
            // With the WindowsPrincipal policy the principal read next is a Windows principal, so
            // its Identity.Name is the logged-on account.
            CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
            System.Security.Principal.IPrincipal SecurityPrincipal = System.Threading.Thread.CurrentPrincipal;
            currentPrincipalName = SecurityPrincipal.Identity.Name;
            // Any French culture name, for example "fr-FR" or "fr-CA", gives the French group
            // names; every other culture gives the English ones.
            if (ci.Name.StartsWith("fr"))
            {
                administratorsGroupName = "Administrateurs";
                usersGroupName = "Utilisateurs";
            }
            else
            {
                administratorsGroupName = "Administrators";
                usersGroupName = "Users";
            }
        }
		#endregion 

		#region public methods

        /// <summary>
        /// Sync engine side of the UI pair; the UI must call InitializeQueuesForUI for messages to
        /// flow both ways.
        /// </summary>
        public void InitializeQueuesForSyncEngine()
        {
            InitializeQueues(HHCUIIncomingPath, HHCUIOutcomingPath);
            if (m_isListening)
                StartListening();
        }

        public void InitializeQueuesForUI()
        {
            InitializeQueues(HHCUIOutcomingPath, HHCUIIncomingPath);
            if (m_isListening)
                StartListening();
        }

        public void InitializeQueuesForSyncDataProcessor()
        {
            InitializeQueues(PELTERIASyncIncomingPath, PELTERIASyncOutcomingPath);
            if (m_isListening)
                StartListening();
        }

        /// <summary>
        /// Mirror of InitializeQueuesForSyncDataProcessor: reads what the processor writes and
        /// writes what it reads.
        /// </summary>
        public void InitializeQueuesForSyncDataSender()
        {
            InitializeQueues(PELTERIASyncOutcomingPath, PELTERIASyncIncomingPath);
            if (m_isListening)
                StartListening();
        }

        /// <summary>
        /// Requires a prior Initialize call, since both queue fields are null until then and again
        /// after this method. Listening stops before the queues are disposed so the listener no
        /// longer reads them.
        /// </summary>
        public void FinalizeQueues()
        {
            StopListening();
            msgQueueIn.Dispose();
            msgQueueOut.Dispose();
            msgQueueIn = null;
            msgQueueOut = null;
        }

        /// <summary>
        /// Opens or creates both queues, sets binary formatting and reading of CorrelationId and
        /// Label, and grants full control to the groups. Any exception restarts the whole attempt
        /// after one second. The counter i is 0 on the first failure and the method rethrows when a
        /// failure finds i above 60, so the 62nd failed attempt, after 61 waits, ends it.
        /// </summary>
        private void InitializeQueues(string pelteriaIncomingPath, string pelteriaOutcomingPath)
        {
            // Despite its name, true means both queues are ready; it is set only as the last
            // statement of the try, so it is still false in every catch and the i check alone
            // decides between retrying and rethrowing.
            bool queuesAreNotInitized = false;
            // Only the non-French branch reads this, to look up group names by SID after the first
            // failure.
            bool catchMessageQueueExceptionAtLeastOne = false;
            // Limits the WMI group lookup to one run per call.
            bool retrieveGroupNamesFlag = true;

            int i = 0;
            // Read from the calling thread, so a thread other than the constructing one may take
            // the other branch.
            CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;

            //initialize the queues
            Debug.WriteLine("InitializeQueues");

            // The French branch keeps the culture-based names for the whole loop and also grants
            // rights to the current account.
            if (ci.Name.StartsWith("fr"))
            {
                while (!queuesAreNotInitized)
                {
                    Debug.WriteLine("\t\tInitializeQueues - Queues are not initialized");
                    try
                    {
                        Debug.WriteLine("\t\tcurrentPrincipalName: " + currentPrincipalName);
                        if (MessageQueue.Exists(pelteriaIncomingPath))
                        {
                            Debug.WriteLine("\t\tMessageQueue exist: pelteriaIncomingPath");
                            msgQueueIn = new MessageQueue(pelteriaIncomingPath);
                            msgQueueIn.Formatter = new BinaryMessageFormatter();
                            msgQueueIn.MessageReadPropertyFilter.CorrelationId = true;
                            msgQueueIn.MessageReadPropertyFilter.Label = true;
                            // If a localized name is refused, the English names are tried; a
                            // failure there too reaches the outer catch and a retry.
                            try
                            {
                                SetFullControl(msgQueueIn, administratorsGroupName);
                                SetFullControl(msgQueueIn, usersGroupName);
                                SetFullControl(msgQueueIn, currentPrincipalName);
                            }
                            catch(Exception exa)
                            {
                                Debug.WriteLine("\t\t\t" + exa.Message + ". Roll back to default names Administrators and Users.");
                                SetFullControl(msgQueueIn, "Administrators");
                                SetFullControl(msgQueueIn, "Users");
                                SetFullControl(msgQueueIn, currentPrincipalName);
                            }
                            Debug.WriteLine("\t\t/MessageQueue exist: pelteriaIncomingPath - permissions set");
                        }
                        else
                        { // Create the Queue if it does not exist.
                            Debug.WriteLine("\t\tMessageQueue not exist: pelteriaIncomingPath - create");
                            // False creates a non-transactional queue.
                            msgQueueIn = MessageQueue.Create(pelteriaIncomingPath, false);//nontransactional
                            msgQueueIn.Formatter = new BinaryMessageFormatter();
                            msgQueueIn.MessageReadPropertyFilter.CorrelationId = true;
                            msgQueueIn.MessageReadPropertyFilter.Label = true;
                            try
                            {
                                SetFullControl(msgQueueIn, administratorsGroupName);
                                SetFullControl(msgQueueIn, usersGroupName);
                                SetFullControl(msgQueueIn, currentPrincipalName);
                            }
                            catch(Exception exb)
                            {
                                Debug.WriteLine("\t\t\t" + exb.Message + ". Roll back to default names Administrators and Users.");
                                SetFullControl(msgQueueIn, "Administrators");
                                SetFullControl(msgQueueIn, "Users");
                                SetFullControl(msgQueueIn, currentPrincipalName);
                            }
                            Debug.WriteLine("\t\t/MessageQueue not exist: pelteriaIncomingPath - created");
                        }

                        if (MessageQueue.Exists(pelteriaOutcomingPath))
                        {
                            Debug.WriteLine("\t\tMessageQueue exist: pelteriaOutcomingPath");
                            msgQueueOut = new MessageQueue(pelteriaOutcomingPath);
                            msgQueueOut.Formatter = new BinaryMessageFormatter();
                            msgQueueOut.MessageReadPropertyFilter.CorrelationId = true;
                            msgQueueOut.MessageReadPropertyFilter.Label = true;
                            try
                            {
                                SetFullControl(msgQueueOut, administratorsGroupName);
                                SetFullControl(msgQueueOut, usersGroupName);
                                SetFullControl(msgQueueOut, currentPrincipalName);
                            }
                            catch(Exception exi)
                            {
                                Debug.WriteLine("\t\t\t" + exi.Message + ". Roll back to default names Administrators and Users.");
                                SetFullControl(msgQueueOut, "Administrators");
                                SetFullControl(msgQueueOut, "Users");
                                SetFullControl(msgQueueOut, currentPrincipalName);
                            }
                            Debug.WriteLine("\t\t/MessageQueue exist: pelteriaOutcomingPath - permissions set");
                        }
                        else
                        { // Create the Queue if it does not exist.
                            Debug.WriteLine("\t\tMessageQueue not exist: pelteriaOutcomingPath - create");
                            msgQueueOut = MessageQueue.Create(pelteriaOutcomingPath, false);//nontransactional
                            msgQueueOut.Formatter = new BinaryMessageFormatter();
                            msgQueueOut.MessageReadPropertyFilter.CorrelationId = true;
                            msgQueueOut.MessageReadPropertyFilter.Label = true;
                            try
                            {
                                SetFullControl(msgQueueOut, administratorsGroupName);
                                SetFullControl(msgQueueOut, usersGroupName);
                                SetFullControl(msgQueueOut, currentPrincipalName);
                            }
                            catch(Exception exo)
                            {
                                Debug.WriteLine("\t\t\t" + exo.Message + ". Roll back to default names Administrators and Users.");
                                SetFullControl(msgQueueOut, "Administrators");
                                SetFullControl(msgQueueOut, "Users");
                                SetFullControl(msgQueueOut, currentPrincipalName);
                            }
                            Debug.WriteLine("\t\t/MessageQueue not exist: pelteriaOutcomingPath - created");
                        }

                        // Reached only when both queues are set up and every permission call
                        // returned.
                        queuesAreNotInitized = true;
                    }
                    catch (MessageQueueException ex)
                    {
                        if (queuesAreNotInitized || i > 60)
                        {
                            Debug.WriteLine("\t\t\tCommunicationManager:InitializeQueues: MessageQueueException: " + ex.Message);
                            throw ex;
                        }
                        else
                        {
                            Debug.WriteLine("\t\tCommunicationManager:MessageQueueException" + ex.Message);
                            catchMessageQueueExceptionAtLeastOne = true;
                            // Each failed attempt waits one second before the whole setup, both
                            // queues included, is redone.
                            Thread.Sleep(1000);
                            i++;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (queuesAreNotInitized || i > 60)
                        {
                            Debug.WriteLine("\t\t\tCommunicationManager:InitializeQueues: Exception" + ex.Message);
                            throw ex;
                        }
                        else
                        {
                            Debug.WriteLine("\t\tCommunicationManager:Exception" + ex.Message);
                            catchMessageQueueExceptionAtLeastOne = true;
                            Thread.Sleep(1000);
                            i++;
                        }
                    }
                }
                Debug.WriteLine("/InitializeQueues");
            }
            else
            {
                #region NOT fr
                while (!queuesAreNotInitized)
                {
                    Debug.WriteLine("\t\tInitializeQueues - Queues are not initialized");
                    try
                    {
                        // A failure may come from group names that do not exist on this system, so
                        // after the first one the names are replaced by those found by SID.
                        if (catchMessageQueueExceptionAtLeastOne & retrieveGroupNamesFlag)
                        {
                            Debug.WriteLine("\t\t\tretrieveGroupNames");
                            // If a SID has no matching group the name becomes empty, and the
                            // permission calls that use it go on failing until the retries run
                            // out.
                            RetrieveGroupNames(ref administratorsGroupName, ref usersGroupName);
                            retrieveGroupNamesFlag = false;
                        }
                        Debug.WriteLine("\t\tadministratorsGroupName: " + administratorsGroupName);
                        Debug.WriteLine("\t\tusersGroupName: " + usersGroupName);

                        if (MessageQueue.Exists(pelteriaIncomingPath))
                        {
                            Debug.WriteLine("\t\tMessageQueue exist: pelteriaIncomingPath");
                            msgQueueIn = new MessageQueue(pelteriaIncomingPath);
                            msgQueueIn.Formatter = new BinaryMessageFormatter();
                            msgQueueIn.MessageReadPropertyFilter.CorrelationId = true;
                            msgQueueIn.MessageReadPropertyFilter.Label = true;
                            // Unlike the French branch, rights go only to the two groups, not to
                            // the current account.
                            SetFullControl(msgQueueIn, administratorsGroupName);
                            SetFullControl(msgQueueIn, usersGroupName);
                            Debug.WriteLine("\t\t/MessageQueue exist: pelteriaIncomingPath - permissions set");
                        }
                        else
                        { // Create the Queue if it does not exist.
                            Debug.WriteLine("\t\tMessageQueue not exist: pelteriaIncomingPath - create");
                            msgQueueIn = MessageQueue.Create(pelteriaIncomingPath, false);//nontransactional
                            msgQueueIn.Formatter = new BinaryMessageFormatter();
                            msgQueueIn.MessageReadPropertyFilter.CorrelationId = true;
                            msgQueueIn.MessageReadPropertyFilter.Label = true;
                            SetFullControl(msgQueueIn, administratorsGroupName);
                            SetFullControl(msgQueueIn, usersGroupName);
                            Debug.WriteLine("\t\t/MessageQueue not exist: pelteriaIncomingPath - created");
                        }

                        if (MessageQueue.Exists(pelteriaOutcomingPath))
                        {
                            Debug.WriteLine("\t\tMessageQueue exist: pelteriaOutcomingPath");
                            msgQueueOut = new MessageQueue(pelteriaOutcomingPath);
                            msgQueueOut.Formatter = new BinaryMessageFormatter();
                            msgQueueOut.MessageReadPropertyFilter.CorrelationId = true;
                            msgQueueOut.MessageReadPropertyFilter.Label = true;
                            SetFullControl(msgQueueOut, administratorsGroupName);
                            SetFullControl(msgQueueOut, usersGroupName);
                            Debug.WriteLine("\t\t/MessageQueue exist: pelteriaOutcomingPath - permissions set");
                        }
                        else
                        { // Create the Queue if it does not exist.
                            Debug.WriteLine("\t\tMessageQueue not exist: pelteriaOutcomingPath - create");
                            msgQueueOut = MessageQueue.Create(pelteriaOutcomingPath, false);//nontransactional
                            msgQueueOut.Formatter = new BinaryMessageFormatter();
                            msgQueueOut.MessageReadPropertyFilter.CorrelationId = true;
                            msgQueueOut.MessageReadPropertyFilter.Label = true;
                            SetFullControl(msgQueueOut, administratorsGroupName);
                            SetFullControl(msgQueueOut, usersGroupName);
                            Debug.WriteLine("\t\t/MessageQueue not exist: pelteriaOutcomingPath - created");
                        }

                        queuesAreNotInitized = true;
                    }
                    catch (MessageQueueException ex)
                    {
                        if (queuesAreNotInitized || i > 60)
                        {
                            Debug.WriteLine("\t\t\tCommunicationManager:InitializeQueues: MessageQueueException: " + ex.Message);
                            throw ex;
                        }
                        else
                        {
                            Debug.WriteLine("\t\tCommunicationManager:MessageQueueException" + ex.Message);
                            catchMessageQueueExceptionAtLeastOne = true;
                            Thread.Sleep(1000);
                            i++;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (queuesAreNotInitized || i > 60)
                        {
                            Debug.WriteLine("\t\t\tCommunicationManager:InitializeQueues: Exception" + ex.Message);
                            throw ex;
                        }
                        else
                        {
                            Debug.WriteLine("\t\tCommunicationManager:Exception" + ex.Message);
                            catchMessageQueueExceptionAtLeastOne = true;
                            Thread.Sleep(1000);
                            i++;
                        }
                    }
                }
                Debug.WriteLine("/InitializeQueues");
                #endregion
            }
        }

        /// <summary>
        /// fires and forgets
        /// </summary>
        /// <param name="ipcMessage">the access to the object is shared between thread and application</param>
        public void Send(IPCMessage ipcMessage)
        {
            try
            {
                // The message is built on each call and not reused, for the reason in the existing
                // comment.
                Message message = new System.Messaging.Message(); // a Message sent again keeps its first body under Mono
                message.Formatter = m_bmfMessageFormatter;
                // A null argument sends a message with no body.
                if (ipcMessage != null)
                    message.Body = ipcMessage;
                message.Label = "";
                // Failures here are only written to debug output, so a lost message gives the
                // caller no sign.
                msgQueueOut.Send(message);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("CommunicationManager:Send: " + ex.Message);
            }
        }
        
        /// <summary>
        /// sends a message and waits for the reception of the correlative message
        /// </summary>
        /// <param name="ipcMessage">the access to the object is shared between thread and application</param>
        /// <param name="waitForResponse"></param>
        /// <returns></returns>
        public IPCMessage Send(IPCMessage ipcMessage, bool waitForResponse)
        {
            // Stays null when sending fails, when no reply is asked for, or when no reply is
            // found.
            IPCMessage resultMessage = null;
            try
            {
                Message message = new System.Messaging.Message(); // a Message sent again keeps its first body under Mono
                message.Formatter = m_bmfMessageFormatter;
                message.Body = ipcMessage;
                message.Label = "";
                msgQueueOut.Send(message);
                // The transport assigns message.Id during Send; the reply carries that id as its
                // CorrelationId via SendBack. Exceptions from the receive are caught below and
                // give null.
                if (waitForResponse)
                    resultMessage = ReceiveByCorrelationID(message.Id);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("CommunicationManager:Send(waitForResponse): " + ex.Message);
            }
            return resultMessage;
        }
        
        /// <summary>
        /// sends the message back to queue with the objective of correlating it with some other message
        /// </summary>
        /// <param name="ipcMessage"></param>
        public void SendBack(IPCMessage ipcMessage)
        {
            try
            {
                Message message = new System.Messaging.Message(); // a Message sent again keeps its first body under Mono
                message.Formatter = m_bmfMessageFormatter;
                // MessageID holds the transport id that DispatchMessage stamped on the request,
                // which ties this reply to the waiting sender.
                message.CorrelationId = ipcMessage.MessageID;
                // The "Correlated" label marks a message as a reply rather than a new request.
                message.Label = "Correlated";
                message.Body = ipcMessage;
                msgQueueOut.Send(message);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("CommunicationManager:SendBack: " + ex.Message);
            }
        }

        /// <summary>
        /// Purging the outgoing queue also drops messages not yet read by the other side, since it
        /// is that side's incoming queue.
        /// </summary>
        public void ClearQueues(){
            try
            {
                msgQueueOut.Purge();
                msgQueueIn.Purge();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("CommunicationManager:ClearQueues: " + ex.Message);
            }
        }
		#endregion

		#region protected methods
        /// <summary>
        /// Returns null when the incoming queue is empty or reading fails.
        /// </summary>
        public IPCMessage Receive()
        {
            Message lmessage;
            IPCMessage ipcMessage = null;
            try
            {
                // Checked first because MessageQueue.Receive() blocks until a message arrives.
                if (IsQueueEmpty(msgQueueIn) == false)
                {
                    lmessage = msgQueueIn.Receive();
                    // The message is given the type-checking formatter before Body is read, so
                    // only allowed types are deserialized.
                    lmessage.Formatter = m_bmfMessageFormatter;
                    ipcMessage = (IPCMessage)lmessage.Body;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("CommunicationManager:Receive: " + ex.Message);
            }
            return ipcMessage;
        }

        /// <summary>
        /// Returns null when IsMessageQueued reports no message with that correlation id. This
        /// method catches nothing, so a failing receive reaches the caller.
        /// </summary>
        public IPCMessage ReceiveByCorrelationID(string messageID)
        {
            Message lmessage;
            IPCMessage ipcMessage = null;
            Debug.WriteLine("\tReceiveByCorrelationID start: " + DateTime.Now.ToString());
            if (this.IsMessageQueued(msgQueueIn, messageID))
            {
                // Takes only the message whose CorrelationId equals messageID, leaving other
                // messages in the queue.
                lmessage = msgQueueIn.ReceiveByCorrelationId(messageID);
                lmessage.Formatter = m_bmfMessageFormatter;
                ipcMessage = (IPCMessage)lmessage.Body;
            }
            Debug.WriteLine("\t/ReceiveByCorrelationID end: " + DateTime.Now.ToString());
            return ipcMessage;
        }

        /// <summary>
        /// Decodes one message taken from the incoming queue and passes it to the dispatcher;
        /// errors from the body or the dispatcher are logged and not passed back.
        /// </summary>
        public override void DispatchMessage(Message lMessage)
        {
            IPCMessage ipcMessage = null;
            try
            {
                lMessage.Formatter = m_bmfMessageFormatter;
                ipcMessage = (IPCMessage)lMessage.Body;
                // Stamps the transport id on the payload so a handler can reply with SendBack and
                // reach a caller waiting in ReceiveByCorrelationID.
                ipcMessage.MessageID = lMessage.Id;

                m_msgDispatcher.ProcessMessage(ipcMessage);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("CommunicationManager:DispatchMessage: " + ex.Message);
            }
            finally
            {
                // Disposed in finally so the message is released whether or not decoding or
                // dispatch succeeds.
                lMessage.Dispose();
                lMessage = null;
            }
        }
        /// <summary>
        /// Gives the group or user full control of the queue. Mono's System.Messaging has no queue
        /// permissions (its queues belong to the local message broker): there is nothing to set.
        /// </summary>
        private void SetFullControl(MessageQueue queue, string name)
        {
            // Only NotImplementedException is swallowed, for the reason in the summary; any other
            // error, such as an unknown account name, goes to the caller.
            try
            {
                queue.SetPermissions(name, MessageQueueAccessRights.FullControl);
            }
            catch (NotImplementedException)
            {
            }
        }
        /// <summary>
        /// Enumerates the Win32_Group instances through WMI and takes the names of the groups whose
        /// SID matches the two well-known SIDs. Both names are cleared first, so a group not found
        /// leaves its name empty.
        /// </summary>
        private void RetrieveGroupNames(ref string administratorsGroupName, ref string usersGroupName)
		{
            // load the object representing an instance of the class
            ManagementClass mc = new ManagementClass("Win32_Group");

            // enumerate the group objects of the class Win32_Group
            ManagementObjectCollection moc = mc.GetInstances();
            administratorsGroupName = "";
            usersGroupName = "";
            // process all group objects found
            foreach (ManagementObject mo in moc)
            {
                if (mo["SID"].ToString() == administratorsSID)
                    administratorsGroupName = mo["Name"].ToString();//has been localized
                if (mo["SID"].ToString() == usersSID)
                    usersGroupName = mo["Name"].ToString();//has been localized
                // The loop ends as soon as both names are found.
                if (administratorsGroupName != "" && usersGroupName != "")
                {
                    break;
                }
            }
		}
		#endregion

        /// <summary>
        /// Writes as the BinaryMessageFormatter does, and reads back only the types that the console and the
        /// sync engine send one another (IPCMessage, its bodies and their lists): other local programs may write
        /// to the queues too.
        /// </summary>
        private class IPCMessageFormatter : BinaryMessageFormatter, IMessageFormatter
        {
            /// <summary>
            /// The class lists IMessageFormatter again, so interface calls, as made through
            /// Message.Formatter, reach this hiding Read and not the base one.
            /// </summary>
            public new object Read(Message message)
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new IPCMessageBinder();
                // Rewinds the body stream so the body can be read more than once.
                message.BodyStream.Position = 0;
                return formatter.Deserialize(message.BodyStream);
            }
        }

        private class IPCMessageBinder : SerializationBinder
        {
            /// <summary>
            /// Types from the assembly that defines IPCMessage are accepted by simple assembly
            /// name, whatever the version. GetType with true throws when the type name is unknown
            /// there.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Assembly pelteria = typeof(IPCMessage).Assembly;
                if (new AssemblyName(assemblyName).Name == pelteria.GetName().Name)
                    return pelteria.GetType(typeName, true);
                // ArrayList is matched by full type name alone, so it is accepted whichever
                // assembly name the stream gives.
                if (typeName == typeof(ArrayList).FullName)
                    return typeof(ArrayList);
                // Any other type stops deserialization, and the reader receives this
                // SerializationException.
                throw new SerializationException("CommunicationManager: " + typeName + " is not a type of the PELTERIA messages.");
            }
        }
	}
}
