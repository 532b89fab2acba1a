/*
 * Implements the DBGateway contract for GoldMine, with session handling as the only part routed
 * through GMAPIProxy. The gateway creates a single proxy lazily on first use and reuses it for
 * releasing and logging off. The connection state it reports comes from the proxy's static
 * IsLoggedOn flag, which every proxy in the process shares. The other members either do nothing or
 * return fixed values (null, empty strings, false, true, zero or a default object), so callers
 * must cope with empty results from almost every query.
 */
using System;
using System.Diagnostics;
using System.Collections;
using Act.Framework;
using Act.Framework.Users;
using MelneBex.Logging;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DBSyncLog;

namespace MelneBex.PELTERIA.DBManager.GMSDK
{
	public class GMSDKGateway : DBGateway
	{
		/// <summary>
		/// A single logger under the DBManager name, shared by all gateway instances.
		/// </summary>
		private static ILogger log = LogManager.GetLogger("DBManager");


		/// <summary>
		/// Backing field for the lazily built proxy. Read it through the GMAPIProxy property,
		/// because the field stays null until that property runs.
		/// </summary>
		private GMAPIProxy m_GMAPIProxy;


		#region Constructors
		public GMSDKGateway()
		{
			DBManager.GMSDK.GMSDKGateway.log.Info("DBManager:GoldMineSDKGatewayCreated");
		}
		#endregion

		#region Private Methods

		private GMAPIProxy GMAPIProxy
		{
			get 
			{
				// Built on first access, so a gateway that is never released or logged off never
				// creates a proxy.
				if (m_GMAPIProxy == null)
					m_GMAPIProxy = new GMAPIProxy();

				return m_GMAPIProxy;
			}
		}

		/// <summary>
		/// Sends UnloadBDE through the proxy. Release logs any failure to debug output and does not
		/// pass it on, so the caller sees no error.
		/// </summary>
		public override void ReleaseFramework()
		{
			this.GMAPIProxy.Release();
		}

		/// <summary>
		/// Callers receive null here and must not dereference the result.
		/// </summary>
		public override ActFramework GetActFramework()
		{
			return null;
		}

		/// <summary>
		/// Returns null for every ID, so callers must treat the user as absent.
		/// </summary>
		public  override User GetActUser(string ID)
		{
			return null;
		}

		/// <summary>
		/// Accepts the application object and keeps nothing from it.
		/// </summary>
		public override void SetApplicationObject(object oApplication)
		{
		}

		#endregion
        #region DBGateway

		/// <summary>
		/// Reads the proxy's static flag, so every gateway in the process reports the same state.
		/// </summary>
		public override bool IsConnectionLive 
		{
			get { return GMAPIProxy.IsLoggedOn;}
		}

		/// <summary>
		/// Thread aborts are logged and rethrown as they are. Any other exception is wrapped in
		/// PELTERIAInvalidLogonException. The return value is the shared logged-on flag, not the
		/// outcome of anything that depends on the credentials.
		/// </summary>
		public override bool LogOn(DBCredentials dbCredentials)
		{
			try
			{
			}
			catch(System.Threading.ThreadAbortException ex)
			{
				GMSDKGateway.log.Error("\tLogon Failed - thread aborted:" + ex.Message, ex);
				throw ex;
			}
			catch(Exception ex)
			{
				GMSDKGateway.log.Error("\tLogon Failed:" + ex.Message, ex);
				throw new PELTERIAInvalidLogonException("Goldmine Logon failed! Exception is:" + ex.Message);
			}

			return IsConnectionLive;
		}

		/// <summary>
		/// Reports success for any credentials without contacting GoldMine.
		/// </summary>
		public override bool TestLoginConnection(DBCredentials dbCredentials)
		{
			return true;
		}

		/// <summary>
		/// Logout is sent only while the shared flag says a session is live. Calling this before
		/// logging on therefore sends nothing.
		/// </summary>
		public override void LogOff()
		{
			if (IsConnectionLive)
			{
				GMAPIProxy.LogoutUser();
			}
		}

		/// <summary>
		/// Returns null and leaves errorMessage as the caller passed it.
		/// </summary>
		public override DBLoginInfo GetDBLoginInfo(DBCredentials dbCredentials, ref string errorMessage)
		{
			return null;
		}

		/// <summary>
		/// Returns a new default DBLoginInfo instead of null, so callers can read it without a null
		/// check.
		/// </summary>
		public override DBLoginInfo GetLastLoginInfo()
		{
			return new DBLoginInfo();
		}

		public override DBCultureInfo GetDBCultureInfo()
		{
			return null;
		}

		/// <summary>
		/// The user lists here and in the next two members all come back null.
		/// </summary>
		public override PELTERIAUser[] GetPELTERIAUserList()
		{
			return null;
		}

		public override DBUserInfo[] GetDBUserInfoList()
		{
			return null;
		}

		public override DBOpportunityUserInfo[] GetAllDBUserInfoList()
		{
			return null;
		}

		public override DBLoginInfo GetDBLoginInfo()
		{
			return null;
		}


		#region Groups

