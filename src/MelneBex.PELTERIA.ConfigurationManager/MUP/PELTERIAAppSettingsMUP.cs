/*
 * Extends the shared application settings with values used only in multiple user mode. Each nested
 * settings object (proxy, schedule, e-mail settings, the three alert kinds and handheld security)
 * is created with its own defaults when the object is built, so none of them is null on a new
 * instance. The properties are plain accessors, and a setter can replace a nested object, null
 * included.
 */
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// Application settings of the multiple user mode (admin console and sync engine): console password,
	/// proxy, sync schedule, e-mail alerts and handheld security.
	/// </summary>
	public class PELTERIAAppSettingsMUP : PELTERIAAppSettings
	{
		private bool m_usePassword = false;
		private Password m_mupPassword = new Password("");
		private bool m_rememberPassword = false;
		private string m_mupEmail = "";
		/// <summary>
		/// Deleted records are checked for weekly by default.
		/// </summary>
		private CheckForDeleted m_checkForDeletedFrequency = CheckForDeleted.Weekly;
		private ProxySettings m_proxy = new ProxySettings();
		/// <summary>
		/// The schedule's defaults allow every hour of all seven days, with at least one hour
		/// between syncs.
		/// </summary>
		private MUPSyncSchedule m_syncSchedule = new MUPSyncSchedule();
		private EMailSettings m_emailSettings = new EMailSettings();
		private EMailErrorAlerts m_errorAlerts = new EMailErrorAlerts();
		private EMailStatusAlerts m_statusAlerts = new EMailStatusAlerts();
		private EMailUpgradeAlerts m_upgradeAlerts = new EMailUpgradeAlerts();
		/// <summary>
		/// SyncConfig.CreateDTOSyncConfig reads this flag: while it is true, any user configuration
		/// built there with these settings becomes a complete sync with flush.
		/// </summary>
		private bool m_isAdminSecurityChanged = false;
		private bool m_sendEmailWhenEnabled = false;
		private bool m_sendEmailWhenDisabled = false;
		/// <summary>
		/// Starts with disableAfter and lockAfter at 0 and wipeData off, taken from
		/// PELTERIASecurity's own defaults.
		/// </summary>
		private PELTERIASecurity m_pelteriaSecurity = new PELTERIASecurity();
		private int m_restartServiceAfter = 0;

		public PELTERIAAppSettingsMUP()
		{
		}

		public bool UsePassword { get {return m_usePassword;} set {m_usePassword = value;} }
		public Password MUPPassword { get {return m_mupPassword;} set {m_mupPassword = value;} }
		public bool RememberPassword { get {return m_rememberPassword;} set {m_rememberPassword = value;} }
		public string MUPEmail { get {return m_mupEmail;} set {m_mupEmail = value;} }
		public CheckForDeleted CheckForDeletedFrequency { get {return m_checkForDeletedFrequency;} set {m_checkForDeletedFrequency = value;} }
		public ProxySettings Proxy { get {return m_proxy;} set {m_proxy = value;} }
		public MUPSyncSchedule SyncSchedule { get {return m_syncSchedule;} set {m_syncSchedule = value;} }
		public EMailSettings EmailSettings { get {return m_emailSettings;} set {m_emailSettings = value;} }
		public EMailErrorAlerts ErrorAlerts { get {return m_errorAlerts;} set {m_errorAlerts = value;} }
		public EMailStatusAlerts StatusAlerts { get {return m_statusAlerts;} set {m_statusAlerts = value;} }
		public EMailUpgradeAlerts UpgradeAlerts { get {return m_upgradeAlerts;} set {m_upgradeAlerts = value;} }
		public bool IsAdminSecurityChanged { get {return m_isAdminSecurityChanged;} set {m_isAdminSecurityChanged = value;} }
		public bool SendEmailWhenEnabled { get {return m_sendEmailWhenEnabled;} set {m_sendEmailWhenEnabled = value;} }
		public bool SendEmailWhenDisabled { get {return m_sendEmailWhenDisabled;} set {m_sendEmailWhenDisabled = value;} }
		public PELTERIASecurity PELTERIASecurity { get {return m_pelteriaSecurity;} set {m_pelteriaSecurity = value;} }
		/// <summary>Seconds the service waits before it starts again.</summary>
		public int RestartServiceAfter { get {return m_restartServiceAfter;} set {m_restartServiceAfter = value;} }
	}
}
