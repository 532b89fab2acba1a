/*
 * A wizard step identified by an id and a name, linked to its neighbours by previous and next ids.
 * The value -1 marks no neighbour, which makes a state first or last.
 */
namespace MelneBex.PELTERIA.Controllers
{
	public class State
	{
        private string m_name                    = null;
        private int    m_stateId                 = -1;
        private int    m_nextStateId             = -1;
        private int    m_previousStateId         = -1;

        /// <summary>
        /// The constructor takes the previous id before the next id, the reverse of the field
        /// order.
        /// </summary>
        public State (int stateId, string name, int previousStateId, int nextStateId )
        {
            m_stateId                            = stateId;
            m_name                               = name;
            m_nextStateId                        = nextStateId;
            m_previousStateId                    = previousStateId;
        }

        public int ID 
        {
            get { return m_stateId; }
        }

        public string    Name 
        {
            get { return m_name; }
        }
        
        public int NextStateId 
        {
            set { m_nextStateId=value; }
            get { return m_nextStateId; }
        }
        
        public int PreviousStateId 
        {
            set { m_previousStateId=value; }
            get { return m_previousStateId; }
        }

        /// <summary>
        /// True only when the previous id is -1. Navigator.GetFirstState uses it to pick the
        /// starting state.
        /// </summary>
        public bool IsFirst 
        {
            get 
            { 
                if (m_previousStateId==-1) return true; 
                else return false;
            }
        }

        /// <summary>
        /// True only when the next id is -1. For example, a state built with next id -1 reports
        /// IsLast as true.
        /// </summary>
        public bool IsLast 
        {
            get 
            {
                if (m_nextStateId==-1) return true; 
                else return false;
            }
        }
	}
}
