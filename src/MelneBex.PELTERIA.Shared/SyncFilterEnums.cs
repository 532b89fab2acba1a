namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// How many histories of a contact go to the handheld.
	/// </summary>
	public enum NumberHToSync
	{
		/// <summary>
		/// None (0) and Zero are different values; the console lists offer None.
		/// </summary>
		None,
		Recent1,
		Recent2,
		Recent3,
		Recent4,
		Recent5,
		Recent10,
		Recent15,
		Recent20,
		/// <summary>
		/// ALLH is 9, right after Recent20; the values after it are not in the console list.
		/// </summary>
		ALLH,
		ActivitiesNone,
		AllHPerYearToSync,
		NumberHPerYearToSync,
		Sync10PerYear,
		Sync15PerYear,
		Sync1PerYear,
		Sync20PerYear,
		Sync2PerYear,
		Sync3PerYear,
		Sync4PerYear,
		Zero
	}

	/// <summary>
	/// How many notes of a contact go to the handheld.
	/// </summary>
	public enum NumberNToSync
	{
		None,
		Recent1,
		Recent2,
		Recent3,
		Recent4,
		Recent5,
		Recent10,
		Recent15,
		Recent20,
		ALLN,
		AllNPerYearToSync,
		NotesNone,
		NumberNPerYearToSync,
		Sync10PerYear,
		Sync15PerYear,
		Sync20PerYear,
		Sync2PerYear,
		Sync3PerYear,
		Sync4PerYear,
		Sync5PerYear,
		Zero
	}

	/// <summary>
	/// Whose activities go to the handheld.
	/// </summary>
	public enum SyncActivitiesFor
	{
		TheUser,
		UserAndGroups,
		AllActivities,
		/// <summary>
		/// Not offered in the console's scheduled-for list.
		/// </summary>
		NextXXXDays
	}

	/// <summary>
	/// How far back synced activities start.
	/// </summary>
	public enum SyncStartBefore
	{
		NoStart,
		OneWeek,
		OneMonth,
		TwoMonths,
		SixMonths,
		TwelveMonths
	}

	/// <summary>
	/// How far ahead synced activities end.
	/// </summary>
	public enum SyncEndAfter
	{
		Immediately,
		Yesterday,
		Today,
		Tomorrow,
		OneWeek,
		TwoWeeks,
		OneMonth,
		ThreeMonth,
		SixMonth,
		NextSixMonths
	}

	/// <summary>
	/// What the console asked the engine to do for a user.
	/// </summary>
	public enum SyncModeUIRequest
	{
		/// <summary>
		/// EraseAllData shares the value 2 with EraseDataOnHandheld.
		/// </summary>
		None,
		Automatic,
		EraseDataOnHandheld,
		FullSyncUI,
		Manual,
		Select_From_Favorites,
		Select_From_Groups,
		Select_From_List,
		SendAllActivities,
		SendAllData,
		SendAllDataFinished,
		SubmitReceive_IncrementalEClientAndEStore,
		Submit_RebuildActivitiesAndNotes,
		Submit_RebuildAll,
		// the console's name for the engine's erase
		EraseAllData = EraseDataOnHandheld
	}

	/// <summary>
	/// Which record manager owns synced opportunities.
	/// </summary>
	public enum OppRecManager
	{
		/// <summary>
		/// The only value is 0, so a default OppRecManager is Sales.
		/// </summary>
		Sales
	}
}
