namespace MelneBex.Logging
{
	/// <summary>
	/// Logging levels
	/// </summary>
	public enum LogLevel:int
	{
		/// <summary>
		/// Higher values mean more detail; setLoggerLevel maps each to its log4net level.
		/// </summary>
		OFF = 0,
		FATAL = 1,
		ERROR = 2,
		WARN = 3,
		INFO = 4,
		DEBUG = 5,
		ALL = 6
	}
}
