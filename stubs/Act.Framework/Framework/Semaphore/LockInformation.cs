// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
namespace Act.Framework.Semaphore
{
    /// <summary>Who locked a database, from which host, and why.</summary>
    public class LockInformation
    {
        public LockInformation(string host, string userName, string lockReason)
        {
            Host = host;
            UserName = userName;
            LockReason = lockReason;
        }

        public string Host { get; private set; }
        public string UserName { get; private set; }
        public string LockReason { get; private set; }
    }
}
