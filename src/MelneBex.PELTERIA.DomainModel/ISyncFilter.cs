using MelneBex.PELTERIA.Shared;

using Newtonsoft.Json;

using System;
using System.Xml.Serialization;

namespace MelneBex.PELTERIA.DomainModel
{
    /// <summary>
    /// Members without XmlIgnore are written under their property names, so renaming one changes
    /// the stored settings format.
    /// </summary>
    public interface ISyncFilter
    {
        //From Database
        bool SyncAllContacts { get; set; }
        bool SyncActivities { get; set; }
        bool SyncClearedActivities { get; set; }

        bool OneWaySync { get; set; }

        bool AllowExport { get; set; }
        bool AllowSendAllData { get; set; }

        bool AllowImport { get; set; }
        bool AllowCalendarExport { get; set; }
        bool AllowCalendarImport { get; set; }

        string[] GroupsToSyncGUIDs { get; set; }
        string GroupForNewContactsGUID { get; set; }

        PELTERIANoteHistoryType[] NHTypesToSync { get; set; }

        NumberHToSync NumberHToSync { get; set; }
        NumberNToSync NumberNToSync { get; set; }

        PELTERIAActivityType[] ActivityTypesToSync { get; set; }

        SyncActivitiesFor SyncActivitiesFor { get; set; }
        /// <summary>
        /// Property and enum type names differ here; the serialized name follows the property, not
        /// the type.
        /// </summary>
        SyncStartBefore SyncActivitiesStarting { get; set; }
        SyncEndAfter SyncActivitiesEnding { get; set; }

        string FullName { get; set; }

        PELTERIAFieldInfo[] FieldInfoList { get; set; }      // Used on user interface
        /// <summary>
        /// Not written to XML; after loading, rebuild it from FieldInfoList before it is passed to
        /// the INSERT.
        /// </summary>
        [XmlIgnore]
        DTOFieldInfo[] DTOFieldInfoList { get; set; }   // Used to pass to sql INSERT command, created from FieldInfoList

        bool MapQSalesFields { get; set; }              // Used with PELTERIAPlus for QuickSales

        bool SyncSecondaryContacts { get; set; }
        bool SyncOpportunities { get; set; }

        bool IsSyncProductsChanged { get; set; }
        bool SyncProducts { get; set; }

        PELTERIAOpportunityFieldInfo[] OpportunityFieldInfoList { get; set; }      // Used on user interface
        /// <summary>
        /// Also skipped in XML; rebuild it from OpportunityFieldInfoList after loading so both
        /// lists stay in step.
        /// </summary>
        [XmlIgnore]
        DTOOpportunityFieldInfo[] DTOOpportunityFieldInfoList { get; set; }   // Used to pass to sql INSERT command, created from OpportunityFieldInfoList

        PELTERIAProcess[] ProcessesToSync { get; set; }

        string[] StatusesToSync { get; set; }

        // These properties are used to determine if sync XML file is needed to be recreated (Sync status showing 'Do you want to update profile?')
        bool IsSyncingScopeChanged { get; set; }
        /// <summary>
        /// Each flag pairs with the matching setting above; leaving one unset hides that change
        /// from the profile update check.
        /// </summary>
        bool IsOneWaySyncChanged { get; set; }
        bool IsAllowExportChanged { get; set; }
        bool IsAllowSendAllDataChanged { get; set; }
        bool IsAllowImportChanged { get; set; }
        bool IsAllowCalendarExportChanged { get; set; }
        bool IsAllowCalendarImportChanged { get; set; }

        bool IsBrowseUser { get; set; }

        AccountTypeName AccountTypeName { get; set; }

        // PELTERIA+ (Mobile Sales, Batch Greeting) related properties
        bool SecurityPurchased { get; set; }            // paid for PELTERIA+ in OMS	
        PELTERIAPlusType PELTERIAPlusType { get; set; }           // DTO.OmsProduct.ProductType (DTOOmsProduct.OmsProduct)

        DBUserInfo[] UserInfoList { get; set; }
        DBOpportunityUserInfo[] OpportunityUserInfoList { get; set; }

        bool FilterByActivitesStartDate { get; set; }
        DateTime FilterActivitiesStartDate { get; set; }

        bool FilterByOpenActivites { get; set; }

        bool AlwaysSyncContactsCreatedByPELTERIA { get; set; }
    }
}
