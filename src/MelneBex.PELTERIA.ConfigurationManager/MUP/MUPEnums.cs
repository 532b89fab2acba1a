namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// How often the sync engine looks for contacts and activities deleted in ACT!.
	/// </summary>
	public enum CheckForDeleted
	{
		/// <summary>
		/// Implicit values 0 to 5 follow declaration order. Reordering changes any stored number.
		/// </summary>
		EverySync,
		FirstSyncOnly,
		Daily,
		Weekly,
		EveryTwoWeeks,
		Never
	}

	/// <summary>
	/// HTTP version used through the proxy.
	/// </summary>
	public enum HttpProtocolVersion
	{
		V1_0,
		V1_1
	}

	/// <summary>
	/// Values of the users grid's sync status column (the icon shown for a user): 0 auto-sync off, 1 on,
	/// 2-6 sync in process, 7 user (database) not reached, 8 invalid logon, 17/18 secure off/on.
	/// MainForm writes a user whose SyncON is set as syncOff / secureSyncOff, where MainFormDgStyle writes 1 / 18:
	/// the values follow the grid's numbers.
	/// </summary>
	public enum UserSyncStatus
	{
		/// <summary>
		/// These are the grid's column numbers, not a sequence. Changing a number changes the icon
		/// shown.
		/// </summary>
		syncOn = 0,
		syncOff = 1,
		secureSyncOn = 17,
		secureSyncOff = 18,
		SyncInProcess = 2,
		DBNotReached = 7,
		SyncOnConnectionOn = 8
	}
}
