// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Linq;
using Act.Framework.ActivityTypes;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;
using Act.Framework.Users;

namespace Act.Framework.Activities
{
    /// <summary>A scheduled activity: type, regarding, start/end, priority, the contacts it is with, the user it is
    /// scheduled for, and whether it is cleared. Changes are saved by Update().</summary>
    public class Activity : MutableEntity
    {
        ActivityContactCollection contacts;

        internal Activity(Session session, Rec rec, bool isNew) : base(session, Schema.Activity, rec, isNew) { }

        public Guid ActivityId { get { return ID; } }

        public ActivityType ActivityType
        {
            get
            {
                object id = Get("ACTIVITYTYPEID");
                TypeRec t = id == null ? null : session.Data.ActivityTypes.FirstOrDefault(x => x.Id == (int)id);
                return t == null ? null : new ActivityType(t.Id, t.Name, t.Active);
            }
            set { Set("ACTIVITYTYPEID", value == null ? (object)null : value.ID); }
        }

        public string Regarding { get { return (string)Get("REGARDING"); } set { Set("REGARDING", value); } }
        public string Details { get { return (string)Get("DETAILS"); } set { Set("DETAILS", value); } }
        public string Location { get { return (string)Get("LOCATION"); } set { Set("LOCATION", value); } }
        public DateTime StartTime { get { return Date("STARTDATETIME"); } set { Set("STARTDATETIME", value); } }
        public DateTime EndTime { get { return Date("ENDDATETIME"); } set { Set("ENDDATETIME", value); } }
        public TimeSpan Duration { get { return EndTime - StartTime; } }
        public bool IsTimeless { get { return (bool)Get("ISTIMELESS"); } set { Set("ISTIMELESS", value); } }
        public bool IsAlarmed { get { return (bool)Get("ISALARMED"); } set { Set("ISALARMED", value); } }
        public bool IsCleared { get { return (bool)Get("ISCLEARED"); } set { Set("ISCLEARED", value); } }
        public bool IsPrivate { get { return (bool)Get("ISPRIVATE"); } set { Set("ISPRIVATE", value); } }

        public TimeSpan LeadTime
        {
            get { return TimeSpan.FromMinutes((int?)Get("LEADMINUTES") ?? 0); }
            set { Set("LEADMINUTES", (int)value.TotalMinutes); }
        }

        public Priority Priority
        {
            get
            {
                object id = Get("PRIORITYID");
                TypeRec p = id == null ? null : session.Data.Priorities.FirstOrDefault(x => x.Id == (int)id);
                return p == null ? null : new Priority(p.Id, p.Name);
            }
            set { Set("PRIORITYID", value == null ? (object)null : value.ID); }
        }

        public User ScheduledFor
        {
            get { return UserOf("SCHEDULEDFORID"); }
            set { Set("SCHEDULEDFORID", value == null ? (object)null : value.ID); }
        }

        public User ScheduledBy { get { return UserOf("SCHEDULEDBYID"); } }

        public RecurrenceType Recurrence
        {
            get { string r = (string)Get("RECURTYPE"); return r == "" ? RecurrenceType.None : (RecurrenceType)Enum.Parse(typeof(RecurrenceType), r, true); }
            set { Set("RECURTYPE", value == RecurrenceType.None ? null : value.ToString()); }
        }

        /// <summary>Every how many days/weeks/months/years the activity comes back.</summary>
        public int RecurrenceFrequency { get { return (int?)Get("RECURFREQUENCY") ?? 0; } set { Set("RECURFREQUENCY", value); } }
        public DateTime RecurrenceEndDate { get { return Date("RECURENDDATE"); } set { Set("RECURENDDATE", value); } }

        /// <summary>The contacts the activity is with.</summary>
        public ActivityContactCollection ActivityContacts { get { return contacts ?? (contacts = new ActivityContactCollection(this)); } }

        /// <summary>True when the activity is not (or no more) in the database.</summary>
        public bool IsDeleted { get { return Gone; } }

        DateTime Date(string column) { return (DateTime?)Get(column) ?? DateTime.MinValue; }

        User UserOf(string column)
        {
            object id = Get(column);
            UserRec u = id == null ? null : session.Data.Users.FirstOrDefault(x => x.Id == (Guid)id);
            return u == null ? null : new User(u);
        }

        internal override void BeforeUpdate()
        {
            if (isNew && Get("SCHEDULEDBYID") == null) Set("SCHEDULEDBYID", session.UserId);
            if (Get("SCHEDULEDFORID") == null) Set("SCHEDULEDFORID", session.UserId);
            if (EndTime < StartTime) Set("ENDDATETIME", StartTime);
        }
    }
}
