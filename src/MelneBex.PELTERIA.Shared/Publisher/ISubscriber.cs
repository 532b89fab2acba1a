namespace MelneBex.PELTERIA.Shared.Publisher
{
	/// <summary>
	/// Receives the events published on an <see cref="EventChannel"/> it is attached to.
	/// </summary>
	public interface ISubscriber
	{
		/// <summary>
		/// Called on the publisher's thread, outside the channel's lock.
		/// </summary>
		void EventRaise(PublisherEvent newEvent);
	}
}
