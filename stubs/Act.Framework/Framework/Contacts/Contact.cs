// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Contacts
{
    /// <summary>A contact (or a secondary contact of one). The name parts (FIRSTNAME, MIDDLENAME, LASTNAME) and
    /// FULLNAME follow each other: setting the full name splits it, setting a part joins them again.</summary>
    public class Contact : MutableEntity
    {
        internal readonly bool secondary;

        internal Contact(Session session, Rec rec, bool isNew, bool secondary) : base(session, Schema.Contact, rec, isNew)
        {
            this.secondary = secondary;
        }

        public string FullName
        {
            get { return (string)Get("FULLNAME"); }
            set { Set("FULLNAME", value); }
        }

        public string FirstName { get { return (string)Get("FIRSTNAME"); } }
        public string LastName { get { return (string)Get("LASTNAME"); } }

        public ContactFieldCollection ContactFields { get { return (ContactFieldCollection)Fields; } }

        internal override FieldCollection CreateFields() { return new ContactFieldCollection(this); }

        internal override List<Rec> Store(DbFile f) { return secondary ? f.SecondaryContacts : f.Contacts; }

        internal override void SetFieldValue(ColumnDef c, object value)
        {
            base.SetFieldValue(c, value);
            switch (c.Column)
            {
                case "FULLNAME":
                    string[] parts = ((string)Get("FULLNAME")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    SetParts(parts.Length > 0 ? parts[0] : "", parts.Length > 2 ? string.Join(" ", parts, 1, parts.Length - 2) : "",
                        parts.Length > 1 ? parts[parts.Length - 1] : "");
                    break;
                case "FIRSTNAME":
                case "MIDDLENAME":
                case "LASTNAME":
                    string full = string.Join(" ", new[] { "FIRSTNAME", "MIDDLENAME", "LASTNAME" }.Select(n => (string)Get(n)).Where(s => s != ""));
                    base.SetFieldValue(Column("FULLNAME", true), full);
                    break;
            }
        }

        void SetParts(string first, string middle, string last)
        {
            base.SetFieldValue(Column("FIRSTNAME", true), first);
            base.SetFieldValue(Column("MIDDLENAME", true), middle);
            base.SetFieldValue(Column("LASTNAME", true), last);
        }

        public override void Delete()
        {
            if (!secondary && session.Data.Users.Any(u => u.Id == ID))
                throw new InvalidOperationException("The contact record of a user cannot be deleted.");
            base.Delete();
        }

        internal override void OnDelete(DbFile f)
        {
            Guid id = ID;
            if (secondary) return;
            f.SecondaryContacts.RemoveAll(r => r.Parent == id);
            foreach (List<Rec> list in new[] { f.Groups, f.Activities, f.Notes, f.Histories, f.Opportunities })
                foreach (Rec r in list)
                    r.Contacts.Remove(id);
            f.Notes.RemoveAll(r => r.Contacts.Count == 0);
            f.Histories.RemoveAll(r => r.Contacts.Count == 0);
        }

        /// <summary>The fields of a contact, with the name parts.</summary>
        public class ContactFieldCollection : FieldCollection
        {
            internal ContactFieldCollection(Contact owner) : base(owner) { }

            public void SetNameParts(string fullName, string firstName, string middleName, string lastName)
            {
                var c = (Contact)owner;
                c.SetRaw(c.Column("FULLNAME", true), fullName);
                c.SetParts(firstName, middleName, lastName);
            }
        }

        void SetRaw(ColumnDef c, object value) { base.SetFieldValue(c, value); }
    }
}
