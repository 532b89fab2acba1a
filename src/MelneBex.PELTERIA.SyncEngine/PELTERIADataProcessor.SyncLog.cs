/*
 * Keeps the sync log in step with what is sent and received: per database, user and contact, it
 * records which ACT! records a user's handheld holds. The log's Is...Exist lookups return -1 for
 * an absent entry. Entries are created parent first (database, user, contact, then children) and
 * removed children first. Send-all paths fill the log in bulk, and UpdateSyncLogger adds and
 * removes entries after a sync. DetectDeletedEntities compares the log with ACT! and appends
 * deletions to the outgoing data. Failures are thrown as the exception DataError builds, tagged
 * with a SyncErrorCategory.
 */
using System;
using System.Collections;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.ConfigurationManager;

namespace MelneBex.PELTERIA.SyncEngine
{
	/// <summary>
	/// The sync log (SyncLogger): the ACT! records each user's handheld has, by database, user and contact.
	/// </summary>
	public partial class PELTERIADataProcessor
	{
		#region Fill and clear

		/// <summary>
		/// Send All Data: the log of the user becomes everything sent.
		/// </summary>
		public void PopulateSyncLogger(string dbName, string userGUID, PELTERIADataHolder pelteriaDataHolder, string pelteriaUserName)
		{
			try
			{
				// The database and user entries must exist before contact entries can be inserted
				// under them.
				EnsureUserInSyncLogger(dbName, userGUID, pelteriaUserName);
				m_syncLogger.InsertContactGUIDForSendAllData(pelteriaDataHolder.contacts, userGUID, dbName, pelteriaUserName, true);
			}
			catch (Exception ex)
			{
				// DataError returns the exception to throw, so the original failure goes out
				// wrapped with the SyncLoggerUpdatingFailed category.
				throw DataError(ex, SyncErrorCategory.SyncLoggerUpdatingFailed, "PopulateSyncLogger", null);
			}
		}

		/// <summary>
		/// Send All Activities: the activities sent are logged under their contacts.
		/// </summary>
		public void PopulateSyncLoggerForActivities(string dbName, string userGUID, PELTERIADataHolder pelteriaDataHolder, string pelteriaUserName)
		{
			try
			{
				EnsureUserInSyncLogger(dbName, userGUID, pelteriaUserName);
				// Contacts missing from the log are added first, so the activities inserted next
				// have a parent entry.
				foreach (PELTERIAContact contact in pelteriaDataHolder.contacts)
					if (m_syncLogger.IsContactGUIDExist(contact.id, userGUID, dbName, pelteriaUserName) == -1)
						m_syncLogger.InsertContactGUID(contact.id, userGUID, dbName, pelteriaUserName);
				m_syncLogger.InsertActivityGUIDForSendAllActivities(pelteriaDataHolder.contacts, userGUID, dbName, pelteriaUserName, true);
			}
			catch (Exception ex)
			{
				throw DataError(ex, SyncErrorCategory.SyncLoggerUpdatingFailed, "PopulateSyncLoggerForActivities", null);
			}
		}

		/// <summary>
		/// Forgets what the user's handheld has (all its data is sent again, or erased); deleteUserGUID
		/// also drops the user.
		/// </summary>
		public void ClearSyncLoggerForUser(string dbName, PELTERIAUser pelteriaUser, bool deleteUserGUID, bool isSyncSecondaryContactsEnabled)
		{
			// A user who has never been logged has nothing to clear, and the delete is not called.
			if (m_syncLogger.IsUserGUIDExist(pelteriaUser.id, dbName, pelteriaUser.PELTERIAUserName) == -1)
				return;
			m_syncLogger.DeleteALLDataForUser(pelteriaUser.id, dbName, deleteUserGUID, isSyncSecondaryContactsEnabled, pelteriaUser.PELTERIAUserName);
		}

