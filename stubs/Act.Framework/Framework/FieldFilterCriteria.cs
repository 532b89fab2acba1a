// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Globalization;
using System.Linq;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework
{
    /// <summary>A filter on one field of the records.</summary>
    public abstract class FieldFilterCriteria : IFilterCriteria
    {
        protected FieldFilterCriteria(MutableEntityFieldDescriptor field)
        {
            if (field == null) throw new ArgumentNullException("field");
            Field = field;
        }

        public MutableEntityFieldDescriptor Field { get; private set; }

        public abstract string GetClause();

        internal abstract bool IsMatch(object fieldValue);
    }

    /// <summary>Records whose field value is one of the values (compared as text, ignoring case).</summary>
    public class InFilterCriteria : FieldFilterCriteria
    {
        readonly string[] values;

        public InFilterCriteria(MutableEntityFieldDescriptor field, string[] values) : base(field)
        {
            this.values = values ?? new string[0];
        }

        public override string GetClause()
        {
            return Field.ColumnName + " IN (" + string.Join(", ", values.Select(v => "'" + v + "'")) + ")";
        }

        internal override bool IsMatch(object fieldValue)
        {
            return Values.Match(fieldValue, OperatorEnum.In, values);
        }
    }

    /// <summary>Records whose date field lies between two dates (both included).</summary>
    public class DateFilterCriteria : FieldFilterCriteria
    {
        readonly DateTime from, to;

        public DateFilterCriteria(MutableEntityFieldDescriptor field, DateTime from, DateTime to) : base(field)
        {
            this.from = from;
            this.to = to;
        }

        public override string GetClause()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} BETWEEN '{1:s}' AND '{2:s}'", Field.ColumnName, from, to);
        }

        internal override bool IsMatch(object fieldValue)
        {
            if (!(fieldValue is DateTime)) return false;
            DateTime d = (DateTime)fieldValue;
            return d >= from && d <= to;
        }
    }
}
