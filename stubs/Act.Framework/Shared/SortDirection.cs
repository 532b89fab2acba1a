// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in 005_dataset.
namespace Act.Shared
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
