// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
namespace Act.Framework
{
    /// <summary>A filter on records. The stand-in evaluates its own criteria directly and any other one from its
    /// clause: "COLUMN op value" terms joined by AND (op: = &lt;&gt; != &lt; &lt;= &gt; &gt;=); a null clause filters nothing.</summary>
    public interface IFilterCriteria
    {
        string GetClause();
    }
}
