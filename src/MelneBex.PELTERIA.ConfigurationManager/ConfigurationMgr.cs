/*
 * Holds the plugin's settings: per-database entries, app settings, plugin mode, version and last
 * sync time. It writes them as XML with XmlSerializer to settings.pelteria, or to review.pelteria
 * in review mode. The UI and the sync engine each save through their own method, and both first
 * check whether the main file changed on disk since this instance loaded or last saved it. If it
 * did, the save merges with the disk copy so fields owned by the other side survive. Loading falls
 * back to settings.pelteria.bkp, and saving a large enough file keeps a timestamped copy that is
 * restored if the write fails. The DEBUG define keeps this file's Debug.WriteLine calls compiled
 * in whatever the build configuration.
 */
#define DEBUG
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Exceptions;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager.MUP;

namespace MelneBex.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// Event data for ConfigurationSaved: who performed the save and whether it went to the review
	/// file.
	/// </summary>
	public class ConfigurationSavedArgs : EventArgs
	{
		/// <summary>
		/// UI for SaveConfigurationFromUI and SE for SaveConfigurationFromSE.
		/// </summary>
		public ConfigurationSavedBy ConfigSavedBy;			
		public bool IsReviewData; //true if the data changed is from review (in order to differenitate where it needs to be saved)


		public ConfigurationSavedArgs(ConfigurationSavedBy cfgSavedBy, bool reviewData)
		{
			ConfigSavedBy = cfgSavedBy;
			IsReviewData = reviewData;
		}
		
	}

	/// <summary>
	/// Serializable root of the settings file. Its public read/write properties form the XML, while
	/// private fields such as the load timestamp and the static members are not written.
	/// </summary>
	public class ConfigurationMgr: IDisposable
	{
        private HHCDBSettings[] m_dbSettingsList;
        private PELTERIAAppSettings m_appSettings;
        private PELTERIAPluginMode m_pelteriaMode;
		private string m_pluginVersion;
        private DateTime m_lastTimeSynced;
        private static bool m_syncSecondaryContactsEnabled = true;
        /// <summary>
        /// Set when the instance is constructed, which includes deserialization because
        /// XmlSerializer runs the parameterless constructor. It is refreshed after each write to
        /// the main file, and ConflictExist compares the file's write time against it.
        /// </summary>
        private DateTime m_settingsLoadedTime = DateTime.Now;

        /// <summary>
        /// Raised by SaveConfigurationFromUI and SaveConfigurationFromSE once their write succeeds.
        /// Direct calls to SaveConfigurationToXML do not raise it.
        /// </summary>
        public event DelegateConfigurationSaved ConfigurationSaved;

        /// <summary>
        /// Parameterless constructor used by XmlSerializer when reading a file. Mode and version
        /// stay at their defaults until the XML fills them.
        /// </summary>
        public ConfigurationMgr()
        {}
        /// <summary>
        /// Called only from Create, so the mode is set before AppSettings is first read.
        /// </summary>
        private ConfigurationMgr( PELTERIAPluginMode pelteriaMode, string version)
        {
            m_pelteriaMode = pelteriaMode;
            m_pluginVersion		= version;
        }

        public HHCDBSettings[] DBSettingsList
        {
            set { m_dbSettingsList = value; }
            get
            {
                // Replacing null with an empty array lets callers such as
                // updateUIConfigManagerFromSE loop over Length without null checks, including
                // after Dispose.
                if (m_dbSettingsList == null)
                    m_dbSettingsList = new HHCDBSettings[0];

                return m_dbSettingsList;
            }
        }


        /// <summary>
        /// Tells XmlSerializer that this element holds the PELTERIAAppSettingsMUP subtype, so that
        /// derived type is written and read back under AppSettings.
        /// </summary>
        [XmlElement(Type=typeof(PELTERIAAppSettingsMUP))]
        public PELTERIAAppSettings AppSettings
        {
            set { m_appSettings = value; }
            get
            {
                // What gets created depends on PluginMode: MUP gets a new PELTERIAAppSettingsMUP,
                // CP leaves the field null so null is returned, and any other value throws. The
                // scheduling and merge methods cast the result to PELTERIAAppSettingsMUP.
                if (m_appSettings == null)
                {
                    if (PluginMode == PELTERIAPluginMode.MUP)
                    {
                        m_appSettings = new PELTERIAAppSettingsMUP();
                    }
                    else if (PluginMode == PELTERIAPluginMode.CP)
                    {
                    }
                    else
                    {
                        throw new Exception(String.Format("Unsupported plugin type! Parameter pluginMode:{0} !", PluginMode));
                        
                    }
                }

                return m_appSettings;
            }
        }

        private static string m_settingsFileName;
        private static string m_reviewSettingsFileName;
        [XmlIgnore]
        private static string SettingsFileName
        {
            get
            {
                // The path is built on first access and cached in a static field shared by every
                // instance. A null or empty value triggers the rebuild.
                if ((m_settingsFileName == null) || m_settingsFileName.Equals(""))
                    m_settingsFileName = GlobalUtils.getInstallDir() + "settings.pelteria";
               
                
                return m_settingsFileName;
            }
        }

        private static string ReviewSettingsFileName
        {
            get
            {
                if ((m_reviewSettingsFileName == null) || m_reviewSettingsFileName.Equals(""))
                    m_reviewSettingsFileName = GlobalUtils.getInstallDir() + "review.pelteria";
                return m_reviewSettingsFileName;
            }
        }

        /// <summary>
        /// Public access to the main settings path; the property that builds it is private.
        /// </summary>
        public static string GetSettingsFileName()
        {
            return SettingsFileName;
        }

        public PELTERIAPluginMode PluginMode
		{
			set{m_pelteriaMode = value;}
			get{return m_pelteriaMode;}
		}

		public string PluginVersion
		{
			set{m_pluginVersion = value;}
			get{return m_pluginVersion;}
		}

		/// <summary>
		/// Compared with the current time by IsMUPSyncScheduled. The merge copies it from source to
		/// target.
		/// </summary>
		public DateTime LastTimeSynced
		{
			set{m_lastTimeSynced = value;}
			get{return m_lastTimeSynced;}
		}

        /// <summary>
        /// The flag is static, so every instance sees the same value; it starts true.
        /// </summary>
        public static bool IsSyncSecondaryContactsEnabled()
        {
            return ConfigurationMgr.SyncSecondaryContactsEnabled;
        }

        private static bool SyncSecondaryContactsEnabled
        {
            get { return ConfigurationMgr.m_syncSecondaryContactsEnabled; }
            set { ConfigurationMgr.m_syncSecondaryContactsEnabled = value; }
        }

        #region Public Methods that define when Auto Sync of certain attributes need to be performed
 
        /// <summary>
        /// This method defines become true when it comes the time to do the 
        /// Auto Sync.
        /// </summary>
        /// <returns></returns>
        public bool IsMUPSyncScheduled()
        {
            // Now is read once so the elapsed-time test and the day/hour lookup use the same
            // moment.
            DateTime now = DateTime.Now;

            int totalMinutes = GetMinutesBetweenSync();
            PELTERIAAppSettingsMUP appSettingsMUP = (PELTERIAAppSettingsMUP)AppSettings;

            TimeSpan timeDiff = now - LastTimeSynced;

            Debug.WriteLine("Days: " + timeDiff.Days.ToString());
            Debug.WriteLine("Hours: " + timeDiff.Hours.ToString());
            Debug.WriteLine("Minutes: " + timeDiff.Minutes.ToString());
            Debug.WriteLine("Seconds: " + timeDiff.Seconds.ToString());
            Debug.WriteLine("Milliseconds: " + timeDiff.Milliseconds.ToString());

            // Elapsed time is rebuilt from whole Days, Hours and Minutes, dropping seconds. With a
            // 150-minute interval, 2 h 29 m 59 s since the last sync gives 149 and is not yet due.
            // A LastTimeSynced left at its default gives a very large difference and passes.
            long totalDiffHours = timeDiff.Days * 24 + timeDiff.Hours;
            long totalDiffMinutes = totalDiffHours * 60 + timeDiff.Minutes;
            
            // Once the interval has passed, the weekly grid decides. DayOfWeek as an int (Sunday
            // is 0) picks the row and the current hour, 0 to 23, picks the column, so a sync is
            // due only in hours marked true.
            if (totalDiffMinutes >= totalMinutes)
            { 
                int dayIndex = (int)now.DayOfWeek;
                int hour = now.Hour;
                return appSettingsMUP.SyncSchedule.DailySchedule[dayIndex][hour];
            }

            return false;
        }

        /// <summary>
        /// Gets the minutes between sync chronologically.
        /// For example, if Hours is 2 and Minutes are 30, the total number of 
        /// minutes sync should happen is 2 * 60 + 30 = 150
        /// </summary>
        /// <returns></returns>
        public int GetMinutesBetweenSync()
        {
            // The cast assumes AppSettings is the MUP subtype, as in the other scheduling methods.
            PELTERIAAppSettingsMUP appSettingsMUP = (PELTERIAAppSettingsMUP)AppSettings;

            int syncHours = appSettingsMUP.SyncSchedule.Hours;
            int syncMinutes = appSettingsMUP.SyncSchedule.Minutes;

            int totalMinutes = syncHours * 60 + syncMinutes;

            return totalMinutes;
        }

        /// <summary>
        /// This method defines whether it is the time for sending the 
        /// Daily report. The only thing that is considering here is the
        /// Frequency of the report AlertSendFrequency, and when it was the 
        /// last time it was sent (LastTimeAlertSentTimeStamp)
        /// </summary>
        /// <returns></returns>
        public bool IsMUPStatusAlertScheduled()
        {
            PELTERIAAppSettingsMUP appSettingsMUP = (PELTERIAAppSettingsMUP)AppSettings;            
            // With alerts turned off, neither timestamp nor hour is checked.
            if (!appSettingsMUP.StatusAlerts.SendAlerts)
                return false;

            int days = appSettingsMUP.StatusAlerts.SendStatusFrequency;
            int hours = days * 24;

            // SendStatusFrequency counts days. Casting to long before multiplying keeps the
            // product out of int range: 1 day gives 86,400,000 ms, but 30 days gives
            // 2,592,000,000, which exceeds int.MaxValue.
            long totalFrequencyInMilliseconds = (long)hours * 60 * 60 * 1000;

            TimeSpan timeDiff;
            DateTime d = System.DateTime.Now;

            Debug.WriteLine(string.Format("Current time: {0}", d));
            Debug.WriteLine(string.Format("LastTimeStatusAlertSent: {0}", appSettingsMUP.StatusAlerts.LastTimeStatusAlertSent));
            timeDiff = d.Subtract(appSettingsMUP.StatusAlerts.LastTimeStatusAlertSent);

            // As in the sync check, elapsed time is rebuilt from whole Days, Hours, Minutes and
            // Seconds. Sub-second parts are dropped before comparing in milliseconds.
            long totalDiffHours = timeDiff.Days * 24 + timeDiff.Hours;
            long totalDiffMinutes = totalDiffHours * 60 + timeDiff.Minutes;
            long totalDiffSeconds = totalDiffMinutes * 60 + timeDiff.Seconds;

            long totalDiffMilliseconds = totalDiffSeconds * 1000;

            if (totalDiffMilliseconds >= totalFrequencyInMilliseconds)
            {
                Debug.WriteLine("timeDiff>totalFrequencyInMiliseconds -> true ");
                // After the interval, an alert is due in any hour at or after TimeToSendStatus,
                // not only that exact hour. Before that hour it waits, even though the interval
                // has passed. The clock is read again here rather than reusing d.
                if (System.DateTime.Now.Hour >= appSettingsMUP.StatusAlerts.TimeToSendStatus)
                {
                    Debug.WriteLine("Time to send: " + System.DateTime.Now.Hour.ToString());
                    return true;
                }
                else
                {
                    Debug.WriteLine("It's not time to send" + System.DateTime.Now.Hour.ToString());
                    return false;
                }
            }
            else
            {
                Debug.WriteLine("timeDiff<totalFrequencyInMiliseconds -> false ");
                return false;
            }
        }
		
        #endregion

        #region Public methods
        /// <summary>
        /// Dropping both references lets the lazy getters rebuild an empty database list and, in
        /// MUP mode, fresh app settings if the instance is used again.
        /// </summary>
        private void releaseResources()
        {
            m_dbSettingsList = null;
            m_appSettings = null;
        }

        private void OnConfigurationSaved(ConfigurationSavedArgs e)
        {
            // The null test skips raising the event when no handler is attached.
            if (ConfigurationSaved != null)
                ConfigurationSaved(this, e);
        }

        #region Private Methods valid for Mobile Unit Plugin
        private bool ConflictExist()
        {
            // A conflict means the main settings file was written after this instance loaded or
            // last saved it; a missing file never counts. The main file is checked even when the
            // save targets the review file.
            FileInfo fileSettings = new FileInfo(SettingsFileName);
            if (fileSettings.Exists)
            {
                if (fileSettings.LastWriteTime.CompareTo(m_settingsLoadedTime) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        #region Methods to save configuration of the plugin from the plugin unit only(from UI)
        public void SaveConfigurationFromUI(bool isReviewMode)
        {
            //Before writing to the settings.pelteria
            // 1. check if the settings.pelteria was updated since it was read for the last time (m_settingsLoadedTime)
            //2. if it was updated, load the file into a seConfigMgr  
            //3. call updateUIConfigManagerFromSE to update fields that are not saved from the UI (ie: LastTimeUserSynced,UserAccount type)
            System.Diagnostics.Debug.WriteLine("Configuration Manager:Save from UI");
            
            try
            {
                // On a conflict, the disk copy acts as the merge source. It overwrites this
                // instance's counters, sync timestamps and sync status, and, because
                // isSendDailyReportChanged is passed true, each user's last daily alert time. The
                // UI-edited values held here are kept.
                if (ConflictExist())
                {
                    // The disk copy always comes from the main file, whatever isReviewMode is.
                    ConfigurationMgr seConfigMgr = ConfigurationMgr.loadConfigurationFromXML(false);
                    updateUIConfigManagerFromSE(seConfigMgr,this,false,false,false, PELTERIAPlusType.ALLDATA, false, true, false);
                }
                // Writes review.pelteria when isReviewMode is true, otherwise settings.pelteria.
                // The event follows only if this write returns.
                SaveConfigurationToXML(isReviewMode);
                OnConfigurationSaved(new ConfigurationSavedArgs(ConfigurationSavedBy.UI, isReviewMode));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("SaveConfigurationFromUI: " + ex.Message);
                // Any failure in the load, merge or write reaches callers as
                // InvalidConfigurationException carrying only the original message.
                throw new InvalidConfigurationException(ex.Message);
            }
            System.Diagnostics.Debug.WriteLine("/Configuration Manager:Save from UI");
            
        }
        #endregion
        #region  Methods to save configuration of the plugin from the syncengine only (when preforming LiveLink)
        public void SaveConfigurationFromSE(bool isUserAccountTypeChanged, bool isSecurityPurchasedChanged, PELTERIAPlusType pelteriaPlusType, bool isSetForSendAllDataChanged, bool isSendDailyReportChanged, bool isSetForSendAllActivitiesChanged)
        {
            //Before writing to the settings.pelteria
            // 1. check if the settings.pelteria was updated since it was read for the last time (m_settingsLoadedTime)       
            //2. if it was updated, load the file into a seConfigMgr
            //3. call updateUIConfigManagerFromSE to update fields that are not saved from the UI (ie: LastTimeUserSynced,UserAccount type)
              

            System.Diagnostics.Debug.WriteLine("Configuration Manager:Save from SE");
            try
            {
                // The non-short-circuit | evaluates every operand. A merge happens on a file
                // conflict or whenever the engine changed an account-level field, so those values
                // are written onto the freshly loaded disk copy instead of this instance replacing
                // the file.
                if (ConflictExist() | isUserAccountTypeChanged | isSecurityPurchasedChanged | isSetForSendAllDataChanged | isSendDailyReportChanged | isSetForSendAllActivitiesChanged)
                {
                    ConfigurationMgr seConfigMgr = ConfigurationMgr.loadConfigurationFromXML(false);
                    
                    // The roles are reversed from the UI save: this instance is the source and the
                    // disk copy the target. The engine's counters, timestamps and flagged fields
                    // land on the latest UI settings, and updateUserRequestFromUI true also
                    // carries IsSetForSendAllData. The disk copy is then saved; this instance is
                    // left unchanged.
                    updateUIConfigManagerFromSE(this, seConfigMgr, true, isUserAccountTypeChanged, isSecurityPurchasedChanged, pelteriaPlusType, isSetForSendAllDataChanged, isSendDailyReportChanged, isSetForSendAllActivitiesChanged);
                    seConfigMgr.SaveConfigurationToXML(false);
                }
                else
                    SaveConfigurationToXML(false);
                // The engine always reports a main-file save, so IsReviewData is false.
                OnConfigurationSaved(new ConfigurationSavedArgs(ConfigurationSavedBy.SE, false));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("SaveConfigurationFromSE: " + ex.Message);
                throw ex;
            }
            System.Diagnostics.Debug.WriteLine("/Configuration Manager:Save from SE");
        }
        #endregion
        /// <summary>
        /// Copies the engine-owned values from seConfigMgr onto uiConfigMgr in place. Database
        /// entries are paired by DatabaseFileName and users by PELTERIAUser.Equals. Entries without
        /// a partner are left as they are, and an entry matching several partners is updated once
        /// per match. Counters, sync times and sync status are always copied; each flag parameter
        /// adds a further group of account fields.
        /// </summary>
        private void updateUIConfigManagerFromSE(ConfigurationMgr seConfigMgr, ConfigurationMgr uiConfigMgr, bool updateUserRequestFromUI, bool isUserAccountTypeChanged, bool isSecurityPurchasedChanged, PELTERIAPlusType pelteriaPlusType, bool isSendAllDataChanged, bool isSendDailyReportChanged, bool isSetForSendAllActivitiesChanged)
        {
            PELTERIAAppSettingsMUP seAppSettingsMUP = (PELTERIAAppSettingsMUP)seConfigMgr.AppSettings;
                
            for (int i = 0; i < seConfigMgr.DBSettingsList.Length; i++)
            {
                HHCDBSettings seDBSettings = seConfigMgr.DBSettingsList[i];
                SyncConfig seSyncConfigMgr = seDBSettings.SyncConfig;
                SyncStatus seSyncStatusMgr = seDBSettings.SyncStatus;
                    
                for (int j = 0; j < uiConfigMgr.DBSettingsList.Length; j++) 
                {
                    HHCDBSettings uiDBSettings = uiConfigMgr.DBSettingsList[j];
                    if (uiDBSettings.DatabaseFileName.Equals(seDBSettings.DatabaseFileName))
                    {
                        //transfer attributes that are not updated on the ui config mgr
                        uiDBSettings.SyncConfig.LastTimeConfigSync = seSyncConfigMgr.LastTimeConfigSync;
                        // The whole SyncStatus is replaced, whereas only LastTimeConfigSync is
                        // taken from SyncConfig, so the target's other sync settings remain.
                        uiDBSettings.SyncStatus = seSyncStatusMgr;

                        for (int h = 0; h < uiDBSettings.UserList.Length; h++)
                        {
                            PELTERIAUser uiUserAccount = (PELTERIAUser)uiDBSettings.UserList[h];
                            // Each target user is compared against every source user, so the work
                            // grows with the product of the two list lengths.
                            for (int k = 0; k < seDBSettings.UserList.Length; k++)
                            {
                                PELTERIAUser seUserAccount = (PELTERIAUser)seDBSettings.UserList[k];
                                if (uiUserAccount.Equals(seUserAccount))
                                {
                                    //transfer attributes that are not updated on the ui config mgr
                                        
                                    //- Counters for Notes, Appointments and Contacts
                                        
                                    uiUserAccount.LastTimeSync = seUserAccount.LastTimeSync;
                                    uiUserAccount.LastTimeDataReceived = seUserAccount.LastTimeDataReceived;
                                        
                                    //Update this attribute only when syncing is from the syncengine and the user changed 
                                    //via UI
                                    if (updateUserRequestFromUI)
                                        uiUserAccount.IsSetForSendAllData = seUserAccount.IsSetForSendAllData;
                                        
                                    // Send and receive counters are copied from the source in
                                    // every case, whatever the flags say.
                                    uiUserAccount.ContactsSent = seUserAccount.ContactsSent;
                                    uiUserAccount.ContactsReceived = seUserAccount.ContactsReceived;
                                    uiUserAccount.ActivitiesSent = seUserAccount.ActivitiesSent;
                                    uiUserAccount.ActivitiesReceived = seUserAccount.ActivitiesReceived;
                                    uiUserAccount.NHSent = seUserAccount.NHSent;
                                    uiUserAccount.NHReceived = seUserAccount.NHReceived;
                                    uiUserAccount.LastTimeConfigSync = seUserAccount.LastTimeConfigSync;
                                    uiUserAccount.IsConfigSent = seUserAccount.IsConfigSent;
                                    uiUserAccount.IsSyncingScopeChanged = seUserAccount.IsSyncingScopeChanged;

                                    // An account type change brings the whole group from the
                                    // source: permissions, sync scopes, change markers, sync
                                    // limits and plus type.
                                    if (isUserAccountTypeChanged)
                                    {

                                        uiUserAccount.AccountTypeName = seUserAccount.AccountTypeName;
                                        uiUserAccount.UseProfile = seUserAccount.UseProfile;
                                        uiUserAccount.OneWaySync = seUserAccount.OneWaySync;
                                        uiUserAccount.AllowExport = seUserAccount.AllowExport;
                                        uiUserAccount.AllowImport = seUserAccount.AllowImport;
                                        uiUserAccount.AllowCalendarExport = seUserAccount.AllowCalendarExport;
                                        uiUserAccount.AllowCalendarImport = seUserAccount.AllowCalendarImport;
                                        uiUserAccount.SyncActivities = seUserAccount.SyncActivities;
                                        uiUserAccount.SyncSecondaryContacts = seUserAccount.SyncSecondaryContacts;
                                        uiUserAccount.IsSyncingScopeChanged = seUserAccount.IsSyncingScopeChanged;

                                        uiUserAccount.IsOneWaySyncChanged = seUserAccount.IsOneWaySyncChanged;
                                        uiUserAccount.IsAllowExportChanged = seUserAccount.IsAllowExportChanged;
                                        uiUserAccount.IsAllowImportChanged = seUserAccount.IsAllowImportChanged;
                                        uiUserAccount.IsAllowCalendarExportChanged = seUserAccount.IsAllowCalendarExportChanged;
                                        uiUserAccount.IsAllowCalendarImportChanged = seUserAccount.IsAllowCalendarImportChanged;
                                        uiUserAccount.IsAllowSendAllDataChanged = seUserAccount.IsAllowSendAllDataChanged;
                                        uiUserAccount.IsSyncProductsChanged = seUserAccount.IsSyncProductsChanged;
                                        uiUserAccount.IsConfigSent = seUserAccount.IsConfigSent;
                                        uiUserAccount.NumberNToSync = seUserAccount.NumberNToSync;
                                        uiUserAccount.NumberHToSync = seUserAccount.NumberHToSync;
                                        uiUserAccount.PELTERIAPlusType = seUserAccount.PELTERIAPlusType;
                                        //Sync Opportunities, Sync Products
                                        //This values will be only updated at the syncengine level if the account type was changed from there (via LiveSync)
                                        uiUserAccount.SyncOpportunities = seUserAccount.SyncOpportunities; 
                                        uiUserAccount.SyncProducts = seUserAccount.SyncProducts;

                                    }
                                    
                                    if (isSecurityPurchasedChanged)
                                    {
                                        uiUserAccount.SecurityPurchased = seUserAccount.SecurityPurchased;
                                    }
                                    
                                    // IsSetForSendAllData may already have been copied above when
                                    // updateUserRequestFromUI is true; this flag copies it in any
                                    // case.
                                    if (isSendAllDataChanged)
                                    {
                                        uiUserAccount.IsSetForSendAllData = seUserAccount.IsSetForSendAllData;
                                    }

                                    if (isSetForSendAllActivitiesChanged)
                                    {
                                        uiUserAccount.IsSetForSendAllActivities = seUserAccount.IsSetForSendAllActivities;
                                    }

                                    // The daily alert timestamp moves only when this flag is true,
                                    // which the UI save always passes.
                                    if (isSendDailyReportChanged)
                                    {
                                        uiUserAccount.DailyAlerts.LastTimeDailyAlertSent = seUserAccount.DailyAlerts.LastTimeDailyAlertSent;
                                    }
                                }
                                
                            }
                        }
                    }
                }
            }
            // These two timestamps are copied even when no database entry matched.
            uiConfigMgr.LastTimeSynced = seConfigMgr.LastTimeSynced;
            PELTERIAAppSettingsMUP uiAppSettingsMUP = (PELTERIAAppSettingsMUP)uiConfigMgr.AppSettings;
            uiAppSettingsMUP.StatusAlerts.LastTimeStatusAlertSent = seAppSettingsMUP.StatusAlerts.LastTimeStatusAlertSent;
        }
								
        /// <summary>
        /// Picks review.pelteria or settings.pelteria and hands the path to the string overload.
        /// </summary>
        private bool SaveConfigurationToXML(bool isReviewMode)
		{
			String fileName = "";

			if(isReviewMode)
				fileName=ReviewSettingsFileName;
			else
				fileName=SettingsFileName;

			return SaveConfigurationToXML(fileName);			
		}

		/// <summary>
		/// Writes this instance as XML to the given path. A file above 8600 bytes is first copied
		/// aside. After a successful write the copy is deleted; after a failure it is copied back
		/// and the exception is rethrown, so the method returns true or throws and never returns
		/// false.
		/// </summary>
		public bool SaveConfigurationToXML(string fullFileName)
		{			
			bool bStatus = true;
			XmlSerializer mySerializer = null;
			DirectoryInfo dir;
			FileInfo file;

            string tempSettingsFileName="";
            
			try
			{
				// Length is read only after File.Exists succeeds, because FileInfo.Length throws
				// for a missing file.
				file = new FileInfo(fullFileName);
				dir = file.Directory;
 				// Creates the folder on first save so the writer can open the file.
 				if(!dir.Exists)
					dir.Create();

                //more than the size of an empty config file
                if(File.Exists(fullFileName) && file.Length > 8600)
                {
                    // The copy's name is the base file name plus a clock-based stamp. It has no
                    // directory part, so it resolves against the process's current directory.
                    string filter = Path.GetFileNameWithoutExtension(fullFileName)+"-"+DateTime.Now.ToString("ddMMyy_HHmmss") + "." + file.Extension;
                    // An empty name comes back if the copy failed, leaving nothing to restore or
                    // delete later.
                    tempSettingsFileName = CopySettingsFile(fullFileName, filter);
                }
					

				GlobalUtils.WriteToApplicationLog("SaveConfigurationToXML", EventLogEntryType.Information);            

				// Covers the public read/write members of ConfigurationMgr, with AppSettings
				// written as the MUP subtype.
				mySerializer = new XmlSerializer(typeof (ConfigurationMgr));
				GlobalUtils.WriteToApplicationLog("SaveConfigurationToXML-serializer", EventLogEntryType.Information);            

		        // createStreamWriter retries failed opens, and the using block closes the file
		        // before the success log.
		        using (StreamWriter myWriter = createStreamWriter(fullFileName))
		        {
 		            mySerializer.Serialize(myWriter, this);
		        }
				GlobalUtils.WriteToApplicationLog("SaveConfigurationToXML-serialized", EventLogEntryType.Information);            
			}
			catch (Exception ex)
			{
                // Marking failure here lets the finally block restore the copy instead of deleting
                // it before the rethrow leaves the method.
                bStatus = false;
                System.Diagnostics.Debug.WriteLine("Saving configuration file failed. Exception is:" + ex.Message);
                GlobalUtils.WriteToApplicationLog("Saving configuration file failed. Exception is:"+ex.Message + ex.StackTrace, EventLogEntryType.Error);            
                GlobalUtils.WriteToApplicationLog("Saving configuration file failed. MySerializer is:" + mySerializer, EventLogEntryType.Error);
                
                throw ex;
			}
			
			finally
			{
				// Cleanup always runs: on success the temporary copy is deleted, on failure it is
				// copied back over fullFileName. When no copy was made, the empty name makes both
				// steps do nothing.
				if(mySerializer != null)
					mySerializer = null;
				
                // if the file was saved ok, erase the temporal copy of the previous configuration file
                if (bStatus)
                    RemoveSettingsFileCopy(tempSettingsFileName);
                else
                {
                    // if the file was corrupted, restore copy
                    CopySettingsFile(tempSettingsFileName, fullFileName);
                }

                // Refreshing the load time after writing the main file stops this instance's own
                // write from counting as a conflict. It runs even when the write failed.
                if (fullFileName.Equals(SettingsFileName))   // a copy elsewhere (the engine's settings.pelteria.tmp) is not the settings read back
                    m_settingsLoadedTime = DateTime.Now;
            }
			return bStatus;			
		}

        /// <summary>
        /// Copies startFileName over destFileName and returns destFileName. It returns an empty
        /// string when the source is missing, including an empty source name, or when the copy
        /// throws; only the throw case logs a warning.
        /// </summary>
        private String CopySettingsFile(string startFileName, string destFileName)
        {
            try
            {
                if (!File.Exists(startFileName))
                    return "";

                FileInfo oldFile = new FileInfo(startFileName);

                oldFile.CopyTo(destFileName, true);
                return destFileName;
            }
            catch (Exception ex)
            {
                GlobalUtils.WriteToApplicationLog(
                    string.Format("Failed to create copy {0} from file {1}. Description of the error is:{2}",
                    startFileName, destFileName, ex.Message), EventLogEntryType.Warning);
                return "";
            }
        }

        /// <summary>
        /// A missing file or empty name is skipped, and a delete error is only logged, so cleanup
        /// never fails the save.
        /// </summary>
        private void RemoveSettingsFileCopy(string fullFileName)
        {
            try
            {
                if (File.Exists(fullFileName))
                    File.Delete(fullFileName);
            }
            catch (Exception ex)
            {
                GlobalUtils.WriteToApplicationLog(
                    string.Format("Failed to remove temporary copy {0}. Description of the error is:{1}",
                    fullFileName, ex.Message), EventLogEntryType.Warning);            
            }
        }

        #endregion
        #region Public Static Methods
        /// <summary>
        /// Opens fullFileName for overwriting as UTF-8, retrying on any exception. Each of the
        /// first 17 failures waits 500 ms and the 18th is rethrown, so it gives up after 18
        /// attempts and about 8.5 seconds of waiting.
        /// </summary>
        private StreamWriter createStreamWriter(string fullFileName)
        {
            StreamWriter myWriter=null;
            bool success = false;
            int iteration = 0;
            while (!success)
            {
                try
                {
                    
                    myWriter = new StreamWriter(fullFileName, false, Encoding.UTF8);
                    success = true;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine("ConfigurationManager - CreateStreamWriter error: " + e.Message);
                    iteration++;
                    if (iteration > 17)
                        throw e;
                    System.Threading.Thread.Sleep(500);
                }
            }
            return myWriter;
        }
        /// <summary>
        /// Creates a configuration manager for the given plugin mode and version.
        /// </summary>
        /// <param name="pelteriaMode">Plugin mode</param>
        /// <param name="pluginVersion">Current software version</param>
        public static ConfigurationMgr Create(PELTERIAPluginMode pelteriaMode, string pluginVersion)
        {
            ConfigurationMgr mgrTmp = null;
			
            mgrTmp = new ConfigurationMgr( pelteriaMode , pluginVersion);			
            
            return mgrTmp;
        }

          
        /// <summary>
        /// False reads settings.pelteria, true reads review.pelteria.
        /// </summary>
        public static ConfigurationMgr loadConfigurationFromXML(bool isReviewMode)
        {
            String fileName = "";
            
            if(!isReviewMode)
                fileName=SettingsFileName;
            else
                fileName=ReviewSettingsFileName;

            return loadConfigurationFromXML(fileName);
        }		

		/// <summary>
		/// Reads a ConfigurationMgr from fullFileName, falling back to settings.pelteria.bkp, and
		/// throws rather than returning null. The 8600-byte size splits two cases: a larger file
		/// that reads successfully is copied over the backup, while a smaller one is read without
		/// touching the backup. A missing file is replaced by the backup when one exists.
		/// </summary>
		public static ConfigurationMgr loadConfigurationFromXML(string fullFileName)
		{
            ConfigurationMgr ConfigurationMngr = null;
            XmlSerializer mySerializer = null;
            FileInfo settingsFile = new FileInfo(fullFileName);
            
            // The backup path is fixed in the install folder, whatever file is being loaded.
            string backupCopy = GlobalUtils.getInstallDir() + "settings.pelteria.bkp";
            try
			{
                // Length is read only after the existence test, since FileInfo.Length throws for a
                // missing file.
                if (System.IO.File.Exists(fullFileName) && settingsFile.Length > 8600)
                {
                    mySerializer = new XmlSerializer(typeof(ConfigurationMgr));

                    using (StreamReader myReader = new StreamReader(fullFileName, Encoding.UTF8))
                    {
                        ConfigurationMngr = (ConfigurationMgr)mySerializer.Deserialize(myReader);
                    }

                    // make a copy of the configuration file as the main backup, only when it is being loaded
                    // by the application, not when it is loading a profile, because the copy is supposed to be a backup
                    // of a good configuration.
                    if (!fullFileName.Equals(backupCopy))
                    {
                        // Skipped when the backup itself is loaded, so a file is never copied onto
                        // itself.
                        System.IO.File.Copy(fullFileName, backupCopy, true);
                    }
                }
                else if (System.IO.File.Exists(fullFileName) && settingsFile.Length <= 8600)
                {
                    // open config file for standard sync engine settings, first
                    mySerializer = new XmlSerializer(typeof(ConfigurationMgr));

                    using (StreamReader myReader = new StreamReader(fullFileName, Encoding.UTF8))
                    {
                        ConfigurationMngr = (ConfigurationMgr)mySerializer.Deserialize(myReader);
                    }
                }
                else
                {
                    try
                    {
                        if (File.Exists(backupCopy))
                        {
                            // The backup is read through this same method with fullFileName equal
                            // to backupCopy. That nested call cannot recurse again, because its
                            // catch never retries the backup for itself.
                            ConfigurationMngr = loadConfigurationFromXML(backupCopy);
                            GlobalUtils.WriteToApplicationLog("Loading - Configuration file doesn't exist - file is restored from backup copy. ", EventLogEntryType.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        // error loading backup configuration file
                        String errMessage = GlobalUtils.GetInnerExceptions(ex);
                        // This exception is caught by the outer catch below, which tries the
                        // backup once more before giving up.
                        throw new ConfigurationLoadingFailedException(errMessage);
                    }
                  
                }
			}
			catch (Exception ex)
			{
                // file is corrupted, load backup copy
                try
                {
                    // Any failure above leads here, including a failed backup copy after a good
                    // read, in which case the backup's contents replace what was read. The backup
                    // is tried unless it is the file that just failed. A failure of that attempt
                    // surfaces as ConfigurationLoadingFailedException.
                    if (System.IO.File.Exists(backupCopy) && !fullFileName.Equals(backupCopy))
                    {
                        ConfigurationMngr = loadConfigurationFromXML(backupCopy);

                        GlobalUtils.WriteToApplicationLog(
                            "Loading Configuration file failed - file is corrupted and restored from backup copy. Exception is:" +
							ex.Message, EventLogEntryType.Warning);
                    }
                    else
                        throw new ConfigurationLoadingFailedException(GlobalUtils.GetInnerExceptions(ex));
                }
                catch (Exception ex2)
                {
                    // error loading backup configuration file
                    String errMessage = GlobalUtils.GetInnerExceptions(ex2);
                    throw new ConfigurationLoadingFailedException(errMessage);
                }
			}
			finally
			{
				if(mySerializer != null)
					mySerializer = null;
			}
			// A null result, for example when neither the file nor the backup exists, throws here.
			// This lies outside the try, so no fallback applies.
			if(ConfigurationMngr==null)
				throw new ConfigurationFileNotFoundException("Configuration file does not exist.");

			return ConfigurationMngr;
		}		

		/// <summary>
		/// Returns the saved configuration when settings.pelteria exists. Otherwise it builds an
		/// unsaved one from the registry's Version and PELTERIAMode values.
		/// </summary>
		public static ConfigurationMgr GetConfiguration()
		{
			ConfigurationMgr configurationMngr = null;

			if(System.IO.File.Exists(SettingsFileName))
			{
				configurationMngr = loadConfigurationFromXML(SettingsFileName);
			}
			else
			{
				string version = (string)GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "Version");					
				// Read plugin mode from registry
				Object regValue = GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "PELTERIAMode");
				// Convert.ToInt16 returns 0 for null, so a null registry value selects MUP; any
				// non-zero number selects CP.
				int iPluginMode = Convert.ToInt16(regValue);
				PELTERIAPluginMode pluginMode = PELTERIAPluginMode.MUP;

				if(iPluginMode == 0)
				{
					pluginMode = PELTERIAPluginMode.MUP;
				}
				else
				{
					pluginMode = PELTERIAPluginMode.CP;
				}
				configurationMngr = ConfigurationMgr.Create(pluginMode,version);
			}
			return configurationMngr;
		}

		/// <summary>
		///  Load profile from a file and initialize Config Mgr with these settings.
		/// </summary>
		/// <param name="fullFileName"></param>
		/// <returns></returns>
		public static ConfigurationMgr loadProfile(string fullFileName)
		{
			Debug.WriteLine("ConfigurationManager:loadProfile");
			string version = (string)GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "Version");

			// A profile always gets MUP mode, whatever the registry holds; only the version comes
			// from the registry.
			PELTERIAPluginMode pluginMode = PELTERIAPluginMode.MUP;
			
		
			ConfigurationMgr newConfiguration = ConfigurationMgr.Create(pluginMode,version);
			ProfileLoader myProfileLoader= new ProfileLoader();
			// ProfileLoader fills the new instance in place from the file, and nothing is saved
			// here.
			myProfileLoader.loadProfile(newConfiguration, fullFileName);
			return newConfiguration;
		}
		#endregion

		#region Implementation of IDisposable to release resources.
		/// <summary>
		/// Only in-memory references are released. Every read and write in this class closes its
		/// stream when done, so no file stays open between calls.
		/// </summary>
		public void Dispose()
		{
            releaseResources();
			System.GC.SuppressFinalize(this);
		}

		#endregion

        #endregion
    }
}
