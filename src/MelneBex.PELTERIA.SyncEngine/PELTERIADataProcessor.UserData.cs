/*
 * Builds the payload of one sync for a user and marks each record with what the handheld must do
 * with it. CreateUserSyncData first picks the settings to sync by: the user's own, or those of the
 * user's profile. It turns them into a DTOFilter, reads the contacts through the DBGateway and
 * returns them in a PELTERIADataHolder together with that filter. SetUpdateTypeForEntities is then
 * meant to type every contact and child, using the shared m_syncLogger to tell records the
 * handheld already has. ClearIgnoredEntities relies on those types to drop what need not be sent,
 * so it has to run after the typing.
 */
using System;
using System.Collections;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.ConfigurationManager;

namespace MelneBex.PELTERIA.SyncEngine
{
	/// <summary>
	/// A user's ACT! data to send: read through the gateway with the user's (or profile's) filter, typed
	/// (new, modified, deleted, unchanged) and cleared of what the handheld does not need.
	/// </summary>
	public partial class PELTERIADataProcessor
	{
		#region Retrieve user data

		/// <summary>
		/// Reads the contacts (with their activities, notes/histories, opportunities and secondary contacts)
		/// the user syncs. Returns { PELTERIADataHolder, DTOFilter used }.
		/// </summary>
		public ArrayList CreateUserSyncData(SyncMode syncMode, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, ConfigurationMgr configMgr, DBGateway dbGateway)
		{
			log.Debug("CreateUserSyncData");
			// Both flags stay false for any other mode; they are handed to the gateway and the
			// data holder apart from the filter, which carries the same two values.
			bool isSendAllData = syncMode == SyncMode.SendAllData;
			bool isSendAllActivities = syncMode == SyncMode.SendAllActivities;
			try
			{
				// A profile that cannot be found throws here; the catch below records it and
				// rethrows it through DataError.
				ISyncFilter syncFilter = GetSyncFilter(pelteriaDBSettings, pelteriaUser);
				// CreateDTOFilter also writes the current time into pelteriaUser.CurrentTimeSync,
				// so the user object leaves this call carrying the upper bound of this sync's
				// window.
				DTOFilter filter = CreateDTOFilter(syncMode, pelteriaUser, syncFilter, dbGateway);
				PELTERIAContact[] contacts = dbGateway.GetContacts(filter, ConfigurationMgr.IsSyncSecondaryContactsEnabled(), m_syncLogger,
					syncFilter.SyncClearedActivities, isSendAllData, pelteriaUser, pelteriaDBSettings.CurrentDatabase, isSendAllActivities,
					"", "", "", "", "", "");
				// A null result is treated as no contacts, so the Length read and the loops below
				// always have an array.
				if (contacts == null)
					contacts = new PELTERIAContact[0];
				// what the gateway leaves out (Send All Activities reads activities only) is sent as none
				foreach (PELTERIAContact contact in contacts)
					EnsureChildren(contact);

				PELTERIADataHolder dataHolder = new PELTERIADataHolder(contacts, isSendAllData, 0, 0, 0, pelteriaUser.AccountTypeName,
					pelteriaUser.SecurityPurchased, 0, 0, pelteriaUser.IsSetForSendAllData, isSendAllActivities, pelteriaUser.IsSetForSendAllActivities);
				// The two results are positional: index 0 is the data holder and index 1 is the
				// filter, so callers must read them in that order.
				ArrayList result = new ArrayList();
				result.Add(dataHolder);
				result.Add(filter);
				log.Debug("/CreateUserSyncData - contacts: " + contacts.Length);
				return result;
			}
			catch (Exception ex)
			{
				// DataError returns an already recorded PELTERIAException unchanged, so a failure
				// is recorded as one sync error only.
				throw DataError(ex, SyncErrorCategory.RetrievingUserDataFailed, "CreateUserSyncData", pelteriaUser);
			}
		}

		/// <summary>
		/// The settings the user syncs by: the user's own, or those of the profile the user uses.
		/// </summary>
		private ISyncFilter GetSyncFilter(HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser)
		{
			// With a profile the profile replaces every setting read through syncFilter; a missing
			// profile is an error and never falls back to the user's own settings.
			if (pelteriaUser.UseProfile)
			{
				SyncProfile profile = pelteriaDBSettings.GetSyncProfileByID(pelteriaUser.SyncProfileID);
				if (profile == null)
					throw new InvalidOperationException(string.Format("Profile with ID:{0} is not found in Database:{1}!", pelteriaUser.SyncProfileID, pelteriaDBSettings.CurrentDatabase));
				return profile;
			}
			return pelteriaUser;
		}

