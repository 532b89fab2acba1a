// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Act.Framework;
using Act.Framework.StandIn;

namespace Act.Shared.Collections
{
    /// <summary>The list the SDK returns records in: indexable, bindable and sortable by field descriptors.</summary>
    public class EntityBindingList<T> : BindingList<T>
    {
        public EntityBindingList() { }

        internal EntityBindingList(IEnumerable<T> items) : base(items.ToList()) { }

        /// <summary>Sorts by the first criteria, then the next ones (stable).</summary>
        public void Sort(SortCriteria[] sortCriteria)
        {
            if (sortCriteria == null || sortCriteria.Length == 0) return;
            List<T> sorted = Filters.Sort(Items, sortCriteria);
            for (int i = 0; i < sorted.Count; i++)
                Items[i] = sorted[i];
            ResetBindings();
        }

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            ApplySortCore(property, direction);
        }

        protected override bool SupportsSortingCore { get { return true; } }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            Sort(new[] { new SortCriteria(prop, direction) });
        }
    }
}
