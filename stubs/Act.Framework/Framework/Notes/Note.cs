// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;
using Act.Shared.Collections;

namespace Act.Framework.Notes
{
    /// <summary>A note on one or more contacts.</summary>
    public class Note : MutableEntity
    {
        internal Note(Session session, Rec rec, bool isNew) : base(session, Schema.Note, rec, isNew) { }

        public string NoteText { get { return (string)Get("NOTETEXT"); } set { Set("NOTETEXT", value); } }
        public DateTime DisplayDate { get { return (DateTime?)Get("DISPLAYDATE") ?? Created; } set { Set("DISPLAYDATE", value); } }
        public bool IsPrivate { get { return (bool)Get("ISPRIVATE"); } set { Set("ISPRIVATE", value); } }

        /// <summary>The contacts the note is on.</summary>
        public ContactList ContactList { get { return Linked.Contacts(session, rec, null); } }

        /// <summary>Puts the note on these contacts (saved by Update()).</summary>
        public void SetContacts(ContactList contacts) { Linked.SetContacts(this, contacts); }

        internal override void BeforeUpdate()
        {
            if (isNew && Get("DISPLAYDATE") == null) Set("DISPLAYDATE", DateTime.Now);
        }
    }

    public class NoteList : EntityBindingList<Note>
    {
        public NoteList() { }

        internal NoteList(IEnumerable<Note> notes) : base(notes) { }
    }

    public class NoteSortCriteria : SortCriteria
    {
        public NoteSortCriteria(MutableEntityFieldDescriptor field, System.ComponentModel.ListSortDirection direction) : base(field, direction) { }
    }

    public class NoteManager
    {
        readonly ActFramework fw;

        internal NoteManager(ActFramework fw) { this.fw = fw; }

        /// <summary>The notes on a contact (all notes when contact is null), filtered and sorted.</summary>
        public NoteList GetNotes(Contact contact, NoteSortCriteria[] sortCriteria, IFilterCriteria[] filterCriteria)
        {
            Session s = fw.Session;
            return new NoteList(Linked.Find(s, Schema.Note, contact == null ? (Guid?)null : contact.ID, r => new Note(s, r, false), sortCriteria, filterCriteria));
        }

        /// <summary>A new note, added to the database by its Update().</summary>
        public Note CreateNote() { return new Note(fw.Session, MutableEntity.NewRec(), true); }

        public MutableEntityFieldDescriptor GetFieldDescriptor(string fieldName, bool realName)
        {
            return MutableEntityFieldDescriptor.For(Schema.Find(fw.Session.Data, Schema.Note, fieldName, realName));
        }
    }
}
