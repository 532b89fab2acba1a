/*
 * Declares, as abstract members, what every CRM gateway must provide: log-on, users, groups,
 * contacts, activities, notes and histories, opportunities, secondary contacts and field
 * descriptions. The base also keeps the small per-sync state that all gateways share. That state
 * is a RegistryCache of records already built, plus two activity lists that the base never fills
 * and that callers set and read through properties. ClearRegistry empties the cache in place, and
 * Dispose(true) clears it and drops both lists. A derived gateway that overrides Dispose(bool)
 * keeps that cleanup only by calling the base.
 */
using System;
using System.Collections;
using Act.Framework;
using Act.Framework.Users;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DBSyncLog;

namespace MelneBex.PELTERIA.DBManager
{
	/// <summary>
	/// The database gateway: what the PELTERIA programs read from and write to a CRM database
	/// (ACT! through ACTSDKGateway, GoldMine through GMSDKGateway). DBGatewayFactory makes the
	/// one DBManager.dll.config names.
	/// </summary>
	public abstract class DBGateway : IDisposable
	{
		/// <summary>
		/// Starts as "" and the setter turns null into "", so CurrentHost never returns null.
		/// </summary>
		private string m_currentHost = "";
		/// <summary>
		/// Made once per gateway and never replaced; ClearRegistry and Dispose only empty it, so a
		/// reference taken from Registry stays the gateway's cache for its whole life.
		/// </summary>
		private RegistryCache m_registry = new RegistryCache();
		/// <summary>
		/// Both lists start null and stay null until a caller assigns them; the base never reads
		/// them.
		/// </summary>
		private ArrayList m_activitiesScheduledForUsers = null;
		private ArrayList m_activitiesScheduledByUsers = null;

		/// <summary>
		/// Protected, so only a derived gateway can be constructed.
		/// </summary>
		protected DBGateway()
		{
		}

		#region Properties

		/// <summary>The host of the database server the gateway logged on to ("" for a local file).</summary>
		public string CurrentHost
		{
			get { return m_currentHost; }
			set { m_currentHost = value == null ? "" : value; }
		}

		/// <summary>Name of the database the gateway is logged on to.</summary>
		public virtual string CurrentDatabaseName
		{
			// The base answers "" for the database name, user name and user ID, so a gateway that
			// does not override these reports them as empty.
			get { return ""; }
		}

		/// <summary>Log-on name of the database user the gateway is logged on as.</summary>
		public virtual string CurrentUserName
		{
			get { return ""; }
		}

		/// <summary>ID of the logged-on user's own record.</summary>
		public virtual string CurrentUserID
		{
			get { return ""; }
		}

		/// <summary>The records read in this sync, by id, so that each is built once.</summary>
		public RegistryCache Registry
		{
			// Returns the same instance on every call.
			get { return m_registry; }
		}

		/// <summary>Activities scheduled for the synced users, read once per sync (the sync engine resets it).</summary>
		public ArrayList ActivitiesScheduledForUsers
		{
			get { return m_activitiesScheduledForUsers; }
			set { m_activitiesScheduledForUsers = value; }
		}

		/// <summary>Activities scheduled by the synced users, read once per sync (the sync engine resets it).</summary>
		public ArrayList ActivitiesScheduledByUsers
		{
			get { return m_activitiesScheduledByUsers; }
			set { m_activitiesScheduledByUsers = value; }
		}

		/// <summary>
		/// Empties the cache's tables without replacing the cache, so records read afterwards are
		/// built again.
		/// </summary>
		public void ClearRegistry()
		{
			m_registry.ClearTables();
		}

		#endregion

		#region Framework

		public abstract void ReleaseFramework();
		/// <summary>
		/// These return ACT! SDK types yet are abstract, so every derived gateway must implement
		/// them, whatever CRM it talks to.
		/// </summary>
		public abstract ActFramework GetActFramework();
		public abstract User GetActUser(string ID);
		public abstract void SetApplicationObject(object oApplication);

