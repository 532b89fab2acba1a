/*
 * Converts sync data between domain objects and XML in both directions. FormatUserDataAsXml writes
 * an actsync document with a fixed header, remaining-item counts and each contact with its nested
 * notes, activities, opportunities (with their products) and secondary contacts.
 * FormatAcknowledgeDataAsXml writes only contact id pairs, and FormatConfigDataAsXml serializes a
 * DTOSyncConfig with a serializer that leaves some members out. All three write into one shared
 * StringBuilder through one string writer, copy the text out and clear it, so calls on one
 * instance must not overlap. WriteAttributes folds a one-letter update type into the id attribute
 * in its D, U and N branches, and readAttributesFromNode splits it back off when
 * ReadContactPackages parses an incoming document into a PELTERIADataHolder.
 */
using System;
using System.Text;
using MelneBex.Logging;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;

namespace MelneBex.PELTERIA.SyncEngine
{
	public class PELTERIAXmlManager
	{
		/// <summary>
		/// Keys listed here get date conversion on output. The test is a case-sensitive substring
		/// search with IndexOf, so a key matches wherever it appears in this string: "EndTime" and
		/// "Date" match, "CloseDate" matches as part of "ActualCloseDate", and "endTime" does not.
		/// </summary>
		string dateTimeFields = "ETime;CTime;StartTime;Date;EndTime;DateCompleted;DueDate;DisplayDate;OpenDate;ActualCloseDate;EstimatedCloseDate";

		private static readonly ILogger log = MelneBex.Logging.LogManager.GetLogger("SyncEngine");
		/// <summary>
		/// Fixed header values that WriteHeader puts into every user data document.
		/// </summary>
		public const string XMLHEADER_TimeZone = "GMT";
		public const string XMLHEADER_DeviceType = "MWare";
		public const string XMLHEADER_Language = "English";

		/// <summary>
		/// Built once in the constructor and reused by every FormatConfigDataAsXml call instead of
		/// building a new serializer each time.
		/// </summary>
		private System.Xml.Serialization.XmlSerializer m_customXmlSerializer = null;
		/// <summary>
		/// Writes into m_stringBuilder. Every XmlTextWriter from CreateXmlTextWriter and the config
		/// serializer send their output through this one writer, so the builder holds whatever the
		/// current Format call produced.
		/// </summary>
		private StringWriterWithEncoding m_stringWriterWithEncoding = null;
		private System.Xml.XmlTextWriter m_xtw = null;
		private StringBuilder m_stringBuilder;

		/// <summary>
		/// Reused by every ReadContactPackages call; LoadXml replaces the previous content.
		/// </summary>
		private System.Xml.XmlDocument m_doc = null;

		/// <summary>
		/// Sets up the serializer, buffer and document once; every public method reuses them.
		/// </summary>
		public PELTERIAXmlManager() {
			m_customXmlSerializer = this.CreateCustomXmlSerializer();
			m_stringBuilder = new StringBuilder();
			m_stringWriterWithEncoding = new StringWriterWithEncoding(m_stringBuilder, Encoding.UTF8);
			m_doc = new System.Xml.XmlDocument();
			// With no resolver set, LoadXml has no XmlResolver to fetch external resources such as
			// DTDs named in the incoming text.
			m_doc.XmlResolver = null;
		}

		/// <summary>
		/// Builds the outgoing sync document. WriteHeader opens the actsync root and leaves it
		/// open, the remaining counts and contacts are written inside it, and the single
		/// WriteEndElement below closes it. With a null holder only the header is written, with no
		/// syncRemaining block and no contactCount.
		/// </summary>
		public PELTERIAUserXmlData FormatUserDataAsXml(PELTERIADataHolder pelteriaDataHolder, string flush, PELTERIAPluginMode pluginMode, SyncConfig syncConfig, PELTERIAUser pelteriaUser, string flushActivities)
		{
			PELTERIAUserXmlData pelteriaUserXmlData = new PELTERIAUserXmlData();
			try {
				m_xtw = this.CreateXmlTextWriter();
				this.WriteHeader(m_xtw, pluginMode.ToString(),
					SyncConfig.GetPluginVersion(), flush, SyncConfig.GetActVersion(), SyncConfig.GetOSName(), flushActivities);
				this.WriteSyncRemainingDataInfo(m_xtw, pelteriaDataHolder);
				if (pelteriaDataHolder != null)
					this.WriteContactsAsXml(m_xtw, pelteriaDataHolder.contacts);

				m_xtw.WriteEndElement();
				// Flush pushes buffered output into the string writer before the builder is read.
				// The text is then copied out and the builder emptied for the next call.
				m_xtw.Flush();
				pelteriaUserXmlData.UserXmlData = m_stringBuilder.ToString();
				m_stringBuilder.Remove(0, m_stringBuilder.ToString().Length);
			}
			catch (Exception ex) {
				// Failures are only traced and passed on to the caller. The per-entity writers
				// below, by contrast, log their own errors and swallow them.
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:FormatUserDataAsXml: " + ex.Message);
				throw ex;
			}

            return pelteriaUserXmlData;
		}

		/// <summary>
		/// Builds an acknowledgeSync document holding ContactID and ContactBBID elements taken from
		/// each contact's id and bbid properties. They sit directly under the root with no wrapper
		/// per contact, so each contact's elements follow one another in hashtable order.
		/// </summary>
		public PELTERIAUserXmlData FormatAcknowledgeDataAsXml(PELTERIADataHolder pelteriaDataHolder, PELTERIAUser pelteriaUser) {
			PELTERIAUserXmlData pelteriaUserXmlData = new PELTERIAUserXmlData();
			try {
				m_xtw = this.CreateXmlTextWriter();
				m_xtw.WriteStartElement("acknowledgeSync");
				if (pelteriaDataHolder != null)
					this.WriteAcknowledgeContactsAsXml(m_xtw, pelteriaDataHolder.contacts);

				m_xtw.WriteEndElement();
				m_xtw.Flush();
				pelteriaUserXmlData.UserXmlData = m_stringBuilder.ToString();
				m_stringBuilder.Remove(0, m_stringBuilder.ToString().Length);
			}
			catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:FormatUserDataAsXml: " + ex.Message);
				throw ex;
			}

			return pelteriaUserXmlData;
		}

		/// <summary>
		/// Serializes the configuration with m_customXmlSerializer into the shared builder. The
		/// builder is cleared before serializing and again after the text is copied out.
		/// </summary>
		public PELTERIAUserXmlData FormatConfigDataAsXml(DTOSyncConfig dtoSyncConfig)
		{
			StringWriterWithEncoding stringWriterWithEncoding4Config = null;
			System.Xml.Serialization.XmlSerializer configXmlSerializer = null;
			PELTERIAUserXmlData pelteriaUserXmlData = new PELTERIAUserXmlData();
			try {
				configXmlSerializer = m_customXmlSerializer;
				stringWriterWithEncoding4Config = m_stringWriterWithEncoding;
				m_stringBuilder.Remove(0, m_stringBuilder.ToString().Length);
				configXmlSerializer.Serialize(stringWriterWithEncoding4Config, dtoSyncConfig);
			}
			catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:FormatConfigDataAsXml: " + ex.Message);
				// Config serialization failures are logged at fatal level as well as traced, then
				// passed on.
				log.Fatal(ex.Message, ex);
				throw ex;
			}
			finally {
			}

