/*
 * Numbers the notifications the sync engine sends to the console, then gives several of them extra
 * names. Every name after SyncSuccess is an alias, so the enum holds only 35 distinct values, 0
 * through 34.
 */
namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// Notifications the sync engine sends to the console.
	/// </summary>
	public enum ProcessingType
	{
		/// <summary>
		/// Ready is 0 and each later member adds one, so inserting or reordering a member shifts
		/// the value of every later member and of every alias pointing at it.
		/// </summary>
		Ready,
		AlreadyReviewInProcess,
		AlreadySyncInProcess,
		ConnectionEstablish,
		ConnectionLost,
		ConnectionReviewEstablish,
		DataProcessed,
		Failed,
		Failed_Communication,
		Finishing,
		InProcess,
		ReviewFailed,
		ReviewHasErrors,
		ReviewInProcess,
		ReviewSuccess,
		Starting,
		SyncCancelled,
		SyncCommunicationFailed,
		SyncFailed,
		SyncHasErrors,
		SyncInProcess,
		SyncStatusInfoConfigDataSendingFinished,
		SyncStatusInfoDataDownloadCompleted,
		SyncStatusInfoDataEraseRequestSending,
		SyncStatusInfoDataPreparingToSend,
		SyncStatusInfoDataReceived,
		SyncStatusInfoError,
		SyncStatusInfoNoUpdates,
		SyncStatusInfoSyncingOfUserFinished,
		SyncStatusInfoSyncingOfUserStarted,
		SyncStatusInfoSyncingStarted,
		SyncStatusInfoUploadCompleted,
		SyncStatusInfoUserError,
		SyncStatusInfoUserSyncModeChanged,
		SyncSuccess,
		// the console reads the engine's notifications under these names
		SyncStarted = SyncStatusInfoSyncingStarted,
		SyncUserStarted = SyncStatusInfoSyncingOfUserStarted,
		SyncUserEnded = SyncStatusInfoSyncingOfUserFinished,
		SyncModeChanged = SyncStatusInfoUserSyncModeChanged,
		ConfigurationDataSent = SyncStatusInfoConfigDataSendingFinished,
		DataRetrieved = SyncStatusInfoDataPreparingToSend,
		DataRetrievedFromPELTERIAServer = SyncStatusInfoDataReceived,
		DataSent = SyncStatusInfoUploadCompleted,
		DataUpdatesAppliedToACT = SyncStatusInfoDataDownloadCompleted,
		DataErased = SyncStatusInfoDataEraseRequestSending,
		SyncFailedForUser = SyncStatusInfoUserError,
		SyncFailedForDatabase = SyncStatusInfoError,
		SyncFinished = SyncSuccess,
		SyncFinishedWithSomeProblems = SyncHasErrors,
		// the data sender's: data sent (counts), the user's sync ended (last sync time), the user's sync failed
		SyncInProgress = SyncStatusInfoUploadCompleted,
		BuildInTypeNotification = SyncStatusInfoSyncingOfUserFinished,
		AbnormalTerminationOcurred = SyncStatusInfoUserError
	}
}
