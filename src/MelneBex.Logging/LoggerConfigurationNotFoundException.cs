using System;

namespace MelneBex.Logging
{
	/// <summary>
	/// Exception to be thrown when logging couldn't be configured because the configuration file was not found.
	/// </summary>
	public class LoggerConfigurationNotFoundException : ApplicationException
	{
		/// <summary>
		/// Thrown by LogManager.ConfigureLogging when the configuration file path does not exist.
		/// </summary>
		public LoggerConfigurationNotFoundException(string msg)
			: base(msg)
		{
		}
	}
}
