// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Globalization;
using Act.Framework.StandIn;

namespace Act.Framework.ActDatabase
{
    /// <summary>The open database: its file, its culture, and its lock.</summary>
    public class ActDatabaseManager
    {
        readonly ActFramework fw;

        internal ActDatabaseManager(ActFramework fw) { this.fw = fw; }

        /// <summary>Full path of the database file (the .pad).</summary>
        public string DatabasePath { get { return fw.Session.Db.Path; } }

        public CultureInfo Culture { get { return new CultureInfo(fw.Session.Data.Culture ?? "en-US"); } }

        /// <summary>Locks the database: other users cannot log on until it is unlocked. Administrators only.</summary>
        public void LockDatabase(string reason)
        {
            Session s = fw.Session;
            if (!string.Equals(s.Role, "Administrator", StringComparison.OrdinalIgnoreCase))
                throw new System.Security.SecurityException("Only an Administrator can lock the database.");
            string logon = s.User.Logon;
            s.Db.Change(f => f.Lock = new LockRec { Host = fw.CurrentHost, UserName = logon, Reason = reason });
        }

        public void UnlockDatabase()
        {
            Session s = fw.Session;
            string logon = s.User.Logon;
            s.Db.Change(f =>
            {
                if (f.Lock != null && !string.Equals(f.Lock.UserName, logon, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("The database is locked by " + f.Lock.UserName + ".");
                f.Lock = null;
            });
        }

        public bool IsLocked { get { return fw.Session.Data.Lock != null; } }
    }
}
