/*
 * Signals a bad database name, with a fixed message looked up by resource key.
 */
using MelneBex.PELTERIA.Shared;
using Resources = MelneBex.PELTERIA.Shared.Resources;
using System;

namespace MelneBex.PELTERIA.DBSyncLog
{
    public class InvalidDBNameException : ApplicationException
    {
        /// <summary>
        /// The lookup runs during construction, before the base exception receives its message.
        /// </summary>
        public InvalidDBNameException() : base(Resources.ResourceMgr.getResourceString("dbexceptions.invalid.dbname"))
        { }
    }
}
