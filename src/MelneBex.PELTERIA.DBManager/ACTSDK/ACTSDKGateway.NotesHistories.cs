/*
 * Reads a contact's ACT! histories and notes for the handheld sync, filtered by visibility and
 * edit date and capped by counts, and converts each into a PELTERIANoteHistory that Registry
 * caches by ACT! id. Each item gets an update type, either "N" for a full send or from the sync
 * log otherwise. Notes are exposed as a type of their own named "Note" with id 0, listed ahead of
 * the ACT! history types. IsNoteType uses that name to choose whether an item coming back from the
 * handheld is written as an ACT! note or as a history. The sort and filter arrays are built by the
 * helpers in Filters and handed into GetNoteHistoriesForContact by the caller. Updates from the
 * handheld are dropped when their edit time is older than the ACT! record's.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Act.Framework.Notes;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DBSyncLog;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
	/// <summary>
	/// ACT! notes and histories for the handheld ("Note" is a note-history type of its own) and the
	/// notes and histories written back.
	/// </summary>
	public partial class ACTSDKGateway : DBGateway
	{
		/// <summary>
		/// Type name the handheld uses for notes; IsNoteType compares against it exactly.
		/// </summary>
		private const string NOTE_TYPE_NAME = "Note";
		/// <summary>
		/// Id given to the note type in the type list; ACT! history types keep their own ids.
		/// </summary>
		private const int NOTE_TYPE_ID = 0;

		#region Filters

		private HistorySortCriteria[] GetHistorySortCriteriaByStartTime()
		{
			// Newest first, so the HistoryNumber cap in GetNoteHistoriesForContact keeps the most
			// recent histories.
			return new HistorySortCriteria[] { new HistorySortCriteria(
				PELTERIAActFramework.Histories.GetFieldDescriptor("TBL_HISTORY.STARTDATETIME", true), ListSortDirection.Descending) };
		}

		private NoteSortCriteria[] GetNotesSortCriteriaByDisplayDate()
		{
			// Newest display date first, so the NotesNumber cap keeps the most recent notes.
			return new NoteSortCriteria[] { new NoteSortCriteria(
				PELTERIAActFramework.Notes.GetFieldDescriptor("TBL_NOTE.DISPLAYDATE", true), ListSortDirection.Descending) };
		}

		/// <summary>
		/// Public ones only when the user syncs public data; up to the sync time (changed since the last sync unless all is sent).
		/// </summary>
		private IFilterCriteria[] GetHistoryFilterByStartTime(DTOFilter filter, bool isSendAllData)
		{
			// The date window is applied to the history's edit date, not its start time.
			return GetNoteHistoryFilter(PELTERIAActFramework.Histories.GetFieldDescriptor("TBL_HISTORY.EDITDATE", true), filter, isSendAllData);
		}

		private IFilterCriteria[] GetNotesFilterByDisplayDate(DTOFilter filter, bool isSendAllData)
		{
			return GetNoteHistoryFilter(PELTERIAActFramework.Notes.GetFieldDescriptor("TBL_NOTE.EDITDATE", true), filter, isSendAllData);
		}

		private IFilterCriteria[] GetNoteHistoryFilter(Act.Framework.MutableEntities.MutableEntityFieldDescriptor editDate,
			DTOFilter filter, bool isSendAllData)
		{
			ArrayList filterList = new ArrayList();
			// The visibility filter is always present, so private items are excluded whenever
			// filter.Visibility excludes them.
			filterList.Add(new PrivateFilterCriteria(filter.Visibility));
			// The date window is added only for an incremental sync; a full send or a changed sync
			// scope drops it, so every visible item is returned and only the count caps limit it.
			if (!isSendAllData && !filter.IsSyncingScopeChanged)
				filterList.Add(new DateFilterCriteria(editDate, filter.LastSyncTime, filter.CurrentSyncTime));
			return (IFilterCriteria[])filterList.ToArray(typeof(IFilterCriteria));
		}

		private bool IsHistoryTypeToSync(DTOFilter filter, string typeName)
		{
			// Exact, case-sensitive name match against the chosen types; an empty type list means
			// no history is synced.
			for (int i = 0; i < filter.NHistoryTypes.Length; i++)
				if (filter.NHistoryTypes[i].name == typeName)
					return true;
			return false;
		}

		#endregion

		#region Notes and histories of a contact

		private PELTERIANoteHistory[] GetNoteHistoriesForContact(Contact contact,
			IFilterCriteria[] historyStartTimeFilter, HistorySortCriteria[] csHistoryStartTime,
			bool isNoteExist, IFilterCriteria[] notesDisplayDateFilter, NoteSortCriteria[] csNoteDate,
			DTOFilter filter, SyncLogger syncLogger, string currentUserGUID, string dbName,
			string pelteriaContactGUID, string pelteriaUserName, bool isSendAllData)
		{
			ArrayList result = new ArrayList();
			try
			{
				HistoryList histories = PELTERIAActFramework.Histories.GetHistories(contact, csHistoryStartTime, historyStartTimeFilter);
				int count = 0;
				// count rises only for histories that are kept, so skipped types do not use up the
				// quota; e.g. with HistoryNumber 2 and types [Call, Meeting, Call, Call] where
				// only Call is chosen, the first two Calls are taken.
				for (int i = 0; histories != null && i < histories.Count && count < filter.HistoryNumber; i++)
				{
					History history = histories[i];
					// Histories without a type are always skipped.
					if (history.HistoryType == null || !IsHistoryTypeToSync(filter, history.HistoryType.Name))
						continue;
					AddNoteHistory(result, LoadPELTERIANoteHistory(history, null), filter, syncLogger, currentUserGUID, dbName, pelteriaContactGUID, pelteriaUserName, isSendAllData);
					count++;
				}
				// Notes are read only when the caller says notes exist; since no note is skipped,
				// the loop index itself serves as the NotesNumber cap.
				if (isNoteExist)
				{
					NoteList notes = PELTERIAActFramework.Notes.GetNotes(contact, csNoteDate, notesDisplayDateFilter);
					for (int i = 0; notes != null && i < notes.Count && i < filter.NotesNumber; i++)
						AddNoteHistory(result, LoadPELTERIANoteHistory(null, notes[i]), filter, syncLogger, currentUserGUID, dbName, pelteriaContactGUID, pelteriaUserName, isSendAllData);
				}
			}
			catch (Exception e)
			{
				log.Warn("Retrieving notes and histories failed: " + e.Message);
				SyncError syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.SyncWarning;
				syncError.Severity = SyncErrorSeverity.Moderate;
				syncError.Category = SyncErrorCategory.NoteHistoryRetrievingFailed;
				syncError.ErrorMessage = e.Message;
				syncError.ClassName = "ACTSDKGateway";
				syncError.MethodName = "GetNoteHistoriesForContact";
				syncError.DatabaseName = CurrentDatabaseName;
				syncError.DBUserName = CurrentUserName;
			}
			return (PELTERIANoteHistory[])result.ToArray(typeof(PELTERIANoteHistory));
		}

		private void AddNoteHistory(ArrayList result, PELTERIANoteHistory noteHistory, DTOFilter filter, SyncLogger syncLogger,
			string currentUserGUID, string dbName, string pelteriaContactGUID, string pelteriaUserName, bool isSendAllData)
		{
			if (noteHistory == null)
				return;
			// A full send marks every item "N"; otherwise SetUpdateType decides from the sync
			// window and from whether the sync log already holds this id for the contact, user,
			// database and handheld user.
			if (isSendAllData)
				noteHistory.UpdateType = "N";
			else
			{
				bool isGUIDExist = syncLogger.IsNHistoryGUIDExist(noteHistory.id, pelteriaContactGUID, currentUserGUID, dbName, pelteriaUserName) > 0;
				SetUpdateType(noteHistory, filter.LastSyncTime, filter.CurrentSyncTime, isGUIDExist);
			}
			result.Add(noteHistory);
		}

		private PELTERIANoteHistory LoadPELTERIANoteHistory(History history, Note note)
		{
			// Callers pass exactly one of history or note; if both were given, the history's id
			// would be used.
			string id = history != null ? history.ID.ToString() : note.ID.ToString();
			// Registry caches by ACT! id, so an entity already loaded is reused rather than
			// rebuilt.
			PELTERIANoteHistory noteHistory = Registry.getPELTERIANoteHistory(id);
			if (noteHistory == null)
			{
				noteHistory = CreatePELTERIANoteHistory(history, note);
				Registry.addPELTERIANoteHistory(noteHistory);
			}
			return noteHistory;
		}

		/// <summary>
		/// A note (its text is regarding and details) or a history as the handheld gets it.
		/// </summary>
		private PELTERIANoteHistory CreatePELTERIANoteHistory(History history, Note note)
		{
			Hashtable properties = new Hashtable();
			// History and note both derive from MutableEntity, which supplies the id and
			// timestamps common to both.
			Act.Framework.MutableEntities.MutableEntity entity = history != null ? (Act.Framework.MutableEntities.MutableEntity)history : note;
			ContactList contacts = history != null ? history.ContactList : note.ContactList;
			string regarding, details, type;
			properties.Add("id", entity.ID.ToString());
			properties.Add("createTime", entity.Created.ToString());
			properties.Add("editTime", entity.LastModified.ToString());
			if (note != null)
			{
				type = NOTE_TYPE_NAME;
				regarding = GlobalUtils.returnIfExists(note.NoteText);
				// A note has a single text, so it serves as both regarding and details.
				details = regarding;
				properties.Add("displayDate", note.DisplayDate);
			}
			else
			{
				type = history.HistoryType == null ? "" : history.HistoryType.Name;
				regarding = GlobalUtils.returnIfExists(history.Regarding);
				details = GlobalUtils.returnIfExists(history.Details);
				properties.Add("startTime", history.StartTime);
			}
			properties.Add("type", type);
			properties.Add("regarding", regarding);
			properties.Add("details", details);
			PELTERIANoteHistory noteHistory = new PELTERIANoteHistory(properties);
			// The type, regarding and details are stored both as fields and in the properties
			// table; IsNoteType reads the field first and the property only when the field is
			// null.
			noteHistory.type = type;
			noteHistory.regarding = regarding;
			noteHistory.details = details;
			if (history != null)
				noteHistory.durationMins = (int)(history.EndTime - history.StartTime).TotalMinutes;
			// Holds the ACT! ids of every contact linked to the item, not only the contact being
			// synced.
			string[] contactList = new string[contacts.Count];
			for (int i = 0; i < contactList.Length; i++)
				contactList[i] = contacts[i].ID.ToString();
			noteHistory.contactList = contactList;
			return noteHistory;
		}

		private HistoryList GetActHistoriesForContact(string contactGuid, DTOFilter filter)
		{
			Contact contact = GetActContact(contactGuid);
			if (contact == null)
				return null;
			// Only the visibility filter is applied, with no sort order and no date window.
			return PELTERIAActFramework.Histories.GetHistories(contact, null,
				new IFilterCriteria[] { new PrivateFilterCriteria(filter.Visibility) });
		}

		private NoteList GetActNotesForContact(string contactGuid, DTOFilter filter)
		{
			Contact contact = GetActContact(contactGuid);
			if (contact == null)
				return null;
			// Same as the history lookup: visibility only, unsorted.
			return PELTERIAActFramework.Notes.GetNotes(contact, null,
				new IFilterCriteria[] { new PrivateFilterCriteria(filter.Visibility) });
		}

		public override PELTERIANoteHistory GetPELTERIANoteHistory(string noteHistoryGuid, PELTERIAContact pelteriaContact, bool isNote)
		{
			// A cached item is returned without checking that it belongs to the given contact.
			PELTERIANoteHistory noteHistory = Registry.getPELTERIANoteHistory(noteHistoryGuid);
			if (noteHistory != null)
				return noteHistory;
			Contact contact = GetActContact(pelteriaContact.id);
			if (contact == null)
				return null;
			if (isNote)
			{
				Note note = FindNote(contact, noteHistoryGuid);
				return note == null ? null : LoadPELTERIANoteHistory(null, note);
			}
			History history = FindHistory(contact, noteHistoryGuid);
			return history == null ? null : LoadPELTERIANoteHistory(history, null);
		}

		private Note FindNote(Contact contact, string noteGuid)
		{
			// Scans all of the contact's notes unfiltered and compares each id string exactly with
			// the given one.
			NoteList notes = PELTERIAActFramework.Notes.GetNotes(contact, null, null);
			for (int i = 0; i < notes.Count; i++)
				if (notes[i].ID.ToString() == noteGuid)
					return notes[i];
			return null;
		}

		private History FindHistory(Contact contact, string historyGuid)
		{
			// Same exact-id scan over all of the contact's histories.
			HistoryList histories = PELTERIAActFramework.Histories.GetHistories(contact, null, null);
			for (int i = 0; i < histories.Count; i++)
				if (histories[i].ID.ToString() == historyGuid)
					return histories[i];
			return null;
		}

		#endregion

		#region Note and history types

		public override PELTERIANoteHistoryType[] GetPELTERIANoteHistoryTypeList()
		{
			// The list always starts with the note type, followed by every ACT! history type, all
			// marked active.
			ArrayList al = new ArrayList();
			PELTERIANoteHistoryType noteType = new PELTERIANoteHistoryType();
			noteType.id = NOTE_TYPE_ID;
			noteType.name = NOTE_TYPE_NAME;
			noteType.active = true;
			al.Add(noteType);
			HistoryType[] types = PELTERIAActFramework.Histories.GetHistoryTypes();
			for (int i = 0; i < types.Length; i++)
			{
				PELTERIANoteHistoryType t = new PELTERIANoteHistoryType();
				t.id = types[i].ID;
				t.name = types[i].Name;
				t.active = true;
				al.Add(t);
			}
			return (PELTERIANoteHistoryType[])al.ToArray(typeof(PELTERIANoteHistoryType));
		}

		public override PELTERIANoteHistoryType[] GetDefaultHistoryTypes()
		{
			PELTERIANoteHistoryType[] types = GetPELTERIANoteHistoryTypeList();
			ArrayList al = new ArrayList();
			for (int i = 0; i < types.Length; i++)
				if (types[i].IsDefaultType(types[i].id))
					al.Add(types[i]);
			return (PELTERIANoteHistoryType[])al.ToArray(typeof(PELTERIANoteHistoryType));
		}

		#endregion

		#region Notes and histories from the handheld

		private static bool IsNoteType(PELTERIANoteHistory noteHistory)
		{
			// With neither the field nor the property set, the item is treated as a history.
			string type = noteHistory.type != null ? noteHistory.type : (string)noteHistory.Properties["type"];
			return type == NOTE_TYPE_NAME;
		}

		public override void InsertNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			log.Debug("InsertNoteHistory");
			Contact contact = GetActContact(pelteriaContact.id);
			if (contact == null)
				return;
			Act.Framework.MutableEntities.MutableEntity entity;
			if (IsNoteType(pelteriaNoteHistory))
			{
				Note note = PELTERIAActFramework.Notes.CreateNote();
				setNoteProperties(note, pelteriaNoteHistory);
				// The new note is linked only to the one contact it arrived under.
				note.SetContacts(PELTERIAActFramework.Contacts.GetContactAsContactList(contact));
				note.Update();
				entity = note;
			}
			else
			{
				History history = PELTERIAActFramework.Histories.CreateHistory();
				setHistoryProperties(history, pelteriaNoteHistory);
				history.SetContacts(PELTERIAActFramework.Contacts.GetContactAsContactList(contact));
				history.Update();
				entity = history;
			}
			// Items whose bbid converts to anything other than -1 are marked "U" once inserted.
			if (Convert.ToInt32(pelteriaNoteHistory.bbid) != -1)
				pelteriaNoteHistory.UpdateType = "U";
			// The handheld id is replaced by the new ACT! id, so later updates and deletes can
			// find the record through FindNote or FindHistory.
			pelteriaNoteHistory.id = entity.ID.ToString();
			log.Debug("/InsertNoteHistory");
		}

		public override void UpdateNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			Contact contact = GetActContact(pelteriaContact.id);
			if (contact == null)
				return;
			if (IsNoteType(pelteriaNoteHistory))
			{
				Note note = FindNote(contact, pelteriaNoteHistory.id);
				// A missing note, or a handheld edit time earlier than ACT!'s LastModified
				// compared in UTC, leaves ACT! unchanged; equal times still apply the update.
				if (note == null || pelteriaNoteHistory.editTime.CompareTo(note.LastModified.ToUniversalTime()) < 0)
					return;
				setNoteProperties(note, pelteriaNoteHistory);
				note.Update();
			}
			else
			{
				History history = FindHistory(contact, pelteriaNoteHistory.id);
				if (history == null || pelteriaNoteHistory.editTime.CompareTo(history.LastModified.ToUniversalTime()) < 0)
					return;
				setHistoryProperties(history, pelteriaNoteHistory);
				history.Update();
			}
		}

		public override void DeleteNoteHistory(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			Contact contact = GetActContact(pelteriaContact.id);
			if (contact == null)
				return;
			// Notes are searched first and then histories, whatever type the item carries; nothing
			// happens if neither is found.
			Note note = FindNote(contact, pelteriaNoteHistory.id);
			if (note != null)
			{
				note.Delete();
				return;
			}
			History history = FindHistory(contact, pelteriaNoteHistory.id);
			if (history != null)
				history.Delete();
		}

		private void setNoteProperties(Note note, PELTERIANoteHistory pelteriaNoteHistory)
		{
			// Details are preferred unless null or empty, then regarding; if both are null the
			// note text is left as it is.
			string text = pelteriaNoteHistory.details != null && pelteriaNoteHistory.details != "" ? pelteriaNoteHistory.details : pelteriaNoteHistory.regarding;
			if (text != null)
				note.NoteText = text;
			// The placeholder date means no date was sent; any other value is converted to local
			// time before being stored.
			if (pelteriaNoteHistory.displayDate != null && pelteriaNoteHistory.displayDate.Value != DBConstants.PLACEHOLDER_DATETIME)
				note.DisplayDate = pelteriaNoteHistory.displayDate.Value.ToLocalTime();
		}

		private void setHistoryProperties(History history, PELTERIANoteHistory pelteriaNoteHistory)
		{
			string type = pelteriaNoteHistory.type != null ? pelteriaNoteHistory.type : (string)pelteriaNoteHistory.Properties["type"];
			HistoryType[] types = PELTERIAActFramework.Histories.GetHistoryTypes();
			// If several types share the name, the last one wins; when none matches, the history's
			// type is not changed here.
			for (int i = 0; i < types.Length; i++)
				if (types[i].Name == type)
					history.HistoryType = types[i];
			if (pelteriaNoteHistory.regarding != null)
				history.Regarding = pelteriaNoteHistory.regarding;
			if (pelteriaNoteHistory.details != null)
				history.Details = pelteriaNoteHistory.details;
			// The end time is set only together with the start time, e.g. start 14:00 and 30
			// minutes gives 14:30; a duration sent without a start time changes nothing.
			if (pelteriaNoteHistory.startTime != null && pelteriaNoteHistory.startTime.Value != DBConstants.PLACEHOLDER_DATETIME)
			{
				history.StartTime = pelteriaNoteHistory.startTime.Value.ToLocalTime();
				history.EndTime = history.StartTime.AddMinutes(pelteriaNoteHistory.durationMins);
			}
		}

		#endregion
	}
}
