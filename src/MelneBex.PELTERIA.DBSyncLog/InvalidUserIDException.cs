/*
 * Signals a bad user ID, with a fixed message looked up by resource key.
 */
using MelneBex.PELTERIA.Shared;
using Resources = MelneBex.PELTERIA.Shared.Resources;
using System;

namespace MelneBex.PELTERIA.DBSyncLog
{
    public class InvalidUserIDException : ApplicationException
    {
        /// <summary>
        /// Takes no arguments, so the resource lookup alone supplies the message.
        /// </summary>
        public InvalidUserIDException() : base(Resources.ResourceMgr.getResourceString("dbexceptions.invalid.userid"))
        { }
    }
}
