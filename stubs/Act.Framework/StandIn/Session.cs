// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
// A logged-on user on one database: who may see and change what.
using System;
using System.Linq;
using System.Security;

namespace Act.Framework.StandIn
{
    internal enum Write { Create, Edit, Delete }

    internal sealed class Session
    {
        internal readonly Db Db;
        internal readonly Guid UserId;
        internal bool Active = true;

        internal Session(Db db, Guid userId) { Db = db; UserId = userId; }

        internal DbFile Data { get { return Db.Data; } }

        internal UserRec User { get { return Data.Users.First(u => u.Id == UserId); } }

        internal string Role { get { return User.Role; } }

        internal string UserFullName
        {
            get
            {
                Rec c = Data.Contacts.FirstOrDefault(r => r.Id == UserId);
                return c == null ? User.Logon : Convert.ToString(c.Get("FULLNAME"));
            }
        }

        internal void CheckActive()
        {
            if (!Active)
                throw new InvalidOperationException("The ACT! framework is not logged on.");
        }

        /// <summary>Private records are seen only by their record manager; private activities by the users they are scheduled for/by.</summary>
        internal bool CanSee(Rec r, string table)
        {
            if (!Is(r.Get("ISPRIVATE"))) return true;
            if (table == Schema.Activity)
                return IsUser(r.Get("SCHEDULEDFORID")) || IsUser(r.Get("SCHEDULEDBYID"));
            return IsUser(r.Get("RECORDMANAGERID")) || Data.Users.Any(u => u.Id == r.Id);
        }

        bool IsUser(object id) { return id != null && string.Equals(id.ToString(), UserId.ToString(), StringComparison.OrdinalIgnoreCase); }

        static bool Is(object v) { return v != null && (bool)Values.ConvertTo(v, typeof(bool)); }

        /// <summary>Browse users change nothing; Restricted users delete nothing and change no groups.</summary>
        internal void CheckWrite(string table, Write kind)
        {
            CheckActive();
            string role = Role;
            if (string.Equals(role, "Browse", StringComparison.OrdinalIgnoreCase))
                throw new SecurityException("A user with the Browse role cannot change the database.");
            if (string.Equals(role, "Restricted", StringComparison.OrdinalIgnoreCase) && (kind == Write.Delete || table == Schema.Group))
                throw new SecurityException("A user with the Restricted role cannot " + (kind == Write.Delete ? "delete records." : "change groups."));
        }

        internal bool IsAdministrator
        {
            get { string r = Role; return string.Equals(r, "Administrator", StringComparison.OrdinalIgnoreCase) || string.Equals(r, "Manager", StringComparison.OrdinalIgnoreCase); }
        }
    }
}
