// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.StandIn;

namespace Act.Framework.Activities
{
    /// <summary>A contact an activity is with: Key is the contact's ID.</summary>
    public class ActivityContact
    {
        internal ActivityContact(Guid key, string name)
        {
            Key = key;
            Name = name;
        }

        public Guid Key { get; private set; }
        public string Name { get; private set; }

        public override string ToString() { return Name; }
    }

    /// <summary>The contacts of an activity; Add/Remove are saved by the activity's Update().</summary>
    public class ActivityContactCollection : IEnumerable<ActivityContact>
    {
        readonly Activity activity;

        internal ActivityContactCollection(Activity activity) { this.activity = activity; }

        List<ActivityContact> Items
        {
            get
            {
                DbFile d = activity.session.Data;
                return activity.rec.Contacts.Select(id =>
                {
                    Rec c = d.Contacts.FirstOrDefault(r => r.Id == id);
                    return new ActivityContact(id, c == null ? "" : Convert.ToString(c.Get("FULLNAME")));
                }).ToList();
            }
        }

        public int Count { get { return activity.rec.Contacts.Count; } }

        public ActivityContact this[int index] { get { return Items[index]; } }

        public bool Contains(Guid contactId) { return activity.rec.Contacts.Contains(contactId); }

        public void Add(Contact contact)
        {
            if (contact == null) throw new ArgumentNullException("contact");
            if (!Contains(contact.ID))
            {
                activity.rec.Contacts.Add(contact.ID);
                activity.linksDirty = true;
            }
        }

        public void Remove(Guid contactId)
        {
            if (activity.rec.Contacts.Remove(contactId))
                activity.linksDirty = true;
        }

        public IEnumerator<ActivityContact> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
