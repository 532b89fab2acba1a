namespace MelneBex.Logging
{
	/// <summary>
	/// Logger appender object, configurable to RollingFileAppender.
	/// It writres into a log file and is able to rotate the log files upon reaching the max file size.
	/// </summary>
	public class RollingFileAppender : ILogAppender
	{
		private string m_name;
		private string m_outputFile;
		/// <summary>
		/// Size in megabytes; 10 becomes the log4net MaximumFileSize string "10MB".
		/// </summary>
		private int m_logFileSize = 1;

		public RollingFileAppender(string name, string outputFile, int logFileSizeInMB)
		{
			m_name = name;
			m_outputFile = outputFile;
			m_logFileSize = logFileSizeInMB;
		}

		/// <summary>
		/// Returns the name of the appender
		/// </summary>
		public string Name
		{
			get{ return m_name; }
		}

        /// <summary>
        /// Used to configure specific appender for a specific logger
        /// </summary>
        /// <param name="logger"></param>
		public void InitializeAppender(log4net.ILog logger)
		{
            System.Diagnostics.Debug.WriteLine(string.Format("Initialize appender: {0} for logger: {1}", Name, logger.Logger.Name));

            log4net.Repository.Hierarchy.Logger l = (log4net.Repository.Hierarchy.Logger)((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).GetLogger(logger.Logger.Name);
			// Only reconfigures an appender with this Name that is already attached to the logger;
			// the cast throws if it is another appender type.
			log4net.Appender.RollingFileAppender fileAppender = (log4net.Appender.RollingFileAppender)l.GetAppender(Name);

			if (fileAppender != null)
			{
				fileAppender.File = m_outputFile;
				fileAppender.MaximumFileSize = m_logFileSize.ToString() + "MB";
				// ActivateOptions applies the new File and MaximumFileSize; without it the changed
				// settings are not used.
				fileAppender.ActivateOptions();
			}
            else
                System.Diagnostics.Debug.WriteLine(string.Format("Appender :{0} does not exist", m_name));
		}
	}
}