		/// <summary>
		/// Returns null, so a caller gets no inserted group back to read a GUID from.
		/// </summary>
		public override PELTERIAGroup InsertGroup(PELTERIAGroup pelteriaGroup)
		{
			return null;
		}

		public override PELTERIAGroup[] GetAllActGroups()
		{
			return null;
		}

		public override PELTERIAGroup[] GetPELTERIAGroupList()
		{
			return null;
		}

		public override PELTERIAGroup[] GetPELTERIAGroupList(string[] groupGUIDs)
		{
			return null;
		}

		/// <summary>
		/// Returns an empty string rather than null, so callers can compare it without a null
		/// check.
		/// </summary>
		public override string GetDefaultGroupGUIDForNewContacts()
		{
			return "";
		}

		public override PELTERIAGroup GetPELTERIAGroup(string groupGUID)
		{
			return null;
		}


		/// <summary>
		/// Does nothing, and no group is created.
		/// </summary>
		public override void CreateAutoSyncGroupForPELTERIAUser(string fullUserName)
		{
		}


		/// <summary>
		/// Ignores the supplied group list and returns null.
		/// </summary>
		public override PELTERIAGroup GetAutoSyncGroup(string fullUserName, PELTERIAGroup[] pelteriaGroupList)
		{
			return null;
		}

		#endregion


		#region Note and activity history
				
		/// <summary>
		/// Both history type lists come back null.
		/// </summary>
		public override PELTERIANoteHistoryType[] GetPELTERIANoteHistoryTypeList()
		{
			return null;
		}

		public override PELTERIANoteHistoryType[] GetDefaultHistoryTypes()
		{
			return null;
		}
		#endregion

		#region Contacts
		
		/// <summary>
		/// Reports every contact as not deleted, whatever GUID is passed.
		/// </summary>
		public override bool IsContactDeleted(string contactGuid)
		{
			return false;
		}

		public override PELTERIAContact GetPELTERIAContact(string contactGuid, SortedList mappedFieldsList)
		{
			return null;
		}
		
		/// <summary>
		/// Reports a count of zero contacts.
		/// </summary>
		public override int GetDBContactsNumber()
		{
			return 0;
		}

		/// <summary>
		/// Contact insert, update and delete all do nothing. The ref arguments come back exactly as
		/// passed.
		/// </summary>
		public override void InsertContact(ref PELTERIAContact pelteriaContact, PELTERIAGroup pelteriaGroup, SortedList mappedFieldList)
		{
		}

		public override void UpdateContact(ref PELTERIAContact pelteriaContact, SortedList mappedFieldList)
		{
		}

		public override void DeleteContact(PELTERIAContact pelteriaContact)
		{
		}

		/// <summary>
		/// Returns an empty name for any GUID.
		/// </summary>
		public override string GetContactFullName(string contactGuid)
		{
			return "";
		}

		/// <summary>
		/// Returns an empty ID and leaves userName as the caller passed it.
		/// </summary>
		public override string GetCurrentUserIDAndName(ref string userName)
		{
			return "";
		}

		/// <summary>
		/// Ignores the filter, every mode flag and every date and time string, and returns null.
		/// </summary>
		public override PELTERIAContact[] GetContacts(
			DTOFilter filter, 
			bool isSyncSecondaryContactsEnabled, SyncLogger syncLogger, bool syncClearedActivities, 
			bool isSendAllDataMode, PELTERIAUser pelteriaUser, string currentDbName, 
			bool isSendAllActivitiesMode,
			string stContactACTBDate, string stContactACTPlusDate, string stContactACTBTime, string stContactACTPlusTime, string stOppTime, string stOppDate
			)
		{
			return null;
		}

		/// <summary>
		/// Returns null for any set of GUIDs.
		/// </summary>
		public override PELTERIAContact[] GetDeletedContacts(string[] contactGuids)
		{
			return null;
		}


		/// <summary>
		/// Returns null and leaves clearedActivities as the caller passed it.
		/// </summary>
		public override PELTERIAActivity[] GetDeletedAndClearedActivities(string contactGuid, string userGuid, string[] activityGuids, ref PELTERIAActivity[] clearedActivities, AccountTypeName accTypeName)
		{
			return null;
		}

		/// <summary>
		/// The deleted note history, opportunity and opportunity product lookups all return null
		/// for any input.
		/// </summary>
		public override PELTERIANoteHistory[] GetDeletedNoteHistories(string contactGuid, string[] noteHistoriesGuids, DTOFilter filter)
		{
			return null;
		}

		public override PELTERIAOpportunity[] GetDeletedOpportunities(string contactGuid, string[] noteHistoriesGuids)
		{
			return null;

		}
		public override PELTERIAOpportunityProduct[] GetDeletedOpportunityProducts(string contactGuid, string[] noteHistoriesGuids)
		{
			return null;
		}

		#endregion

		#region Activities

		/// <summary>
		/// Returns true for every GUID, the opposite of IsContactDeleted, so a caller checking
		/// activity state treats every activity as deleted.
		/// </summary>
		public override bool IsActivityDeleted(string activityGuid)
		{
			return true;
		}


