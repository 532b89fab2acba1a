namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// What a sync run does.
	/// </summary>
	public enum SyncMode
	{
		/// <summary>
		/// Values count up from zero; the upper-case names are values of their own, not aliases, so
		/// SYNCNOW is not SyncNow.
		/// </summary>
		SyncNow,
		EraseAllOutlookData,
		EraseDataOnHandheld,
		Full,
		ReviewData,
		SENDALLDATA,
		SYNCERROR,
		SYNCNOW,
		SendAllActivities,
		SendAllData,
		SyncChangesOnly,
		SyncLast90Days,
		SyncLast90DaysActivitiesOnly
	}

	/// <summary>
	/// How much configuration is sent to the handheld.
	/// </summary>
	public enum ConfigUpdateType
	{
		None,
		CompleteRebuildConfig,
		CompleteSyncConfig,
		CompleteSyncConfigForActivity
	}

	/// <summary>
	/// Part of the week a moment falls in, for scheduled syncs.
	/// </summary>
	public enum SyncSchedule
	{
		WeekdayDay,
		WeekdayNight,
		Weekend,
		/// <summary>
		/// Aliases: WeekDayMorning is WeekdayDay (0) and WeekDayEvening is WeekdayNight (1).
		/// </summary>
		WeekDayMorning = WeekdayDay,
		WeekDayEvening = WeekdayNight
	}

	/// <summary>
	/// How often status alert e-mails are sent.
	/// </summary>
	public enum StatusAlertsFrequency
	{
		/// <summary>
		/// Kept in ascending length, because the frequency list takes them in value order.
		/// </summary>
		OneDay,
		TwoDays,
		ThreeDays,
		FourDays,
		FiveDays,
		SixDays,
		SevenDays,
		EightDays,
		NineDays,
		TenDays,
		FifteenDays,
		ThirtyDays,
		FortyFiveDays,
		NinetyDays,
		HundredEightyDays,
		TwoHundredSeventyDays,
		ThreeHundredSixtyDays
	}

	/// <summary>
	/// State a sync was in when an error happened.
	/// </summary>
	public enum SyncingStatus
	{
		None,
		Failed,
		FullSyncCompletedWithErrors,
		INTERRUPTED,
		LogOut,
		SendingDataToMWare,
		SendingFailed,
		SyncWarning,
		Syncing,
		SyncingFailed,
		SyncingFinished
	}

	/// <summary>
	/// How bad a sync error is.
	/// </summary>
	public enum SyncErrorSeverity
	{
		Low,
		Warning,
		Recoverable,
		Moderate,
		Error,
		Critical,
		Emergency
	}
}