			pelteriaUserXmlData.UserXmlData = m_stringBuilder.ToString();
			m_stringBuilder.Remove(0, m_stringBuilder.ToString().Length);

            return pelteriaUserXmlData;
		}

		/// <summary>
		/// Creates the DTOSyncConfig serializer with overrides that mark SyncDropDown on both field
		/// info types, Name on DropDown and ID on DomainObject as ignored, so those members are
		/// left out of the config XML. All four overrides share one XmlAttributes instance with
		/// XmlIgnore set.
		/// </summary>
		private System.Xml.Serialization.XmlSerializer CreateCustomXmlSerializer() {
			XmlAttributes xmlAttributes = new XmlAttributes();
			System.Xml.Serialization.XmlSerializer myXmlSerializer = null;

			XmlAttributeOverrides xmlAttributeOverrides = new XmlAttributeOverrides();
			xmlAttributes.XmlIgnore = true;
			xmlAttributeOverrides.Add(typeof(MelneBex.PELTERIA.DomainModel.PELTERIAFieldInfo), "SyncDropDown", xmlAttributes);
			xmlAttributeOverrides.Add(typeof(MelneBex.PELTERIA.DomainModel.PELTERIAOpportunityFieldInfo), "SyncDropDown", xmlAttributes);
			xmlAttributeOverrides.Add(typeof(MelneBex.PELTERIA.DomainModel.DropDown), "Name", xmlAttributes);
			xmlAttributeOverrides.Add(typeof(MelneBex.PELTERIA.DomainModel.DomainObject), "ID", xmlAttributes);
			myXmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(MelneBex.PELTERIA.ConfigurationManager.DTOSyncConfig), xmlAttributeOverrides);

			return myXmlSerializer;
		}

		/// <summary>
		/// Opens the actsync root and writes the header fields inside it; the caller must close the
		/// root. actVersion is written as databaseName, and the two send-all flags are always
		/// "false".
		/// </summary>
		private void WriteHeader(System.Xml.XmlTextWriter xtw, string pluginMode,
			string pluginVersion, string flush, string actVersion, string desktopOS, string flushActivities)
		{
			xtw.WriteStartElement("actsync");
			xtw.WriteElementString("TimeZone", XMLHEADER_TimeZone);
			xtw.WriteElementString("databaseName", actVersion);
			xtw.WriteElementString("pluginName", pluginMode);
			xtw.WriteElementString("plugInVersion", pluginVersion);
			xtw.WriteElementString("DesktopOs", desktopOS);
			xtw.WriteElementString("deviceType", XMLHEADER_DeviceType);
			xtw.WriteElementString("Language", XMLHEADER_Language);
			xtw.WriteElementString("flush", flush);
			xtw.WriteElementString("flushActivities", flushActivities);

			xtw.WriteElementString("setForSendAllData", "false");
			xtw.WriteElementString("setForSendAllActivities", "false");
		}

		/// <summary>
		/// Writes a syncRemaining block with the holder's five remaining counts; a null holder
		/// writes nothing.
		/// </summary>
		private void WriteSyncRemainingDataInfo(System.Xml.XmlTextWriter xtw, PELTERIADataHolder pelteriaDataHolder)
		{
			if (pelteriaDataHolder != null)
			{
				xtw.WriteStartElement("syncRemaining");
				xtw.WriteElementString("contacts", pelteriaDataHolder.GetRemainingContactsCount().ToString());
				xtw.WriteElementString("activities", pelteriaDataHolder.GetRemainingActivitiesCount().ToString());
				xtw.WriteElementString("notesHistory", pelteriaDataHolder.GetRemainingNHCount().ToString());
				xtw.WriteElementString("opportunities", pelteriaDataHolder.GetRemainingOpportunitiesCount().ToString());
				xtw.WriteElementString("secondaryContacts", pelteriaDataHolder.GetRemainingSecondaryContactsCount().ToString());
				xtw.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes attributes onto the element the caller has just opened. In the N and fallback
		/// branches each written key is removed from properties, so the caller's later loop over
		/// the remaining keys does not write it again as a child element.
		/// </summary>
		private void WriteAttributes(System.Xml.XmlTextWriter xtw, Hashtable properties, String updateType) {
			// Example: a deleted item with id "42" gets id="D42" and no other attributes.
			if (updateType == "D") { // delete case -- only ID is sent across
				String newID = updateType + properties["id"]?.ToString();
				xtw.WriteAttributeString("id", newID);
			}
			else if (updateType == "U" && (String)properties["bbid"] != null && !((String)properties["bbid"]).Equals("") && !((String)properties["bbid"]).Equals("-1")) // auto updated case
			{
				// Needs a bbid that is not null, empty or "-1". Example: id "42" and bbid "7" give
				// id="U42" and bbid="N7". Nothing is removed from properties, because callers
				// write no child elements for U items.
				String newID = updateType + properties["id"]?.ToString();
				xtw.WriteAttributeString("id", newID);
				newID = "N" + properties["bbid"]?.ToString();
				xtw.WriteAttributeString("bbid", newID);
			}
			else if (updateType == "N" && (String)properties["bbid"] != null && !((String)properties["bbid"]).Equals("") && !((String)properties["bbid"]).Equals("-1")) {
				//new entry case

				String newID = updateType + properties["id"]?.ToString();
				// id and bbid are removed before the loop so they cannot be written again, and
				// bbid is not written as an attribute in this branch. Each listed attribute that
				// is present is written and removed, with date keys converted by
				// ConvertToMWareDateFormat.
				xtw.WriteAttributeString("id", newID);
				properties.Remove("id");
				properties.Remove("bbid");

				for (int i = 0; i < FieldMap.XMLSchema_AttributesForNewItemsAddedOnHH.Length; i++) {
					String attrName = FieldMap.XMLSchema_AttributesForNewItemsAddedOnHH[i];
					object attrVal = properties[attrName];
					if (attrVal != null) {
						// The (String) casts expect every listed value to be a string. A
						// non-string value throws InvalidCastException, which the calling entity
						// writer catches and logs.
						if (dateTimeFields.IndexOf(attrName) != -1) {
							String convertedVal = GlobalUtils.ConvertToMWareDateFormat((String)attrVal);
							xtw.WriteAttributeString(attrName, convertedVal);
						}
						else {
							if (attrName == "id")
								attrVal = updateType + attrVal?.ToString();
							xtw.WriteAttributeString(attrName, (String)attrVal);
						}
						properties.Remove(attrName);
					}
				}
			}
			else
			{
				// Fallback for every other case, including N or U with a null, empty or "-1" bbid.
				for (int i = 0; i < FieldMap.XMLSchema_Attributes.Length; i++)
				{
					String attrName = FieldMap.XMLSchema_Attributes[i];
					object attrVal = properties[attrName];
					if (attrVal != null) {
						if (dateTimeFields.IndexOf(attrName) != -1) {
							String convertedVal = GlobalUtils.ConvertToMWareDateFormat((String)attrVal);
							xtw.WriteAttributeString(attrName, convertedVal);
						}
						else {
							// If the general attribute list includes id, it is written with the
							// update type prefixed. For example "N" and "42" give "N42", which
							// readAttributesFromNode splits back apart.
							if (attrName == "id")
								attrVal = updateType + attrVal?.ToString();
							xtw.WriteAttributeString(attrName, (String)attrVal);
						}
						properties.Remove(attrName);
					}
				}
			}
        }

		private void WriteContactAsXml(System.Xml.XmlTextWriter xtw, PELTERIAContact contact)
		{
			//don't write new contacts
			if ((contact.UpdateType).Equals("I"))
				return;
			String convertedVal = "";
			if (contact.id == "c0cf9f2a-0545-4fbb-859b-17c52d23dbd5")
				log.Debug("Writing xml for contact: " + contact.id);

			try {
				// The table is cloned because WriteAttributes removes keys from it.
				// Hashtable.Clone makes a shallow copy, so the contact's own table keeps all its
				// keys.
				Hashtable contactHT = (Hashtable)contact.Properties.Clone();
				xtw.WriteStartElement("contactInfo");
				this.WriteAttributes(xtw, contactHT, contact.UpdateType);
				// Returning inside the try still runs finally, so the contactInfo element is
				// closed even for this early exit.
				if (contact.UpdateType == "D") { //send only ID for deleted entities
					return;
				}
				// Non-string values are logged and skipped. Hashtable enumeration order is not
				// fixed, so child elements may come out in any order.
				if (!contact.UpdateType.Equals("U")) {
					foreach (string key in contactHT.Keys)
					{
						if (contactHT[key] is String)
						{
							String val = (String)contactHT[key];
							if (dateTimeFields.IndexOf(key) != -1) {
								convertedVal = GlobalUtils.ConvertToMWareDateFormat(val);
								xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(convertedVal));
							}
							else
								xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(val));
						}
						else
						{
							log.Warn(String.Format("Wrong type for key {0}: {1} in element {2}", key, contactHT[key], "contactInfo"));
						}
					}
				}

				//now write notes, activities and opportunities of this contact as xml
				WriteNoteHistoriesAsXml(xtw, contact.notesHistory);
				// These nested writes also run for U contacts. Each child is filtered by its own
				// update type.
				WriteActivitiesAsXml(xtw, contact.activities);
				WriteOpportunitiesAsXml(xtw, contact.opportunities);
				WriteSecondaryContactsAsXml(xtw, contact.secondaryContacts);
			}
			catch (Exception ex) {
				// Errors are logged and swallowed so one bad contact does not stop the rest.
				// finally still closes the element, which may then hold only part of the contact.
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteContactAsXml: " + ex.Message);
				log.Warn("Writing the contact as Xml failed: " + ex.Message);
			}
			finally {
				xtw.WriteEndElement();
			}
		}

		/// <summary>
		/// Only the id and bbid keys are written, though a non-string value under any key is still
		/// logged. Unlike WriteContactAsXml there is no update type filter, so every contact in the
		/// array gets acknowledged.
		/// </summary>
		private void WriteAcknowledgeContactAsXml(System.Xml.XmlTextWriter xtw, PELTERIAContact contact) {
			try {
				Hashtable contactHT = (Hashtable)contact.Properties.Clone();
				foreach (string key in contactHT.Keys) {
					if (contactHT[key] is String) {
						String val = (String)contactHT[key];
						if (key.Equals("id"))
							xtw.WriteElementString("ContactID", GlobalUtils.NormalizeStringForXML(val));
						if (key.Equals("bbid"))
							xtw.WriteElementString("ContactBBID", GlobalUtils.NormalizeStringForXML(val));
					}
					else {
						log.Warn(String.Format("Wrong type for key {0}: {1} in element {2}", key, contactHT[key], "acknowledgeSync"));
					}
				}
			}
			catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteAkContactAsXml: " + ex.Message);
				log.Warn("Writing the acknowledge contact as Xml failed: " + ex.Message);
			}
			finally {
			}
		}

		private void WriteContactsAsXml(System.Xml.XmlTextWriter xtw, PELTERIAContact[] contactsList) {
			int contactCount = 0;
			if (contactsList != null)
				contactCount = contactsList.Length;

			xtw.WriteElementString("contactCount", System.Convert.ToString(contactCount));
			if (contactCount > 0) {
				for (int i = 0; i < contactsList.Length; i++)
					WriteContactAsXml(xtw, contactsList[i]);
			}
		}

		/// <summary>
		/// Writes nothing for a null or empty array.
		/// </summary>
		private void WriteAcknowledgeContactsAsXml(System.Xml.XmlTextWriter xtw, PELTERIAContact[] contactsList) {
			int contactCount = 0;
			if (contactsList != null)
				contactCount = contactsList.Length;
			if (contactCount > 0) {
				for (int i = 0; i < contactsList.Length; i++)
					WriteAcknowledgeContactAsXml(xtw, contactsList[i]);
			}
		}

		/// <summary>
		/// Writes one activity element the same way as WriteContactAsXml, except that two
		/// list-valued keys get their own wrapper elements. exceptions becomes one date element per
		/// entry and contactList becomes one id element per entry. Each list has its own try, so a
		/// failing list is logged and the loop goes on to the remaining keys.
		/// </summary>
		private void WriteActivityAsXml(System.Xml.XmlTextWriter xtw, PELTERIAActivity activity)
		{
			//Don't send new Activities.
			if ((activity.UpdateType).Equals("I"))
				return;

			String convertedVal;
			string contactStr = "";

			try {
				Hashtable activityHT = (Hashtable)activity.Properties.Clone();
				xtw.WriteStartElement("activity");
				this.WriteAttributes(xtw, activityHT, activity.UpdateType);
				if (activity.UpdateType == "D") { //send only ID for deleted entities
					return;
				}
				if (!activity.UpdateType.Equals("U")) {
					foreach (string key in activityHT.Keys) {
						if (key == "exceptions") {
							try {
								ArrayList exceptions = (ArrayList)activityHT[key];
								xtw.WriteStartElement("exceptions");
								for (int exceptionCounter = 0; exceptionCounter < exceptions.Count; exceptionCounter++) {
									// Entries may not be strings (getExceptions stores DateTime
									// values), so each is turned into a string with ToString
									// before conversion.
									convertedVal = GlobalUtils.ConvertToMWareDateFormat((String)exceptions[exceptionCounter].ToString());
									xtw.WriteElementString("date", GlobalUtils.NormalizeStringForXML(convertedVal));
								}
							}
							catch (Exception ex) {
								System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteActivityAsXml: " + ex.Message);
								log.Warn("Writing the exceptions as Xml failed" + ex.Message);
							}
							finally {
								xtw.WriteEndElement();
							}
						}
						else if (key == "contactList") {
							try {
								ArrayList contactList = (ArrayList)activityHT[key];
								xtw.WriteStartElement("contactList");
									
								for (int contactCounter = 0; contactCounter < contactList.Count; contactCounter++) {
									// Contact ids are written as they are, without
									// NormalizeStringForXML.
									contactStr = contactList[contactCounter].ToString();
									xtw.WriteElementString("id", contactStr);
								}
							}
							catch (Exception ex) {
								System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteActivityAsXml: " + ex.Message);
								log.Warn("Writing the contact list as Xml failed" + ex.Message);
							}
							finally {
								xtw.WriteEndElement();
							}
						}
						else
						{
							if (activityHT[key] is String)
							{
								String val = (String)activityHT[key];
								if (dateTimeFields.IndexOf(key) != -1) {
									convertedVal = GlobalUtils.ConvertToMWareDateFormat(val);
									xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(convertedVal));
								}
								else
									xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(val));
							}
							else {
								log.Warn(String.Format("Wrong type for key {0}: {1} in element {2}", key, activityHT[key], "contactInfo"));
							}
						}
					}
				}
			}
			catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteActivityAsXml: " + ex.Message);
				log.Warn("Writing the activity as Xml failed" + ex.Message);
			}
			finally {
				xtw.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes each activity in array order; a null or empty array writes nothing.
		/// </summary>
		private void WriteActivitiesAsXml(XmlTextWriter xtw, PELTERIAActivity[] activitiesList)
		{
			int actCount = 0;
			if (activitiesList != null)
				actCount = activitiesList.Length;
			//write activities
			if (actCount > 0) {
				for (int i = 0; i < activitiesList.Length; i++)
					WriteActivityAsXml(xtw, activitiesList[i]);
			}
		}

		private void WriteOpportunitiesAsXml(System.Xml.XmlTextWriter xtw, PELTERIAOpportunity[] oppList)
		{
			int oppCount = 0;
			if (oppList != null)
				oppCount = oppList.Length;
			if (oppCount > 0) {
				for (int i = 0; i < oppList.Length; i++)
					WriteOpportunityAsXml(xtw, oppList[i]);
			}
		}

		/// <summary>
		/// Writes one opportunity element with its products nested inside. For a U opportunity the
		/// products come from the opportunityProducts array. Otherwise they come from an
		/// opportunityProducts list in the property table if there is one, or else from the array
		/// after all other fields.
		/// </summary>
		private void WriteOpportunityAsXml(System.Xml.XmlTextWriter xtw, PELTERIAOpportunity opportunity)
		{
			//Don't Send new Opportunities.
			if ((opportunity.UpdateType).Equals("I"))
				return;
			String convertedVal;
			string contactStr = "";
			bool oppProductUpdated = false;

			try {
				Hashtable oppHT = (Hashtable)opportunity.Properties.Clone();
				xtw.WriteStartElement("opportunity");
				this.WriteAttributes(xtw, oppHT, opportunity.UpdateType);
				if (opportunity.UpdateType == "D") { //send only ID for deleted entities
					return;
				}
				// For a U opportunity only the products are written here, because the field loop
				// below is skipped for U.
				if (opportunity.UpdateType == "U" && opportunity.opportunityProducts != null && opportunity.opportunityProducts.Length != 0) {
					// write opp products here since they are updatable
					foreach (PELTERIAOpportunityProduct oppProduct in opportunity.opportunityProducts) {
						WriteOpportunityProductAsXml(xtw, oppProduct);
					}
				}
				if (!opportunity.UpdateType.Equals("U")) {
					foreach (string key in oppHT.Keys) {
						if (key == "contactList") {
							try {
								ArrayList contactList = (ArrayList)oppHT[key];
								xtw.WriteStartElement("contactList");
									
								for (int contactCounter = 0; contactCounter < contactList.Count; contactCounter++) {
									contactStr = contactList[contactCounter].ToString();
									xtw.WriteElementString("id", contactStr);
								}
							}
							catch (Exception ex) {
								System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteOpprtunityAsXml: " + ex.Message);
								log.Warn("Writing the opp contact list as Xml failed" + ex.Message);
							}
							finally {
								xtw.WriteEndElement();
							}
						}
						else if (key == "opportunityProducts") {
							// oppProductUpdated is set only after the whole list has been written.
							// A failure partway through leaves it false, so the array loop below
							// also runs.
							try {
								ArrayList oppProducts = (ArrayList)oppHT[key];
								foreach (PELTERIAOpportunityProduct oppProduct in oppProducts) {
									WriteOpportunityProductAsXml(xtw, oppProduct);
								}
								oppProductUpdated = true;
							}
							catch (Exception ex) {
								System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteOpportunityProductAsXml: " + ex.Message);
								log.Warn("Writing the WriteOpportunityProductAsXml as Xml failed" + ex.Message);
							}
							finally {
							}
						}
						else
						{
							if (oppHT[key] is String)
							{
								String val = (String)oppHT[key];
								if (dateTimeFields.IndexOf(key) != -1) {
									convertedVal = GlobalUtils.ConvertToMWareDateFormat(val);
									xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(convertedVal));
								}
								else
									xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(val));
							}
							else
							{
								log.Warn(String.Format("Wrong type for opp key {0}: {1} in element {2}", key, oppHT[key], "contactInfo"));
							}
						}
					}

					// Writes products only when no list was found in the property table. A null
					// opportunityProducts array makes this loop throw; the outer catch logs it and
					// finally still closes the element.
					foreach (PELTERIAOpportunityProduct oppProduct1 in opportunity.opportunityProducts) {
						if (!oppProductUpdated)
							WriteOpportunityProductAsXml(xtw, oppProduct1);
					}
				}
			}
			catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteOpportunityAsXml: " + ex.Message);
				log.Warn("Writing the opportunity as Xml failed" + ex.Message);
			}
			finally {
				xtw.WriteEndElement();
			}
		}

		private void WriteOpportunityProductsAsXml(System.Xml.XmlTextWriter xtw, PELTERIAOpportunityProduct[] oppProductList)
		{
			int oppProductCount = 0;
			if (oppProductList != null)
				oppProductCount = oppProductList.Length;
			if (oppProductCount > 0) {
				for (int i = 0; i < oppProductList.Length; i++) {
					this.WriteOpportunityProductAsXml(xtw, oppProductList[i]);
				}
			}
		}

		/// <summary>
		/// Writes one opportunityProduct element. Unlike the other entities, no key gets date
		/// conversion, so remaining string properties are only normalized.
		/// </summary>
		private void WriteOpportunityProductAsXml(XmlTextWriter xtw, PELTERIAOpportunityProduct oppProduct) {
			//Don't Send new oppProducts.
			if ((oppProduct.UpdateType).Equals("I"))
				return;

			try {
				Hashtable OppProdHT = (Hashtable)oppProduct.Properties.Clone();
				xtw.WriteStartElement("opportunityProduct");
				this.WriteAttributes(xtw, OppProdHT, oppProduct.UpdateType);
				if (oppProduct.UpdateType == "D") { //send only ID for deleted entities
					return;
				}
				if (!oppProduct.UpdateType.Equals("U")) {
					foreach (string key in OppProdHT.Keys) {
						if (OppProdHT[key] is String) {
							String val = (String)OppProdHT[key];
							xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(val));
						}
						else
						{
							log.Warn(String.Format("Wrong type for opp product key {0}: {1} in element {2}", key, OppProdHT[key], "contactInfo"));
						}
					}
				}
			}
			catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteOppProductAsXml: " + ex.Message);
				log.Warn("Writing the opp product as Xml failed:" + ex.Message);
			}
			finally {
				xtw.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes one notesHistory element like WriteContactAsXml. contactList is written as a
		/// contactList element holding one id element per entry.
		/// </summary>
		private void WriteNoteHistoryAsXml(System.Xml.XmlTextWriter xtw, PELTERIANoteHistory noteHistory)
		{
			//don't send new noteHistories
			if ((noteHistory.UpdateType).Equals("I"))
				return;

			String convertedVal;
			string contactStr = "";

			try {
				Hashtable notesHT = (Hashtable)noteHistory.Properties.Clone();
				xtw.WriteStartElement("notesHistory");
				this.WriteAttributes(xtw, notesHT, noteHistory.UpdateType);
				if (noteHistory.UpdateType == "D") { //send only ID for deleted entities
					return;
				}
				if (!noteHistory.UpdateType.Equals("U")) {

					foreach (string key in notesHT.Keys) {
						if (key == "contactList") {
							try {
								ArrayList contactList = (ArrayList)notesHT[key];
								xtw.WriteStartElement("contactList");
									
								for (int contactCounter = 0; contactCounter < contactList.Count; contactCounter++) {
									contactStr = contactList[contactCounter].ToString();
									xtw.WriteElementString("id", contactStr);
								}
							}
							catch (Exception ex) {
								System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteNoteHistoryAsXml: " + ex.Message);
								log.Warn("Writing the contact list as Xml failed" + ex.Message);
							}
							finally {
								xtw.WriteEndElement();
							}
						}
						else
						{
							if (notesHT[key] is String)
							{
								String val = (String)notesHT[key];
								if (dateTimeFields.IndexOf(key) != -1) {
									convertedVal = GlobalUtils.ConvertToMWareDateFormat(val);
									xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(convertedVal));
								}
								else {
									xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(val));
								}
							}
							else
							{
								log.Warn(String.Format("Wrong type for key {0}: {1} in element {2}", key, notesHT[key], "contactInfo"));
							}
						}
					}
				}
			}
			catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteNoteHistoryAsXml: " + ex.Message);
				log.Warn("Writing the notehistory as Xml failed:" + ex.Message);
			}
			finally {
				xtw.WriteEndElement();
			}
		}

		private void WriteNoteHistoriesAsXml(System.Xml.XmlTextWriter xtw, PELTERIANoteHistory[] noteHistoryList)
		{
			int noteHistCount = 0;
			if (noteHistoryList != null)
				noteHistCount = noteHistoryList.Length;

			if (noteHistCount > 0) {
				for (int i = 0; i < noteHistoryList.Length; i++)
					WriteNoteHistoryAsXml(xtw, noteHistoryList[i]);
			}
		}

		/// <summary>
		/// Writes one secondaryContact element with its attributes and, unless the type is U, every
		/// remaining string property as a child element, converting date keys.
		/// </summary>
		private void WriteSecondaryContactAsXml(System.Xml.XmlTextWriter xtw, PELTERIASecondaryContact secondaryContact)
		{
			//Don't send new secondary contacts
			if ((secondaryContact.UpdateType).Equals("I"))
				return;
			String convertedVal;

			try {
				Hashtable  secondaryContactHt = (Hashtable)secondaryContact.Properties.Clone();
				xtw.WriteStartElement("secondaryContact");
				this.WriteAttributes(xtw, secondaryContactHt, secondaryContact.UpdateType);
				if (secondaryContact.UpdateType == "D") { //send only ID for deleted entities
					return;
				}
				if (!secondaryContact.UpdateType.Equals("U")) {
					foreach (string key in secondaryContactHt.Keys) {
						if (secondaryContactHt[key] is String)
						{
							String val = (String)secondaryContactHt[key];	
							if (dateTimeFields.IndexOf(key) != -1) {
								convertedVal = GlobalUtils.ConvertToMWareDateFormat(val);
								xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(convertedVal));
							}
							else
								xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(val));
						}
						else
						{
							log.Warn(String.Format("Wrong type for key {0}: {1} in element {2}", key, secondaryContactHt[key], "contactInfo"));
						}
					}
				}
			}
			catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:WriteSecondaryContactAsXml: " + ex.Message);
				log.Warn("Writing the secondaryContact as Xml failed:" + ex.Message);
			}
			finally {
				xtw.WriteEndElement();
			}
		}

		//called by contact 
		private void WriteSecondaryContactsAsXml(System.Xml.XmlTextWriter xtw, PELTERIASecondaryContact[] secondaryContactsList)
		{
			int noteHistCount = 0;
			if (secondaryContactsList != null)
				noteHistCount = secondaryContactsList.Length;

			if (noteHistCount > 0) {
				for (int i = 0; i < secondaryContactsList.Length; i++)
					WriteSecondaryContactAsXml(xtw, secondaryContactsList[i]);
			}
		}

		/// <summary>
		/// Each call creates a new XmlTextWriter over the same string writer, indented by four
		/// spaces, and writes the XML declaration first, so every document produced starts with its
		/// own declaration. The writers are never closed; callers Flush them before reading the
		/// builder.
		/// </summary>
		private System.Xml.XmlTextWriter CreateXmlTextWriter() {
			System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(this.m_stringWriterWithEncoding);
			xtw.Formatting = System.Xml.Formatting.Indented;
			xtw.Indentation = 4;
			xtw.WriteStartDocument();

			return xtw;
		}

		/// <summary>
		/// Parses an incoming sync document into a PELTERIADataHolder. Header values are searched
		/// for anywhere in the document. Each contactInfo element becomes a PELTERIAContact whose
		/// properties come from its attributes and text child elements, and whose nested
		/// notesHistory, activity, opportunity and secondaryContact elements become its child
		/// arrays. Malformed XML throws XmlException to the caller.
		/// </summary>
		public PELTERIADataHolder ReadContactPackages(string xml)
		{
			ArrayList contactList = null;
			ArrayList actList = null; 
			ArrayList notesList = null;
			ArrayList oppList = null;
			ArrayList secondaryContactsList = null;
			AccountTypeName actName = AccountTypeName.PROFESSIONAL;
			bool securityPurchased = false;
			bool isSetForSendAllData = false;
			bool isSetForSendAllActivities = false;
			PELTERIAContact pelteriaContact = null;
			Hashtable htContactProperties = null;
			try {
				m_doc.LoadXml(xml);
			}
			catch (System.Xml.XmlException ex) {
				throw ex;
			}

			// When an element occurs more than once, the loop keeps the last one's value. When it
			// is missing, the defaults above stay: PROFESSIONAL and false.
			XmlNodeList accountTypeNameList = m_doc.GetElementsByTagName("AccountTypeName");
			if (accountTypeNameList != null) {
				for (int i = 0; i < accountTypeNameList.Count; i++) {
					actName = GlobalUtils.GetAccountTypeName(accountTypeNameList[i].InnerText);
				}
			}
			XmlNodeList securityPurchasedList = m_doc.GetElementsByTagName("SecurityPurchased");
			if (securityPurchasedList != null) {
				for (int i = 0; i < securityPurchasedList.Count; i++) {
					securityPurchased = GlobalUtils.GetSecurityPurchased(securityPurchasedList[i].InnerText);
				}
			}
			XmlNodeList dataSetList = m_doc.GetElementsByTagName("IsSetForSendAllData");
			if (dataSetList != null) {
				for (int i = 0; i < dataSetList.Count; i++) {
					// Convert.ToBoolean accepts "true" or "false" in any case. Anything else
					// throws and sets the flag back to false, even if an earlier element had set
					// it.
					try { isSetForSendAllData = Convert.ToBoolean(dataSetList[i].InnerText); }
					catch (Exception) { //versions before this flag existed -- just ignore.
						isSetForSendAllData = false;
					}
				}
			}
			XmlNodeList activityDataSetList = m_doc.GetElementsByTagName("IsSetForSendAllActivities");
			if (activityDataSetList != null) {
				for (int i = 0; i < activityDataSetList.Count; i++) {
					try { isSetForSendAllActivities = Convert.ToBoolean(activityDataSetList[i].InnerText); }
					catch (Exception) { //versions before this flag existed -- just ignore.
						isSetForSendAllActivities = false;
					}
				}
			}
			contactList = new ArrayList();
			//read the contact info
			XmlNodeList contactsList = m_doc.GetElementsByTagName("contactInfo");
			// GetElementsByTagName finds contactInfo elements at any depth, in document order.
			for (int i = 0; i < contactsList.Count; i++) {
				try {
					// Fresh tables and lists for each contact, so nothing carries over from the
					// previous one.
					htContactProperties = new Hashtable();
					actList = new ArrayList();
					notesList = new ArrayList();
					oppList = new ArrayList();
					secondaryContactsList = new ArrayList();
					XmlNode contactNode = contactsList[i];
					this.readAttributesFromNode(contactNode, htContactProperties);
					XmlNodeList contactChildList = contactNode.ChildNodes;
					for (int j = 0; j < contactChildList.Count; j++) {
						XmlNode node = contactChildList[j];
						String key = null;
						String val = null;
						if (node.NodeType == XmlNodeType.Element) {
							key = node.Name;
							XmlNodeList nodeList;
							if (key.Equals("notesHistory")) {
								//Note History
								PELTERIANoteHistory noteHistory = getNoteHistory(node);
								if (noteHistory != null) {
									notesList.Add(noteHistory);
								}
							}
							else if (key.Equals("activity")) {
								//Activity
								PELTERIAActivity activity = getActivity(node);
								if (activity != null) {
									actList.Add(activity);
								}
							}
							else if (key.Equals("opportunity")) {
								//Opportunity
								PELTERIAOpportunity opportunity = getOpportunity(node);
								if (opportunity != null) {
									oppList.Add(opportunity);
								}
							}
							else if (key.Equals("secondaryContact")) {
								//SecondaryContact
								PELTERIASecondaryContact secondaryContact = getSecondaryContact(node);
								if (secondaryContact != null) {
									secondaryContactsList.Add(secondaryContact);
								}
							}
							else {
								// Any other child element becomes a property named after the
								// element. Only Text nodes count, so CDATA content is ignored.
								// Hashtable.Add throws ArgumentException when a key appears twice,
								// including one already set from an attribute, and that exception
								// is not caught here, so it ends the whole read.
								nodeList = node.ChildNodes;
								for (int k = 0; k < nodeList.Count; k++) {
									XmlNode childNode = nodeList[k];
									if (childNode.NodeType == XmlNodeType.Text) {
										val = childNode.Value;
										if (val != null && val.Length > 0)
											htContactProperties.Add(key, val);
									}
								}
							}
						}

					}
				}
				catch (InvalidACTDateFormatException ex) {
					// A date that cannot be parsed is logged, and the contact is still built below
					// from whatever was read before the failure.
					System.Diagnostics.Debug.WriteLine("PELTERIAXmlManager:ReadContactPackages: " + ex.Message);
					log.Warn("Read Contact Packages failed: " + ex.Message);
				}

				pelteriaContact = new PELTERIAContact(htContactProperties);
				pelteriaContact.activities = (PELTERIAActivity[])actList.ToArray(typeof(PELTERIAActivity));
				pelteriaContact.notesHistory = (PELTERIANoteHistory[])notesList.ToArray(typeof(PELTERIANoteHistory));
				pelteriaContact.opportunities = (PELTERIAOpportunity[])oppList.ToArray(typeof(PELTERIAOpportunity));
				pelteriaContact.secondaryContacts = (PELTERIASecondaryContact[])secondaryContactsList.ToArray(typeof(PELTERIASecondaryContact));
				contactList.Add(pelteriaContact);
			}

			// Both flags come from the first element of that name; see getFlush.
			bool doFlush = getFlush(m_doc);
			bool doFlushActivities = getFlushActivities(m_doc);
			PELTERIADataHolder pelteriaDataHolder = new PELTERIADataHolder(
				(PELTERIAContact[])contactList.ToArray(typeof(PELTERIAContact)), doFlush, 0, 0, 0, actName, securityPurchased, 0, 0, isSetForSendAllData, doFlushActivities, isSetForSendAllActivities);

			return pelteriaDataHolder;
		}

		/// <summary>
		/// reads the id, bbid, createTime and editTime attributes of the node.
		/// note: this method ignores all other information within the node
		/// </summary>
		private void readAttributesFromNode(XmlNode node, Hashtable htProperties) {
			// The first character of id is the update type and the rest is the id, reversing
			// WriteAttributes: "N42" gives id "42" and updateType "N". An empty id or bbid
			// attribute makes Substring(1) throw ArgumentOutOfRangeException.
			String attrVal = getAttribute(node, "id");
			if (attrVal != null) {
				htProperties.Add("id", attrVal.Substring(1));
				htProperties.Add("updateType", attrVal.Substring(0, 1));
			}
			attrVal = getAttribute(node, "bbid");
			if (attrVal != null) {
				// bbid supplies the update type only when there was no id attribute. For example,
				// a lone bbid="N7" gives bbid "7" and updateType "N".
				htProperties.Add("bbid", attrVal.Substring(1));
				if (!htProperties.ContainsKey("updateType"))
					htProperties.Add("updateType", attrVal.Substring(0, 1));
			}
			attrVal = getAttribute(node, "createTime");
			if (attrVal != null) {
				// Times are parsed with ConvertFromACTDateFormat and stored as DateTime.ToString()
				// text, which uses the current culture's format.
				DateTime dt = GlobalUtils.ConvertFromACTDateFormat((String)attrVal);
				htProperties.Add("createTime", dt.ToString());
			}
			attrVal = getAttribute(node, "editTime");
			if (attrVal != null) {
				DateTime dt = GlobalUtils.ConvertFromACTDateFormat((String)attrVal);
				htProperties.Add("editTime", dt.ToString());
			}
		}

		/// <summary>
		/// Builds an activity from the shared attributes and the startTime, durationMins and
		/// timeless attributes. exceptions becomes a list of DateTime values, contactList a list of
		/// id strings, and other text children go through setActivityField.
		/// </summary>
		private PELTERIAActivity getActivity(XmlNode activityNode) {
			Hashtable activityHT = new Hashtable();
			String attrVal = null;
			readAttributesFromNode(activityNode, activityHT);
			attrVal = getAttribute(activityNode, "startTime");
			if (attrVal != null)
				activityHT.Add("startTime", GlobalUtils.ConvertFromACTDateFormat((String)attrVal).ToString());
			attrVal = getAttribute(activityNode, "durationMins");
			if (attrVal != null)
				activityHT.Add("durationMins", attrVal);
			attrVal = getAttribute(activityNode, "timeless");
			if (attrVal != null)
				activityHT.Add("timeless", attrVal);

			XmlNodeList actIDList = activityNode.ChildNodes;
			for (int i = 0; i < actIDList.Count; i++) {
				XmlNode node = actIDList[i];
				if (node.NodeType == XmlNodeType.Element) {
					String key = node.Name;
					if (key.Equals("exceptions")) {
						ArrayList extList = getExceptions(node);
						activityHT.Add(key, extList);
					}
					else if (key.Equals("contactList")) {
						ArrayList extList = getContactList(node);
						activityHT.Add(key, extList);
					}
					else {
						XmlNodeList nodeList = node.ChildNodes;
						for (int j = 0; j < nodeList.Count; j++) {
							XmlNode childNode = nodeList[j];
							if (childNode.NodeType == XmlNodeType.Text) {
								String val = childNode.Value;
								if (val != null && val.Length > 0) {
									this.setActivityField(activityHT, key, val);
								}
							}
						}
					}
				}
			}
			PELTERIAActivity activity = new PELTERIAActivity(activityHT);
			return activity;
		}

		/// <summary>
		/// Works like getActivity for notes, without timeless or exceptions; other fields go
		/// through setNoteField.
		/// </summary>
		private PELTERIANoteHistory getNoteHistory(XmlNode noteNode) {
			Hashtable noteHT = new Hashtable();
			this.readAttributesFromNode(noteNode, noteHT);
			String attrVal = null;
			attrVal = getAttribute(noteNode, "startTime");
			if (attrVal != null)
				noteHT.Add("startTime", (GlobalUtils.ConvertFromACTDateFormat((String)attrVal)).ToString());
			attrVal = getAttribute(noteNode, "durationMins");
			if (attrVal != null)
				noteHT.Add("durationMins", attrVal);

			XmlNodeList noteIDList = noteNode.ChildNodes;
			for (int i = 0; i < noteIDList.Count; i++) {
				XmlNode node = noteIDList[i];
				if (node.NodeType == XmlNodeType.Element) {
					String key = node.Name;
					if (key.Equals("contactList")) {
						ArrayList extList = getContactList(node);
						noteHT.Add(key, extList);
					}
					else {
						XmlNodeList nodeList = node.ChildNodes;
						for (int j = 0; j < nodeList.Count; j++) {
							XmlNode childNode = nodeList[j];
							if (childNode.NodeType == XmlNodeType.Text) {
								String val = childNode.Value;
								if (val != null && val.Length > 0) {
									this.setNoteField(noteHT, key, val);
								}
							}
						}
					}
				}
			}
			PELTERIANoteHistory noteHistory = new PELTERIANoteHistory(noteHT);
			return noteHistory;
		}

		/// <summary>
		/// opportunityProduct children are collected into the opportunityProducts array, not the
		/// property table. contactList and text fields go into the table.
		/// </summary>
		private PELTERIAOpportunity getOpportunity(XmlNode oppNode) {
			Hashtable oppHT = new Hashtable();
			ArrayList opportunityProducts = new ArrayList();
			this.readAttributesFromNode(oppNode, oppHT);
			string attrVal = null;
			XmlNodeList oppIDList = oppNode.ChildNodes;
			for (int i = 0; i < oppIDList.Count; i++)
			{
				XmlNode node = oppIDList[i];
				if (node.NodeType == XmlNodeType.Element)
				{
					String key = node.Name;
					if (key.Equals("opportunityProduct")) {
						//get opp product
						PELTERIAOpportunityProduct oppProduct = getOpportunityProduct(node);
						opportunityProducts.Add(oppProduct);
					}
					else if (key.Equals("contactList")) {
						ArrayList extList = getContactList(node);
						oppHT.Add(key, extList);
					}
					else
					{
						XmlNodeList nodeList = node.ChildNodes;
						for (int j = 0; j < nodeList.Count; j++)
						{
							XmlNode childNode = nodeList[j];
							if (childNode.NodeType == XmlNodeType.Text) {
								String val = childNode.Value;
								if (val != null && val.Length > 0) {
									this.setOpportunityField(oppHT, key, val);
								}
							}
						}
					}
				}
			}
			PELTERIAOpportunity opportunity = new PELTERIAOpportunity(oppHT);
			opportunity.opportunityProducts = (PELTERIAOpportunityProduct[])opportunityProducts.ToArray(typeof(PELTERIAOpportunityProduct));
			return opportunity;
		}

		/// <summary>
		/// Reads the shared attributes and stores every text child as a plain string property.
		/// </summary>
		private PELTERIAOpportunityProduct getOpportunityProduct(XmlNode oppProductNode) {
			Hashtable oppProductHT = new Hashtable();
			this.readAttributesFromNode(oppProductNode, oppProductHT);
			String attrVal = null;

			XmlNodeList oppProductIDList = oppProductNode.ChildNodes;
			for (int i = 0; i < oppProductIDList.Count; i++) {
				XmlNode node = oppProductIDList[i];
				if (node.NodeType == XmlNodeType.Element) {
					String key = node.Name;
					XmlNodeList nodeList = node.ChildNodes;
					for (int j = 0; j < nodeList.Count; j++) {
						XmlNode childNode = nodeList[j];
						if (childNode.NodeType == XmlNodeType.Text) {
							String val = childNode.Value;
							if (val != null && val.Length > 0) {
								this.setOpportunityProductField(oppProductHT, key, val);
							}
						}
					}
				}
			}
			PELTERIAOpportunityProduct oppProduct = new PELTERIAOpportunityProduct(oppProductHT);
			return oppProduct;
		}

		/// <summary>
		/// Works like getOpportunityProduct, storing fields through setSecondaryContactField.
		/// </summary>
		private PELTERIASecondaryContact getSecondaryContact(XmlNode secondaryContactNode)
		{
			Hashtable secondaryContactHt = new Hashtable();
			this.readAttributesFromNode(secondaryContactNode, secondaryContactHt);
			XmlNodeList SecondaryContactIDList = secondaryContactNode.ChildNodes;
			for (int i = 0; i < SecondaryContactIDList.Count; i++)
			{
				XmlNode node = SecondaryContactIDList[i];
				if (node.NodeType == XmlNodeType.Element)
				{
					String key = node.Name;
					XmlNodeList nodeList = node.ChildNodes;
					for (int j = 0; j < nodeList.Count; j++)
					{
						XmlNode childNode = nodeList[j];
						if (childNode.NodeType == XmlNodeType.Text) {
							String val = childNode.Value;
							if (val != null && val.Length > 0) {
								this.setSecondaryContactField(secondaryContactHt, key, val);
							}
						}
					}
				}
			}
			PELTERIASecondaryContact secondaryContact = new PELTERIASecondaryContact(secondaryContactHt);
			return secondaryContact;
		}

		/// <summary>
		/// Reads the text of each child of the exceptions element, whatever the child is named, and
		/// converts it to a DateTime; two date children give a list of two DateTime values. Empty
		/// children are skipped.
		/// </summary>
		private ArrayList getExceptions(XmlNode node) {
			ArrayList extList = new ArrayList();

			XmlNodeList extParentNodeList = node.ChildNodes;
			for (int i = 0; i < extParentNodeList.Count; i++) {
				XmlNodeList nodeList = extParentNodeList[i].ChildNodes;
				for (int j = 0; j < nodeList.Count; j++) {
					XmlNode childNode = nodeList[j];
					if (childNode.NodeType == XmlNodeType.Text) {
						String val = childNode.Value;
						if (val != null && val.Length > 0) {
							extList.Add(GlobalUtils.ConvertFromACTDateFormat(val));
						}
					}
				}
			}
			return extList;
		}

		/// <summary>
		/// Walks the children like getExceptions but keeps the text as is. Two id children holding
		/// a and b give the list a, b.
		/// </summary>
		private ArrayList getContactList(XmlNode node) {
			ArrayList extList = new ArrayList();

			XmlNodeList extParentNodeList = node.ChildNodes;
			for (int i = 0; i < extParentNodeList.Count; i++) {
				XmlNodeList nodeList = extParentNodeList[i].ChildNodes;
				for (int j = 0; j < nodeList.Count; j++) {
					XmlNode childNode = nodeList[j];
					if (childNode.NodeType == XmlNodeType.Text) {
						String val = childNode.Value;
						if (val != null && val.Length > 0) {
							extList.Add(val);
						}
					}
				}
			}
			return extList;
		}

		/// <summary>
		/// Converts endTime and exceptDate to DateTime strings and stores other keys as sent. Keys
		/// match case-sensitively, and Add throws on a key already present, such as startTime
		/// already set from an attribute.
		/// </summary>
		private void setActivityField(Hashtable ht, String key, String value) {
			if (key.Equals("endTime")
				|| key.Equals("exceptDate"))
				ht.Add(key, GlobalUtils.ConvertFromACTDateFormat((String)value).ToString());
			else
				ht.Add(key, value);
		}

		/// <summary>
		/// Only displayDate is converted; other keys are stored as sent.
		/// </summary>
		private void setNoteField(Hashtable ht, String key, String value) {
			if (key.Equals("displayDate"))
				ht.Add(key, GlobalUtils.ConvertFromACTDateFormat((String)value).ToString());
			else
				ht.Add(key, value);
		}

		/// <summary>
		/// openDate, estimatedCloseDate and actualCloseDate are converted; other keys are stored as
		/// sent.
		/// </summary>
		private void setOpportunityField(Hashtable ht, String key, String value) {
			if (key.Equals("openDate")
				|| key.Equals("estimatedCloseDate")
				|| key.Equals("actualCloseDate"))
				ht.Add(key, GlobalUtils.ConvertFromACTDateFormat((String)value).ToString());
			else
				ht.Add(key, value);
		}

		private void setOpportunityProductField(Hashtable ht, String key, String value) {
			ht.Add(key, value);
		}

		private void setSecondaryContactField(Hashtable ht, String key, String value)
		{
			ht.Add(key, value);
		}

		/// <summary>
		/// Returns the value of the first attribute whose name matches key exactly. Returns null if
		/// the node has no such attribute or no attributes at all.
		/// </summary>
		private String getAttribute(XmlNode node, String key)
        {
            if (node.Attributes == null || node.Attributes.Count == 0)
                return null;

			for (int i = 0; i < node.Attributes.Count; i++) {
				if (node.Attributes[i].NodeType == XmlNodeType.Attribute) {
					String attrName = node.Attributes[i].Name;
					if (attrName.Equals(key)) {
						return node.Attributes[i].Value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the first flush element in the document. The name must match exactly, so
		/// flushActivities elements are not picked up. The result is true only if a text child
		/// reads "true" in any case, so "True" gives true while "1" gives false. With no match the
		/// indexer returns null rather than throwing, so a missing element also gives false.
		/// </summary>
		private bool getFlush(System.Xml.XmlDocument doc) {
			XmlNode flushNode = doc.GetElementsByTagName("flush")[0];
			if (flushNode != null) {
				XmlNodeList nodeList = flushNode.ChildNodes;
				for (int i = 0; i < nodeList.Count; i++) {
					XmlNode node = nodeList[i];
					if (node.NodeType == XmlNodeType.Text) {
						String flushVal = node.Value;
						if (flushVal.ToLower().Equals("true"))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Applies the same rule as getFlush to the first flushActivities element.
		/// </summary>
		private bool getFlushActivities(XmlDocument doc) {
			XmlNode flushNode = doc.GetElementsByTagName("flushActivities")[0];
			if (flushNode != null) {
				XmlNodeList nodeList = flushNode.ChildNodes;
				for (int i = 0; i < nodeList.Count; i++) {
					XmlNode node = nodeList[i];
					if (node.NodeType == XmlNodeType.Text) {
						String flushVal = node.Value;
						if (flushVal.ToLower().Equals("true"))
							return true;
					}
				}
			}
			return false;
		}
	}
}
