/*
 * Drives the main window's sync display. A background sync reports progress as UIMessage
 * notifications. UpdateSyncStatus and UpdateSyncFinished pass them onto the UI thread with Invoke.
 * The invoked handlers turn each notification into a line of text in tbSyncDisplay, status bar
 * text, and per-row values in the user accounts table: status icon code, last result, dates and
 * sent/received counts. The controller's in-process flag is set when a sync starts and cleared in
 * a finally block when the finish notification is handled. The file also deletes the selected
 * user, handles grid mouse events, runs the data-info and statistics commands, and cancels a
 * running sync.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using MelneBex.Logging;
using MelneBex.PELTERIA.WinUI.Forms;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.WinUI.ColumnStyles;

using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Shared.ConnectionManagement;



namespace MelneBex.PELTERIA.WinUI.Forms
{


	public partial class MainForm : BaseForm
	{

		#region Fields

		/// <summary>
		/// Static logger under the name "MUP", shared by every MainForm instance and used for the
		/// debug traces around each sync notification.
		/// </summary>
		public static ILogger log = LogManager.GetLogger("MUP");

		#endregion


		#region Private Methods

		/// <summary>
		/// Removes the selected user from its database settings, drops those settings from the
		/// configuration if they no longer hold any user, then rebuilds the grid and moves the
		/// selection up one row.
		/// </summary>
		private void DeleteSelectedUser()
		{
			// The row index is read before the table is rebuilt, because
			// CreateUsersAccountsDataTable replaces the grid's contents and the old position is
			// needed afterwards to place the selection.
			int selectedRowIndex = dgUserAccounts.CurrentRowIndex;
			PELTERIAUser pelteriaSelectedUser = GetSelectedUser();
			HHCDBSettings dbSettingsForSelectedUser = GetDBSettingsForSelectedUser();
			string userName = GetSelectedPELTERIAUserName();

			// delete user
			dbSettingsForSelectedUser.RemovePELTERIAUser(pelteriaSelectedUser, userName);

			//if there aren't users for dbSettings remove dbsettings
			if (dbSettingsForSelectedUser.UserList.Length == 0)
			{
				//remove this gridRow
				ArrayList tempList = new ArrayList();
				// Reached only when the selected settings have no users left, so the list is
				// copied without them, keeping every other entry in its original order.
				HHCDBSettings tempDBSettings;

				for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
				{
					tempDBSettings = m_mainController.ConfigurationManager.DBSettingsList[i];
					// Equality is decided by HHCDBSettings.Equals. In this branch the emptied
					// settings' user list has length zero, so an entry that matches them is not
					// copied into tempList.
					if (tempDBSettings.Equals(dbSettingsForSelectedUser))
					{
						// dbSettingsForSelectedUser is the db with the user to remove
						if (dbSettingsForSelectedUser.UserList.Length != 0)
							tempList.Add(tempDBSettings);
					}
					else
					{
						// tempDBSettings is a different DB from the db with the user to remove
						tempList.Add(tempDBSettings);
					}
				}
				// The filtered ArrayList is turned back into a typed array and replaces the whole
				// list on the configuration manager, rather than being edited in place.
				m_mainController.ConfigurationManager.DBSettingsList =
					(HHCDBSettings[])tempList.ToArray(typeof(HHCDBSettings));
			}

			// Update datatable
			CreateUsersAccountsDataTable();
			// Selects the row above the deleted one. For example, deleting row 3 selects row 2.
			// When row 0 was deleted the grid keeps whatever row it chooses after the rebuild.
			dgUserAccounts.Refresh();
			if (selectedRowIndex > 0)
				dgUserAccounts.CurrentRowIndex = selectedRowIndex - 1;

			//re-init controls
			InitMainFormControls();
		}

		/// <summary>
		/// Plain append at the end of the log text, with no section lookup.
		/// </summary>
		private void UpdateSyncDisplay(string message)
		{
			tbSyncDisplay.AppendText(message);
		}

		/// <summary>
		/// Update sync results for a specific user.
		/// If there isn't a message to set on a specific user, the message will
		/// be appended at the end of the sync messages
		/// </summary>
		private void UpdateSyncDisplay(string message, string user)
		{
			// Sections of the log are separated by a blank line (two NewLine sequences). pos is
			// the first such separator, or -1 when the text has none yet.
			int pos = Position(tbSyncDisplay.Text, 0);

			// Messages that contain "User:" are appended at the end and so open a new section. The
			// same happens when there is no user name or no separator yet. Only other messages are
			// placed under their user.
			if ((message.IndexOf("User:") < 0) && (user != "") && (user != null) && (pos >= 0))
			{
				// Walks the sections one separator at a time. The loop ends either when the
				// message has been inserted (pos set to -1) or when no further separator exists.
				while (pos >= 0)
				{
					int start = pos;
					// start + 4 skips the separator just found, which is four characters when
					// NewLine is "\r\n", so the search finds the next one.
					pos = Position(tbSyncDisplay.Text, start + 4);

					// No later separator means start opens the last section, which runs to the end
					// of the text. Appending then places the message in that section whether or
					// not it names the user.
					if (pos < 0)
						tbSyncDisplay.AppendText(message);
					else
					{
						// Searches for the user name only between this separator and the next one.
						// For example, with start 10 and pos 40 the search covers indexes 10 to
						// 39.
						int res = tbSyncDisplay.Text.IndexOf(
							user, start, ((int)(pos - start)));
						if (res > 0) // user is located in the current section
						{
							// Splits the text at pos + 2, after the first line break of the
							// closing separator. The message, which ends in a line break itself,
							// lands as the last line of the user's section and the blank line
							// stays after it. In the example above, the insertion point is index
							// 42.
							string newText = tbSyncDisplay.Text.Substring(0, ((int)(pos + 2)));
							newText += message;
							newText += tbSyncDisplay.Text.Substring(((int)(pos + 2)), tbSyncDisplay.Text.Length - (pos + 2));
							tbSyncDisplay.Text = newText;
							pos = -1;

						}
					}
				}
			}
			else
				tbSyncDisplay.AppendText(message);
		}

		/// <summary>
		/// Returns the index of the next blank-line separator at or after StartPos, or -1 when
		/// there is none.
		/// </summary>
		private int Position(string text, int StartPos)
		{
			return text.IndexOf(Environment.NewLine + Environment.NewLine, StartPos);
		}


		/// <summary>
		/// Update sync information about a specific user using uiMessage Data
		/// Category: notification for one user.
		/// </summary>
		/// <param name="uiMessage">user notification object</param>
		private void UpdateUserSyncInfo(UIMessage uiMessage)
		{
			// Copies the summary's dates and counts into the grid row for the summary's database
			// and user, then recomputes that row's status icon code.
			SyncSummary syncSummary = uiMessage.SyncSummary;
			log.Debug(string.Format("\tDatabaseName: {0}, UserName: {1}", syncSummary.DatabaseName, syncSummary.UserName));
			DataRow currentRow = FilterTableByDBUser(syncSummary.DatabaseName, syncSummary.UserName);
			// A summary for a database/user pair with no row in the table is ignored.
			if (currentRow == null)
				return;
			currentRow.BeginEdit();
			// An unset date shows the localized "not set" text instead of a date, so these columns
			// hold either a DateTime or a string.
			if (GlobalUtils.IsDateSet(syncSummary.LastTimeSync))
				currentRow["LastTimeSynced"] = syncSummary.LastTimeSync;
			else
				currentRow["LastTimeSynced"] = WinUIUtils.getResourceString("text.notset");

			if (GlobalUtils.IsDateSet(syncSummary.LastTimeDataReceived))
				currentRow["LastTimeDataReceived"] = syncSummary.LastTimeDataReceived;
			else
				currentRow["LastTimeDataReceived"] = WinUIUtils.getResourceString("text.notset");

			log.Debug("Contacts sent: " + syncSummary.ContactCount.ToString());
			log.Debug("Contacts received: " + syncSummary.ContactReceivedCount.ToString());
			// Each count column reads "sent/received". For example, 12 contacts sent and 3
			// received gives "12/3".
			currentRow["ContactsNo"] = syncSummary.ContactCount.ToString() + "/" + syncSummary.ContactReceivedCount.ToString();
			currentRow["ActivitiesNo"] = syncSummary.ActivityCount.ToString() + "/" + syncSummary.ActivityReceivedCount.ToString();
			currentRow["NHNo"] = syncSummary.NoteHistoryCount.ToString() + "/" + syncSummary.NoteHistoryReceivedCount.ToString();
			currentRow["OpportunitiesNo"] = syncSummary.OpportunityCount.ToString() + "/" + syncSummary.OpportunityReceivedCount.ToString();

			// The status code is chosen from four values by whether security was purchased and by
			// SyncON. When no configured user matches the row's user name, the code instead
			// depends on whether the controller holds a cache for the row's database.
			PELTERIAUser user = GetSelectedUser((string)currentRow["PELTERIAUserName"]);
			if (user != null)
			{
				if (user.SecurityPurchased)
					currentRow["SyncStatus"] = user.SyncON ? (int)UserSyncStatus.secureSyncOff : (int)UserSyncStatus.secureSyncOn;
				else
					currentRow["SyncStatus"] = user.SyncON ? (int)UserSyncStatus.syncOff : (int)UserSyncStatus.syncOn;
			}
			else
			{
				string dbName = (string)currentRow["DBName"];
				// A null cache gives DBNotReached, any cache gives SyncOnConnectionOn.
				DTODBCache DBCache = m_mainController.GetDBCache(dbName);

				currentRow.BeginEdit();
				if (DBCache == null)
					currentRow["SyncStatus"] = (int)UserSyncStatus.DBNotReached;
				else
					currentRow["SyncStatus"] = (int)UserSyncStatus.SyncOnConnectionOn;
				currentRow.EndEdit();
			}
			currentRow.EndEdit();
		}

		/// <summary>
		/// After a failed sync reset the status of all users
		/// to reflect sync on / off
		/// </summary>
		private void ResetSyncIconForAllUsersWhenSyncFails()
		{
			//get all syncable users
			DataRow[] selectedRows = m_userAccountsTable.Select();
			// With an empty table there is nothing to reset.
			if (selectedRows == null || selectedRows.Length == 0) return;

			//userRow
			DataRow currentRow = null;

			// Applies to every row the same status rule as UpdateUserSyncInfo. Rows no longer show
			// SyncInProcess after a sync ended with failures or problems.
			for (int i = 0; i < selectedRows.Length; i++)
			{
				currentRow = selectedRows[i];
				currentRow.BeginEdit();
				PELTERIAUser user = GetSelectedUser((string)currentRow["PELTERIAUserName"]);
				if (user != null)
				{
					if (user.SecurityPurchased)
						currentRow["SyncStatus"] = user.SyncON ? (int)UserSyncStatus.secureSyncOff : (int)UserSyncStatus.secureSyncOn;
					else
						currentRow["SyncStatus"] = user.SyncON ? (int)UserSyncStatus.syncOff : (int)UserSyncStatus.syncOn;
				}
				else
				{
					string dbName = (string)currentRow["DBName"];
					DTODBCache DBCache = m_mainController.GetDBCache(dbName);

					currentRow.BeginEdit();
					if (DBCache == null)
						currentRow["SyncStatus"] = (int)UserSyncStatus.DBNotReached;
					else
						currentRow["SyncStatus"] = (int)UserSyncStatus.SyncOnConnectionOn;
					currentRow.EndEdit();
				}
				currentRow.EndEdit();
			}

		}



		/// <summary>
		/// Update sync result for a specific user.
		/// </summary>
		/// <param name="uiMessage">user notification object</param>
		/// <param name="message">sync result</param>
		private void UpdateUserLastSyncResult(UIMessage uiMessage, string message)
		{
			// Writes the result text both to the row's LastSyncResult column and to the matching
			// user's LastTimeSyncedStatus.
			log.Debug("updateSynchronizationDataGridStatusColumn");
			SyncSummary syncSummary = uiMessage.SyncSummary;
			DataRow currentRow = FilterTableByDBUser(syncSummary.DatabaseName, syncSummary.UserName);
			// Summaries without a matching row change neither the grid nor the user.
			if (currentRow == null)
				return;

			currentRow.BeginEdit();
			currentRow["LastSyncResult"] = message;
			currentRow.EndEdit();
			PELTERIAUser user = GetSelectedUser((string)currentRow["PELTERIAUserName"]);
			if (user != null)
				user.LastTimeSyncedStatus = message;	// the grid is rebuilt from the settings when the sync ends
			log.Debug("/updateSynchronizationDataGridStatusColumn");
		}

		/// <summary>
		/// Update sync results for a specific DB.
		/// </summary>
		/// <param name="uiMessage">database notification object</param>
		/// <param name="message">sync result</param>
		private void UpdateDBLastSyncResult(UIMessage uiMessage, string message)
		{
			// Database-level variant of UpdateUserLastSyncResult: every row of the summary's
			// database gets the same result text.
			log.Debug("updateSynchronizationDataGridStatusColumn");
			SyncSummary syncSummary = uiMessage.SyncSummary;
			log.Debug(string.Format("\tDatabaseName: {0}, UserName: {1}", syncSummary.DatabaseName, syncSummary.UserName));
			DataRow[] rows = FilterTableByDB(syncSummary.DatabaseName);
			if (rows == null)
				return;

			// Each row is looked up back to its configured user by the PELTERIAUserName column.
			// Rows with no matching user still get the grid text.
			foreach (DataRow currentRow in rows)
			{
				currentRow.BeginEdit();
				currentRow["LastSyncResult"] = message;
				currentRow.EndEdit();
				PELTERIAUser user = GetSelectedUser((string)currentRow["PELTERIAUserName"]);
				if (user != null)
					user.LastTimeSyncedStatus = message;
			}
			log.Debug("/updateSynchronizationDataGridStatusColumn");
		}

		/// <summary>
		/// Update StatusBar
		/// </summary>
		/// <param name="uiMessage">sync notification object</param>
		private void UpdateStatusBar(UIMessage uiMessage)
		{
			// Sets the status bar panels from a notification. SyncStarted clears the next-schedule
			// panel. The finished, failed and finished-with-problems cases show the next scheduled
			// sync, computed from the summary's last sync time. Other notifications leave the bar
			// unchanged.
			string syncStatus = "";
			string nextDefineSync = "";

			try
			{
				switch (uiMessage.Notification)
				{
					case ProcessingType.SyncStarted:
						syncStatus = string.Format(WinUIUtils.getResourceString("statusbar.sync.inprogress"), uiMessage.SyncSummary.SyncStartTime);
						sbpNextSyncSchedule.Text = "";
						sbpSyncStatus.Text = syncStatus;
						break;

					case ProcessingType.SyncFinished:
						syncStatus = string.Format(WinUIUtils.getResourceString("statusbar.sync.finished"), uiMessage.SyncSummary.LastTimeSync);
						sbpSyncStatus.Text = syncStatus;
						// nextSchedule is declared here but is in scope for the whole switch
						// block, so the later cases assign it before they use it.
						DateTime nextSchedule = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);
						nextDefineSync = string.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"), nextSchedule);

						sbpNextSyncSchedule.Text = nextDefineSync;
						break;

					case ProcessingType.SyncFailed:
						syncStatus = WinUIUtils.getResourceString("statusbar.sync.failed");
						sbpSyncStatus.Text = syncStatus;
						nextSchedule = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);
						nextDefineSync = string.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"), nextSchedule);
						sbpNextSyncSchedule.Text = nextDefineSync;
						break;

					case ProcessingType.SyncFinishedWithSomeProblems:
						syncStatus = string.Format(WinUIUtils.getResourceString("statusbar.sync.finished.withproblems"), uiMessage.SyncSummary.LastTimeSync);
						sbpSyncStatus.Text = syncStatus;
						nextSchedule = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);
						nextDefineSync = string.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"), nextSchedule);
						sbpNextSyncSchedule.Text = nextDefineSync;
						break;
				}
			}
			catch (Exception ex)
			{
				// Any failure, for example a resource format string that doesn't fit its argument,
				// is logged and shown in a message box instead of propagating to the sync caller.
				log.Error("UpdateStatusBar Error: " + ex.Message, ex);
				GlobalUtils.Message("UpdateStatusBar Error: " + ex.Message, MessageBoxIcon.Error);
			}
		}

		#region Status Column

		/// <summary>
		/// Stores the status enum as its int value in the SyncStatus column, which the grid's
		/// status column turns into an icon. Does nothing when no row matches.
		/// </summary>
		private void SetUserSyncStatus(string dbName, string dbUserName, UserSyncStatus status)
		{
			DataRow currentRow = FilterTableByDBUser(dbName, dbUserName);
			if (currentRow == null) return;

			currentRow.BeginEdit();
			currentRow["SyncStatus"] = (int)status;
			currentRow.EndEdit();

		}


		/// <summary>
		/// Update sync status column for a specific user using uiMessage Data
		/// Category: notification for one user.
		/// </summary>
		/// <param name="uiMessage">user notification object</param>
		private void UpdateColumnStatus(UIMessage uiMessage)
		{
			// Recomputes one row's status icon code from the configured user's settings. Used
			// after a user-level failure, so the row stops showing SyncInProcess.
			log.Debug("updateSynchronizationIconDataGridStatusColumn");

			SyncSummary syncSummary = uiMessage.SyncSummary;
			DataRow currentRow = FilterTableByDBUser(syncSummary.DatabaseName, syncSummary.UserName);
			if (currentRow == null)
				return;

			currentRow.BeginEdit();
			PELTERIAUser user = GetSelectedUser((string)currentRow["PELTERIAUserName"]);
			if (user != null)
			{
				if (user.SecurityPurchased)
					currentRow["SyncStatus"] = user.SyncON ? (int)UserSyncStatus.secureSyncOff : (int)UserSyncStatus.secureSyncOn;
				else
					currentRow["SyncStatus"] = user.SyncON ? (int)UserSyncStatus.syncOff : (int)UserSyncStatus.syncOn;
			}
			else
			{
				string dbName = (string)currentRow["DBName"];
				DTODBCache DBCache = m_mainController.GetDBCache(dbName);

				currentRow.BeginEdit();
				if (DBCache == null)
					currentRow["SyncStatus"] = (int)UserSyncStatus.DBNotReached;
				else
					currentRow["SyncStatus"] = (int)UserSyncStatus.SyncOnConnectionOn;
				currentRow.EndEdit();
			}
			currentRow.EndEdit();
			log.Debug("/updateSynchronizationIconDataGridStatusColumn");
		}


		/// <summary>
		/// Update sync status column for all users for a specific DB
		/// using uiMessage Data
		/// Category: notification for databases.
		/// </summary>
		/// <param name="uiMessage">user notification object</param>
		private void UpdateDBColumnStatus(UIMessage uiMessage)
		{
			// Applies the same status rule as UpdateColumnStatus to every row of the summary's
			// database, after a database-level failure.
			log.Debug("updateSynchronizationIconDataGridStatusColumn");
			SyncSummary syncSummary = uiMessage.SyncSummary;
			DataRow[] rows = FilterTableByDB(syncSummary.DatabaseName);
			if (rows == null)
				return;

			foreach (DataRow currentRow in rows)
			{
				currentRow.BeginEdit();
				PELTERIAUser user = GetSelectedUser((string)currentRow["PELTERIAUserName"]);
				if (user != null)
				{
					if (user.SecurityPurchased)
						currentRow["SyncStatus"] = user.SyncON ? (int)UserSyncStatus.secureSyncOff : (int)UserSyncStatus.secureSyncOn;
					else
						currentRow["SyncStatus"] = user.SyncON ? (int)UserSyncStatus.syncOff : (int)UserSyncStatus.syncOn;
				}
				else
				{
					string dbName = (string)currentRow["DBName"];
					DTODBCache DBCache = m_mainController.GetDBCache(dbName);

					currentRow.BeginEdit();
					if (DBCache == null)
						currentRow["SyncStatus"] = (int)UserSyncStatus.DBNotReached;
					else
						currentRow["SyncStatus"] = (int)UserSyncStatus.SyncOnConnectionOn;
					currentRow.EndEdit();
				}
				currentRow.EndEdit();
			}

			log.Debug("/updateSynchronizationIconDataGridStatusColumn");
		}
		#endregion


		#endregion



		#region public methods
		/// <summary>
		/// UpdateSyncStatus method called by thread thru dispatcher
		/// </summary>
		/// <param name="uiMessage">user notification object</param>
		public void UpdateSyncStatus(UIMessage uiMessage)
		{
			// Control.Invoke runs the handler on the form's UI thread and blocks the calling sync
			// thread until it returns, so notifications are handled in the order they are sent.
			object[] args = new object[] { uiMessage };
			DelegateUpdateFormSyncStatus syncStatusFormDelegate = new DelegateUpdateFormSyncStatus(UpdateSyncStatusInvoked);
			Invoke(syncStatusFormDelegate, args);
		}

		/// <summary>
		/// UpdateSyncFinished method called by thread thru dispatcher
		/// </summary>
		/// <param name="uiMessage">user notification object</param>
		public void UpdateSyncFinished(UIMessage uiMessage)
		{
			// Same marshaling as UpdateSyncStatus, for the end-of-sync notification.
			object[] args = new object[] { uiMessage };
			DelegateUpdateFormSyncFinished syncFinishedFormDelegate = new DelegateUpdateFormSyncFinished(UpdateSyncFinishedInvoked);
			Invoke(syncFinishedFormDelegate, args);
		}

		/// <summary>
		/// Delegate type whose signature matches UpdateSyncFinishedInvoked, needed to pass it to
		/// Invoke.
		/// </summary>
		delegate void DelegateUpdateFormSyncFinished(UIMessage uiMessage);
		/// <summary>
		/// Runs on the UI thread once a sync ends. It reloads the configuration and, when no
		/// database settings remain, disables the controls and clears the user labels. It then
		/// updates the status bar for the kind of ending. The finally block always clears the
		/// controller's in-process flag, even if an earlier step throws.
		/// </summary>
		private void UpdateSyncFinishedInvoked(UIMessage uiMessage)
		{
			string syncStatus = ""; string nextDefineSync = "";
			try
			{
				// Reloaded first, so that the emptiness check below and the later row lookups see
				// the settings as written during the sync.
				m_mainController.ReloadConfigurationManager();
				//reset info
				if (m_mainController.ConfigurationManager.DBSettingsList.Length == 0)
				{
					DisableXPControls();
					llblPELTERIAUserInfo.Text = WinUIUtils.getResourceString("text.notset");
					llblDBUserInfo.Text = WinUIUtils.getResourceString("text.notset");
				}

				switch (uiMessage.Notification)
				{
					case ProcessingType.SyncCommunicationFailed:
						syncStatus = WinUIUtils.getResourceString("statusbar.sync.failed");
						sbpSyncStatus.Text = syncStatus;
						DateTime nextSchedule1 = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);
						nextDefineSync = string.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"), nextSchedule1);
						sbpNextSyncSchedule.Text = nextDefineSync;
						GlobalUtils.Message(WinUIUtils.getResourceString("error.sync.communication.failed"), MessageBoxIcon.Warning);
						// After a communication failure the user is warned with a message box, and
						// every row's icon is reset from its user settings.
						ResetSyncIconForAllUsersWhenSyncFails();
						break;

					case ProcessingType.SyncFinished:
						syncStatus = string.Format(WinUIUtils.getResourceString("statusbar.sync.finished"), uiMessage.SyncSummary.LastTimeSync);
						sbpSyncStatus.Text = syncStatus;
						DateTime nextSchedule = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);
						nextDefineSync = string.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"), nextSchedule);
						sbpNextSyncSchedule.Text = nextDefineSync;
						break;

					case ProcessingType.SyncFailed:
						syncStatus = WinUIUtils.getResourceString("statusbar.sync.failed");
						sbpSyncStatus.Text = syncStatus;
						DateTime nextSchedule2 = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);
						nextDefineSync = string.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"), nextSchedule2);
						sbpNextSyncSchedule.Text = nextDefineSync;
						break;

					case ProcessingType.SyncFinishedWithSomeProblems:
						syncStatus = string.Format(WinUIUtils.getResourceString("statusbar.sync.finished.withproblems"), uiMessage.SyncSummary.LastTimeSync);
						sbpSyncStatus.Text = syncStatus;
						DateTime nextSchedule3 = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);
						nextDefineSync = string.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"), nextSchedule3);
						sbpNextSyncSchedule.Text = nextDefineSync;
						// A sync that finished with problems also resets all icons, since some
						// rows may still show SyncInProcess.
						ResetSyncIconForAllUsersWhenSyncFails();
						break;
				}
			}
			catch (Exception ex)
			{
				log.Error("UpdateSyncFinished Error: " + ex.Message, ex);
				GlobalUtils.Message(WinUIUtils.getResourceString("warn.update.error") + ex.Message, MessageBoxIcon.Error);
			}
			finally
			{
				// Pairs with SetSyncInProcess(true) in the SyncStarted case of
				// UpdateSyncStatusInvoked.
				m_mainController.SetSyncInProcess(false);
			}

		}


		/// <summary>
		/// Delegate type whose signature matches UpdateSyncStatusInvoked, needed to pass it to
		/// Invoke.
		/// </summary>
		delegate void DelegateUpdateFormSyncStatus(UIMessage uiMessage);
		/// <summary>
		/// Runs on the UI thread for each progress notification. Each case builds one text line and
		/// may update the status bar or grid. The line is then given to UpdateSyncDisplay together
		/// with the summary's user name. Notification kinds not listed leave message empty, so
		/// nothing visible is added.
		/// </summary>
		private void UpdateSyncStatusInvoked(UIMessage uiMessage)
		{
			string message = "";
			SyncSummary syncSummary = null;
			string syncStatus = "";
			// Six-space indent for step lines. These lines start without a line break and so stay
			// inside the current user's section.
			string substring = "      ";

			syncSummary = uiMessage.SyncSummary;

			switch (uiMessage.Notification)
			{
				case ProcessingType.SyncStarted:
					//update display and status bar
					message = string.Format(WinUIUtils.getResourceString("syncstatus.sync.started"), syncSummary.SyncStartTime.ToString()) + Environment.NewLine;

					// The log is cleared only here, so each sync run starts with an empty display.
					tbSyncDisplay.Clear();
					UpdateStatusBar(uiMessage);
					// Marks the sync as running; UpdateSyncFinishedInvoked clears the flag in its
					// finally block.
					m_mainController.SetSyncInProcess(true);
					log.Debug("\tUpdateSyncStatusControls - SyncStarted");
					break;

				case ProcessingType.SyncFinished:
					message = string.Format(WinUIUtils.getResourceString("syncstatus.sync.finished"), syncSummary.LastTimeSync.ToString()) + Environment.NewLine;
					// A leading NewLine, after the previous line's own trailing NewLine, produces
					// the blank-line separator that UpdateSyncDisplay uses to delimit sections.
					message = Environment.NewLine + message;
					UpdateStatusBar(uiMessage);
					log.Debug("\tUpdateSyncStatusControls - SyncFinished");

					break;

				case ProcessingType.SyncUserStarted:
					{
						// The sync mode is turned into localized text, which becomes one of the
						// format arguments together with user, database and start time.
						string syncMode = GetSyncMode(syncSummary);
						message = string.Format(WinUIUtils.getResourceString("syncstatus.usersync.started"),
							syncSummary.UserName, syncSummary.DatabaseName,
							syncMode, syncSummary.UserSyncStartTime) + Environment.NewLine;
						message = Environment.NewLine + message;

						// change status icon to be spining
						SetUserSyncStatus(syncSummary.DatabaseName, syncSummary.UserName, UserSyncStatus.SyncInProcess);
						log.Debug("\tUpdateSyncStatusControls - UserSyncStarted");
					}
					break;

				case ProcessingType.SyncUserEnded:
					{
						string syncMode = GetSyncMode(syncSummary);
						message = string.Format(WinUIUtils.getResourceString("syncstatus.usersync.ended"),
							syncMode, syncSummary.LastTimeSync) + Environment.NewLine;
						message = substring + message;

						// The row's dates, counts and icon are refreshed from the summary before
						// the result text is written.
						UpdateUserSyncInfo(uiMessage);
						syncStatus = WinUIUtils.getResourceString("syncstatus.column.status.finished");
						UpdateUserLastSyncResult(uiMessage, syncStatus);
						log.Debug("\tUpdateSyncStatusControls - UserSyncEnded");

					}
					break;


				case ProcessingType.SyncModeChanged:
					{
						string syncMode = GetSyncMode(syncSummary);
						message = string.Format(WinUIUtils.getResourceString("syncstatus.syncmode.changed"),
							syncMode) + Environment.NewLine;
						message = substring + message;

						log.Debug("\tUpdateSyncStatusControls - SyncModeChanged");

					}
					break;

				case ProcessingType.ConfigurationDataSent:
					message = WinUIUtils.getResourceString("syncstatus.configurationdata.sent") + Environment.NewLine;
					message = substring + message;
					// The summary is null-checked before the row update. The message itself needs
					// no summary.
					if (syncSummary != null)
						SetUserSyncStatus(syncSummary.DatabaseName, syncSummary.UserName, UserSyncStatus.SyncInProcess);

					log.Debug("UpdateSyncStatusControls - ConfigurationDataIsSent");
					break;


				case ProcessingType.DataRetrieved:
					message = WinUIUtils.getResourceString("syncstatus.data.retrieved") + Environment.NewLine;
					message = substring + message;
					if (syncSummary != null)
						SetUserSyncStatus(syncSummary.DatabaseName, syncSummary.UserName, UserSyncStatus.SyncInProcess);

					log.Debug("\tUpdateSyncStatusControls - DataIsRetrieved");
					break;

				case ProcessingType.DataProcessed:
					message = WinUIUtils.getResourceString("syncstatus.data.processed") + Environment.NewLine;
					message = substring + message;
					log.Debug("\tUpdateSyncStatusControls - DataIsProcessed");
					break;

				case ProcessingType.DataRetrievedFromPELTERIAServer:
					// The secondary-contacts setting selects a format with a fifth count argument.
					if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
						message = string.Format(WinUIUtils.getResourceString("syncstatus.data.retrievedfrombb.withsecondary"),
							syncSummary.ContactReceivedCount, syncSummary.ActivityReceivedCount,
							syncSummary.NoteHistoryReceivedCount, syncSummary.OpportunityReceivedCount,
							syncSummary.SecondaryContactReceivedCount) + Environment.NewLine;
					else
						message = string.Format(WinUIUtils.getResourceString("syncstatus.data.retrievedfrombb"),
							syncSummary.ContactReceivedCount, syncSummary.ActivityReceivedCount,
							syncSummary.NoteHistoryReceivedCount, syncSummary.OpportunityReceivedCount) + Environment.NewLine;

					message = substring + message;
					if (syncSummary != null)
						SetUserSyncStatus(syncSummary.DatabaseName, syncSummary.UserName, UserSyncStatus.SyncInProcess);

					log.Debug("\tUpdateSyncStatusControls - DataIsRetrievedFromBB");
					break;

				case ProcessingType.DataUpdatesAppliedToACT:
					message = WinUIUtils.getResourceString("syncstatus.dataupdates.appliedtoact") + Environment.NewLine;
					message = substring + message;
					if (syncSummary != null)
						SetUserSyncStatus(syncSummary.DatabaseName, syncSummary.UserName, UserSyncStatus.SyncInProcess);
					log.Debug("\tUpdateSyncStatusControls - DataUpdatesAreAppliedToACT");
					break;

				case ProcessingType.DataErased:
					message = WinUIUtils.getResourceString("syncstatus.data.erased") + Environment.NewLine;
					message = substring + message;
					log.Debug("\tUpdateSyncStatusControls - DataIsErased");

					break;

				case ProcessingType.DataSent:
					if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
						message = string.Format(WinUIUtils.getResourceString("syncstatus.data.sent.withsecondary"),
							syncSummary.ContactCount, syncSummary.ActivityCount, syncSummary.NoteHistoryCount,
							syncSummary.OpportunityCount, syncSummary.SecondaryContactCount) + Environment.NewLine;
					else
						message = string.Format(WinUIUtils.getResourceString("syncstatus.data.sent"),
							syncSummary.ContactCount, syncSummary.ActivityCount, syncSummary.NoteHistoryCount,
							syncSummary.OpportunityCount) + Environment.NewLine;

					message = substring + message;
					if (syncSummary != null)
						SetUserSyncStatus(syncSummary.DatabaseName, syncSummary.UserName, UserSyncStatus.SyncInProcess);

					log.Debug("\tUpdateSyncStatusControls - DataIsSent");

					break;

				case ProcessingType.SyncFailedForUser:
					// The leading NewLine opens a separate section for the failure text. The row
					// gets the "failed" result and its icon is recomputed from the user settings.
					message = string.Format(WinUIUtils.getResourceString("syncstatus.usersync.failed"), uiMessage.FormattedErrorDescription) + Environment.NewLine;
					message = Environment.NewLine + message;
					syncStatus = WinUIUtils.getResourceString("syncstatus.column.status.failed");
					UpdateUserLastSyncResult(uiMessage, syncStatus);

					UpdateColumnStatus(uiMessage);
					log.Debug("\tUpdateSyncStatusControls - SyncFailedForUser");
					break;

				case ProcessingType.SyncFailedForDatabase:
					// A database failure marks and recomputes every row belonging to that
					// database, not only one user.
					message = string.Format(WinUIUtils.getResourceString("syncstatus.databasesync.failed"),
						syncSummary.DatabaseName, uiMessage.FormattedErrorDescription) + Environment.NewLine;
					message = Environment.NewLine + message;
					syncStatus = WinUIUtils.getResourceString("syncstatus.column.status.failed");
					UpdateDBLastSyncResult(uiMessage, syncStatus);

					UpdateDBColumnStatus(uiMessage);
					log.Debug("\tUpdateSyncStatusControls - SyncFailedForDatabase");
					break;

				case ProcessingType.SyncFailed:
					message = string.Format(WinUIUtils.getResourceString("syncstatus.sync.failed"), uiMessage.FormattedErrorDescription) + Environment.NewLine;
					message = Environment.NewLine + message;
					syncStatus = WinUIUtils.getResourceString("syncstatus.column.status.failed");
					// A sync-wide failure here updates only the row named by the summary.
					// Resetting all rows is done by UpdateSyncFinishedInvoked.
					UpdateUserLastSyncResult(uiMessage, syncStatus);

					UpdateColumnStatus(uiMessage);
					break;

				case ProcessingType.SyncFinishedWithSomeProblems:
					message = string.Format(WinUIUtils.getResourceString("syncstatus.sync.finished.withproblems"),
						uiMessage.FormattedErrorDescription) + Environment.NewLine;
					message = Environment.NewLine + message;
					break;

				case ProcessingType.SyncInProcess:
					message = WinUIUtils.getResourceString("syncstatus.sync.inprocess") + Environment.NewLine;
					message = substring + message;

					// The status bar switch has no SyncInProcess case, so this call leaves the bar
					// unchanged.
					UpdateStatusBar(uiMessage);
					if (syncSummary != null)
						SetUserSyncStatus(syncSummary.DatabaseName, syncSummary.UserName, UserSyncStatus.SyncInProcess);

					log.Debug("UpdateSyncStatusControls - SyncInProcess");
					break;

			}
			// A null summary passes a null user, which makes UpdateSyncDisplay append the line at
			// the end.
			UpdateSyncDisplay(message, syncSummary != null ? syncSummary.UserName : null);
			log.Debug("/UpdateSyncStatusControls ended");
		}




		/// <summary>
		/// Maps the summary's sync mode to localized text. The checks are independent ifs, so for a
		/// mode not matched by any of the four, the result is an empty string.
		/// </summary>
		private string GetSyncMode(SyncSummary syncSummary)
		{
			string syncMode = "";
			if (syncSummary.SyncMode == SyncMode.SyncChangesOnly)
				syncMode = WinUIUtils.getResourceString("syncmode.send.updates");
			if (SyncMode.SyncLast90Days == syncSummary.SyncMode)
				syncMode = WinUIUtils.getResourceString("syncmode.send.alldata");
			if (SyncMode.SyncLast90DaysActivitiesOnly == syncSummary.SyncMode)
				syncMode = WinUIUtils.getResourceString("syncmode.send.allactivities");
			if (SyncMode.EraseAllOutlookData == syncSummary.SyncMode)
				syncMode = WinUIUtils.getResourceString("syncmode.erasedata");
			return syncMode;
		}

		#endregion



		#region User Interaction

		private void OnConfigurationSaved(object sender, ConfigurationSavedArgs e)
		{
			// Marks the controller's data as saved when the configuration raises its saved event.
			m_mainController.SetDataSaved();
		}

		private void OnUserAccounts_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Shows the tooltip for whatever cell is under the mouse position.
			DisplayDataGridToolTip(dgUserAccounts, new Point(e.X, e.Y));
		}

		private void OnDetectInternetConnectionEventHandler(object sender, ConnectionStateChangedEventArgs args)
		{
			// update networking info
			sbpConnectionStatus.Text = m_mainController.GetConnectionStatus();
			sbpConnectionStatus.Icon = m_mainController.GetConnectionIcon();
		}
		#endregion

		private void OnUserAccounts_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a right click over an actual row, where HitTest reports a row of 0 or more,
			// opens the context menu. The clicked row is kept in the rowIndex field for the menu's
			// commands.
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				int rowIndex = dgUserAccounts.HitTest(e.X, e.Y).Row;

				if (rowIndex >= 0)
				{
					this.rowIndex = rowIndex;
					contextMenuStripRightClick.Show(dgUserAccounts, e.Location);
					contextMenuStripRightClick.Show(Cursor.Position);
				}
			}
		}

		#region Commands

		private void SyncDataInfo()
		{
			log.Info("OnCommandSyncDataInfo");

			// The selected user is kept in a field as well as passed on, so other members see the
			// user whose details were opened.
			m_selectedPELTERIAUser = GetSelectedUser();

			if (m_selectedPELTERIAUser == null)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("warn.actuser.doesnot.exist"));
				return;
			}

			m_syncSummaryDTO = null;	// no summary kept between openings: the dialog reviews the selected user's data now
			DBDetailsForm dbDetailsForm =
				new DBDetailsForm(m_mainController.IsDataDirty, m_syncSummaryDTO, m_mainController,
					m_selectedPELTERIAUser.PELTERIAUserName, GetDBSettingsForSelectedUser());
			// ShowDialog is modal, so the form is disposed only after the user closes it.
			dbDetailsForm.ShowDialog();

			dbDetailsForm.Dispose();
			log.Info("/OnCommandSyncDataInfo");
		}

		/// <summary>
		/// Looks up the stored password for the current row's user and opens the statistics form
		/// with a prepared login POST to the server's subscriber login servlet.
		/// </summary>
		private void DisplayUserStatistics()
		{
			log.Info("OnCommandUserStatistics");
			string userName = ""; string pwd = "";
			DataRow row = GetCurrentRow();
			if (row == null)
				return;

			userName = (string)row["PELTERIAUserName"];
			// Scans the user list of every database settings entry. break only leaves the inner
			// loop, so if the same user name appears under a later database, that entry's password
			// is the one used.
			foreach (HHCDBSettings dbSettings in m_mainController.ConfigurationManager.DBSettingsList)
			{
				foreach (PELTERIAUser user in dbSettings.UserList)
				{
					if (user.PELTERIAUserName.Equals(userName))
					{
						pwd = user.PELTERIAPassword.getDecryptedText();
						break;
					}
				}
			}
			// Stops with a warning naming the user when the row has no user name or no matching
			// user with a non-empty password was found.
			if (userName == "" || pwd == "")
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("warn.pelteria.login") + userName, MessageBoxIcon.Warning);
				return;
			}
			PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
			string PELTERIAServer = appSettings.PELTERIAServer;
			// The servlet path is appended directly to the configured server address, so the
			// address is used as a prefix.
			Object url = PELTERIAServer + "servlet/SubscriberLoginServlet";
			log.Debug("URL: " + url.ToString());
			Object Headers = "Content-Type: application/x-www-form-urlencoded\n\r";
			// Both values are percent-escaped for form encoding. For example, a password "a&b" is
			// sent as "a%26b", so it cannot split into extra fields.
			Object PostData = "Username=" + Uri.EscapeDataString(userName) + "&Password=" + Uri.EscapeDataString(pwd);
			System.Text.Encoding enc = System.Text.Encoding.UTF8;
			// The form body is passed as UTF-8 bytes together with the header string. The
			// statistics form is shown modeless, so this method returns at once.
			byte[] byteArray = enc.GetBytes((string)PostData);

			UserStatisticsForm userStatisticsForm =
				new UserStatisticsForm((string)url, byteArray, (string)Headers);
			userStatisticsForm.Show();
			log.Info("/OnCommandUserStatistics");
		}
		#endregion

		#region Menu Handlers

		private void SyncDataInfoToolStipMenuItem_Click(object sender, EventArgs e)
		{
			SyncDataInfo();
		}

		private void CancelSyncToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string msg = "Do you really want to cancel the sync process? Some data may be lost.";

			Object syncInProcess = GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess");
			// Convert.ToInt16 turns a missing registry value (null) into 0, so a sync counts as
			// running only when the controller says so or the registry holds 1.
			short syncIsInProcess = Convert.ToInt16(syncInProcess);
			if (m_mainController.IsSyncInProcess || syncIsInProcess == 1)
			{
				// The cancel request is sent only after the user confirms with Yes. No leaves the
				// sync running.
				DialogResult result = GlobalUtils.Dialog(msg, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (result == DialogResult.Yes)
				{
					m_mainController.CancelSync();
				}
			}
			else
				GlobalUtils.Message("Syncing is not in process.");
		}

		private void UserStatisticsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DisplayUserStatistics();
		}
		#endregion
	}
}
