// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;
using Act.Shared.Collections;

namespace Act.Framework.Opportunities
{
    /// <summary>STATUSNUM values: 0 Open, 1 Won, 2 Lost, 3 Inactive.</summary>
    public enum OpportunityStatus
    {
        Open = 0,
        Won = 1,
        Lost = 2,
        Inactive = 3
    }

    /// <summary>A sales opportunity with its contacts, stage (of a process) and product lines.
    /// The fields PROCESSNAME and STAGENAME are read from its stage.</summary>
    public class Opportunity : MutableEntity
    {
        internal Opportunity(Session session, Rec rec, bool isNew) : base(session, Schema.Opportunity, rec, isNew) { }

        public string Name { get { return (string)Get("NAME"); } set { Set("NAME", value); } }

        public OpportunityStatus Status
        {
            get { return (OpportunityStatus)((int?)Get("STATUSNUM") ?? 0); }
            set { Set("STATUSNUM", (int)value); }
        }

        /// <summary>Setting the stage also sets the probability to the stage's.</summary>
        public Stage Stage
        {
            get { object id = Get("STAGEID"); return id == null ? null : StageManager.FindStage(session.Data, (Guid)id); }
            set
            {
                Set("STAGEID", value == null ? (object)null : value.ID);
                if (value != null) Set("PROBABILITY", value.Probability);
            }
        }

        public int Probability { get { return (int?)Get("PROBABILITY") ?? 0; } set { Set("PROBABILITY", value); } }
        public DateTime OpenDate { get { return (DateTime?)Get("OPENDATE") ?? Created.Date; } set { Set("OPENDATE", value); } }
        public DateTime EstimatedCloseDate { get { return (DateTime?)Get("ESTIMATEDCLOSEDATE") ?? DateTime.MaxValue; } set { Set("ESTIMATEDCLOSEDATE", value); } }

        /// <summary>DateTime.MaxValue while the opportunity is not closed.</summary>
        public DateTime ActualCloseDate { get { return (DateTime?)Get("ACTUALCLOSEDATE") ?? DateTime.MaxValue; } set { Set("ACTUALCLOSEDATE", value == DateTime.MaxValue ? (object)null : value); } }

        public Guid RecordManagerID { get { return (Guid?)Get("RECORDMANAGERID") ?? Guid.Empty; } }

        public string[] ContactNames { get { return GetContacts(null).Select(c => c.FullName).ToArray(); } }

        public ContactList GetContacts(SortCriteria[] sortCriteria) { return Linked.Contacts(session, rec, sortCriteria); }

        /// <summary>Links the opportunity to these contacts (saved by Update()).</summary>
        public void SetContacts(ContactList contacts) { Linked.SetContacts(this, contacts); }

        public CustomEntityList<OpportunityProduct> GetProducts(SortCriteria[] sortCriteria)
        {
            Guid id = ID;
            IEnumerable<OpportunityProduct> items = session.Data.OpportunityProducts.Where(r => r.Parent == id).Select(r => new OpportunityProduct(session, r.Clone(), false));
            return new CustomEntityList<OpportunityProduct>(Filters.Sort(items, sortCriteria));
        }

        internal override object GetFieldValue(ColumnDef c)
        {
            if (c.Table == Schema.Opportunity && (c.Column == "PROCESSNAME" || c.Column == "STAGENAME"))
            {
                Stage st = Stage;
                return st == null ? "" : c.Column == "STAGENAME" ? st.Name : st.Process.Name;
            }
            return base.GetFieldValue(c);
        }

        internal override void BeforeUpdate()
        {
            if (isNew && Get("OPENDATE") == null) Set("OPENDATE", DateTime.Today);
            if (Status != OpportunityStatus.Open && Get("ACTUALCLOSEDATE") == null) Set("ACTUALCLOSEDATE", DateTime.Today);
        }

        internal override void OnDelete(DbFile f)
        {
            Guid id = ID;
            f.OpportunityProducts.RemoveAll(r => r.Parent == id);
        }
    }

    public class OpportunityList : EntityBindingList<Opportunity>
    {
        public OpportunityList() { }

        internal OpportunityList(IEnumerable<Opportunity> opportunities) : base(opportunities) { }
    }
}
