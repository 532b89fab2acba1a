namespace MelneBex.Logging
{
	/// <summary>
	/// Contains logger configuration information
	/// This class contains the data which is used in runtime
	/// when instantiating the Logger object
	/// </summary>
    public class LoggerConfig
    {
        private string m_loggerName;
        /// <summary>
        /// Stays INFO unless enableExtensiveLogFiles is true, which gives DEBUG; no other level can
        /// be set here.
        /// </summary>
        private LogLevel m_logLevel = LogLevel.INFO;
        private ILogAppender[] m_appenders;

		public LoggerConfig(string loggerName, ILogAppender[] appenders, bool enableExtensiveLogFiles)
		{
			m_loggerName = loggerName;
			// The array is kept as given; Logger iterates it, so a null array throws in the Logger
			// constructor.
			m_appenders = appenders;

			if (enableExtensiveLogFiles)
				m_logLevel = LogLevel.DEBUG;
		}

        public string Name
        {
            get { return m_loggerName; }
        }

        public LogLevel LogLevel
        {
            get{ return m_logLevel; }
        }

        public ILogAppender[] AppenderList
        {
            get{ return m_appenders; }
        }
    }
}
