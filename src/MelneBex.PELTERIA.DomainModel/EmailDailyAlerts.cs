using System;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// A user's daily summary e-mail: whether it is sent, to whom, how often (days), at what hour, and when it was last sent.
	/// </summary>
	public class EmailDailyAlerts
	{
		private bool m_sendAlerts = false;
		/// <summary>
		/// Null until set. No list is created on read, so callers must check for null.
		/// </summary>
		private string[] m_sendToList = null;
		private int m_sendDailyAlertFrequency = 1;
		private int m_timeToSendDailyAlert = 0;
		/// <summary>
		/// Stays at DateTime.MinValue until a send time is assigned. No setter here checks a range,
		/// frequency and hour included.
		/// </summary>
		private DateTime m_lastTimeDailyAlertSent = DateTime.MinValue;

		public EmailDailyAlerts()
		{
		}

		public bool SendAlerts
		{
			get { return m_sendAlerts; }
			set { m_sendAlerts = value; }
		}

		public string[] SendToList
		{
			get { return m_sendToList; }
			set { m_sendToList = value; }
		}

		public int SendDailyAlertFrequency
		{
			get { return m_sendDailyAlertFrequency; }
			set { m_sendDailyAlertFrequency = value; }
		}

		public int TimeToSendDailyAlert
		{
			get { return m_timeToSendDailyAlert; }
			set { m_timeToSendDailyAlert = value; }
		}

		public DateTime LastTimeDailyAlertSent
		{
			get { return m_lastTimeDailyAlertSent; }
			set { m_lastTimeDailyAlertSent = value; }
		}
	}
}
