namespace MelneBex.PELTERIA.DBSyncLog
{
    /// <summary>
    /// How many entities of each kind a handheld user received and sent in a sync
    /// (or, summed, all users of a database).
    /// </summary>
    public class UserSyncStatusInfo
    {
        public UserSyncStatusInfo()
        {
        }

        /// <summary>
        /// Null until set; auto-properties give strings no default.
        /// </summary>
        public string UserGUID { get; set; }
        public string DatabaseName { get; set; }

        /// <summary>
        /// All counts default to 0, so an instance left unfilled reports nothing received or sent.
        /// </summary>
        public int ContactReceived { get; set; }
        public int ContactSent { get; set; }
        public int ActivityReceived { get; set; }
        public int ActivitySent { get; set; }
        public int NHReceived { get; set; }
        public int NHSent { get; set; }
        public int OpportunityReceived { get; set; }
        public int OpportunitySent { get; set; }
        public int SecondaryContactsReceived { get; set; }
        public int SecondaryContactsSent { get; set; }
    }
}
