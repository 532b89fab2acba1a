using System;

using MelneBex.PELTERIA.Shared.Publisher;

namespace MelneBex.PELTERIA.WinUI.BaseForms
{
	/// <summary>
	/// A dialog that listens to a controller's event channel (progress, login): attach it as a subscriber,
	/// and EventRaise receives the published events.
	/// </summary>
	public class SubscriberForm : BaseDialogForm, ISubscriber
	{
		public SubscriberForm()
		{
		}

		/// <summary>
		/// Called for each published event. The default ignores it, so override to react.
		/// </summary>
		public virtual void EventRaise(PublisherEvent newEvent)
		{
		}
	}
}