		public void ClearSyncLoggerForUserActivities(string dbName, PELTERIAUser pelteriaUser, bool deleteUserGUID, bool isSyncSecondaryContactsEnabled)
		{
			if (m_syncLogger.IsUserGUIDExist(pelteriaUser.id, dbName, pelteriaUser.PELTERIAUserName) == -1)
				return;
			m_syncLogger.DeleteALLActivitiesForUser(pelteriaUser.id, dbName, deleteUserGUID, isSyncSecondaryContactsEnabled, pelteriaUser.PELTERIAUserName);
		}

		private void EnsureUserInSyncLogger(string dbName, string userGUID, string pelteriaUserName)
		{
			// The database goes in before the user, since the user entry is looked up within its
			// database.
			if (m_syncLogger.IsDBExist(dbName) == -1)
				m_syncLogger.InsertDatabase(dbName);
			if (m_syncLogger.IsUserGUIDExist(userGUID, dbName, pelteriaUserName) == -1)
				m_syncLogger.InsertUserGUID(userGUID, dbName, pelteriaUserName);
		}

		#endregion

		#region Update after a sync

		/// <summary>
		/// Logs what the handheld has after the data is applied and sent: records new to it (sent as new, or
		/// created from it in ACT!) are added, records deleted are removed.
		/// </summary>
		public void UpdateSyncLogger(HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, PELTERIADataHolder pelteriaDataHolder,
			DBGateway dbGateway, DTOFilter filter, SyncLogger syncLogger, bool isReceivedData)
		{
			// A sync with no data holder changes nothing in the log.
			if (pelteriaDataHolder == null)
				return;
			string db = pelteriaDBSettings.CurrentDatabase;
			string uid = pelteriaUser.id;
			string name = pelteriaUser.PELTERIAUserName;
			bool syncSecondaryContacts = ConfigurationMgr.IsSyncSecondaryContactsEnabled();
			try
			{
				// This step writes through m_syncLogger, while the rest of the method writes to
				// the syncLogger argument.
				EnsureUserInSyncLogger(db, uid, name);
				foreach (PELTERIAContact contact in pelteriaDataHolder.contacts)
				{
					string cid = contact.id;
					// Contacts without an id cannot be matched to a log entry, and Ignore ones
					// leave the log as it is.
					if (cid == null || cid == "" || contact.UpdateType == PELTERIAEntity.UPDATETYPE_Ignore)
						continue;
					if (contact.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
					{
						if (syncLogger.IsContactGUIDExist(cid, uid, db, name) != -1)
						{
							// The contact's child entries go before the contact's own entry.
							syncLogger.DeleteAllDataForContact(cid, uid, db, syncSecondaryContacts, name);
							syncLogger.DeleteContactGUID(cid, uid, db, name);
						}
						continue;
					}
					// Every contact that reaches here, whatever its other update type, is logged,
					// so its children below have a parent entry.
					if (syncLogger.IsContactGUIDExist(cid, uid, db, name) == -1)
						syncLogger.InsertContactGUID(cid, uid, db, name);

					foreach (PELTERIAActivity activity in NotNull(contact.activities))
					{
						bool isCleared = false;
						// isCleared starts false and receives the logged cleared flag from the
						// lookup.
						long exists = syncLogger.IsActivityGUIDExist(activity.id, cid, uid, db, ref isCleared, name);
						if (activity.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
						{
							if (exists != -1)
								syncLogger.DeleteActivityGUID(activity.id, cid, uid, db, name);
						}
						else if (IsKnownToHandheld(activity) && activity.id != "")
						{
							// Only the cleared flag is kept per activity. E.g. a logged uncleared
							// activity that arrives cleared gets its flag updated rather than a
							// second insert.
							if (exists == -1)
								syncLogger.InsertActivityGUID(activity.id, activity.cleared, cid, uid, db, name);
							else if (isCleared != activity.cleared)
								syncLogger.UpdateActivityClearGUID(activity.id, activity.cleared, cid, uid, db, name);
						}
					}
					foreach (PELTERIANoteHistory noteHistory in NotNull(contact.notesHistory))
					{
						long exists = syncLogger.IsNHistoryGUIDExist(noteHistory.id, cid, uid, db, name);
						// Each branch does nothing when the log already matches: deleted and
						// absent, or present and not deleted.
						if (noteHistory.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted && exists != -1)
							syncLogger.DeleteNHistoryGUID(noteHistory.id, cid, uid, db, name);
						else if (noteHistory.UpdateType != PELTERIAEntity.UPDATETYPE_Deleted && IsKnownToHandheld(noteHistory) && exists == -1 && noteHistory.id != "")
							syncLogger.InsertNHistoryGUID(noteHistory.id, cid, uid, db, name);
					}
					foreach (PELTERIAOpportunity opportunity in NotNull(contact.opportunities))
					{
						string oid = opportunity.id;
						long exists = syncLogger.IsOpportunityGUIDExist(oid, cid, uid, db, name);
						if (opportunity.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
						{
							if (exists != -1)
							{
								syncLogger.DeleteOpportunityProducts(oid, cid, uid, db, name);
								syncLogger.DeleteOpportunityGUID(oid, cid, uid, db, name);
							}
							// A deleted opportunity's products were dropped with it, so they are
							// not looked at one by one.
							continue;
						}
						// Products are still checked when the opportunity needs no insert, for
						// example one that is already logged.
						if (IsKnownToHandheld(opportunity) && exists == -1 && oid != "")
							syncLogger.InsertOpportunityGUID(oid, cid, uid, db, name);
						foreach (PELTERIAOpportunityProduct product in NotNull(opportunity.opportunityProducts))
						{
							long productExists = syncLogger.IsOpportunityProductGUIDExist(product.id, oid, cid, uid, db, name);
							if (product.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted && productExists != -1)
								syncLogger.DeleteOpportunityProductGUID(product.id, oid, cid, uid, db, name);
							else if (product.UpdateType != PELTERIAEntity.UPDATETYPE_Deleted && IsKnownToHandheld(product) && productExists == -1 && product.id != "")
								syncLogger.InsertOpportunityProductGUID(product.id, oid, cid, uid, db, name);
						}
					}
					// Secondary contacts are logged only when the engine syncs them; this check
					// comes last in the loop, so nothing else is skipped.
					if (!syncSecondaryContacts)
						continue;
					foreach (PELTERIASecondaryContact secondaryContact in NotNull(contact.secondaryContacts))
					{
						long exists = syncLogger.IsSecondaryContactGUIDExist(secondaryContact.id, cid, uid, db, name);
						if (secondaryContact.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted && exists != -1)
							syncLogger.DeleteSecondaryContactGUID(secondaryContact.id, cid, uid, db, name);
						else if (secondaryContact.UpdateType != PELTERIAEntity.UPDATETYPE_Deleted && IsKnownToHandheld(secondaryContact) && exists == -1 && secondaryContact.id != "")
							syncLogger.InsertSecondaryContactGUID(secondaryContact.id, cid, uid, db, name);
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure stops the rest of the update, and entries already written stay in
				// the log.
				throw DataError(ex, SyncErrorCategory.SyncLoggerUpdatingFailed, "UpdateSyncLogger", pelteriaUser);
			}
		}

		/// <summary>
		/// The handheld has a record that is sent as new or changed, or that it created itself.
		/// </summary>
		private static bool IsKnownToHandheld(PELTERIAEntity entity)
		{
			// Records marked New or Modified count, and so does any other record for which HasBBID
			// is true.
			return entity.UpdateType == PELTERIAEntity.UPDATETYPE_New || entity.UpdateType == PELTERIAEntity.UPDATETYPE_Modified || HasBBID(entity);
		}

		#endregion

		#region Deleted in ACT!

		/// <summary>
		/// Adds to the data what the handheld has and must drop: contacts of the log that are no longer
		/// among the user's contacts (deleted in ACT! or out of the user's scope), and the deleted
		/// activities, notes/histories, opportunities, products and secondary contacts of the contacts
		/// sent; the log forgets them.
		/// </summary>
		public void DetectDeletedEntities(PELTERIAUser pelteriaUser, PELTERIADataHolder pelteriaDataHolder, HHCDBSettings pelteriaDBSettings, DBGateway dbGateway, DTOFilter filter)
		{
			string db = pelteriaDBSettings.CurrentDatabase;
			string uid = pelteriaUser.id;
			string name = pelteriaUser.PELTERIAUserName;
			bool syncSecondaryContacts = ConfigurationMgr.IsSyncSecondaryContactsEnabled();
			try
			{
				// inScope maps each contact id in the data to its contact, so each log entry is
				// matched in one lookup. A null id would make the Hashtable indexer throw.
				Hashtable inScope = new Hashtable();
				// This copy of the contacts receives the deletion stubs, and it replaces the
				// holder's array at the end.
				ArrayList contacts = new ArrayList(pelteriaDataHolder.contacts);
				foreach (PELTERIAContact contact in pelteriaDataHolder.contacts)
					inScope[contact.id] = contact;

				foreach (string cid in m_syncLogger.GetContactGUIDs(uid, db, name))
				{
					if (cid == null || cid == "" || inScope.ContainsKey(cid))
						continue;
					// A stub with only the id and the Deleted type is sent so that the handheld
					// drops the contact. The log then forgets the contact and everything under it.
					PELTERIAContact deleted = new PELTERIAContact();
					deleted.id = cid;
					deleted.UpdateType = PELTERIAEntity.UPDATETYPE_Deleted;
					contacts.Add(EnsureChildren(deleted));
					m_syncLogger.DeleteAllDataForContact(cid, uid, db, syncSecondaryContacts, name);
					m_syncLogger.DeleteContactGUID(cid, uid, db, name);
				}

				// Walks the original contacts, not the stubs added above. New, deleted and
				// unlogged contacts are skipped, because the checks below work from the contact's
				// logged children.
				foreach (PELTERIAContact contact in pelteriaDataHolder.contacts)
				{
					string cid = contact.id;
					if (contact.UpdateType == PELTERIAEntity.UPDATETYPE_New || contact.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted ||
						m_syncLogger.IsContactGUIDExist(cid, uid, db, name) == -1)
						continue;

					PELTERIAActivity[] cleared = null;
					// Given the logged activity ids, the gateway returns the deleted ones and
					// fills cleared through ref. Only the deleted ones are removed from the log.
					PELTERIAActivity[] deletedActivities = dbGateway.GetDeletedAndClearedActivities(cid, uid, m_syncLogger.GetActivityGUIDs(cid, uid, db, name), ref cleared, pelteriaUser.AccountTypeName);
					foreach (PELTERIAActivity activity in NotNull(deletedActivities))
						if (activity != null)
							m_syncLogger.DeleteActivityGUID(activity.id, cid, uid, db, name);
					contact.activities = (PELTERIAActivity[])AddChildren(contact.activities, deletedActivities, typeof(PELTERIAActivity));
					// Cleared activities are sent when there is no filter or when the filter syncs
					// cleared activities.
					if (filter == null || filter.SyncClearedActivities)
						contact.activities = (PELTERIAActivity[])AddChildren(contact.activities, cleared, typeof(PELTERIAActivity));

					PELTERIANoteHistory[] deletedNotes = dbGateway.GetDeletedNoteHistories(cid, m_syncLogger.GetNHistoryGUIDs(cid, uid, db, name), filter);
					foreach (PELTERIANoteHistory noteHistory in NotNull(deletedNotes))
						if (noteHistory != null)
							m_syncLogger.DeleteNHistoryGUID(noteHistory.id, cid, uid, db, name);
					contact.notesHistory = (PELTERIANoteHistory[])AddChildren(contact.notesHistory, deletedNotes, typeof(PELTERIANoteHistory));

					// The ids are read before any are removed. The loop below looks each id up in
					// the contact's opportunities and checks products only for those present and
					// not marked Deleted.
					string[] oppGUIDs = m_syncLogger.GetOpportunityGUIDs(cid, uid, db, name);
					PELTERIAOpportunity[] deletedOpportunities = dbGateway.GetDeletedOpportunities(cid, oppGUIDs);
					foreach (PELTERIAOpportunity opportunity in NotNull(deletedOpportunities))
					{
						if (opportunity == null)
							continue;
						m_syncLogger.DeleteOpportunityProducts(opportunity.id, cid, uid, db, name);
						m_syncLogger.DeleteOpportunityGUID(opportunity.id, cid, uid, db, name);
					}
					contact.opportunities = (PELTERIAOpportunity[])AddChildren(contact.opportunities, deletedOpportunities, typeof(PELTERIAOpportunity));
					foreach (string oid in oppGUIDs)
					{
						PELTERIAOpportunity opportunity = FindById(contact.opportunities, oid) as PELTERIAOpportunity;
						if (opportunity == null || opportunity.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
							continue;
						PELTERIAOpportunityProduct[] deletedProducts = dbGateway.GetDeletedOpportunityProducts(oid, m_syncLogger.GetOpportunityProductsGUIDs(oid, cid, uid, db, name));
						foreach (PELTERIAOpportunityProduct product in NotNull(deletedProducts))
							if (product != null)
								m_syncLogger.DeleteOpportunityProductGUID(product.id, oid, cid, uid, db, name);
						opportunity.opportunityProducts = (PELTERIAOpportunityProduct[])AddChildren(opportunity.opportunityProducts, deletedProducts, typeof(PELTERIAOpportunityProduct));
					}

					if (!syncSecondaryContacts)
						continue;
					PELTERIASecondaryContact[] deletedSecondaryContacts = dbGateway.GetDeletedSecondaryContacts(cid, m_syncLogger.GetSecondaryContactGUIDs(cid, uid, db, name));
					foreach (PELTERIASecondaryContact secondaryContact in NotNull(deletedSecondaryContacts))
						if (secondaryContact != null)
							m_syncLogger.DeleteSecondaryContactGUID(secondaryContact.id, cid, uid, db, name);
					contact.secondaryContacts = (PELTERIASecondaryContact[])AddChildren(contact.secondaryContacts, deletedSecondaryContacts, typeof(PELTERIASecondaryContact));
				}
				// The contact count is kept equal to the array length after the stubs are
				// appended.
				pelteriaDataHolder.contacts = (PELTERIAContact[])contacts.ToArray(typeof(PELTERIAContact));
				pelteriaDataHolder.contactCount = pelteriaDataHolder.contacts.Length;
			}
			catch (Exception ex)
			{
				throw DataError(ex, SyncErrorCategory.DetectingDeletedContactsFailed, "DetectDeletedEntities", pelteriaUser);
			}
		}

		/// <summary>
		/// The children with the ones added (non-null ones not there yet, by id).
		/// </summary>
		private static Array AddChildren(Array children, Array added, Type elementType)
		{
			// Keeps the order, existing children first and then new ones. Duplicates are judged
			// against children only, so two added entries with the same id both go in; e.g.
			// children [A, B] and added [B, C, null] give [A, B, C].
			ArrayList result = new ArrayList();
			if (children != null)
				result.AddRange(children);
			foreach (PELTERIAEntity entity in NotNull(added))
				if (entity != null && FindById(children, entity.id) == null)
					result.Add(entity);
			// The result is typed by elementType so that callers can cast it to the concrete array
			// type.
			return result.ToArray(elementType);
		}

		private static PELTERIAEntity FindById(Array entities, string id)
		{
			// Returns the first match by ordinal string equality, or null when none matches.
			foreach (PELTERIAEntity entity in NotNull(entities))
				if (entity != null && entity.id == id)
					return entity;
			return null;
		}

		#endregion
	}
}
