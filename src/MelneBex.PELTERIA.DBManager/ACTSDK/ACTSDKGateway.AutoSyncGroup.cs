/*
 * Builds and fills the per-user auto-sync contact group in an ACT database and converts ACT groups
 * and contacts into PELTERIA objects. PopulateAutoSyncGroup drives the sync side. It ensures the
 * group exists through CreateActAutoSyncGroup, collects the activities of the selected users, and
 * gathers every contact linked to those activities, optionally adding contacts created from
 * PELTERIA. It then writes that set into the group. For browse users the group is created and
 * edited under an admin session that is swapped in and out around each step. Group and contact
 * conversion methods cache contacts in Registry and recurse through subgroups in name order.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using Act.Shared;
using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.ActImport;
using Act.Framework.Entities;
using Act.Framework.MutableEntities;
using Act.Framework.Contacts;
using Act.Framework.Activities;
using Act.Framework.ActivityTypes;
using Act.Framework.Attachments;
using Act.Framework.Opportunities;
using Act.Framework.ProductDefinitions;
using Act.Framework.RTFTemplates;
using Act.Framework.Fields;
using Act.Framework.Groups;
using Act.Framework.Users;
using Act.Framework.Lookups;
using Act.Framework.Platform;

using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBSyncLog;
using Resources = MelneBex.PELTERIA.Shared.Resources;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
	public partial class ACTSDKGateway:DBGateway
	{
		#region ACT helper
		/// <summary>
		/// Returns the GUID strings to query activities for: every key of the filter's user list
		/// when it holds two or more users, otherwise a single-element array with CurrentUserID.
		/// </summary>
		private string[] CreateUserGuidsCollection(DTOFilter filter)
		{
			string[] userGuids = null;
			int i = 0;

			// A list with exactly one key is treated like no list at all, so that one user is
			// replaced by the current user. For example, three keys give a three-element array in
			// key enumeration order.
			if (filter.UserInfoList != null && filter.UserInfoList.Keys.Count != 0 && filter.UserInfoList.Keys.Count != 1)
			{
				userGuids = new string[filter.UserInfoList.Keys.Count];

				foreach (string userGuid in filter.UserInfoList.Keys)
				{
					userGuids[i] = userGuid;
					i++;
				}
				return userGuids;
			}
			return new string[] { CurrentUserID };
        }
		#endregion
		
		#region AutoSync Group
		/// <summary>
		/// Ensures the auto-sync group exists, then refills it with the contacts of the relevant
		/// activities, and returns the group, which is null if an earlier step failed. Errors
		/// inside the main block are logged and turned into a SyncError instead of being thrown.
		/// The filter's SendAllData flag may be raised for the duration of the call and is restored
		/// before returning.
		/// </summary>
		private Group PopulateAutoSyncGroup(DTOFilter filter, String adminUsername, String adminPwd, String dbFileName, String host, String dbUsername, String dbPwd)
		{
		    log.Info("Populate auto sync group for current user");

			Group myGroup = null;

            ContactList ctList;
            Activity toDo;
            ActivityContact ac;
            System.Collections.ArrayList activitiesFromBrowse = null;
            System.Collections.ArrayList activitiesFromNonBrowse = null;
            ActivityContactCollection activityContactsForAnActivity;
			SyncError syncError = null;
            Hashtable activityTable = new Hashtable();
            System.Collections.ArrayList contactsGuids = new System.Collections.ArrayList();
            string[] userGUIDs = null;

			bool resetSendAllData = false;
			String roGroupGuidStr = "";

			// get current contact
			Contact myRecord = PELTERIAActFramework.Contacts.GetMyRecord();
			String fullUserName = myRecord.FullName;

			// Only access auto sync group, if send all data has not been set already
			if (!filter.SendAllData)
			{
			   // A missing group means it will be created fresh, so SendAllData is forced on to
			   // clear and fully populate it. resetSendAllData remembers to undo this on the way
			   // out.
			   if (GetActGroupIfExist(GetAutoSyncGroupName(myRecord.FullName)) == null)
			   {
					resetSendAllData = true;
					filter.SendAllData = true;
			   }
			}

			// create autosync groups if necessary
			// group UpdateAutoSyncGroup
			log.Debug("Before CreateActAutoSyncGroup");
			// Browse users cannot create groups themselves. The framework session is closed and
			// reopened with the admin credentials for the group work, then restored to the user's
			// credentials in the finally block.
			if (filter.IsBrowseUser)
			{
				PELTERIAActFramework.LogOff();

				DBCredentials admin = new DBCredentials(dbFileName, adminUsername, adminPwd, host);
				try
				{
					LogOn(admin);
				}
				catch (Exception e)
				{
					// Logon failures whose message contains "Browse" are ignored and the work
					// continues on whatever session results. Any other logon failure propagates
					// out of this method, because it happens before the main try.
					if (!e.Message.Contains("Browse")) throw e;
				}

				try
				{
					myGroup = CreateActAutoSyncGroup(fullUserName);
					// Only the GUID string is kept, because the Group object belongs to the admin
					// session. It is looked up again by GUID when the group is filled later.
					if (myGroup != null) roGroupGuidStr = myGroup.ID.ToString();
				}
				finally
				{
					// Runs even if group creation throws, so the user's own session is always
					// reopened before anything else happens.
					LogOff();

					DBCredentials normalUser = new DBCredentials(dbFileName, dbUsername, dbPwd, host);
					try
					{
						LogOn(normalUser);
					}
					catch (Exception e)
					{
						if (!e.Message.Contains("Browse")) throw e;
					}
				}

				// The user's own record is fetched again because the session changed.
				myRecord = PELTERIAActFramework.Contacts.GetMyRecord();
			}
			else
				myGroup = CreateActAutoSyncGroup(myRecord.FullName);
			log.Debug("After CreateActAutoSyncGroup");

			try
			{
				log.Debug("\tGet activities for Contact");

				// get user GUIDs
				userGUIDs = this.CreateUserGuidsCollection(filter);

                // Activities scheduled with contacts for the selected users, from the filter's
                // start date onward with no upper bound and any visibility.
                activitiesFromBrowse = GetActActivitiesScheduledWithContacts(userGUIDs,
                                                                             filter.FilterActivitiesStartDate,
                                                                             System.DateTime.MaxValue,
                                                                             Visibility.All, System.DateTime.MinValue);

                log.Debug("\tGet activities Scheduled For the current user");
                // The scheduled-for list is also kept on the instance in
                // ActivitiesScheduledForUsers, so it stays available after this method returns.
                this.ActivitiesScheduledForUsers = GetActActivitiesScheduledForByUsers(userGUIDs, filter);
                activitiesFromNonBrowse = this.ActivitiesScheduledForUsers;

                log.Debug("\tActivityArray");
                if (activitiesFromBrowse != null)
				{
					for (int i = 0; i < activitiesFromBrowse.Count; i++)
					{
                        toDo = (Activity)activitiesFromBrowse[i];

						//if activity is set and this HH contact has cleared this activity, skip
						if ((toDo.IsCleared) && (filter.FilterByOpenActivites))
						{
							continue;
						}
						// Both lists are merged into activityTable keyed by ActivityId, so an
						// activity appearing in both is processed once. Cleared activities are
						// dropped first when FilterByOpenActivites is set.
						if (!activityTable.ContainsKey(toDo.ActivityId))
						{
							//keep just 1 activity instance
							activityTable.Add(toDo.ActivityId, toDo);
						}
					}
				}
				log.Debug("\tActivityScheduleForArray");
				if (activitiesFromNonBrowse != null)
				{
					for(int i = 0; i < activitiesFromNonBrowse.Count; i++)
					{
						toDo = (Activity)activitiesFromNonBrowse[i];

						//if activity is set and this HH contact has cleared this activity, skip
						if ((toDo.IsCleared) && (filter.FilterByOpenActivites))
						{
							continue;
						}
						if (!activityTable.ContainsKey(toDo.ActivityId))
						{
							//keep just 1 activity instance
							activityTable.Add(toDo.ActivityId, toDo);
						}
					}
				}
				log.Debug("ActivityTable");
                // Collects the key of every contact attached to any kept activity.
                foreach (Guid actKey in activityTable.Keys)
				{
					activityContactsForAnActivity = ((Activity)activityTable[actKey]).ActivityContacts;

					for(int j = 0; j < activityContactsForAnActivity.Count; j++)
					{
						ac = activityContactsForAnActivity[j];

						// ArrayList.Contains is a linear scan, so deduplication costs grow with
						// the square of the number of contacts.
						if (!contactsGuids.Contains(ac.Key))
						{
							contactsGuids.Add(ac.Key);
						}//if
					}//for
				}
				log.Debug("End");

				//add contacts created by hh
				if (filter.AlwaysSyncContactsCreatedByPELTERIA)
				{
					log.Debug("\tContactsList count before adding contacts created by PELTERIA: " + contactsGuids.Count.ToString());
					// The helper appends directly into contactsGuids and skips IDs already
					// present.
					this.AddContactsCreatedByPELTERIA(contactsGuids, myRecord);
					log.Debug("\tContactsList count after adding contacts created by PELTERIA: " + contactsGuids.Count.ToString());
				}

				Guid[] contactGuidList = null;
				// With no linked contacts at all, the group is filled with just the user's own
				// contact record rather than left empty.
				if (contactsGuids.Count != 0)
				{
					log.Debug("\tcontactGuidList is not null");
					contactGuidList = (Guid[])contactsGuids.ToArray(typeof(Guid));
					ctList = PELTERIAActFramework.Contacts.GetContactsByID(null,contactGuidList);
				}
				else
				{
					log.Debug("\tcontactGuidList is null");
					ctList = PELTERIAActFramework.Contacts.GetContactAsContactList(myRecord);
				}

				// add these contacts to autosync group
				// group UpdateAutoSyncGroup
				log.Debug("\tIf filter is send all data");
				// Same admin session swap as above, because a browse user cannot edit the group
				// either.
				if(filter.IsBrowseUser)
				{
					PELTERIAActFramework.LogOff();

					DBCredentials admin = new DBCredentials(dbFileName, adminUsername, adminPwd, host);
					try
					{
						LogOn(admin);
					}
					catch (Exception e)
					{
						if (!e.Message.Contains("Browse")) throw e;
					}

					try
					{
						if (filter.SendAllData)
						{
							log.Debug("Filter is SendAllData");
							// The group is re-found from the stored GUID under the new admin
							// session. Its static members are cleared only when sending all data,
							// so otherwise the new contacts are appended to the existing members.
							myGroup = this.FindGroupByGuid(roGroupGuidStr);
							myGroup.ClearStaticContacts();
							myGroup.Update();
						}
						log.Debug("\tAppendStaticContacts");
						myGroup = this.FindGroupByGuid(roGroupGuidStr);
						myGroup.AppendStaticContacts(ctList);
						log.Debug("\tUpdating auto sync group");
						myGroup.Update();
					}
					finally
					{
						LogOff();

						admin = new DBCredentials(dbFileName, dbUsername, dbPwd, host);
						try
						{
							LogOn(admin);
						}
						catch (Exception e)
						{
							if (!e.Message.Contains("Browse")) throw e;
						}
					}

					myRecord = PELTERIAActFramework.Contacts.GetMyRecord();
				}
				else
				{
					if (filter.SendAllData)
					{
						log.Debug("Filter is SendAllData");
						myGroup.ClearStaticContacts();
						myGroup.Update();
					}
					log.Debug("\tAppendStaticContacts");
					myGroup.AppendStaticContacts(ctList);
					log.Debug("\tUpdating auto sync group");
					myGroup.Update();
				}
				log.Debug("\tDone updating");

				// Restores SendAllData on success. The finally block below repeats this so a
				// failure also restores it.
				if (resetSendAllData) filter.SendAllData = false;
			}
			catch (Exception e)
			{
				// The inner exception's full text is appended when present, so the logged and
				// recorded message carries the underlying cause.
				Debug.WriteLine("ACTSDKGateway:PopulateAutoSyncGroup: " + e.Message);
                string errorString = e.Message;
                if (e.InnerException != null)
                    errorString = e.Message + " Inner exception is: " + e.InnerException.ToString();
                
				log.Warn("\tAuto sync group error: " + errorString);

				syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.Failed;
				syncError.Severity = SyncErrorSeverity.Critical;
				syncError.Category = SyncErrorCategory.PopulateAutoSyncGroup;
				syncError.ErrorMessage = errorString;
				syncError.ClassName = "ACTSDKGateway";
				syncError.MethodName = "PopulateAutoSyncGroup";
				syncError.DatabaseName = this.CurrentDatabaseName;
				syncError.DBUserName = this.CurrentUserName;
			}
			finally
			{
				if (resetSendAllData) filter.SendAllData = false;
			}

            log.Info("/Populate auto sync group for current user");

            // For browse users this Group object was obtained under the admin session, which has
            // been closed by now.
            return myGroup;
		}//private Group PopulateAutoSyncGroup(DTOFilter filter)
        
        /// <summary>
        /// Will add all contacts created by PELTERIA
        /// </summary>
        /// <param name="contactsGuids">contact guid list</param>
        /// <param name="myRecord">current contact</param>
        private void AddContactsCreatedByPELTERIA(System.Collections.ArrayList contactsGuids, Contact myRecord)
        {
            // Runs a contact lookup for records whose creator name equals the given contact's full
            // name and whose PELTERIA-created checkbox is set, and adds their IDs to
            // contactsGuids. Any error is only logged, leaving whatever IDs were already added.
            try
            {
                log.Debug("AddContactsCreatedByPELTERIA");
                ContactList ctList;
                CriteriaColumn cc1, cc2;
                ContactLookup cl;
                ContactFieldDescriptor fd;

                // table name
                String tblName = GetTableName("CREATEUSERNAME");

                // field name for createUserName field
                fd = PELTERIAActFramework.Contacts.GetContactFieldDescriptor(tblName + ".CREATEUSERNAME", true);
                // criteria column for createUserName
                cc1 = PELTERIAActFramework.Lookups.GetCriteriaColumn(fd);

                // The custom checkbox field's real column name and table are resolved at run time
                // rather than fixed.
                String isCreatedByPELTERIAName = GetIsCreatedByPELTERIAName("CUST_IsCreatedByPELTERIA");
                log.Debug("IsCreatedByPELTERIA real name: " + isCreatedByPELTERIAName);
                String tblNameIsCreatedByPELTERIA = GetTableName(isCreatedByPELTERIAName);
                log.Debug("IsCreatedByPELTERIA table name: " + tblNameIsCreatedByPELTERIA);
                cc2 = PELTERIAActFramework.Lookups.GetCriteriaColumn(tblNameIsCreatedByPELTERIA, isCreatedByPELTERIAName, true);

                // Two criteria joined by And: the creator field equals the user's full name, and
                // the checkbox field equals Checked.
                Criteria[] lcriterions = new Criteria[] { 
                    new Criteria(LogicalOperator.None, 0, 0, cc1, OperatorEnum.Equals, myRecord.FullName), 
                    new Criteria(LogicalOperator.And, 0, 0, cc2, OperatorEnum.Equals, ValueEnum.Checked)};

                //set lookup
                cl = PELTERIAActFramework.Lookups.LookupContactsReplace(lcriterions, true, false);
                //get criteria
                ctList = cl.GetContacts(null);
                log.Debug("\tContactList count: " + ctList.Count.ToString());
                if (ctList == null)
                    return;

                Contact tmpContact = null;
                for (int i = 0; i < ctList.Count; i++)
                {
                    tmpContact = ctList[i];
                    if (tmpContact != null)
                    {
                        // IDs already collected from activities are not added twice.
                        if (!contactsGuids.Contains(tmpContact.ID))
                            contactsGuids.Add(tmpContact.ID);
                        log.Debug("\t\tContact created by PELTERIA added: " + tmpContact.FullName);
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn("AddContactsCreatedByPELTERIA error: " + e.Message);
            }
            log.Debug("/AddContactsCreatedByPELTERIA");
        }//AddContactsCreatedByPELTERIA
		#endregion

		#region Retrieve Groups
		/// <summary>
		/// Get pelteriaGroup instance from an actGroup object
		/// </summary>
		/// <returns>PELTERIAGroup object</returns>
		private PELTERIAGroup CreatePELTERIAGroup(Group actGroup)
		{
			// Maps an ACT group's ID, name and description into a PELTERIAGroup and, when it has
			// children, fills SubGroupList recursively. It returns null for a null group.
			PELTERIAGroup pelteriaGroup = new PELTERIAGroup();

			if (actGroup == null) return null;

			pelteriaGroup.id = actGroup.ID.ToString();
			pelteriaGroup.Name = actGroup.Name;
			// The description is read through the TBL_GROUP.DESCRIPTION field and cast to String.
			pelteriaGroup.Description = (String)actGroup.Fields["TBL_GROUP.DESCRIPTION", true];
			
			// check for subgroups
			if (actGroup.HasSubGroups)
			{
				// getSubGroups calls back into this method for every child, so the whole subtree
				// below the group is converted.
				getSubGroups(pelteriaGroup, actGroup);
			}

			return pelteriaGroup;
		}// public PELTERIAGroup CreatePELTERIAGroup (Group actGroup)
		/// <summary>
		/// Get all subgroups from a group instance
		/// </summary>
		/// <param name="pelteriaGroup">PELTERIA group current object</param>
		/// <param name="actGroup">Group parent</param>
		private void getSubGroups(PELTERIAGroup pelteriaGroup, Group actGroup)
		{
			SyncError syncError = null;

			// get all subgroups from group
			try
			{
				// The list is replaced even when a previous list existed, so the result reflects
				// only this call.
				pelteriaGroup.SubGroupList = new ArrayList();

				// sorting 
				GroupList gll = PELTERIAActFramework.Groups.GetSubGroups(actGroup, null);
				
				// field - displaying name in group control
				GroupFieldDescriptor fd = PELTERIAActFramework.Groups.GetFieldDescriptor("TBL_GROUP.NAME", true) as GroupFieldDescriptor;
				SortCriteria[] scsGroupsByName = new SortCriteria[] { new SortCriteria(fd, System.ComponentModel.ListSortDirection.Ascending) };
				// Subgroups are sorted ascending by name before conversion, so SubGroupList
				// follows the order shown in the group control.
				gll.Sort(scsGroupsByName);

				// iterates in groups
				PELTERIAGroup pelteriaNGroup;
				Group actNGroup;
				for (int i = 0; i < gll.Count; i++)
				{
					// get act group
					actNGroup = gll[i];

					// create hhcgroup
					pelteriaNGroup = CreatePELTERIAGroup(actNGroup);

					// add parent group
					if (pelteriaNGroup != null) pelteriaGroup.SubGroupList.Add(pelteriaNGroup);
				}

			}
			catch (Exception e)
			{
				Debug.WriteLine("ACTSDKGateway:getSubGroups: " + e.Message);
				log.Warn("Error retrieving subgroups: " + e.Message);

				syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.Failed;
				syncError.Severity = SyncErrorSeverity.Critical;
				syncError.Category = SyncErrorCategory.GetPELTERIAGroupList;
				syncError.ErrorMessage = e.Message;
				syncError.ClassName = "ACTSDKGateway";
				syncError.MethodName = "getSubGroups";
				syncError.DatabaseName = this.CurrentDatabaseName;
				syncError.DBUserName = this.CurrentUserName;

				// The failure is rethrown with its SyncError attached. An error in any nested
				// level therefore aborts the conversion of the whole tree above it.
				throw new ACTSDKGenericException("getSubGroups: " + e.Message, syncError, true);
			}
		}//getSubGroups
		/// <summary>
		/// method will get all groups of the given hierarchy level ("-1" for all groups)
		/// </summary>
		private ArrayList getGroupsByHierarchyLevel(string hierarchyLevel)
		{
			// Returns raw ACT Group objects, not PELTERIAGroup instances. "-1" returns every
			// group; any other value returns only groups whose level prints as that exact string.
			GroupList tmpActGroupList = null;

			tmpActGroupList = PELTERIAActFramework.Groups.GetGroups(null);

			// In this branch entries are copied without a null check; the filtered branch below
			// skips nulls.
			if (hierarchyLevel == "-1")
			{
				// arraylist
				ArrayList pelteriaGroupList = new ArrayList();
				if (tmpActGroupList != null && tmpActGroupList.Count > 0)
				{
					// all elements
					Group actGroup;
					for (int i = 0; i < tmpActGroupList.Count; i++)
					{
						// get act group
						actGroup = tmpActGroupList[i];

						pelteriaGroupList.Add(actGroup);
					}
				}

				return pelteriaGroupList;
			}

			ArrayList tmp = new ArrayList();

			if (tmpActGroupList != null && tmpActGroupList.Count > 0)
			{
				// all elements
				Group actNGroup;
				for (int i = 0; i < tmpActGroupList.Count; i++)
				{
					// get act group
					actNGroup = tmpActGroupList[i];


					// The comparison is on strings, so "2" matches level 2, but " 2" or "02" match
					// nothing.
					if (actNGroup != null && actNGroup.HierarchyLevel.ToString().Equals(hierarchyLevel))
					{
						// add parent group
						tmp.Add(actNGroup);
					}
				}
			}

			return tmp;
		}//getGroupsByHierarchyLevel

		/// <summary>
		/// Returns the ID of the current user's auto-sync group, or an empty string when no group
		/// with that name is in the list.
		/// </summary>
		public override string GetDefaultGroupGUIDForNewContacts()
		{
			Contact myRecord = PELTERIAActFramework.Contacts.GetMyRecord();
			PELTERIAGroup[] pelteriaGroupList = GetPELTERIAGroupList();

			PELTERIAGroup roGroup = GetAutoSyncGroup(myRecord.FullName, pelteriaGroupList);
			if (roGroup != null)
			{
				return roGroup.id;
			}
			else
				return "";
		}

		/// <summary>
		/// Find autosync group by user name
		/// </summary>
		/// <param name="fullUserName">User full name</param>
		/// <param name="pelteriaGroupList">Group list</param>
		/// <returns>Autosync group, null if not found</returns>
		public override PELTERIAGroup GetAutoSyncGroup(String fullUserName, PELTERIAGroup[] pelteriaGroupList)
		{
			PELTERIAGroup hGroup = null;
			PELTERIAGroup myGroup = null;

			// Linear search for the first entry whose name equals the user's auto-sync group name
			// exactly, compared case-sensitively. Null entries are skipped, and null is returned
			// when nothing matches.
			for (int i = 0; i < pelteriaGroupList.Length; i++)
			{
				hGroup = pelteriaGroupList[i];
				if (hGroup == null) continue;

				// get the sync autosync group
				// check if AUTOSYNC-USERNAME group already exists
				String groupName = this.GetAutoSyncGroupName(fullUserName);
				if (hGroup.Name.Equals(groupName))
				{
					// my group
					myGroup = hGroup;
					break;
				}
			}
			// myGroup may be null
			return myGroup;
		}//getAutoSyncGroup

		/// <summary>
		/// Create auto sync group
		/// </summary>
		/// <param name="fullUserName">User full name</param>
		public override void CreateAutoSyncGroupForPELTERIAUser(String fullUserName)
		{
			CreateActAutoSyncGroup(fullUserName);
		}
		/// <summary>
		/// method creates 2 groups: RO group and user sync group: RO-AUSERNAME
		/// </summary>
		private Group CreateActAutoSyncGroup(String fullUserName)
		{
			log.Debug("CreateActAutoSyncGroup");
			// Inserts the shared "-Auto-Sync-PELTERIA-" parent group, then the user's own group
			// beneath it. It returns the child group, or null when the user name gives an empty
			// group name or any step throws. Errors are logged, not rethrown.
			Group autoSyncGroup = null;
			Group roGroup = null;
			SyncError syncError = null;

			try
			{
				//#1
				//cearte hh group (with or without subgroups)
				PELTERIAGroup pelteriaGroup = new PELTERIAGroup();

				pelteriaGroup.Name = "-Auto-Sync-PELTERIA-";
				pelteriaGroup.Description = "Do not change these groups or manually add contacts to them";

				pelteriaGroup = InsertGroup(pelteriaGroup);
				roGroup = FindGroupByGuid(pelteriaGroup.id);

				//#2
				// create subgroup - Act level
				PELTERIAGroup pelteriaGroupChild = new PELTERIAGroup();

				pelteriaGroupChild.Name = GetAutoSyncGroupName(fullUserName);
				pelteriaGroupChild.Description = "PELTERIA Auto Sync group";

				// add child
				if (!pelteriaGroupChild.Name.Equals(""))  // not empty user name
				{
					// The child is inserted under roGroup, the ACT group re-found from the
					// parent's returned ID.
					pelteriaGroupChild = InsertGroup(pelteriaGroupChild, roGroup);
					autoSyncGroup = FindGroupByGuid(pelteriaGroupChild.id);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine("ACTSDKGateway:CreateAutoSyncGroupForPELTERIAUser: " + e.Message);
                string errorString = e.Message;
                if (e.InnerException != null)
                    errorString = e.Message + " Inner exception is: " + e.InnerException.ToString();
				log.Warn("Error creating autosync group:" + errorString);

				syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.Failed;
				syncError.Severity = SyncErrorSeverity.Critical;
				syncError.Category = SyncErrorCategory.CreateAutoSyncGroup;
				syncError.ErrorMessage = errorString;
				syncError.ClassName = "ACTSDKGateway";
				syncError.MethodName = "CreateAutoSyncGroupForPELTERIAUser";
				syncError.DatabaseName = this.CurrentDatabaseName;
				syncError.DBUserName = this.CurrentUserName;
			}
			log.Debug("/CreateActAutoSyncGroup");
			return autoSyncGroup;
		}//CreateActAutoSyncGroupForPELTERIAUser
		#endregion
		
		#region Retrieve Contacts
		/// <summary>
		/// Method will look for contact deleted
		/// </summary>
		public override bool IsContactDeleted(string contactGuid)
		{
			// Always returns false regardless of the GUID.
			return false;
		}

		/// <summary>
		/// Retrieving a contact
		/// </summary>
		/// <returns>the contact retrieved</returns>
		public override PELTERIAContact GetPELTERIAContact(string contactGuid, System.Collections.SortedList mappedFieldsList)
		{
			// The contact is taken from the Registry cache when present; otherwise it is loaded
			// from ACT, converted, and cached for later calls.
			PELTERIAContact tmp = Registry.getPELTERIAContact(contactGuid);
			if (tmp == null)
			{
				Contact actContact = GetActContact(contactGuid);
				tmp = CreatePELTERIAContact(actContact, mappedFieldsList);
				Registry.addPELTERIAContact(tmp);
			}
			return tmp;
		}
		
		public override PELTERIAOpportunity GetPELTERIAOpportunity(string oppGuid, System.Collections.SortedList mappedFieldsList, DTOFilter filter, 
														string pelteriaContactGUID, string currentUserGUID, string dbName, 
														SyncLogger syncLogger, string pelteriaUserName, bool isSendAllData)
		{
			// Same cache-then-load pattern as for contacts, with the extra arguments passed
			// straight to the conversion.
			PELTERIAOpportunity tmp = Registry.getPELTERIAOpportunity(oppGuid);
			if (tmp == null)
			{
				Opportunity actOpp = GetActOpportunity(oppGuid);
				tmp = CreatePELTERIAOpportunity(actOpp, mappedFieldsList, filter, pelteriaContactGUID, currentUserGUID, dbName, syncLogger, pelteriaUserName, isSendAllData);
				Registry.addPELTERIAOpportunity(tmp);
			}
			return tmp;
		}
		/// <summary>
		/// Create an PELTERIAContact instance from an actContact object
		/// </summary>
		private PELTERIAContact LoadPELTERIAContact(Contact actContact, System.Collections.SortedList mappedFieldsList)
		{
			// first generate in memory from the ContactList (for older contacts when using dynamic group lookup)
			PELTERIAContact pelteriaContact = Registry.getPELTERIAContact(actContact.ID.ToString());

			// A miss in Registry triggers conversion and caching, so repeated calls for the same
			// contact ID convert it only once.
			if (pelteriaContact == null)
			{
				// create PELTERIA Contact
				pelteriaContact = CreatePELTERIAContact(actContact, mappedFieldsList);

				// save to our in-memory Registry
				Registry.addPELTERIAContact(pelteriaContact);
			}
			return pelteriaContact;
		}

		/// <summary>
		/// Return the number of contacts in the database
		/// </summary>
		public override int GetDBContactsNumber()
		{
			// Counts every contact the framework returns, and reports 0 when the list is null.
			ContactList allContacts = PELTERIAActFramework.Contacts.GetContacts(null);
			if (allContacts == null)
			{
				return 0;
			}
			return allContacts.Count;
		}
		/// <summary>
		/// Converts ACT contact to HH contact object
		/// </summary>
		private PELTERIAContact CreatePELTERIAContact(Contact actContact, System.Collections.SortedList mappedFieldsList)
		{
			// Builds the PELTERIAContact from a hashtable of column name to string value. It
			// returns null for a null contact or when a failure occurs outside the per-field loop.
			string actFieldValue;
			String actField = "";
			Hashtable contactHashTable = new Hashtable();
			PELTERIAContact pelteriaContact;
			SyncError syncError = null;
            string stringLimitMessage = Resources.ResourceMgr.getResourceString("msg.note.truncated");
            
            try
			{
				if (actContact == null) return null;
                log.Info("Create Contact:" + actContact.FullName);
				foreach (string pelteriaTableColumnName in mappedFieldsList.Keys)
				{
					try
					{
						Hashtable pelteriaMappedField = (Hashtable)mappedFieldsList[pelteriaTableColumnName];

						// retrieve the actFieldName from the hashtable that holds (ACTFieldName, PELTERIADataTyoe)
						IDictionaryEnumerator enumerator = pelteriaMappedField.GetEnumerator();
						PELTERIADataType pelteriaFieldDataType = PELTERIADataType.String;
						// Each mapped entry is a hashtable of ACT field name to PELTERIA data
						// type. If it holds several pairs, the last one enumerated wins. If it is
						// empty, the previous field name and the String type are reused.
						while (enumerator.MoveNext())
						{
							actField = (String)enumerator.Key;
							pelteriaFieldDataType = (PELTERIADataType)enumerator.Value;
						}//while

						// retrieve field from ACT DB
						actFieldValue = GetPropertyForContact(actContact, actField, pelteriaFieldDataType, false);
						// A value up to 255 characters is stored as is. Longer ones keep their
						// first 235 characters followed by the localized truncation message and
						// "(RO)"; for example, a 300-character note becomes 235 characters plus
						// those suffixes.
						if (actFieldValue != "")
						{
							//limit note text to 255 length                                                        
							if (actFieldValue.Length <= 255)
								contactHashTable.Add(pelteriaTableColumnName, actFieldValue);
							else
								contactHashTable.Add(pelteriaTableColumnName, actFieldValue.Substring(0, 235) + stringLimitMessage + "(RO)");
						}
					}
					catch (Exception e)
					{
						// A failing field is logged and skipped, and the loop continues with the
						// next mapped field.
						log.Warn("Error retrieving contact field:" + e.Message);
						Debug.WriteLine("ACTSDKGateway:CreatePELTERIAContact: " + e.Message);
						syncError = SyncErrorFactory.CreateSyncError();
						syncError.SyncStatus = SyncingStatus.Failed;
						syncError.Severity = SyncErrorSeverity.Critical;
						syncError.Category = SyncErrorCategory.CreateContactErrors;
						syncError.ErrorMessage = e.Message;
						syncError.ClassName = "ACTSDKGateway";
						syncError.MethodName = "CreatePELTERIAContact";
						syncError.DatabaseName = this.CurrentDatabaseName;
						syncError.DBUserName = this.CurrentUserName;
					}
				}//foreach
				// append fixed columns as well
				String actField1 = GetTableName("CREATEUSERNAME");
				// The fixed columns come from the table holding CREATEUSERNAME. Hashtable.Add
				// throws if a mapped column already used one of these names, sending control to
				// the outer catch.
				contactHashTable.Add("id", actContact.ID.ToString());
				contactHashTable.Add("createTime", actContact.Fields[actField1 + ".CREATEDATE", true].ToString());

				object modifyDate = actContact.Fields[actField1 + ".EDITDATE", true];

				// When the edit date is missing, the current local time is used as editTime, and
				// the substitution is logged.
				if (modifyDate == null)
				{
					contactHashTable.Add("editTime", System.DateTime.Now.ToString());
					String errorMsg = String.Format(Resources.ResourceMgr.getResourceString("error.invalid.etime.contact"), actContact.FullName);
					Debug.WriteLine("ACTSDKGateway:CreatePELTERIAContact:" + errorMsg);
					log.Debug("\t" + errorMsg);
				}
				else
					contactHashTable.Add("editTime", actContact.Fields[actField1 + ".EDITDATE", true].ToString());
			}//try
			catch (Exception e)
			{
				log.Warn("Error creating contact:" + e.Message);
				Debug.WriteLine("ACTSDKGateway:CreatePELTERIAContact: " + e.Message);
				syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.Failed;
				syncError.Severity = SyncErrorSeverity.Critical;
				syncError.Category = SyncErrorCategory.GetPELTERIAContactList;
				syncError.ErrorMessage = e.Message;
				syncError.ClassName = "ACTSDKGateway";
				syncError.MethodName = "CreatePELTERIAContact";
				syncError.DatabaseName = this.CurrentDatabaseName;
				syncError.DBUserName = this.CurrentUserName;
                return null;
			}//catch

			pelteriaContact = new PELTERIAContact(contactHashTable);

			return pelteriaContact;
		}//CreatePELTERIAContact
		#endregion

        #region Calibration
        /// <summary>
        /// Sums x raised to the power 1/root for x from 1 to 9,999,999, computed as exp(ln x /
        /// root). With root 1 the result is 9,999,999 × 10,000,000 / 2, about 5.0e13. With root 0
        /// the first term is exp(0/0), which is NaN, so the whole sum is NaN.
        /// </summary>
        public static double SumRootN(int root)
        {

            double s = 0.0;
            for (int x = 1; x < 10000000; x++)
            {
                // For root 2 the terms are the square roots: 1, then about 1.414, then about
                // 1.732, and so on.
                s += Math.Exp(Math.Log((double)x) / (double)root);

            }
            return s;
        }
        #endregion
	}//ACTSDKGateway

}//namespace
