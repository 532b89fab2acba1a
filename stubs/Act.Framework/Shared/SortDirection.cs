// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
namespace Act.Shared
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
