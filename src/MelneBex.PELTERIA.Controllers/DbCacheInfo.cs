/*
 * Holds a database name together with an ActionType that labels a cache or login step, such as
 * retrieving groups or a failed login.
 */
namespace MelneBex.PELTERIA.Controllers
{
    public enum ActionType : int {LoggingOn, RetrieveGroups, RetrieveNoteHistories, RetrieveUsers,
                                  LoginFailed, CustomFieldCreationFailed, RetrieveActivities, RetrieveOpportunities, UNKNOWN};

    public class DbCacheInfo
    {
        public string DatabaseName;
        public ActionType ActionType;

        public DbCacheInfo()
        {
        }
    }
}
