using System;

namespace MelneBex.Logging
{
	/// <summary>
	/// Provides specialized event data for the LOG event
	/// </summary>
	public class LogRequestMoreInformationEventArgs : LogEventArgs
	{
		public LogRequestMoreInformationEventArgs(LogType type, object message, Exception t) : base (type, message, t)
		{
		}

		public LogRequestMoreInformationEventArgs(LogType type, object message) : base (type, message)
		{
		}

		public LogRequestMoreInformationEventArgs(LogType type) : base(type)
		{
		}

		public LogRequestMoreInformationEventArgs() : base()
		{
		}

		/// <summary>
		/// Get/Set the information that is in this Event.
		/// </summary>
		public string MoreInformationMessage
		{
			get{ return moreInformationMessage; }
			set{ moreInformationMessage = value; }
		}

		private string moreInformationMessage = null;
	}
}
