/*
 * Reads ACT! contacts for a handheld user and writes handheld contacts back. GetContacts gathers
 * contacts either from all contacts or from the auto-sync group, the filter's groups with their
 * sub-groups and the new-contact group. Each is added once, by id, with the visibility and
 * maximum-count limits applied, before CreatePELTERIAContactArray converts them. Writes go through
 * setContactProperties, which maps handheld fields to ACT! columns through mappedFieldList and
 * converts values by data type, with phones and first and last names handled apart. The field
 * helpers resolve table names, format values for the handheld and compute the N/M/U update types
 * the activity code also uses.
 */
using System;
using System.Collections;
using System.Reflection;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DBSyncLog;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
	/// <summary>
	/// ACT! contacts for the handheld: the contacts a user syncs, contacts written back from the handheld,
	/// and the field helpers the other pieces of the gateway call.
	/// </summary>
	public partial class ACTSDKGateway : DBGateway
	{
		#region Session

		/// <summary>
		/// Returns "" when the connection is not live, so these can be read without checking first.
		/// </summary>
		public override string CurrentDatabaseName
		{
			get { return IsConnectionLive ? PELTERIAActFramework.CurrentDatabase : ""; }
		}

		public override string CurrentUserName
		{
			get { return IsConnectionLive ? PELTERIAActFramework.CurrentUser.UserLogOn : ""; }
		}

		public override string CurrentUserID
		{
			get { return IsConnectionLive ? GetCurrentUserID() : ""; }
		}

		#endregion

		#region Contacts to sync

		/// <summary>
		/// Changes the filter it is given: SyncSecondaryContacts is cleared when the feature is
		/// disabled, and a null NHistoryTypes becomes an empty array, so later steps can rely on
		/// both.
		/// </summary>
		public override PELTERIAContact[] GetContacts(
			DTOFilter filter,
			bool isSyncSecondaryContactsEnabled, SyncLogger syncLogger, bool syncClearedActivities,
			bool isSendAllDataMode, PELTERIAUser pelteriaUser, string currentDbName,
			bool isSendAllActivitiesMode,
			string stContactACTBDate, string stContactACTPlusDate, string stContactACTBTime, string stContactACTPlusTime, string stOppTime, string stOppDate)
		{
			log.Info("Get contacts for user: " + pelteriaUser.FullName);
			ArrayList actContacts = new ArrayList();
			Hashtable added = new Hashtable();
			filter.SyncSecondaryContacts = filter.SyncSecondaryContacts && isSyncSecondaryContactsEnabled;
			if (filter.NHistoryTypes == null)
				filter.NHistoryTypes = new PELTERIANoteHistoryType[0];
			try
			{
				ContactList contactList;
				// IncludeAllContacts takes every contact that passes the visibility criteria and
				// ignores groups.
				if (filter.IncludeAllContacts)
				{
					contactList = PELTERIAActFramework.Contacts.GetContacts(null,
						new IFilterCriteria[] { new PrivateFilterCriteria(filter.Visibility) });
					AddActContacts(contactList, actContacts, added, filter);
				}
				else
				{
					// the contacts of the user's groups (with their sub-groups) and of the group for new contacts
					ArrayList groups = new ArrayList();
					if (filter.Groups != null)
						groups.AddRange(filter.Groups);
					if (filter.GroupForNewContacts != null)
						groups.Add(filter.GroupForNewContacts);
					// The auto-sync group is read only when activities are synced and the user is
					// not a browse user; its contacts come first in the list.
					if (filter.SyncActivities && !filter.IsBrowseUser)
					{
						Group autoSyncGroup = PopulateAutoSyncGroup(filter, null, null, CurrentDatabaseName, CurrentHost, null, null);
						if (autoSyncGroup != null)
							AddActContacts(autoSyncGroup.GetContacts(null), actContacts, added, filter);
					}
					// A group whose id no longer resolves is logged and skipped, and the other
					// groups are still read.
					foreach (PELTERIAGroup pelteriaGroup in groups)
					{
						if (pelteriaGroup == null)
							continue;
						Group group = FindGroupByGuid(pelteriaGroup.id);
						if (group == null)
						{
							log.Warn("Group to sync does not exist any more: " + pelteriaGroup.Name);
							continue;
						}
						AddGroupContacts(group, actContacts, added, filter);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure while collecting contacts becomes a critical SyncError carried by
				// the thrown ACTSDKGenericException.
				log.Error("Retrieving contacts failed: " + e.Message, e);
				SyncError syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.Failed;
				syncError.Severity = SyncErrorSeverity.Critical;
				syncError.Category = SyncErrorCategory.ContactRetrievingFailed;
				syncError.ErrorMessage = e.Message;
				syncError.ClassName = "ACTSDKGateway";
				syncError.MethodName = "GetContacts";
				syncError.DatabaseName = CurrentDatabaseName;
				syncError.DBUserName = CurrentUserName;
				throw new ACTSDKGenericException("GetContacts: " + e.Message, syncError, true);
			}

			// Truncation keeps the first MaxContactsToSyncNo in collection order, so 250 collected
			// with a maximum of 200 drops the last 50. A value of zero or less means no limit.
			if (filter.MaxContactsToSyncNo > 0 && actContacts.Count > filter.MaxContactsToSyncNo)
				actContacts.RemoveRange(filter.MaxContactsToSyncNo, actContacts.Count - filter.MaxContactsToSyncNo);

			log.Info("/Get contacts - count: " + actContacts.Count);
			return CreatePELTERIAContactArray(actContacts, filter, syncLogger, pelteriaUser.id, currentDbName,
				syncClearedActivities, filter.AccountTypeName, pelteriaUser.PELTERIAUserName, isSendAllDataMode, isSendAllActivitiesMode);
		}

		/// <summary>
		/// Recurses through every level of sub-groups. The shared added table keeps a contact that
		/// belongs to several groups only once.
		/// </summary>
		private void AddGroupContacts(Group group, ArrayList actContacts, Hashtable added, DTOFilter filter)
		{
			AddActContacts(group.GetContacts(null), actContacts, added, filter);
			if (group.HasSubGroups)
			{
				GroupList subGroups = PELTERIAActFramework.Groups.GetSubGroups(group, null);
				for (int i = 0; i < subGroups.Count; i++)
					AddGroupContacts(subGroups[i], actContacts, added, filter);
			}
		}

		/// <summary>
		/// Skips null entries and ids already added. With Public visibility, contacts whose
		/// TBL_CONTACT.ISPRIVATE field is true are left out; that value is cast to bool.
		/// </summary>
		private void AddActContacts(ContactList contactList, ArrayList actContacts, Hashtable added, DTOFilter filter)
		{
			if (contactList == null)
				return;
			for (int i = 0; i < contactList.Count; i++)
			{
				Contact c = contactList[i];
				if (c == null || added.ContainsKey(c.ID))
					continue;
				if (filter.Visibility == Visibility.Public && (bool)c.Fields["TBL_CONTACT.ISPRIVATE", true])
					continue;
				added.Add(c.ID, c);
				actContacts.Add(c);
			}
		}

		#endregion

		#region Contacts from the handheld

		/// <summary>
		/// Builds and saves the contact and flags it as created by PELTERIA when that field name
		/// resolves. It then adds the contact as a static member of the given group and returns its
		/// ACT! id through the ref parameter.
		/// </summary>
		public override void InsertContact(ref PELTERIAContact pelteriaContact, PELTERIAGroup pelteriaGroup, SortedList mappedFieldList)
		{
			log.Debug("InsertContact");
			Contact actContact = PELTERIAActFramework.Contacts.CreateContact();
			setContactProperties(actContact, pelteriaContact, mappedFieldList);

			// When this returns "", the created-by flag is not set.
			string isCreatedByPELTERIA = GetIsCreatedByPELTERIAName("CUST_IsCreatedByPELTERIA");
			if (isCreatedByPELTERIA != "")
				actContact.Fields[GetTableName(isCreatedByPELTERIA) + "." + isCreatedByPELTERIA, true] = true;
			actContact.Update();

			if (pelteriaGroup != null)
			{
				Group group = FindGroupByGuid(pelteriaGroup.id);
				if (group != null)
				{
					// The contact has already been saved; the group change is stored by its own
					// Update.
					group.AppendStaticContacts(PELTERIAActFramework.Contacts.GetContactAsContactList(actContact));
					group.Update();
				}
			}

			if (Convert.ToInt32(pelteriaContact.bbid) != -1)
				pelteriaContact.UpdateType = "U";
			pelteriaContact.id = actContact.ID.ToString();
			log.Debug("/InsertContact: " + actContact.FullName);
		}

		/// <summary>
		/// A missing contact is logged and ignored. Unlike InsertContact, this leaves group
		/// membership and the created-by flag alone.
		/// </summary>
		public override void UpdateContact(ref PELTERIAContact pelteriaContact, SortedList mappedFieldList)
		{
			log.Debug("UpdateContact");
			Contact actContact = GetActContact(pelteriaContact.id);
			if (actContact == null)
			{
				log.Warn("Contact has been deleted from database: " + pelteriaContact.id);
				return;
			}
			// do not update with older data
			if (pelteriaContact.editTime.CompareTo(actContact.LastModified.ToUniversalTime()) < 0)
				return;
			setContactProperties(actContact, pelteriaContact, mappedFieldList);
			actContact.Update();
			if (Convert.ToInt32(pelteriaContact.bbid) != -1)
				pelteriaContact.UpdateType = "U";
			log.Debug("/UpdateContact");
		}

		/// <summary>
		/// Does nothing when the id is empty or no longer found.
		/// </summary>
		public override void DeleteContact(PELTERIAContact pelteriaContact)
		{
			Contact actContact = GetActContact(pelteriaContact.id);
			if (actContact != null)
				actContact.Delete();
		}

		/// <summary>
		/// Returns "" for an empty or unknown id. The activity code also calls it with ACT! user
		/// ids.
		/// </summary>
		public override string GetContactFullName(string contactGuid)
		{
			Contact actContact = GetActContact(contactGuid);
			if (actContact == null)
				return "";
			return actContact.FullName;
		}

		/// <summary>
		/// Writes the mapped fields the handheld sent into the ACT! contact (not saved).
		/// </summary>
		private void setContactProperties(Contact actContact, PELTERIAContact pelteriaContact, SortedList mappedFieldList)
		{
			// Starts from the stored names, so a handheld update that sends only one name part
			// keeps the other.
			ContactNameParts cNameParts = new ContactNameParts();
			cNameParts.FirstName = GlobalUtils.returnIfExists(actContact.FirstName);
			cNameParts.LastName = GlobalUtils.returnIfExists(actContact.LastName);

			// Each mapped handheld field holds a Hashtable of ACT! column name to data type. If it
			// has more than one entry, the last one enumerated is used.
			foreach (string pelteriaField in mappedFieldList.Keys)
			{
				string val = GetPELTERIAValue(pelteriaContact, pelteriaField);
				// A field with no value on the handheld entity is left untouched rather than
				// cleared.
				if (val == null)
					continue;
				string dbName = "";
				PELTERIADataType dataType = PELTERIADataType.STRING;
				IDictionaryEnumerator enumerator = ((Hashtable)mappedFieldList[pelteriaField]).GetEnumerator();
				while (enumerator.MoveNext())
				{
					dbName = (string)enumerator.Key;
					dataType = (PELTERIADataType)enumerator.Value;
				}
				// The column without its table, so "TBL_CONTACT.FIRSTNAME" gives "FIRSTNAME"; a
				// name with no dot stays whole.
				string column = dbName.Substring(dbName.LastIndexOf('.') + 1);
				if (IsContactNamePartUpdated(column, val, ref cNameParts))
					continue;
				if (dataType == PELTERIADataType.Phone || dataType == PELTERIADataType.PHONENUMBER)
					SetPhoneNumber(actContact, dbName, val);
				else
					setContactProperty(actContact, dbName, val, dataType);
			}
			cNameParts.updateNameParts(actContact);
		}

		/// <summary>
		/// Value of a handheld field: from the entity's properties, else from its property of that name.
		/// </summary>
		private static string GetPELTERIAValue(PELTERIAEntity entity, string pelteriaField)
		{
			// Looks in Properties first. A null there falls back, by reflection, to a public
			// non-indexed instance property of that name. The value is returned as a string.
			object val = entity.Properties[pelteriaField];
			if (val == null)
			{
				PropertyInfo pi = entity.GetType().GetProperty(pelteriaField, BindingFlags.Public | BindingFlags.Instance);
				if (pi != null && pi.GetIndexParameters().Length == 0)
					val = pi.GetValue(entity, null);
			}
			return val == null ? null : val.ToString();
		}

		#endregion

		#region Field helpers

		/// <summary>
		/// The table (TBL_CONTACT ...) of a contact column; the column may come with its table.
		/// </summary>
		private string GetTableName(string columnName)
		{
			// A qualified name returns its prefix, so "TBL_CONTACT.PHONE" gives "TBL_CONTACT".
			// Otherwise the field descriptor is asked, and a failure or a null descriptor falls
			// back to TBL_CONTACT.
			int dot = columnName.LastIndexOf('.');
			if (dot > 0)
				return columnName.Substring(0, dot);
			try
			{
				MutableEntityFieldDescriptor fd = PELTERIAActFramework.Contacts.GetFieldDescriptor(columnName, true);
				if (fd != null)
					return fd.TableName;
			}
			catch (Exception)
			{
			}
			return "TBL_CONTACT";
		}

		/// <summary>
		/// The same resolution for opportunity fields, falling back to TBL_OPPORTUNITY.
		/// </summary>
		private string GetOpportunityTableName(string columnName)
		{
			int dot = columnName.LastIndexOf('.');
			if (dot > 0)
				return columnName.Substring(0, dot);
			try
			{
				MutableEntityFieldDescriptor fd = PELTERIAActFramework.Opportunities.GetFieldDescriptor(columnName, true);
				if (fd != null)
					return fd.TableName;
			}
			catch (Exception)
			{
			}
			return "TBL_OPPORTUNITY";
		}

		/// <summary>
		/// Qualified names pass through unchanged. A dot at index 0 does not count, so such a name
		/// gets the table prepended.
		/// </summary>
		private string FullFieldName(string dbFieldName, string tableName)
		{
			if (dbFieldName.IndexOf('.') > 0)
				return dbFieldName;
			return tableName + "." + dbFieldName;
		}

		/// <summary>
		/// A contact field as text for the handheld ("" when empty). isDisplayName: dbFieldName is a display name.
		/// </summary>
		private string GetPropertyForContact(Contact contact, string dbFieldName, PELTERIADataType dataType, bool isDisplayName)
		{
			// A display name indexes Fields directly. A database name is first qualified with its
			// table and read through the two-argument indexer.
			object val = isDisplayName ? contact.Fields[dbFieldName]
				: contact.Fields[FullFieldName(dbFieldName, GetTableName(dbFieldName)), true];
			return FormatFieldValue(val, dataType);
		}

		private string GetPropertyForOpportunity(Opportunity opportunity, string dbFieldName, PELTERIADataType dataType, bool isDisplayName)
		{
			object val = isDisplayName ? opportunity.Fields[dbFieldName]
				: opportunity.Fields[FullFieldName(dbFieldName, GetOpportunityTableName(dbFieldName)), true];
			return FormatFieldValue(val, dataType);
		}

		/// <summary>
		/// Null becomes "", and a phone gets the handheld form. Dates give only the short date for
		/// Date and AnnualEvent and the full date and time otherwise, both in the current culture.
		/// </summary>
		private string FormatFieldValue(object val, PELTERIADataType dataType)
		{
			if (val == null)
				return "";
			if (val is PhoneNumber)
				return GetPELTERIAPhoneNumber((PhoneNumber)val);
			if (val is DateTime)
			{
				DateTime dt = (DateTime)val;
				if (dataType == PELTERIADataType.Date || dataType == PELTERIADataType.AnnualEvent)
					return dt.ToShortDateString();
				return dt.ToString();
			}
			return val.ToString();
		}

		/// <summary>
		/// A phone as the handheld gets it: the formatted number, with "[country code]" before it when the
		/// number is of another country than the database's (the form PhoneNumberHelper reads back).
		/// </summary>
		private string GetPELTERIAPhoneNumber(PhoneNumber pn)
		{
			// Uses FormattedNumber when present, otherwise RawNumber.
			string number = pn.FormattedNumber == null || pn.FormattedNumber == "" ? pn.RawNumber : pn.FormattedNumber;
			if (number == null || number == "")
				return "";
			// For example, with a database default of 1, a number with country code 44 is sent
			// with "[44]" in front. A code of 0 or the default adds no prefix.
			if (pn.CountryCode > 0 && pn.CountryCode != PELTERIAActFramework.Phones.DefaultCountryCode)
				return "[" + pn.CountryCode + "]" + number;
			return number;
		}

		private void setContactProperty(Contact contact, string dbName, object value, PELTERIADataType dataType)
		{
			string fullName = FullFieldName(dbName, GetTableName(dbName));
			contact.Fields[fullName, true] = ConvertFieldValue(value, dataType);
		}

		/// <summary>
		/// Booleans: "true" in any case, or "1", is true and anything else false. An empty string
		/// becomes null for dates and numbers; other text is parsed by Convert in the current
		/// culture and throws FormatException when it cannot be read. Number parses to Int32, so
		/// values beyond its range throw OverflowException. Other types keep the original object.
		/// </summary>
		private object ConvertFieldValue(object value, PELTERIADataType dataType)
		{
			if (value == null)
				return null;
			string s = value.ToString();
			switch (dataType)
			{
				case PELTERIADataType.BOOL:
				case PELTERIADataType.YesNo:
					return s.ToUpper() == "TRUE" || s == "1";
				case PELTERIADataType.Date:
				case PELTERIADataType.DateTime:
				case PELTERIADataType.AnnualEvent:
					return s == "" ? null : (object)Convert.ToDateTime(s);
				case PELTERIADataType.Number:
					return s == "" ? null : (object)Convert.ToInt32(s);
				case PELTERIADataType.Currency:
				case PELTERIADataType.Decimal:
					return s == "" ? null : (object)Convert.ToDecimal(s);
				default:
					return value;
			}
		}

		/// <summary>
		/// Blank input clears the field. Otherwise PhoneNumberHelper updates the existing
		/// PhoneNumber, or creates one when the field holds none, and the result is written back.
		/// </summary>
		private void SetPhoneNumber(Contact contact, string dbName, string pelteriaPhoneNumber)
		{
			string fullName = FullFieldName(dbName, GetTableName(dbName));
			if (pelteriaPhoneNumber == null || pelteriaPhoneNumber.Trim() == "")
			{
				contact.Fields[fullName, true] = null;
				return;
			}
			PhoneNumberHelper helper = new PhoneNumberHelper(pelteriaPhoneNumber, PELTERIAActFramework.Phones);
			PhoneNumber pn = contact.Fields[fullName, true] as PhoneNumber;
			if (pn != null)
				helper.Update(pn);
			else
				pn = helper.Create();
			contact.Fields[fullName, true] = pn;
		}

		/// <summary>
		/// First and last name are kept aside and set together (ContactNameParts.updateNameParts).
		/// </summary>
		private bool IsContactNamePartUpdated(string dbName, string val, ref ContactNameParts cNameParts)
		{
			// Gets the bare column name, so FIRSTNAME and LASTNAME match exactly as written,
			// case-sensitive, whatever their table.
			if (dbName == "FIRSTNAME")
			{
				cNameParts.FirstName = val;
				return true;
			}
			if (dbName == "LASTNAME")
			{
				cNameParts.LastName = val;
				return true;
			}
			return false;
		}

		/// <summary>
		/// N: the handheld does not have it yet; M: changed since the last sync; U: unchanged.
		/// </summary>
		private void SetUpdateType(PELTERIAEntity entity, DateTime lastSyncTime, DateTime currentSyncTime, bool isGUIDExist)
		{
			// An entity the sync log does not know is new, whatever its edit time.
			if (!isGUIDExist)
			{
				entity.UpdateType = "N";
				return;
			}
			DateTime editTime = entity.editTime;
			// The window is half-open, [lastSyncTime, currentSyncTime), in UTC. With a last sync
			// at 10:00 and the current one at 11:00, an edit at 10:30 gives M, while 09:59 or
			// 11:00 gives U.
			if (editTime >= lastSyncTime.ToUniversalTime() && editTime < currentSyncTime.ToUniversalTime())
				entity.UpdateType = "M";
			else
				entity.UpdateType = "U";
		}

		#endregion

		#region ACT! records by id

		/// <summary>
		/// Returns null for an empty id or no match; any other id must be a valid GUID.
		/// </summary>
		private Contact GetActContact(string contactGuid)
		{
			if (contactGuid == null || contactGuid == "")
				return null;
			ContactList list = PELTERIAActFramework.Contacts.GetContactsByID(null, new Guid[] { new Guid(contactGuid) });
			if (list == null || list.Count == 0)
				return null;
			return list[0];
		}

		/// <summary>
		/// Null and empty ids are skipped; the others must parse as GUIDs.
		/// </summary>
		private ContactList GetActContacts(string[] contactGuids)
		{
			ArrayList ids = new ArrayList();
			for (int i = 0; i < contactGuids.Length; i++)
				if (contactGuids[i] != null && contactGuids[i] != "")
					ids.Add(new Guid(contactGuids[i]));
			return PELTERIAActFramework.Contacts.GetContactsByID(null, (Guid[])ids.ToArray(typeof(Guid)));
		}

		#endregion

		#region Secondary contacts

		/// <summary>
		/// Returns only the secondary contacts to send: N and M are kept and unchanged ones left
		/// out. In send-all mode each one is N and the sync log is not consulted.
		/// </summary>
		private PELTERIASecondaryContact[] GetSecondaryContactsForContact(Contact contact, DTOFilter filter, SyncLogger syncLogger,
			string currentUserGUID, string dbName, string pelteriaContactGUID, string pelteriaUserName, bool isSendAllData)
		{
			ArrayList result = new ArrayList();
			if (!filter.SyncSecondaryContacts)
				return new PELTERIASecondaryContact[0];
			ContactList secondaryContacts = PELTERIAActFramework.Contacts.GetSecondaryContacts(null, contact);
			for (int i = 0; secondaryContacts != null && i < secondaryContacts.Count; i++)
			{
				// Entries that LoadPELTERIASecondaryContact returns as null are skipped.
				PELTERIASecondaryContact sc = LoadPELTERIASecondaryContact(secondaryContacts[i]);
				if (sc == null)
					continue;
				bool isGUIDExist = false;
				if (isSendAllData)
					sc.UpdateType = "N";
				else
				{
					isGUIDExist = syncLogger.IsSecondaryContactGUIDExist(sc.id, pelteriaContactGUID, currentUserGUID, dbName, pelteriaUserName) > 0;
					SetUpdateType(sc, filter.LastSyncTime, filter.CurrentSyncTime, isGUIDExist);
				}
				if (sc.UpdateType != "U")
					result.Add(sc);
				else if (filter.IsSyncingScopeChanged && !isGUIDExist)
				{
					sc.UpdateType = "N";
					result.Add(sc);
				}
			}
			return (PELTERIASecondaryContact[])result.ToArray(typeof(PELTERIASecondaryContact));
		}

		/// <summary>
		/// Accepts any object and returns null unless it is an ACT! Contact.
		/// </summary>
		public override PELTERIASecondaryContact GetPELTERIASecondaryContact(object oSecContacts)
		{
			Contact actContact = oSecContacts as Contact;
			if (actContact == null)
				return null;
			return LoadPELTERIASecondaryContact(actContact);
		}

		#endregion
	}
}
