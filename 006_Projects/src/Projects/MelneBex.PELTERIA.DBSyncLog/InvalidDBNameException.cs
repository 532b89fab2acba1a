using MelneBex.PELTERIA.Shared;
using System;

namespace MelneBex.PELTERIA.DBSyncLog
{
    public class InvalidDBNameException : ApplicationException
    {
        public InvalidDBNameException() : base(Resources.ResourceMgr.getResourceString("dbexceptions.invalid.dbname"))
        { }
    }
}
