using System;

namespace MelneBex.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// The last sync of a database, as the sync engine saved it.
	/// </summary>
	public class SyncStatus
	{
		/// <summary>Values of the users grid's sync status column after those of UserSyncStatus.</summary>
		public const int DbDoesNotExist = 7;
		public const int UserDoesNotExist = 8;

		/// <summary>
		/// Both times are DateTime.MinValue until they are set.
		/// </summary>
		private DateTime m_lastTimeSyncStart;
		private DateTime m_lastTimeSyncEnd;
		/// <summary>
		/// The text fields start empty rather than null.
		/// </summary>
		private string m_status = "";
		private string m_syncStatusDescription = "";
		private string m_syncScheduleDescription = "";

		public SyncStatus()
		{
		}

		public DateTime LastTimeSyncStart
		{
			get {return m_lastTimeSyncStart;}
			set {m_lastTimeSyncStart = value;}
		}

		public DateTime LastTimeSyncEnd
		{
			get {return m_lastTimeSyncEnd;}
			set {m_lastTimeSyncEnd = value;}
		}

		public string Status
		{
			get {return m_status;}
			set {m_status = value;}
		}

		public string SyncStatusDescription
		{
			get {return m_syncStatusDescription;}
			set {m_syncStatusDescription = value;}
		}

		public string SyncScheduleDescription
		{
			get {return m_syncScheduleDescription;}
			set {m_syncScheduleDescription = value;}
		}
	}
}
