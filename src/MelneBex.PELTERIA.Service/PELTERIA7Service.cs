using System;
using System.ServiceProcess;
using System.Threading;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.SyncEngine;

namespace MelneBex.PELTERIA.Service
{
	/// <summary>
	/// The sync engine service (the console controls it by the name PELTERIA7Service): one process running
	/// the sync manager, the data sender (they share statics) and the daily summary.
	/// </summary>
	public class PELTERIA7Service : ServiceBase
	{
		public PELTERIA7Service()
		{
			ServiceName = "PELTERIA7Service";
		}

		/// <summary>
		/// Logging is set up first so the SyncEngine and DBManager loggers exist before the engines
		/// start and log.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			InitializeLogging();
			SyncManager.GetInstance().Start();
			PELTERIADataSender.GetInstance().Start();
			PELTERIADailySummary.GetInstance().Start();
		}

		/// <summary>
		/// Stops listening to the console and the sync queues. The messaging provider's connection threads
		/// would keep the process alive: it ends once mono-service has finished its stop (and removed its lock file).
		/// </summary>
		protected override void OnStop()
		{
			SyncManager.GetInstance().FinalizeSyncManager();
			PELTERIADataSender.GetInstance().FinalizeDataSender();
			// A background thread lets OnStop return at once. After 2000 ms the process ends with
			// code 0, whatever the provider threads are doing.
			new Thread(delegate() { Thread.Sleep(2000); Environment.Exit(0); }) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The engine's logs (SyncEngine, DBManager) in the settings' log folder, as the console sets up its own;
		/// without pelteriaLogger.config in the install folder the engine runs without logs.
		/// </summary>
		private static void InitializeLogging()
		{
			try
			{
				LogManager.GetInstance().ConfigureLogging(GlobalUtils.GetLoggerConfigFilePath());
				PELTERIAAppSettings appSettings = ConfigurationMgr.GetConfiguration().AppSettings;
				string logDir = appSettings.LogFilesLocation;
				LogManager.CreateLoggers(new LoggerConfig[] {
					new LoggerConfig("SyncEngine", new RollingFileAppender[] { new RollingFileAppender("SyncEngineFileAppender", logDir + "syncengine.log", appSettings.LogFileSize) }, appSettings.CreateExtensiveLogFiles),
					new LoggerConfig("DBManager", new RollingFileAppender[] { new RollingFileAppender("DBManagerFileAppender", logDir + "dbmanager.log", appSettings.LogFileSize) }, appSettings.CreateExtensiveLogFiles) });
			}
			catch (Exception ex)
			{
				// A logging failure goes to stderr only, and the service starts anyway.
				Console.Error.WriteLine("PELTERIA7Service: logging not configured: " + ex.Message);
			}
		}

		public static void Main()
		{
			ServiceBase.Run(new PELTERIA7Service());
		}
	}
}
