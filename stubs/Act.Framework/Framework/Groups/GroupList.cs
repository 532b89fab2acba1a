// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System.Collections.Generic;
using Act.Shared.Collections;

namespace Act.Framework.Groups
{
    public class GroupList : EntityBindingList<Group>
    {
        public GroupList() { }

        internal GroupList(IEnumerable<Group> groups) : base(groups) { }
    }
}
