/*
 * Holds, as one object, the two sync modes, database settings, user, configuration manager,
 * database gateway and sync parameters that a sync run is handed. The constructor stores each
 * argument unchanged with no null checks, and each property reads or replaces its backing field.
 * Because every setter is public, code sharing this instance sees any reassignment made by other
 * code.
 */
using System.Linq;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.SyncEngine
{
    /// <summary>
    /// This object if to initiate a call from the PELTERIA client
    /// app to execute sync in SyncEngine.DLL
    /// 
    /// This object is to be passed to assembly as a singleton
    /// object
    /// </summary>
    internal class SyncObject
    {
        /// <summary>
        /// Mode the run executes in; reassigning it through SyncExecuteMode leaves
        /// m_initialSyncMode as it was.
        /// </summary>
        SyncMode m_syncMode;
        SyncMode m_initialSyncMode;
        HHCDBSettings m_dbSettings;
        PELTERIAUser m_pelteriaUser;
        ConfigurationMgr m_cfgManager;
        DBGateway m_dbGateway;
        SyncParams m_syncParams;

        /// <summary>
        /// Both mode parameters have the type SyncMode, so passing them in swapped order compiles
        /// but fills the wrong properties.
        /// </summary>
        public SyncObject(SyncMode syncExecuteMode, SyncMode initialSyncMode,
                          HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser,
                          ConfigurationMgr configMgr, DBGateway dbGateway,
                          SyncParams syncParams)
        {
            m_syncMode = syncExecuteMode;
            m_initialSyncMode = initialSyncMode;
            m_dbSettings = pelteriaDBSettings;
            m_pelteriaUser = pelteriaUser;
            m_cfgManager = configMgr;
            m_dbGateway = dbGateway;
            m_syncParams = syncParams;
        }

        public SyncMode SyncExecuteMode
        {
            get
            {
                return m_syncMode;
            }
            set
            {
                m_syncMode = value;
            }
        }

         public SyncMode InitialSyncExecuteMode
        {
            get
            {
                return m_initialSyncMode;
            }
            set
            {
                m_initialSyncMode = value;
            }
        }


        public HHCDBSettings DBSettings
        {
            get
            {
                return m_dbSettings;
            }
            set
            {
                m_dbSettings = value;
            }
        }


        /// <summary>
        /// The property has the same name as its type, which C# permits.
        /// </summary>
        public PELTERIAUser PELTERIAUser
        {
            get
            {
                return m_pelteriaUser;
            }
            set
            {
                m_pelteriaUser = value;
            }
        }


        public ConfigurationMgr CfgManager
        {
            get
            {
                return m_cfgManager;
            }
            set
            {
                m_cfgManager = value;
            }

        }
        /// <summary>
        /// This class neither opens nor disposes the gateway; it only stores it.
        /// </summary>
        public DBGateway DBGateway
        {
            get
            {
                return m_dbGateway;
            }
            set
            {
                m_dbGateway = value;
            }
        }

        /// <summary>
        /// Like the other properties, it accepts null and returns it unchanged.
        /// </summary>
        public SyncParams SyncParams
        {
            get
            {
                return m_syncParams;
            }
            set
            {
                m_syncParams = value;
            }
        }


    }
}
