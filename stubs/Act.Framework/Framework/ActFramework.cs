// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.IO;
using System.Linq;
using Act.Framework.ActDatabase;
using Act.Framework.Activities;
using Act.Framework.CalendarDelegates;
using Act.Framework.Contacts;
using Act.Framework.Fields;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Framework.Products;
using Act.Framework.Semaphore;
using Act.Framework.StandIn;
using Act.Framework.Users;
using Act.Shared.Exceptions;

namespace Act.Framework
{
    /// <summary>The entry to one ACT! database: log on with a .pad path (or host and database name), then
    /// reach contacts, groups, activities, notes, histories, opportunities, products and users.</summary>
    public class ActFramework : IDisposable
    {
        Session session;
        string host = "";
        ContactManager contacts;
        GroupManager groups;
        UserManager users;
        ActivityManager activities;
        NoteManager notes;
        HistoryManager histories;
        OpportunityManager opportunities;
        ProductManager products;
        StageManager stageManager;
        LookupManager lookups;
        CalendarDelegateManager calendarDelegates;
        ActDatabaseManager actDatabase;
        PhoneManager phones;
        FieldManager fields;

        public ActFramework() { }

        internal Session Session
        {
            get
            {
                if (session == null)
                    throw new InvalidOperationException("The ACT! framework is not logged on.");
                return session;
            }
        }

        public bool IsLoggedOn { get { return session != null; } }

        /// <summary>Logs on to the database kept in the .pad file (the file name's case is not significant).</summary>
        public void LogOn(string databasePath, string userName, string password)
        {
            if (IsLoggedOn) LogOff();
            string path = Resolve(databasePath);
            Db db = Db.Open(path);
            DbFile data = db.Data;
            UserRec user = data.Users.FirstOrDefault(u => string.Equals(u.Logon, userName, StringComparison.OrdinalIgnoreCase));
            if (user == null || (user.Password ?? "") != (password ?? ""))
                throw new InvalidLogonException(string.Format("The user name or password is not valid for database {0}.", db.Name));
            if (string.Equals(user.Status, "Disabled", StringComparison.OrdinalIgnoreCase))
                throw new InvalidLogonException(string.Format("User {0} is inactive in database {1}.", user.Logon, db.Name));
            if (data.Lock != null && !string.Equals(data.Lock.UserName, user.Logon, StringComparison.OrdinalIgnoreCase))
                throw new LockedDatabaseException(string.Format("Database {0} is locked.", db.Name),
                    new LockInformation(data.Lock.Host, data.Lock.UserName, data.Lock.Reason));
            session = new Session(db, user.Id);
            host = Environment.MachineName.ToUpperInvariant();
            DatabaseList.Register(db.Name, path);
        }

        /// <summary>Logs on to a database by name on a host: this machine knows the databases it has opened.</summary>
        public void LogOn(string userName, string password, string hostName, string databaseName)
        {
            // In this stub, a host name is accepted only when DatabaseList takes it for the local
            // machine, and a database name is found only if DatabaseList knows it; the path-based
            // LogOn registers each database it opens. The ACT! SDK, by contrast, logs on to
            // databases on other hosts.
            if (!DatabaseList.IsLocalHost(hostName))
                throw new InvalidOperationException(string.Format("ACT! host {0} cannot be reached.", hostName));
            string path = DatabaseList.Find(databaseName);
            if (path == null)
                throw new FileNotFoundException(string.Format("Database {0} is not known on host {1}.", databaseName, hostName));
            LogOn(path, userName, password);
        }

        static string Resolve(string databasePath)
        {
            string path = Path.GetFullPath(databasePath);
            string dir = Path.GetDirectoryName(path);
            if (!File.Exists(path) && Directory.Exists(dir))
            {
                string match = Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase));
                if (match != null) return match;
            }
            return path;
        }

        public void LogOff()
        {
            if (session != null) session.Active = false;
            session = null;
        }

        public void Dispose() { LogOff(); }

        public User CurrentUser { get { return Users.GetUser(Session.UserId); } }
        public string CurrentHost { get { return IsLoggedOn ? host : ""; } }
        public string CurrentDatabase { get { return Session.Db.Name; } }

        public ActDatabaseManager ActDatabase { get { Check(); return actDatabase ?? (actDatabase = new ActDatabaseManager(this)); } }
        public ContactManager Contacts { get { Check(); return contacts ?? (contacts = new ContactManager(this)); } }
        public GroupManager Groups { get { Check(); return groups ?? (groups = new GroupManager(this)); } }
        public UserManager Users { get { Check(); return users ?? (users = new UserManager(this)); } }
        public ActivityManager Activities { get { Check(); return activities ?? (activities = new ActivityManager(this)); } }
        public NoteManager Notes { get { Check(); return notes ?? (notes = new NoteManager(this)); } }
        public HistoryManager Histories { get { Check(); return histories ?? (histories = new HistoryManager(this)); } }
        public OpportunityManager Opportunities { get { Check(); return opportunities ?? (opportunities = new OpportunityManager(this)); } }
        public ProductManager Products { get { Check(); return products ?? (products = new ProductManager(this)); } }
        public StageManager StageManager { get { Check(); return stageManager ?? (stageManager = new StageManager(this)); } }
        public LookupManager Lookups { get { Check(); return lookups ?? (lookups = new LookupManager(this)); } }
        public CalendarDelegateManager CalendarDelegates { get { Check(); return calendarDelegates ?? (calendarDelegates = new CalendarDelegateManager(this)); } }
        public PhoneManager Phones { get { Check(); return phones ?? (phones = new PhoneManager(Session.Data.Culture)); } }
        public FieldManager Fields { get { Check(); return fields ?? (fields = new FieldManager(this)); } }

        void Check() { Session.CheckActive(); }

        /// <summary>The field of any table by real name ("TBL_GROUP.DESCRIPTION") or display name ("Group.Description").</summary>
        public MutableEntityFieldDescriptor GetFieldDescriptor(string fieldName, bool realName)
        {
            ColumnDef def = Schema.TryFind(Session.Data, null, fieldName, realName);
            if (def == null)
                throw new ArgumentException(string.Format("Field '{0}' does not exist in this database.", fieldName));
            return MutableEntityFieldDescriptor.For(def);
        }
    }
}
