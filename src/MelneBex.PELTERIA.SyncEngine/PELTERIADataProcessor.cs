using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Exceptions;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.ConfigurationManager;

namespace MelneBex.PELTERIA.SyncEngine
{
	/// <summary>
	/// The data work of a sync, for SyncManager: reads a user's ACT! data through the DBGateway into a
	/// PELTERIADataHolder, keeps the sync log (which records the handheld has), applies the updates the
	/// handheld sent to ACT!, and turns data, acknowledges and configuration into the JSON the PELTERIA
	/// server takes (and its answers back into data).
	///
	/// JSON of an entity: its public properties, the fields of its Properties table that have no property
	/// of their own, and "updateType" (N new, M modified, D deleted, U unchanged); a deleted entity is
	/// only its id and updateType. bbid is the handheld's id of the record ("N" before it when sent).
	///
	/// Every JSON body made or received is kept in a current file (Upload\ for what is sent, Download\ for
	/// what came back); the Move...ToLog methods move it to Log\ once it has been used, where the sync
	/// manager removes it after ConfigDataValues.KeepFilesNDays.
	/// </summary>
	public partial class PELTERIADataProcessor
	{
		/// <summary>
		/// Fixed names: each call overwrites the current file of the call before it.
		/// </summary>
		private const string SENT_DATA_FILE = "SentData.tmp";
		private const string RECEIVED_DATA_FILE = "ReceivedData.tmp";
		private const string ACKNOWLEDGE_DATA_FILE = "AcknowledgeData.tmp";
		private const string CONFIG_DATA_FILE = "ConfigData.tmp";

		private static ILogger log = LogManager.GetLogger("SyncEngine");

		private SyncLogger m_syncLogger = null;
		private JsonSerializer m_serializer;

		public PELTERIADataProcessor()
		{
			JsonSerializerSettings jsSettings = new JsonSerializerSettings();
			jsSettings.NullValueHandling = NullValueHandling.Ignore;
			jsSettings.StringEscapeHandling = StringEscapeHandling.EscapeHtml;
			jsSettings.ContractResolver = new EntityContractResolver();
			m_serializer = JsonSerializer.Create(jsSettings);
		}

		public void SetSyncLogger(SyncLogger syncLogger)
		{
			m_syncLogger = syncLogger;
		}

		#region Data to the server

		/// <summary>
		/// One data chunk for the server's update call: flush (first chunk of Send All Data) and
		/// flushActivities (first chunk of Send All Activities) tell the handheld to drop what it has first.
		/// </summary>
		public PELTERIAUserXmlData SerializeUserData(PELTERIADataHolder pelteriaDataHolder, SyncMode syncMode, PELTERIAPluginMode pluginMode,
			SyncConfig syncConfig, PELTERIAUser pelteriaUser, string pelteriaServer, string flagSendAllData, string flagSendAllActivities)
		{
			log.Debug("SerializeUserData");
			// Only this call adds the update path. The acknowledge goes to pelteriaServer exactly
			// as given.
			PELTERIAUserXmlData userXmlData = NewUserXmlData(pelteriaUser, pelteriaServer + "/api/v2/sync/update?connectionType=PLUGIN");
			userXmlData.ExecuteSyncMode = GetExecuteSyncMode(syncMode).ToString();
			try
			{
				if (pelteriaDataHolder == null)
					pelteriaDataHolder = new PELTERIADataHolder();
				// Only the exact string "true" sets a flag. "True", null or anything else means
				// false.
				pelteriaDataHolder.flush = flagSendAllData == "true";
				pelteriaDataHolder.flushActivities = flagSendAllActivities == "true";
				pelteriaDataHolder.contactCount = pelteriaDataHolder.GetContactsCount();
				pelteriaDataHolder.pluginName = pluginMode.ToString();
				pelteriaDataHolder.accountTypeName = pelteriaUser.AccountTypeName;
				pelteriaDataHolder.securityPurchased = pelteriaUser.SecurityPurchased;
				// Version and device fields are filled only when the holder does not carry them
				// yet.
				if (pelteriaDataHolder.pluginVersion == null)
				{
					pelteriaDataHolder.pluginVersion = SyncConfig.GetPluginVersion();
					pelteriaDataHolder.desktopOs = SyncConfig.GetOSName();
					pelteriaDataHolder.databaseName = SyncConfig.GetActVersion();
					pelteriaDataHolder.deviceType = PELTERIAXmlManager.XMLHEADER_DeviceType;
				}

				// The resolver leaves out contacts and child lists. Contacts are rebuilt one by
				// one below, with their Properties fields and their deleted form.
				JObject json = JObject.FromObject(pelteriaDataHolder, m_serializer);
				JArray contacts = new JArray();
				for (int i = 0; i < pelteriaDataHolder.contacts.Length; i++)
					contacts.Add(ContactToJson(pelteriaDataHolder.contacts[i]));
				json["contacts"] = contacts;
				userXmlData.UserXmlData = json.ToString(Formatting.Indented);
			}
			catch (Exception ex)
			{
				throw DataError(ex, SyncErrorCategory.SerializationOfRetrievedDataFailed, "SerializeUserData", pelteriaUser);
			}
			// Written only after serialization succeeded, because a failure has already thrown.
			WriteCurrentFile("Upload", SENT_DATA_FILE, userXmlData.UserXmlData);
			return userXmlData;
		}

