// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Lookups
{
    /// <summary>Contact lookups by criteria.</summary>
    public class LookupManager
    {
        readonly ActFramework fw;

        internal LookupManager(ActFramework fw) { this.fw = fw; }

        public CriteriaColumn GetCriteriaColumn(MutableEntityFieldDescriptor field)
        {
            if (field == null) throw new ArgumentNullException("field");
            return new CriteriaColumn(field);
        }

        public CriteriaColumn GetCriteriaColumn(string tableName, string fieldName, bool realName)
        {
            string name = realName ? tableName + "." + fieldName : fieldName;
            return new CriteriaColumn(MutableEntityFieldDescriptor.For(Schema.Find(fw.Session.Data, realName ? tableName : null, name, realName)));
        }

        /// <summary>A new lookup of the contacts meeting the criteria. Private contacts of the user are in it when
        /// includePrivate; the contact records of users when includeUsers.</summary>
        public ContactLookup LookupContactsReplace(Criteria[] criteria, bool includePrivate, bool includeUsers)
        {
            Session s = fw.Session;
            DbFile d = s.Data;
            ContactList all = fw.Contacts.GetContacts(null);
            var ids = new List<Guid>();
            foreach (Contact c in all)
            {
                if (!includeUsers && d.Users.Any(u => u.Id == c.ID)) continue;
                if (!includePrivate && (bool)c.Get("ISPRIVATE")) continue;
                if (Evaluate(c, criteria)) ids.Add(c.ID);
            }
            return new ContactLookup(fw, ids);
        }

        static bool Evaluate(Contact c, Criteria[] criteria)
        {
            if (criteria == null || criteria.Length == 0) return true;
            var tokens = new List<object>();   // bool, "(", ")", LogicalOperator
            for (int i = 0; i < criteria.Length; i++)
            {
                Criteria cr = criteria[i];
                if (i > 0) tokens.Add(cr.LogicalOperator == LogicalOperator.Or ? LogicalOperator.Or : LogicalOperator.And);
                for (int p = 0; p < cr.OpenParentheses; p++) tokens.Add("(");
                tokens.Add(Values.Match(cr.Column.Field.GetValue(c), cr.Operator, cr.Value));
                for (int p = 0; p < cr.CloseParentheses; p++) tokens.Add(")");
            }
            int pos = 0;
            return Or(tokens, ref pos);
        }

        static bool Or(List<object> t, ref int pos)
        {
            bool v = And(t, ref pos);
            while (pos < t.Count && LogicalOperator.Or.Equals(t[pos])) { pos++; v = And(t, ref pos) | v; }
            return v;
        }

        static bool And(List<object> t, ref int pos)
        {
            bool v = Term(t, ref pos);
            while (pos < t.Count && LogicalOperator.And.Equals(t[pos])) { pos++; v = Term(t, ref pos) & v; }
            return v;
        }

        static bool Term(List<object> t, ref int pos)
        {
            if (pos >= t.Count) throw new ArgumentException("Lookup criteria end too early.");
            object x = t[pos++];
            if ("(".Equals(x))
            {
                bool v = Or(t, ref pos);
                if (pos >= t.Count || !")".Equals(t[pos])) throw new ArgumentException("Lookup criteria parentheses do not match.");
                pos++;
                return v;
            }
            if (x is bool) return (bool)x;
            throw new ArgumentException("Lookup criteria are not well formed.");
        }
    }

    /// <summary>The result of a contact lookup.</summary>
    public class ContactLookup
    {
        readonly ActFramework fw;
        readonly List<Guid> ids;

        internal ContactLookup(ActFramework fw, List<Guid> ids)
        {
            this.fw = fw;
            this.ids = ids;
        }

        public int Count { get { return ids.Count; } }

        public ContactList GetContacts(SortCriteria[] sortCriteria)
        {
            return fw.Contacts.GetContactsByID(sortCriteria, ids.ToArray());
        }
    }
}
