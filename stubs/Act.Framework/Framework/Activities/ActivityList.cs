// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System.Collections.Generic;
using Act.Shared.Collections;

namespace Act.Framework.Activities
{
    public class ActivityList : EntityBindingList<Activity>
    {
        public ActivityList() { }

        internal ActivityList(IEnumerable<Activity> activities) : base(activities) { }
    }
}
