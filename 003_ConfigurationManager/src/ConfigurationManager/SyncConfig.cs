using System;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;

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
	}
}
