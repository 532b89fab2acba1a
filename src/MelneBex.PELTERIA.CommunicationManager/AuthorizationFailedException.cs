/*
 * Message-only exception type that derives from PELTERIACommunicationException and adds nothing
 * else.
 */
namespace MelneBex.PELTERIA.CommunicationManager{
    public class AuthorizationFailedException: PELTERIACommunicationException {
        public AuthorizationFailedException(string msg):base(msg){
        }
    }
}
