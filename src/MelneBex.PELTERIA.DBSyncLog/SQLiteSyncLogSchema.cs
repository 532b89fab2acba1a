/*
 * Creates the sync log's SQLite tables from an embedded script, but only when the database file
 * named in the connection string does not exist yet.
 */
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace MelneBex.PELTERIA.DBSyncLog
{
    /// <summary>
    /// Makes the SQLite sync log's tables (HHCSYNCLOG.sql, embedded) when its file does not exist yet.
    /// </summary>
    public static class SQLiteSyncLogSchema
    {
        public static void CreateIfNew(string connectionString)
        {
            string fileName = new SQLiteConnectionStringBuilder(connectionString).DataSource;
            // Only the file's existence is checked: an existing file, even one without tables, is
            // left untouched.
            if (File.Exists(fileName))
            {
                return;
            }

            string sql;
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MelneBex.PELTERIA.DBSyncLog.HHCSYNCLOG.sql"))
            using (StreamReader reader = new StreamReader(stream))
            {
                sql = reader.ReadToEnd();
            }

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    // Opening the connection creates the file, and the whole script then runs as
                    // one command.
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
