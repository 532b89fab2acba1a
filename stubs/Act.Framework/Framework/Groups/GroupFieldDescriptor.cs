// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Groups
{
    /// <summary>A field of the group table (TBL_GROUP).</summary>
    public class GroupFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal GroupFieldDescriptor(ColumnDef def) : base(def) { }
    }
}
