/*
 * Holds one user's sync setup as a serializable object. It carries database and account
 * credentials, what to sync (groups, types, date windows, processes, statuses), per-run
 * sent/received counters, sync timestamps, and permission flags, each paired with a separate
 * changed flag. Nearly every member is a plain field-backed property with no validation, so
 * defaults live in the field initializers and callers set related flags themselves. XML attributes
 * decide which properties XmlSerializer writes. Equals and GetHashCode use the account user name
 * as identity, while ToString and the tree-node text show the database user name.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using MelneBex.PELTERIA.Shared;
using System.Diagnostics;

namespace MelneBex.PELTERIA.DomainModel
{
	public class PELTERIAUser : DomainObject, IHHCNode, ISyncFilter
	{
		private string m_dbUserName = "";
		/// <summary>
		/// The credential fields start as Password objects built from an empty string rather than
		/// null, so DBPassword and PELTERIAPassword return an object on a new user until a caller
		/// assigns something else.
		/// </summary>
		private MelneBex.PELTERIA.Shared.Password m_dbPassword = new Password("");
		private string m_pelteriaUserName = "";
		private MelneBex.PELTERIA.Shared.Password m_pelteriaPassword = new Password("");
		/// <summary>
		/// Defaults for a new user: syncing on, private contacts and activities included, all
		/// contacts and secondary contacts excluded.
		/// </summary>
		private bool m_syncON = true;
        private bool m_syncAllContacts = false;
        private bool m_syncPrivateContacts = true;
		private bool m_syncActivities = true;
		private string m_userFullName = "";
		private bool m_syncSecondaryContacts = false;
        private bool m_isConfigSent = false;

		/// <summary>
		/// The selection arrays start null rather than empty, so readers must handle null. The
		/// properties return the stored array reference itself, so changing an element of a
		/// returned array changes this user's settings.
		/// </summary>
		private string[] m_groupsToSyncGuids = null;
		private string m_groupForNewContactsGuid = "";
        private PELTERIANoteHistoryType[] m_NHTypesToSync = null;
		/// <summary>
		/// Both note and history counts start at their Zero members.
		/// </summary>
		private NumberNToSync m_noNToSync = NumberNToSync.Zero;
        private NumberHToSync m_noHToSync = NumberHToSync.Zero;
	    private PELTERIAActivityType[] m_activityTypesToSync = null;
		private SyncActivitiesFor m_syncActivitiesFor = SyncActivitiesFor.UserAndGroups;
        private SyncStartBefore m_syncStartBefore = SyncStartBefore.SixMonths;
		private SyncEndAfter m_syncEndAfter = SyncEndAfter.Immediately;
		private PELTERIASecondaryContact[] m_secondaryContactsToSync = null; 
		private bool m_syncClearedActivities = false;
		private bool m_mapQSalesFields = false;

		/// <summary>
		/// The sent/received counters start at zero, and nothing in this class increments or resets
		/// them; whoever runs a sync stores the totals through the properties.
		/// </summary>
		private int  m_contactsSent = 0;
		private int m_contactsReceived = 0;
		private int m_NHSent = 0;
		private int m_NHReceived = 0;
		private int m_activitiesSent = 0;
		private int m_activitiesReceived = 0;
		private int m_secondaryContactsSent = 0;
		private int m_secondaryContactsReceived = 0;
		private int m_oppSent = 0;
		private int m_oppReceived = 0;
		private OppRecManager m_salesOppRecMgr = OppRecManager.Sales;

		private SyncModeUIRequest m_syncModeUIRequest = SyncModeUIRequest.FullSyncUI;
		/// <summary>
		/// DateTime.MinValue and default(DateTime) are the same value, so these timestamps all
		/// start at the earliest representable time until a sync stores real ones.
		/// </summary>
		private DateTime m_lastTimeSync = DateTime.MinValue;
		private DateTime m_currentTimeSync = DateTime.MinValue;
		private DateTime m_lastTimeDataReceived = default(DateTime);
        private bool m_isSetForSendAllData = false;
		private bool m_isSetForSendAllActivities = false;
		private UserStatus m_userStatus = UserStatus.Full;
        private DateTime m_dtLastTimeConfigSync = default(DateTime);
        private DateTime m_dtLastTimeConfigSaved = default(DateTime);

        private string[] m_statusToSync = null;
        private EmailDailyAlerts m_dailyAlerts = new EmailDailyAlerts();
        private bool m_enableDailyAlerts = false;

        //2.2.1 
        private PELTERIAProcess[] m_processesToSync = null;
		private bool m_alwaysSyncContactsCreatedByPELTERIA = true;
        /// <summary>
        /// Evaluated from the local clock when the object is constructed, so the default start is
        /// six months before creation, not before any later sync. A deserialized user gets the
        /// stored value instead if the XML contains it.
        /// </summary>
        private DateTime m_filterActivitesStartDate = System.DateTime.Now.AddMonths(-6);
		private string m_lastTimeSyncedStatus = "";
		
		//2.2.4		
		private string m_syncProfileId = "";
		/// <summary>
		/// Linked to m_syncProfileId: the UseProfile setter clears the id whenever this is set to
		/// false.
		/// </summary>
		private bool m_useProfile = false;

		//2.2.6
        private bool m_syncOpportunities = false;
        private bool m_syncProducts = true;
        private bool m_isSyncProductsChanged = false;

		//2.2.7
		private bool m_isSyncScopeChanged = false;
		//Remote APPDATA DB Related Config Data
		//Feb 1' 2007 - By default, One way sync will be disabled
		private bool m_securityPurchased = false;
		/// <summary>
		/// Each permission below starts permissive except one-way sync. Each has an Is...Changed
		/// companion that starts false, and the setters never touch those companions, so code that
		/// changes a permission must raise its flag separately.
		/// </summary>
		private bool m_oneWaySync = false;					//Default value 
		private bool m_allowExport = true;
		private bool m_isAllowExportChanged = false;
		private bool m_isOneWaySyncChanged = false;
		
		private bool m_allowSendAllData = true;
		private bool m_isAllowSendAllDataChanged = false;
		private bool m_allowImport = true;
		private bool m_isAllowImportChanged = false;
		
		//4.2 API over SOAP
		private bool m_allowCalendarExport = true;					//Feature-APIOverSOAP
		private bool m_isAllowCalendarExportChanged = false;		//APIsoap related
		private bool m_allowCalendarImport = true;					//Feature-APIOverSOAP		
		private bool m_isAllowCalendarImportChanged = false;		//APIsoap related

        // 4.2.3
        private DateTime m_lastRemoteDBSyncTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);

		//Issue#377
		private AccountTypeName m_accTypeName = AccountTypeName.Platinum;
		private PELTERIAPlusType m_pelteriaPlusType = PELTERIAPlusType.PELTERIALite;
		private bool m_isBrowseUser = false;

		//Issue #374
		private PELTERIAFieldInfo[] m_fieldInfoList = null;
		private DTOFieldInfo[] m_dtoFieldInfoList = null;

		//Issue #394
		private DBUserInfo[] m_userInfoList = null;

        private DBOpportunityUserInfo[] m_userOppInfoList = null;   // Issue #523
        private PELTERIAOpportunityFieldInfo[] m_oppFieldInfoList = null;    // Issue #523
        private DTOOpportunityFieldInfo[] m_dtoOppFieldInfoList = null; // Issue #523

		//Feature #591
		private bool m_filterByActivitesStartDate = false;
		private bool m_filterByOpenActivites = false;
        
        # region ImplementIDisposable

        protected override void Dispose(bool disposing)
        {
            Dispose();
        }
        # endregion
        /// <summary>
        /// Public parameterless constructor that XmlSerializer needs to create instances; all
        /// initial state comes from the field initializers.
        /// </summary>
        public PELTERIAUser()
        {
        }

        # region PublicProperties

        public string DBUserName
        {
            set{ m_dbUserName = value;}
            get{return m_dbUserName;}
        }
        public MelneBex.PELTERIA.Shared.Password DBPassword
        {
            set{m_dbPassword = value;}
            get{return m_dbPassword;}
        }
        public string PELTERIAUserName
        {
            set{m_pelteriaUserName = value;}
            get{return m_pelteriaUserName;}
        }
        public MelneBex.PELTERIA.Shared.Password PELTERIAPassword
        {
            set{m_pelteriaPassword = value;}
            get{return m_pelteriaPassword;}
        }

		/// <summary>
		/// XmlIgnore keeps FullName out of serialized XML, so after a round trip it is back to the
		/// empty-string default.
		/// </summary>
		[XmlIgnore()]//Issue #463
        public string FullName
		{
			set{m_userFullName = value;}
			get{return m_userFullName;}
		}

		/// <summary>
		/// Also excluded from XML, so a deserialized user always has UserStatus.Full regardless of
		/// what was set before saving.
		/// </summary>
		[XmlIgnore()]//Issue #463
		public UserStatus UserStatus
		{
			set{m_userStatus = value;}
			get{return m_userStatus;}
		}

        // Issue#285
		public int ContactsSent
		{
			set{m_contactsSent = value;}
			get{return m_contactsSent;}
		}
		public int ContactsReceived
		{
			set{m_contactsReceived = value;}
			get{return m_contactsReceived;}
		}
		public int ActivitiesSent
		{
			set{m_activitiesSent = value;}
			get{return m_activitiesSent;}
		}
		public int ActivitiesReceived
		{
			set{m_activitiesReceived = value;}
			get{return m_activitiesReceived;}
		}
		public int NHSent
		{
			set{m_NHSent = value;}
			get{return m_NHSent;}
		}
		public int NHReceived
		{
			set{m_NHReceived = value;}
			get{return m_NHReceived;}
		}
		public int OpportunitiesSent
		{
			set{m_oppSent = value;}
			get{return m_oppSent;}
		}
		public int OpportunitiesReceived
		{
			set{m_oppReceived = value;}
			get{return m_oppReceived;}
		}
		public int SecondaryContactsSent
		{
			set{m_secondaryContactsSent = value;}
			get{return m_secondaryContactsSent;}
		}
		public int SecondaryContactsReceived
		{
			set{m_secondaryContactsReceived = value;}
			get{return m_secondaryContactsReceived;}
		}

		// 2.2.3
		[XmlIgnore()] //Issue #463
		public bool HasPELTERIAAccount	
		{
			// Read-only and excluded from XML, so it is recomputed from the user name on every
			// read rather than stored.
			get	
			{	
				// Null and empty names both mean no account: "" gives false, "abc" gives true. A
				// whitespace-only name also gives true, because only exact emptiness is tested.
				if (m_pelteriaUserName == null || m_pelteriaUserName.Equals("")) 
					return false;
				else 
					return true;
			}
		}

        public bool SyncON
        {
            set{ m_syncON = value;}
            get{return m_syncON;}
        }

        public bool SyncAllContacts
        {
            set{ m_syncAllContacts = value;}
            get{return m_syncAllContacts;}
        }

        public bool SyncPrivateContacts
        {
            set{ m_syncPrivateContacts = value;}
            get{return m_syncPrivateContacts;}
        }

		public bool MapQSalesFields
		{
			set{ m_mapQSalesFields = value;}
			get{return m_mapQSalesFields;}
		}

		public bool SyncSecondaryContacts
		{
			set{ m_syncSecondaryContacts = value;}
			get{return m_syncSecondaryContacts;}
		}

        public bool SyncActivities
        {
            set{m_syncActivities = value;}
            get{return m_syncActivities;}
        }

		public bool SyncClearedActivities
		{
			set{m_syncClearedActivities = value;}
			get{return m_syncClearedActivities;}
		}
		
		public SyncModeUIRequest SyncModeUIRequest
		{
			set{m_syncModeUIRequest = value;}
			get{return m_syncModeUIRequest;}
		}

		/// <summary>
		/// Group identifiers are kept as strings; null means no groups have been assigned.
		/// </summary>
		public string [] GroupsToSyncGUIDs
		{
			set {m_groupsToSyncGuids = value;}
			get {return m_groupsToSyncGuids;}
		}

		public string GroupForNewContactsGUID
		{
			set {m_groupForNewContactsGuid = value;}
			get {return m_groupForNewContactsGuid;}
		}

		public PELTERIANoteHistoryType [] NHTypesToSync
		{
			set {m_NHTypesToSync = value;}
			get {return m_NHTypesToSync;}
		}

		public NumberHToSync NumberHToSync
		{
			set {m_noHToSync = value;}
			get {return m_noHToSync;}
		}
        public NumberNToSync NumberNToSync
		{
			set {m_noNToSync = value;}
			get {return m_noNToSync;}
		}

		public PELTERIAActivityType[] ActivityTypesToSync
		{
			set {m_activityTypesToSync = value;}
			get {return m_activityTypesToSync;}
		}

		public SyncActivitiesFor SyncActivitiesFor
		{
			set {m_syncActivitiesFor = value;}
			get {return m_syncActivitiesFor;}
		}

		public SyncStartBefore SyncActivitiesStarting
		{
			set {m_syncStartBefore = value;}
			get {return m_syncStartBefore;}
		}

		public SyncEndAfter SyncActivitiesEnding
		{
			set {m_syncEndAfter = value;}
			get {return m_syncEndAfter;}
		}

		public DateTime LastTimeConfigSync
		{
			set {m_dtLastTimeConfigSync = value;}
			get {return m_dtLastTimeConfigSync;}
		}

		public DateTime LastTimeConfigSaved
		{
			set {m_dtLastTimeConfigSaved = value;}
			get {return m_dtLastTimeConfigSaved;}
		}

        #region Issue #463(et al)

        /// <summary>
        /// Excluded from XML, so secondary contact selections are not persisted and come back null
        /// after deserialization.
        /// </summary>
        [XmlIgnore()] //Issue #463
        public PELTERIASecondaryContact[] SecondaryContactToSync
		{
			set {m_secondaryContactsToSync = value;}
			get {return m_secondaryContactsToSync;}
		}

		public bool SyncOpportunities
		{
			set {m_syncOpportunities = value;}
			get {return m_syncOpportunities;}
		}
        public bool SyncProducts
        {
            set { m_syncProducts = value; }
            get { return m_syncProducts; }
        }

		public DateTime LastTimeSync
		{
			set {m_lastTimeSync = value;}
			get {return m_lastTimeSync;}
		}

		public DateTime CurrentTimeSync
		{
			set {m_currentTimeSync = value;}
			get {return m_currentTimeSync;}
		}

		public DateTime LastTimeDataReceived
		{
			set {m_lastTimeDataReceived = value;}
			get {return m_lastTimeDataReceived;}
		}

		/// <summary>
		/// Both send-all requests start false and are set only through these properties.
		/// </summary>
		public bool IsSetForSendAllData
		{
			set	{m_isSetForSendAllData = value;}
			get {return m_isSetForSendAllData;}
		}

		public bool IsSetForSendAllActivities
		{
			set	{m_isSetForSendAllActivities = value;}
			get {return m_isSetForSendAllActivities;}
		}

        public bool IsConfigSent
        {
            set { m_isConfigSent = value; }
            get { return m_isConfigSent; }
        }

		#endregion //Issue #463(et al)

		public string LastTimeSyncedStatus
		{
			set {m_lastTimeSyncedStatus = value;}
			get {return m_lastTimeSyncedStatus;}
		}

		//Feature #587 Sync Profile
		public string SyncProfileID
		{
			set {m_syncProfileId = value;}
			get {return m_syncProfileId;}
		}
		public bool UseProfile
		{
			// Turning the profile off also empties SyncProfileID. Turning it on leaves the id
			// unchanged, so the id must be assigned separately; an id assigned while the profile
			// is off stays until the next false assignment.
			set 
			{
				m_useProfile = value;
				if (m_useProfile == false)
					m_syncProfileId = "";
			}
			get {return m_useProfile;}
		}

        /// <summary>
        /// Feature #666
        /// </summary>
        public EmailDailyAlerts DailyAlerts
        {
            // Starts as a new EmailDailyAlerts rather than null, but the setter accepts any value,
            // including null.
            set { m_dailyAlerts = value; }
            get { return m_dailyAlerts; }
        }

        public bool EnableDailyAlerts
        {
            set { m_enableDailyAlerts = value; }
            get { return m_enableDailyAlerts; }
        }

		//Feature #572 OneWaySync
		[XmlElement("OneWaySync")]
		public bool OneWaySync
		{
			set {m_oneWaySync = value;}
			get {return m_oneWaySync;}
		}

		//Feature #396 Basic Security
		[XmlElement("AllowExport")]
		public bool AllowExport
		{
			set {m_allowExport = value;}
			get {return m_allowExport;}
		}

		//Feature #396 
		[XmlElement("AllowImport")]
		public bool AllowImport
		{
			set {m_allowImport = value;}
			get {return m_allowImport;}
		}

		//FeatureAPIOverSOAP
		[XmlElement("AllowCalendarExport")]
		public bool AllowCalendarExport
		{
			set {m_allowCalendarExport = value;}
			get {return m_allowCalendarExport;}
		}

		//FeatureAPIOverSOAP
		[XmlElement("AllowCalendarImport")]
		public bool AllowCalendarImport
		{
			set {m_allowCalendarImport = value;}
			get {return m_allowCalendarImport;}
		}

		//Issue #407
		[XmlElement("AllowSendAllData")]
		public bool AllowSendAllData
		{
			set {m_allowSendAllData = value;}
			get {return m_allowSendAllData;}
		}

		//Issue #374
		[XmlElement("FieldInfo")]
		public PELTERIAFieldInfo[] FieldInfoList
		{
			set {m_fieldInfoList = value;}
			get { return m_fieldInfoList;}
		}

		/// <summary>
		/// The DTO form is never serialized, so after loading from XML it is null until rebuilt
		/// from FieldInfoList or set by a caller.
		/// </summary>
		[XmlIgnore()]
		public DTOFieldInfo[] DTOFieldInfoList
		{
			set {m_dtoFieldInfoList = value;}
			get {return m_dtoFieldInfoList;}
		}
        /// <summary>
        /// Issue #523 - Open Opp
        /// </summary>
        [XmlElement("OpportunityFieldInfo")]
        public PELTERIAOpportunityFieldInfo[] OpportunityFieldInfoList
        {
            set { m_oppFieldInfoList = value; }
            get { return m_oppFieldInfoList; }
        }

        [XmlIgnore()]
        public DTOOpportunityFieldInfo[] DTOOpportunityFieldInfoList
        {
            // Excluded from XML like DTOFieldInfoList, so it is null after deserialization until a
            // caller sets it.
            set { m_dtoOppFieldInfoList = value; }
            get { return m_dtoOppFieldInfoList; }
        }

		//Feature #569
        public bool IsSyncProductsChanged
        {
            // As with the other change flags, the SyncProducts setter does not raise this; callers
            // set it themselves.
            set { m_isSyncProductsChanged = value; }
            get { return m_isSyncProductsChanged; }
        }

		public PELTERIAProcess[] ProcessesToSync
		{
			set {m_processesToSync = value;}
			get {return m_processesToSync;}
		}
        public string[] StatusesToSync
        {
            set { m_statusToSync = value; }
            get { return m_statusToSync; }
        }

		//Feature #582
		public bool IsSyncingScopeChanged
		{
			set {m_isSyncScopeChanged = value;}
			get {return m_isSyncScopeChanged;}
		}

		public bool IsOneWaySyncChanged
		{
			set {m_isOneWaySyncChanged = value;}
			get {return m_isOneWaySyncChanged;}
		}

		public bool IsAllowExportChanged
		{
			set {m_isAllowExportChanged = value;}
			get {return m_isAllowExportChanged;}
		}

		//FeatureAPIOverSOAP
		public bool IsAllowCalendarExportChanged
		{
			set {m_isAllowCalendarExportChanged = value;}
			get {return m_isAllowCalendarExportChanged;}
		}
		//FeatureAPIOverSOAP
		public bool IsAllowCalendarImportChanged
		{
			set {m_isAllowCalendarImportChanged = value;}
			get {return m_isAllowCalendarImportChanged;}
		}

		public bool IsAllowImportChanged
		{
			set {m_isAllowImportChanged = value;}
			get {return m_isAllowImportChanged;}
		}
		//Issue #407
		public bool IsAllowSendAllDataChanged
		{
			set {m_isAllowSendAllDataChanged = value;}
			get {return m_isAllowSendAllDataChanged;}
		}

        /// <summary>
        /// Defaults to the construction-time UTC value set in the field initializer; the setter
        /// stores any DateTime without conversion.
        /// </summary>
        public DateTime LastRemoteDBSyncTime
		{
			set {m_lastRemoteDBSyncTime = value;}
			get {return m_lastRemoteDBSyncTime;}
		}

		//Issue #377
		public AccountTypeName AccountTypeName
		{
			set {m_accTypeName = value;}
			get {return m_accTypeName;}
		}

		public bool SecurityPurchased
		{
			set {m_securityPurchased = value;}
			get {return m_securityPurchased;}
		}

		public PELTERIAPlusType PELTERIAPlusType
		{
			set {m_pelteriaPlusType = value;}
			get {return m_pelteriaPlusType;}
		}

		public bool IsBrowseUser
		{
			set {m_isBrowseUser = value;}
			get {return m_isBrowseUser;}
		}
		//Issue #394
        // Issue #654
		public DBUserInfo[] UserInfoList
		{
			set {m_userInfoList = value;}
			get {return m_userInfoList;}
		}
        /// <summary>
        /// Issue #523 Open Opp
        /// </summary>
        public DBOpportunityUserInfo[] OpportunityUserInfoList
        {
            set { m_userOppInfoList = value; }
            get { return m_userOppInfoList; }
        }
		//Feature #591
		public bool FilterByActivitesStartDate
		{
			set {m_filterByActivitesStartDate = value;}
			get {return m_filterByActivitesStartDate;}
		}

		public DateTime FilterActivitiesStartDate
		{
			set {m_filterActivitesStartDate = value;}
			get {return m_filterActivitesStartDate;}
		}

		//Feature #591
		public bool FilterByOpenActivites
		{
			set {m_filterByOpenActivites = value;}
			get {return m_filterByOpenActivites;}
		}

		public bool AlwaysSyncContactsCreatedByPELTERIA
		{
			set {m_alwaysSyncContactsCreatedByPELTERIA = value;}
			get {return m_alwaysSyncContactsCreatedByPELTERIA;}
		}
        # endregion

		public override string ToString()
		{
			// Returns the database user name, not the account name Equals compares, so two users
			// that print alike may still be unequal.
			return DBUserName;
		}

		/// <summary>
		/// Equality depends only on PELTERIAUserName, compared as a case-sensitive ordinal string,
		/// so users with different database names but the same account name are equal.
		/// </summary>
		public override bool Equals (Object searchUser)
		{
			if (searchUser == null)
				return false;

			try
			{
				// A non-PELTERIAUser argument makes this cast throw, and a null PELTERIAUserName
				// on this object throws on the next line. The catch turns both into false instead
				// of letting the exception escape.
				PELTERIAUser user = (PELTERIAUser) searchUser;
				if (PELTERIAUserName.Equals (user.PELTERIAUserName))
					return true;
				return false;
			}
			catch (Exception e)
			{
				Debug.WriteLine ("PELTERIAUser:Equals error - " + e.Message);
				return false;
                
			}//end of catch-Exception
		}

		public override int GetHashCode() 
		{
			// Uses the same key as Equals, so equal users share a hash code; a null name hashes to
			// 0 instead of throwing.
			return PELTERIAUserName == null ? 0 : PELTERIAUserName.GetHashCode ();
		}


        #region IHHCNode Members
		[XmlIgnore()] //Issue #463
		public PELTERIANodeType NodeType
		{
			get
			{
				// Every instance reports the User node type.
				return PELTERIANodeType.User; 
			}
		}

        [XmlIgnore()]
        public string NodeText
        {
            get
            {
                // The tree label is the database user name, the same text ToString returns.
                return DBUserName;
            }
        }
        #endregion
    }
}
