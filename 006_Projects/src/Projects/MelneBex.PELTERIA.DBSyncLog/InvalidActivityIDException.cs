using MelneBex.PELTERIA.Shared;
using System;

namespace MelneBex.PELTERIA.DBSyncLog
{
    public class InvalidActivityIDException : ApplicationException
    {
        public InvalidActivityIDException() : base(Resources.ResourceMgr.getResourceString("dbexceptions.invalid.activityid"))
        { }
    }
}
