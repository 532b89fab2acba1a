// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Contacts
{
    /// <summary>Finds and makes contacts. Lists hold the contacts the logged-on user may see (no private ones of others).</summary>
    public class ContactManager
    {
        readonly ActFramework fw;

        internal ContactManager(ActFramework fw) { this.fw = fw; }

        ContactList List(IEnumerable<Rec> recs, SortCriteria[] sortCriteria) { return List(fw.Session, recs, sortCriteria); }

        internal static ContactList List(Session s, IEnumerable<Rec> recs, SortCriteria[] sortCriteria)
        {
            var list = new ContactList(recs.Where(r => s.CanSee(r, Schema.Contact)).Select(r => new Contact(s, r.Clone(), false, false)), null);
            list.Sort(sortCriteria);
            return list;
        }

        /// <summary>The logged-on user's own contact record.</summary>
        public Contact GetMyRecord()
        {
            Session s = fw.Session;
            Rec r = s.Data.Contacts.FirstOrDefault(c => c.Id == s.UserId);
            return r == null ? null : new Contact(s, r.Clone(), false, false);
        }

        public ContactList GetContacts(SortCriteria[] sortCriteria)
        {
            return List(fw.Session.Data.Contacts, sortCriteria);
        }

        public ContactList GetContacts(SortCriteria[] sortCriteria, IFilterCriteria[] filterCriteria)
        {
            ContactList all = GetContacts(null);
            var list = new ContactList(all.Where(c => Filters.Matches(c, filterCriteria)), null);
            list.Sort(sortCriteria);
            return list;
        }

        public ContactList GetContactsByID(SortCriteria[] sortCriteria, Guid[] contactIds)
        {
            var ids = new HashSet<Guid>(contactIds ?? new Guid[0]);
            return List(fw.Session.Data.Contacts.Where(r => ids.Contains(r.Id)), sortCriteria);
        }

        /// <summary>The contact records of the database's users.</summary>
        public ContactList GetContactsUsers(SortCriteria[] sortCriteria)
        {
            DbFile d = fw.Session.Data;
            return List(d.Contacts.Where(r => d.Users.Any(u => u.Id == r.Id)), sortCriteria);
        }

        public ContactList GetContactAsContactList(Contact contact)
        {
            return new ContactList(new[] { contact }, null);
        }

        /// <summary>The secondary contacts of a contact, in a list bound to it (AddNew/Remove).</summary>
        public ContactList GetSecondaryContacts(SortCriteria[] sortCriteria, Contact contact)
        {
            Session s = fw.Session;
            if (contact == null) throw new ArgumentNullException("contact");
            var list = new ContactList(s.Data.SecondaryContacts.Where(r => r.Parent == contact.ID).Select(r => new Contact(s, r.Clone(), false, true)), contact);
            list.Sort(sortCriteria);
            return list;
        }

        /// <summary>A new contact, added to the database by its Update().</summary>
        public Contact CreateContact()
        {
            return new Contact(fw.Session, MutableEntity.NewRec(), true, false);
        }

        public ContactFieldDescriptor GetContactFieldDescriptor(string fieldName, bool realName)
        {
            return (ContactFieldDescriptor)GetFieldDescriptor(fieldName, realName);
        }

        public MutableEntityFieldDescriptor GetFieldDescriptor(string fieldName, bool realName)
        {
            return MutableEntityFieldDescriptor.For(Schema.Find(fw.Session.Data, Schema.Contact, fieldName, realName));
        }

        public ContactFieldDescriptor[] GetContactFieldDescriptors()
        {
            return Schema.Columns(fw.Session.Data, Schema.Contact).Select(d => new ContactFieldDescriptor(d)).ToArray();
        }
    }
}
