// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.ComponentModel;
using System.Linq;
using Act.Framework.Lookups;
using Act.Framework.StandIn;

namespace Act.Framework.Activities
{
    public enum ActivityField
    {
        ActivityId, ActivityType, Regarding, Details, Location, StartTime, EndTime, Priority, IsCleared, IsPrivate,
        IsTimeless, ScheduledFor, ScheduledBy, ContactId, DateTimeCreated, DateTimeModified
    }

    /// <summary>Reads one field of an activity (for sorting and filtering). ContactId gives the IDs of its contacts.</summary>
    public class ActivityFieldDescriptor : PropertyDescriptor
    {
        public ActivityFieldDescriptor(ActivityField field) : base(field.ToString(), null) { Field = field; }

        public ActivityField Field { get; private set; }

        static readonly string[] columns =
        {
            null, "ACTIVITYTYPEID", "REGARDING", "DETAILS", "LOCATION", "STARTDATETIME", "ENDDATETIME", "PRIORITYID", "ISCLEARED", "ISPRIVATE",
            "ISTIMELESS", "SCHEDULEDFORID", "SCHEDULEDBYID", null, "CREATEDATE", "EDITDATE"
        };

        public override object GetValue(object component)
        {
            var a = (Activity)component;
            if (Field == ActivityField.ActivityId) return a.ActivityId;
            if (Field == ActivityField.ContactId) return a.rec.Contacts.ToArray();
            return a.Get(columns[(int)Field]);
        }

        public override Type ComponentType { get { return typeof(Activity); } }
        public override bool IsReadOnly { get { return true; } }
        public override Type PropertyType
        {
            get { return Field == ActivityField.ContactId ? typeof(Guid[]) : Field == ActivityField.ActivityId ? typeof(Guid) : typeof(object); }
        }
        public override bool CanResetValue(object component) { return false; }
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value) { throw new NotSupportedException("Set activity fields through the Activity's properties."); }
        public override bool ShouldSerializeValue(object component) { return false; }
    }

    /// <summary>Sort activities by one of their fields.</summary>
    public class ActivitySortCriteria : SortCriteria
    {
        public ActivitySortCriteria(ActivityField field, ListSortDirection direction) : base(new ActivityFieldDescriptor(field), direction) { }

        public ActivitySortCriteria(ActivityFieldDescriptor field, ListSortDirection direction) : base(field, direction) { }
    }

    /// <summary>A filter on activities.</summary>
    public interface IActivityFilterCriteria
    {
        bool IsMatch(Activity activity);
    }

    /// <summary>"field operator value" on an activity, e.g. (StartTime, GreaterThanOrEqual, date), (ActivityType, In, int[]),
    /// (ScheduledFor, In, Guid[]), (ContactId, Equals, contactId), (IsCleared, Equals, false).</summary>
    public class ActivityFilterClause : IActivityFilterCriteria
    {
        readonly ActivityFieldDescriptor descriptor;

        public ActivityFilterClause(ActivityField field, OperatorEnum op, object value)
        {
            descriptor = new ActivityFieldDescriptor(field);
            Operator = op;
            Value = value;
        }

        public ActivityField Field { get { return descriptor.Field; } }
        public OperatorEnum Operator { get; private set; }
        public object Value { get; private set; }

        public bool IsMatch(Activity activity)
        {
            return Values.Match(descriptor.GetValue(activity), Operator, Value);
        }
    }
}