		/// <summary>
		/// Returns null for the default activity types.
		/// </summary>
		public override PELTERIAActivityType[] GetDefaultActivityTypes()
		{
			return null;
		}

		/// <summary>
		/// Activity insert, update and delete do nothing. The ref activity is left unchanged.
		/// </summary>
		public override void InsertActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName)
		{
		}

		public override void UpdateActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName)
		{
		}
				

		public override void DeleteActivity(PELTERIAActivity pelteriaActivity, string contactGuid)
		{
		}


		#endregion

		#region Note and Activity History -------------------------------------
		/// <summary>
		/// The activity type and priority lists both come back null.
		/// </summary>
		public override PELTERIAActivityType[] GetPELTERIAActivityTypeList()
		{
			return null;
		}

		public override PELTERIAPriority[] GetPELTERIAPriorities()
		{
			return null;
		}

		/// <summary>
		/// Returns null for any note history GUID, whatever the value of isNote.
		/// </summary>
		public override PELTERIANoteHistory GetPELTERIANoteHistory(string noteHistoryGuid, PELTERIAContact pelteriaContact, bool isNote)
		{
			return null;
		}

		/// <summary>
		/// Note history insert, update and delete do nothing. The ref argument is left as passed.
		/// </summary>
		public override void InsertNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
		}

		public override void UpdateNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
		}

		public override void DeleteNoteHistory(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
		}
		#endregion

		#region Opportunities

		/// <summary>
		/// Opportunity insert, update and delete do nothing. The parameter named
		/// pelteriaNoteHistory holds an opportunity.
		/// </summary>
		public override void InsertOpportunity(ref PELTERIAOpportunity pelteriaNoteHistory, PELTERIAContact pelteriaContact, SortedList mappedFieldsList)
		{
		}

		public override void UpdateOpportunity(ref PELTERIAOpportunity pelteriaNoteHistory, PELTERIAContact pelteriaContact, SortedList mappedFieldsList)
		{
		}

		public override void DeleteOpportunity(PELTERIAOpportunity pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
		}

		#endregion

		#region Opportunities and Stages -------------------------------------
		/// <summary>
		/// Returns null for the process list.
		/// </summary>
		public override PELTERIAProcess[] GetPELTERIAProcessList()
		{
			return null;
		}
		#endregion

		#region Opportunity Products

		/// <summary>
		/// Returns null for the product list.
		/// </summary>
		public override PELTERIAProduct[] GetPELTERIAProducts()
		{
			return null;
		}

		/// <summary>
		/// Ignores every argument, including the filter and the logger, and returns null.
		/// </summary>
		public override PELTERIAOpportunity GetPELTERIAOpportunity(
			string oppGuid, 
			SortedList mappedFieldsList, 
			DTOFilter filter, 
			string pelteriaContactGUID, string currentUserGUID, string dbName, 
			SyncLogger syncLogger, string pelteriaUserName, bool isSendAllData)
		{
			return null;
		}

		/// <summary>
		/// Opportunity product insert, update and delete do nothing.
		/// </summary>
		public override void InsertOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact)
		{
		}

		public override void UpdateOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact)
		{
		}

		public override void DeleteOpportunityProduct(PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpp, PELTERIAContact pelteriaContact)
		{
		}

		#endregion

		#region Secondary C and Activity Att

		/// <summary>
		/// Returns null for any source object.
		/// </summary>
		public override PELTERIASecondaryContact GetPELTERIASecondaryContact(object oSecContacts)
		{
			return null;
		}

		/// <summary>
		/// Secondary contact insert, update and delete do nothing.
		/// </summary>
		public override void InsertSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
		{
		}

		public override void UpdateSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
		{
		}

		public override void DeleteSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
		{
		}

		/// <summary>
		/// Returns null for any contact and GUID list.
		/// </summary>
		public override PELTERIASecondaryContact[] GetDeletedSecondaryContacts(string contactGuid, string[] secondaryContactsGuids)
		{
			return null;
		}
		#endregion

		#region CollectCustomerFields

		/// <summary>
		/// Contact field structures and custom fields come back null.
		/// </summary>
		public override PELTERIAFieldStruct GetContactFieldStruct(string dbFieldName)
		{
			return null;
		}


		public override ArrayList GetContactCustomFields()
		{
			return null;
		}

		/// <summary>
		/// Returns an empty name regardless of both inputs.
		/// </summary>
		public override string GetQSalesFieldRealName(string dbName, string realName)
		{
			return "";
		}
		#endregion

		/// <summary>
		/// Opportunity field structures and custom fields come back null, as the contact ones do.
		/// </summary>
		public override PELTERIAFieldStruct GetOpportunityFieldStruct(string dbFieldName)
		{
			return null;
		}

		public override ArrayList GetOpportunityCustomFields()
		{
			return null;
		}

		/// <summary>
		/// Does nothing, and no field is added to any table.
		/// </summary>
		public override void AddIsCreatedByPELTERIAFieldToContactTable()
		{
		}

        #endregion
    }
}
