/*
 * Plain data holders: an account status reply with the account's type, name, status, Plus tier,
 * subscription, several flags and the HTTP status of the call, plus an acknowledgement holder with
 * a list of contacts. Every property reads or writes its backing field with no checks. The only
 * behaviour is in the defaults and in the contacts getter.
 */
using System.Net;
using MelneBex.PELTERIA.Shared;

    public class DTOAccountStatusResponse
    {
        /// <summary>
        /// Until a setter runs, a new response reports a free account with the CRMOnlyAccount name,
        /// terminated status, the initial Plus type, a free subscription and every flag false.
        /// </summary>
        private AccountType m_pelteriaAccountType = AccountType.AccountFree;
        private AccountTypeName m_pelteriaAccountTypeName = AccountTypeName.CRMOnlyAccount;
        private AccountTypeStatus m_pelteriaAccountTypeStatus = AccountTypeStatus.TerminatedActiveActivity;
        /// <summary>
        /// This is a public field rather than a property and has no initializer, so it holds the
        /// enum's zero value until it is assigned.
        /// </summary>
        public HttpStatusCode ResponseStatus;
        private bool m_pelteriaSecurityPurchased = false;
        private bool m_isAccountExist = false;
        private PELTERIAPlusType m_pelteriaPlusType = PELTERIAPlusType.PELTERIAInitialType;
        private bool m_isMobileDisabled = false;
        private bool m_isApiKey = false;
        private SubscriptionType m_subscriptionType = SubscriptionType.FreeSubscriptionType;

        public DTOAccountStatusResponse()
        {
        }
        public AccountType PELTERIAAccountType
        {
            get { return m_pelteriaAccountType; }
            set { m_pelteriaAccountType = value; }
        }
        public AccountTypeName PELTERIAAccountTypeName
        {
            get { return m_pelteriaAccountTypeName; }
            set { m_pelteriaAccountTypeName = value; }
        }
        public AccountTypeStatus PELTERIAAccountTypeStatus
        {
            get { return m_pelteriaAccountTypeStatus; }
            set { m_pelteriaAccountTypeStatus = value; }
        }
        public bool SecurityPurchased
        {
            get { return m_pelteriaSecurityPurchased; }
            set { m_pelteriaSecurityPurchased = value; }
        }

        public bool IsAccountExistOnServer
        {
            get { return m_isAccountExist; }
            set { m_isAccountExist = value; }
        }

        public PELTERIAPlusType PELTERIAPlusType
        {
            get { return m_pelteriaPlusType; }
            set { m_pelteriaPlusType = value; }
        }

        public bool IsMobileDisabled
        {
            get { return m_isMobileDisabled; }
            set { m_isMobileDisabled = value; }
        }

        public bool IsApiKey
        {
            get { return m_isApiKey; }
            set { m_isApiKey = value; }
        }

        public SubscriptionType SubscriptionType
        {
            get { return m_subscriptionType; }
            set { m_subscriptionType = value; }
        }

    }


/// <summary> Data structure used for PELTERIA Acknowledgement </summary>
public class PELTERIAAcknowledgeDataHolder
{
    private PELTERIAAcknowledgeContact[] m_contacts;
    public PELTERIAAcknowledgeDataHolder()
    {
    }

    public PELTERIAAcknowledgeContact[] contacts
    {
        get
        {
            // A null array, whether it was never set or was set to null, is replaced on read by an
            // empty one and kept. Callers can therefore loop over contacts without a null check. A
            // non-null array, even an empty one, is returned as is.
            if (m_contacts == null)
                m_contacts = new PELTERIAAcknowledgeContact[0];
            return m_contacts;
        }
        set
        {
            m_contacts = value;
        }
    }
}


public class PELTERIAAcknowledgeContact
{
    private string m_id;
    /// <summary>
    /// This is nullable, so a contact can carry only an id and leave bbid null.
    /// </summary>
    private int? m_bbid;

    public PELTERIAAcknowledgeContact()
    {
    }

    public string id
    {
        get { return m_id; }
        set { m_id = value; }
    }

    public int? bbid
    {
        get { return m_bbid; }
        set { m_bbid = value; }

    }
}