		/// <summary>
		/// The acknowledge of the updates received (ACT! id and handheld id of each contact), sent with the
		/// next receive call so that the server does not send them again; an empty list with no data.
		/// </summary>
		public PELTERIAUserXmlData SerializeAcknowledgeUserData(PELTERIADataHolder receivedDataHolder, PELTERIAUser pelteriaUser, string pelteriaServer)
		{
			PELTERIAUserXmlData userXmlData = NewUserXmlData(pelteriaUser, pelteriaServer);
			ArrayList ackContacts = new ArrayList();
			if (receivedDataHolder != null)
			{
				for (int i = 0; i < receivedDataHolder.contacts.Length; i++)
				{
					PELTERIAContact contact = receivedDataHolder.contacts[i];
					PELTERIAAcknowledgeContact ackContact = new PELTERIAAcknowledgeContact();
					ackContact.id = contact.id;
					// A contact without a handheld id keeps the default bbid. A bbid that is not
					// numeric makes Convert throw.
					if (HasBBID(contact))
						ackContact.bbid = Convert.ToInt32(contact.getString("bbid"));
					ackContacts.Add(ackContact);
				}
			}
			PELTERIAAcknowledgeDataHolder ackDataHolder = new PELTERIAAcknowledgeDataHolder();
			ackDataHolder.contacts = (PELTERIAAcknowledgeContact[])ackContacts.ToArray(typeof(PELTERIAAcknowledgeContact));
			userXmlData.UserXmlData = JObject.FromObject(ackDataHolder, m_serializer).ToString(Formatting.Indented);
			WriteCurrentFile("Upload", ACKNOWLEDGE_DATA_FILE, userXmlData.UserXmlData);
			return userXmlData;
		}

		/// <summary>
		/// The handheld's configuration (DTOSyncConfig) as the JSON of the server's config call.
		/// </summary>
		public PELTERIAUserXmlData PrepareConfigDataToSend(DTOSyncConfig dtoSyncConfig)
		{
			log.Debug("PrepareConfigDataToSend");
			PELTERIAUserXmlData userXmlData = new PELTERIAUserXmlData();
			try
			{
				userXmlData.UserXmlData = JObject.FromObject(dtoSyncConfig, m_serializer).ToString(Formatting.Indented);
			}
			catch (Exception ex)
			{
				throw DataError(ex, SyncErrorCategory.PreparingConfigurationDataToSendFailed, "PrepareConfigDataToSend", null);
			}
			WriteCurrentFile("Upload", CONFIG_DATA_FILE, userXmlData.UserXmlData);
			return userXmlData;
		}

		#endregion

		#region Data from the server

