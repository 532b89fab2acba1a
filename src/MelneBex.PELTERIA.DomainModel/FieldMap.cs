using System;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Every value here is a literal element or attribute name in the sync XML, so changing one
	/// changes the format that both ends must agree on. Matching is case-sensitive, so casing has
	/// to stay exactly as written. Because these are const, each value is copied into every
	/// assembly that references it, and a changed value reaches those assemblies only after they
	/// are rebuilt.
	/// </summary>
	public class FieldMap
	{
		// Top Level elements
		public const string CF_StartElement = "actsync";
		// A time zone (i.e., GMT -6) - must come first. DateTime values in the following nodes will be relative to this time zone.
		public const string CF_TimeZone = "TimeZone";
		// internal - the database that will be updated (best practice - leftover from previous usage)
		public const string CF_DatabaseName = "databaseName";
		// internal - the name of the directory where the DesktopManager is running. In case we need to take any action from inside a Handheld
		public const string CF_PluginName = "pluginName";
		public const string CF_PluginVersion = "plugInVersion";
		// Bitness of the Desktop OS
		public const string CF_DesktopOS = "DesktopOs";
		// the version of the sync program - for debugging and compatibility issues.
		public const string CF_XMLVersion = "XMLVersion";
		// Languages - like "EN-US"
		public const string CF_Language = "Language";
		// Only applicable to Exchange - delete the value in currentyProcessingUser table. This is required for the limited sync (keep this forever)
		public const string CF_Flush = "flush";
		// Only applicable to Exchange - is only used with the M$ Handheld Activity object to delete the currentlyProcessingUser table. So that the next limited sync will work as expected. Checking values for lastMod and searching other timestamps will not work correctly
		public const string CF_FlushActivities = "flushActivities";
		// Specifies the type of handheld: pocket pc, classic, windows mobile, oregon mobile etc
		public const string CF_DeviceType = "deviceType";
		// internal - the number of contacts that are contained within this output file.
		public const string CF_ContactCnt = "contactCount";
		// internal - the remaining number of contacts to be sent after this sync has completed. This is used on the HH to display a message to impatient users. (used from 2.6 onwards)
		public const string CF_SyncRemaining = "syncRemaining";
		// internal - indicates whether all data should be sent into the HH. (set to false for mods only)
		public const string CF_IsSetForSendAllData = "setForSendAllData";
		public const string CF_IsSetForSendAllActivities = "setForSendAllActivities";
		// This delimits the contact info elements. It is much shorter than the previous version (three words shorter than "contact_info")
		public const string CF_ContactInfo = "contactInfo";
		public const string CF_Activity = "activity";
		///////////////////////////
		// ACKNOWLEDGE SYNC
		// The outer acknowledge node.
		public const string CF_AkStartElement = "acknowledgeSync";
		/// <summary>
		/// Shares the value "notesHistory" with AFN_Notes, so changing only one of them splits two
		/// names that now match.
		/// </summary>
		public const string CF_NoteHistory = "notesHistory";
		/////////////////////////////////////////////////////////
		// CALANDAR RELATED ATTRIBUTES AND NODE NAMES
		public const string CF_SecondaryContact = "secondaryContact";
		/////////////////////////////////////////////////////////
		// OPPORTUNITY RELATED ATTRIBUTES AND NODE NAMES
		public const string CF_Opportunity = "opportunity";
		/// <summary>
		/// Same value as AFN_OpportunityProduct; keep the two in step.
		/// </summary>
		public const string CF_OpportunityProduct = "opportunityProduct";
		//////////////////////////////////////////////////////
		// Sync Attributes  - IMPORTANT NOTE: This is what we expect to see in the input file (sent from the HH).
		public const string AFN_ID = "id";
		public const string AFN_BBID = "bbid";
		public const string AFN_ETime = "editTime";
		public const string AFN_CTime = "createTime";
		/// <summary>
		/// PELTERIAActivity.startTime also uses this value as the key it reads and writes in its
		/// base value table, so it names both the XML attribute and the stored entry.
		/// </summary>
		public const string AFN_StartTime = "startTime";
		public const string AFN_Timeless = "timeless";
		// N.B,  - This value tells whether this record was a result of a recurring activity that has exceptions
		public const string AFN_IsException = "isException";
		public const string AFN_UpdateType = "updateType";
		public const string AFN_TDuration = "tduration";

		// element name that contains tag-list of contact ids
		public const string AFN_Contacts = "contacts";
		public const string AFN_Activities = "activities";
		public const string AFN_Notes = "notesHistory";
		public const string AFN_Opportunities = "opportunities";
		public const string AFN_SecondaryContacts = "secondaryContacts";

		///////////////////////////////////////
		// CONTACT RELATED ATTRIBUTES
		public const string AFN_Phone = "phone";
		public const string AFN_Phone_Ext = "ext";
		public const string AFN_AltPhone = "altPhone";
		public const string AFN_AltPhone_Ext = "altExt";

		/////////////////////////////////////////////////////////
		// ACTIVITY RELATED ATTRIBUTES AND NODE NAMES
		public const string AFN_Type = "type";
		public const string AFN_AlarmOn = "alarmOn";
		/// <summary>
		/// The PELTERIAActivity hashtable constructor passes this key to ProcessRTFField, so
		/// renaming it changes which entry gets processed.
		/// </summary>
		public const string AFN_Details = "details";
		public const string AFN_Priority = "priority";
		public const string AFN_Regarding = "regarding";
		public const string AFN_Public = "public";
		///////////////////////////////////////////////////
		// RECURRING ACTIVITY ATTRIBUTES
		public const string AFN_Recurring = "recurring";
		public const string AFN_DOW = "dow";
		public const string AFN_DOM = "dom"; // Note: NOT working as desired - use MOY instead
		public const string AFN_WOM = "wom"; // Note: NOT working as desired - use MOY instead
		public const string AFN_MOY = "moy";
		public const string AFN_Frequency = "frequency";
		public const string AFN_Exceptions = "exceptions";
		public const string AFN_Date = "date";
		public const string AFN_ContactList = "contactList";
		// NOT TAG BASED
		public const string AFN_OpportunityProduct = "opportunityProduct";
		/// <summary>
		/// Same value "id" as AFN_ID, so a contact id and a record id cannot be told apart by
		/// attribute name alone.
		/// </summary>
		public const string AFN_ContactID = "id";

		/////////////////////////////////////////////////////////////
		// NOTES RELATED ATTRIBUTES AND NODE NAMES
		public const string AFN_DisplayDate = "displayDate";
		/// <summary>
		/// AFN_Duration, AFN_DurationMins, NOTESHISTORY_Duration and ACTIVITY_DurationMins all hold
		/// "durationMins". A change here must be repeated in each of them to keep them equal.
		/// </summary>
		public const string AFN_Duration = "durationMins";

		////////////////////////////////////////////////////////////
		// MICROSOFT PROPRIETARY
		public const string AFN_BusyStatus = "busyStatus";
		public const string AFN_DurationMins = "durationMins";
		public const string AFN_LeadTimeMins = "leadTimeMins";
		/// <summary>
		/// Also the key that PELTERIAActivity.endTime stores under, in the same way as
		/// AFN_StartTime.
		/// </summary>
		public const string AFN_EndTime = "endTime";
		public const string AFN_ExceptDate = "exceptDate";
		public const string AFN_Location = "location";
		public const string AFN_Status = "status";
		public const string AFN_Cleared = "cleared";
		public const string AFN_ReminderTime = "reminderTime";
		public const string AFN_ActualWork = "actualWork";
		public const string AFN_DateCompleted = "dateCompleted";
		public const string AFN_DueDate = "dueDate";
		public const string AFN_Role = "role";
		public const string AFN_PercentComplete = "percentComplete";
		public const string AFN_TotalWork = "totalWork";
		////////////////////////////////////////////
		// Activity Info Node attribute names
		public const string ACTIVITY_Type = "type";
		/// <summary>
		/// These repeat the AFN_ values. Most of them match PELTERIAActivity property names exactly
		/// (details, durationMins, leadTimeMins, alarmOn and so on), which is the name that
		/// name-based serialization writes.
		/// </summary>
		public const string ACTIVITY_Timeless = "timeless";
		public const string ACTIVITY_StartTime = "startTime";
		public const string ACTIVITY_AlarmOn = "alarmOn";
		public const string ACTIVITY_Cleared = "cleared";
		public const string ACTIVITY_Details = "details";
		public const string ACTIVITY_DurationMins = "durationMins";
		public const string ACTIVITY_EndTime = "endTime";
		public const string ACTIVITY_Exceptions = "exceptions";
		public const string ACTIVITY_LeadTimeMins = "leadTimeMins";
		public const string ACTIVITY_Location = "location";
		public const string ACTIVITY_Priority = "priority";
		public const string ACTIVITY_Public = "public";
		public const string ACTIVITY_Regarding = "regarding";

		// recurring activity related.
		public const string ACTIVITY_Recurring = "recurring";
		public const string ACTIVITY_Frequency = "frequency";
		/// <summary>
		/// PELTERIAActivity exposes these four as dayOfWeek, weekOfMonth, dayOfMonth and
		/// monthOfYear, whose names differ from these values.
		/// </summary>
		public const string ACTIVITY_DOW = "dow";
		public const string ACTIVITY_WOM = "wom";
		public const string ACTIVITY_DOM = "dom";
		public const string ACTIVITY_MOY = "moy";

		// Missing Information - This is not yet supported by the HH version.
		public const string ACTIVITY_ScheduledFor = "scheduledFor";
		public const string ACTIVITY_ScheduledBy = "scheduledBy";
		public const string ACTIVITY_ContactList = "contactList";

		///////////////////////////////////////////////
		// NotesHistory Node attribute names
		public const string NOTESHISTORY_Regarding = "regarding";
		public const string NOTESHISTORY_Details = "details";
		public const string NOTESHISTORY_RecordManager = "recordManager";
		public const string NOTESHISTORY_Type = "type";
		public const string NOTESHISTORY_DisplayDate = "displayDate";
		public const string NOTESHISTORY_StartTime = "startTime";
		public const string NOTESHISTORY_Duration = "durationMins";
		public const string NOTESHISTORY_ContactList = "contactList";

		///////////////////////////////////////////////
		// Opportunity Node attribute names
		public const string OPPORTUNITY_ContactList = "contactList";
		public const string OPPORTUNITY_RecordManager = "recordManager";
		public const string OPPORTUNITY_Status = "status";
		public const string OPPORTUNITY_Process = "process";
		public const string OPPORTUNITY_Stage = "stage";
		public const string OPPORTUNITY_Probability = "probability";
		public const string OPPORTUNITY_OpenDate = "openDate";
		public const string OPPORTUNITY_ActualCloseDate = "actualCloseDate";
		public const string OPPORTUNITY_EstimatedCloseDate = "estimatedCloseDate";
		public const string OPPORTUNITY_ProductList = "opportunityProducts";
		/// <summary>
		/// There are exactly eighteen numbered slots, oppField1 to oppField18; each extra slot
		/// needs its own name here.
		/// </summary>
		public const string OPPORTUNITY_Field1 = "oppField1";
		public const string OPPORTUNITY_Field2 = "oppField2";
		public const string OPPORTUNITY_Field3 = "oppField3";
		public const string OPPORTUNITY_Field4 = "oppField4";
		public const string OPPORTUNITY_Field5 = "oppField5";
		public const string OPPORTUNITY_Field6 = "oppField6";
		public const string OPPORTUNITY_Field7 = "oppField7";
		public const string OPPORTUNITY_Field8 = "oppField8";
		public const string OPPORTUNITY_Field9 = "oppField9";
		public const string OPPORTUNITY_Field10 = "oppField10";
		public const string OPPORTUNITY_Field11 = "oppField11";
		public const string OPPORTUNITY_Field12 = "oppField12";
		public const string OPPORTUNITY_Field13 = "oppField13";
		public const string OPPORTUNITY_Field14 = "oppField14";
		public const string OPPORTUNITY_Field15 = "oppField15";
		public const string OPPORTUNITY_Field16 = "oppField16";
		public const string OPPORTUNITY_Field17 = "oppField17";
		public const string OPPORTUNITY_Field18 = "oppField18";

		public const string OPPORTUNITY_Name = "name";
		public const string OPPORTUNITY_Reason = "reason";
		public const string OPPORTUNITY_Competitor = "competitor";
		public const string OPPORTUNITY_ReferredBy = "referredBy";

		///////////////////////////////////////////////
		// OpportunityProduct Node attribute names
		public const string OPPORTUNITYPRODUCT_Name = "name";
		public const string OPPORTUNITYPRODUCT_ItemNumber = "itemNumber";
		public const string OPPORTUNITYPRODUCT_Quantity = "quantity";
		public const string OPPORTUNITYPRODUCT_Cost = "cost";
		public const string OPPORTUNITYPRODUCT_Price = "price";
		public const string OPPORTUNITYPRODUCT_Discount = "discount";
		public const string OPPORTUNITYPRODUCT_DiscountPrice = "discountPrice";
		public const string OPPORTUNITYPRODUCT_Subtotal = "subtotal";
		public const string OPPORTUNITYPRODUCT_ProductId = "productId";
		public const string OPPORTUNITYPRODUCT_Type = "type";

		////////////////////////////////////////////
		// Shared AFN names between CONTACT and SECONDARY CONTACTS
		public const string AFN_FirstName = "firstName";
		/// <summary>
		/// These AFN_ values are the same strings as the CFN_ contact names below, so changing one
		/// side alone breaks the match between them.
		/// </summary>
		public const string AFN_LastName = "lastName";
		public const string AFN_Title = "title";
		/// <summary>
		/// Same "ext" as AFN_Phone_Ext and CFN_Ext.
		/// </summary>
		public const string AFN_Ext = "ext";
		public const string AFN_Email = "primaryEmailAddress";
		public const string AFN_Addr1 = "addr1";
		public const string AFN_Addr2 = "addr2";
		public const string AFN_Addr3 = "addr3";
		public const string AFN_City = "city";
		public const string AFN_State = "state";
		public const string AFN_Zip = "zip";
		public const string AFN_Company = "company";
		public const string AFN_Country = "country";
		public const string AFN_Fax = "fax";
		public const string AFN_IDStatus = "idStatus";
		public const string AFN_MobilePhone = "mobilePhone";
		public const string AFN_WebSite = "webSite";

		/////////////////////////////////////////////
		// CONTACT specific AFN names
		public const string CFN_FirstName = "firstName";
		public const string CFN_LastName = "lastName";
		public const string CFN_Title = "title";
		public const string CFN_Phone = "phone";
		public const string CFN_Ext = "ext";
		public const string CFN_Email = "primaryEmailAddress";
		public const string CFN_PersonalEmail = "personalEmailAddress";
		public const string CFN_Addr1 = "addr1";
		public const string CFN_Addr2 = "addr2";
		public const string CFN_Addr3 = "addr3";
		public const string CFN_City = "city";
		public const string CFN_State = "state";
		public const string CFN_Zip = "zip";
		public const string CFN_Company = "company";
		public const string CFN_Department = "department";
		public const string CFN_Country = "country";
		public const string CFN_Fax = "fax";
		public const string CFN_IDStatus = "idStatus";
		public const string CFN_MobilePhone = "mobilePhone";
		public const string CFN_AltPhone = "altPhone";
		public const string CFN_AltExt = "altExt";
		public const string CFN_HomePhone = "homePhone";
		public const string CFN_WebSite = "webSite";
		public const string CFN_Pager = "pager";
		public const string CFN_Spouse = "spouse";
		/// <summary>
		/// There are fifty user fields, user1 to user50, following the same numbering scheme as the
		/// opportunity fields.
		/// </summary>
		public const string CFN_User1 = "user1";
		public const string CFN_User2 = "user2";
		public const string CFN_User3 = "user3";
		public const string CFN_User4 = "user4";
		public const string CFN_User5 = "user5";
		public const string CFN_User6 = "user6";
		public const string CFN_User7 = "user7";
		public const string CFN_User8 = "user8";
		public const string CFN_User9 = "user9";
		public const string CFN_User10 = "user10";
		public const string CFN_User11 = "user11";
		public const string CFN_User12 = "user12";
		public const string CFN_User13 = "user13";
		public const string CFN_User14 = "user14";
		public const string CFN_User15 = "user15";
		public const string CFN_User16 = "user16";
		public const string CFN_User17 = "user17";
		public const string CFN_User18 = "user18";
		public const string CFN_User19 = "user19";
		public const string CFN_User20 = "user20";
		public const string CFN_User21 = "user21";
		public const string CFN_User22 = "user22";
		public const string CFN_User23 = "user23";
		public const string CFN_User24 = "user24";
		public const string CFN_User25 = "user25";
		public const string CFN_User26 = "user26";
		public const string CFN_User27 = "user27";
		public const string CFN_User28 = "user28";
		public const string CFN_User29 = "user29";
		public const string CFN_User30 = "user30";
		public const string CFN_User31 = "user31";
		public const string CFN_User32 = "user32";
		public const string CFN_User33 = "user33";
		public const string CFN_User34 = "user34";
		public const string CFN_User35 = "user35";
		public const string CFN_User36 = "user36";
		public const string CFN_User37 = "user37";
		public const string CFN_User38 = "user38";
		public const string CFN_User39 = "user39";
		public const string CFN_User40 = "user40";
		public const string CFN_User41 = "user41";
		public const string CFN_User42 = "user42";
		public const string CFN_User43 = "user43";
		public const string CFN_User44 = "user44";
		public const string CFN_User45 = "user45";
		public const string CFN_User46 = "user46";
		public const string CFN_User47 = "user47";
		public const string CFN_User48 = "user48";
		public const string CFN_User49 = "user49";
		public const string CFN_User50 = "user50";

		// This creates a dummy object that can be used to reference any of these "constants".
		// Example: the following code can be used to access a tag: FieldMap.CF_StartElement;
		public FieldMap()
		{
		}

		/// <summary>
		/// Holds "durationMins" twice, once through AFN_Duration and once through AFN_DurationMins,
		/// so code that builds a keyed collection from this array must accept the repeat. The array
		/// is static and shared, so writing to an element changes it for every caller.
		/// </summary>
		public static string[] XMLSchema_Attributes = {AFN_ID, AFN_BBID, AFN_ETime, AFN_CTime, AFN_StartTime, AFN_Duration, AFN_Timeless, AFN_IsException, AFN_DurationMins};
		/// <summary>
		/// Same list as XMLSchema_Attributes without AFN_ID and AFN_BBID, in the same order. An
		/// attribute added to one list usually belongs in the other as well.
		/// </summary>
		public static string[] XMLSchema_AttributesForNewItemsAddedOnHH = {AFN_ETime, AFN_CTime, AFN_StartTime, AFN_Duration, AFN_Timeless, AFN_IsException, AFN_DurationMins};
    }
}
