/*
 * Builds Act! contacts into PELTERIAContact records and works out which items the device holds
 * that Act! no longer has. CreatePELTERIAContactArray copies the mapped contact fields into one
 * Hashtable per contact and turns each Hashtable into a PELTERIAContact. Contacts are reused from
 * Registry by ID. The method then sets each contact's UpdateType and attaches its activities, note
 * histories, opportunities and secondary contacts. The GetDeleted* methods share one pattern: copy
 * the device's IDs into a list, fetch the current Act! items, remove every ID found, and return
 * the remaining IDs as records marked "D". Exceptions are caught and logged, and the result built
 * so far is returned, which can be null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Controls;
using Act.Framework.CustomEntities;
using Act.Framework.Entities;
using Act.Framework.Histories;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Shared;
using Act.Shared.Collections;
using Act.Shared.Exceptions;

using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
    /// <summary>
    /// This class is responsible for implementing the db gateway untity to retrieve
    /// the contact,activity information from the Act ( 2005). It implements the
    /// bridge design pattern to communicate between VM and Act API
    /// </summary>	
    public partial class ACTSDKGateway : DBGateway
    {
        #region Private methods

        /// <summary>
        /// Create PELTERIA array from contact list from num 3.6 DB
        /// </summary>
        /// <param name="actContactArray">Act contact list</param>
        /// <returns></returns>
        private PELTERIAContact[] CreatePELTERIAContactArray(ArrayList actContactArray, DTOFilter filter,
            SyncLogger syncLogger, string currentUserGUID, string dbName, bool syncClearedActivities,
            AccountTypeName accTypeName, string pelteriaUserName, bool isSendAllData, bool isSendAllActivities)
        {           
            string str;
            string strDBFieldName = "";
            // One Hashtable for each input contact, indexed by the loop position j. A contact that
            // fails part-way leaves its slot partly filled but unused.
            Hashtable[] listPELTERIAContact = new Hashtable[actContactArray.Count];
            // Holds the finished contacts. The result can be shorter than the input, because
            // failed contacts are skipped, and with isSendAllActivities so are contacts without
            // activities.
            ArrayList contactList = new ArrayList(actContactArray.Count);
            SyncError act2Error = null;         
 
            Contact contact;
            SortedList mappedFieldsList = filter.MappedFieldsList;
            SortedList oppMappedFieldsList = filter.OpportunityMappedFieldsList;
            PELTERIAContact pelteriaContact;
            // Appended to any mapped field value longer than 255 characters (see the truncation
            // below).
            string strNoteTruncated = MelneBex.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("msg.note.truncated");
            NoteSortCriteria[] csNoteDate;
            HistorySortCriteria[] csHistoryStartTime;
            IFilterCriteria[] notesDisplayDateFilter;
            IFilterCriteria[] historyStartTimeFilter;
               
            //activities
            ActivitySortCriteria csActivity = GetActivitySortCriteria();
            // The sort and filter criteria are built once, before the contact loop, and passed
            // unchanged to every per-contact fetch, so each contact is queried with the same
            // criteria.
            IActivityFilterCriteria[] actActivityFilter = GetActActivitiesFilter(filter);
            ActivityFilterClause[] recActFilter = GetRecurringActActivitiesFilter(filter);

            // Case-sensitive search of filter.NHistoryTypes for an entry named exactly "Note". It
            // stops at the first match, and the flag is passed to the note-history fetch.
            bool isNoteExist = false;
            for (int i = 0; i < filter.NHistoryTypes.Length; i++)
            {
                if (filter.NHistoryTypes[i].name.Equals("Note"))
                {
                    isNoteExist = true;
                    break;
                }
            }

            // History and note criteria for all contacts. isSendAllData goes into both filter
            // builders, so those builders can widen the range for a first full sync.
            csHistoryStartTime = GetHistorySortCriteriaByStartTime();
            csNoteDate = GetNotesSortCriteriaByDisplayDate();
            historyStartTimeFilter = GetHistoryFilterByStartTime(filter, isSendAllData);
            notesDisplayDateFilter = GetNotesFilterByDisplayDate(filter, isSendAllData);

            bool isContactExist;

            // opportunities
            SortCriteria[] csOpp = GetOpportunitySortCriteria();
            // Opportunity sort and filter, also shared by every contact in the loop.
            IFilterCriteria[] opportunityFilter = GetOpportunityFilterByProcess(filter, isSendAllData);

            int count = actContactArray.Count;
            // Each contact is processed on its own: an exception inside the try below drops only
            // that contact and moves on to the next one.
            for (int j = 0; j < count; j++)
            {
                try
                {
                    // An item that is not a Contact throws InvalidCastException here, and the
                    // outer catch skips it.
                    contact = ((Contact)actContactArray[j]);
                    listPELTERIAContact[j] = new Hashtable();
                    //1   Loop for general property
                    foreach (string pelteriaField in mappedFieldsList.Keys)
                    {
                        try
                        {
                            // Each PELTERIA field key maps to a Hashtable of Act! field name to
                            // PELTERIADataType. The loop leaves the last enumerated pair in
                            // strDBFieldName and dataType, and that pair is the field read.
                            Hashtable mappedTable = (Hashtable)mappedFieldsList[pelteriaField];
                            IDictionaryEnumerator enumerator = mappedTable.GetEnumerator();
                            PELTERIADataType dataType = PELTERIADataType.pelteriaString;
                            while (enumerator.MoveNext())
                            {
                                strDBFieldName = (string)enumerator.Key;
                                dataType = (PELTERIADataType)enumerator.Value;
                            }
                           
                            // An empty string from GetPropertyForContact adds nothing, so the key
                            // is simply absent from the contact's Hashtable.
                            str = GetPropertyForContact(contact, strDBFieldName, dataType,false);

                            if (str != "")
                            {
                                // Values up to 255 characters are kept whole. Longer ones keep
                                // their first 235 characters, then strNoteTruncated, then "(RO)".
                                // For example, a 300-character value becomes 235 characters plus
                                // the message plus the suffix.
                                if (str.Length <= 255)
                                    listPELTERIAContact[j].Add(pelteriaField, str);
                                else
                                    listPELTERIAContact[j].Add(pelteriaField, str.Substring(0, 235) + strNoteTruncated + "(RO)");
                            }
                        }
                        catch (System.Exception e)
                        {
                            // A failing field is only skipped, and the remaining mapped fields of
                            // the same contact are still read.
                            log.Warn("Error retrieving contact field:" + e.Message);
                            System.Diagnostics.Debug.WriteLine("ACTSDKGateway:CreatePELTERIAContact: " + e.Message);
                            // Log the error occured.
                            act2Error = SyncErrorFactory.CreateSyncError();
                            act2Error.SyncStatus = SyncingStatus.LogOut;
                            act2Error.Severity = SyncErrorSeverity.Low;
                            act2Error.Category = SyncErrorCategory.FailDataReceived;
                            act2Error.ErrorMessage = e.Message;
                            act2Error.ClassName = "ACTSDKGateway";
                            act2Error.MethodName = "CreatePELTERIAContact";
                            act2Error.DatabaseName = CurrentDatabaseName;
                            act2Error.DBUserName = CurrentUserName;
                        }
                    } //for each

                    //2 Create few special field

                    //2.1 contact id

                    listPELTERIAContact[j].Add("id", contact.ID.ToString());

                    //2.2 contact createTime
                    try
                    {
                        // Falls back to the current time if reading CREATEDATE throws, including
                        // when the value is null and ToString fails. If a mapped field already
                        // used the key "createTime", both Adds throw and the outer catch drops the
                        // contact.
                        listPELTERIAContact[j].Add("createTime", ((object)contact.Fields["TBL_CONTACT.CREATEDATE", true]).ToString());
                    }
                    catch (System.Exception)
                    {
                        listPELTERIAContact[j].Add("createTime", System.DateTime.Now.ToString());
                    }
                    //2.3 contact editTime
                    try
                    {
                        // A null EDITDATE and a read error both fall back to the current time, so
                        // every contact that gets this far has an editTime.
                        object objEditDate = contact.Fields["TBL_CONTACT.EDITDATE", true];
                        if (objEditDate != null)
                            listPELTERIAContact[j].Add("editTime", ((object)contact.Fields["TBL_CONTACT.EDITDATE", true]).ToString());
                        else
                        {
                            listPELTERIAContact[j].Add("editTime", System.DateTime.Now.ToString());
                        }
                    }
                    catch (System.Exception)
                    {
                        listPELTERIAContact[j].Add("editTime", System.DateTime.Now.ToString());
                    }
                }
                catch (System.Exception e)
                {
                    // Skips the whole contact with continue. No registry lookup happens and
                    // nothing is added to contactList for it.
                    log.Warn("Error creating contact:" + e.Message);
                    System.Diagnostics.Debug.WriteLine("ACTSDKGateway:CreatePELTERIAContact: " + e.Message);
                    // Log the error occured.
                    act2Error = SyncErrorFactory.CreateSyncError();
                    act2Error.SyncStatus = SyncingStatus.LogOut;
                    act2Error.Severity = SyncErrorSeverity.Low;
                    act2Error.Category = SyncErrorCategory.FailContactReceived;
                    act2Error.ErrorMessage = e.Message;
                    act2Error.ClassName = "ACTSDKGateway";
                    act2Error.MethodName = "CreatePELTERIAContact";
                    act2Error.DatabaseName = CurrentDatabaseName;
                    act2Error.DBUserName = CurrentUserName;

                    continue;
                }

                // Contacts are cached in Registry by Act! ID. A cached object is reused as it is,
                // and the Hashtable just built is used only when no cached contact exists. All
                // later assignments in this loop write onto that shared object.
                pelteriaContact = Registry.getPELTERIAContact(contact.ID.ToString());
                if (pelteriaContact == null)
                {
                    pelteriaContact = new PELTERIAContact(listPELTERIAContact[j]);
                    Registry.addPELTERIAContact(pelteriaContact);
                }
                // Bugzilla#15361, Prompt 'Sync Conflict message twice when device re-synced to PC for the first time
                if (isSendAllData)
                    pelteriaContact.UpdateType = "N"; //New Registration Sync.
                else if (isSendAllActivities)
                    pelteriaContact.UpdateType = "U";
                else
                //Check for already synced record then npupdate over else Del n New,for 2nd Sync
                //for duplicate check
                {
                    // This branch is used only when neither flag is set. The sync logger returns a
                    // match count for this contact, user, database and PELTERIA user, and any
                    // count above zero counts as already synced. SetUpdateType then chooses the
                    // type from the last and current sync times.
                    if (syncLogger.IsContactGUIDExist(pelteriaContact.id, currentUserGUID, dbName,pelteriaUserName) > 0)
                        isContactExist = true;
                    else
                        isContactExist = false;
                    SetUpdateType(pelteriaContact, filter.LastSyncTime, filter.CurrentSyncTime,isContactExist);//#10238 
                }

                // #20349
                // if sendAllActivities flag is set
                // return only activities for the contact
                // and nothing else
                // sendAllActivities will mainly be used by
                // script loader
                PELTERIAActivity[] pelteriaActArr = this.GetActivitiesForContact(contact, 
                    csActivity, actActivityFilter, recActFilter, filter, syncLogger, currentUserGUID, dbName,
                    pelteriaContact.id,  syncClearedActivities,
                    accTypeName, pelteriaUserName, isSendAllData, isSendAllActivities);
                // Activities are fetched for every contact, and both flags are passed through so
                // the activity query follows the same mode.
                pelteriaContact.activities = pelteriaActArr;

                // With isSendAllActivities set, notes, opportunities and secondary contacts are
                // not fetched. Those properties stay as they were: null for a new object, or
                // earlier values on a cached Registry object.
                if (!isSendAllActivities)
                {
                    // Get Note Histories
                    pelteriaContact.notesHistory = this.GetNoteHistoriesForContact(contact,
                        historyStartTimeFilter, csHistoryStartTime,
                        isNoteExist, notesDisplayDateFilter, csNoteDate,
                        filter, syncLogger, currentUserGUID, dbName, pelteriaContact.id, pelteriaUserName, isSendAllData);
                    // Get Opportunities
                    pelteriaContact.opportunities = this.GetOpportunitiesForContact(contact,
                        csOpp, opportunityFilter,
                        filter, syncLogger, currentUserGUID, dbName,
                        pelteriaContact.id, pelteriaUserName, isSendAllData);
                    //#23496
                    // Get Secondary Contacts
                    pelteriaContact.secondaryContacts = this.GetSecondaryContactsForContact (contact, 
                        filter, syncLogger, currentUserGUID, dbName, 
                        pelteriaContact.id, pelteriaUserName, isSendAllData);
                }
                // #20349  if SendAllActivities is true
                // Dont return any contact which does not have activities
                if (isSendAllActivities)
                {
                    // In activities-only mode, a contact whose activities array is null or empty
                    // is left out of the result.
                    if (pelteriaContact.activities != null && pelteriaContact.activities.Length > 0)
                        contactList.Add(pelteriaContact);
                }
                else
                    contactList.Add(pelteriaContact);
                 
            }
                                                            
              // Builds a typed PELTERIAContact[] in input order, minus the skipped contacts.
              return (PELTERIAContact[])contactList.ToArray(typeof(PELTERIAContact));
        }

        #endregion

        #region Published methods
        
        /// <summary>
        /// Returns the deleted contacts based on iSight GUID, and the Act! contact is 
        /// exist but it is not existing in Mobilize
        /// NOTE:
        /// this function should be executed ahead of "getContacts", because it would like to check
        /// the number of new contacts and then to see what is the deleted contact
        /// </summary>
        /// <param name="contactGuids"></param>
        /// <returns></returns>
        public override MelneBex.PELTERIA.DomainModel.PELTERIAContact[] GetDeletedContacts(string[] contactGuids) 
        {
            // contactGuids must not be null: its Length is read before the try block, so a null
            // array throws to the caller instead of being logged.
            ContactList actList = null;
            ArrayList uniqeList = new ArrayList();
            PELTERIAContact[] deletedContacts = null;
            SyncError act2Error = null;
            
            // Create a uniqe list of contacts
            for (int i = 0; i < contactGuids.Length; i++)
            {
                // Empty strings are left out of the list, but the count check below still compares
                // against the full array length, empty entries included.
                if (contactGuids[i] != "")
                    uniqeList.Add(contactGuids[i]);
            }


            try
            {
                // All requested GUIDs are passed to GetActContacts. If as many contacts come back
                // as GUIDs were sent, the method returns null, meaning nothing was deleted. For
                // example, 5 GUIDs and 5 contacts give null, while 5 GUIDs and 4 contacts lead to
                // the comparison loop.
                actList = GetActContacts(contactGuids);
                if (actList.Count == contactGuids.Length)
                    return null;
                for (int i = 0; i < actList.Count; i++)
                {                    
                    if (actList[i] == null)
                        continue;
                    // Every ID found in Act! is removed from the list, and whatever remains was
                    // not found. ArrayList.Remove takes out only the first match, so a GUID sent
                    // twice stays in the list once and is reported deleted.
                    if (uniqeList.Contains(actList[i].ID.ToString()))
                        uniqeList.Remove(((object)(actList[i].ID)).ToString());
                }

                // Each remaining GUID becomes a bare PELTERIAContact holding only its id and
                // UpdateType "D".
                deletedContacts = new PELTERIAContact[uniqeList.Count];
                for (int i = 0; i < uniqeList.Count; i++)
                {
                    deletedContacts[i] = new PELTERIAContact();
                    deletedContacts[i].id = (string)uniqeList[i];
                    deletedContacts[i].UpdateType = "D";
                }
                
            }
            catch ( System.Exception e ) 
            {
                // On failure the error is logged and deletedContacts is returned, which is null if
                // the failure came before the array was built.
                log.Error("Retrieving deleted contacts failed: " + e.Message, e);
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetDeletedContacts: " + e.Message); 
            }
            return deletedContacts;
        }

        /// <summary>
        /// Returns the device's activity IDs that no longer resolve to an Act! activity, each
        /// marked "D". Through clearedActivities it also returns the cleared activities of this
        /// contact that the device holds, each marked "M". A null activityGuids is treated as an
        /// empty list.
        /// </summary>
        public override PELTERIAActivity[] GetDeletedAndClearedActivities(string contactGuid, string userGuid, string[] activityGuids, ref PELTERIAActivity[] clearedActivities, AccountTypeName accTypeName)
        {
            log.Debug("GetDeletedAndClearedActivities");
            ActivityList actList = null;
            ArrayList tempActList = new ArrayList();
            ArrayList uniqeList = new ArrayList();
            ArrayList clearedActList = new ArrayList();
            Hashtable haActSorted = new Hashtable();
            Activity act = null;
            PELTERIAActivity pelteriaAct = null;
            PELTERIAActivity[] deletedActivities = null;
            int tempCount=0;
            SyncError act2Error = null;

            // Create a uniqe list of contacts
            if (activityGuids != null)
            {
                for (int i = 0; i < activityGuids.Length; i++)
                {
                    uniqeList.Add(activityGuids[i]);
                }
            }

            try
            {
                log.Debug("\tGetActivities for contact");
                actList = GetActActivitiesForContact(contactGuid);
                //47962: make sure that activities with the same ID get grouped together
                if (actList != null)
                {
                    // After a descending sort by DateTimeModified, the loop runs from the last
                    // index to the first and keeps the first entry it meets for each ActivityId,
                    // which is the least recently modified one. For example, copies modified at
                    // 10:00 and 11:00 sort as [11:00, 10:00], so the loop meets 10:00 first and
                    // keeps it.
                    ActivityFieldDescriptor actFieldDescriptor = new ActivityFieldDescriptor(ActivityField.DateTimeModified);
                    actList.ApplySort(actFieldDescriptor, ListSortDirection.Descending);
                    for (int c = actList.Count-1; c>=0; c--)
                    {
                        act = actList[c];
                        if (act == null)
                            continue;
                        if (!haActSorted.ContainsKey(act.ActivityId))
                        {
                            haActSorted.Add(act.ActivityId, act);
                        }
                    }
                }

				// Flattens the one-per-ID Hashtable into a list. Hashtable key order is
				// unspecified, so the processing order below is too.
				foreach (Guid actId in haActSorted.Keys)
				{
                    tempActList.Add(haActSorted[actId]);
					tempCount++;
				}
                for (int c = 0; c < tempActList.Count; c++)
                {
                    act = (Activity)tempActList[c];
                    if (act == null)
                        continue;
                    // Only activities whose IDs the device sent are checked. One that is not
                    // marked deleted leaves the deletion list, and one that is cleared also gets
                    // into the cleared list, independently of its deleted state. A null result
                    // from CreatePELTERIAActivity is skipped.
                    if (uniqeList.Contains(((object)(act.ActivityId)).ToString()))
                    {
                        if (!act.IsDeleted)
                            uniqeList.Remove(((object)(act.ActivityId)).ToString());

                        if (act.IsCleared)
                        {
                            pelteriaAct = CreatePELTERIAActivity(act, accTypeName);
                            // #20568
                            if (pelteriaAct != null)
                                clearedActList.Add(pelteriaAct);
                        }

                        // if the activity could belong to more than one contact, then uniqueList did not remove account GUID yet
                        // just let device do the delete.
                        if (act.ActivityContacts.Count > 1)
                                uniqeList.Remove(((object)(act.ActivityId)).ToString());
                    }
                }
                log.Debug("\t/GetActivities for contact"); 

                // The array is sized to all remaining IDs. An ID that GetActActivity still
                // resolves leaves a null slot, so callers must skip null entries.
                deletedActivities = new PELTERIAActivity[uniqeList.Count];
                Activity activity = null;
                ActivityContactCollection acc = null;

                for (int i = 0; i < uniqeList.Count; i++)
                {
                    if ((string)uniqeList[i] != "")
                        activity = GetActActivity((string)uniqeList[i]);
                    if (activity != null)
                    {
                        continue;
                    }

                    deletedActivities[i] = new PELTERIAActivity();
                    deletedActivities[i].id = (string)uniqeList[i];
                    deletedActivities[i].UpdateType = "D";
                }                                

                //send the cleared activities back
                clearedActivities = new PELTERIAActivity[clearedActList.Count];
                for (int i = 0; i < clearedActList.Count; i++)
                {
                    clearedActivities[i] = (PELTERIAActivity)clearedActList[i];
                    // UpdateType is set to "M" on the objects returned by CreatePELTERIAActivity.
                    clearedActivities[i].UpdateType = "M";
                }
            }
            catch (System.Exception e)
            {
                // The failure is logged and deletedActivities is returned, null or partly filled
                // depending on where the exception was thrown.
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetDeletedAndClearedActivities: " + e.Message);
                log.Warn("Retrieving deleted and cleared activities failed: " + e.Message);
                // Log the error occured.
                act2Error = SyncErrorFactory.CreateSyncError();
                act2Error.SyncStatus = SyncingStatus.LogOut;
                act2Error.Severity = SyncErrorSeverity.Low;
                act2Error.Category = SyncErrorCategory.FailActivityReceived;
                act2Error.ErrorMessage = e.Message;
                act2Error.ClassName = "ACTSDKGateway";
                act2Error.MethodName = "GetDeletedAndClearedActivities";
                act2Error.DatabaseName = CurrentDatabaseName;
                act2Error.DBUserName = CurrentUserName;
            }
            log.Debug("/GetDeletedAndClearedActivities"); 
            return deletedActivities;
        }
        
        /// <summary>
        /// Histories and notes are checked against one shared ID list, so an ID is kept if it
        /// matches either kind. noteHistoriesGuids must not be null, because it is read before the
        /// try block.
        /// </summary>
        public override PELTERIANoteHistory[] GetDeletedNoteHistories(
            string contactGuid,
            string[] noteHistoriesGuids,
            DTOFilter filter)
        {
            log.Debug("Get deleted NoteHistories");
            HistoryList hisList = null;
            NoteList noteList = null;
            ArrayList uniqeList = new ArrayList();
            PELTERIANoteHistory[] deletedNoteHistories = null;
            SyncError act2Error = null;
            
            // Create a uniqe list of contacts
            for (int i = 0; i < noteHistoriesGuids.Length; i++)
                uniqeList.Add(noteHistoriesGuids[i]);
            
            try
            {
                // Both queries take the filter, so only histories and notes inside the filter
                // count as existing. Any sent ID that these filtered queries do not return ends up
                // reported as deleted.
                hisList = GetActHistoriesForContact(contactGuid,filter);
                noteList = GetActNotesForContact(contactGuid,filter);
                
                string id;
                string noteID;
                History act2His = null;
                Note note = null;

                // History
                if (hisList != null)
                    for (int i = 0; i < hisList.Count; i++)
                    {
                        act2His = hisList[i];
                        if (act2His == null)
                            continue;
                        id = act2His.ID.ToString();
                        if (uniqeList.Contains(id))
                        {
                            uniqeList.Remove(id);
                        }
                        // A history linked to more than one contact gets a second Remove. This
                        // takes out a duplicate copy of its ID if there is one, and does nothing
                        // otherwise.
                        if (act2His.ContactList.Count > 1)
                            uniqeList.Remove(id);

                    }


                if (noteList != null)
                for (int i = 0; i < noteList.Count; i++)
                {
                    note = noteList[i];
                    if (note == null)
                        continue;
                    noteID = note.ID.ToString();
                    if (uniqeList.Contains(noteID))
                    {
                        uniqeList.Remove(noteID);
                    }
                    // The same second-Remove rule applies to notes linked to more than one
                    // contact.
                    if (note.ContactList.Count > 1)
                        uniqeList.Remove(noteID);

                }

                // An empty remainder gives null, not an empty array.
                if (uniqeList.Count == 0)
                    return null;

                // Each remaining ID, including an empty string, becomes a bare PELTERIANoteHistory
                // marked "D".
                deletedNoteHistories = new PELTERIANoteHistory[uniqeList.Count];
                for (int i = 0; i < uniqeList.Count; i++)
                {
                    deletedNoteHistories[i] = new PELTERIANoteHistory();
                    deletedNoteHistories[i].id = (string)uniqeList[i];
                    deletedNoteHistories[i].UpdateType = "D";
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetDeletedNoteHistories: " + e.Message);
                log.Error("Retrieving deleted noteHistories failed: " + e.Message, e); 
            }
            log.Debug("/Get deleted NoteHistories"); 
            return deletedNoteHistories;
        }

        /// <summary>
        /// Same pattern for the opportunities of one contact: sent IDs not found among them are
        /// returned as records marked "D". oppGuids must not be null.
        /// </summary>
        public override PELTERIAOpportunity[] GetDeletedOpportunities(string contactGuid, string[] oppGuids)
        {
            log.Debug("Get deleted Opportunities");
            OpportunityList oppList = null;
            ArrayList uniqeList = new ArrayList();
            PELTERIAOpportunity[] deletedOpportunities = null;
            SyncError act2Error = null;
            
            // Create a uniqe list of contacts
            for (int i = 0; i < oppGuids.Length; i++)
                uniqeList.Add(oppGuids[i]);
            
            try
            {

                oppList = GetActOpportunitiesForContact(contactGuid);

                string id;
                Opportunity opp = null;

                // 17157
                if (oppList != null)
                for (int i = 0; i < oppList.Count; i++)
                {
                    opp = oppList[i];
                    if (opp == null)
                        continue;
                    id = ((object)(opp.ID)).ToString();
                    if (uniqeList.Contains(id))
                    {
                        uniqeList.Remove(id);
                    }
                    // An opportunity with more than one contact name gets a second Remove, which
                    // takes out a duplicate copy of its ID if there is one.
                    if (opp.ContactNames.Length > 1)
                        uniqeList.Remove(id);
                }
                // Returns null when every sent ID was found.
                if (uniqeList.Count == 0)
                    return null;
                deletedOpportunities = new PELTERIAOpportunity[uniqeList.Count];
                for (int i = 0; i < uniqeList.Count; i++)
                {
                    // Empty-string IDs leave null slots in the returned array, because the array
                    // was sized before they were filtered.
                    if ((string)uniqeList[i] != "")
                    {
                        // since created based on none existing object, we would get exception
                        // anyway, so keeping it simple, do not use the actual object to create
                        // this delete object (id and deletetype only).
                        deletedOpportunities[i] = new PELTERIAOpportunity();
                        deletedOpportunities[i].id = (string)uniqeList[i];
                        deletedOpportunities[i].UpdateType = "D";
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors are logged and the possibly partial array, or null, is returned.
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetDeletedOpps: " + e.Message);
                log.Error("Retrieving deleted opportunities failed: " + e.Message, e);
            }
            log.Debug("/Get deleted Opportunities"); 
            return deletedOpportunities;
        }

        /// <summary>
        /// Finds the product IDs sent for one opportunity that Act! no longer has under it. There
        /// is no multi-contact check here, and oppProductsGuids must not be null.
        /// </summary>
        public override PELTERIAOpportunityProduct[] GetDeletedOpportunityProducts(string oppGuid,
           string[] oppProductsGuids)
        {
            log.Debug("Get deleted Opportunity products");    
            CustomEntityList<OpportunityProduct> oppProductList = null;
            ArrayList uniqeList = new ArrayList();
            ArrayList oppProductGuidList = new ArrayList();
            PELTERIAOpportunityProduct[] deletedOppProducts = null;
            SyncError act2Error = null;
                        
            for (int i = 0; i < oppProductsGuids.Length; i++)
                uniqeList.Add(oppProductsGuids[i]);
            
            try
            {

                // Products are looked up per opportunity, so an ID that has moved to another
                // opportunity is also reported deleted here.
                oppProductList = GetActOpportunityProductsForOpportunity(oppGuid);
                string id;
                OpportunityProduct oppProduct = null;

                if (oppProductList != null)
                for (int i = 0; i < oppProductList.Count; i++)
                {
                    oppProduct = oppProductList[i];
                    if (oppProduct == null)
                        continue;
                    id = ((object)(oppProduct.ID)).ToString();
                    if (uniqeList.Contains(id))
                    {
                        uniqeList.Remove(id);
                    }
                }
                // Empty IDs are filtered out before the array is sized, so unlike opportunities
                // the result has no null slots and the check at 614 is always true.
                for (int i = 0; i < uniqeList.Count; i++)
                {
                    id = (((object)(uniqeList[i])).ToString());
                    if (id != "")
                    {
                        oppProductGuidList.Add(id);
                    }

                }
                // Returns null when nothing remains to delete.
                if (oppProductGuidList.Count == 0) return null;
                deletedOppProducts = new PELTERIAOpportunityProduct[oppProductGuidList.Count];
                for (int i = 0; i < oppProductGuidList.Count; i++)
                {
                    if ((string)oppProductGuidList[i] != "")
                    {
                        // since created based on none existing object, we would get exception
                        // anyway, so keeping it simple, do not use the actual object to create
                        // this delete object (id and deletetype only).
                        deletedOppProducts[i] = new PELTERIAOpportunityProduct();
                        deletedOppProducts[i].id = (string)oppProductGuidList[i];
                        deletedOppProducts[i].UpdateType = "D";
                    }
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetDeletedOppProducts: " + e.Message);
                // A failure is logged, and null or the partial array is returned.
                log.Warn("Retrieving deleted opportunity products failed: " + e.Message);
            }
            log.Debug("/Get deleted Opportunity products");    
            return deletedOppProducts;
        }


    #endregion
     }
}
