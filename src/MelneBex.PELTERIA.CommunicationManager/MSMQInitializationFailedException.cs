using System;


namespace MelneBex.PELTERIA.CommunicationManager{
    /// <summary>
    /// Exception thrown when MSMQ Communication Manager was unable to initialize
    /// </summary>
    public class MSMQInitializationFailedException : PELTERIACommunicationException {
        /// <summary>
        /// Stores only the message; no inner exception is passed to the base.
        /// </summary>
        public MSMQInitializationFailedException(string msg) : base(msg) { }
    }
}
