using System;
using System.Collections;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// The sync configuration of one ACT! database: the handheld sync schedule, when the
	/// configuration was last saved and sent to the handhelds, the field-mapping data sources of
	/// its users and profiles and the configuration sent to a user's handheld.
	/// </summary>
	public abstract class SyncConfig : ICloneable
	{
		/// <summary>
		/// The plugin name starts as an empty string, so it is never null unless a caller sets it
		/// so.
		/// </summary>
		private string m_pluginName = "";
		private DateTime m_lastTimeConfigSync;
		private DateTime m_lastTimeConfigSaved;
		private HHSyncSchedule m_hhSyncSchedule = new HHSyncSchedule();

		public SyncConfig()
		{
		}

		public string pluginName
		{
			get {return m_pluginName;}
			set {m_pluginName = value;}
		}

		public DateTime LastTimeConfigSync
		{
			get {return m_lastTimeConfigSync;}
			set {m_lastTimeConfigSync = value;}
		}

		public DateTime LastTimeConfigSaved
		{
			get {return m_lastTimeConfigSaved;}
			set {m_lastTimeConfigSaved = value;}
		}

		public HHSyncSchedule HHSyncSchedule
		{
			get {return m_hhSyncSchedule;}
			set {m_hhSyncSchedule = value;}
		}

		/// <summary>
		/// Version of this software, sent to the server with the data.
		/// </summary>
		public static string GetPluginVersion()
		{
			return GlobalUtils.GetPELTERIAVersion();
		}

		/// <summary>
		/// The desktop's operating system, sent to the server with the data.
		/// </summary>
		public static string GetOSName()
		{
			return Environment.OSVersion.ToString();
		}

		/// <summary>
		/// Version of the ACT! framework the data is read with, sent to the server with the data.
		/// </summary>
		public static string GetActVersion()
		{
			return typeof(Act.Framework.ActFramework).Assembly.GetName().Version.ToString();
		}

		#region Field mapping

		/// <summary>
		/// The rows of the contact field-mapping grid for a user or profile: every handheld field of the
		/// account type's field map, the ACT! field the filter maps it to (the map's default when the filter
		/// has no mapping yet), the ACT! fields it may be mapped to (custom fields included) and the
		/// ACT! field's structure read from the database.
		/// </summary>
		public DTOFieldInfo[] CreateFieldMappingDataSource(ArrayList customFields, DatabaseManager dbManager, ISyncFilter filter, AccountTypeName accType)
		{
			PELTERIAFieldInfo[] initFieldList = PELTERIAAppSettings.getInitFieldList(true, customFields, accType);
			Hashtable htMapOptions = PELTERIAAppSettings.getMapOptions(true, customFields, accType);
			// Keyed by handheld name; if two filter fields share a name, the last one wins. A null
			// list leaves this table empty, so every row takes the default from the init list.
			Hashtable htFilterFields = new Hashtable();
			if (filter.FieldInfoList != null)
				foreach (PELTERIAFieldInfo fi in filter.FieldInfoList)
					htFilterFields[fi.bbName] = fi;

			ArrayList alDTOFields = new ArrayList();
			// Rows follow the order of the init field list, not the filter's. A filter field whose
			// handheld name is not in the init list gets no row.
			for (int i = 0; i < initFieldList.Length; i++)
			{
				PELTERIAFieldInfo fi = (PELTERIAFieldInfo)htFilterFields[initFieldList[i].bbName];
				if (fi == null)
					fi = initFieldList[i];
				ArrayList options = (ArrayList)htMapOptions[fi.bbName];
				// The options are copied into a new list, so editing a row's options does not
				// change the list held in htMapOptions. A field with no options gets an empty
				// list.
				DTOFieldInfo dtoFI = new DTOFieldInfo(options == null ? new ArrayList() : new ArrayList(options));
				// RecNo counts from 1, so the first row is 1.
				dtoFI.RecNo = i + 1;
				dtoFI.HHName = fi.bbName;
				dtoFI.UserDefinedName = fi.actName;
				dtoFI.SyncDropDown = fi.SyncDropDown;
				PELTERIAFieldStruct fs = null;
				// With a live connection the structure comes from the database. Otherwise it is
				// rebuilt from the values the filter stored.
				if (fi.isMapped)
					fs = dbManager.DBGateway.IsConnectionLive ? dbManager.DBGateway.GetContactFieldStruct(fi.dbName)
						: CreateFieldStruct(fi.dbName, fi.length, fi.format, fi.entryRules, fi.dataType, fi.dropDown, fi.allowEmpty, fi.allowMultiSelect);
				if (fs != null)
				{
					dtoFI.DBName = fi.dbName;
					dtoFI.DisplayName = fs.DisplayName;
					dtoFI.SampleData = fs.SampleData;
					dtoFI.DropDownListName = fs.getFormattedDropDownListName();
					dtoFI.FieldAccess = GetFieldAccess(fs, filter);
					dtoFI.PELTERIADataType = fs.PELTERIADataType;
					dtoFI.AllowEmpty = fs.AllowEmpty;
					dtoFI.AllowMultiSelect = fs.AllowMultiSelect;
					dtoFI.SetFieldStruct(fs);
				}
				else
				{
					//not mapped, or the field is no longer in the database
					dtoFI.DBName = "";
					dtoFI.DisplayName = ResourceUtils.getDoNotMapString();
					// Turned off so an unmapped row never keeps a drop-down sync the filter had
					// set.
					dtoFI.SyncDropDown = false;
				}
				alDTOFields.Add(dtoFI);
			}
			return (DTOFieldInfo[])alDTOFields.ToArray(typeof(DTOFieldInfo));
		}

		/// <summary>
		/// The rows of the opportunity field-mapping grid for a user or profile (see CreateFieldMappingDataSource).
		/// </summary>
		public DTOOpportunityFieldInfo[] CreateOpportunityFieldMappingDataSource(ArrayList customFields, DatabaseManager dbManager, ISyncFilter filter, AccountTypeName accType)
		{
			PELTERIAOpportunityFieldInfo[] initFieldList = PELTERIAAppSettings.getOpportunityInitFieldList(true, customFields, accType);
			Hashtable htMapOptions = PELTERIAAppSettings.getOpportunityMapOptions(true, customFields, accType);
			Hashtable htFilterFields = new Hashtable();
			if (filter.OpportunityFieldInfoList != null)
				foreach (PELTERIAOpportunityFieldInfo fi in filter.OpportunityFieldInfoList)
					htFilterFields[fi.bbName] = fi;

			ArrayList alDTOFields = new ArrayList();
			// Same rules as the contact rows: init-list order, filter mapping first, then the
			// default.
			for (int i = 0; i < initFieldList.Length; i++)
			{
				PELTERIAOpportunityFieldInfo fi = (PELTERIAOpportunityFieldInfo)htFilterFields[initFieldList[i].bbName];
				if (fi == null)
					fi = initFieldList[i];
				ArrayList options = (ArrayList)htMapOptions[fi.bbName];
				DTOOpportunityFieldInfo dtoFI = new DTOOpportunityFieldInfo(options == null ? new ArrayList() : new ArrayList(options));
				dtoFI.RecNo = i + 1;
				dtoFI.HHName = fi.bbName;
				dtoFI.UserDefinedName = fi.actName;
				dtoFI.SyncDropDown = fi.SyncDropDown;
				PELTERIAFieldStruct fs = null;
				if (fi.isMapped)
					fs = dbManager.DBGateway.IsConnectionLive ? dbManager.DBGateway.GetOpportunityFieldStruct(fi.dbName)
						: CreateFieldStruct(fi.dbName, fi.length, fi.format, fi.entryRules, fi.dataType, fi.dropDown, fi.allowEmpty, fi.allowMultiSelect);
				if (fs != null)
				{
					dtoFI.DBName = fi.dbName;
					dtoFI.DisplayName = fs.DisplayName;
					dtoFI.SampleData = fs.SampleData;
					dtoFI.DropDownListName = fs.getFormattedDropDownListName();
					dtoFI.FieldAccess = GetFieldAccess(fs, filter);
					dtoFI.PELTERIADataType = fs.PELTERIADataType;
					dtoFI.AllowEmpty = fs.AllowEmpty;
					dtoFI.AllowMultiSelect = fs.AllowMultiSelect;
					dtoFI.SetFieldStruct(fs);
				}
				else
				{
					dtoFI.DBName = "";
					dtoFI.DisplayName = ResourceUtils.getDoNotMapString();
					dtoFI.SyncDropDown = false;
				}
				alDTOFields.Add(dtoFI);
			}
			return (DTOOpportunityFieldInfo[])alDTOFields.ToArray(typeof(DTOOpportunityFieldInfo));
		}

		/// <summary>
		/// Takes the rows of the contact field-mapping grid back into the filter's field list.
		/// </summary>
		public void setFieldInfoList(DTOFieldInfo[] dtoFieldInfoList, ISyncFilter filter)
		{
			// A null grid leaves the filter's list as it was.
			if (dtoFieldInfoList == null)
				return;
			//a new filter starts from the default fields; the filter may hold the shared default list: work on a copy
			PELTERIAFieldInfo[] fieldInfoList = filter.FieldInfoList;
			if (fieldInfoList == null)
				fieldInfoList = PELTERIAAppSettings.getInitFieldList(false, null, filter.AccountTypeName);
			// A profile, or a user without an ID, gets an empty user ID here.
			filter.FieldInfoList = FieldMapUtil.CreateFieldInfoList(dtoFieldInfoList,
				FieldMapUtil.CloneFieldInfoList(fieldInfoList), GetUserID(filter));
		}

		/// <summary>
		/// Takes the rows of the opportunity field-mapping grid back into the filter's opportunity field list.
		/// </summary>
		public void setOpportunityFieldInfoList(DTOOpportunityFieldInfo[] dtoFieldInfoList, ISyncFilter filter)
		{
			if (dtoFieldInfoList == null)
				return;
			PELTERIAOpportunityFieldInfo[] fieldInfoList = filter.OpportunityFieldInfoList;
			if (fieldInfoList == null)
				fieldInfoList = PELTERIAAppSettings.getOpportunityInitFieldList(false, null, filter.AccountTypeName);
			filter.OpportunityFieldInfoList = FieldMapUtil.CreateOpportunityFieldInfoList(dtoFieldInfoList,
				FieldMapUtil.CloneOpportunityFieldInfoList(fieldInfoList), GetUserID(filter));
		}

		/// <summary>
		/// After the configuration was sent: the filter's fields take what was sent, with its times.
		/// </summary>
		public void updateFieldInfoList(DTOSyncConfig dtoSyncConfig, ISyncFilter filter)
		{
			// If nothing was sent, or the filter has no list, there is nothing to update.
			if (dtoSyncConfig.fieldInfo == null || filter.FieldInfoList == null)
				return;
			Hashtable htSent = new Hashtable();
			foreach (PELTERIAFieldInfo fi in dtoSyncConfig.fieldInfo)
				htSent[fi.bbName] = fi;
			foreach (PELTERIAFieldInfo fi in filter.FieldInfoList)
			{
				PELTERIAFieldInfo sentFI = (PELTERIAFieldInfo)htSent[fi.bbName];
				if (sentFI == null)
					continue;
				// ETime is assigned after updateFieldInfo, so the sent time is what remains
				// whatever updateFieldInfo set.
				fi.updateFieldInfo(sentFI, filter);
				fi.ETime = sentFI.ETime;
			}
		}

		public void updateOpportunityFieldInfoList(DTOSyncConfig dtoSyncConfig, ISyncFilter filter)
		{
			if (dtoSyncConfig.opportunityFieldInfo == null || filter.OpportunityFieldInfoList == null)
				return;
			Hashtable htSent = new Hashtable();
			foreach (PELTERIAOpportunityFieldInfo fi in dtoSyncConfig.opportunityFieldInfo)
				htSent[fi.bbName] = fi;
			foreach (PELTERIAOpportunityFieldInfo fi in filter.OpportunityFieldInfoList)
			{
				PELTERIAOpportunityFieldInfo sentFI = (PELTERIAOpportunityFieldInfo)htSent[fi.bbName];
				if (sentFI == null)
					continue;
				fi.updateFieldInfo(sentFI, filter);
				fi.ETime = sentFI.ETime;
			}
		}

		private static string GetUserID(ISyncFilter filter)
		{
			// Only a user with an ID yields one. Every other filter yields "", which is also the
			// key GetFieldAccess then looks up.
			if (filter is PELTERIAUser && ((PELTERIAUser)filter).id != null)
				return ((PELTERIAUser)filter).id;
			return "";
		}

		/// <summary>
		/// The user's access to the ACT! field (read/write when the database sets none).
		/// </summary>
		private static FieldSecurityAccess GetFieldAccess(PELTERIAFieldStruct fs, ISyncFilter filter)
		{
			FieldSecurityAccess access;
			// With no entry for the ID the field is read/write. For example, a profile looks up ""
			// and gets ReadWrite unless the database set access for "".
			if (fs.FieldAccess.TryGetValue(GetUserID(filter), out access))
				return access;
			return FieldSecurityAccess.ReadWrite;
		}

		/// <summary>
		/// The structure of a mapped field as the filter last had it, when the database can't be asked
		/// (the user could not log on).
		/// </summary>
		private static PELTERIAFieldStruct CreateFieldStruct(string dbName, int length, string format, string entryRules,
			PELTERIADataType dataType, DropDown dropDown, bool allowEmpty, bool allowMultiSelect)
		{
			PELTERIAFieldStruct fs = new PELTERIAFieldStruct();
			fs.DBFieldName = dbName;
			// Offline there is no display name, so the database field name is shown instead.
			fs.DisplayName = dbName;
			fs.Length = length;
			fs.Format = format;
			fs.Entry_Rules = entryRules;
			fs.PELTERIADataType = dataType;
			fs.DropDown = dropDown;
			fs.AllowEmpty = allowEmpty;
			fs.AllowMultiSelect = allowMultiSelect;
			return fs;
		}

		#endregion

		#region Configuration sent to the handheld

		/// <summary>
		/// The configuration to send to a user's handheld: the filter's mapped fields as the ACT! database
		/// has them now, and how much is to be sent: all data (send all data asked, the configuration never
		/// sent, the mapped fields or the syncing scope changed), all activities, or nothing.
		/// </summary>
		public DTOSyncConfig CreateDTOSyncConfig(DatabaseManager dbManager, SyncMode syncMode, PELTERIAUser user, ISyncFilter filter,
			HHCDBSettings dbSettings, PELTERIAAppSettingsMUP mupSettings)
		{
			DTOSyncConfig dtoSyncConfig = new DTOSyncConfig();
			string userID = user.id;
			bool isLive = dbManager.DBGateway.IsConnectionLive;

			dtoSyncConfig.fieldInfo = FieldMapUtil.CloneFieldInfoList(filter.FieldInfoList);
			bool isFieldInfoChanged = false;
			foreach (PELTERIAFieldInfo fi in dtoSyncConfig.fieldInfo)
			{
				// Offline, mapped fields are sent as the filter stored them. The loop does not
				// stop at the first change, because every mapped field must still be refreshed.
				if (isLive && fi.isMapped)
					fi.updateFieldInfo(fi.dbName, fi.actName, fi.SyncDropDown, dbManager.DBGateway.GetContactFieldStruct(fi.dbName), userID);
				// A field edited after the user's last configuration sync forces a rebuild. For
				// example, an ETime of 10:05 against a sync at 10:00 counts as changed.
				if (fi.ETime > user.LastTimeConfigSync)
					isFieldInfoChanged = true;
			}
			dtoSyncConfig.opportunityFieldInfo = FieldMapUtil.CloneOpportunityFieldInfoList(filter.OpportunityFieldInfoList);
			foreach (PELTERIAOpportunityFieldInfo fi in dtoSyncConfig.opportunityFieldInfo)
			{
				if (isLive && fi.isMapped)
					fi.updateFieldInfo(fi.dbName, fi.actName, fi.SyncDropDown, dbManager.DBGateway.GetOpportunityFieldStruct(fi.dbName), userID);
				if (fi.ETime > user.LastTimeConfigSync)
					isFieldInfoChanged = true;
			}
			dtoSyncConfig.actDbFileName = dbSettings.CurrentDatabase;
			dtoSyncConfig.cultureInfoName = dbSettings.CultureInfoName;
			dtoSyncConfig.currencyIso = dbSettings.CurrencyISO;

			// Admin security only counts when MUP settings are given.
			bool isScopeChanged = user.IsSyncingScopeChanged || user.IsOneWaySyncChanged || user.IsAllowExportChanged ||
				user.IsAllowImportChanged || user.IsAllowCalendarExportChanged || user.IsAllowCalendarImportChanged ||
				user.IsAllowSendAllDataChanged || user.IsSyncProductsChanged || (mupSettings != null && mupSettings.IsAdminSecurityChanged);

			// The first true branch wins: complete sync, then rebuild, then activities. If none
			// applies, updateType keeps its default and neither flush flag is set.
			if (syncMode == SyncMode.SendAllData || user.IsSetForSendAllData || isScopeChanged)
			{
				dtoSyncConfig.updateType = ConfigUpdateType.CompleteSyncConfig;
				dtoSyncConfig.flush = true;
			}
			else if (!user.IsConfigSent || isFieldInfoChanged)
			{
				dtoSyncConfig.updateType = ConfigUpdateType.CompleteRebuildConfig;
				dtoSyncConfig.flush = true;
			}
			else if (syncMode == SyncMode.SendAllActivities || user.IsSetForSendAllActivities)
			{
				dtoSyncConfig.updateType = ConfigUpdateType.CompleteSyncConfigForActivity;
				dtoSyncConfig.flushActivities = true;
			}
			return dtoSyncConfig;
		}

		#endregion

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Copy of the configuration with its own schedule.
		/// </summary>
		public virtual SyncConfig Clone()
		{
			// MemberwiseClone shares the schedule reference, so the copy gets its own schedule. A
			// null schedule stays null in the copy.
			SyncConfig newObj = (SyncConfig)this.MemberwiseClone();
			if (m_hhSyncSchedule != null)
			{
				newObj.HHSyncSchedule = new HHSyncSchedule();
				newObj.HHSyncSchedule.weekdayMorn = m_hhSyncSchedule.weekdayMorn;
				newObj.HHSyncSchedule.weekdayEve = m_hhSyncSchedule.weekdayEve;
				newObj.HHSyncSchedule.weekend = m_hhSyncSchedule.weekend;
				newObj.HHSyncSchedule.ETime = m_hhSyncSchedule.ETime;
			}
			return newObj;
		}
	}
}
