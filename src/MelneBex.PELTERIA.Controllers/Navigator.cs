/*
 * Defines the state ids of the three wizards and a Navigator that stores States by name.
 * Navigation follows each state's next and previous ids, which GetStateById resolves with a linear
 * scan. A state with previous id -1 counts as the first state.
 */
using System;
using System.Collections;
namespace MelneBex.PELTERIA.Controllers
{

	public enum DBWizardState : int {Welcome, AddDatabase, DatabaseSummary, ChangeDBAdminLogin};
	public enum MultipleUsersWizardState : int {Welcome, AddDatabase, AddUsers, SyncProfiles};
    public enum UserWizardState     : int {AddDatabase, DBAccount, PELTERIAAccount, SelectContactsToSync,
                                            SelectActivitiesToSync, SelectNHToSync, FieldMapping,
                                            SelectOpportunitiesToSync, OpportunityFieldMapping};

	/// <summary>
	/// GraphNavigator dicates the behavior ot the Wizard.
	/// </summary>
    public class Navigator
    {
        /// <summary>
        /// States table contains state names
        /// </summary>
        private Hashtable m_statesTable = new Hashtable();
        
        public Navigator()
        {
        }

        /// <summary>
        /// Adding a state for the navigation to 
        /// </summary>
        /// <param name="state"></param>
        public void AddState(State state) 
        {
            // Hashtable.Add throws on a duplicate or null name, so each state name can be
            // registered only once.
            m_statesTable.Add(state.Name, state);       
        }
        public State GetNextState(State currentState) 
        {
            // For a last state the next id is -1, so this returns null unless some state has the
            // id -1. The same holds for GetPrevoiusState on the first state.
            return GetStateById(currentState.NextStateId);
        }
        public State  GetPrevoiusState(State  currentState) 
        {
            return GetStateById(currentState.PreviousStateId);
        }
        public State GetStateByName (string stateName) 
        {
            object obj = m_statesTable[stateName];
            if (obj!=null) return (State)obj;
            return null;
        }
        /// <summary>
        /// Scans in hashtable order, which is unspecified. If two states share an id, which one is
        /// returned is not defined.
        /// </summary>
        public State GetStateById (int stateId) 
        {
            IDictionaryEnumerator enumerator = m_statesTable.GetEnumerator();
            State state = null; 
            while (enumerator.MoveNext()) 
            {
                state = (State)enumerator.Value;
                if (state.ID == stateId) return state;
            }
            return null;
        }
        /// <summary>
        /// Returns a state whose previous id is -1. If none exists but the table is not empty, it
        /// returns the last state enumerated. It throws only when no states have been added.
        /// </summary>
        public State GetFirstState() 
        {
            IDictionaryEnumerator enumerator = m_statesTable.GetEnumerator();
            State state = null; 
            while (enumerator.MoveNext()) 
            {
                state = (State)enumerator.Value;
                if (state.IsFirst) return state;
            }
            if (state==null) throw new ApplicationException(" Initial state not defined in graph navigator!");
            return state;
        }
    }
}
