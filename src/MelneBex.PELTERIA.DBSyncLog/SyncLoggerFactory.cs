namespace MelneBex.PELTERIA.DBSyncLog
{
    /// <summary>
    /// Makes the sync logger the engine uses: the SQLite one, kept in HHCSYNCLOG.sqlite in the install directory
    /// (its tables are made when the file is new).
    /// </summary>
    public static class SyncLoggerFactory
    {
        public static SyncLogger CreateSyncLogger()
        {
            SQLiteSyncLogger syncLogger = new SQLiteSyncLogger();
            // Runs before the logger is returned, so callers never get a log file without its
            // tables.
            SQLiteSyncLogSchema.CreateIfNew(syncLogger.ConnectionString);
            return syncLogger;
        }
    }
}
