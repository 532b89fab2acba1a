// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
// Filtering of records by IFilterCriteria and sorting by SortCriteria.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;

namespace Act.Framework.StandIn
{
    internal static class Filters
    {
        static readonly Regex and = new Regex(@"\s+AND\s+", RegexOptions.IgnoreCase);
        static readonly Regex term = new Regex(@"^\s*([\w\.]+)\s*(<=|>=|<>|!=|=|<|>)\s*(.*?)\s*$");

        internal static bool Matches(MutableEntity e, IFilterCriteria[] criteria)
        {
            if (criteria == null) return true;
            foreach (IFilterCriteria c in criteria)
            {
                if (c == null) continue;
                var f = c as FieldFilterCriteria;
                if (f != null ? !f.IsMatch(f.Field.GetValue(e)) : !ClauseMatches(e, c.GetClause()))
                    return false;
            }
            return true;
        }

        static bool ClauseMatches(MutableEntity e, string clause)
        {
            if (string.IsNullOrWhiteSpace(clause)) return true;
            foreach (string part in and.Split(clause.Trim()))
            {
                Match m = term.Match(part);
                if (!m.Success)
                    throw new NotSupportedException("Filter clause not understood: " + clause);
                ColumnDef c = e.Column(m.Groups[1].Value, true);
                string literal = m.Groups[3].Value;
                if (literal.Length >= 2 && literal[0] == '\'' && literal[literal.Length - 1] == '\'')
                    literal = literal.Substring(1, literal.Length - 2).Replace("''", "'");
                OperatorEnum op;
                switch (m.Groups[2].Value)
                {
                    case "=": op = OperatorEnum.Equals; break;
                    case "<>": case "!=": op = OperatorEnum.NotEquals; break;
                    case "<": op = OperatorEnum.LessThan; break;
                    case "<=": op = OperatorEnum.LessThanOrEqual; break;
                    case ">": op = OperatorEnum.GreaterThan; break;
                    default: op = OperatorEnum.GreaterThanOrEqual; break;
                }
                if (!Values.Match(e.GetFieldValue(c), op, literal))
                    return false;
            }
            return true;
        }

        internal static List<T> Sort<T>(IEnumerable<T> items, IList<SortCriteria> sort)
        {
            List<T> list = items.ToList();
            if (sort == null) return list;
            IOrderedEnumerable<T> ordered = null;
            foreach (SortCriteria sc in sort.Where(x => x != null && x.Field != null))
            {
                var comparer = Comparer<object>.Create(Values.Compare);
                Func<T, object> key = x => sc.Field.GetValue(x);
                bool desc = sc.Direction == System.ComponentModel.ListSortDirection.Descending;
                if (ordered == null) ordered = desc ? list.OrderByDescending(key, comparer) : list.OrderBy(key, comparer);
                else ordered = desc ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer);
            }
            return ordered == null ? list : ordered.ToList();
        }
    }
}
