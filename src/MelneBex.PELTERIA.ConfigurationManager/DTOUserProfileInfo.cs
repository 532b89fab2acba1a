/*
 * Carries one wizard user's logons, profile choice and settings as a plain mutable record: the
 * single constructor takes all twenty values by position and stores them unchanged, and each
 * property then reads or replaces one field without any check, so nulls, empty strings and any
 * enum value pass straight through.
 */
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// One user of the add multiple users wizard: the logins, the profile (or default settings)
	/// and the settings the new user gets.
	/// </summary>
	public class DTOUserProfileInfo
	{
		/// <summary>
		/// No field has an initializer and there is no parameterless constructor, so every instance
		/// starts with exactly the values its caller passed.
		/// </summary>
		private string m_dbUserName;
		private string m_dbPassword;
		private string m_pelteriaUserName;
		private string m_pelteriaPassword;
		private string m_profile;
		private bool m_defaultSettings;
		private bool m_privateData;
		private bool m_oneWaySync;
		private bool m_secondaryContacts;
		private AccountTypeName m_accountTypeName;
		private bool m_mapQSalesFields;
		private bool m_syncActivities;
		private bool m_securityPurchased;
		private bool m_syncClearedActivities;
		private PELTERIAPlusType m_pelteriaPlusType;
		private bool m_allowExport;
		private bool m_allowImport;
		private bool m_allowCalendarExport;
		private bool m_allowCalendarImport;
		private bool m_allowSendAllData;

		/// <summary>
		/// Thirteen of the twenty parameters are bools, several side by side, so two swapped
		/// arguments still compile and set the wrong options without any error; named arguments
		/// keep the order visible.
		/// </summary>
		public DTOUserProfileInfo(string dbUserName, string dbPassword, string pelteriaUserName, string pelteriaPassword, string profile,
			bool defaultSettings, bool privateData, bool oneWaySync, bool secondaryContacts,
			AccountTypeName accountTypeName, bool mapQSalesFields, bool syncActivities,
			bool securityPurchased,
			bool syncClearedActivities, PELTERIAPlusType pelteriaPlusType,
			bool allowExport, bool allowImport, bool allowCalendarExport, bool allowCalendarImport, bool allowSendAllData)
		{
			// Each value is stored as given, with no trimming, null check or range check.
			m_dbUserName = dbUserName;
			m_dbPassword = dbPassword;
			m_pelteriaUserName = pelteriaUserName;
			m_pelteriaPassword = pelteriaPassword;
			m_profile = profile;
			m_defaultSettings = defaultSettings;
			m_privateData = privateData;
			m_oneWaySync = oneWaySync;
			m_secondaryContacts = secondaryContacts;
			m_accountTypeName = accountTypeName;
			m_mapQSalesFields = mapQSalesFields;
			m_syncActivities = syncActivities;
			m_securityPurchased = securityPurchased;
			m_syncClearedActivities = syncClearedActivities;
			m_pelteriaPlusType = pelteriaPlusType;
			m_allowExport = allowExport;
			m_allowImport = allowImport;
			m_allowCalendarExport = allowCalendarExport;
			m_allowCalendarImport = allowCalendarImport;
			m_allowSendAllData = allowSendAllData;
		}

		public string DBUserName { get {return m_dbUserName;} set {m_dbUserName = value;} }
		public string DBPassword { get {return m_dbPassword;} set {m_dbPassword = value;} }
		public string PELTERIAUserName { get {return m_pelteriaUserName;} set {m_pelteriaUserName = value;} }
		public string PELTERIAPassword { get {return m_pelteriaPassword;} set {m_pelteriaPassword = value;} }
		/// <summary>
		/// Profile and DefaultSettings are stored independently, and nothing in this class keeps
		/// the two consistent with each other.
		/// </summary>
		public string Profile { get {return m_profile;} set {m_profile = value;} }
		public bool DefaultSettings { get {return m_defaultSettings;} set {m_defaultSettings = value;} }
		public bool PrivateData { get {return m_privateData;} set {m_privateData = value;} }
		public bool OneWaySync { get {return m_oneWaySync;} set {m_oneWaySync = value;} }
		public bool SecondaryContacts { get {return m_secondaryContacts;} set {m_secondaryContacts = value;} }
		/// <summary>
		/// The property shares its name with the enum type AccountTypeName, which C# allows; inside
		/// this class the name resolves to the type or to the property by context.
		/// </summary>
		public AccountTypeName AccountTypeName { get {return m_accountTypeName;} set {m_accountTypeName = value;} }
		public bool MapQSalesFields { get {return m_mapQSalesFields;} set {m_mapQSalesFields = value;} }
		public bool SyncActivities { get {return m_syncActivities;} set {m_syncActivities = value;} }
		public bool SecurityPurchased { get {return m_securityPurchased;} set {m_securityPurchased = value;} }
		public bool SyncClearedActivities { get {return m_syncClearedActivities;} set {m_syncClearedActivities = value;} }
		public PELTERIAPlusType PELTERIAPlusType { get {return m_pelteriaPlusType;} set {m_pelteriaPlusType = value;} }
		public bool AllowExport { get {return m_allowExport;} set {m_allowExport = value;} }
		public bool AllowImport { get {return m_allowImport;} set {m_allowImport = value;} }
		public bool AllowCalendarExport { get {return m_allowCalendarExport;} set {m_allowCalendarExport = value;} }
		public bool AllowCalendarImport { get {return m_allowCalendarImport;} set {m_allowCalendarImport = value;} }
		public bool AllowSendAllData { get {return m_allowSendAllData;} set {m_allowSendAllData = value;} }
	}
}
