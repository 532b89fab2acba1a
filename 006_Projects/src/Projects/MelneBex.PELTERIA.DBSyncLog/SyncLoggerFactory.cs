namespace MelneBex.PELTERIA.DBSyncLog
{
    /// <summary>
    /// Makes the sync logger the engine uses: the SQLite one, kept in HHCSYNCLOG.sqlite in the install directory.
    /// </summary>
    public static class SyncLoggerFactory
    {
        public static SyncLogger CreateSyncLogger()
        {
            SQLiteSyncLogger syncLogger = new SQLiteSyncLogger();
            return syncLogger;
        }
    }
}
