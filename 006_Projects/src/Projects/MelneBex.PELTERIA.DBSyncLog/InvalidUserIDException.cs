using MelneBex.PELTERIA.Shared;
using System;

namespace MelneBex.PELTERIA.DBSyncLog
{
    public class InvalidUserIDException : ApplicationException
    {
        public InvalidUserIDException() : base(Resources.ResourceMgr.getResourceString("dbexceptions.invalid.userid"))
        { }
    }
}
