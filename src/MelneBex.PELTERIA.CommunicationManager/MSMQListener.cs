using System;
using System.Messaging;
using System.Threading;
using MelneBex.PELTERIA.Shared;
using System.Diagnostics;

namespace MelneBex.PELTERIA.CommunicationManager
{
	/// <summary>
	/// Polls msgQueueIn on its own thread and hands each received message to DispatchMessage, which
	/// subclasses override.
	/// </summary>
	public class MSMQListener
	{
		// 'Receive from' queue
		public MessageQueue msgQueueIn = null;
		// 'Return OUT' queue
		public MessageQueue msgQueueOut = null;
		
		private ThreadStart entryPoint = null;
		protected Thread messageListener = null;
		private Message message = null;
		private TimeSpan m_ts1 = new TimeSpan(0, 0, 1);
		private TimeSpan m_ts10 = new TimeSpan(0, 0, 20);

		#region Constructor
		public MSMQListener()
		{
		}
		#endregion

		#region Groups Thread Methods
		public void StartListening()
		{
			entryPoint = new ThreadStart(Listen);
			messageListener = new Thread(entryPoint);
			messageListener.Name = "Message Listener";
			// A background thread does not keep the process alive once the foreground threads end.
			messageListener.IsBackground = true;
			messageListener.Start();
		}
		public void StopListening()
		{
			// Interrupt takes effect when the thread next blocks in Sleep or a wait; Listen then
			// catches it and returns.
			if(messageListener != null)
				messageListener.Interrupt();
		}
		#endregion

		#region Listening Routines
		private void Listen()
		{
			DispatchMessageDelegate delegateDispatch = new DispatchMessageDelegate(DispatchMessage);

			while(true) // loop forever.
			{
				try
				{
					// Each pass sleeps 200 ms after a receive, so at most about 5 messages a
					// second are taken.
					if(this.IsQueueEmpty(msgQueueIn) == false)
					{
						message = msgQueueIn.Receive(); // gets the first message in the queue.
						// The dispatch runs on a thread-pool thread, so dispatches can overlap and
						// finish out of order.
						delegateDispatch.BeginInvoke(message, null, null); // begins asynchronous execution of the method.
					}
					System.Threading.Thread.Sleep(200);
				}
				catch(MessageQueueException eMessageQueueException)
				{
					string sMessage = eMessageQueueException.ToString();
				}
				catch(ThreadInterruptedException)
				{
					if(message != null)
						message.Dispose();
					return;
				}
				catch(Exception eException)
				{
					string sMessage = eException.ToString();
					GlobalUtils.WriteToApplicationLog("Exception:Listen: "+sMessage, System.Diagnostics.EventLogEntryType.Error);
				}
			}
			// Explicitly calling Thread.exit() shouldn't be neccessary here.
		}
		#endregion

		#region Helpers
		// Is a specific queue empty
		public bool IsQueueEmpty(System.Messaging.MessageQueue msgQueue)
		{
			// Any failure, a 1 s peek timeout included, reports the queue as empty, so Listen just
			// polls again.
			try
			{
				// Peek for the first message in the queue.
				// Peek does not remove the first message.
				message = msgQueue.Peek(m_ts1);

				// Determine if this is an correlated message
				if(message.Label == "Correlated")
				{
					//Explicitly destroy the message and return
					message.Dispose();
					// A head message labelled "Correlated" makes the queue count as empty, so
					// Listen never receives it and it stays queued.
					message = null;
					return true;
				}
				//Explicitly destroy the message
				message.Dispose();
				message = null;
				return false;
			}
			catch(System.Messaging.MessageQueueException eMessageQueueException)
			{
				if(eMessageQueueException.MessageQueueErrorCode == MessageQueueErrorCode.IOTimeout)
					return true;
				return true;
			}
			catch(Exception eException)
			{
				string sMessage = eException.ToString();
				return true;
			}
		}
		// Is a message with the given correlation id queued
		public bool IsMessageQueued(System.Messaging.MessageQueue msgQueue, string messageID)
		{
			try
			{
				// Waits up to 20 s. Any queue error, not only the timeout, reports false; other
				// exceptions propagate.
				msgQueue.PeekByCorrelationId(messageID, m_ts10);
				return true;
			}
			catch(System.Messaging.MessageQueueException eMessageQueueException)
			{
				if(eMessageQueueException.MessageQueueErrorCode == MessageQueueErrorCode.IOTimeout)
					return false;
				return false;
			}
		}
		#endregion
		
		#region Delegates
		private delegate void DispatchMessageDelegate(Message msg);
		#endregion
		
		#region Virtual Methods
		public virtual void DispatchMessage(Message message)
		{
		}
		#endregion
	}
    #region Enumerators
    enum EmailMessageType
    {
        Test,
        ErrorAlert,
        StatusAlert,
        UpdateAlert,
        DailyAlert
    }
    #endregion

    #region Sender type enum
    /// <summary>
    /// Selects the queue pair a MessageDispatcher opens.
    /// </summary>
    public enum SenderType { MUP, SUP, SYNC, SDP, SDS, SyncEngine };
    #endregion

}
