namespace MelneBex.Logging
{
	/// <summary>
	///Interface for configuring loggers
	/// </summary>
	public interface ILogConfigure
	{
		/// <summary>
		/// Initializes logging based on logger configurations given in list
		/// </summary>
		/// <param name="loggerConfigList">Collection of logger configurations</param>
        void InitializeLogging(LoggerConfig[] loggerConfigList);
	}
}
