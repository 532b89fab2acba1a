using System;
using System.Collections;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// The sync configuration of one ACT! database: the handheld sync schedule and when the
	/// configuration was last saved and sent to the handhelds.
	/// </summary>
	public abstract class SyncConfig : ICloneable
	{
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
		/// Rows of the contact field-mapping grid of a user or profile: its own mapping (the default one of
		/// the account type when it has none), each handheld field with the ACT! fields it may be mapped to
		/// (custom fields too) and, while logged on to the database, the structure of its ACT! field.
		/// </summary>
		public DTOFieldInfo[] CreateFieldMappingDataSource(ArrayList customFields, DatabaseManager dbManager,
			ISyncFilter filter, AccountTypeName accTypeName)
		{
			PELTERIAFieldInfo[] fieldInfoList = PELTERIAAppSettings.getInitFieldList(true, customFields, accTypeName);
			if (filter.FieldInfoList != null)
				fieldInfoList = filter.FieldInfoList;
			Hashtable mapOptions = PELTERIAAppSettings.getMapOptions(true, customFields, accTypeName);
			DTOFieldInfo[] dtoFieldInfoList = new DTOFieldInfo[fieldInfoList.Length];
			for (int i = 0; i < fieldInfoList.Length; i++)
			{
				PELTERIAFieldInfo fi = fieldInfoList[i];
				DTOFieldInfo dtoFI = new DTOFieldInfo(getMappedOptions(mapOptions, fi.bbName));
				dtoFI.RecNo = i;
				dtoFI.HHName = fi.bbName;
				dtoFI.DBName = fi.dbName;
				dtoFI.UserDefinedName = fi.actName;
				dtoFI.DisplayName = GlobalUtils.IsMapped(fi.dbName) ? fi.dbName : ResourceUtils.getDoNotMapString();
				dtoFI.SyncDropDown = fi.SyncDropDown;
				dtoFI.FieldAccess = fi.fieldAccess;
				dtoFI.PELTERIADataType = fi.dataType;
				dtoFI.AllowEmpty = fi.allowEmpty;
				dtoFI.AllowMultiSelect = fi.allowMultiSelect;
				if (GlobalUtils.IsMapped(fi.dbName) && dbManager.DBGateway.IsConnectionLive)
				{
					PELTERIAFieldStruct fs = dbManager.DBGateway.GetContactFieldStruct(fi.dbName);
					dtoFI.SetFieldStruct(fs);
					if (fs != null)
					{
						dtoFI.SampleData = fs.SampleData;
						dtoFI.DropDownListName = fs.getFormattedDropDownListName();
						dtoFI.PELTERIADataType = fs.PELTERIADataType;
					}
				}
				dtoFieldInfoList[i] = dtoFI;
			}
			return dtoFieldInfoList;
		}

		/// <summary>
		/// The opportunity field-mapping grid rows of a user or profile, as CreateFieldMappingDataSource.
		/// </summary>
		public DTOOpportunityFieldInfo[] CreateOpportunityFieldMappingDataSource(ArrayList customFields, DatabaseManager dbManager,
			ISyncFilter filter, AccountTypeName accTypeName)
		{
			PELTERIAOpportunityFieldInfo[] fieldInfoList = PELTERIAAppSettings.getOpportunityInitFieldList(true, customFields, accTypeName);
			if (filter.OpportunityFieldInfoList != null)
				fieldInfoList = filter.OpportunityFieldInfoList;
			Hashtable mapOptions = PELTERIAAppSettings.getOpportunityMapOptions(true, customFields, accTypeName);
			DTOOpportunityFieldInfo[] dtoFieldInfoList = new DTOOpportunityFieldInfo[fieldInfoList.Length];
			for (int i = 0; i < fieldInfoList.Length; i++)
			{
				PELTERIAOpportunityFieldInfo fi = fieldInfoList[i];
				DTOOpportunityFieldInfo dtoFI = new DTOOpportunityFieldInfo(getMappedOptions(mapOptions, fi.bbName));
				dtoFI.RecNo = i;
				dtoFI.HHName = fi.bbName;
				dtoFI.DBName = fi.dbName;
				dtoFI.UserDefinedName = fi.actName;
				dtoFI.DisplayName = GlobalUtils.IsMapped(fi.dbName) ? fi.dbName : ResourceUtils.getDoNotMapString();
				dtoFI.SyncDropDown = fi.SyncDropDown;
				dtoFI.FieldAccess = fi.fieldAccess;
				dtoFI.PELTERIADataType = fi.dataType;
				dtoFI.AllowEmpty = fi.allowEmpty;
				dtoFI.AllowMultiSelect = fi.allowMultiSelect;
				if (GlobalUtils.IsMapped(fi.dbName) && dbManager.DBGateway.IsConnectionLive)
				{
					PELTERIAFieldStruct fs = dbManager.DBGateway.GetOpportunityFieldStruct(fi.dbName);
					dtoFI.SetFieldStruct(fs);
					if (fs != null)
					{
						dtoFI.SampleData = fs.SampleData;
						dtoFI.DropDownListName = fs.getFormattedDropDownListName();
						dtoFI.PELTERIADataType = fs.PELTERIADataType;
					}
				}
				dtoFieldInfoList[i] = dtoFI;
			}
			return dtoFieldInfoList;
		}

		/// <summary>
		/// Makes the grid rows the contact field mapping of the user or profile.
		/// </summary>
		public void setFieldInfoList(DTOFieldInfo[] dtoFieldInfoList, ISyncFilter filter)
		{
			if (dtoFieldInfoList == null)
				return;
			filter.FieldInfoList = FieldMapUtil.CreateFieldInfoList(dtoFieldInfoList,
				FieldMapUtil.CloneFieldInfoList(filter.FieldInfoList), getFilterID(filter));
		}

		/// <summary>
		/// Makes the grid rows the opportunity field mapping of the user or profile.
		/// </summary>
		public void setOpportunityFieldInfoList(DTOOpportunityFieldInfo[] dtoFieldInfoList, ISyncFilter filter)
		{
			if (dtoFieldInfoList == null)
				return;
			filter.OpportunityFieldInfoList = FieldMapUtil.CreateOpportunityFieldInfoList(dtoFieldInfoList,
				FieldMapUtil.CloneOpportunityFieldInfoList(filter.OpportunityFieldInfoList), getFilterID(filter));
		}

		private static ArrayList getMappedOptions(Hashtable mapOptions, string hhName)
		{
			ArrayList options = mapOptions[hhName] as ArrayList;
			if (options == null)
			{
				options = new ArrayList();
				options.Add(ResourceUtils.getDoNotMapString());
			}
			return new ArrayList(options);
		}

		private static string getFilterID(ISyncFilter filter)
		{
			if (filter is DomainObject)
				return ((DomainObject)filter).id;
			if (filter is SyncProfile)
				return ((SyncProfile)filter).id;
			return "";
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Copy of the configuration with its own schedule.
		/// </summary>
		public virtual SyncConfig Clone()
		{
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
