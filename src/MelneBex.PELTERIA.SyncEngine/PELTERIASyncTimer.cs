using System;
using System.Threading;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager;

namespace MelneBex.PELTERIA.SyncEngine
{
	/// <summary>
	/// The automatic sync: checks every minute (first shortly after the engine starts) whether the settings'
	/// schedule is due (time since the last sync, hours allowed) and then starts a sync of the users set for
	/// automatic sync (HasTimerFired tells SyncManager the sync comes from the timer). SyncManager stops the
	/// timer while a sync runs and starts it again after.
	/// </summary>
	public class PELTERIASyncTimer
	{
		/// <summary>
		/// In milliseconds: the first check comes 10 s after the first start, and later checks come
		/// 60 s after each restart.
		/// </summary>
		private const int FIRST_CHECK_DELAY = 10000;
		private const int CHECK_INTERVAL = 60000;

		private static ILogger log = LogManager.GetLogger("SyncEngine");

		private Timer m_timer = null;
		private bool m_hasTimerFired = false;
		private bool m_isStarted = false;
		private readonly object m_lock = new object();

		public PELTERIASyncTimer()
		{
		}

		public bool HasTimerFired
		{
			get { return m_hasTimerFired; }
			set { m_hasTimerFired = value; }
		}

		public void startSyncTimer()
		{
			lock (m_lock)
			{
				if (m_timer != null)
					m_timer.Dispose();
				int dueTime = m_isStarted ? CHECK_INTERVAL : FIRST_CHECK_DELAY;
				m_isStarted = true;
				// One-shot timer (period Infinite): each check runs once and has to call
				// startSyncTimer to run again, so checks never overlap. The old timer is disposed
				// first, so only one is ever pending.
				m_timer = new Timer(new TimerCallback(OnTimer), null, dueTime, Timeout.Infinite);
			}
		}

		public void stopSyncTimer()
		{
			lock (m_lock)
			{
				if (m_timer != null)
				{
					m_timer.Dispose();
					m_timer = null;
				}
			}
		}

		private void OnTimer(object state)
		{
			SyncManager syncManager = SyncManager.GetInstance();
			if (syncManager.SyncInProcess)
			{
				// the sync running starts the timer again when it ends
				return;
			}
			try
			{
				ConfigurationMgr configMgr = ConfigurationMgr.loadConfigurationFromXML(false);
				// Outside MUP mode no schedule is checked here, so every check starts a sync.
				if (configMgr.PluginMode == PELTERIAPluginMode.MUP && !configMgr.IsMUPSyncScheduled())
				{
					startSyncTimer();
					return;
				}
			}
			catch (Exception ex)
			{
				log.Warn("Sync timer: settings can not be read: " + ex.Message);
				startSyncTimer();
				return;
			}
			log.Debug("Sync timer fired");
			// Set before SyncNow so SyncManager can read it. Nothing restarts the timer on this
			// path.
			HasTimerFired = true;
			syncManager.SyncNow();
		}
	}
}
