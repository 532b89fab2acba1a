namespace MelneBex.PELTERIA.CommunicationManager{
    /// <summary>
    /// Thrown when a login is trying and the user's subscription status is EXPIRED
    /// </summary>
    public class SubscriptionExpiredException : PELTERIACommunicationException {
        /// <summary>
        /// Both fields stay empty strings when the message-only constructor is used.
        /// </summary>
        public string UserName = "";
        public string BuyUrl = "";
        public SubscriptionExpiredException(string msg) : base(msg) { }
        /// <summary>
        /// Arguments are stored as given, null included.
        /// </summary>
        public SubscriptionExpiredException(string msg, string userName, string buyUrl) : base(msg) { 
            UserName = userName;
            BuyUrl = buyUrl;
        }
    }
}
