// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Entities;
using Act.Framework.StandIn;

namespace Act.Framework.MutableEntities
{
    /// <summary>A record with fields ("TABLE.COLUMN") that is changed in memory and saved by Update().</summary>
    public abstract class MutableEntity : Entity
    {
        internal readonly Session session;
        internal readonly string table;
        internal bool isNew;
        internal readonly HashSet<string> dirty = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal bool linksDirty;
        FieldCollection fields;

        internal MutableEntity(Session session, string table, Rec rec, bool isNew) : base(rec)
        {
            this.session = session;
            this.table = table;
            this.isNew = isNew;
        }

        internal static Rec NewRec() { return new Rec { Id = Guid.NewGuid() }; }

        public FieldCollection Fields { get { return fields ?? (fields = CreateFields()); } }

        internal virtual FieldCollection CreateFields() { return new FieldCollection(this); }

        public DateTime Created { get { return (DateTime?)Get("CREATEDATE") ?? DateTime.MinValue; } }

        public DateTime LastModified { get { return (DateTime?)Get("EDITDATE") ?? DateTime.MinValue; } }

        internal ColumnDef Column(string name, bool realName) { return Schema.Find(session.Data, table, name, realName); }

        internal object Get(string column) { return GetFieldValue(Column(column, true)); }

        internal void Set(string column, object value) { SetFieldValue(Column(column, true), value); }

        internal virtual object GetFieldValue(ColumnDef c)
        {
            CheckTable(c);
            return Schema.FromStore(c, rec.Get(c.Column), session.Data);
        }

        internal virtual void SetFieldValue(ColumnDef c, object value)
        {
            CheckTable(c);
            if (c.ReadOnly)
                throw new InvalidOperationException("Field " + c.RealName + " is read-only.");
            object stored = Schema.ToStore(c, value, session.Data);
            if (stored == null) rec.Fields.Remove(c.Column);
            else rec.Fields[c.Column] = stored;
            dirty.Add(c.Column);
        }

        void CheckTable(ColumnDef c)
        {
            if (c.Table != table)
                throw new ArgumentException(string.Format("Field {0} does not belong to a {1} record.", c.RealName, Schema.TableDisplay(table)));
        }

        void SetIfColumn(string column, object value)
        {
            ColumnDef c = Schema.TryFind(session.Data, table, column, true);
            if (c != null) SetFieldValue(c, value);
        }

        /// <summary>Where the records of this kind are kept in the database file.</summary>
        internal virtual List<Rec> Store(DbFile f) { return f.List(table); }

        internal virtual void BeforeUpdate() { }

        /// <summary>Removes what hangs on a deleted record.</summary>
        internal virtual void OnDelete(DbFile f) { }

        /// <summary>Saves the record: a new one is added, a known one gets the fields and links changed since it was read.</summary>
        public virtual void Update()
        {
            session.CheckWrite(table, isNew ? Write.Create : Write.Edit);
            DateTime now = DateTime.Now;
            string who = session.UserFullName;
            if (isNew)
            {
                SetIfColumn("CREATEDATE", now);
                SetIfColumn("CREATEUSERNAME", who);
                if (Schema.TryFind(session.Data, table, "RECORDMANAGERID", true) != null && rec.Get("RECORDMANAGERID") == null)
                    SetIfColumn("RECORDMANAGERID", session.UserId);
            }
            SetIfColumn("EDITDATE", now);
            SetIfColumn("EDITUSERNAME", who);
            BeforeUpdate();
            Rec mine = rec.Clone();
            bool wasNew = isNew, links = linksDirty;
            List<string> cols = dirty.ToList();
            session.Db.Change(f =>
            {
                List<Rec> list = Store(f);
                Rec stored = list.FirstOrDefault(r => r.Id == mine.Id);
                if (stored == null)
                {
                    if (!wasNew)
                        throw new InvalidOperationException("The record has been deleted from the database.");
                    list.Add(stored = mine.Clone());
                }
                else
                {
                    foreach (string col in cols)
                    {
                        object v;
                        if (mine.Fields.TryGetValue(col, out v)) stored.Fields[col] = v;
                        else stored.Fields.Remove(col);
                    }
                    if (links)
                    {
                        stored.Contacts = new List<Guid>(mine.Contacts);
                        stored.Parent = mine.Parent;
                    }
                }
                rec = stored.Clone();
            });
            isNew = false;
            dirty.Clear();
            linksDirty = false;
        }

        /// <summary>Deletes the record from the database.</summary>
        public virtual void Delete()
        {
            session.CheckWrite(table, Write.Delete);
            Guid id = ID;
            if (!isNew)
                session.Db.Change(f =>
                {
                    Store(f).RemoveAll(r => r.Id == id);
                    OnDelete(f);
                });
        }

        /// <summary>True when the record is not (or no more) in the database.</summary>
        internal bool Gone
        {
            get { Guid id = ID; return isNew || !Store(session.Data).Any(r => r.Id == id); }
        }

        public override string ToString()
        {
            ColumnDef c = Schema.TryFind(session.Data, table, table == Schema.Contact ? "FULLNAME" : "NAME", true);
            return c == null ? base.ToString() : Convert.ToString(GetFieldValue(c));
        }
    }
}
