// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System.ComponentModel;

namespace Act.Framework
{
    /// <summary>Sort records by a field (a field descriptor) in a direction.</summary>
    public class SortCriteria
    {
        public SortCriteria(PropertyDescriptor field, ListSortDirection direction)
        {
            Field = field;
            Direction = direction;
        }

        public PropertyDescriptor Field { get; private set; }
        public ListSortDirection Direction { get; private set; }
    }
}
