using System;

namespace MelneBex.PELTERIA.Shared.Publisher
{
	/// <summary>
	/// An event published to subscribers: a name and the data that goes with it.
	/// </summary>
	public class PublisherEvent
	{
		/// <summary>
		/// Name starts empty rather than null, so subscribers can compare it without a null check;
		/// Data may stay null.
		/// </summary>
		private string m_name = "";
		private object m_data = null;

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public object Data
		{
			get { return m_data; }
			set { m_data = value; }
		}
	}

	/// <summary>
	/// Progress of a long operation, for the progress form: its state, and the lines it shows (Data, Name).
	/// </summary>
	public class ProgressEvent : PublisherEvent
	{
		private ProgressFormState m_formState;

		/// <summary>
		/// Name and Data keep their defaults until the publisher sets the lines to show.
		/// </summary>
		public ProgressEvent(ProgressFormState formState)
		{
			m_formState = formState;
		}

		public ProgressFormState FormState
		{
			get { return m_formState; }
			set { m_formState = value; }
		}
	}

	/// <summary>
	/// Progress of logging on to a database and loading its cache (Data is the DbCacheInfo).
	/// </summary>
	public class LoginEvent : PublisherEvent
	{
		public LoginEvent()
		{
		}
	}
}
