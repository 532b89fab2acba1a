// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Linq;
using Act.Framework.StandIn;

namespace Act.Framework.Users
{
    public enum Status
    {
        Enabled,
        Disabled
    }

    /// <summary>A security role: Administrator, Manager, Standard, Restricted or Browse.</summary>
    public class Role
    {
        internal Role(string name) { Name = name; }

        public string Name { get; private set; }

        public override string ToString() { return Name; }
    }

    /// <summary>A user of the database. Its ID is the ID of the user's own contact record ("my record").</summary>
    public class User
    {
        internal User(UserRec rec)
        {
            ID = rec.Id;
            UserLogOn = rec.Logon;
            Role = new Role(rec.Role);
            Status = string.Equals(rec.Status, "Disabled", StringComparison.OrdinalIgnoreCase) ? Status.Disabled : Status.Enabled;
        }

        public Guid ID { get; private set; }
        public string UserLogOn { get; private set; }
        public Role Role { get; private set; }
        public Status Status { get; private set; }

        public override string ToString() { return UserLogOn; }
    }

    public class UserManager
    {
        readonly ActFramework fw;

        internal UserManager(ActFramework fw) { this.fw = fw; }

        /// <summary>All users of the database, active or not.</summary>
        public User[] Users
        {
            get { return fw.Session.Data.Users.Select(u => new User(u)).ToArray(); }
        }

        /// <summary>The user with this ID (the ID of the user's contact record), or null.</summary>
        public User GetUser(Guid id)
        {
            UserRec u = fw.Session.Data.Users.FirstOrDefault(x => x.Id == id);
            return u == null ? null : new User(u);
        }
    }
}