		private DTOFilter CreateDTOFilter(SyncMode syncMode, PELTERIAUser pelteriaUser, ISyncFilter syncFilter, DBGateway dbGateway)
		{
			DTOFilter filter = new DTOFilter();
			pelteriaUser.CurrentTimeSync = DateTime.Now;
			// The window runs from the last sync to now; for example, a last sync at 09:00 and now
			// 15:30 gives 09:00 to 15:30.
			filter.LastSyncTime = pelteriaUser.LastTimeSync;
			filter.CurrentSyncTime = pelteriaUser.CurrentTimeSync;
			filter.SendAllData = syncMode == SyncMode.SendAllData;
			filter.SendAllActivities = syncMode == SyncMode.SendAllActivities;

			filter.MappedFieldsList = CreateMappedFieldsList(syncFilter.FieldInfoList);
			filter.OpportunityMappedFieldsList = CreateMappedFieldsList(syncFilter.OpportunityFieldInfoList);
			// Visibility, AccountTypeName and IsBrowseUser come from the user even when a profile
			// is in use.
			filter.Visibility = pelteriaUser.SyncPrivateContacts ? Visibility.All : Visibility.Public;
			filter.IncludeAllContacts = syncFilter.SyncAllContacts;
			// The gateway is asked for groups only when GUIDs are given; otherwise filter.Groups
			// keeps whatever DTOFilter starts with.
			if (syncFilter.GroupsToSyncGUIDs != null && syncFilter.GroupsToSyncGUIDs.Length > 0)
				filter.Groups = dbGateway.GetPELTERIAGroupList(syncFilter.GroupsToSyncGUIDs);
			filter.GroupForNewContacts = GetGroupForNewContacts(syncFilter, dbGateway);

			filter.SyncActivities = syncFilter.SyncActivities;
			filter.ActivityTypes = syncFilter.ActivityTypesToSync;
			filter.SyncActivitiesFor = syncFilter.SyncActivitiesFor;
			// Both activity bounds are derived from the same CurrentSyncTime, so start and end are
			// worked out from one instant.
			filter.ActivityStartTime = GetActivityStartTime(syncFilter.SyncActivitiesStarting, filter.CurrentSyncTime);
			filter.ActivityEndTime = GetActivityEndTime(syncFilter.SyncActivitiesEnding, filter.CurrentSyncTime);
			filter.SyncClearedActivities = syncFilter.SyncClearedActivities;
			filter.FilterByActivitiesStartDate = syncFilter.FilterByActivitesStartDate;
			filter.FilterActivitiesStartDate = syncFilter.FilterActivitiesStartDate;
			filter.FilterByOpenActivites = syncFilter.FilterByOpenActivites;

			// A null list of note/history types becomes an empty array, which is never null for
			// the gateway.
			filter.NHistoryTypes = syncFilter.NHTypesToSync == null ? new PELTERIANoteHistoryType[0] : syncFilter.NHTypesToSync;
			// The ALL choice maps to int.MaxValue as a count with no real limit; any other choice
			// goes through GlobalUtils.
			filter.HistoryNumber = syncFilter.NumberHToSync == NumberHToSync.ALLH ? int.MaxValue : GlobalUtils.getHNumberAsInt(syncFilter.NumberHToSync);
			filter.NotesNumber = syncFilter.NumberNToSync == NumberNToSync.ALLN ? int.MaxValue : GlobalUtils.getNNumberAsInt(syncFilter.NumberNToSync);

			filter.SyncOpportunities = syncFilter.SyncOpportunities;
			filter.SyncProducts = syncFilter.SyncProducts;
			filter.Processes = syncFilter.ProcessesToSync;
			filter.Statuses = syncFilter.StatusesToSync;
			filter.SyncSecondaryContacts = syncFilter.SyncSecondaryContacts;
			filter.AlwaysSyncContactsCreatedByPELTERIA = syncFilter.AlwaysSyncContactsCreatedByPELTERIA;

			// Entries are stored by id, so a later entry with the same id overwrites the name of
			// an earlier one.
			if (syncFilter.UserInfoList != null)
				foreach (DBUserInfo userInfo in syncFilter.UserInfoList)
					filter.UserInfoList[userInfo.id] = userInfo.name;
			if (syncFilter.OpportunityUserInfoList != null)
				foreach (DBOpportunityUserInfo userInfo in syncFilter.OpportunityUserInfoList)
					filter.OpportunityUserInfoList[userInfo.id] = userInfo.name;

			filter.IsSyncingScopeChanged = syncFilter.IsSyncingScopeChanged;
			filter.AccountTypeName = pelteriaUser.AccountTypeName;
			filter.IsBrowseUser = pelteriaUser.IsBrowseUser;
			return filter;
		}

