/*
 * Holds what the database wizard collects and converts it into an HHCDBSettings for multiple-user
 * mode. String fields start empty, and the password starts as a Password built from an empty
 * string. Array and e-mail fields start null, so they stay null unless the caller fills them.
 * CreateDBSettings copies the scalar values and wraps the three schedule intervals in a new
 * SyncConfigMUP. Array and object fields are passed by reference, so the wizard data and the
 * resulting settings share the same instances.
 */
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.Controllers
{
	public class DTODBWizardData
	{
        public string DatabaseFileName = "";
        public string CurrentHost = "";
        public string AdminUserName = "";
        public Password AdminPassword = new Password("");
        public bool DeleteFromDB = false;
        /// <summary>
        /// The three schedule fields are in minutes. The defaults give a sync every 15 minutes on
        /// weekday mornings, every 60 minutes on weekday evenings and every 360 minutes, which is
        /// six hours, at weekends.
        /// </summary>
        public int WeekdayMorn = 15;  //  minutes
        public int WeekdayEve = 60;   //  minutes
        public int Weekend = 360;     //  minutes
        public DTOFieldInfo [] DTOFieldInfoList = null;
        public DTOOpportunityFieldInfo[] DTOOpportunityFieldInfoList = null;
        public string CultureInfoName = "";
        public string CurrencyISO = "";
        public PELTERIAActivityType[] ActivityTypeList = null;
        public PELTERIAPriority[] Priorities = null;
        public PELTERIAProcess[] ProcessList = null;
        public PELTERIAProduct[] Products = null;
        public EMailSettings EmailSettings = null;

		public DTODBWizardData()
		{
		}
        /// <summary>
        /// The isoCurrencySymbol argument is stored in CurrencyISO, and dtoOppFI is stored in
        /// DTOOpportunityFieldInfoList.
        /// </summary>
        public DTODBWizardData(string databaseFileName, string adminUserName, Password adminPassword,
                                int weekdayMorn, int weekdayEve, int weekend, bool deleteFromDB, DTOFieldInfo [] dtoFieldInfoList,
                                PELTERIAActivityType [] activityTypeList, PELTERIAPriority[] priorities, string currentHost, string cultureInfoName,
                                string isoCurrencySymbol, PELTERIAProcess [] processes, PELTERIAProduct[] products, DTOOpportunityFieldInfo[] dtoOppFI, EMailSettings emailSettings)
        {
            DatabaseFileName     = databaseFileName;
            AdminUserName        = adminUserName;
            AdminPassword        = adminPassword;
            WeekdayMorn          = weekdayMorn;  
            WeekdayEve           = weekdayEve;
            Weekend		         = weekend;
            DeleteFromDB         = deleteFromDB;
            DTOFieldInfoList     = dtoFieldInfoList;
            CurrentHost          = currentHost;
            CultureInfoName      = cultureInfoName;
            CurrencyISO          = isoCurrencySymbol;
            ActivityTypeList     = activityTypeList;
            Priorities           = priorities;
            ProcessList          = processes;
            Products             = products;
            DTOOpportunityFieldInfoList = dtoOppFI;
            EmailSettings = emailSettings;
        }
        /// <summary>
        /// Always builds settings in PELTERIAPluginMode.MULTIPLE_USER_MODE, whatever the wizard
        /// data holds. Each call returns a new settings object.
        /// </summary>
        public HHCDBSettings CreateDBSettings()
        {
            HHCDBSettings dbSettings = new HHCDBSettings(PELTERIAPluginMode.MULTIPLE_USER_MODE);
            dbSettings.DatabaseFileName     = DatabaseFileName;
            dbSettings.AdminUserName        = AdminUserName;
            dbSettings.AdminPassword        = AdminPassword;
            dbSettings.DeleteFromDB         = DeleteFromDB;

            // A new SyncConfigMUP is created on each call. Only its HHSyncSchedule intervals are
            // set here, from the minute values above. Using the defaults, the schedule receives
            // 15, 60 and 360.
            SyncConfigMUP syncConfig   = new SyncConfigMUP();
            syncConfig.HHSyncSchedule.setWeekdayMorn  (WeekdayMorn);
            syncConfig.HHSyncSchedule.setWeekdayEve  (WeekdayEve);
            syncConfig.HHSyncSchedule.setWeekend  (Weekend);
            // The schedule is attached only after its intervals are set, so the settings never
            // carry a half-configured schedule from this method.
            dbSettings.SyncConfig           = syncConfig;

            dbSettings.CultureInfoName      = CultureInfoName;
            dbSettings.CurrencyISO          = CurrencyISO;
            dbSettings.ActivityTypeList     = ActivityTypeList;
            dbSettings.Priorities           = Priorities;
            dbSettings.CurrentHost          = CurrentHost;
            dbSettings.ProcessList          = ProcessList;
            dbSettings.Products             = Products;
            dbSettings.EmailSettings = EmailSettings;

            return dbSettings;
        }
    }
}