		#endregion

		#region Log on

		public abstract bool IsConnectionLive { get; }
		public abstract bool LogOn(DBCredentials dbCredentials);
		public abstract bool TestLoginConnection(DBCredentials dbCredentials);
		public abstract void LogOff();
		/// <summary>
		/// This overload takes credentials and hands an error text back through the ref argument;
		/// the parameterless overloads take no credentials.
		/// </summary>
		public abstract DBLoginInfo GetDBLoginInfo(DBCredentials dbCredentials, ref string errorMessage);
		public abstract DBLoginInfo GetDBLoginInfo();
		public abstract DBLoginInfo GetLastLoginInfo();
		public abstract DBCultureInfo GetDBCultureInfo();
		/// <summary>
		/// Returns the ID and hands the user name back through the ref argument.
		/// </summary>
		public abstract string GetCurrentUserIDAndName(ref string userName);

		#endregion

		#region Users

		public abstract PELTERIAUser[] GetPELTERIAUserList();
		public abstract DBUserInfo[] GetDBUserInfoList();
		public abstract DBOpportunityUserInfo[] GetAllDBUserInfoList();

		#endregion

		#region Groups

		public abstract PELTERIAGroup InsertGroup(PELTERIAGroup pelteriaGroup);
		public abstract PELTERIAGroup[] GetAllActGroups();
		public abstract PELTERIAGroup[] GetPELTERIAGroupList();
		public abstract PELTERIAGroup[] GetPELTERIAGroupList(string[] groupGUIDs);
		public abstract string GetDefaultGroupGUIDForNewContacts();
		public abstract PELTERIAGroup GetPELTERIAGroup(string groupGUID);
		public abstract void CreateAutoSyncGroupForPELTERIAUser(string fullUserName);
		public abstract PELTERIAGroup GetAutoSyncGroup(string fullUserName, PELTERIAGroup[] pelteriaGroupList);

		#endregion

		#region Contacts

		public abstract bool IsContactDeleted(string contactGuid);
		public abstract PELTERIAContact GetPELTERIAContact(string contactGuid, SortedList mappedFieldsList);
		public abstract int GetDBContactsNumber();
		/// <summary>
		/// Insert and update take the record by ref so the gateway can write into the caller's
		/// variable, as the ACT! InsertOpportunity does with the new id and UpdateType.
		/// </summary>
		public abstract void InsertContact(ref PELTERIAContact pelteriaContact, PELTERIAGroup pelteriaGroup, SortedList mappedFieldList);
		public abstract void UpdateContact(ref PELTERIAContact pelteriaContact, SortedList mappedFieldList);
		public abstract void DeleteContact(PELTERIAContact pelteriaContact);
		public abstract string GetContactFullName(string contactGuid);
		/// <summary>
		/// The date and time bounds arrive as strings, so each gateway parses them itself.
		/// </summary>
		public abstract PELTERIAContact[] GetContacts(
			DTOFilter filter,
			bool isSyncSecondaryContactsEnabled, SyncLogger syncLogger, bool syncClearedActivities,
			bool isSendAllDataMode, PELTERIAUser pelteriaUser, string currentDbName,
			bool isSendAllActivitiesMode,
			string stContactACTBDate, string stContactACTPlusDate, string stContactACTBTime, string stContactACTPlusTime, string stOppTime, string stOppDate);
		public abstract PELTERIAContact[] GetDeletedContacts(string[] contactGuids);
		/// <summary>
		/// Deleted activities come back as the return value, and cleared ones through the ref
		/// array.
		/// </summary>
		public abstract PELTERIAActivity[] GetDeletedAndClearedActivities(string contactGuid, string userGuid, string[] activityGuids, ref PELTERIAActivity[] clearedActivities, AccountTypeName accTypeName);
		public abstract PELTERIANoteHistory[] GetDeletedNoteHistories(string contactGuid, string[] noteHistoriesGuids, DTOFilter filter);
		public abstract PELTERIAOpportunity[] GetDeletedOpportunities(string contactGuid, string[] oppGuids);
		public abstract PELTERIAOpportunityProduct[] GetDeletedOpportunityProducts(string oppGuid, string[] oppProductsGuids);

