namespace MelneBex.PELTERIA.Controllers
{
    public enum ActionType : int {LoggingOn, RetrieveGroups, RetrieveNoteHistories, RetrieveUsers,
                                  LoginFailed, CustomFieldCreationFailed, RetrieveActivities, RetrieveOpportunities,
                                  // the names the login form uses
                                  START = LoggingOn, GROUPS = RetrieveGroups, NOTES = RetrieveNoteHistories, USERS = RetrieveUsers,
                                  ERROR = LoginFailed, OPPORTUNITIES = RetrieveOpportunities, UNKNOWN = -1};

    public class DbCacheInfo
    {
        public string DatabaseName;
        public ActionType ActionType;

        public DbCacheInfo()
        {
        }
    }
}
