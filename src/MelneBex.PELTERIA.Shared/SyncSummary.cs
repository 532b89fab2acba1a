/*
 * Keeps one sync's per-user figures as a plain value: every member is a private field behind a
 * get/set property, with no checks, no computed values and no links between members. Nothing here
 * reads one property to set another, so keeping the counts and times consistent is up to whoever
 * sets them. [Serializable] lets the runtime formatters copy the private fields by name, so
 * renaming or retyping a field changes what a serialized summary holds.
 */
using System;

namespace MelneBex.PELTERIA.Shared
{
    /// <summary>
    /// What a sync did for one user of one database: when, in which mode, and how many records
    /// (and bytes) of each kind were sent to and received from the handheld.
    /// </summary>
    [Serializable]
    public class SyncSummary
    {
        /// <summary>
        /// Null until set, as is m_userName; reading DatabaseName or UserName from a fresh summary
        /// gives null, not an empty string.
        /// </summary>
        private string m_databaseName;
        private string m_userName;
        /// <summary>
        /// Defaults to SyncMode.SyncNow (value 0), so a summary whose mode was never set reads the
        /// same as one set to SyncNow.
        /// </summary>
        private SyncMode m_syncMode;
        /// <summary>
        /// The four times start at DateTime.MinValue, so a reader cannot tell an unset time from
        /// one set to that value; their Kind is kept as given, with no conversion to local or UTC
        /// time.
        /// </summary>
        private DateTime m_syncStartTime;
        private DateTime m_userSyncStartTime;
        private DateTime m_lastTimeSync;
        private DateTime m_lastTimeDataReceived;
        /// <summary>
        /// The counters come in one trio per kind of record (count, received count, size): five
        /// kinds and fifteen ints in all, each starting at 0. Any value, negative included, is
        /// stored as given.
        /// </summary>
        private int m_contactCount;
        private int m_contactReceivedCount;
        private int m_contactSize;
        private int m_secondaryContactCount;
        private int m_secondaryContactReceivedCount;
        private int m_secondaryContactSize;
        private int m_activityCount;
        private int m_activityReceivedCount;
        private int m_activitySize;
        private int m_noteHistoryCount;
        private int m_noteHistoryReceivedCount;
        private int m_noteHistorySize;
        private int m_opportunityCount;
        private int m_opportunityReceivedCount;
        private int m_opportunitySize;

        /// <summary>
        /// Sets nothing, so every field keeps its default until its property is assigned.
        /// </summary>
        public SyncSummary()
        {
        }

        public string DatabaseName
        {
            get { return m_databaseName; }
            set { m_databaseName = value; }
        }

        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public SyncMode SyncMode
        {
            get { return m_syncMode; }
            set { m_syncMode = value; }
        }

        /// <summary>
        /// SyncStartTime and UserSyncStartTime are independent values; nothing here requires one to
        /// precede the other.
        /// </summary>
        public DateTime SyncStartTime
        {
            get { return m_syncStartTime; }
            set { m_syncStartTime = value; }
        }

        public DateTime UserSyncStartTime
        {
            get { return m_userSyncStartTime; }
            set { m_userSyncStartTime = value; }
        }

        public DateTime LastTimeSync
        {
            get { return m_lastTimeSync; }
            set { m_lastTimeSync = value; }
        }

        public DateTime LastTimeDataReceived
        {
            get { return m_lastTimeDataReceived; }
            set { m_lastTimeDataReceived = value; }
        }

        /// <summary>
        /// ContactCount and ContactReceivedCount are stored apart, so a reader wanting both
        /// directions must add them itself: for example 12 and 3 give 15.
        /// </summary>
        public int ContactCount
        {
            get { return m_contactCount; }
            set { m_contactCount = value; }
        }

        public int ContactReceivedCount
        {
            get { return m_contactReceivedCount; }
            set { m_contactReceivedCount = value; }
        }

        public int ContactSize
        {
            get { return m_contactSize; }
            set { m_contactSize = value; }
        }

        public int SecondaryContactCount
        {
            get { return m_secondaryContactCount; }
            set { m_secondaryContactCount = value; }
        }

        public int SecondaryContactReceivedCount
        {
            get { return m_secondaryContactReceivedCount; }
            set { m_secondaryContactReceivedCount = value; }
        }

        public int SecondaryContactSize
        {
            get { return m_secondaryContactSize; }
            set { m_secondaryContactSize = value; }
        }

        public int ActivityCount
        {
            get { return m_activityCount; }
            set { m_activityCount = value; }
        }

        public int ActivityReceivedCount
        {
            get { return m_activityReceivedCount; }
            set { m_activityReceivedCount = value; }
        }

        public int ActivitySize
        {
            get { return m_activitySize; }
            set { m_activitySize = value; }
        }

        public int NoteHistoryCount
        {
            get { return m_noteHistoryCount; }
            set { m_noteHistoryCount = value; }
        }

        public int NoteHistoryReceivedCount
        {
            get { return m_noteHistoryReceivedCount; }
            set { m_noteHistoryReceivedCount = value; }
        }

        public int NoteHistorySize
        {
            get { return m_noteHistorySize; }
            set { m_noteHistorySize = value; }
        }

        public int OpportunityCount
        {
            get { return m_opportunityCount; }
            set { m_opportunityCount = value; }
        }

        public int OpportunityReceivedCount
        {
            get { return m_opportunityReceivedCount; }
            set { m_opportunityReceivedCount = value; }
        }

        public int OpportunitySize
        {
            get { return m_opportunitySize; }
            set { m_opportunitySize = value; }
        }
    }
}
