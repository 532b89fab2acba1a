using System;
using System.Collections;

namespace MelneBex.PELTERIA.Shared.Publisher
{
	/// <summary>
	/// Delivers the events a publisher (a controller) raises to every subscriber attached to the channel.
	/// </summary>
	public class EventChannel : IDisposable
	{
		private ArrayList m_subscribers = new ArrayList();

		public EventChannel()
		{
		}

		public void AttachSubscriber(ISubscriber subscriber)
		{
			// A null subscriber is ignored, and the Contains check keeps duplicates out, so each
			// subscriber gets an event once.
			if (subscriber == null) return;
			lock (m_subscribers)
			{
				if (!m_subscribers.Contains(subscriber))
					m_subscribers.Add(subscriber);
			}
		}

		public void DetachSubscriber(ISubscriber subscriber)
		{
			lock (m_subscribers)
			{
				m_subscribers.Remove(subscriber);
			}
		}

		/// <summary>
		/// Raises the event on each subscriber attached now, in the order they were attached.
		/// </summary>
		public void PublishEvent(PublisherEvent newEvent)
		{
			object[] subscribers;
			lock (m_subscribers)
			{
				// The copy is taken under the lock and the subscribers run outside it, so
				// EventRaise may attach or detach without breaking the loop or blocking other
				// threads.
				subscribers = m_subscribers.ToArray();
			}
			foreach (ISubscriber subscriber in subscribers)
			{
				subscriber.EventRaise(newEvent);
			}
		}

		public void Dispose()
		{
			lock (m_subscribers)
			{
				m_subscribers.Clear();
			}
		}
	}
}
