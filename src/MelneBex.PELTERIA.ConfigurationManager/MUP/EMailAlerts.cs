using System;

namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// A kind of e-mail alert: whether it is sent and to whom.
	/// </summary>
	public class EMailAlerts
	{
		private bool m_sendAlerts = false;
		/// <summary>
		/// Starts as an empty array, not null, so a new instance can be iterated directly. A setter
		/// given null removes that guarantee.
		/// </summary>
		private string[] m_sendToList = new string[0];

		public bool SendAlerts
		{
			get {return m_sendAlerts;}
			set {m_sendAlerts = value;}
		}

		public string[] SendToList
		{
			get {return m_sendToList;}
			set {m_sendToList = value;}
		}
	}

	/// <summary>
	/// Alerts sent when a sync fails, with the log files attached up to MaxLogFilesSize (MB).
	/// </summary>
	public class EMailErrorAlerts : EMailAlerts
	{
		private bool m_attachLogFiles = false;
		/// <summary>
		/// Default 1, read in MB as the class summary states.
		/// </summary>
		private int m_maxLogFilesSize = 1;

		public EMailErrorAlerts()
		{
		}

		public bool AttachLogFiles
		{
			get {return m_attachLogFiles;}
			set {m_attachLogFiles = value;}
		}

		public int MaxLogFilesSize
		{
			get {return m_maxLogFilesSize;}
			set {m_maxLogFilesSize = value;}
		}
	}

	/// <summary>
	/// Status report sent every SendStatusFrequency days at the hour TimeToSendStatus.
	/// </summary>
	public class EMailStatusAlerts : EMailAlerts
	{
		private int m_sendStatusFrequency = 1;
		/// <summary>
		/// Hour of the day, with a default of 0.
		/// </summary>
		private int m_timeToSendStatus = 0;
		/// <summary>
		/// Holds default(DateTime) until the first status report is recorded.
		/// </summary>
		private DateTime m_lastTimeStatusAlertSent;

		public EMailStatusAlerts()
		{
		}

		public int SendStatusFrequency
		{
			get {return m_sendStatusFrequency;}
			set {m_sendStatusFrequency = value;}
		}

		public int TimeToSendStatus
		{
			get {return m_timeToSendStatus;}
			set {m_timeToSendStatus = value;}
		}

		public DateTime LastTimeStatusAlertSent
		{
			get {return m_lastTimeStatusAlertSent;}
			set {m_lastTimeStatusAlertSent = value;}
		}
	}

	/// <summary>
	/// Alerts sent when a new version of the software is available.
	/// </summary>
	public class EMailUpgradeAlerts : EMailAlerts
	{
		public EMailUpgradeAlerts()
		{
		}
	}
}
