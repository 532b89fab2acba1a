using MelneBex.PELTERIA.Shared;
using System;

namespace MelneBex.PELTERIA.DBSyncLog
{
    public class InvalidContactIDException : ApplicationException
    {
        public InvalidContactIDException() : base(Resources.ResourceMgr.getResourceString("dbexceptions.invalid.contactid"))
        { }
    }
}
