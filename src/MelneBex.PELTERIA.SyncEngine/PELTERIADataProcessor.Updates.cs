/*
 * Applies the changes a handheld sent to the ACT! database through DBGateway. Each contact is
 * handled first, then its activities, notes/histories, opportunities with their products, and its
 * secondary contacts when enabled. Each record's UpdateType picks insert, update or delete, and
 * deletions also remove the matching sync log entries. Child records inserted for a contact are
 * collected and handed to AddCreatedToSentData, which puts them into the outgoing data. A record
 * that fails is reported through UpdateError, and processing goes on with the next one.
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
	/// The handheld's updates applied to ACT!.
	/// </summary>
	public partial class PELTERIADataProcessor
	{
		/// <summary>
		/// Writes the updates received from the handheld into ACT! (new: inserted, a new contact into the
		/// user's group for new contacts; modified: updated; deleted: deleted and forgotten by the sync log),
		/// unless the user syncs one way (ACT! to the handheld only). What ACT! created goes into the data
		/// sent back: with its handheld id, so that the handheld learns its ACT! id, or as new when the handheld
		/// is rebuilt (flush). A record that fails is recorded as an error and the others go on.
		/// </summary>
		public void ApplyUpdatesFromMWare(bool isSecondaryContactsEnabled, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser,
			PELTERIADataHolder sentDataHolder, PELTERIADataHolder receivedDataHolder, DBGateway dbGateway)
		{
			// When nothing is received there is nothing to apply, and the filter is not even read.
			if (receivedDataHolder == null || receivedDataHolder.contacts.Length == 0)
				return;
			ISyncFilter syncFilter = GetSyncFilter(pelteriaDBSettings, pelteriaUser);
			if (syncFilter.OneWaySync)
			{
				log.Info("\tOne way sync - updates from the handheld are not applied");
				return;
			}
			log.Debug("ApplyUpdatesFromMWare - contacts: " + receivedDataHolder.contacts.Length);
			// The field maps are built once per call and shared by every contact and opportunity
			// below.
			SortedList mappedFields = CreateMappedFieldsList(syncFilter.FieldInfoList);
			SortedList opportunityMappedFields = CreateMappedFieldsList(syncFilter.OpportunityFieldInfoList);
			PELTERIAGroup groupForNewContacts = GetGroupForNewContacts(syncFilter, dbGateway);
			AccountTypeName accTypeName = pelteriaUser.AccountTypeName;
			string db = pelteriaDBSettings.CurrentDatabase;

			// Uses an index loop because the array slot is overwritten with the contact the
			// gateway hands back by ref.
			for (int i = 0; i < receivedDataHolder.contacts.Length; i++)
			{
				PELTERIAContact contact = receivedDataHolder.contacts[i];
				string updateType = contact.UpdateType;
				try
				{
					// A contact of any other update type is left as it is in ACT!, but its
					// children below are still applied.
					if (updateType == PELTERIAEntity.UPDATETYPE_New)
						dbGateway.InsertContact(ref contact, groupForNewContacts, mappedFields);
					else if (updateType == PELTERIAEntity.UPDATETYPE_Modified)
						dbGateway.UpdateContact(ref contact, mappedFields);
					else if (updateType == PELTERIAEntity.UPDATETYPE_Deleted)
					{
						// A deleted contact's children are not applied, and nothing is added to
						// the sent data for it.
						dbGateway.DeleteContact(contact);
						// Log entries are removed only when the contact is logged, and the
						// children go before the contact entry.
						if (m_syncLogger != null && m_syncLogger.IsContactGUIDExist(contact.id, pelteriaUser.id, db, pelteriaUser.PELTERIAUserName) != -1)
						{
							m_syncLogger.DeleteAllDataForContact(contact.id, pelteriaUser.id, db, isSecondaryContactsEnabled, pelteriaUser.PELTERIAUserName);
							m_syncLogger.DeleteContactGUID(contact.id, pelteriaUser.id, db, pelteriaUser.PELTERIAUserName);
						}
						continue;
					}
					// Written back so that the received data holds whatever the gateway set on the
					// contact.
					receivedDataHolder.contacts[i] = contact;
				}
				catch (Exception ex)
				{
					// Any type other than New or Deleted, Modified included, is reported as an
					// update failure.
					SyncErrorCategory category = updateType == PELTERIAEntity.UPDATETYPE_New ? SyncErrorCategory.ContactInsertingFailed :
						updateType == PELTERIAEntity.UPDATETYPE_Deleted ? SyncErrorCategory.ContactDeletingFailed : SyncErrorCategory.ContactUpdatingFailed;
					UpdateError(ex, category, pelteriaUser, db);
					// When the contact itself fails, its children are not applied and nothing goes
					// to the sent data.
					continue;
				}

				// Collects the child records inserted in ACT! for this contact only; records of
				// other update types are not added.
				ArrayList created = new ArrayList();
				ApplyActivities(contact, accTypeName, dbGateway, pelteriaUser, db, created);
				ApplyNoteHistories(contact, dbGateway, pelteriaUser, db, created);
				ApplyOpportunities(contact, opportunityMappedFields, dbGateway, pelteriaUser, db, created);
				if (isSecondaryContactsEnabled)
					ApplySecondaryContacts(contact, dbGateway, pelteriaUser, db, created);

				if (sentDataHolder != null)
					AddCreatedToSentData(sentDataHolder, contact, updateType == PELTERIAEntity.UPDATETYPE_New, created);
			}
			log.Debug("/ApplyUpdatesFromMWare");
		}

		private void ApplyActivities(PELTERIAContact contact, AccountTypeName accTypeName, DBGateway dbGateway, PELTERIAUser pelteriaUser, string db, ArrayList created)
		{
			for (int i = 0; contact.activities != null && i < contact.activities.Length; i++)
			{
				PELTERIAActivity activity = contact.activities[i];
				string updateType = activity.UpdateType;
				try
				{
					if (updateType == PELTERIAEntity.UPDATETYPE_New)
					{
						// The activity goes into created only when the insert returns, so a failed
						// insert leaves it out.
						dbGateway.InsertActivity(ref activity, contact, accTypeName);
						created.Add(activity);
					}
					else if (updateType == PELTERIAEntity.UPDATETYPE_Modified)
						dbGateway.UpdateActivity(ref activity, contact, accTypeName);
					else if (updateType == PELTERIAEntity.UPDATETYPE_Deleted)
					{
						dbGateway.DeleteActivity(activity, contact.id);
						m_syncLogger.DeleteActivityGUID(activity.id, contact.id, pelteriaUser.id, db, pelteriaUser.PELTERIAUserName);
					}
					// Written back for every type, so the list holds what the gateway returned for
					// inserts and updates.
					contact.activities[i] = activity;
				}
				catch (Exception ex)
				{
					UpdateError(ex, updateType == PELTERIAEntity.UPDATETYPE_New ? SyncErrorCategory.ActivityInsertingFailed :
						updateType == PELTERIAEntity.UPDATETYPE_Deleted ? SyncErrorCategory.ActivityDeletingFailed : SyncErrorCategory.ActivityUpdatingFailed, pelteriaUser, db);
				}
			}
		}

		private void ApplyNoteHistories(PELTERIAContact contact, DBGateway dbGateway, PELTERIAUser pelteriaUser, string db, ArrayList created)
		{
			for (int i = 0; contact.notesHistory != null && i < contact.notesHistory.Length; i++)
			{
				PELTERIANoteHistory noteHistory = contact.notesHistory[i];
				string updateType = noteHistory.UpdateType;
				try
				{
					if (updateType == PELTERIAEntity.UPDATETYPE_New)
					{
						dbGateway.InsertNoteHistory(ref noteHistory, contact);
						created.Add(noteHistory);
					}
					else if (updateType == PELTERIAEntity.UPDATETYPE_Modified)
						dbGateway.UpdateNoteHistory(ref noteHistory, contact);
					else if (updateType == PELTERIAEntity.UPDATETYPE_Deleted)
					{
						dbGateway.DeleteNoteHistory(noteHistory, contact);
						m_syncLogger.DeleteNHistoryGUID(noteHistory.id, contact.id, pelteriaUser.id, db, pelteriaUser.PELTERIAUserName);
					}
					contact.notesHistory[i] = noteHistory;
				}
				catch (Exception ex)
				{
					UpdateError(ex, updateType == PELTERIAEntity.UPDATETYPE_New ? SyncErrorCategory.NoteHistoryInsertingFailed :
						updateType == PELTERIAEntity.UPDATETYPE_Deleted ? SyncErrorCategory.NoteHistoryDeletingFailed : SyncErrorCategory.NoteHistoryUpdatingFailed, pelteriaUser, db);
				}
			}
		}

		private void ApplyOpportunities(PELTERIAContact contact, SortedList opportunityMappedFields, DBGateway dbGateway, PELTERIAUser pelteriaUser, string db, ArrayList created)
		{
			for (int i = 0; contact.opportunities != null && i < contact.opportunities.Length; i++)
			{
				PELTERIAOpportunity opportunity = contact.opportunities[i];
				string updateType = opportunity.UpdateType;
				try
				{
					if (updateType == PELTERIAEntity.UPDATETYPE_New)
					{
						dbGateway.InsertOpportunity(ref opportunity, contact, opportunityMappedFields);
						created.Add(opportunity);
					}
					else if (updateType == PELTERIAEntity.UPDATETYPE_Modified)
						dbGateway.UpdateOpportunity(ref opportunity, contact, opportunityMappedFields);
					else if (updateType == PELTERIAEntity.UPDATETYPE_Deleted)
					{
						dbGateway.DeleteOpportunity(opportunity, contact);
						// Product entries are removed from the log before the opportunity entry.
						// continue then skips both the write-back and the product loop.
						m_syncLogger.DeleteOpportunityProducts(opportunity.id, contact.id, pelteriaUser.id, db, pelteriaUser.PELTERIAUserName);
						m_syncLogger.DeleteOpportunityGUID(opportunity.id, contact.id, pelteriaUser.id, db, pelteriaUser.PELTERIAUserName);
						continue;
					}
					contact.opportunities[i] = opportunity;
				}
				catch (Exception ex)
				{
					// Any opportunity failure, whatever its type, gets this one category, and the
					// opportunity's products are then skipped.
					UpdateError(ex, SyncErrorCategory.ApplyUpdatesFromMWareFailed, pelteriaUser, db);
					continue;
				}
				// Products are applied against the opportunity as the gateway returned it. New
				// products are written back but not added to created.
				for (int j = 0; opportunity.opportunityProducts != null && j < opportunity.opportunityProducts.Length; j++)
				{
					PELTERIAOpportunityProduct product = opportunity.opportunityProducts[j];
					try
					{
						if (product.UpdateType == PELTERIAEntity.UPDATETYPE_New)
							dbGateway.InsertOpportunityProduct(ref product, opportunity, contact);
						else if (product.UpdateType == PELTERIAEntity.UPDATETYPE_Modified)
							dbGateway.UpdateOpportunityProduct(ref product, opportunity, contact);
						else if (product.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
						{
							dbGateway.DeleteOpportunityProduct(product, opportunity, contact);
							m_syncLogger.DeleteOpportunityProductGUID(product.id, opportunity.id, contact.id, pelteriaUser.id, db, pelteriaUser.PELTERIAUserName);
						}
						opportunity.opportunityProducts[j] = product;
					}
					catch (Exception ex)
					{
						UpdateError(ex, SyncErrorCategory.ApplyUpdatesFromMWareFailed, pelteriaUser, db);
					}
				}
			}
		}

		private void ApplySecondaryContacts(PELTERIAContact contact, DBGateway dbGateway, PELTERIAUser pelteriaUser, string db, ArrayList created)
		{
			for (int i = 0; contact.secondaryContacts != null && i < contact.secondaryContacts.Length; i++)
			{
				PELTERIASecondaryContact secondaryContact = contact.secondaryContacts[i];
				try
				{
					if (secondaryContact.UpdateType == PELTERIAEntity.UPDATETYPE_New)
					{
						// Passed without ref and not written back, unlike the other kinds of
						// record.
						dbGateway.InsertSecondaryContact(secondaryContact, contact);
						created.Add(secondaryContact);
					}
					else if (secondaryContact.UpdateType == PELTERIAEntity.UPDATETYPE_Modified)
						dbGateway.UpdateSecondaryContact(secondaryContact, contact);
					else if (secondaryContact.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
					{
						dbGateway.DeleteSecondaryContact(secondaryContact, contact);
						m_syncLogger.DeleteSecondaryContactGUID(secondaryContact.id, contact.id, pelteriaUser.id, db, pelteriaUser.PELTERIAUserName);
					}
				}
				catch (Exception ex)
				{
					// Every secondary-contact failure, updates and deletes included, is reported
					// under this category.
					UpdateError(ex, SyncErrorCategory.CreateSecondaryContact, pelteriaUser, db);
				}
			}
		}

		/// <summary>
		/// The records ACT! created from the handheld's, in the data sent back to it.
		/// </summary>
		private void AddCreatedToSentData(PELTERIADataHolder sentDataHolder, PELTERIAContact contact, bool isContactCreated, ArrayList created)
		{
			// On flush the created records are marked New, otherwise UnModified. This changes the
			// objects in created, which are the same objects held in the received contact's lists.
			bool isRebuilt = sentDataHolder.flush;
			string createdType = isRebuilt ? PELTERIAEntity.UPDATETYPE_New : PELTERIAEntity.UPDATETYPE_UnModified;
			foreach (PELTERIAEntity entity in created)
				entity.UpdateType = createdType;

			// The contact is looked up in the sent data by id, so created records merge into any
			// copy already being sent.
			PELTERIAContact sentContact = (PELTERIAContact)FindById(sentDataHolder.contacts, contact.id);
			if (sentContact == null)
			{
				// A created contact not yet in the sent data goes out whole, with all its received
				// children, under the created type.
				if (isContactCreated)
				{
					contact.UpdateType = createdType;
					sentContact = contact;
				}
				else
				{
					// An existing contact that created nothing and is not being sent needs no
					// entry.
					if (created.Count == 0)
						return;
					// Otherwise an UnModified stub with just the id carries the created children.
					sentContact = EnsureChildren(new PELTERIAContact());
					sentContact.id = contact.id;
					sentContact.UpdateType = PELTERIAEntity.UPDATETYPE_UnModified;
				}
				ArrayList contacts = new ArrayList(sentDataHolder.contacts);
				contacts.Add(sentContact);
				sentDataHolder.contacts = (PELTERIAContact[])contacts.ToArray(typeof(PELTERIAContact));
				sentDataHolder.contactCount = sentDataHolder.contacts.Length;
				// The whole received contact was appended, so its children are already there.
				if (sentContact == contact)
					return;
			}
			ArrayList activities = new ArrayList(), notes = new ArrayList(), opportunities = new ArrayList(), secondaryContacts = new ArrayList();
			foreach (PELTERIAEntity entity in created)
			{
				// Anything that is not an activity, note/history or opportunity is taken as a
				// secondary contact, the only other kind the Apply methods add to created.
				if (entity is PELTERIAActivity) activities.Add(entity);
				else if (entity is PELTERIANoteHistory) notes.Add(entity);
				else if (entity is PELTERIAOpportunity) opportunities.Add(entity);
				else secondaryContacts.Add(entity);
			}
			// AddChildren skips records whose id the sent contact already has.
			sentContact.activities = (PELTERIAActivity[])AddChildren(sentContact.activities, activities.ToArray(typeof(PELTERIAActivity)), typeof(PELTERIAActivity));
			sentContact.notesHistory = (PELTERIANoteHistory[])AddChildren(sentContact.notesHistory, notes.ToArray(typeof(PELTERIANoteHistory)), typeof(PELTERIANoteHistory));
			sentContact.opportunities = (PELTERIAOpportunity[])AddChildren(sentContact.opportunities, opportunities.ToArray(typeof(PELTERIAOpportunity)), typeof(PELTERIAOpportunity));
			sentContact.secondaryContacts = (PELTERIASecondaryContact[])AddChildren(sentContact.secondaryContacts, secondaryContacts.ToArray(typeof(PELTERIASecondaryContact)), typeof(PELTERIASecondaryContact));
		}

		private void UpdateError(Exception ex, SyncErrorCategory category, PELTERIAUser pelteriaUser, string db)
		{
			// Logs the failure with its category, then fills a SyncError marked as a warning from
			// the arguments. MethodName is ApplyUpdatesFromMWare whichever Apply method failed.
			log.Error("Applying an update from the handheld failed (" + category + ")", ex);
			SyncError syncError = SyncErrorFactory.CreateSyncError();
			syncError.SyncStatus = SyncingStatus.SyncWarning;
			syncError.Severity = SyncErrorSeverity.Warning;
			syncError.Category = category;
			syncError.ErrorMessage = ex.Message;
			syncError.ClassName = "PELTERIADataProcessor";
			syncError.MethodName = "ApplyUpdatesFromMWare";
			syncError.DBUserName = pelteriaUser.DBUserName;
			syncError.DatabaseName = db;
		}
	}
}
