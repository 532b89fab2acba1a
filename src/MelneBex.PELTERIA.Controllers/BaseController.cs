/*
 * Holds a data object and a current state, and hands each state move to the Navigator given at
 * construction. Saving data or raising the update event sets the dirty flag, and nothing here
 * clears it.
 */
namespace MelneBex.PELTERIA.Controllers
{
    public abstract class BaseController
    {

        public event DelegateControllerDataUpdated ControllerDataUpdated;

        private State m_state = null;
        private object m_data = null;
        private Navigator m_navigator;
        private bool m_isDataDirty = false;

        protected BaseController(object data, Navigator navigator)
        {
            m_data = data;
            m_navigator = navigator;
        }

        protected Navigator Navigator
        {
            get { return m_navigator; }
        }
        public State CurrentState
        {
            get
            {
                // On first read this takes the navigator's first state. Later reads return
                // whatever the last move stored.
                if (m_state == null) m_state = m_navigator.GetFirstState();
                return m_state;
            }
        }

        public object Data
        {
            get { return m_data; }
        }

        public bool IsDataDirty
        {
            get { return m_isDataDirty; }
        }

        public void SaveData(object Data)
        {
            m_data = Data;
            m_isDataDirty = true;
        }

        public void GotoNextState()
        {
            // Passes the stored field rather than CurrentState, so it sends null if CurrentState
            // was never read.
            m_state = m_navigator.GetNextState(m_state);
        }
        public void GotoPreviousState()
        {
            m_state = m_navigator.GetPrevoiusState(m_state);
        }

        public void GotoState(string stateName)
        {
            m_state = m_navigator.GetStateByName(stateName);
        }

        public void GotoState(int stateId)
        {
            m_state = m_navigator.GetStateById(stateId);
        }

        public void OnControllerDataUpdated(ControllerDataUpdatedArgs e)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // handler list, even if a subscriber detaches in between.
            DelegateControllerDataUpdated handler = ControllerDataUpdated;
            if (handler != null) handler.Invoke(this, e);
            // Set after the handlers run, whether or not any were attached.
            m_isDataDirty = true;
        }
    }
}
