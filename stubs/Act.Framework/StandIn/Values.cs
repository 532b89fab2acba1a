// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
// Value conversion, comparison and the operators of lookups and filters.
using System;
using System.Collections;
using System.Globalization;
using Act.Framework.Lookups;

namespace Act.Framework.StandIn
{
    internal static class Values
    {
        internal static object ConvertTo(object v, Type t)
        {
            if (v == null) return null;
            if (t.IsInstanceOfType(v)) return v;
            string s = v as string;
            if (t == typeof(string)) return v.ToString();
            if (t == typeof(Guid)) return s != null ? Guid.Parse(s) : (Guid)v;
            if (t == typeof(bool))
            {
                if (s == null) return Convert.ToDecimal(v, CultureInfo.InvariantCulture) != 0;
                switch (s.Trim().ToLowerInvariant())
                {
                    case "1": case "true": case "yes": case "checked": return true;
                    case "0": case "false": case "no": case "unchecked": case "": return false;
                }
                throw new FormatException("Not a yes/no value: " + s);
            }
            if (t == typeof(DateTime))
            {
                if (s == null) return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
                DateTime d;
                if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out d)) return d;
                return DateTime.Parse(s, CultureInfo.CurrentCulture);
            }
            if (t == typeof(int) || t == typeof(decimal))
            {
                decimal d;
                if (s == null) d = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                else if (!decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                    d = decimal.Parse(s, NumberStyles.Any, CultureInfo.CurrentCulture);
                return t == typeof(int) ? (object)(int)decimal.Round(d) : d;
            }
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        /// <summary>Orders two values (null first); the second is converted to the first one's type when it can be.</summary>
        internal static int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is string || b is string)
            {
                if (!(a is string))
                {
                    object bb = TryConvert(b, a.GetType());
                    if (bb != null) return ((IComparable)a).CompareTo(bb);
                }
                return string.Compare(Text(a), Text(b), StringComparison.CurrentCultureIgnoreCase);
            }
            if (IsNumber(a) && IsNumber(b))
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            if (a.GetType() != b.GetType())
            {
                object bb = TryConvert(b, a.GetType());
                if (bb != null) b = bb;
            }
            if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
            return string.Compare(Text(a), Text(b), StringComparison.CurrentCultureIgnoreCase);
        }

        static object TryConvert(object v, Type t)
        {
            try { return IsComparable(t) ? ConvertTo(v, t) : null; }
            catch (Exception) { return null; }
        }

        static bool IsComparable(Type t) { return typeof(IComparable).IsAssignableFrom(t); }

        static bool IsNumber(object v)
        {
            return v is int || v is long || v is decimal || v is double || v is float || v is short;
        }

        static string Text(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("s", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        static bool IsEmpty(object v) { return v == null || (v is string && ((string)v).Length == 0); }

        /// <summary>Does a field value meet "operator value"? A list-valued field (ids) meets it when one of its items does.</summary>
        internal static bool Match(object field, OperatorEnum op, object value)
        {
            if (value is ValueEnum) value = (ValueEnum)value == ValueEnum.Checked;
            if (field is IEnumerable && !(field is string))
            {
                bool any = false;
                foreach (object item in (IEnumerable)field)
                    if (Match(item, op == OperatorEnum.NotEquals ? OperatorEnum.Equals : op, value)) { any = true; break; }
                return op == OperatorEnum.NotEquals ? !any : any;
            }
            switch (op)
            {
                case OperatorEnum.IsEmpty: return IsEmpty(field);
                case OperatorEnum.IsNotEmpty: return !IsEmpty(field);
                case OperatorEnum.In:
                    if (value is IEnumerable && !(value is string))
                    {
                        foreach (object item in (IEnumerable)value)
                            if (Compare(field, item) == 0) return true;
                        return false;
                    }
                    return Compare(field, value) == 0;
                case OperatorEnum.Contains:
                    return Text(field ?? "").IndexOf(Text(value ?? ""), StringComparison.CurrentCultureIgnoreCase) >= 0;
                case OperatorEnum.StartsWith:
                    return Text(field ?? "").StartsWith(Text(value ?? ""), StringComparison.CurrentCultureIgnoreCase);
            }
            if (IsEmpty(field) && IsEmpty(value)) return op == OperatorEnum.Equals || op == OperatorEnum.LessThanOrEqual || op == OperatorEnum.GreaterThanOrEqual;
            if (IsEmpty(field) || IsEmpty(value)) return op == OperatorEnum.NotEquals;
            int c = Compare(field, value);
            switch (op)
            {
                case OperatorEnum.Equals: return c == 0;
                case OperatorEnum.NotEquals: return c != 0;
                case OperatorEnum.LessThan: return c < 0;
                case OperatorEnum.LessThanOrEqual: return c <= 0;
                case OperatorEnum.GreaterThan: return c > 0;
                case OperatorEnum.GreaterThanOrEqual: return c >= 0;
            }
            throw new NotSupportedException("Operator " + op);
        }
    }
}
