/*
 * Declares the sync log's contract as abstract members that a concrete logger implements: the
 * record of what each handheld already holds. The base itself supplies only the Dispose pattern.
 * The parameters show how records nest. A database name, a user GUID and the handheld user's name
 * scope everything. Contacts sit under a user; activities, notes/histories, opportunities and
 * secondary contacts sit under a contact; products sit under an opportunity; and exception dates
 * sit under an activity.
 */
using System;
using System.Collections;

using MelneBex.PELTERIA.DomainModel;

namespace MelneBex.PELTERIA.DBSyncLog
{
    /// <summary>
    /// The sync log: which databases, handheld users, contacts, activities, notes/histories,
    /// opportunities (and their products) and secondary contacts were sent to each handheld user,
    /// so that the next sync sends only changes and deletions. SQLiteSyncLogger and MSSqlSyncLogger keep it.
    /// The find methods (Is...Exist) answer the record's key, or -1 when there is none.
    /// </summary>
    public abstract class SyncLogger : IDisposable
    {
        public abstract void Connect();
        public abstract void Disconnect();
        /// <summary>
        /// Protected, so only implementations call it; it builds a connection string from a
        /// database name.
        /// </summary>
        protected abstract string createConnectionString(string databaseName);
        /// <summary>
        /// SyncLoggerFactory passes this string to SQLiteSyncLogSchema.CreateIfNew, which reads the
        /// file name from its Data Source, so the SQLite logger's string must name the log file.
        /// </summary>
        public abstract string ConnectionString { get; }
        public abstract string MasterConnectionString { get; }
        /// <summary>
        /// Declared as a begin/end pair, but the base keeps no transaction state, so nesting and
        /// rollback are left to the implementation.
        /// </summary>
        public abstract void StartTransaction();
        public abstract void EndTransaction();
        /// <summary>
        /// Declared in single and batch forms side by side: InsertDatabases takes an array of
        /// names, InsertDatabase one name.
        /// </summary>
        public abstract void InsertDatabase(string dbName);
        public abstract void InsertTriggerAndGeneratorForSecondaryContacts(string dbName);
        public abstract void InsertDatabases(string[] dbNames);
        /// <summary>
        /// A user row is identified by the user GUID, the database name and the handheld user's
        /// name together.
        /// </summary>
        public abstract void InsertUserGUID(string userGUID, string dbName, string pelteriaUserName);
        public abstract void InsertUserGUIDs(string[] userGUIDs, string dbName, string pelteriaUserName);
        /// <summary>
        /// The ForSendAllData variants carry an isLast flag that the plain Insert...GUID methods
        /// lack. This method, and one InsertContactGUIDForSendAllData overload, take whole
        /// PELTERIAContact arrays instead of a single GUID.
        /// </summary>
        public abstract void InsertActivityGUIDForSendAllActivities(PELTERIAContact[] contacts, string userGUID, string dbName, string pelteriaUserName, bool islast);
        public abstract void InsertContactGUIDForSendAllData(string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool islast);
        public abstract void InsertContactGUIDForSendAllData(PELTERIAContact[] contacts, string userGUID, string dbName, string pelteriaUserName, bool islast);
        public abstract void InsertContactGUIDs(string[] contactGUIDs, string userGUID, string dbName, string pelteriaUserName);
        public abstract void InsertContactGUID(string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        /// <summary>
        /// Activities also store an isCleared flag; UpdateActivityClearGUID changes that flag on an
        /// activity that is already logged.
        /// </summary>
        public abstract void InsertActivityGUIDForSendAllData(string activityGUID, bool isCleared, string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool islast);
        public abstract void InsertActivityGUID(string activityGUID, bool isCleared, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void UpdateActivityClearGUID(string activityGUID, bool isCleared, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        /// <summary>
        /// The cleared flags come in as a separate bool array beside the activity GUIDs.
        /// </summary>
        public abstract void InsertActivityGUIDs(string[] activityGUIDs, bool[] isCleared, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void InsertNHistoryGUIDForSendAllData(string nHistoryGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool isLast);
        public abstract void InsertNHistoryGUID(string nHistoryGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void InsertNHistoryGUIDs(string[] nHistoryGUIDs, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void InsertOpportunityGUIDForSendAllData(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool isLast);
        public abstract void InsertOpportunityGUID(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void InsertOpportunityGUIDs(string[] salesOppGUIDs, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void InsertOpportunityProductGUID(string oppProductGUID, string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        /// <summary>
        /// The parameter order differs from the neighbouring methods: contactId comes last, after
        /// isLast, instead of before userGUID, so positional calls must follow this order.
        /// </summary>
        public abstract void InsertOpportunityProductGUIDForSendAllData(string oppProductGUID, string salesOppGUID, string userGUID, string dbName, string pelteriaUserName, bool isLast, string contactId);
        public abstract void InsertSecondaryContactsGUIDForSendAllData(string secondaryContactGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool isLast);
        public abstract void InsertSecondaryContactGUID(string secondaryContactGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void InsertSecondaryContactGUIDs(string[] secondaryContactGUIDs, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        /// <summary>
        /// Exception dates belong to one activity under its contact and user; InsertExceptions
        /// takes several dates as an ArrayList.
        /// </summary>
        public abstract void InsertException(DateTime exceptionDate, string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void InsertExceptions(ArrayList exceptionDates, string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        /// <summary>
        /// deleteUserGUID decides whether the user's own row is removed too; syncSecondaryContacts
        /// reaches these deletes as it reaches the sync status methods.
        /// </summary>
        public abstract void DeleteALLDataForUser(string userGUID, string dbName, bool deleteUserGUID, bool syncSecondaryContacts, string pelteriaUserName);
        public abstract void DeleteALLActivitiesForUser(string userGUID, string dbName, bool deleteUserGUID, bool syncSecondaryContacts, string pelteriaUserName);
        public abstract void DeleteAllDataForContact(string contactGUID, string userGUID, string dbName, bool syncSecondaryContacts, string pelteriaUserName);
        public abstract void DeleteDatabase(string dbName);
        public abstract void DeleteAllDatabases();
        public abstract void DeleteUserGUID(string userGUID, string dbName, string pelteriaUserName);
        public abstract void DeleteUserGUIDs(string dbName);
        public abstract void DeleteContactGUID(string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void DeleteActivityGUID(string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void DeleteNHistoryGUID(string nHistoryGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void DeleteOpportunityGUID(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void DeleteOpportunityProductGUID(string oppProductGUID, string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void DeleteSecondaryContactGUID(string secondaryContactGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract void DeleteExceptions(string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        /// <summary>
        /// Takes no product GUID, unlike DeleteOpportunityProductGUID above; only the opportunity
        /// and its parents are given.
        /// </summary>
        public abstract void DeleteOpportunityProducts(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract long IsDBExist(string dbName);
        public abstract long IsUserGUIDExist(string userGUID, string dbName, string pelteriaUserName);
        public abstract long IsContactGUIDExist(string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract long IsActivityGUIDExist(string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        /// <summary>
        /// This overload also hands back the activity's isCleared flag through the ref argument.
        /// </summary>
        public abstract long IsActivityGUIDExist(string activityGUID, string contactGUID, string userGUID, string dbName, ref bool isCleared, string pelteriaUserName);
        public abstract long IsNHistoryGUIDExist(string nHistoryGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract long IsOpportunityGUIDExist(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract long IsOpportunityProductGUIDExist(string oppProductGUID, string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract long IsSecondaryContactGUIDExist(string secondaryContactGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        /// <summary>
        /// Each list answers the GUIDs logged under the given parent. The activity overload with a
        /// ref bool array also returns the cleared flags.
        /// </summary>
        public abstract string[] GetContactGUIDs(string userGUID, string dbName, string pelteriaUserName);
        public abstract string[] GetActivityGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract string[] GetActivityGUIDs(string contactGUID, string userGUID, string dbName, ref bool[] isCleared, string pelteriaUserName);
        public abstract ArrayList GetExceptions(string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract string[] GetNHistoryGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract string[] GetOpportunityGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract string[] GetOpportunityProductsGUIDs(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        public abstract string[] GetSecondaryContactGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName);
        /// <summary>
        /// The single form takes one user GUID and the plural form an array of them; each
        /// SyncLogInfo holds contacts with their activity and note/history GUIDs.
        /// </summary>
        public abstract SyncLogInfo GetUserSyncLogInfo(string userGUID, string dbName, string pelteriaUserName);
        public abstract SyncLogInfo[] GetUsersSyncLogInfo(string[] userGUIDs, string dbName, string pelteriaUserName);
        /// <summary>
        /// Primary keys can be removed and added again one table at a time, for contacts,
        /// activities, notes/histories, opportunities and opportunity products. The base does not
        /// require these calls to come in pairs.
        /// </summary>
        public abstract void RemovePrimaryKeyForContactsTable();
        public abstract void RemovePrimaryKeyForActivitiesTable();
        public abstract void RemovePrimaryKeyForNHistoriesTable();
        public abstract void RemovePrimaryKeyForOpportunitiesTable();
        public abstract void RemovePrimaryKeyForOpportunityProductsTable();
        public abstract void AddPrimaryKeyForContactsTable();
        public abstract void AddPrimaryKeyForActivitiesTable();
        public abstract void AddPrimaryKeyForNHistoriesTable();
        public abstract void AddPrimaryKeyForOpportunitiesTable();
        public abstract void AddPrimaryKeyForOpportunityProductsTable();
        /// <summary>
        /// The hashtable these Add...ToHashtable methods fill is not declared in the base, so where
        /// it lives and when it is read are left to the implementation. Each method takes the
        /// record's id with its parent ids; activities also take their isCleared flag.
        /// </summary>
        public abstract void AddNHToHashtable(string nHId, string contactID);
        public abstract void AddOpportunitiesToHashtable(string oppId, string contactID);
        public abstract void AddOpportunityProductsToHashtable(string oppProductId, string oppID, string contactId);
        public abstract void AddSecondaryContactsToHashtable(string scId, string contactID);
        public abstract void AddActivitiesToHashtable(string aId, string contactID, bool isCleared);
        public abstract void InserSecondaryContactsColumnsIfNotExist();
        /// <summary>
        /// Setting the status takes the counts in a UserSyncStatusInfo plus the handheld user's
        /// name. Reading and resetting take only the syncSecondaryContacts flag, and
        /// ResetDBSyncStatus narrows the reset to one database.
        /// </summary>
        public abstract void SetSyncStatus(UserSyncStatusInfo status, bool syncSecondaryContacts, string pelteriaUserName);
        public abstract string GetSyncStatus(bool syncSecondaryContacts);
        public abstract void ResetSyncStatus(bool syncSecondaryContacts);
        public abstract void ResetDBSyncStatus(string dbName, bool syncSecondaryContacts);
        public abstract string[] GetDBNames();
        public abstract string[] getUserGUIDsNotSynced(string dbName);

        /// <summary>
        /// Runs Dispose(true), then keeps any finalizer that a derived logger declares from
        /// running.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty in the base, so any cleanup belongs in an override.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
