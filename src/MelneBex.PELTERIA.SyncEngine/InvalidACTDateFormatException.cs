/*
 * Exception that carries only a message, derived from ApplicationException, adding no data.
 */
using System;

namespace MelneBex.PELTERIA.SyncEngine
{
    public class InvalidACTDateFormatException : ApplicationException
    {
        public InvalidACTDateFormatException(string msg) : base(msg) { }
    }
}