		/// <summary>
		/// Mapped fields: handheld field name -> { ACT! field name -> data type }, as the gateway reads them.
		/// </summary>
		private static SortedList CreateMappedFieldsList(Array fieldInfoList)
		{
			// Keyed by handheld field name, so the list stays sorted by that name.
			SortedList mappedFieldsList = new SortedList();
			if (fieldInfoList == null)
				return mappedFieldsList;
			foreach (object fieldInfo in fieldInfoList)
			{
				string bbName, dbName;
				PELTERIADataType dataType;
				// Any element that is not a PELTERIAFieldInfo is cast to
				// PELTERIAOpportunityFieldInfo; an element of any other type throws
				// InvalidCastException.
				if (fieldInfo is PELTERIAFieldInfo)
				{
					PELTERIAFieldInfo fi = (PELTERIAFieldInfo)fieldInfo;
					bbName = fi.bbName; dbName = fi.dbName; dataType = fi.dataType;
				}
				else
				{
					PELTERIAOpportunityFieldInfo fi = (PELTERIAOpportunityFieldInfo)fieldInfo;
					bbName = fi.bbName; dbName = fi.dbName; dataType = fi.dataType;
				}
				// Skips blank handheld names, null or unmapped ACT! fields, and repeated handheld
				// names, so the first mapping of a name wins.
				if (bbName == null || bbName == "" || dbName == null || !GlobalUtils.IsMapped(dbName) || mappedFieldsList.ContainsKey(bbName))
					continue;
				Hashtable mapping = new Hashtable();
				mapping.Add(dbName, dataType);
				mappedFieldsList.Add(bbName, mapping);
			}
			return mappedFieldsList;
		}

		private static PELTERIAGroup GetGroupForNewContacts(ISyncFilter syncFilter, DBGateway dbGateway)
		{
			string groupGUID = syncFilter.GroupForNewContactsGUID;
			// An empty GUID from the settings falls back to the database default; if that is empty
			// too, there is no group for new contacts.
			if (groupGUID == null || groupGUID == "")
				groupGUID = dbGateway.GetDefaultGroupGUIDForNewContacts();
			if (groupGUID == null || groupGUID == "")
				return null;
			return dbGateway.GetPELTERIAGroup(groupGUID);
		}

		private static DateTime GetActivityStartTime(SyncStartBefore startBefore, DateTime now)
		{
			switch (startBefore)
			{
				// Start bounds are at midnight: with now at 15:30 on day D, OneWeek gives D-7 at
				// 00:00, and any unlisted value gives D at 00:00.
				case SyncStartBefore.OneWeek: return now.Date.AddDays(-7);
				case SyncStartBefore.OneMonth: return now.Date.AddMonths(-1);
				case SyncStartBefore.TwoMonths: return now.Date.AddMonths(-2);
				case SyncStartBefore.SixMonths: return now.Date.AddMonths(-6);
				case SyncStartBefore.TwelveMonths: return now.Date.AddMonths(-12);
				default: return now.Date;
			}
		}

		private static DateTime GetActivityEndTime(SyncEndAfter endAfter, DateTime now)
		{
			switch (endAfter)
			{
				// End bounds are the midnight after the last day covered: Yesterday gives D at
				// 00:00, Today gives D+1, OneWeek gives D+8, so the seven days after today are
				// included.
				case SyncEndAfter.Yesterday: return now.Date;
				case SyncEndAfter.Today: return now.Date.AddDays(1);
				case SyncEndAfter.Tomorrow: return now.Date.AddDays(2);
				case SyncEndAfter.OneWeek: return now.Date.AddDays(8);
				case SyncEndAfter.TwoWeeks: return now.Date.AddDays(15);
				// OneMonth on day D gives the midnight after the same day of next month, i.e. D+1
				// month+1 day.
				case SyncEndAfter.OneMonth: return now.Date.AddMonths(1).AddDays(1);
				case SyncEndAfter.ThreeMonth: return now.Date.AddMonths(3).AddDays(1);
				case SyncEndAfter.SixMonth:
				case SyncEndAfter.NextSixMonths: return now.Date.AddMonths(6).AddDays(1);
				// An unlisted value keeps the current time of day instead of a midnight bound.
				default: return now;
			}
		}

