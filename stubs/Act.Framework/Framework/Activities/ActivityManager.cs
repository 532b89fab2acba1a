// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Linq;
using Act.Framework.ActivityTypes;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Activities
{
    /// <summary>Finds and makes activities. Private activities are seen only by the users they are scheduled for/by.</summary>
    public class ActivityManager
    {
        readonly ActFramework fw;

        internal ActivityManager(ActFramework fw) { this.fw = fw; }

        /// <summary>The activities meeting all the filters, sorted.</summary>
        public ActivityList GetActivities(ActivitySortCriteria sortCriteria, IActivityFilterCriteria[] filterCriteria)
        {
            Session s = fw.Session;
            var list = new ActivityList(s.Data.Activities.Where(r => s.CanSee(r, Schema.Activity))
                .Select(r => new Activity(s, r.Clone(), false))
                .Where(a => filterCriteria == null || filterCriteria.All(f => f == null || f.IsMatch(a))));
            if (sortCriteria != null) list.Sort(new SortCriteria[] { sortCriteria });
            return list;
        }

        /// <summary>The activity with this ID, or null when there is none (deleted).</summary>
        public Activity GetActivity(Guid activityId)
        {
            Session s = fw.Session;
            Rec r = s.Data.Activities.FirstOrDefault(x => x.Id == activityId && s.CanSee(x, Schema.Activity));
            return r == null ? null : new Activity(s, r.Clone(), false);
        }

        /// <summary>A new activity, added to the database by its Update(); it is scheduled by and for the
        /// logged-on user unless ScheduledFor is set.</summary>
        public Activity CreateActivity()
        {
            return new Activity(fw.Session, MutableEntity.NewRec(), true);
        }

        public ActivityType[] GetActivityTypes()
        {
            return fw.Session.Data.ActivityTypes.Select(t => new ActivityType(t.Id, t.Name, t.Active)).ToArray();
        }

        public Priority[] GetPriorities()
        {
            return fw.Session.Data.Priorities.Select(p => new Priority(p.Id, p.Name)).ToArray();
        }
    }
}
