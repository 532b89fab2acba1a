/*
 * Signals a bad contact ID, with a fixed message looked up by resource key.
 */
using MelneBex.PELTERIA.Shared;
using Resources = MelneBex.PELTERIA.Shared.Resources;
using System;

namespace MelneBex.PELTERIA.DBSyncLog
{
    public class InvalidContactIDException : ApplicationException
    {
        /// <summary>
        /// Takes no arguments, so every instance carries the same looked-up text.
        /// </summary>
        public InvalidContactIDException() : base(Resources.ResourceMgr.getResourceString("dbexceptions.invalid.contactid"))
        { }
    }
}
