/*
 * Holds an acknowledgement payload shaped like the JSON sample below: an array of contacts, each
 * with a string id and an integer bbid that may be null. The holder's contacts getter swaps a null
 * array for an empty one, so callers can always loop over it.
 */
using System;

namespace MelneBex.PELTERIA.SyncEngine
{
    /******************
    {
        "contacts":
        [
            {"id": "619e4704-2def-7355-98f1-08d98e6a2f52", "bbid" : null},
            {"id": "619e4704-2def-7355-98f1-08d98e6a2f53", "bbid" : 123456}
        ]
    }
    *******************/
    public class PELTERIAAcknowledgeDataHolder
    {
        /// <summary>
        /// Stays null until the first get or an explicit set.
        /// </summary>
        private PELTERIAAcknowledgeContact[] m_contacts;
        //---------------------------------------------------------------------------------
        public PELTERIAAcknowledgeDataHolder()
        {
        }
        //---------------------------------------------------------------------------------
        public PELTERIAAcknowledgeContact[] contacts
        {
            get
            {
                // The empty array is stored, so later gets return that same instance rather than a
                // new one each time.
                if (m_contacts == null)
                    m_contacts = new PELTERIAAcknowledgeContact[] { };
                return m_contacts;
            }
            // Assigning null is allowed; the next get turns it back into an empty array.
            set { m_contacts = value; }
        }
    }
    //---------------------------------------------------------------------------------
    //---------------------------------------------------------------------------------
    public class PELTERIAAcknowledgeContact
    {
        /// <summary>
        /// Nullable so a JSON null, as in the first sample contact, stays distinct from zero.
        /// </summary>
        private Nullable<int> m_bbid;
        private string m_id;
        //---------------------------------------------------------------------------------
        public PELTERIAAcknowledgeContact()
        {
        }
        //---------------------------------------------------------------------------------
        public string id
        {
            get { return m_id; }
            set { m_id = value; }
        }
        //---------------------------------------------------------------------------------
        public Nullable<int> bbid
        {
            get { return m_bbid; }
            set { m_bbid = value; }
        }
        //---------------------------------------------------------------------------------
    }
}
