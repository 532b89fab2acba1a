// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using Act.Framework.MutableEntities;

namespace Act.Framework.Lookups
{
    public enum LogicalOperator
    {
        None, And, Or
    }

    public enum OperatorEnum
    {
        Equals, NotEquals, Contains, StartsWith, LessThan, LessThanOrEqual, GreaterThan, GreaterThanOrEqual, IsEmpty, IsNotEmpty, In
    }

    /// <summary>Values of yes/no fields in lookups.</summary>
    public enum ValueEnum
    {
        Checked, Unchecked
    }

    /// <summary>A field a lookup looks at.</summary>
    public class CriteriaColumn
    {
        internal CriteriaColumn(MutableEntityFieldDescriptor field) { Field = field; }

        public MutableEntityFieldDescriptor Field { get; private set; }
    }

    /// <summary>One line of a lookup: [and/or] ((( field operator value ))). Parentheses open before and close after the line;
    /// AND binds before OR.</summary>
    public class Criteria
    {
        public Criteria(LogicalOperator logicalOperator, int openParentheses, int closeParentheses, CriteriaColumn column, OperatorEnum op, object value)
        {
            LogicalOperator = logicalOperator;
            OpenParentheses = openParentheses;
            CloseParentheses = closeParentheses;
            Column = column;
            Operator = op;
            Value = value;
        }

        public LogicalOperator LogicalOperator { get; private set; }
        public int OpenParentheses { get; private set; }
        public int CloseParentheses { get; private set; }
        public CriteriaColumn Column { get; private set; }
        public OperatorEnum Operator { get; private set; }
        public object Value { get; private set; }
    }
}
