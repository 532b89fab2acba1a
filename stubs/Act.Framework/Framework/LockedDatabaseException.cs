// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using Act.Framework.Semaphore;

namespace Act.Framework
{
    /// <summary>LogOn found the database locked by another user (ActDatabase.LockDatabase).</summary>
    public class LockedDatabaseException : Exception
    {
        public LockedDatabaseException(string message, LockInformation lockInformation) : base(message)
        {
            LockInformation = lockInformation;
        }

        public LockInformation LockInformation { get; private set; }
    }

    /// <summary>A lock of the database is waiting for the users logged on to leave.</summary>
    public class PendingLockDatabaseException : Exception
    {
        public PendingLockDatabaseException(string message, LockInformation lockInformation) : base(message)
        {
            LockInformation = lockInformation;
        }

        public LockInformation LockInformation { get; private set; }
    }
}
