/*
 * Signals a bad activity ID, with a fixed message looked up by resource key.
 */
using MelneBex.PELTERIA.Shared;
using Resources = MelneBex.PELTERIA.Shared.Resources;
using System;

namespace MelneBex.PELTERIA.DBSyncLog
{
    public class InvalidActivityIDException : ApplicationException
    {
        /// <summary>
        /// The key is resolved each time an instance is built, so no message can be passed in.
        /// </summary>
        public InvalidActivityIDException() : base(Resources.ResourceMgr.getResourceString("dbexceptions.invalid.activityid"))
        { }
    }
}
