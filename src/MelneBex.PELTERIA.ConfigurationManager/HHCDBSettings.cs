using System;
using System.IO;
using System.Collections;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using System.Xml.Serialization;
using System.Threading;


namespace MelneBex.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// Стойности за настройките на PELTERIA mobile програмата
	/// </summary>
	public class HHCDBSettings: MelneBex.PELTERIA.DomainModel.IHHCNode, ICloneable, IDisposable
	{
		/// <summary>
		/// Strings start as "" rather than null. CurrentDatabase tolerates null, but Clone calls
		/// ToCharArray on AdminUserName and DatabaseFileName and throws if either was set to null.
		/// </summary>
		private string m_databaseFileName = "";
		private string m_adminUserName = "";
		private Password m_adminPassword = new MelneBex.PELTERIA.Shared.Password("");
		private string m_currentHost = "";
		private PELTERIAUser[] m_userList;
		private bool m_deleteFromDB = false;
		private SyncConfig m_syncConfig;
		private SyncStatus m_syncStatus;
		private bool m_isSetForSendAllData = false;
		private bool m_isSetForSendAllActivities = false;
		private DateTime m_dtLastTimeSaved;
		private string m_cultureInfoName = "";
		private string m_ISOCurrencySymbol = "";
		/// <summary>
		/// XmlSerializer cannot write a Hashtable, hence the XmlIgnore on the property. Its
		/// contents do not survive a save and load.
		/// </summary>
		private Hashtable htQSalesRealNames = new Hashtable();
		private SyncProfilesList m_syncProfilesList;
		private PELTERIAActivityType[] m_activityTypes;
		private PELTERIAPriority[] m_priorities;
		private PELTERIAProcess[] m_processes;
		private PELTERIAProduct[] m_products;
		private EMailSettings m_emailSettings;
		private bool m_isEnabledForDailyAlerts;
		
		/// <summary>
		/// Настройки на системата.
		/// Конструктор.
		/// </summary>
		public HHCDBSettings()
		{
		}

		/// <summary>
		/// Настройки на системата.
		/// Конструктор.
		/// </summary>
		/// <param name="pelteriaMode">Режим на работа на плъгин-а</param>
		public HHCDBSettings(PELTERIAPluginMode pelteriaMode)
		{
            // Only Mobile mode gets a SyncConfig. In any other mode, and after the parameterless
            // constructor, SyncConfig is null, so GetMinutesBetweenSync throws and Clone skips it.
            if (pelteriaMode == PELTERIAPluginMode.Mobile) m_syncConfig = new SyncConfigMUP();
			// SyncStatus is created here but not in the parameterless constructor.
			// IsSUPSyncScheduled reads it without a null check.
			m_syncStatus = new SyncStatus();
		}

		/// <summary>
		/// Изчиства памета от използвани ресурси - вкл. под-обекти. 
		/// </summary>
		public void Dispose()
		{
			// This only drops references and holds no unmanaged resources. After Dispose, UserList
			// and SyncProfilesList hand out fresh empty instances. SyncStatus, the strings and the
			// flags are kept.
			m_priorities = null;
            m_userList = null;
            m_syncProfilesList = null;
            m_activityTypes = null;
			m_syncConfig = null;
			m_processes = null;
			m_products = null;
			m_emailSettings = null;
			m_isEnabledForDailyAlerts = false;
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}
        
		/// <summary>
		/// Пълно име на файла, в която е базата данни - .hhcd
		/// </summary>
		public string DatabaseFileName
		{
			get {return m_databaseFileName;}
			set {m_databaseFileName = value;}
		}

		/// <summary>
		/// Потребителско име на администратор на конфигурацията
		/// </summary>
		public string AdminUserName
		{
			get {return m_adminUserName;}
			set {m_adminUserName = value;}
		}

		/// <summary>
		/// Парола на администратора
		/// </summary>
		public Password AdminPassword
		{
			get {return m_adminPassword;}
			set {m_adminPassword = value;}
		}

		/// <summary>
		/// Кратко име на текущия файл - без пълния път и разширението
		/// </summary>
		public string CurrentDatabase
		{
			get 
			{
				// Null or empty gives "". For example, "C:\Data\Sales.hhcd" gives "Sales".
				if (m_databaseFileName == null || m_databaseFileName.Length == 0) return "";
					else return Path.GetFileNameWithoutExtension(m_databaseFileName);
			}
		}

		/// <summary>
		/// Съдържа URL-а само (без файлова част)
		/// </summary>
		public string CurrentHost
		{
			get
			{
				// A null host reads back as "", so callers can concatenate without checking.
				if (m_currentHost == null) return "";
					else return m_currentHost;
			}
			set
			{
				m_currentHost = value;
			}
		}

		/// <summary>
		/// Списък от имената, Различни от CRM-та за полета от SalesForce към полетата на плъгин-а
		/// </summary>
		[XmlIgnore]
		public Hashtable QSalesRealFieldNames 
		{
			get
			{
				return htQSalesRealNames;
			}
			set
			{
				htQSalesRealNames = value;
			}		
		}

		/// <summary>
		/// Дали е избрано данните да се свалят (опцията се запаметява).
		/// </summary>
		public bool DeleteFromDB
		{
			get {return m_deleteFromDB;}
			set {m_deleteFromDB = value;}
		}
	
		/// <summary>
		/// Дефинира потребителите на PELTERIA програмата. От кой MPS потребител работи, и на какъв PELTERIA потребител съответства.
		/// </summary>
		public PELTERIAUser[] UserList
		{
			get 
			{ 
				// Created lazily as an empty array so callers can loop without a null check.
				// Setting null makes the next read return a new empty array.
				if (m_userList == null) m_userList = new PELTERIAUser[0];
				return m_userList;
			}
			set {m_userList = value;}
		}

		/// <summary>
		/// Настройките за синхронизиране с различните профили.
		/// </summary>
		public SyncProfilesList SyncProfilesList
		{
			get 
			{
                // Same lazy rule as UserList: this never returns null.
                if (m_syncProfilesList == null) m_syncProfilesList = new SyncProfilesList();
				return m_syncProfilesList;
			}
			set { m_syncProfilesList = value; }
		}
		/// <summary>
		/// Настройките за синхронизиране с конкретния профил. 
		/// </summary>
		[XmlElement(Type=(typeof(SyncConfigMUP)))]
		public SyncConfig SyncConfig
		{
			// The XmlElement Type above tells XmlSerializer to write and read this element as
			// SyncConfigMUP.
			get {return m_syncConfig;}
			set {m_syncConfig = value;}
		}

		/// <summary>
		/// Статус на синхронизирачите процеси.
		/// </summary>
		public SyncStatus SyncStatus
		{
			get {return m_syncStatus;}
			set {m_syncStatus = value;}
		}

		/// <summary>
		/// Дали сме маркирали базата данни за пълна синхронизация
		/// </summary>
		public bool IsSetForSendAllData
		{
			get {return m_isSetForSendAllData;}
			set {m_isSetForSendAllData = value;}
		}

		/// <summary>
		/// Дали сме маркирали всички Activities за изпращане
		/// </summary>
		public bool IsSetForSendAllActivities
		{
			get {return m_isSetForSendAllActivities;}
			set {m_isSetForSendAllActivities = value;}
		}

		/// <summary>
		/// Време на последно запаметяване на конфигурацията
		/// </summary>
		public DateTime LastTimeSaved
		{
			get {return m_dtLastTimeSaved;}
			set {m_dtLastTimeSaved = value;}
		}

		/// <summary>
		/// Връща човешки-разбираемо име на файл за работа
		/// </summary>
		/// <returns>string</returns>
		public override string ToString()
		{
			return DatabaseFileName;
		}

		/// <summary>
		/// The culture information name. For example en-GB.
		/// </summary>
		public string CultureInfoName
		{
			get{return m_cultureInfoName;}
			set{m_cultureInfoName = value;}
		}
		/// <summary>
		/// The ISO currency symbol.
		/// </summary>
		public string CurrencyISO
		{
			get{return m_ISOCurrencySymbol;}
			set{m_ISOCurrencySymbol = value;}
		}

		/// <summary>
		/// Типовете активности.
		/// </summary>
		public  PELTERIAActivityType[] ActivityTypeList
		{
			get {return m_activityTypes;}
			set {m_activityTypes = value;}
		}
		/// <summary>
		/// Приоритетите на активностите.
		/// </summary>
		public PELTERIAPriority[] Priorities
		{
			get {return m_priorities;}
			set {m_priorities = value;}
		}
		/// <summary>
		/// Списъкът с дефинираните процеси.
		/// </summary>
		public PELTERIAProcess[] ProcessList
		{
			get {return m_processes;}
			set {m_processes = value;}
		}
		/// <summary>
		/// Глобален списък с артикули
		/// </summary>
		public PELTERIAProduct[] Products
		{
			get {return m_products;}
			set {m_products = value;}
		}
		/// <summary>
		/// Server email settings
		/// </summary>
		public EMailSettings EmailSettings
		{
			get{return m_emailSettings;}
			set{m_emailSettings = value;}
		}
		/// <summary>
		/// Is this database enabled for sending daily notifications.
		/// </summary>
		public bool IsEnabledForDailyAlerts
		{
			get{return m_isEnabledForDailyAlerts;}
			set{m_isEnabledForDailyAlerts = value;}
		}

		/// <summary>
		/// Typy of the node.
		/// </summary>
		[XmlIgnore()]
		public PELTERIANodeType NodeType
		{
			get{return PELTERIANodeType.PELTERIAFile;}
		}

		/// <summary>
		/// Name of the node.
		/// </summary>
		public string NodeText
		{
			// Keeps the extension, unlike CurrentDatabase: "C:\Data\Sales.hhcd" gives
			// "Sales.hhcd". Path.GetFileName returns null for a null path.
			get{return (Path.GetFileName(this.DatabaseFileName)); }
		}

		/// <summary>
		/// MUP
		/// Проверява дали текущата синхронизация е предвидена в графика.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsSUPSyncScheduled()
		{
			// Local time, compared with LastTimeSyncEnd, which is assumed to be local too.
			DateTime dtNow = DateTime.Now;
			bool bIsScheduled = false;
			int minutesBetweenSync = 0;
			DateTime lastSync;

			lastSync = this.SyncStatus.LastTimeSyncEnd;

			minutesBetweenSync = GetMinutesBetweenSync();

			// If no sync has ended yet, LastTimeSyncEnd is presumably DateTime.MinValue, the span
			// is huge, and the check passes whenever the interval is above 0.
			TimeSpan tsBetweenSyncs = dtNow - lastSync;
			// An interval of 0 or less disables syncing for that period. For example, with a last
			// end at 10:00, now 10:45 and an interval of 30, 45 >= 30 gives true; with an interval
			// of 60 it gives false.
			bIsScheduled =  minutesBetweenSync > 0  &&  tsBetweenSyncs.TotalMinutes >= minutesBetweenSync;

			return bIsScheduled;
		}

		
		private int GetMinutesBetweenSync()
		{
			DateTime dtNow = DateTime.Now;
			// Any period other than the two weekday ones falls through to the weekend interval.
			SyncSchedule sched = GlobalUtils.CheckSyncSchedule(dtNow);
			int minutesBetweenSync = 0;
			if (sched == SyncSchedule.WeekDayMorning)
			{
				minutesBetweenSync= this.SyncConfig.HHSyncSchedule.weekdayMorn;
			}
			else if (sched == SyncSchedule.WeekDayEvening)
			{
				minutesBetweenSync= this.SyncConfig.HHSyncSchedule.weekdayEve;
			}
			else
			{
				minutesBetweenSync= this.SyncConfig.HHSyncSchedule.weekend;
			}
			return minutesBetweenSync;
		}



		/// <summary>
		/// Добавя PELTERIA потребител.
		/// </summary>
		/// <param name="newUser">Новия потребител.</param>
		public void AddPELTERIAUser(PELTERIAUser newUser)
		{
			if(newUser == null)
			{
				throw new ArgumentNullException("Can not add PELTERIAUser to database. User is not initialized!");
			}

			// The array is rebuilt rather than changed in place, so anyone holding the old
			// UserList array keeps the old contents.
			ArrayList safeList = new ArrayList();
			foreach (PELTERIAUser u in UserList)
			{
				safeList.Add(u);
			}
			// Contains compares with Equals, so whether a duplicate is skipped depends on how
			// PELTERIAUser defines equality.
			if (!safeList.Contains(newUser)) safeList.Add(newUser);
			UserList = (PELTERIAUser[]) safeList.ToArray(typeof(PELTERIAUser));
		}
		
		/// <summary>
		/// Премахва PELTERIA потребител.
		/// Възможно е подаване на само един от параметрите - другия да е null.
		/// </summary>
		/// <param name="pelteriaUser">Потребител, който ще се премахне (обект).</param>
		/// <param name="pelteriaUserName">Потребител, който ще се премахне (по име).</param>
		public void RemovePELTERIAUser(PELTERIAUser pelteriaUser, string pelteriaUserName)
		{
			ArrayList safeList = new ArrayList();
			// When pelteriaUser is given, pelteriaUserName is ignored.
			if (pelteriaUser == null) //изтриваме само по име
			{
				foreach (PELTERIAUser u in UserList)
				{
					safeList.Add(u);
				}
				// This loops over UserList, not safeList, so removing from safeList during the
				// loop is allowed. Every user with that name is removed, and the match is
				// case-sensitive.
				foreach (PELTERIAUser u in UserList)
				{
					if (u.PELTERIAUserName.Equals(pelteriaUserName)) safeList.Remove(u);
				}
			}
			else
			{
				foreach (PELTERIAUser u in UserList)
				{
					safeList.Add(u);
				}
				if (safeList.Contains(pelteriaUser)) safeList.Remove(pelteriaUser);
			}
			UserList = (PELTERIAUser[]) safeList.ToArray(typeof(PELTERIAUser));
		}
      
		/// <summary>
		/// Връща името на потребителя на PELTERIA от подадения DB потребител.
		/// </summary>
		/// <param name="user">DB потребител, чието име на PELTERIA ще се върне.</param>
		/// <param name="dbSettings">Параметри за конфигурацията</param>
		/// <returns>Името на PELTERIA потребителя, който работи с този DB потребител. Ако не е намерен - връща "".</returns>
		public string GetPELTERIAUserName(PELTERIAUser user, HHCDBSettings dbSettings)
		{
			// Searches dbSettings, not this instance. The first match wins, the DB user name is
			// compared case-insensitively via ToUpper, and user and dbSettings must not be null.
			for (int i = 0; i < dbSettings.UserList.Length; i++)
			{
				PELTERIAUser current = (PELTERIAUser) dbSettings.UserList[i];
				if (current.DBUserName.ToUpper().Equals(user.DBUserName.ToUpper()))
					return current.PELTERIAUserName;
			}
			return "";	
		}

		/// <summary>
		/// Намира PELTERIAUser обект по зададеното име на потребителя.
		/// </summary>
		/// <param name="pelteriaUserName">Името, което ще се търси.</param>
		/// <returns>Намерения обект.</returns>
		public PELTERIAUser GetUserByPELTERIAName(string pelteriaUserName)
		{
			foreach (PELTERIAUser user in this.UserList)
			{
				// Case-sensitive and first match wins, unlike the DB-name lookup above. Returns
				// null when nothing is found.
				if (user.PELTERIAUserName.Equals(pelteriaUserName)) return user;
			}
			return null;
		}
		/// <summary>
		/// Намира SyncProfiles обект по зададеното id на профила.
		/// </summary>
		/// <param name="profileId">ID.</param>
		/// <returns>Намерения обект.</returns>
		public SyncProfile GetSyncProfileByID(string profileId)
		{
			foreach (SyncProfile sp in this.SyncProfilesList)
			{
				// Exact, case-sensitive id match. Returns null when no profile has this id.
				if (sp.id.Equals(profileId)) return sp;
			}
			return null;
		}
		#region ICloneble members
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Създава копие на текущия обект.
		/// </summary>
		/// <returns>Създаденият обект (deep copy).</returns>
		public virtual HHCDBSettings Clone()
		{
			// MemberwiseClone shares the arrays, the Hashtable, SyncStatus, SyncProfilesList and
			// EmailSettings with the original. Only the lines below give the copy its own objects.
			HHCDBSettings newObj = this.MemberwiseClone() as HHCDBSettings;
			// Rebuilt from the decrypted text so that the copy owns a separate Password instance.
			newObj.AdminPassword = new Password(this.AdminPassword.getDecryptedText());
			newObj.AdminUserName = new string(this.AdminUserName.ToCharArray());
			newObj.DatabaseFileName = new string(this.DatabaseFileName.ToCharArray());
			if (newObj.SyncConfig != null) newObj.SyncConfig = newObj.SyncConfig.Clone();
			return newObj;
		}
		#endregion	
	}

	/// <summary>
	/// Encapsulated values for iPhoneOS config files.
	/// </summary>
	class iPhoneConfig
	{
		private string m_pelteriaFieldMapPath = "";
		private string m_pelteriaOpportunityFieldMapPath = "";

		public iPhoneConfig()
		{
			// Uses the UI culture's name prefix, so "fr-FR" and "fr-CA" both pick the French maps.
			// Any culture not starting with "fr" or "de" gets the default maps.
			System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
			// Default field maps for iPhoneOS.
			if (ci.Name.StartsWith("fr"))
			{
				m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + @"iphonefrenchfieldmap.config";
				m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + @"iphonefrenchoppfieldmap.config";
			}
			else if (ci.Name.StartsWith("de"))
			{
				m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + @"iphonegermanfieldmap.config";
				m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + @"iphonegermanoppfieldmap.config";
			}
			else
			{
				m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + @"iphonefieldmap.config";
				m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + @"iphoneoppfieldmap.config";
			}
		}
		public string PELTERIAFieldMapPath
		{
			get{return m_pelteriaFieldMapPath;}
			set{m_pelteriaFieldMapPath = value;}
		}
		public string PELTERIAOpportunityFieldMapPath
		{
			get{return m_pelteriaOpportunityFieldMapPath;}
			set{m_pelteriaOpportunityFieldMapPath = value;}
		}
	}
}