		/// <summary>
		/// The server's answer to a receive call: the updates the handheld made. Null if it cannot be read
		/// (the error is recorded).
		/// </summary>
		public PELTERIADataHolder DeserializeUserData(PELTERIAUserXmlData receivedXmlData)
		{
			// With nothing received, no Download file is written and null comes back.
			if (receivedXmlData == null || receivedXmlData.UserXmlData == null)
				return null;
			// Written before parsing, so an answer that cannot be read is kept as well.
			WriteCurrentFile("Download", RECEIVED_DATA_FILE, receivedXmlData.UserXmlData);
			try
			{
				JObject json = JObject.Parse(receivedXmlData.UserXmlData);
				PELTERIADataHolder dataHolder = new PELTERIADataHolder();
				// A flag that is missing or null reads as false.
				dataHolder.flush = (bool?)json["flush"] ?? false;
				dataHolder.flushActivities = (bool?)json["flushActivities"] ?? false;
				dataHolder.securityPurchased = (bool?)json["securityPurchased"] ?? false;
				dataHolder.setForSendAllData = (bool?)json["setForSendAllData"] ?? false;
				dataHolder.setForSendAllActivities = (bool?)json["setForSendAllActivities"] ?? false;
				if (json["accountTypeName"] != null)
					dataHolder.accountTypeName = GlobalUtils.GetAccountTypeName((string)json["accountTypeName"]);
				ArrayList contacts = new ArrayList();
				JArray jContacts = json["contacts"] as JArray;
				// A missing "contacts" array gives a holder with no contacts.
				for (int i = 0; jContacts != null && i < jContacts.Count; i++)
				{
					PELTERIAContact contact = (PELTERIAContact)EntityFromJson(typeof(PELTERIAContact), (JObject)jContacts[i]);
					contact.activities = (PELTERIAActivity[])EntitiesFromJson(typeof(PELTERIAActivity), jContacts[i]["activities"]);
					contact.notesHistory = (PELTERIANoteHistory[])EntitiesFromJson(typeof(PELTERIANoteHistory), jContacts[i]["notesHistory"]);
					contact.secondaryContacts = (PELTERIASecondaryContact[])EntitiesFromJson(typeof(PELTERIASecondaryContact), jContacts[i]["secondaryContacts"]);
					contact.opportunities = (PELTERIAOpportunity[])EntitiesFromJson(typeof(PELTERIAOpportunity), jContacts[i]["opportunities"]);
					// Products are read by position, matching the order EntitiesFromJson keeps for
					// the opportunities.
					JArray jOpportunities = jContacts[i]["opportunities"] as JArray;
					for (int j = 0; j < contact.opportunities.Length; j++)
						contact.opportunities[j].opportunityProducts = (PELTERIAOpportunityProduct[])EntitiesFromJson(typeof(PELTERIAOpportunityProduct), jOpportunities[j]["opportunityProducts"]);
					contacts.Add(contact);
				}
				dataHolder.contacts = (PELTERIAContact[])contacts.ToArray(typeof(PELTERIAContact));
				dataHolder.contactCount = dataHolder.contacts.Length;
				return dataHolder;
			}
			catch (Exception ex)
			{
				// The failure is not thrown: callers get null, just as for no data.
				log.Error("Received data can not be read", ex);
				SyncError syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.SyncingFailed;
				syncError.Severity = SyncErrorSeverity.Error;
				syncError.Category = SyncErrorCategory.DeserializationOfReturnedDataFailed;
				syncError.ErrorMessage = ex.Message;
				syncError.ClassName = "PELTERIADataProcessor";
				syncError.MethodName = "DeserializeUserData";
				syncError.DatabaseName = receivedXmlData.DatabaseName;
				syncError.DBUserName = receivedXmlData.DBUserName;
				return null;
			}
		}

		#endregion

		#region Logs of the data exchanged

		public void MoveSentDataToLog()
		{
			MoveCurrentFileToLog("Upload", SENT_DATA_FILE);
		}

		public void MoveReceivedDataToLog()
		{
			MoveCurrentFileToLog("Download", RECEIVED_DATA_FILE);
		}

		public void MoveAcknowledgeDataToLog()
		{
			MoveCurrentFileToLog("Upload", ACKNOWLEDGE_DATA_FILE);
		}

		/// <summary>
		/// An acknowledge of nothing is not kept.
		/// </summary>
		public void DeleteAcknowledgeDataToLog()
		{
			// Deleted outright rather than moved to Log\.
			string path = Path.Combine(Path.Combine(GlobalUtils.getInstallDir(), "Upload"), ACKNOWLEDGE_DATA_FILE);
			try
			{
				if (File.Exists(path))
					File.Delete(path);
			}
			catch (Exception ex)
			{
				log.Warn("Deleting " + path + " failed: " + ex.Message);
			}
		}

		public void MoveConfigDataToLog()
		{
			MoveCurrentFileToLog("Upload", CONFIG_DATA_FILE);
		}

		private void WriteCurrentFile(string folder, string fileName, string data)
		{
			try
			{
				string dir = Path.Combine(GlobalUtils.getInstallDir(), folder);
				Directory.CreateDirectory(dir);
				// Null data gives an empty file. A write failure is only logged, so the sync goes
				// on.
				File.WriteAllText(Path.Combine(dir, fileName), data == null ? "" : data);
			}
			catch (Exception ex)
			{
				log.Warn("Writing " + fileName + " failed: " + ex.Message);
			}
		}

