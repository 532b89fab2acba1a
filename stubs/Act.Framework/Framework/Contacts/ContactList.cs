// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using Act.Framework.StandIn;
using Act.Shared.Collections;

namespace Act.Framework.Contacts
{
    /// <summary>A list of contacts. The list of a contact's secondary contacts is bound to it:
    /// AddNew() makes a new secondary contact (saved by its Update()), Remove() deletes one.</summary>
    public class ContactList : EntityBindingList<Contact>
    {
        readonly Contact parent;

        public ContactList() { }

        internal ContactList(IEnumerable<Contact> contacts, Contact parent) : base(contacts)
        {
            this.parent = parent;
        }

        protected override object AddNewCore()
        {
            if (parent == null)
                throw new NotSupportedException("Only a list of secondary contacts makes new contacts.");
            Rec rec = Contact.NewRec();
            rec.Parent = parent.ID;
            var c = new Contact(parent.session, rec, true, true);
            Add(c);
            return c;
        }

        protected override void RemoveItem(int index)
        {
            if (parent != null)
                this[index].Delete();
            base.RemoveItem(index);
        }
    }
}
