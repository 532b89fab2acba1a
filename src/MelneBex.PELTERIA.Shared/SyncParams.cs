using System;
using System.Collections;

namespace MelneBex.PELTERIA.Shared
{
    /// <summary>
    /// Which databases and which PELTERIA users an action of the MUP applies to;
    /// travels in the body of the IPC message to the sync engine.
    /// </summary>
    [Serializable]
    public class SyncParams
    {
        /// <summary>
        /// Both lists start null; a receiver has to handle null as well as empty.
        /// </summary>
        private ArrayList m_databaseNamesList = null;
        private ArrayList m_pelteriaUserNamesList = null;

        public SyncParams()
        {
        }

        /// <summary>
        /// Elements must be serializable too, because the whole object is serialized into the
        /// message.
        /// </summary>
        public ArrayList DatabaseNamesList
        {
            get { return m_databaseNamesList; }
            set { m_databaseNamesList = value; }
        }

        public ArrayList PELTERIAUserNamesList
        {
            get { return m_pelteriaUserNamesList; }
            set { m_pelteriaUserNamesList = value; }
        }
    }
}
