/*
 * Runs on a one-shot System.Threading.Timer that each callback re-arms, so the next check starts
 * CHECK_INTERVAL after the previous one ends. Start, Stop and the callback share m_isStarted and
 * m_state under m_lock, while the HTTP check itself runs outside the lock.
 */
using System;
using System.Net;
using System.Threading;
using MelneBex.Logging;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;

namespace MelneBex.PELTERIA.Shared.ConnectionManagement
{
	/// <summary>
	/// Watches whether the PELTERIA server set in the settings (AppSettings.PELTERIAServer) answers:
	/// from Start on, sends it an HTTP request now and every CHECK_INTERVAL, and raises
	/// ConnectionStateChangedEvent when the answer changes. Any HTTP answer, error statuses too,
	/// means Connected; no answer (name, connection, TLS or timeout failure) means Disconnected.
	/// </summary>
	public class ConnectionManager
	{
		/// <summary>
		/// Both values are in milliseconds: a check every 30 s and at most 15 s of waiting per
		/// request.
		/// </summary>
		private const int CHECK_INTERVAL = 30000;
		private const int TIMEOUT = 15000;

		public event ConnectionStateChangedEventHandler ConnectionStateChangedEvent;

		private Timer m_timer;
		private bool m_isStarted = false;
		/// <summary>
		/// A first check can never equal this starting state, so the first result after Start
		/// always raises the event.
		/// </summary>
		private ConnectionState m_state = ConnectionState.Initiliazing;
		private readonly object m_lock = new object();
		private static ILogger log = LogManager.GetLogger("MUP");

		public ConnectionManager()
		{
			// Created disarmed, with no period; nothing runs until Start.
			m_timer = new Timer(new TimerCallback(OnTimer), null, Timeout.Infinite, Timeout.Infinite);
		}

		public void Start()
		{
			lock (m_lock)
			{
				m_isStarted = true;
				// A due time of 0 runs the first check at once on a thread-pool thread.
				m_timer.Change(0, Timeout.Infinite);
			}
		}

		public void Stop()
		{
			lock (m_lock)
			{
				m_isStarted = false;
				// A check already in progress finds m_isStarted false and discards its result
				// without re-arming the timer.
				m_timer.Change(Timeout.Infinite, Timeout.Infinite);
			}
		}

		private void OnTimer(object state)
		{
			// Outside the lock, so Start and Stop are not blocked for up to the request timeout.
			ConnectionState newState = CheckServer() ? ConnectionState.Connected : ConnectionState.Disconnected;
			lock (m_lock)
			{
				if (!m_isStarted)
					return;
				m_timer.Change(CHECK_INTERVAL, Timeout.Infinite);
				if (newState == m_state)
					return;
				m_state = newState;
			}
			// The event is raised outside the lock, on the timer's thread-pool thread, so handlers
			// must marshal to a UI thread themselves.
			log.Info("PELTERIA server connection: " + newState);
			if (ConnectionStateChangedEvent != null)
				ConnectionStateChangedEvent(this, new ConnectionStateChangedEventArgs(newState));
		}

		private bool CheckServer()
		{
			string url = null;
			HttpWebResponse response = null;
			try
			{
				ConfigurationMgr cfgMgr = ConfigurationMgr.GetConfiguration();
				url = cfgMgr.AppSettings.PELTERIAServer;
				// A null or malformed URL throws here and is caught below, giving Disconnected.
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Timeout = TIMEOUT;
				request.ReadWriteTimeout = TIMEOUT;
				// With no proxy set, the system default proxy is bypassed; a proxy is used only
				// when the settings enable one.
				request.Proxy = null;
				PELTERIAAppSettingsMUP mupSettings = cfgMgr.AppSettings as PELTERIAAppSettingsMUP;
				if (mupSettings != null && mupSettings.Proxy != null && mupSettings.Proxy.Enabled)
				{
					// A port that is not numeric makes Convert.ToInt32 throw, and the check then
					// reports Disconnected.
					WebProxy proxy = new WebProxy(mupSettings.Proxy.Address, Convert.ToInt32(mupSettings.Proxy.Port));
					if (mupSettings.Proxy.AuthorizationRequired)
						proxy.Credentials = new NetworkCredential(mupSettings.Proxy.ProxyUserName, mupSettings.Proxy.ProxyPassword.getDecryptedText());
					request.Proxy = proxy;
				}
				try
				{
					response = (HttpWebResponse)request.GetResponse();
				}
				catch (WebException webEx)
				{
					// An error status such as 404 or 500 comes as a WebException that carries a
					// response, and it still counts as an answer; a failure with no response is
					// rethrown.
					response = webEx.Response as HttpWebResponse;
					if (response == null)
						throw;
				}
				return true;
			}
			catch (Exception ex)
			{
				log.Debug(String.Format("PELTERIA server {0} does not answer: {1}", url, ex.Message));
				return false;
			}
			finally
			{
				// The response is closed on both the success and the error-status paths, so the
				// connection is released.
				if (response != null)
					response.Close();
			}
		}
	}
}
