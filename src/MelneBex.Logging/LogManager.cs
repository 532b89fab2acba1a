using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections;
using System.IO;
using log4net;
using log4net.Repository;
using log4net.Config;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.Logging
{
	/// <summary>
	/// LoggingManager manages all loggers.
	/// It is singleton and must be initialized BEFORE usage of any logger. 
	/// It provides a centralized logging facility to Remote.
	/// </summary>
	public class LogManager
	{
		/// <summary>
		/// Set only after XmlConfigurator.Configure returns; null until ConfigureLogging succeeds.
		/// </summary>
		string configurationFilePath = null;
        static LogManager current = null;
        /// <summary>
        /// Static map from logger name to Logger, shared by all callers and filled only by
        /// CreateLoggers.
        /// </summary>
        static Hashtable htLoggers = new Hashtable();

        /// <summary>
        /// Singleton. Enforce singleton to prevent outsiders instantiating
        /// </summary>
		private LogManager()
		{
		}

        /// <summary>
        /// Implementation of Singleton
        /// </summary>
        /// <returns>Single instance of LogManager class</returns>
		public static LogManager GetInstance()
		{
			// Creation happens inside the lock so concurrent first callers all receive the same
			// instance.
			lock (typeof (LogManager))
			{
				if (current == null) 
				{
					current = new LogManager();
				}

				return current;
			}
		}

        /// <summary>
        /// Configure LogManager object
        /// </summary>
        /// <param name="loggerConfigFileName">Path to the configuration file file</param>
		public void ConfigureLogging(string loggerConfigFileName)
		{
			// The path is logged before the existence check, so a missing file still leaves a
			// record.
			GlobalUtils.WriteToApplicationLog("LoggerConfigFileName: " + loggerConfigFileName, EventLogEntryType.Information);

			// A missing file throws and leaves any earlier configurationFilePath unchanged.
			if (File.Exists(loggerConfigFileName))
			{
				XmlConfigurator.Configure(new FileInfo(loggerConfigFileName));
				configurationFilePath = loggerConfigFileName;
			}
			else // no file with this path found
				throw new LoggerConfigurationNotFoundException(String.Format("LogManager configuration file :{0} does not exist", loggerConfigFileName));
		}

        /// <summary>
        /// Get access to the logger to be used for logging
        /// </summary>
        /// <param name="loggerName"></param>
        /// <returns></returns>
		public static Logger GetLogger(string loggerName)
		{
            // Search for the logger
            if (htLoggers.ContainsKey(loggerName))
                return (Logger)htLoggers[loggerName];

            // If not found return a default logger
            return new Logger(loggerName);
		}

        /// <summary>
        /// Initialize all the configured loggers by instantiating the logger objects
        /// and configuring them based on information in config file
        /// </summary>
        public static void CreateLoggers(LoggerConfig[] loggerCfgList)
        {
            //Clear the already created loggers hashtable
            if (htLoggers != null)
                htLoggers.Clear();
            else
                htLoggers = new Hashtable();

            //Create new loggers, configure them and store in hashtable
            Logger log;
            // The table is already cleared when this loop runs, so a null array throws with no
            // loggers registered.
            for (int i = 0; i < loggerCfgList.Length; i++)
            {
                log = new Logger(loggerCfgList[i]);
                // Hashtable.Add throws on a duplicate or null name; loggers added before that
                // entry stay registered.
                htLoggers.Add(loggerCfgList[i].Name, log);
            }
        }

		/// <summary>
		/// Enables or disables verbose logging.
		/// When verbose logging is enabled the log
		/// contains more detail.
		/// </summary>
		/// <param name="extensiveLogsEnabled"></param>
		public static void EnableExtensiveLogs(bool extensiveLogsEnabled)
		{
            Debug.WriteLine("Enable ExtensiveLogFiles");
            // Only loggers stored by CreateLoggers change; loggers made on demand by GetLogger are
            // never stored.
            IDictionaryEnumerator enumerator = htLoggers.GetEnumerator();
            // Disabling resets every logger to INFO, not to the level in its LoggerConfig.
            LogLevel logLevel = LogLevel.INFO;

            if (extensiveLogsEnabled)
                logLevel = LogLevel.DEBUG;

            while (enumerator.MoveNext())
            {
                Logger tmpLogger = (Logger)enumerator.Value;
                tmpLogger.setLoggerLevel(logLevel);
            }

            Debug.WriteLine("/Enable ExtensiveLogFiles");
		}
		
		/// <summary>
		/// Get the name of the configuration file
		/// used for initializing the logger system
		/// </summary>
		public string ConfigurationFilePath
		{
			get
			{
				lock (this)
				{
					return configurationFilePath;
				}
			}
		}

        /// <summary>
        /// Same as passing a null message: only the exception part is formatted.
        /// </summary>
        public static string MakeTraceMessage(Exception t)
        {
            return LogManager.MakeTraceMessage(null, t);
        }

        /// <summary>
        /// Both null gives an empty string. A null exception gives message.ToString(). An exception
        /// gives its full type name, trimmed message and trimmed stack trace, separated by blank
        /// lines and dashed rules, with the message first when present.
        /// </summary>
        public static string MakeTraceMessage(object message, Exception t)
        {
            if (message == null)
            {
                if (t == null)
                    return String.Empty;
                else
                    return String.Format(CultureInfo.CurrentCulture, "{0}\r\n\r\n-----------------\r\n\r\n{1}\r\n\r\n-----------------\r\n\r\n{2}",
                                                        (t.GetType() == null || t.GetType().FullName == null) ? String.Empty : t.GetType().FullName,
                                                        (t.Message == null) ? String.Empty : t.Message.Trim(),
                                                        (t.StackTrace == null) ? String.Empty : t.StackTrace.Trim());
            }
            else
            {
                if (t == null)
                    return message.ToString();
                else
                    return String.Format(CultureInfo.CurrentCulture, "{0}\r\n\r\n{1}\r\n\r\n-----------------\r\n\r\n{2}\r\n\r\n-----------------\r\n\r\n{3}",
                                                        message,
                                                        (t.GetType() == null || t.GetType().FullName == null) ? String.Empty : t.GetType().FullName,
                                                        (t.Message == null) ? String.Empty : t.Message.Trim(),
                                                        (t.StackTrace == null) ? String.Empty : t.StackTrace.Trim());
            }
        }

        /// <summary>
        /// A null message gives an empty string, never null.
        /// </summary>
        public static string MakeTraceMessage(object message)
        {
            return (message == null) ? String.Empty : message.ToString();
        }

        private class ObjectPair
        {
            private object name;
            private object value;

            public ObjectPair()
            {
            }

            /// <summary>
            /// With a single argument, name is also used as the value.
            /// </summary>
            public ObjectPair(object name)
            {
                this.name = name;
                this.value = name;
            }

            public ObjectPair(object name, object val)
            {
                this.name = name;
                this.value = val;
            }

            public object Name
            {
                get{ return name; }
                set{ name = value; }
            }

            public object Value
            {
                get{ return this.value; }
                set{ this.value = value; }
            }

        }
    }
}