		private void MoveCurrentFileToLog(string folder, string fileName)
		{
			string path = Path.Combine(Path.Combine(GlobalUtils.getInstallDir(), folder), fileName);
			try
			{
				if (!File.Exists(path))
					return;
				string logDir = Path.Combine(GlobalUtils.getInstallDir(), "Log");
				Directory.CreateDirectory(logDir);
				// A millisecond stamp keeps each move apart. File.Move fails when the target
				// exists, so a file of the same name is deleted first.
				string logName = Path.GetFileNameWithoutExtension(fileName) + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".tmp";
				string logPath = Path.Combine(logDir, logName);
				if (File.Exists(logPath))
					File.Delete(logPath);
				File.Move(path, logPath);
			}
			catch (Exception ex)
			{
				log.Warn("Moving " + path + " to the log failed: " + ex.Message);
			}
		}

		#endregion

		#region JSON of the entities

		private JObject ContactToJson(PELTERIAContact contact)
		{
			JObject json = EntityToJson(contact);
			// A deleted contact is sent without child lists.
			if (contact.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
				return json;
			json["activities"] = EntitiesToJson(contact.activities);
			json["notesHistory"] = EntitiesToJson(contact.notesHistory);
			json["secondaryContacts"] = EntitiesToJson(contact.secondaryContacts);
			JArray opportunities = new JArray();
			for (int i = 0; contact.opportunities != null && i < contact.opportunities.Length; i++)
			{
				JObject opportunity = EntityToJson(contact.opportunities[i]);
				// A deleted opportunity carries no products.
				if (contact.opportunities[i].UpdateType != PELTERIAEntity.UPDATETYPE_Deleted)
					opportunity["opportunityProducts"] = EntitiesToJson(contact.opportunities[i].opportunityProducts);
				opportunities.Add(opportunity);
			}
			json["opportunities"] = opportunities;
			return json;
		}

		private JArray EntitiesToJson(PELTERIAEntity[] entities)
		{
			JArray array = new JArray();
			for (int i = 0; entities != null && i < entities.Length; i++)
				if (entities[i] != null)
					array.Add(EntityToJson(entities[i]));
			return array;
		}

		private JObject EntityToJson(PELTERIAEntity entity)
		{
			JObject json;
			if (entity.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
			{
				json = new JObject();
				// Only the id goes with a deleted entity. Its updateType is added below.
				json[FieldMap.AFN_ID] = entity.id;
			}
			else
			{
				json = JObject.FromObject(entity, m_serializer);
				foreach (DictionaryEntry field in entity.Properties)
				{
					string key = field.Key.ToString();
					// A property always wins over a table field of the same name. Collections are
					// left out, and other values are written with ToString.
					if (field.Value != null && json[key] == null && !(field.Value is ICollection))
						json[key] = field.Value.ToString();
				}
				if (HasBBID(entity))
					json[FieldMap.AFN_BBID] = "N" + entity.getString(FieldMap.AFN_BBID);
				else
					json.Remove(FieldMap.AFN_BBID);
			}
			// Set last, so it replaces any updateType copied from the Properties table.
			json[FieldMap.AFN_UpdateType] = entity.UpdateType;
			return json;
		}

		private Array EntitiesFromJson(Type entityType, JToken token)
		{
			JArray array = token as JArray;
			// A missing or non-array token gives an empty array of the element type, never null.
			// An element that is not an object throws at the cast.
			Array entities = Array.CreateInstance(entityType, array == null ? 0 : array.Count);
			for (int i = 0; i < entities.Length; i++)
				entities.SetValue(EntityFromJson(entityType, (JObject)array[i]), i);
			return entities;
		}

		/// <summary>
		/// An entity from the handheld: its fields in the Properties table (where the gateway reads them) and
		/// in the properties of the same name; updateType N when the handheld does not say.
		/// </summary>
		private PELTERIAEntity EntityFromJson(Type entityType, JObject json)
		{
			Hashtable properties = new Hashtable();
			foreach (JProperty field in json.Properties())
			{
				// Nested lists, objects and nulls never enter the Properties table.
				if (field.Value.Type == JTokenType.Array || field.Value.Type == JTokenType.Object || field.Value.Type == JTokenType.Null)
					continue;
				// Json.NET reads ISO date strings as dates, so DateTime.ToString writes them in
				// the current culture.
				string val = field.Value.Type == JTokenType.Date ? ((DateTime)field.Value).ToString() : field.Value.ToString();
				// This removes the "N" that is put before the bbid on sending: "N12" becomes "12".
				if (field.Name == FieldMap.AFN_BBID && val.StartsWith("N"))
					val = val.Substring(1);
				properties[field.Name] = val;
			}
			if (!properties.ContainsKey(FieldMap.AFN_UpdateType))
				properties[FieldMap.AFN_UpdateType] = PELTERIAEntity.UPDATETYPE_New;
			// Each entity type needs a constructor that takes the Properties Hashtable. Without
			// one, Activator throws MissingMethodException.
			PELTERIAEntity entity = (PELTERIAEntity)Activator.CreateInstance(entityType, new object[] { properties });

			// The clone leaves the source JSON whole, because the caller still reads the child
			// arrays from it. Keys set from the table or by the caller are removed before
			// Populate.
			JObject fields = (JObject)json.DeepClone();
			fields.Remove(FieldMap.AFN_ID);
			fields.Remove(FieldMap.AFN_BBID);
			fields.Remove(FieldMap.AFN_UpdateType);
			foreach (string child in new string[] { "activities", "notesHistory", "secondaryContacts", "opportunities", "opportunityProducts" })
				fields.Remove(child);
			using (JsonReader reader = fields.CreateReader())
				m_serializer.Populate(reader, entity);
			return entity;
		}

		#endregion

		#region Helpers

		private PELTERIAUserXmlData NewUserXmlData(PELTERIAUser pelteriaUser, string url)
		{
			PELTERIAUserXmlData userXmlData = new PELTERIAUserXmlData();
			userXmlData.URL = url;
			userXmlData.UserName = pelteriaUser.PELTERIAUserName;
			userXmlData.UserPassword = pelteriaUser.PELTERIAPassword.getDecryptedText();
			userXmlData.DBUserName = pelteriaUser.DBUserName;
			return userXmlData;
		}

		/// <summary>
		/// The name PELTERIADataSender tells the UI by: SENDALLDATA for a rebuild of the handheld, SYNCNOW for an update.
		/// </summary>
		private static SyncMode GetExecuteSyncMode(SyncMode syncMode)
		{
			// Erasing the handheld is shown as SENDALLDATA too.
			if (syncMode == SyncMode.SendAllData || syncMode == SyncMode.SendAllActivities || syncMode == SyncMode.EraseDataOnHandheld)
				return SyncMode.SENDALLDATA;
			return SyncMode.SYNCNOW;
		}

		private static bool HasBBID(PELTERIAEntity entity)
		{
			string bbid = entity.getString(FieldMap.AFN_BBID);
			// "-1", null and empty all count as no handheld id.
			return bbid != null && bbid != "" && bbid != "-1";
		}

		/// <summary>
		/// Records a failure of the data work and returns the exception that carries it to SyncManager.
		/// </summary>
		private PELTERIAException DataError(Exception ex, SyncErrorCategory category, string methodName, PELTERIAUser pelteriaUser)
		{
			PELTERIAException pelteriaException = ex as PELTERIAException;
			// An error that is already recorded is passed on as it is, neither logged nor recorded
			// again.
			if (pelteriaException != null && pelteriaException.IsAddedToErrorList)
				return pelteriaException;
			log.Error(methodName + " failed", ex);
			SyncError syncError = SyncErrorFactory.CreateSyncError();
			syncError.SyncStatus = SyncingStatus.SyncingFailed;
			syncError.Severity = SyncErrorSeverity.Error;
			syncError.Category = category;
			syncError.ErrorMessage = ex.Message;
			syncError.ClassName = "PELTERIADataProcessor";
			syncError.MethodName = methodName;
			string dbUserName = pelteriaUser == null ? "" : pelteriaUser.DBUserName;
			syncError.DBUserName = dbUserName;
			return new PELTERIAException(ex.Message, dbUserName, "", syncError, true);
		}

		/// <summary>
		/// Leaves out of an entity's JSON its child lists (their owner writes them) and bbid (written from
		/// the Properties table: PELTERIAEntity.ShouldSerializebbid puts "N" before the id it keeps).
		/// </summary>
		private class EntityContractResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				// This holds both for writing and for Populate, so child lists and bbid are never
				// set from JSON properties.
				if (typeof(PELTERIAEntity).IsAssignableFrom(member.DeclaringType) &&
					(typeof(PELTERIAEntity[]).IsAssignableFrom(property.PropertyType) || property.PropertyName == FieldMap.AFN_BBID))
					property.Ignored = true;
				if (member.DeclaringType == typeof(PELTERIADataHolder) && property.PropertyName == FieldMap.AFN_Contacts)
					property.Ignored = true;
				return property;
			}
		}

		#endregion
	}
}
