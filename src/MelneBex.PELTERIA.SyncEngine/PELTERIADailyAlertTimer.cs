/*
 * Checks periodically whether users' daily summary e-mails are due, and builds and sends them. The
 * timer is one-shot: each startDailySummaryTimer call schedules a single OnTimer, 10 seconds after
 * the first start and a minute after later ones. OnTimer then calls SendDailySummary on
 * PELTERIADailySummary.GetInstance(). IsUserDailyAlertsScheduled decides whether a user is due.
 * SendDailyAlert builds the text with CreateDailySummary, mails it, stores the send time and saves
 * the configuration.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using Act.Framework.Activities;
using Act.Framework.Lookups;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;

namespace MelneBex.PELTERIA.SyncEngine
{
	/// <summary>
	/// The daily summary: checks every minute (first shortly after the engine starts) and has
	/// PELTERIADailySummary send it to the users whose daily alert is due: every SendDailyAlertFrequency
	/// days, from the hour TimeToSendDailyAlert. The summary is the user's last sync (what went to and came
	/// from the handheld) and the user's ACT! activities of the day.
	/// </summary>
	public class PELTERIADailyAlertTimer
	{
		private const int FIRST_CHECK_DELAY = 10000;
		private const int CHECK_INTERVAL = 60000;

		private static ILogger log = LogManager.GetLogger("SyncEngine");

		private Timer m_timer = null;
		private bool m_hasDailySummaryTimerFired = false;
		private bool m_isStarted = false;
		/// <summary>
		/// Guards the replacement of m_timer, so start and stop calls from different threads leave
		/// at most one check pending.
		/// </summary>
		private readonly object m_lock = new object();

		public PELTERIADailyAlertTimer()
		{
		}

		public bool HasDailySummaryTimerFired
		{
			get { return m_hasDailySummaryTimerFired; }
			set { m_hasDailySummaryTimerFired = value; }
		}

		public void startDailySummaryTimer()
		{
			lock (m_lock)
			{
				// The previous timer is disposed so that an earlier pending check cannot fire
				// alongside the new one.
				if (m_timer != null)
					m_timer.Dispose();
				int dueTime = m_isStarted ? CHECK_INTERVAL : FIRST_CHECK_DELAY;
				m_isStarted = true;
				// A period of Infinite makes the callback run once; another check needs another
				// call to startDailySummaryTimer.
				m_timer = new Timer(new TimerCallback(OnTimer), null, dueTime, Timeout.Infinite);
			}
		}

		public void stopDailySummaryTimer()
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
			// Runs on a thread-pool thread; the flag is set on every fire and is not reset here.
			HasDailySummaryTimerFired = true;
			PELTERIADailySummary.GetInstance().SendDailySummary();
		}

		/// <summary>
		/// The user gets daily alerts, has someone to send them to, and the day and hour have come.
		/// </summary>
		public static bool IsUserDailyAlertsScheduled(PELTERIAUser pelteriaUser)
		{
			EmailDailyAlerts dailyAlerts = pelteriaUser.DailyAlerts;
			if (!pelteriaUser.EnableDailyAlerts || dailyAlerts == null || !dailyAlerts.SendAlerts ||
				dailyAlerts.SendToList == null || dailyAlerts.SendToList.Length == 0)
				return false;
			DateTime now = DateTime.Now;
			// Compares calendar days, not elapsed hours, and a frequency below 1 counts as 1. E.g.
			// sent yesterday at 18:00, frequency 1, TimeToSendDailyAlert 9: at 08:00 today the day
			// gap is 1 but the hour check fails, and from 09:00 the user is due.
			if ((now.Date - dailyAlerts.LastTimeDailyAlertSent.Date).TotalDays < Math.Max(dailyAlerts.SendDailyAlertFrequency, 1))
				return false;
			return now.Hour >= dailyAlerts.TimeToSendDailyAlert;
		}

		/// <summary>
		/// E-mails the user's daily summary (the gateway is logged on as the user) with the database's e-mail
		/// settings, or the engine's when the database has none, and keeps the time it was sent.
		/// </summary>
		public static void SendDailyAlert(HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, DBGateway dbGateway)
		{
			ConfigurationMgr configMgr = PELTERIADailySummary.GetInstance().configMgr;
			PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)configMgr.AppSettings;
			EMailSettings emailSettings = pelteriaDBSettings.EmailSettings;
			// The database's settings are replaced when it has none, or when it names a custom
			// server but leaves its SMTP server empty.
			if (emailSettings == null || (emailSettings.SmtpServer == "" && emailSettings.EmailProviderType == EmailProviderType.CustomEmailServer))
				emailSettings = appSettings.EmailSettings;

			EMailAlerts alerts = new EMailAlerts();
			alerts.SendAlerts = true;
			alerts.SendToList = pelteriaUser.DailyAlerts.SendToList;

			string summary = CreateDailySummary(pelteriaDBSettings, pelteriaUser, dbGateway);
			log.Info("Sending daily summary of " + pelteriaUser.PELTERIAUserName);
			new PELTERIAMailManager(appSettings).SendDailyAlert(summary, emailSettings, alerts);

			// The time is stamped only after the send returns, so a send that throws leaves the
			// user due again at the next check.
			pelteriaUser.DailyAlerts.LastTimeDailyAlertSent = DateTime.Now;
			configMgr.SaveConfigurationFromSE(false, false, pelteriaUser.PELTERIAPlusType, false, true, false);
		}

		private static string CreateDailySummary(HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, DBGateway dbGateway)
		{
			StringBuilder sb = new StringBuilder();
			string nl = Environment.NewLine;
			sb.Append("Daily summary of " + pelteriaUser.PELTERIAUserName + " (ACT! user " + pelteriaUser.DBUserName + ", database " + pelteriaDBSettings.CurrentDatabase + ")" + nl + nl);
			sb.Append("Last sync: " + (GlobalUtils.IsDateSet(pelteriaUser.LastTimeSync) ? pelteriaUser.LastTimeSync.ToString() : "never") + nl);
			sb.Append(string.Format("Sent to the handheld - contacts: {0}, activities: {1}, notes/histories: {2}, opportunities: {3}" + nl,
				pelteriaUser.ContactsSent, pelteriaUser.ActivitiesSent, pelteriaUser.NHSent, pelteriaUser.OpportunitiesSent));
			sb.Append(string.Format("Received from the handheld - contacts: {0}, activities: {1}, notes/histories: {2}, opportunities: {3}" + nl + nl,
				pelteriaUser.ContactsReceived, pelteriaUser.ActivitiesReceived, pelteriaUser.NHReceived, pelteriaUser.OpportunitiesReceived));

			sb.Append("Activities today:" + nl);
			DateTime today = DateTime.Today;
			// Takes only uncleared activities scheduled for the gateway's current user, starting
			// from midnight today up to but not including midnight tomorrow, sorted by start time.
			// new Guid throws if CurrentUserID is not a GUID string.
			ActivityList activities = dbGateway.GetActFramework().Activities.GetActivities(
				new ActivitySortCriteria(ActivityField.StartTime, ListSortDirection.Ascending),
				new IActivityFilterCriteria[] {
					new ActivityFilterClause(ActivityField.ScheduledFor, OperatorEnum.In, new Guid[] { new Guid(dbGateway.CurrentUserID) }),
					new ActivityFilterClause(ActivityField.StartTime, OperatorEnum.GreaterThanOrEqual, today),
					new ActivityFilterClause(ActivityField.StartTime, OperatorEnum.LessThan, today.AddDays(1)),
					new ActivityFilterClause(ActivityField.IsCleared, OperatorEnum.Equals, false) });
			int count = 0;
			// A null list is treated as empty, and the summary then shows none.
			for (int i = 0; activities != null && i < activities.Count; i++)
			{
				Activity activity = activities[i];
				string type = activity.ActivityType == null ? "" : activity.ActivityType.Name;
				string time = activity.IsTimeless ? "(timeless)" : activity.StartTime.ToShortTimeString();
				sb.Append(string.Format("  {0} {1}: {2}" + nl, time, type, activity.Regarding));
				count++;
			}
			if (count == 0)
				sb.Append("  none" + nl);
			return sb.ToString();
		}
	}
}
