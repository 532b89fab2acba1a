/*
 * Holds one sync profile: which contacts, activities, notes, history and opportunities a user
 * syncs, the filters on them, the import and export permissions, and the field-security lists for
 * contact and opportunity fields. Most members are plain property pairs over private fields. Each
 * permission setting has a matching Is...Changed flag kept apart from it, and setting a permission
 * never flips that flag by itself. Clone starts from a profile with constructor defaults and
 * copies settings across, giving new arrays for most lists but sharing some. SyncProfilesList
 * keeps profiles in a typed CollectionBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Windows.Forms;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.DomainModel
{
    #region Sync Profile Object

    /// <summary>
    /// Also serves as a tree node, reporting NodeType Profile and its Name as NodeText, and it can
    /// be passed wherever an ISyncFilter or an ICloneable is expected.
    /// </summary>
    public class SyncProfile : IHHCNode, ISyncFilter, ICloneable, IDisposable
    {
        #region private/public variables

        /// <summary>
        /// The constructor sets the name to "Default", and ToString and NodeText both return it.
        /// </summary>
        private string m_profileName;
        /// <summary>
        /// Empty until assigned; Clone copies it with ToCharArray, so it must not be null when a
        /// profile is cloned.
        /// </summary>
        private string m_profileID;
        private string m_userFullName;          //2.7.1

        //Contact Sync fields
        private bool m_syncAllContacts;
        /// <summary>
        /// Null by default, so readers must allow for a missing group list; Clone gives the copy
        /// its own array when one is present.
        /// </summary>
        private string[] m_groupsToSyncGuids;
        private bool m_alwaysSyncContactsCreatedByPELTERIA;
        /// <summary>
        /// Starts as an empty string; like the name and id, Clone needs it non-null.
        /// </summary>
        private string m_groupForNewContactsGuid;
        /// <summary>
        /// Written only through IsSyncingScopeChanged; Clone does not carry it over, so a clone
        /// always starts false.
        /// </summary>
        private bool m_isSyncScopeChanged;

        //Activity Sync fields
        private bool m_syncActivities;
        private bool m_syncClearedActivities;
        /// <summary>
        /// Null by default; Clone copies the array when present.
        /// </summary>
        private PELTERIAActivityType[] m_activityTypesToSync;
        private SyncActivitiesFor m_syncActivitiesFor;
        private SyncStartBefore m_syncStartBefore;
        private SyncEndAfter m_syncEndAfter;
        /// <summary>
        /// Set in the constructor to six months before construction time; it is only paired with
        /// m_filterByActivitiesStartDate, which starts false.
        /// </summary>
        private DateTime m_filterActivitiesStartDate;   //2.6.0
        private bool m_filterByActivitiesStartDate = false;
        private bool m_filterByOpenActivities = false;              //2.6.0
        private bool m_syncSecondaryContacts = false;
        /// <summary>
        /// Both user info lists stay null until assigned; Clone gives the copy its own arrays, but
        /// the elements are the same objects.
        /// </summary>
        private DBUserInfo[] m_userInfoList = null;     //8.0.3.6
        private DBOpportunityUserInfo[] m_userOppInfoList = null;

        //Note/History sync fields
        private PELTERIANoteHistoryType[] m_NHTypesToSync;
        /// <summary>
        /// Both counts start at None in the constructor.
        /// </summary>
        private NumberHToSync m_noHToSync;
        private NumberNToSync m_noNToSync;
        private AccountTypeName m_accTypeName = AccountTypeName.AccountName;		//8.0.3.6
        private PELTERIAPlusType m_pelteriaPlusType = PELTERIAPlusType.SmartPhone;
        private bool m_securityPurchased = false;	//8.0.3.6
        /// <summary>
        /// oneWaySync starts false while the export, import, calendar and send-all permissions
        /// start true. Each has a matching change flag declared after them.
        /// </summary>
        private bool m_oneWaySync = false;
        private bool m_allowExport = true;
        private bool m_allowImport = true;
        private bool m_allowcalendarExport = true;
        private bool m_allowcalendarImport = true;
        private bool m_allowSendAllData = true;
        /// <summary>
        /// Every change flag starts false and is written only through its property; Clone resets
        /// them all to false.
        /// </summary>
        private bool m_isOneWaySyncChanged = false;
        private bool m_isAllowExportChanged = false;
        private bool m_isAllowImportChanged = false;
        private bool m_isAllowCalendarExportChanged = false;
        private bool m_isAllowCalendarImportChanged = false;
        private bool m_isAllowSendAllDataChanged = false;
        private bool m_mapQSalesFields = false;
        
        //Opportunities
        private bool m_syncOpportunities;
        /// <summary>
        /// Process and status lists are null by default, and Clone hands the copy the same arrays
        /// rather than new ones.
        /// </summary>
        private PELTERIAProcess[] m_processesToSync;
        private string[] m_statusToSync;
        /// <summary>
        /// Products sync is on by default, unlike opportunity sync, which the constructor turns
        /// off.
        /// </summary>
        private bool m_syncProducts = true;
        private bool m_isSyncProductsChanged = false;
        // Field Security
        private PELTERIAFieldInfo[] m_fieldInfoList;
        private DTOFieldInfo[] m_dtoFieldInfoList;
        private PELTERIAOpportunityFieldInfo[] m_oppFieldInfoList;
        private DTOOpportunityFieldInfo[] m_dtoOppFieldInfoList;

        private bool m_isBrowseUser = false;
        #endregion //private/public variables

        #region constructor/destructor

        /// <summary>
        /// Sets the defaults explicitly, repeating several field initializers. Processes, statuses,
        /// field lists and user lists are not assigned here and stay null.
        /// </summary>
        public SyncProfile()
        {
            m_profileID = "";
            m_profileName = "Default";
            m_userFullName = "";    //2.7.1

            m_syncAllContacts = false;
            m_syncActivities = true;
            m_groupsToSyncGuids = null;
            m_groupForNewContactsGuid = "";

            m_NHTypesToSync = null;
            m_noHToSync = NumberHToSync.None;
            m_noNToSync = NumberNToSync.None;

            m_activityTypesToSync = null;
            // Activity window defaults: SyncActivitiesFor NextXXXDays, no start limit, and an end
            // at NextSixMonths.
            m_syncActivitiesFor = SyncActivitiesFor.NextXXXDays;
            m_syncStartBefore = SyncStartBefore.NoStart;
            m_syncEndAfter = SyncEndAfter.NextSixMonths;
            m_syncClearedActivities = false;
            
            m_syncSecondaryContacts = false;

            m_alwaysSyncContactsCreatedByPELTERIA = true;
            // Computed once at construction, so profiles built at different times get different
            // default dates.
            m_filterActivitiesStartDate = DateTime.Now.AddMonths(-6);
            m_isSyncScopeChanged = false;

            m_oneWaySync = false;
            m_allowExport = true;
            m_allowImport = true;
            m_allowcalendarExport = true;
            m_allowcalendarImport = true;
            m_allowSendAllData = true; 
            m_isOneWaySyncChanged = false;
            m_isAllowExportChanged = false;
            m_securityPurchased = false;
            m_isAllowImportChanged = false;
            m_isAllowCalendarExportChanged = false;
            m_isAllowCalendarImportChanged = false;
            m_isAllowSendAllDataChanged = false;
            m_mapQSalesFields = false;
            m_syncOpportunities = false;
            m_syncProducts = true;
            m_isSyncProductsChanged = false;
            m_isBrowseUser = false;
    #endregion //constructor/destructor
        }


        /// <summary>
        /// Only suppresses finalization; nothing is released, so the profile stays usable
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #region accessors

        public string id
        {
            get { return m_profileID; }
            set { m_profileID = value; }
        }

        /// <summary>
        /// Also returned by ToString and NodeText, so it is the label shown wherever the profile is
        /// turned into text.
        /// </summary>
        public string Name
        {
            get { return m_profileName; }
            set { m_profileName = value; }
        }

        public bool SyncAllContacts
        {
            get { return m_syncAllContacts; }
            set { m_syncAllContacts = value; }
        }

        public bool SyncActivities
        {
            get { return m_syncActivities; }
            set { m_syncActivities = value; }
        }

        public bool SyncClearedActivities
        {
            get { return m_syncClearedActivities; }
            set { m_syncClearedActivities = value; }
        }
        /// <summary>
        /// The array is returned and stored by reference, so changing its elements changes the
        /// profile itself.
        /// </summary>
        public string[] GroupsToSyncGUIDs
        {
            get { return m_groupsToSyncGuids; }
            set { m_groupsToSyncGuids = value; }
        }

        public string GroupForNewContactsGUID
        {
            get { return m_groupForNewContactsGuid; }
            set { m_groupForNewContactsGuid = value; }
        }

        public PELTERIANoteHistoryType[] NHTypesToSync
        {
            get { return m_NHTypesToSync; }
            set { m_NHTypesToSync = value; }
        }

        public NumberHToSync NumberHToSync
        {
            get { return m_noHToSync; }
            set { m_noHToSync = value; }
        }

        public NumberNToSync NumberNToSync
        {
            get { return m_noNToSync; }
            set { m_noNToSync = value; }
        }

        public PELTERIAActivityType[] ActivityTypesToSync
        {
            get { return m_activityTypesToSync; }
            set { m_activityTypesToSync = value; }
        }

        public SyncActivitiesFor SyncActivitiesFor
        {
            get { return m_syncActivitiesFor; }
            set { m_syncActivitiesFor = value; }
        }

        public SyncStartBefore SyncActivitiesStarting
        {
            get { return m_syncStartBefore; }
            set { m_syncStartBefore = value; }
        }

        public SyncEndAfter SyncActivitiesEnding
        {
            get { return m_syncEndAfter; }
            set { m_syncEndAfter = value; }
        }

        public bool MapQSalesFields
        {
            get { return m_mapQSalesFields; }
            set { m_mapQSalesFields = value; }
        }

        /// <summary>
        /// Returns Name, which lets text-based lists and debug output show the profile by name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        //2.7.1
        public string FullName
        {
            get { return m_userFullName; }
            set { m_userFullName = value; }
        }

        public bool OneWaySync
        {
            get { return m_oneWaySync; }
            set { m_oneWaySync = value; }
        }

        public bool AllowExport
        {
            get { return m_allowExport; }
            set { m_allowExport = value; }
        }

        public bool AllowImport
        {
            get { return m_allowImport; }
            set { m_allowImport = value; }
        }

        public bool AllowCalendarExport
        {
            get { return m_allowcalendarExport; }
            set { m_allowcalendarExport = value; }
        }

        public bool AllowCalendarImport
        {
            get { return m_allowcalendarImport; }
            set { m_allowcalendarImport = value; }
        }        

        public bool AllowSendAllData
        {
            get { return m_allowSendAllData; }
            set { m_allowSendAllData = value; }
        }

        public bool SyncOpportunities
        {
            get { return m_syncOpportunities; }
            set { m_syncOpportunities = value; }
        }

        public bool SyncProducts
        {
            get { return m_syncProducts; }
            set { m_syncProducts = value; }
        }

        public PELTERIAProcess[] ProcessesToSync
        {
            get { return m_processesToSync; }
            set { m_processesToSync = value; }
        }

        public string[] StatusesToSync
        {
            get { return m_statusToSync; }
            set { m_statusToSync = value; }
        }

        /// <summary>
        /// Serialized to XML together with OpportunityFieldInfoList, unlike the DTO lists, which
        /// are marked XmlIgnore.
        /// </summary>
        public PELTERIAFieldInfo[] FieldInfoList
        {
            get { return m_fieldInfoList; }
            set { m_fieldInfoList = value; }
        }

        //For those that we don't send to the handheld.
        [XmlIgnore]
        public DTOFieldInfo[] DTOFieldInfoList
        {
            get { return m_dtoFieldInfoList; }
            set { m_dtoFieldInfoList = value; }
        }

        public PELTERIAOpportunityFieldInfo[] OpportunityFieldInfoList
        {
            get { return m_oppFieldInfoList; }
            set { m_oppFieldInfoList = value; }
        }

        //For those that we don't send to the handheld.
        [XmlIgnore]
        public DTOOpportunityFieldInfo[] DTOOpportunityFieldInfoList
        {
            get { return m_dtoOppFieldInfoList; }
            set { m_dtoOppFieldInfoList = value; }
        }

        /// <summary>
        /// The change flags are plain storage: no setter in this class raises them when the related
        /// setting changes.
        /// </summary>
        public bool IsSyncingScopeChanged
        {
            get { return m_isSyncScopeChanged; }
            set { m_isSyncScopeChanged = value; }
        }

        public bool IsOneWaySyncChanged
        {
            get { return m_isOneWaySyncChanged; }
            set { m_isOneWaySyncChanged = value; }
        }

        public bool IsAllowExportChanged
        {
            get { return m_isAllowExportChanged; }
            set { m_isAllowExportChanged = value; }
        }

        public bool IsAllowImportChanged
        {
            get { return m_isAllowImportChanged; }
            set { m_isAllowImportChanged = value; }
        }

        public bool IsAllowCalendarExportChanged
        {
            get { return m_isAllowCalendarExportChanged; }
            set { m_isAllowCalendarExportChanged = value; }
        }

        public bool IsAllowCalendarImportChanged
        {
            get { return m_isAllowCalendarImportChanged; }
            set { m_isAllowCalendarImportChanged = value; }
        }      

        public bool IsAllowSendAllDataChanged
        {
            get { return m_isAllowSendAllDataChanged; }
            set { m_isAllowSendAllDataChanged = value; }
        }
        public bool IsSyncProductsChanged
        {
            get { return m_isSyncProductsChanged; }
            set { m_isSyncProductsChanged = value; }
        }

        public bool IsBrowseUser
        {
            get { return m_isBrowseUser; }
            set { m_isBrowseUser = value; }
        }
        //2.7.5
        public AccountTypeName AccountTypeName
        {
            get { return m_accTypeName; }
            set { m_accTypeName = value; }
        }

        public bool SecurityPurchased
        {
            get { return m_securityPurchased; }
            set { m_securityPurchased = value; }
        }

        public PELTERIAPlusType PELTERIAPlusType
        {
            get { return m_pelteriaPlusType; }
            set { m_pelteriaPlusType = value; }
        }

        public bool SyncSecondaryContacts
        {
            get { return m_syncSecondaryContacts; }
            set { m_syncSecondaryContacts = value; }
        }

        /// <summary>
        /// Null until assigned, and Clone copies only the array, not the DBUserInfo objects in it.
        /// </summary>
        public DBUserInfo[] UserInfoList //8.0.3.6
        {
            get { return m_userInfoList; }
            set { m_userInfoList = value; }
        }

        public DBOpportunityUserInfo[] OpportunityUserInfoList
        {
            get { return m_userOppInfoList; }
            set { m_userOppInfoList = value; }
        }
        #endregion accessors

        #region ISync Filter Interface

        // 2.6.0 include filter options
        public bool FilterByActivitesStartDate
        {
            get { return m_filterByActivitiesStartDate; }
            set { m_filterByActivitiesStartDate = value; }
        }
        /// <summary>
        /// Paired with FilterByActivitesStartDate, which defaults to false; the date itself
        /// defaults to six months before construction.
        /// </summary>
        public DateTime FilterActivitiesStartDate
        {
            get { return m_filterActivitiesStartDate; }
            set { m_filterActivitiesStartDate = value; }
        }
        public bool FilterByOpenActivites
        {
            get { return m_filterByOpenActivities; }
            set { m_filterByOpenActivities = value; }
        }
        /// <summary>
        /// Defaults to true in the constructor, unlike the other filter switches.
        /// </summary>
        public bool AlwaysSyncContactsCreatedByPELTERIA
        {
            get { return m_alwaysSyncContactsCreatedByPELTERIA; }
            set { m_alwaysSyncContactsCreatedByPELTERIA = value; }
        }
        #endregion IFilter interface

        /// <summary>
        /// Always Profile; excluded from XML because it is fixed rather than stored.
        /// </summary>
        [XmlIgnore]
        public PELTERIANodeType NodeType
        {
            get { return (PELTERIANodeType.Profile); }
        }

        /// <summary>
        /// Derived from Name, so renaming the profile also changes its node text; excluded from
        /// XML.
        /// </summary>
        [XmlIgnore]
        public string NodeText
        {
            get { return (Name); }
        }
        #region IClonable member methods
        /// <summary>
        /// Builds a fresh profile and copies settings onto it. Arrays get new storage filled by
        /// Array.Copy, so reference-type elements such as PELTERIAOpportunityFieldInfo entries stay
        /// shared between both profiles. ProcessesToSync and StatusesToSync are assigned by
        /// reference, and the change flags are not copied.
        /// </summary>
        public object Clone()
        {
            SyncProfile clonedUser = new SyncProfile();

            if (ActivityTypesToSync != null)
            {
                clonedUser.ActivityTypesToSync = new PELTERIAActivityType[ActivityTypesToSync.Length];
                System.Array.Copy(ActivityTypesToSync, clonedUser.ActivityTypesToSync, ActivityTypesToSync.Length);
            }
            // Allocates the group and note-type arrays here; their contents are copied further
            // down, after the user lists.
            if (GroupsToSyncGUIDs != null)
                clonedUser.GroupsToSyncGUIDs = new string[GroupsToSyncGUIDs.Length];
            if (NHTypesToSync != null)
                clonedUser.NHTypesToSync = new PELTERIANoteHistoryType[NHTypesToSync.Length];

            if (UserInfoList != null)
            {
                clonedUser.UserInfoList = new DBUserInfo[UserInfoList.Length];
                System.Array.Copy(UserInfoList, clonedUser.UserInfoList, UserInfoList.Length);
            }

            if (OpportunityUserInfoList != null)
            {
                clonedUser.OpportunityUserInfoList = new DBOpportunityUserInfo[OpportunityUserInfoList.Length];
                System.Array.Copy(OpportunityUserInfoList, clonedUser.OpportunityUserInfoList, OpportunityUserInfoList.Length);
            }

            if (GroupsToSyncGUIDs != null)
                System.Array.Copy(GroupsToSyncGUIDs, clonedUser.GroupsToSyncGUIDs, GroupsToSyncGUIDs.Length);
            if (NHTypesToSync != null)
                System.Array.Copy(NHTypesToSync, clonedUser.NHTypesToSync, NHTypesToSync.Length);
            // Rebuilds the date from its ticks only, so the copy's Kind becomes Unspecified.
            clonedUser.FilterActivitiesStartDate = new DateTime(FilterActivitiesStartDate.Ticks);
            // These four strings are rebuilt from their characters, so each must be non-null or
            // ToCharArray throws NullReferenceException.
            clonedUser.FullName = new string(FullName.ToCharArray());
            clonedUser.GroupForNewContactsGUID = new string(GroupForNewContactsGUID.ToCharArray());
            clonedUser.Name = new string(Name.ToCharArray());
            clonedUser.id = new string(id.ToCharArray());
            clonedUser.AlwaysSyncContactsCreatedByPELTERIA = AlwaysSyncContactsCreatedByPELTERIA;
            clonedUser.FilterByActivitesStartDate = FilterByActivitesStartDate;
            clonedUser.FilterByOpenActivites = FilterByOpenActivites;
            clonedUser.NumberHToSync = NumberHToSync;
            clonedUser.NumberNToSync = NumberNToSync;
            clonedUser.SyncActivities = SyncActivities;
            clonedUser.SyncActivitiesEnding = SyncActivitiesEnding;
            clonedUser.SyncActivitiesFor = SyncActivitiesFor;
            clonedUser.SyncActivitiesStarting = SyncActivitiesStarting;
            clonedUser.SyncAllContacts = SyncAllContacts;
            clonedUser.MapQSalesFields = MapQSalesFields;
            clonedUser.AccountTypeName = AccountTypeName;

            
            clonedUser.SecurityPurchased =  SecurityPurchased;
            clonedUser.SyncOpportunities = SyncOpportunities; //OPP
            clonedUser.SyncProducts = SyncProducts;
            clonedUser.SyncClearedActivities = SyncClearedActivities;
            clonedUser.PELTERIAPlusType = PELTERIAPlusType;
            clonedUser.OneWaySync = OneWaySync;
            clonedUser.AllowExport = AllowExport;
            clonedUser.AllowImport = AllowImport;
            clonedUser.AllowCalendarExport = AllowCalendarExport;
            clonedUser.AllowCalendarImport = AllowCalendarImport;
            clonedUser.AllowSendAllData = AllowSendAllData;
            clonedUser.SyncSecondaryContacts = SyncSecondaryContacts;
            clonedUser.IsBrowseUser = IsBrowseUser;

            // Shared with the original: changing an element through either profile is seen by
            // both.
            clonedUser.ProcessesToSync = ProcessesToSync;
            clonedUser.StatusesToSync = StatusesToSync;

            // Shallow copy: the array is new but the PELTERIAFieldInfo elements are the same
            // objects.
            if (FieldInfoList != null)
            {
                clonedUser.FieldInfoList = new PELTERIAFieldInfo[FieldInfoList.Length];
                System.Array.Copy(FieldInfoList, clonedUser.FieldInfoList, FieldInfoList.Length);
            }

            if (DTOFieldInfoList != null)
            {
                clonedUser.DTOFieldInfoList = new DTOFieldInfo[DTOFieldInfoList.Length];
                System.Array.Copy(DTOFieldInfoList, clonedUser.DTOFieldInfoList, DTOFieldInfoList.Length);
            }

            if (OpportunityFieldInfoList != null)
            {
                clonedUser.OpportunityFieldInfoList = new PELTERIAOpportunityFieldInfo[OpportunityFieldInfoList.Length];
                System.Array.Copy(OpportunityFieldInfoList, clonedUser.OpportunityFieldInfoList, OpportunityFieldInfoList.Length);
            }

            // Checks the backing field, which is what the DTOOpportunityFieldInfoList property
            // returns.
            if (m_dtoOppFieldInfoList != null)
            {
                clonedUser.DTOOpportunityFieldInfoList = new DTOOpportunityFieldInfo[DTOOpportunityFieldInfoList.Length];
                System.Array.Copy(DTOOpportunityFieldInfoList, clonedUser.DTOOpportunityFieldInfoList, DTOOpportunityFieldInfoList.Length);
            }

            return clonedUser;
        }
        #endregion
    }

    /// <summary>
    /// Typed list of profiles over CollectionBase, and all storage goes through its List property.
    /// CollectionBase's default validation rejects null entries with ArgumentNullException.
    /// </summary>
    public class SyncProfilesList : CollectionBase
    {
        public SyncProfilesList()
            : base()
        {
        }

        public void Add(SyncProfile instance)
        {
            List.Add(instance);
        }

        /// <summary>
        /// items must not be null. Elements are added in order, so a null element throws partway
        /// through and leaves the earlier ones added.
        /// </summary>
        public void Add(SyncProfile[] items)
        {
            foreach (SyncProfile p in items)
            {
                Add(p);
            }
        }

        /// <summary>
        /// Removes the first match by Equals; CollectionBase throws ArgumentException when the
        /// profile is not in the list.
        /// </summary>
        public void Remove(SyncProfile instance)
        {
            List.Remove(instance);
        }

        /// <summary>
        /// Read-only indexer; an index outside 0 to Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public SyncProfile this[Int32 index]
        {
            get
            {
                return (SyncProfile)List[index];
            }
        }
    }
        #endregion sync notes
}
