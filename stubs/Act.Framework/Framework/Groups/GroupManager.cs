// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Groups
{
    public class GroupManager
    {
        readonly ActFramework fw;

        internal GroupManager(ActFramework fw) { this.fw = fw; }

        GroupList List(IEnumerable<Rec> recs, SortCriteria[] sortCriteria)
        {
            Session s = fw.Session;
            var list = new GroupList(recs.Where(r => s.CanSee(r, Schema.Group)).Select(r => new Group(s, r.Clone(), false)));
            list.Sort(sortCriteria);
            return list;
        }

        /// <summary>All groups and sub-groups.</summary>
        public GroupList GetGroups(SortCriteria[] sortCriteria)
        {
            return List(fw.Session.Data.Groups, sortCriteria);
        }

        /// <summary>The direct sub-groups of a group.</summary>
        public GroupList GetSubGroups(Group group, SortCriteria[] sortCriteria)
        {
            if (group == null) throw new ArgumentNullException("group");
            Guid id = group.ID;
            return List(fw.Session.Data.Groups.Where(g => g.Parent == id), sortCriteria);
        }

        /// <summary>A new top group, added to the database by its Update().</summary>
        public Group CreateGroup()
        {
            return new Group(fw.Session, MutableEntity.NewRec(), true);
        }

        public MutableEntityFieldDescriptor GetFieldDescriptor(string fieldName, bool realName)
        {
            return MutableEntityFieldDescriptor.For(Schema.Find(fw.Session.Data, Schema.Group, fieldName, realName));
        }
    }
}
