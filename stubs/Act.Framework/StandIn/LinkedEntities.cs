// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
// Lookup of records linked to a contact (notes, histories, opportunities).
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;

namespace Act.Framework.StandIn
{
    internal static class Linked
    {
        /// <summary>The visible records of a table linked to the contact (all of them when contactId is null), filtered and sorted.</summary>
        internal static List<T> Find<T>(Session s, string table, Guid? contactId, Func<Rec, T> make, SortCriteria[] sortCriteria, IFilterCriteria[] filterCriteria)
            where T : MutableEntity
        {
            IEnumerable<T> items = s.Data.List(table)
                .Where(r => (contactId == null || r.Contacts.Contains(contactId.Value)) && s.CanSee(r, table))
                .Select(r => make(r.Clone()))
                .Where(e => Filters.Matches(e, filterCriteria));
            return Filters.Sort(items, sortCriteria);
        }

        /// <summary>The visible contacts a record is linked to.</summary>
        internal static ContactList Contacts(Session s, Rec rec, SortCriteria[] sortCriteria)
        {
            var ids = new HashSet<Guid>(rec.Contacts);
            List<Rec> recs = s.Data.Contacts.Where(r => ids.Contains(r.Id)).OrderBy(r => rec.Contacts.IndexOf(r.Id)).ToList();
            return ContactManager.List(s, recs, sortCriteria);
        }

        internal static void SetContacts(MutableEntity e, ContactList contacts)
        {
            e.rec.Contacts = contacts == null ? new List<Guid>() : contacts.Where(c => c != null).Select(c => c.ID).Distinct().ToList();
            e.linksDirty = true;
        }
    }
}
