// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Groups
{
    /// <summary>A group (or sub-group) with its static contacts.</summary>
    public class Group : MutableEntity
    {
        internal Group(Session session, Rec rec, bool isNew) : base(session, Schema.Group, rec, isNew) { }

        public string Name
        {
            get { return (string)Get("NAME"); }
            set { Set("NAME", value); }
        }

        /// <summary>0 for a top group, 1 for its sub-groups, and so on.</summary>
        public int HierarchyLevel
        {
            get
            {
                DbFile d = session.Data;
                int level = 0;
                for (Guid? p = rec.Parent; p != null && level < 100; level++)
                {
                    Guid id = p.Value;
                    Rec parent = d.Groups.FirstOrDefault(g => g.Id == id);
                    p = parent == null ? null : parent.Parent;
                }
                return level;
            }
        }

        public bool HasSubGroups
        {
            get { Guid id = ID; return session.Data.Groups.Any(g => g.Parent == id); }
        }

        /// <summary>Makes the group a sub-group of another (null: a top group); saved by Update().</summary>
        public void SetParent(Group parent)
        {
            if (parent != null && parent.ID == ID)
                throw new ArgumentException("A group cannot be its own parent.");
            rec.Parent = parent == null ? (Guid?)null : parent.ID;
            linksDirty = true;
        }

        public void AppendStaticContacts(ContactList contacts)
        {
            foreach (Contact c in contacts)
                if (c != null && !rec.Contacts.Contains(c.ID))
                    rec.Contacts.Add(c.ID);
            linksDirty = true;
        }

        public void ClearStaticContacts()
        {
            rec.Contacts.Clear();
            linksDirty = true;
        }

        /// <summary>The group's static contacts that the user may see.</summary>
        public ContactList GetContacts(SortCriteria[] sortCriteria)
        {
            var ids = new HashSet<Guid>(rec.Contacts);
            return ContactManager.List(session, session.Data.Contacts.Where(r => ids.Contains(r.Id)), sortCriteria);
        }

        internal override void OnDelete(DbFile f)
        {
            Guid id = ID;
            foreach (Rec g in f.Groups.Where(g => g.Parent == id))
                g.Parent = rec.Parent;
        }
    }
}
