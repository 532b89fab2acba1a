/*
 * Message-only exception type that derives from PELTERIACommunicationException and adds no data.
 */
namespace MelneBex.PELTERIA.CommunicationManager{
    public class ForbiddenException: PELTERIACommunicationException{
        public ForbiddenException(string msg):base(msg){
        }
    }
}