		#endregion

		#region Update types

		/// <summary>
		/// Types the entities for the handheld. Send All Data: all new. Send All Activities: the contacts
		/// only carry their activities, which are all new. Otherwise an entity the gateway left untyped is
		/// new unless the sync log has it (modified), and a cleared activity of a user who does not sync
		/// cleared activities is deleted from the handheld if it is there, else ignored.
		/// </summary>
		public void SetUpdateTypeForEntities(SyncMode syncMode, PELTERIADataHolder pelteriaDataHolder, string userGUID, string dbName,
			bool useSyncLogger, bool syncClearedActivities, string pelteriaUserName)
		{
			try
			{
				foreach (PELTERIAContact contact in pelteriaDataHolder.contacts)
				{
					if (syncMode == SyncMode.SendAllData)
					{
						// Everything is marked new, opportunity products included, whatever type
						// the gateway gave.
						SetUpdateType(contact, PELTERIAEntity.UPDATETYPE_New);
						continue;
					}
					if (syncMode == SyncMode.SendAllActivities)
					{
						// Only activities are retyped here; notes, opportunities and secondary
						// contacts keep whatever type they already have.
						contact.UpdateType = PELTERIAEntity.UPDATETYPE_UnModified;
						foreach (PELTERIAActivity activity in NotNull(contact.activities))
							activity.UpdateType = PELTERIAEntity.UPDATETYPE_New;
						continue;
					}

					string cid = contact.id;
					// An empty type means the gateway left the record untyped; a type it set is
					// kept. Without useSyncLogger every untyped record becomes new.
					if (contact.UpdateType == "")
						contact.UpdateType = TypeFromLog(useSyncLogger && m_syncLogger.IsContactGUIDExist(cid, userGUID, dbName, pelteriaUserName) > 0);
					foreach (PELTERIAActivity activity in NotNull(contact.activities))
					{
						// The log lookup runs for every activity, because a cleared activity needs
						// it even when the gateway already typed it.
						bool exists = useSyncLogger && m_syncLogger.IsActivityGUIDExist(activity.id, cid, userGUID, dbName, pelteriaUserName) > 0;
						// This overrides any type the gateway set: a cleared activity the handheld
						// has becomes D, one it lacks becomes Ignore.
						if (activity.cleared && !syncClearedActivities)
							activity.UpdateType = exists ? PELTERIAEntity.UPDATETYPE_Deleted : PELTERIAEntity.UPDATETYPE_Ignore;
						else if (activity.UpdateType == "")
							activity.UpdateType = TypeFromLog(exists);
					}
					foreach (PELTERIANoteHistory noteHistory in NotNull(contact.notesHistory))
						if (noteHistory.UpdateType == "")
							noteHistory.UpdateType = TypeFromLog(useSyncLogger && m_syncLogger.IsNHistoryGUIDExist(noteHistory.id, cid, userGUID, dbName, pelteriaUserName) > 0);
					foreach (PELTERIAOpportunity opportunity in NotNull(contact.opportunities))
						if (opportunity.UpdateType == "")
							opportunity.UpdateType = TypeFromLog(useSyncLogger && m_syncLogger.IsOpportunityGUIDExist(opportunity.id, cid, userGUID, dbName, pelteriaUserName) > 0);
					foreach (PELTERIASecondaryContact secondaryContact in NotNull(contact.secondaryContacts))
						if (secondaryContact.UpdateType == "")
							secondaryContact.UpdateType = TypeFromLog(useSyncLogger && m_syncLogger.IsSecondaryContactGUIDExist(secondaryContact.id, cid, userGUID, dbName, pelteriaUserName) > 0);
				}
			}
			catch (Exception ex)
			{
				// No user is passed, so the error is recorded with an empty DBUserName.
				throw DataError(ex, SyncErrorCategory.SetUpdateTypeForEntitiesFailed, "SetUpdateTypeForEntities", null);
			}
		}

		private static string TypeFromLog(bool isInSyncLog)
		{
			return isInSyncLog ? PELTERIAEntity.UPDATETYPE_Modified : PELTERIAEntity.UPDATETYPE_New;
		}

		private static void SetUpdateType(PELTERIAContact contact, string updateType)
		{
			contact.UpdateType = updateType;
			// Children also yields each opportunity's products, so Send All Data marks them as
			// well.
			foreach (PELTERIAEntity child in Children(contact))
				child.UpdateType = updateType;
		}

