/*
 * Picks and holds the database gateways for the process and defines the filter, credential,
 * exception and cache types passed around during a sync. GetInstance builds the single
 * DatabaseManager on first use. Its constructor asks DBGatewayFactory for two gateways: a main
 * one, which is returned, and a review one, which is written through the ref parameter. Both are
 * of the kind named by the "gatewayType" key in the install directory's DBManager.dll.config.
 * RegistryCache keeps domain objects by id so earlier objects can be found again for comparison.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBManager.ACTSDK;
using MelneBex.PELTERIA.DBManager.GMSDK;
using MelneBex.PELTERIA.DBSyncLog;

namespace MelneBex.PELTERIA.DBManager 
{
	/// <summary>
	/// Process-wide holder of the main and review gateways, created once through GetInstance.
	/// </summary>
	public class DatabaseManager
	{
		//
		// DatabaseManager object will be Singleton
		//
		private static DatabaseManager dbmSingleInstance = null;

		public static ILogger log = LogManager.GetLogger("DBManager");

		private DBGateway m_dbGateway;
		private DBGateway m_reviewDbGateway;

		private static readonly object padlock = new object();
		
		/// <summary>
		/// The check and the construction both run inside the lock, so two threads calling at once
		/// cannot build two instances. If the constructor throws, the field stays null and the next
		/// call tries again.
		/// </summary>
		public static DatabaseManager GetInstance()
		{
			lock (padlock)
			{
				if(dbmSingleInstance == null) 
				{
					dbmSingleInstance = new DatabaseManager();
				} 
				return dbmSingleInstance;
			}
		}
		/// <summary>
		/// Private so that GetInstance is the only way in. The factory returns the main gateway and
		/// writes the review gateway into m_reviewDbGateway through the ref argument.
		/// </summary>
		private DatabaseManager()
		{
			// now initialize the DBGateway
			m_dbGateway = DBGatewayFactory.CreateDBGateway(ref m_reviewDbGateway);
		}
		//
		// DBGateway object will be created by a Factory
		//
		public DBGateway DBGateway
		{
			get{
				return m_dbGateway;
			}
		}
		public DBGateway ReviewDBGateway
		{
			get{
				return m_reviewDbGateway;
			}
		}
	}

	/// <summary>
	/// Port is not set by the constructor, so it stays an empty string unless assigned afterwards.
	/// </summary>
	public class DBCredentials
	{
		public string CurrentHost = "";
		public string DBFileNameFullPath = "";
		public string UserName = "";
		public string Password = "";
		public string Port = "";
		public DBCredentials(string dbFileFullPath, string userName, string pwd, string currentHost)
		{
			DBFileNameFullPath = dbFileFullPath;
			UserName = userName;
			Password = pwd;
			CurrentHost = currentHost;
		}
	}

	public sealed class DBGatewayFactory
	{
		private DBGatewayFactory()
		{	
			// this is a static class
		}
		/// <summary>
		/// Reads the config file on every call and compares "gatewayType" case-sensitively. "ACT"
		/// or "GM" yields two separate gateway objects of the same class, one for the caller and
		/// one through reviewDbGateway. Any other value throws and leaves reviewDbGateway
		/// unassigned.
		/// </summary>
		public static DBGateway CreateDBGateway(ref DBGateway reviewDbGateway)
		{
			string configFile = GlobalUtils.getInstallDir() + "DBManager.dll.config";
			ConfigFileReader reader	= new ConfigFileReader(configFile);

			string gatewayType = reader["gatewayType"];

			if (gatewayType.Equals("ACT"))
			{
				reviewDbGateway = new ACTSDKGateway();
				return new ACTSDKGateway();
			}
			else if(gatewayType.Equals("GM"))
			{
				reviewDbGateway = new GMSDKGateway();
				return new GMSDKGateway();
			}
			else
				throw new Exception("Unknown gateway type");
		}
	}

    /// <summary>
    /// Settings that decide which contacts, activities, notes, opportunities and products a sync
    /// covers. Fields that the constructor does not set keep the language defaults: null arrays,
    /// zero counts and DateTime.MinValue times.
    /// </summary>
    public class DTOFilter
	{
		// Using a sorted list so that column headers can be grouped in one query
		public SortedList MappedFieldsList;  
		public SortedList OpportunityMappedFieldsList;
		public DateTime LastSyncTime;
		public DateTime CurrentSyncTime;
		
		public Visibility Visibility;
		public bool IncludeAllContacts;
		public bool SendAllData;
		public bool SendAllActivities;
		public PELTERIAGroup[] Groups;
		public PELTERIAGroup GroupForNewContacts;
        public PELTERIAProcess[] Processes;

		public DateTime ActivityStartTime;
		public DateTime ActivityEndTime;
		public PELTERIAActivityType[] ActivityTypes;
		public PELTERIANoteHistoryType[] NHistoryTypes; 
		public string[] Statuses;

		public int HistoryNumber;
		public int NotesNumber;

		public SyncActivitiesFor SyncActivitiesFor;
		public bool SyncClearedActivities;
		public bool FilterByActivitiesStartDate;
		public DateTime FilterActivitiesStartDate;
		public bool FilterByOpenActivites;

		public Hashtable UserInfoList;
		public Hashtable OpportunityUserInfoList;

		public int MaxContactsToSyncNo;
		public bool SyncActivities;

		public bool AlwaysSyncContactsCreatedByPELTERIA;
		public bool SyncSecondaryContacts;
		public bool SyncOpportunities;

        public bool SyncProducts;

		// Used to determine if the device data in db needs to be removed
		public bool IsSyncingScopeChanged;

		// Determine the filtering of Accounts (Leads or Primary Contacts)
		public AccountTypeName AccountTypeName;

		// BrowseOnly user option
		public bool IsBrowseUser;


        /// <summary>
        /// The constructor turns the activity, secondary-contact, product and created-by-PELTERIA
        /// switches on. It turns the opportunity, send-all and filtering switches off.
        /// </summary>
        public DTOFilter()
		{
			MappedFieldsList = null;
			Visibility = Visibility.All;
			IncludeAllContacts = false;
			
			Groups = null;
			NHistoryTypes = null;
			
			HistoryNumber = 0;
			NotesNumber = 0;

			SendAllData = false;
			SendAllActivities = false;

			FilterByActivitiesStartDate = false;
			//Initially, the user is allowed to synchronize last year's activities.
			FilterActivitiesStartDate = new DateTime(DateTime.Now.Year-1, 1, 1);
			FilterByOpenActivites = false;

			UserInfoList = new Hashtable();
			OpportunityUserInfoList = new Hashtable();

			SyncActivities = true;
			AlwaysSyncContactsCreatedByPELTERIA = true;
			SyncSecondaryContacts = true;
			IsSyncingScopeChanged = false;
			SyncClearedActivities = false;
			AccountTypeName = AccountTypeName.ALL;
			SyncOpportunities = false;
            SyncProducts = true;
            Processes = null;
            OpportunityMappedFieldsList = null;
			IsBrowseUser = false;
		}   
	} // End of class DTOFilter

    /// <summary>
    /// Raised for a rejected logon. Credentials is null when the message-only constructor is used.
    /// </summary>
    public class PELTERIAInvalidLogonException: ApplicationException
    {
        public DBCredentials Credentials;
		// Derived exceptions will use this object to store error information
		public SyncError SyncError = null;
		/// <summary>
		/// Starts false, so the holder must set it once the error has been recorded elsewhere.
		/// </summary>
		public bool IsAddedToErrorList = false;

        public PELTERIAInvalidLogonException(string  msg, DBCredentials dbCredentials) :
            base(msg)
        {
            Credentials = dbCredentials;
        }

		public PELTERIAInvalidLogonException(string msg) : 
			base(msg)
		{
			Credentials = null;
		}     
    }

	/// <summary>
	/// No constructor sets Credentials, so it stays null unless assigned after creation.
	/// </summary>
	public class PELTERIALockDatabaseException: ApplicationException
	{
		public DBCredentials Credentials;
		// Derived exceptions will use this object to store error information
		public SyncError SyncError = null;
		public bool IsAddedToErrorList = false;

		public PELTERIALockDatabaseException(string  msg) :
			base(msg)
		{
		}
	}

	/// <summary>
	/// Seven id-keyed tables. The get methods return null for an unknown id, and the add methods
	/// keep the first object stored under an id.
	/// </summary>
	public class RegistryCache
	{
		//For comparing purpose, we need to analyze the following human objects.
		private Hashtable m_htContactsTable = new Hashtable();			
		private Hashtable m_htActivitiesTable = new Hashtable();		
		private Hashtable m_htNHistoryTable = new Hashtable();
		private Hashtable m_htEMailsTable = new Hashtable();			
		private Hashtable m_htSecondaryContactsTable = new Hashtable();
		private Hashtable m_htOpportunitiesTable = new Hashtable();
		private Hashtable m_htOpportunityProductsTable = new Hashtable();

		public RegistryCache()
		{
		}


		/// <summary>
		/// Call between syncs; the tables otherwise keep every object added since construction or
		/// the last clear.
		/// </summary>
		public void ClearTables()
		{
			m_htContactsTable.Clear();
			m_htActivitiesTable.Clear();
			m_htNHistoryTable.Clear();
			m_htEMailsTable.Clear();
			m_htSecondaryContactsTable.Clear();
			m_htOpportunitiesTable.Clear();
			m_htOpportunityProductsTable.Clear();
			m_htSecondaryContactsTable.Clear();
		}

		// Search in hashtable for object based on id
		public PELTERIAContact getPELTERIAContact(string contactGuid)
		{
			// A missing key gives null rather than an exception, so callers must null-check the
			// result.
			if(m_htContactsTable.ContainsKey(contactGuid))
				return (PELTERIAContact)m_htContactsTable[contactGuid];
			return null;
		}
		
		public PELTERIAActivity getPELTERIAActivity(string activityGuid)
		{
			if(m_htActivitiesTable.ContainsKey(activityGuid))
				return (PELTERIAActivity)m_htActivitiesTable[activityGuid];
			return null;
		}

		public PELTERIANoteHistory getPELTERIANoteHistory(string noteHistoryGuid)
		{
			if(m_htNHistoryTable.ContainsKey(noteHistoryGuid))
				return (PELTERIANoteHistory)m_htNHistoryTable[noteHistoryGuid];
			return null;
		}

		public PELTERIAOpportunity getPELTERIAOpportunity(string oppGuid)
		{
			if(m_htOpportunitiesTable.ContainsKey(oppGuid))
				return (PELTERIAOpportunity)m_htOpportunitiesTable[oppGuid];
			return null;
		}

		public PELTERIAOpportunityProduct getPELTERIAOpportunityProduct(string oppProductGuid)
		{
			if(m_htOpportunityProductsTable.ContainsKey(oppProductGuid))
				return (PELTERIAOpportunityProduct)m_htOpportunityProductsTable[oppProductGuid];
			return null;
		}
		public PELTERIASecondaryContact getPELTERIASecondaryContact(string secondaryContactGuid)
		{
			if(m_htSecondaryContactsTable.ContainsKey(secondaryContactGuid))
				return (PELTERIASecondaryContact)m_htSecondaryContactsTable[secondaryContactGuid];
			return null;
		}

		// Add domain objects in hashtables
		public void addPELTERIAContact(PELTERIAContact pelteriaContact)
		{
			// A null object is ignored. An object whose id is already present is dropped, not
			// substituted for the stored one.
			if(pelteriaContact != null)
			{
				if (!m_htContactsTable.ContainsKey(pelteriaContact.id)) 
					m_htContactsTable.Add(pelteriaContact.id, pelteriaContact);
			}
		}

		public void addPELTERIAActivity(PELTERIAActivity pelteriaActivity)
		{
			if(pelteriaActivity != null)
			{
				if (!m_htActivitiesTable.ContainsKey(pelteriaActivity.id)) 
					m_htActivitiesTable.Add(pelteriaActivity.id, pelteriaActivity);
			}
		}

		public void addPELTERIANoteHistory(PELTERIANoteHistory pelteriaNoteHistory)
		{
			if(pelteriaNoteHistory != null)
			{
				if (!m_htNHistoryTable.ContainsKey(pelteriaNoteHistory.id)) 
					m_htNHistoryTable.Add(pelteriaNoteHistory.id, pelteriaNoteHistory);
			}
		}

		public void addPELTERIAOpportunity(PELTERIAOpportunity pelteriaOpportunity)
		{
			if(pelteriaOpportunity != null)
			{
				if (!m_htOpportunitiesTable.ContainsKey(pelteriaOpportunity.id)) 
					m_htOpportunitiesTable.Add(pelteriaOpportunity.id, pelteriaOpportunity);
			}
		}

		public void addPELTERIAOpportunityProduct(PELTERIAOpportunityProduct pelteriaOpportunityProduct)
		{
			if(pelteriaOpportunityProduct != null)
			{
				if (!m_htOpportunityProductsTable.ContainsKey(pelteriaOpportunityProduct.id)) 
					m_htOpportunityProductsTable.Add(pelteriaOpportunityProduct.id, pelteriaOpportunityProduct);
			}
		}

		public void addPELTERIASecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact)
		{
			// Unlike the other add methods, this one relies on Hashtable.Add throwing for a
			// duplicate id. The empty catch swallows that exception and any other, so the first
			// stored object stays.
			try
			{
				if(pelteriaSecondaryContact != null)
					m_htSecondaryContactsTable.Add(pelteriaSecondaryContact.id, pelteriaSecondaryContact);
			}
			catch(Exception) // Object can be added twice in a list 
			{
			}
		}
	}
}