		#endregion

		#region Activities

		public abstract bool IsActivityDeleted(string activityGuid);
		public abstract PELTERIAActivityType[] GetDefaultActivityTypes();
		public abstract PELTERIAActivityType[] GetPELTERIAActivityTypeList();
		public abstract PELTERIAPriority[] GetPELTERIAPriorities();
		public abstract void InsertActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName);
		public abstract void UpdateActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName);
		public abstract void DeleteActivity(PELTERIAActivity pelteriaActivity, string contactGuid);

		#endregion

		#region Notes and histories

		public abstract PELTERIANoteHistoryType[] GetPELTERIANoteHistoryTypeList();
		public abstract PELTERIANoteHistoryType[] GetDefaultHistoryTypes();
		public abstract PELTERIANoteHistory GetPELTERIANoteHistory(string noteHistoryGuid, PELTERIAContact pelteriaContact, bool isNote);
		public abstract void InsertNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact);
		public abstract void UpdateNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact);
		public abstract void DeleteNoteHistory(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact);

		#endregion

		#region Opportunities and products

		public abstract void InsertOpportunity(ref PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact, SortedList mappedFieldsList);
		public abstract void UpdateOpportunity(ref PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact, SortedList mappedFieldsList);
		public abstract void DeleteOpportunity(PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact);
		public abstract PELTERIAProcess[] GetPELTERIAProcessList();
		public abstract PELTERIAProduct[] GetPELTERIAProducts();
		public abstract PELTERIAOpportunity GetPELTERIAOpportunity(
			string oppGuid,
			SortedList mappedFieldsList,
			DTOFilter filter,
			string pelteriaContactGUID, string currentUserGUID, string dbName,
			SyncLogger syncLogger, string pelteriaUserName, bool isSendAllData);
		/// <summary>
		/// Products are always passed with their opportunity and its contact. The ACT! delete finds
		/// the opportunity through that contact first, so a wrong contact makes the call do
		/// nothing.
		/// </summary>
		public abstract void InsertOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact);
		public abstract void UpdateOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact);
		public abstract void DeleteOpportunityProduct(PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpp, PELTERIAContact pelteriaContact);

		#endregion

		#region Secondary contacts

		public abstract PELTERIASecondaryContact GetPELTERIASecondaryContact(object oSecContacts);
		public abstract void InsertSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact);
		public abstract void UpdateSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact);
		public abstract void DeleteSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact);
		public abstract PELTERIASecondaryContact[] GetDeletedSecondaryContacts(string contactGuid, string[] secondaryContactsGuids);

		#endregion

		#region Fields

		public abstract PELTERIAFieldStruct GetContactFieldStruct(string dbFieldName);
		public abstract ArrayList GetContactCustomFields();
		public abstract string GetQSalesFieldRealName(string dbName, string realName);
		public abstract PELTERIAFieldStruct GetOpportunityFieldStruct(string dbFieldName);
		public abstract ArrayList GetOpportunityCustomFields();
		public abstract void AddIsCreatedByPELTERIAFieldToContactTable();

		#endregion

		#region IDisposable

		/// <summary>
		/// Runs the managed cleanup, then tells the GC not to run a finalizer, in case a derived
		/// class declares one.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the disposing path does any work; called with false, this method does nothing,
		/// because the cache and the lists are managed objects.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ClearRegistry();
				m_activitiesScheduledForUsers = null;
				// After Dispose, both activity-list properties return null until they are set
				// again.
				m_activitiesScheduledByUsers = null;
			}
		}

		#endregion
	}
}
