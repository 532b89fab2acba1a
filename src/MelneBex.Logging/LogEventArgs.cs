/*
 * Carries one log event as read-only data: its type, a message of any object and an optional
 * exception, set by the constructors and exposed only through getters.
 */
using System;

namespace MelneBex.Logging
{
	/// <summary>
	/// This class exposes a log event wich shows the message and the information about the proceedure.
	/// </summary>
	public class LogEventArgs : EventArgs
	{
		public enum LogType { Unknown, Info, Error, Debug, Warn, Fatal };

		public LogEventArgs(LogType type, object message, Exception t)
		{
			this.type = type;
			this.message = message;
			this.error = t;
		}

		/// <summary>
		/// Leaves the exception null, as does the type-only constructor.
		/// </summary>
		public LogEventArgs(LogType type, object message)
		{
			this.type = type;
			this.message = message;
			this.error = null;
		}

		public LogEventArgs(LogType type)
		{
			this.type = type;
			this.message = null;
			this.error = null;
		}

		/// <summary>
		/// Without arguments the type is Unknown and both message and error stay null.
		/// </summary>
		public LogEventArgs()
		{
			this.type = LogType.Unknown;
			this.message = null;
			this.error = null;
		}

		public LogType Type
		{
			get { return this.type; }
		}

		public object Message
		{
			get { return this.message; }
		}

		public Exception Error
		{
			get { return this.error; }
		}

		private readonly LogType type;
		private readonly object message;
		private readonly Exception error;
	}

}
