// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;
using Act.Shared.Collections;

namespace Act.Framework.Histories
{
    /// <summary>A kind of history (Call Completed, Meeting Held, E-mail Sent ...).</summary>
    public class HistoryType
    {
        internal HistoryType(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public int ID { get; private set; }
        public string Name { get; private set; }

        public override string ToString() { return Name; }
    }

    /// <summary>A history record on one or more contacts.</summary>
    public class History : MutableEntity
    {
        internal History(Session session, Rec rec, bool isNew) : base(session, Schema.History, rec, isNew) { }

        public HistoryType HistoryType
        {
            get
            {
                object id = Get("HISTORYTYPEID");
                TypeRec t = id == null ? null : session.Data.HistoryTypes.FirstOrDefault(x => x.Id == (int)id);
                return t == null ? null : new HistoryType(t.Id, t.Name);
            }
            set { Set("HISTORYTYPEID", value == null ? (object)null : value.ID); }
        }

        public string Regarding { get { return (string)Get("REGARDING"); } set { Set("REGARDING", value); } }
        public string Details { get { return (string)Get("DETAILS"); } set { Set("DETAILS", value); } }
        public string Result { get { return (string)Get("RESULT"); } set { Set("RESULT", value); } }
        public DateTime StartTime { get { return (DateTime?)Get("STARTDATETIME") ?? Created; } set { Set("STARTDATETIME", value); } }
        public DateTime EndTime { get { return (DateTime?)Get("ENDDATETIME") ?? StartTime; } set { Set("ENDDATETIME", value); } }
        public bool IsPrivate { get { return (bool)Get("ISPRIVATE"); } set { Set("ISPRIVATE", value); } }

        /// <summary>The contacts the history is on.</summary>
        public ContactList ContactList { get { return Linked.Contacts(session, rec, null); } }

        /// <summary>Puts the history on these contacts (saved by Update()).</summary>
        public void SetContacts(ContactList contacts) { Linked.SetContacts(this, contacts); }

        internal override void BeforeUpdate()
        {
            if (isNew && Get("STARTDATETIME") == null) Set("STARTDATETIME", DateTime.Now);
        }
    }

    public class HistoryList : EntityBindingList<History>
    {
        public HistoryList() { }

        internal HistoryList(IEnumerable<History> histories) : base(histories) { }
    }

    public class HistorySortCriteria : SortCriteria
    {
        public HistorySortCriteria(MutableEntityFieldDescriptor field, System.ComponentModel.ListSortDirection direction) : base(field, direction) { }
    }

    public class HistoryManager
    {
        readonly ActFramework fw;

        internal HistoryManager(ActFramework fw) { this.fw = fw; }

        /// <summary>The histories of a contact (all histories when contact is null), filtered and sorted.</summary>
        public HistoryList GetHistories(Contact contact, HistorySortCriteria[] sortCriteria, IFilterCriteria[] filterCriteria)
        {
            Session s = fw.Session;
            return new HistoryList(Linked.Find(s, Schema.History, contact == null ? (Guid?)null : contact.ID, r => new History(s, r, false), sortCriteria, filterCriteria));
        }

        /// <summary>A new history, added to the database by its Update().</summary>
        public History CreateHistory() { return new History(fw.Session, MutableEntity.NewRec(), true); }

        public HistoryType[] GetHistoryTypes()
        {
            return fw.Session.Data.HistoryTypes.Select(t => new HistoryType(t.Id, t.Name)).ToArray();
        }

        public MutableEntityFieldDescriptor GetFieldDescriptor(string fieldName, bool realName)
        {
            return MutableEntityFieldDescriptor.For(Schema.Find(fw.Session.Data, Schema.History, fieldName, realName));
        }
    }
}
