namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// How often the sync engine looks for contacts and activities deleted in ACT!.
	/// </summary>
	public enum CheckForDeleted
	{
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
	/// Values of the users grid's sync status column (the icon shown for a user).
	/// </summary>
	public enum UserSyncStatus
	{
		syncOn,
		syncOff,
		secureSyncOn,
		secureSyncOff,
		SyncInProcess,
		DBNotReached,
		SyncOnConnectionOn
	}
}
