using System;
using System.Diagnostics;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Config;
using Level = log4net.Core.Level;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.Logging
{
    /// <summary>
    /// Implementing of ILogger interface using log4net.
    /// This class defines Logger object. It uses log4net and
    /// is intended to be used in .Net applications.
    /// Main features of the logging framework are:
    /// - configurable multiple loggers
    /// - diagnostic messages writing to output files that have configurable rolling
    /// - configurable diagnostic levels at runtime (without application restart)
    /// </summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// Stays null for loggers built from a name only, so every log call on them falls back to
        /// Debug output.
        /// </summary>
        log4net.ILog m_logImplementation;
		private bool m_isConfigured = false;
        private LogManager m_lm;
        private string m_name;

		/// <summary>
		/// Constructor for default Logger object - is NOT CONFIGURED!
		/// This constructor is used when not knowing the name in advance
		/// </summary>
		/// <param name="loggerName"></param>
		public Logger(string loggerName)
		{
            // No log4net logger is fetched, so this instance only writes to
            // System.Diagnostics.Debug output.
            System.Diagnostics.Debug.WriteLine(string.Format("Logger: {0} is not initialized. Creating default logger ...", loggerName));
			initLogger(loggerName);
		}

        /// <summary>
        /// Constructor - configures log4net logger when creating Logger object
        /// This constructor is used when loggers need to be configured at creation time
        /// </summary>
        /// <param name="loggerConfig">Name, level and appenders of the logger to be configured</param>
        public Logger(LoggerConfig loggerConfig)
        {
            // Initialize the object
			initLogger(loggerConfig.Name);

            //Configure logger
		    m_logImplementation = log4net.LogManager.GetLogger(loggerConfig.Name);
		    // setLoggerLevel returns early while m_logImplementation is null, so the assignment
		    // above must come first.
		    if (m_logImplementation != null)
		    {
		        // Set logger level to the default value
		        setLoggerLevel(loggerConfig.LogLevel);

		        // Configure logger appenders
		        foreach (ILogAppender logAppender in loggerConfig.AppenderList)
		            logAppender.InitializeAppender(m_logImplementation);

		        // Set only after the level and every appender have been applied; an appender that
		        // throws aborts the constructor.
		        m_isConfigured = true;
		    }
		    else
		        System.Diagnostics.Debug.WriteLine(string.Format("Logger :{0} is not configured!", loggerConfig.Name));
		}

		private void initLogger(string loggerName)
		{
			m_name = loggerName;
            m_lm = LogManager.GetInstance();
		}

        /// <summary>
        /// Sets the detail of the logging level
        /// </summary>
        /// <param name="logLevel">The logging level</param>
		public void setLoggerLevel(LogLevel logLevel)
		{
            // On a logger built from a name only, level changes are ignored.
            if (m_logImplementation == null)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("setLoggerLevel: Logger {0} is not configured !!!", m_name));
                return;
            }
            
            // The cast assumes the default repository is a log4net Hierarchy; any other repository
            // type throws InvalidCastException.
            Hierarchy h = (Hierarchy)log4net.LogManager.GetRepository();
			// Fetched by name, this is the logger behind m_logImplementation, so its Level governs
			// what that logger emits.
			log4net.Repository.Hierarchy.Logger L = (log4net.Repository.Hierarchy.Logger) h.GetLogger(m_name);

            if (L == null)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("setLoggerLevel:Logger {0} is not configured !!!", m_name));
                return;
            }

			switch (logLevel)
			{
				case LogLevel.OFF:		L.Level = Level.Off;		break;
				case LogLevel.FATAL:	L.Level = Level.Fatal;		break;
				case LogLevel.ERROR:	L.Level = Level.Error;		break;
				case LogLevel.WARN:		L.Level = Level.Warn;		break;
				case LogLevel.INFO:		L.Level = Level.Info;		break;
				case LogLevel.DEBUG:	L.Level = Level.Debug;		break;
				case LogLevel.ALL:		L.Level = Level.All;		break;
				// Values outside the enum fall back to INFO.
				default:				L.Level = Level.Info;		break;
			}

            System.Diagnostics.Debug.WriteLine(string.Format("setLogLevel: Logger {0}; level set to {1}", m_name, logLevel));
		}

		/// <summary>
		/// Returns the calling type and method, each followed by a tab, e.g. "Type\tMethod\t";
		/// empty when no frame can be read.
		/// </summary>
		private string getClassAndMethodName()
		{
			StackTrace stackTrace = new StackTrace(true);
			string delimiter = @"	";
			string ClassAndMethodName = "";
            
			if (stackTrace.FrameCount > 0)
			{
                try
                {
                    // Frame 0 is this method and frame 1 the public log method, so frame 2 is
                    // their caller. A missing frame or a null DeclaringType throws, and the catch
                    // turns that into an empty prefix.
                    StackFrame frame = stackTrace.GetFrame(2);
                    ClassAndMethodName = frame.GetMethod().DeclaringType.Name + delimiter + frame.GetMethod().Name + delimiter;
                    return ClassAndMethodName;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(string.Format("Logger {0} - getClassAndMethodName Error:{1}", m_name, ex.Message));
                    return "";
                }
			}
			else
				return ClassAndMethodName;
		}

		/// <summary>
		/// Includes its own frame at index 0; each line is indented two spaces more than the one
		/// before.
		/// </summary>
		private string getStackTrace()
		{
			StackTrace stackTrace = new StackTrace(true);
			string stackInfo = "";
			string indentedDash = "  ";

            for (int i = 0; i < stackTrace.FrameCount; i++)
			{
				StackFrame frame = stackTrace.GetFrame(i);
				stackInfo += "\r\n" + string.Format(indentedDash + "Type:{0} Method:{1}", frame.GetMethod().DeclaringType, frame.GetMethod());
				indentedDash += "  ";
			}

			return "\r\n\nStack trace:" + stackInfo;
		}

		/// <summary>
		/// Logs message with Debug level
		/// </summary>
		/// <param name="message">Message to be written in log file</param>
		public void Debug(string message)
		{
			// Unconfigured loggers write the level tag and raw message to Debug output, without
			// the caller prefix.
			if (!m_isConfigured || m_logImplementation == null)
			{
				System.Diagnostics.Debug.WriteLine("DEBUG:" + message);
				return;
			}

			message = getClassAndMethodName() + ":" + message;
			try
			{
				m_logImplementation.Debug(message);
			}
			finally
			{
                
			}
		}

        /// <summary>
        /// Logs message with Info level
        /// </summary>
        /// <param name="message">Message to be written in log file</param>
		public void Info(string message)
		{
			if (!m_isConfigured || m_logImplementation == null)
			{
				System.Diagnostics.Debug.WriteLine("INFO:" + message);
				return;
			}

			try
			{
				// Unlike the other levels, Info is sent without the class and method prefix.
				m_logImplementation.Info(message);
			}
			finally
			{
				
			}
		}

        /// <summary>
        /// Logs message with Warn level
        /// </summary>
        /// <param name="message">Message to be written in log file</param>
		public void Warn(string message)
		{
			if (!m_isConfigured || m_logImplementation == null)
			{
				System.Diagnostics.Debug.WriteLine("WARN:" + message);
				return;
			}

			message = getClassAndMethodName() + ":" + message;
			try
			{
				m_logImplementation.Warn(message);
			}
			finally
			{
				
			}
		}

        /// <summary>
        /// Logs message with Error level
        /// </summary>
        /// <param name="message">Message to be written in log file</param>
        /// <param name="ex">Exception that occurred</param>
		public void Error(string message, Exception ex)
		{
			if (!m_isConfigured || m_logImplementation == null)
			{
				// The unconfigured fallback writes only the message; the exception is dropped.
				System.Diagnostics.Debug.WriteLine("ERROR:" + message);
				return;
			}

			// Sends "Type\tMethod\t:message:" followed by the inner-exception text from
			// GlobalUtils.GetInnerExceptions.
			message = getClassAndMethodName() + ":" + message + ":" + GlobalUtils.GetInnerExceptions(ex);
			try
			{
				m_logImplementation.Error(message);
			}
			finally
			{
				
			}
		}

        /// <summary>
        /// Logs message with Fatal level
        /// </summary>
        /// <param name="message">Message to be written in log file</param>
        /// <param name="ex">Exception that occurred</param>
		public void Fatal(string message, Exception ex)
		{
			if (!m_isConfigured || m_logImplementation == null)
			{
				System.Diagnostics.Debug.WriteLine("FATAL:" + message);
				return;
			}

			message = getClassAndMethodName() + ":" + message + ":" + GlobalUtils.GetInnerExceptions(ex);
			try
			{
				m_logImplementation.Fatal(message);
			}
			finally
			{
				
			}
		}
    }
}
