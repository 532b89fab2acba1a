/*
 * Describes a synchronization error as a serializable record and gathers each record made through
 * the factory into one static list. SyncError is plain state: its strings start empty and its
 * status, severity and category start at the zero value of their enums. CreateSyncError builds a
 * blank record, appends it to SyncErrorList and returns that same instance, so fields the caller
 * sets afterwards show up in the list.
 */
namespace MelneBex.PELTERIA.Shared
{
    using System;
    using System.Collections;

    #region SyncError Class

    [ Serializable() ]
    public class SyncError
    {
        #region Private Members

        /// <summary>
        /// Initialised to empty so unset properties read as "" rather than null.
        /// </summary>
        private string m_errorMessage = "";
        private string m_errorDescription = "";
        private string m_className = "";
        private string m_methodName = "";
        private string m_databaseName = "";
        private string m_dbUserName = "";
        
        private SyncingStatus m_syncStatus;
        private SyncErrorSeverity m_severity;
        private SyncErrorCategory m_category;

        /// <summary>
        /// Serializing a record serializes whatever these hold, so their contents must be
        /// serializable types too.
        /// </summary>
        public object data1;
        public object data2;

        #endregion

        #region Constructor

        public SyncError()
        {
        }

        #endregion
 
        #region Properties

        public SyncingStatus SyncStatus
        {
            get { return m_syncStatus; } 
            set { m_syncStatus = value; }
        }

        public SyncErrorSeverity Severity
        {
            get { return m_severity; } 
            set { m_severity = value; }
        }

        public SyncErrorCategory Category
        {
            get { return m_category; } 
            set { m_category = value; }
        }
        
        public string ErrorMessage
        {
            get { return m_errorMessage; } 
            set { m_errorMessage = value; }
        }

        public string ErrorDescription
        {
            get { return m_errorDescription; } 
            set { m_errorDescription = value; }
        }

        public string ClassName
        {
            get { return m_className; } 
            set { m_className = value; }
        }

        public string MethodName
        {
            get { return m_methodName; } 
            set { m_methodName = value; }
        }

        public string DatabaseName
        {
            get { return m_databaseName; } 
            set { m_databaseName = value; }
        }

        public string DBUserName
        {
            get { return m_dbUserName; } 
            set { m_dbUserName = value; }
        }

        #endregion
    }
    #endregion

    #region SyncErrorFactory Class
    public sealed class SyncErrorFactory
    {
        #region Private Members
        private static ArrayList m_syncErrorList;
        #endregion 

        #region Constructor
        private SyncErrorFactory()
        {
        }
        #endregion 

        #region Factory Methods
        
        /// <summary>
        /// Each call adds a new entry; two calls leave two records in the list even if neither is
        /// filled in.
        /// </summary>
        public static SyncError CreateSyncError()
        {
            SyncError syncError = new SyncError();

            SyncErrorList.Add( syncError );

            return syncError;
        }

        #endregion 

        #region Properties
        
        public static ArrayList SyncErrorList
        {
            get
            {
                // Created lazily; setting the property to null and then reading or creating again
                // yields a fresh empty list, e.g. null then CreateSyncError gives a count of 1.
                if ( m_syncErrorList == null )
                    m_syncErrorList = new ArrayList();

                return m_syncErrorList;
            }
            set { m_syncErrorList = value; }
        }

        #endregion

    }
    #endregion
}
