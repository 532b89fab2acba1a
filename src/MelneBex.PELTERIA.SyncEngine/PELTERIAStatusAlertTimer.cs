using System;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;

namespace MelneBex.PELTERIA.SyncEngine
{
	/// <summary>
	/// The status alert: after a user's sync, when the settings' status alert is due (every
	/// SendStatusFrequency days, from the hour TimeToSendStatus), e-mails the sync status of all databases
	/// and users since the last alert (from the sync log) to the alert's list and starts the counts again.
	/// The time it was sent is kept in the sync manager's settings, which the sync saves.
	/// </summary>
	public static class PELTERIAStatusAlertTimer
	{
		private static ILogger log = LogManager.GetLogger("SyncEngine");

		/// <summary>
		/// Does nothing outside MUP mode, before the alert is due, or when there are no recipients.
		/// The counts are reset and the sent time is set only after the mail has gone out, so a
		/// failed send leaves both as they were.
		/// </summary>
		public static void SendStatusAlert(SyncLogger syncLogger)
		{
			ConfigurationMgr configMgr = SyncManager.GetInstance().configMgr;
			if (syncLogger == null || configMgr == null || configMgr.PluginMode != PELTERIAPluginMode.MUP)
				return;
			try
			{
				if (!configMgr.IsMUPStatusAlertScheduled())
					return;
				PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)configMgr.AppSettings;
				if (appSettings.StatusAlerts.SendToList == null || appSettings.StatusAlerts.SendToList.Length == 0)
				{
					log.Warn(ResourceMgr.getResourceString("warn.statusalerts.emaillist.empty"));
					return;
				}
				// Read once, so the status that is read and the counts that are reset follow the
				// same setting.
				bool isSyncSecondaryContactsEnabled = ConfigurationMgr.IsSyncSecondaryContactsEnabled();
				string status = syncLogger.GetSyncStatus(isSyncSecondaryContactsEnabled);
				log.Info("Sending status alert");
				PELTERIAMailManager mailMgr = new PELTERIAMailManager(appSettings);
				mailMgr.SendStatusAlert(status, appSettings.EmailSettings, appSettings.StatusAlerts);
				syncLogger.ResetSyncStatus(isSyncSecondaryContactsEnabled);
				appSettings.StatusAlerts.LastTimeStatusAlertSent = DateTime.Now;
			}
			catch (Exception ex)
			{
				log.Error("Sending status alert failed", ex);
			}
		}
	}
}
