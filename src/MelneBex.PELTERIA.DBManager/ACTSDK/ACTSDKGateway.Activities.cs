/*
 * Reads and writes ACT! activities for the handheld side of the sync. Filters are built from a
 * DTOFilter as lists of ActivityFilterClause. GetActivitiesForContact fetches a contact's
 * activities and keeps those that match either the full filter or, for recurring ones, the filter
 * without date clauses. It takes each kept activity from Registry or converts it with
 * CreatePELTERIAActivity, and marks it N, M or U. Other readers query by user or date range, and
 * the Insert, Update and Delete methods apply handheld changes through setActivityProperties,
 * which copies fields but leaves saving to its caller.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.ActivityTypes;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using Act.Framework.Users;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DBSyncLog;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
	/// <summary>
	/// ACT! activities for the handheld: reading a contact's activities by the user's filter, the activities
	/// scheduled for/by the synced users, activity types and priorities, and activities written back.
	/// </summary>
	public partial class ACTSDKGateway : DBGateway
	{
		#region Filters

		/// <summary>
		/// Sorts by start time, ascending. The scheduled-for/by queries below use it.
		/// </summary>
		private ActivitySortCriteria GetActivitySortCriteria()
		{
			return new ActivitySortCriteria(ActivityField.StartTime, ListSortDirection.Ascending);
		}

		/// <summary>
		/// Activity types, clearance, privacy and whose activities (the user, the users of the filter or all).
		/// </summary>
		private ArrayList GetActivityFilterClauses(DTOFilter filter)
		{
			// The clauses shared by the regular and recurring filters, with no date clauses.
			// IsMatch requires every clause to hold.
			ArrayList clauses = new ArrayList();
			// A null ActivityTypes adds no type restriction.
			if (filter.ActivityTypes != null)
			{
				int[] typeIds = new int[filter.ActivityTypes.Length];
				for (int i = 0; i < filter.ActivityTypes.Length; i++)
					typeIds[i] = filter.ActivityTypes[i].id;
				clauses.Add(new ActivityFilterClause(ActivityField.ActivityType, OperatorEnum.In, typeIds));
			}
			// Cleared activities are excluded when the filter asks for open activities only, or
			// when cleared ones are not synced.
			if (filter.FilterByOpenActivites || !filter.SyncClearedActivities)
				clauses.Add(new ActivityFilterClause(ActivityField.IsCleared, OperatorEnum.Equals, false));
			// Only Public visibility adds the not-private clause; any other visibility value
			// leaves private activities in.
			if (filter.Visibility == Visibility.Public)
				clauses.Add(new ActivityFilterClause(ActivityField.IsPrivate, OperatorEnum.Equals, false));
			// TheUser limits to the connected user and UserAndGroups to the GUIDs from
			// CreateUserGuidsCollection. Any other value, NextXXXDays included, adds no
			// scheduled-for clause.
			if (filter.SyncActivitiesFor == SyncActivitiesFor.TheUser)
				clauses.Add(new ActivityFilterClause(ActivityField.ScheduledFor, OperatorEnum.In, new Guid[] { new Guid(CurrentUserID) }));
			else if (filter.SyncActivitiesFor == SyncActivitiesFor.UserAndGroups)
				clauses.Add(new ActivityFilterClause(ActivityField.ScheduledFor, OperatorEnum.In, ToGuids(CreateUserGuidsCollection(filter))));
			return clauses;
		}

		/// <summary>
		/// The full filter: the shared clauses, plus the start-date floor and, for NextXXXDays,
		/// StartTime between ActivityStartTime and ActivityEndTime inclusive. For example, with
		/// both FilterByActivitiesStartDate and NextXXXDays set, two lower bounds on StartTime are
		/// added, and both must hold.
		/// </summary>
		private IActivityFilterCriteria[] GetActActivitiesFilter(DTOFilter filter)
		{
			ArrayList clauses = GetActivityFilterClauses(filter);
			if (filter.FilterByActivitiesStartDate)
				clauses.Add(new ActivityFilterClause(ActivityField.StartTime, OperatorEnum.GreaterThanOrEqual, filter.FilterActivitiesStartDate));
			if (filter.SyncActivitiesFor == SyncActivitiesFor.NextXXXDays)
			{
				clauses.Add(new ActivityFilterClause(ActivityField.StartTime, OperatorEnum.GreaterThanOrEqual, filter.ActivityStartTime));
				clauses.Add(new ActivityFilterClause(ActivityField.StartTime, OperatorEnum.LessThanOrEqual, filter.ActivityEndTime));
			}
			// Typed as the interface array so the result can be passed to IsMatch.
			return (IActivityFilterCriteria[])clauses.ToArray(typeof(IActivityFilterCriteria));
		}

		/// <summary>
		/// Recurring activities started before the start-date filter still come back: no start date here.
		/// </summary>
		private ActivityFilterClause[] GetRecurringActActivitiesFilter(DTOFilter filter)
		{
			// The same clauses as the full filter without any StartTime bound, typed as
			// ActivityFilterClause[].
			return (ActivityFilterClause[])GetActivityFilterClauses(filter).ToArray(typeof(ActivityFilterClause));
		}

		/// <summary>
		/// Every entry must be in GUID format; new Guid throws FormatException on a bad string and
		/// ArgumentNullException on a null entry.
		/// </summary>
		private static Guid[] ToGuids(string[] guids)
		{
			Guid[] result = new Guid[guids.Length];
			for (int i = 0; i < guids.Length; i++)
				result[i] = new Guid(guids[i]);
			return result;
		}

		/// <summary>
		/// A logical AND over the criteria: a null array matches everything, and an empty array
		/// also returns true.
		/// </summary>
		private static bool IsMatch(Activity activity, IActivityFilterCriteria[] criteria)
		{
			if (criteria == null)
				return true;
			for (int i = 0; i < criteria.Length; i++)
				if (!criteria[i].IsMatch(activity))
					return false;
			return true;
		}

		#endregion

		#region Activities of a contact

		/// <summary>
		/// Builds one contact's handheld activities, or an empty array when the filter does not
		/// sync activities. ACT! is queried only by contact id, and the user's filter is then
		/// applied in memory so recurring activities can use the looser recActFilter. Each kept
		/// activity gets its UpdateType: N in the send-all modes, otherwise from the sync log and
		/// its edit time.
		/// </summary>
		private PELTERIAActivity[] GetActivitiesForContact(Contact contact, ActivitySortCriteria sortCriteria,
			IActivityFilterCriteria[] actActivityFilter, ActivityFilterClause[] recActFilter, DTOFilter filter,
			SyncLogger syncLogger, string currentUserGUID, string dbName, string pelteriaContactGUID,
			bool syncClearedActivities, AccountTypeName accTypeName, string pelteriaUserName,
			bool isSendAllData, bool isSendAllActivities)
		{
			ArrayList result = new ArrayList();
			if (!filter.SyncActivities)
				return new PELTERIAActivity[0];
			// This query filters only by contact id. The filter and the recurring filter are
			// checked one activity at a time below.
			ActivityList activities = PELTERIAActFramework.Activities.GetActivities(sortCriteria,
				new IActivityFilterCriteria[] { new ActivityFilterClause(ActivityField.ContactId, OperatorEnum.Equals, contact.ID) });
			for (int i = 0; activities != null && i < activities.Count; i++)
			{
				Activity act = activities[i];
				if (act == null)
					continue;
				// A recurring activity outside the date window still matches when its date-free
				// clauses match. For example, a weekly meeting whose first start lies before
				// FilterActivitiesStartDate fails actActivityFilter but passes recActFilter.
				bool isMatch = IsMatch(act, actActivityFilter) ||
					(act.Recurrence != RecurrenceType.None && IsMatch(act, recActFilter));
				// Cleared activities are dropped when syncClearedActivities is false, whatever the
				// filter clauses say.
				if (!isMatch || (act.IsCleared && !syncClearedActivities))
					continue;
				// An activity Registry already holds under this ACT! id is not converted again.
				PELTERIAActivity pelteriaActivity = Registry.getPELTERIAActivity(act.ActivityId.ToString());
				if (pelteriaActivity == null)
				{
					pelteriaActivity = CreatePELTERIAActivity(act, accTypeName);
					// A failed conversion returns null; that activity is skipped and not
					// registered.
					if (pelteriaActivity == null)
						continue;
					Registry.addPELTERIAActivity(pelteriaActivity);
				}
				if (isSendAllData || isSendAllActivities)
					pelteriaActivity.UpdateType = "N";
				else
				{
					// IsActivityGUIDExist returns a count. A positive count means the sync log
					// already has this activity for this contact, user, database and handheld
					// user.
					bool isGUIDExist = syncLogger.IsActivityGUIDExist(pelteriaActivity.id, pelteriaContactGUID, currentUserGUID, dbName, pelteriaUserName) > 0;
					SetUpdateType(pelteriaActivity, filter.LastSyncTime, filter.CurrentSyncTime, isGUIDExist);
					if (pelteriaActivity.UpdateType == "U" && filter.IsSyncingScopeChanged && !isGUIDExist)
						pelteriaActivity.UpdateType = "N";
				}
				result.Add(pelteriaActivity);
			}
			return (PELTERIAActivity[])result.ToArray(typeof(PELTERIAActivity));
		}

		/// <summary>
		/// Converts an ACT! activity. The id and the times go through the properties Hashtable into
		/// the constructor, and the rest is assigned afterwards. Any exception is logged and null
		/// is returned, so one failing activity does not stop the rest of the contact's activities.
		/// </summary>
		private PELTERIAActivity CreatePELTERIAActivity(Activity act, AccountTypeName accTypeName)
		{
			Hashtable properties = new Hashtable();
			PELTERIAActivity pelteriaActivity;
			try
			{
				properties.Add("id", act.ActivityId.ToString());
				// createTime and editTime are passed as strings in the current culture's format. A
				// LastModified of DateTime.MinValue is replaced by the current local time.
				properties.Add("createTime", act.Created.ToString());
				properties.Add("editTime", act.LastModified == DateTime.MinValue ? DateTime.Now.ToString() : act.LastModified.ToString());
				properties.Add(FieldMap.AFN_StartTime, act.StartTime);
				properties.Add(FieldMap.AFN_EndTime, act.EndTime);
				properties.Add(FieldMap.AFN_Details, GlobalUtils.returnIfExists(act.Details));
				pelteriaActivity = new PELTERIAActivity(properties);

				pelteriaActivity.regarding = GlobalUtils.returnIfExists(act.Regarding);
				pelteriaActivity.details = GlobalUtils.returnIfExists(act.Details);
				pelteriaActivity.location = GlobalUtils.returnIfExists(act.Location);
				pelteriaActivity.type = act.ActivityType == null ? "" : act.ActivityType.Name;
				pelteriaActivity.priority = act.Priority == null ? "" : act.Priority.Name;
				// The int cast truncates, so 90.5 minutes become 90.
				pelteriaActivity.durationMins = (int)act.Duration.TotalMinutes;
				pelteriaActivity.leadTimeMins = (int)act.LeadTime.TotalMinutes;
				pelteriaActivity.timeless = act.IsTimeless;
				pelteriaActivity.alarmOn = act.IsAlarmed;
				pelteriaActivity.cleared = act.IsCleared;
				pelteriaActivity.Public = !act.IsPrivate;
				// Scheduled for and by are sent as names from GetContactFullName on the ACT! id,
				// or "" when nothing is found. setActivityProperties matches these names back.
				pelteriaActivity.scheduledFor = act.ScheduledFor == null ? "" : GetContactFullName(act.ScheduledFor.ID.ToString());
				pelteriaActivity.scheduledBy = act.ScheduledBy == null ? "" : GetContactFullName(act.ScheduledBy.ID.ToString());
				// The recurrence is sent as its enum name, or "" for no recurrence.
				pelteriaActivity.recurring = act.Recurrence == RecurrenceType.None ? "" : act.Recurrence.ToString();
				pelteriaActivity.frequency = act.RecurrenceFrequency;
				// The Key of each ActivityContacts entry, as a string.
				string[] contactList = new string[act.ActivityContacts.Count];
				for (int i = 0; i < contactList.Length; i++)
					contactList[i] = act.ActivityContacts[i].Key.ToString();
				pelteriaActivity.contactList = contactList;
			}
			catch (Exception e)
			{
				log.Error("Creating PELTERIAActivity failed: " + act.Regarding + "; Error is: " + e.Message, e);
				SyncError syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.SyncWarning;
				syncError.Severity = SyncErrorSeverity.Moderate;
				syncError.Category = SyncErrorCategory.ActivityCreatingFailed;
				syncError.ErrorMessage = e.Message;
				syncError.ClassName = "ACTSDKGateway";
				syncError.MethodName = "CreatePELTERIAActivity";
				syncError.DatabaseName = CurrentDatabaseName;
				syncError.DBUserName = CurrentUserName;
				return null;
			}
			return pelteriaActivity;
		}

		#endregion

		#region ACT! activities by id, contact and user

		/// <summary>
		/// A null or empty id gives null; any other value must parse as a GUID.
		/// </summary>
		private Activity GetActActivity(string activityGuid)
		{
			if (activityGuid == null || activityGuid == "")
				return null;
			return PELTERIAActFramework.Activities.GetActivity(new Guid(activityGuid));
		}

		/// <summary>
		/// No sort order, and contactGuid must be a valid GUID.
		/// </summary>
		private ActivityList GetActActivitiesForContact(string contactGuid)
		{
			return PELTERIAActFramework.Activities.GetActivities(null,
				new IActivityFilterCriteria[] { new ActivityFilterClause(ActivityField.ContactId, OperatorEnum.Equals, new Guid(contactGuid)) });
		}

		/// <summary>
		/// Activities with contacts scheduled for the users between the dates, changed since modifiedSince.
		/// </summary>
		private ArrayList GetActActivitiesScheduledWithContacts(string[] userGUIDs, DateTime startTime, DateTime endTime,
			Visibility visibility, DateTime modifiedSince)
		{
			// All clauses must hold: scheduled for one of the users, StartTime in [startTime,
			// endTime] inclusive, and modified on or after modifiedSince.
			ArrayList clauses = new ArrayList();
			clauses.Add(new ActivityFilterClause(ActivityField.ScheduledFor, OperatorEnum.In, ToGuids(userGUIDs)));
			clauses.Add(new ActivityFilterClause(ActivityField.StartTime, OperatorEnum.GreaterThanOrEqual, startTime));
			clauses.Add(new ActivityFilterClause(ActivityField.StartTime, OperatorEnum.LessThanOrEqual, endTime));
			clauses.Add(new ActivityFilterClause(ActivityField.DateTimeModified, OperatorEnum.GreaterThanOrEqual, modifiedSince));
			if (visibility == Visibility.Public)
				clauses.Add(new ActivityFilterClause(ActivityField.IsPrivate, OperatorEnum.Equals, false));
			ActivityList activities = PELTERIAActFramework.Activities.GetActivities(GetActivitySortCriteria(),
				(IActivityFilterCriteria[])clauses.ToArray(typeof(IActivityFilterCriteria)));
			ArrayList result = new ArrayList();
			// Activities with no linked contact are dropped.
			for (int i = 0; i < activities.Count; i++)
				if (activities[i].ActivityContacts.Count > 0)
					result.Add(activities[i]);
			return result;
		}

		/// <summary>
		/// Activities scheduled for or by the users (from the filter's start date when it filters by it).
		/// </summary>
		private ArrayList GetActActivitiesScheduledForByUsers(string[] userGUIDs, DTOFilter filter)
		{
			// Two queries are run, one on ScheduledFor and one on ScheduledBy. The added table,
			// keyed by ActivityId, keeps an activity that matches both only once, at the place it
			// was first seen.
			ArrayList result = new ArrayList();
			Hashtable added = new Hashtable();
			Guid[] users = ToGuids(userGUIDs);
			ActivityField[] fields = new ActivityField[] { ActivityField.ScheduledFor, ActivityField.ScheduledBy };
			for (int f = 0; f < fields.Length; f++)
			{
				ArrayList clauses = new ArrayList();
				clauses.Add(new ActivityFilterClause(fields[f], OperatorEnum.In, users));
				if (filter.FilterByActivitiesStartDate)
					clauses.Add(new ActivityFilterClause(ActivityField.StartTime, OperatorEnum.GreaterThanOrEqual, filter.FilterActivitiesStartDate));
				ActivityList activities = PELTERIAActFramework.Activities.GetActivities(GetActivitySortCriteria(),
					(IActivityFilterCriteria[])clauses.ToArray(typeof(IActivityFilterCriteria)));
				for (int i = 0; i < activities.Count; i++)
				{
					if (added.ContainsKey(activities[i].ActivityId))
						continue;
					added.Add(activities[i].ActivityId, activities[i]);
					result.Add(activities[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// An empty id, an id that finds nothing, and an activity ACT! marks IsDeleted all count as
		/// deleted.
		/// </summary>
		public override bool IsActivityDeleted(string activityGuid)
		{
			Activity act = GetActActivity(activityGuid);
			return act == null || act.IsDeleted;
		}

		#endregion

		#region Activity types and priorities

		/// <summary>
		/// Maps every ACT! activity type, active or not, to its id, name and active flag.
		/// </summary>
		public override PELTERIAActivityType[] GetPELTERIAActivityTypeList()
		{
			ActivityType[] types = PELTERIAActFramework.Activities.GetActivityTypes();
			ArrayList al = new ArrayList();
			for (int i = 0; i < types.Length; i++)
			{
				PELTERIAActivityType t = new PELTERIAActivityType();
				t.id = types[i].ID;
				t.name = types[i].Name;
				t.active = types[i].IsActive;
				al.Add(t);
			}
			return (PELTERIAActivityType[])al.ToArray(typeof(PELTERIAActivityType));
		}

		/// <summary>
		/// Keeps the types for which IsDefaultType returns true, in the order of
		/// GetPELTERIAActivityTypeList.
		/// </summary>
		public override PELTERIAActivityType[] GetDefaultActivityTypes()
		{
			PELTERIAActivityType[] types = GetPELTERIAActivityTypeList();
			ArrayList al = new ArrayList();
			for (int i = 0; i < types.Length; i++)
				if (types[i].IsDefaultType(types[i].id))
					al.Add(types[i]);
			return (PELTERIAActivityType[])al.ToArray(typeof(PELTERIAActivityType));
		}

		/// <summary>
		/// Priorities are mapped to id and name only.
		/// </summary>
		public override PELTERIAPriority[] GetPELTERIAPriorities()
		{
			Priority[] priorities = PELTERIAActFramework.Activities.GetPriorities();
			ArrayList al = new ArrayList();
			for (int i = 0; i < priorities.Length; i++)
			{
				PELTERIAPriority p = new PELTERIAPriority();
				p.id = priorities[i].ID;
				p.name = priorities[i].Name;
				al.Add(p);
			}
			return (PELTERIAPriority[])al.ToArray(typeof(PELTERIAPriority));
		}

		#endregion

		#region Activities from the handheld

		/// <summary>
		/// Creates the activity, links the handheld's contact and any other contactList entries not
		/// yet linked, and saves it. It then writes the new ACT! id back through the ref parameter.
		/// An empty or unknown pelteriaContact.id simply links no primary contact.
		/// </summary>
		public override void InsertActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName)
		{
			log.Debug("InsertActivity");
			Activity act = PELTERIAActFramework.Activities.CreateActivity();
			setActivityProperties(act, pelteriaActivity);
			Contact contact = GetActContact(pelteriaContact.id);
			if (contact != null)
				act.ActivityContacts.Add(contact);
			if (pelteriaActivity.contactList != null)
			{
				for (int i = 0; i < pelteriaActivity.contactList.Length; i++)
				{
					Contact other = GetActContact(pelteriaActivity.contactList[i]);
					// The Contains check on the id keeps the primary contact, or a repeated list
					// entry, from being linked twice.
					if (other != null && !act.ActivityContacts.Contains(other.ID))
						act.ActivityContacts.Add(other);
				}
			}
			// setActivityProperties does not save, so this single Update stores the fields and the
			// contact links together.
			act.Update();
			if (Convert.ToInt32(pelteriaActivity.bbid) != -1)
				pelteriaActivity.UpdateType = "U";
			pelteriaActivity.id = act.ActivityId.ToString();
			log.Debug("/InsertActivity");
		}

		/// <summary>
		/// A missing or deleted activity is logged and skipped. A handheld edit older than ACT!'s
		/// LastModified, compared in UTC, is ignored, so the newer desktop edit stays.
		/// </summary>
		public override void UpdateActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName)
		{
			Activity act = GetActActivity(pelteriaActivity.id);
			if (act == null || act.IsDeleted)
			{
				log.Warn("Activity has been deleted from database: " + pelteriaActivity.id);
				return;
			}
			if (pelteriaActivity.editTime.CompareTo(act.LastModified.ToUniversalTime()) < 0)
				return;
			setActivityProperties(act, pelteriaActivity);
			act.Update();
		}

		/// <summary>
		/// When the activity has other contacts, only the link to contactGuid is removed. When it
		/// has one contact, or contactGuid is empty, the whole activity is deleted. For example, an
		/// activity with three contacts that is deleted from one of them keeps the other two.
		/// </summary>
		public override void DeleteActivity(PELTERIAActivity pelteriaActivity, string contactGuid)
		{
			Activity act = GetActActivity(pelteriaActivity.id);
			if (act == null || act.IsDeleted)
				return;
			// an activity with other contacts stays for them
			if (act.ActivityContacts.Count > 1 && contactGuid != null && contactGuid != "")
			{
				act.ActivityContacts.Remove(new Guid(contactGuid));
				act.Update();
			}
			else
				act.Delete();
		}

		/// <summary>
		/// Copies handheld fields onto the ACT! activity without saving. Type and priority are
		/// matched by name: no match keeps the old value, and with duplicate names the last one
		/// wins. A null string leaves its ACT! field as it is, while an empty string is written.
		/// </summary>
		private void setActivityProperties(Activity act, PELTERIAActivity pelteriaActivity)
		{
			if (pelteriaActivity.type != null)
			{
				ActivityType[] types = PELTERIAActFramework.Activities.GetActivityTypes();
				for (int i = 0; i < types.Length; i++)
					if (types[i].Name == pelteriaActivity.type)
						act.ActivityType = types[i];
			}
			if (pelteriaActivity.priority != null)
			{
				Priority[] priorities = PELTERIAActFramework.Activities.GetPriorities();
				for (int i = 0; i < priorities.Length; i++)
					if (priorities[i].Name == pelteriaActivity.priority)
						act.Priority = priorities[i];
			}
			if (pelteriaActivity.regarding != null)
				act.Regarding = pelteriaActivity.regarding;
			if (pelteriaActivity.details != null)
				act.Details = pelteriaActivity.details;
			if (pelteriaActivity.location != null)
				act.Location = pelteriaActivity.location;
			// PLACEHOLDER_DATETIME means no start time was sent. Otherwise the start is converted
			// to local time and the end placed durationMins later, so 09:00 local with 45 minutes
			// ends at 09:45.
			if (pelteriaActivity.startTime != DBConstants.PLACEHOLDER_DATETIME)
			{
				act.StartTime = pelteriaActivity.startTime.ToLocalTime();
				act.EndTime = act.StartTime.AddMinutes(pelteriaActivity.durationMins);
			}
			// These flags and the lead time are always overwritten, whatever the handheld sent.
			act.IsTimeless = pelteriaActivity.timeless;
			act.IsAlarmed = pelteriaActivity.alarmOn;
			act.IsCleared = pelteriaActivity.cleared;
			act.IsPrivate = !pelteriaActivity.Public;
			act.LeadTime = TimeSpan.FromMinutes(pelteriaActivity.leadTimeMins);
			// Matches either the full name CreatePELTERIAActivity sends or a logon name. The last
			// matching user wins, and no match keeps the old ScheduledFor.
			if (pelteriaActivity.scheduledFor != null && pelteriaActivity.scheduledFor != "")
			{
				User[] users = PELTERIAActFramework.Users.Users;
				for (int i = 0; i < users.Length; i++)
					if (GetContactFullName(users[i].ID.ToString()) == pelteriaActivity.scheduledFor || users[i].UserLogOn == pelteriaActivity.scheduledFor)
						act.ScheduledFor = users[i];
			}
		}

		#endregion
	}
}
