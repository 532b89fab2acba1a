using System;
using System.Collections;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;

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

		/// <summary>
		/// Version of the ACT! framework the data is read with, sent to the server with the data.
		/// </summary>
		public static string GetActVersion()
		{
			return "ACT! " + typeof(Act.Framework.ActFramework).Assembly.GetName().Version.ToString();
		}

		/// <summary>
		/// The configuration for a user's handheld: the mapped fields of the user (or profile) with their
		/// structure (format, length, drop-down, access) read again from ACT!, and how much the handheld must
		/// rebuild: everything for Send All Data, its activities for Send All Activities, otherwise everything
		/// when the fields, the sync schedule, the scope or the user's rights changed since the configuration
		/// was last sent, else nothing (None: no configuration is sent).
		/// </summary>
		public DTOSyncConfig CreateDTOSyncConfig(DatabaseManager dbManager, SyncMode syncMode, PELTERIAUser pelteriaUser, ISyncFilter filter, HHCDBSettings pelteriaDBSettings, PELTERIAAppSettingsMUP mupSettings)
		{
			DTOSyncConfig dtoSyncConfig = new DTOSyncConfig();
			DateTime lastTimeConfigSync = pelteriaUser.LastTimeConfigSync;
			bool isChanged = m_hhSyncSchedule != null && m_hhSyncSchedule.ETime > lastTimeConfigSync;
			DBGateway dbGateway = dbManager == null ? null : dbManager.DBGateway;

			ArrayList fieldInfoList = new ArrayList();
			if (filter.FieldInfoList != null)
				foreach (PELTERIAFieldInfo userFieldInfo in filter.FieldInfoList)
				{
					PELTERIAFieldInfo fieldInfo = new PELTERIAFieldInfo(userFieldInfo);
					if (dbGateway != null && fieldInfo.isMapped)
					{
						PELTERIAFieldStruct fs = dbGateway.GetContactFieldStruct(fieldInfo.dbName);
						if (fs != null)
							fieldInfo.updateFieldInfo(fieldInfo.dbName, fieldInfo.actName, fieldInfo.SyncDropDown, fs, pelteriaUser.id);
					}
					isChanged |= fieldInfo.ETime > lastTimeConfigSync;
					fieldInfoList.Add(fieldInfo);
				}
			dtoSyncConfig.fieldInfo = (PELTERIAFieldInfo[])fieldInfoList.ToArray(typeof(PELTERIAFieldInfo));

			ArrayList opportunityFieldInfoList = new ArrayList();
			if (filter.SyncOpportunities && filter.OpportunityFieldInfoList != null)
				foreach (PELTERIAOpportunityFieldInfo userFieldInfo in filter.OpportunityFieldInfoList)
				{
					PELTERIAOpportunityFieldInfo fieldInfo = new PELTERIAOpportunityFieldInfo(userFieldInfo);
					if (dbGateway != null && fieldInfo.isMapped)
					{
						PELTERIAFieldStruct fs = dbGateway.GetOpportunityFieldStruct(fieldInfo.dbName);
						if (fs != null)
							fieldInfo.updateFieldInfo(fieldInfo.dbName, fieldInfo.actName, fieldInfo.SyncDropDown, fs, pelteriaUser.id);
					}
					isChanged |= fieldInfo.ETime > lastTimeConfigSync;
					opportunityFieldInfoList.Add(fieldInfo);
				}
			dtoSyncConfig.opportunityFieldInfo = (PELTERIAOpportunityFieldInfo[])opportunityFieldInfoList.ToArray(typeof(PELTERIAOpportunityFieldInfo));

			isChanged |= filter.IsSyncingScopeChanged || filter.IsOneWaySyncChanged || filter.IsAllowExportChanged || filter.IsAllowImportChanged ||
				filter.IsAllowCalendarExportChanged || filter.IsAllowCalendarImportChanged || filter.IsAllowSendAllDataChanged || filter.IsSyncProductsChanged ||
				(mupSettings != null && mupSettings.IsAdminSecurityChanged);

			if (syncMode == SyncMode.SendAllData)
			{
				dtoSyncConfig.updateType = ConfigUpdateType.CompleteRebuildConfig;
				dtoSyncConfig.flush = true;
			}
			else if (syncMode == SyncMode.SendAllActivities)
			{
				dtoSyncConfig.updateType = ConfigUpdateType.CompleteSyncConfigForActivity;
				dtoSyncConfig.flushActivities = true;
			}
			else if (isChanged)
				dtoSyncConfig.updateType = ConfigUpdateType.CompleteSyncConfig;
			return dtoSyncConfig;
		}

		/// <summary>
		/// After the configuration was sent: the user's (or profile's) fields take what was sent.
		/// </summary>
		public void updateFieldInfoList(DTOSyncConfig dtoSyncConfig, ISyncFilter filter)
		{
			if (dtoSyncConfig.fieldInfo == null || filter.FieldInfoList == null)
				return;
			foreach (PELTERIAFieldInfo sent in dtoSyncConfig.fieldInfo)
				foreach (PELTERIAFieldInfo fieldInfo in filter.FieldInfoList)
					if (fieldInfo.bbName == sent.bbName)
						fieldInfo.updateFieldInfo(sent, filter);
		}

		public void updateOpportunityFieldInfoList(DTOSyncConfig dtoSyncConfig, ISyncFilter filter)
		{
			if (dtoSyncConfig.opportunityFieldInfo == null || filter.OpportunityFieldInfoList == null)
				return;
			foreach (PELTERIAOpportunityFieldInfo sent in dtoSyncConfig.opportunityFieldInfo)
				foreach (PELTERIAOpportunityFieldInfo fieldInfo in filter.OpportunityFieldInfoList)
					if (fieldInfo.bbName == sent.bbName)
						fieldInfo.updateFieldInfo(sent, filter);
		}
	}
}
