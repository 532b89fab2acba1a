namespace MelneBex.PELTERIA.DBSyncLog
{
    /// <summary>
    /// What the sync log holds for one handheld user: the contacts sent, each with its activities and notes/histories.
    /// </summary>
    public class SyncLogInfo
    {
        /// <summary>
        /// Null until a logger fills it; the constructor does not allocate the array.
        /// </summary>
        public ContactIDHolder[] contactIDHolder;

        public SyncLogInfo()
        {
        }
    }
}
