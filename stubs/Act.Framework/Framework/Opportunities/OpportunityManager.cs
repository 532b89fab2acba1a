// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Linq;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Opportunities
{
    /// <summary>Finds and makes opportunities. Private opportunities are seen only by their record manager.</summary>
    public class OpportunityManager
    {
        readonly ActFramework fw;

        internal OpportunityManager(ActFramework fw) { this.fw = fw; }

        OpportunityList Find(Guid? contactId, SortCriteria[] sortCriteria, IFilterCriteria[] filterCriteria)
        {
            Session s = fw.Session;
            return new OpportunityList(Linked.Find(s, Schema.Opportunity, contactId, r => new Opportunity(s, r, false), sortCriteria, filterCriteria));
        }

        public OpportunityList GetOpportunities(SortCriteria[] sortCriteria, IFilterCriteria[] filterCriteria)
        {
            return Find(null, sortCriteria, filterCriteria);
        }

        /// <summary>The opportunities linked to a contact, filtered and sorted.</summary>
        public OpportunityList GetOpportunitiesByContact(Guid contactId, SortCriteria[] sortCriteria, IFilterCriteria[] filterCriteria)
        {
            return Find(contactId, sortCriteria, filterCriteria);
        }

        public OpportunityList GetOpportunitiesByID(SortCriteria[] sortCriteria, Guid[] opportunityIds)
        {
            OpportunityList all = Find(null, sortCriteria, null);
            return new OpportunityList(all.Where(o => opportunityIds != null && opportunityIds.Contains(o.ID)));
        }

        public OpportunityList GetOpportunityAsOpportunityList(Opportunity opportunity)
        {
            return new OpportunityList(new[] { opportunity });
        }

        /// <summary>A new opportunity, added to the database by its Update().</summary>
        public Opportunity CreateOpportunity() { return new Opportunity(fw.Session, MutableEntity.NewRec(), true); }

        public MutableEntityFieldDescriptor GetFieldDescriptor(string fieldName, bool realName)
        {
            return MutableEntityFieldDescriptor.For(Schema.Find(fw.Session.Data, Schema.Opportunity, fieldName, realName));
        }

        /// <summary>A field of the opportunity table by its column name ("STATUSNUM").</summary>
        public MutableEntityFieldDescriptor GetMutableEntityFieldDescriptor(string columnName)
        {
            return GetFieldDescriptor(columnName, true);
        }

        /// <summary>The field holding the name of the opportunity's process.</summary>
        public MutableEntityFieldDescriptor GetProcessFieldDescriptor() { return GetFieldDescriptor("PROCESSNAME", true); }

        /// <summary>The field holding the opportunity's user (its record manager's ID).</summary>
        public MutableEntityFieldDescriptor GetUserFieldDescriptor() { return GetFieldDescriptor("RECORDMANAGERID", true); }
    }
}
