using System;

namespace MelneBex.Logging
{
	/// <summary>
	/// ILogger interface specifies logging methods that must be implemented in order
	/// to create configurable loggers.
	/// </summary>
	public interface ILogger
	{
		void Debug(string message);
		void Info(string message);
		void Warn(string message);
		/// <summary>
		/// Only Error and Fatal take an exception; Logger appends its inner-exception text.
		/// </summary>
		void Error(string message, Exception ex);
		void Fatal(string message, Exception ex);
	}
}