		/// <summary>
		/// Drops what the handheld does not need: ignored entities, unchanged children, and unchanged
		/// contacts with nothing left to carry. An unchanged entity with a handheld id stays: it tells the
		/// handheld the ACT! id of a record it created.
		/// </summary>
		public void ClearIgnoredEntities(PELTERIADataHolder pelteriaDataHolder)
		{
			if (pelteriaDataHolder == null)
				return;
			ArrayList contacts = new ArrayList();
			foreach (PELTERIAContact contact in pelteriaDataHolder.contacts)
			{
				// An ignored contact is dropped together with all its children.
				if (contact.UpdateType == PELTERIAEntity.UPDATETYPE_Ignore)
					continue;
				EnsureChildren(contact);
				// Products are filtered before opportunities, so an unchanged opportunity survives
				// only if some product is still left after that filtering.
				if (contact.opportunities != null)
					foreach (PELTERIAOpportunity opportunity in contact.opportunities)
						opportunity.opportunityProducts = (PELTERIAOpportunityProduct[])KeepToSend(opportunity.opportunityProducts);
				contact.activities = (PELTERIAActivity[])KeepToSend(contact.activities);
				contact.notesHistory = (PELTERIANoteHistory[])KeepToSend(contact.notesHistory);
				contact.opportunities = (PELTERIAOpportunity[])KeepToSend(contact.opportunities);
				contact.secondaryContacts = (PELTERIASecondaryContact[])KeepToSend(contact.secondaryContacts);
				// An unchanged contact with no bbid is kept only for its children; for example, a
				// U contact with one modified note is sent with just that note.
				if (IsToSend(contact) || contact.HasChildren())
					contacts.Add(contact);
			}
			// contactCount is reset so that it matches the shortened list.
			pelteriaDataHolder.contacts = (PELTERIAContact[])contacts.ToArray(typeof(PELTERIAContact));
			pelteriaDataHolder.contactCount = pelteriaDataHolder.contacts.Length;
		}

		private static Array KeepToSend(Array entities)
		{
			if (entities == null)
				return null;
			ArrayList kept = new ArrayList();
			foreach (PELTERIAEntity entity in entities)
			{
				bool hasProducts = entity is PELTERIAOpportunity && ((PELTERIAOpportunity)entity).opportunityProducts != null &&
					((PELTERIAOpportunity)entity).opportunityProducts.Length > 0;
				if (entity != null && entity.UpdateType != PELTERIAEntity.UPDATETYPE_Ignore && (IsToSend(entity) || hasProducts))
					kept.Add(entity);
			}
			// The element type of the input array is used, so the casts in ClearIgnoredEntities
			// get arrays of the right type.
			return kept.ToArray(entities.GetType().GetElementType());
		}

		private static bool IsToSend(PELTERIAEntity entity)
		{
			// A handheld id counts only when it is not empty and not "-1" (see HasBBID).
			return entity.UpdateType != PELTERIAEntity.UPDATETYPE_UnModified || HasBBID(entity);
		}

		#endregion

		#region Children of a contact

		/// <summary>
		/// A contact's child lists, empty where there are none (the sync manager counts and splits them).
		/// </summary>
		private static PELTERIAContact EnsureChildren(PELTERIAContact contact)
		{
			// The contact's own arrays are replaced in place; returning the contact only lets
			// calls be chained.
			if (contact.activities == null) contact.activities = new PELTERIAActivity[0];
			if (contact.notesHistory == null) contact.notesHistory = new PELTERIANoteHistory[0];
			if (contact.opportunities == null) contact.opportunities = new PELTERIAOpportunity[0];
			if (contact.secondaryContacts == null) contact.secondaryContacts = new PELTERIASecondaryContact[0];
			return contact;
		}

		private static Array NotNull(Array entities)
		{
			// An empty PELTERIAEntity[] stands in for null, so the typed foreach loops over it do
			// nothing.
			return entities == null ? new PELTERIAEntity[0] : entities;
		}

		private static ArrayList Children(PELTERIAContact contact)
		{
			ArrayList children = new ArrayList();
			// Order is activities, notes/histories, secondary contacts, then each opportunity
			// followed by its products.
			children.AddRange(NotNull(contact.activities));
			children.AddRange(NotNull(contact.notesHistory));
			children.AddRange(NotNull(contact.secondaryContacts));
			foreach (PELTERIAOpportunity opportunity in NotNull(contact.opportunities))
			{
				children.Add(opportunity);
				children.AddRange(NotNull(opportunity.opportunityProducts));
			}
			return children;
		}

		#endregion
	}
}
