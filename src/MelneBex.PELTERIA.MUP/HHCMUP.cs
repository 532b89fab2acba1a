/*
 * Starts a Windows Forms desktop application and provides an installer class for it. Main
 * subscribes global exception handlers and takes a machine-wide named mutex so only one copy runs.
 * It then gets the main controller, configures logging from that controller's settings, and starts
 * the connection manager. Before showing the main form it compares this executable's file version
 * with a remote version file and announces a newer release. After the form closes, the process is
 * ended explicitly. The installer stores version and title values in the registry after install,
 * and deletes the settings file before uninstall.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Configuration.Install;
using System.Threading; 

using MelneBex.Logging;

using MelneBex.PELTERIA.Shared;

using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.ConfigurationManager;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBManager;

using MelneBex.PELTERIA.WinUI;
using MelneBex.PELTERIA.WinUI.Forms;
namespace MelneBex.PELTERIA.MUP
{
    public class DBGatewayProxy
    {
        public DBGatewayProxy()
        {
        }

        #region Methods

        public bool LogOn(DBCredentials dbCredentials)
        {
            return false;
        }

        public DBLoginInfo GetDBLoginInfo(DBCredentials dbCredentials, ref string errorMessage)
        {
            DBLoginInfo dbLoginInfo = null;

            return dbLoginInfo;
        }

        public PELTERIAUser[] GetPELTERIAUserList()
        {
            PELTERIAUser[] pelteriaUsers = null;

            return pelteriaUsers;
        }

        public PELTERIAGroup[] GetPELTERIAGroupList()
        {
            PELTERIAGroup[] pelteriaGroups = null;

            return pelteriaGroups;
        }

        public PELTERIANoteHistoryType[] GetPELTERIANoteHistoryTypeList()
        {
            PELTERIANoteHistoryType[] noteHistoryTypes = null;

            return noteHistoryTypes;
        }

        public void CreateAutoSyncGroupForPELTERIAUser(PELTERIAUser pelteriaUser, string dbFileName)
		{
        }

        #endregion Methods
    }

    public class HHCMUP
    {
        #region Constructor

        public HHCMUP()
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Fetches the "MUP" logger lazily on first read and caches it in m_log. HandleException is
        /// its only caller here, so in the normal flow it is first read after InitializeLogging has
        /// configured the logging system.
        /// </summary>
        private static ILogger Logger
        {
            get
            {
                if (m_log == null)
                    m_log = LogManager.GetLogger("MUP");

                return m_log;
            }
        }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        /// <value>The name of the application.</value>
        public static string AppName
        {
            get
            {
                return Application.ProductName;
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public static string Version
        {
            get
            {
                return Application.ProductVersion;
            }
        }

        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// Receives exceptions that escape event handlers on the UI thread, routed here by the
        /// subscription in Main.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        /// <summary>
        /// Receives exceptions left uncaught on any thread. ExceptionObject is typed as object, so
        /// it is cast before being passed on.
        /// </summary>
        private static void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            HandleException((Exception)(e.ExceptionObject));
        }

        #endregion Event Handlers

        #region Methods

        [STAThread]
        private static void Main()
        {
            // Both handlers are attached before anything else runs, so failures in the instance
            // check, controller creation or logging setup are still reported through
            // HandleException.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppDomain_UnhandledException);

            // If another instance already holds the mutex, this call shows a message and ends the
            // process with exit code 1, so nothing below runs.
            IsSingleInstance();

            // The controller must exist first because InitializeLogging reads its file locations,
            // sizes and flags from the controller's ConfigurationManager.
            m_mainController = MainController.GetInstance();
            InitializeLogging(m_mainController.ConfigurationManager);
            m_mainController.StartConnectionManager();

            MainForm mainForm = new MainForm(m_mainController);

            #region Check for new app update
            // Reads the remote major, minor, revision and compilation numbers and compares them
            // with this executable's file version. Any failure here, such as no network, is
            // swallowed so startup continues without the check.
            try
            {
                axcsCheck4Update.axMain MyApp = new axcsCheck4Update.axMain("http://downloads.melnebex.example/ACT2013/Installers64/CurrentVersion.xml");
                int MajorRev = MyApp.GetVersion(axcsCheck4Update.enVerion.MajorRev);
                int MinorRev = MyApp.GetVersion(axcsCheck4Update.enVerion.MinorRev);
                int Revision = MyApp.GetVersion(axcsCheck4Update.enVerion.Revision);
                int Compilation = MyApp.GetVersion(axcsCheck4Update.enVerion.Compilation);
                string UpdatePath = MyApp.GetNewVersionPath();

                System.Reflection.Assembly assemblyInfo = System.Reflection.Assembly.GetExecutingAssembly();
                System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assemblyInfo.Location);
                int MajorRev2 = myFileVersionInfo.FileMajorPart;
                int MinorRev2 = myFileVersionInfo.FileMinorPart;
                int Revision2 = myFileVersionInfo.FileBuildPart;
                int Compilation2 = myFileVersionInfo.FileBuildPart;

                // Compares major, then minor, then revision; the compilation number is shown but
                // never compared. Example: remote 2.1.5 against local 2.1.3 has equal major and
                // minor parts and 5 > 3, so the message appears. Remote 2.0.9 against local 2.1.0
                // gives 0 < 1 at the minor part, so it does not.
                if (MajorRev > MajorRev2 || (MajorRev == MajorRev2 && (MinorRev > MinorRev2 || (MinorRev == MinorRev2 && Revision > Revision2))))
                {
                    GlobalUtils.Message("New update is available:" + Environment.NewLine + "Version: " + MajorRev.ToString() + "." + MinorRev.ToString() + "." + Revision.ToString() + "." + Compilation.ToString() + Environment.NewLine + "For more details and download visit: " + UpdatePath, "MelneBex update available", MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception)
            {
            }
            #endregion Check for new app update

            // Blocks running the message loop until the main form closes.
            Application.Run(mainForm);
            mainForm.Dispose();
            mainForm = null;
            System.Environment.Exit(0);     // the messaging provider's pooled connections run on foreground threads and kept the process alive
        }

        /// <summary>
        /// Use a mutex to ensure one instance only is running.
        /// </summary>
        private static void IsSingleInstance()
        {
            bool ownership = false;
            // Combining the product name with a constant GUID keeps the name unique. The "Global\"
            // prefix makes the mutex visible across all sessions, so the limit is one instance per
            // machine, not per logged-on user.
            string mutexName = AppName + Constants.HHCAPPStartMutexGuid.ToString();
            // The message is built before the try so both the not-owner path and the error path
            // can show it.
            string message = String.Format(WinUIUtils.getResourceString("mup.already.running"), AppName);

            try
            {
                // Stored in a static field so the mutex stays referenced for the life of the
                // process. Ownership comes back false when another process created the mutex
                // first.
                appStartMutex = new Mutex(true, @"Global\" + mutexName, out ownership);

                if (!ownership)
                {
                    GlobalUtils.Message(message, MessageBoxIcon.Exclamation);
                    System.Environment.Exit(1);
                }
            }
            catch (ApplicationException ae)
            {
                // ApplicationException covers WaitHandleCannotBeOpenedException, raised when a
                // handle of another kind already uses this name. That case is treated the same as
                // another instance running.
                Debug.WriteLine("Create mutex error: " + ae.Message);
                GlobalUtils.Message(message, MessageBoxIcon.Exclamation);
                System.Environment.Exit(1);
            }
        }

        /// <summary>
        /// Configures logging.
        /// </summary>
        private static void InitializeLogging(ConfigurationMgr cfgMgr)
        {
            // Configure logging. We need to configure logging before creating any Loggers.
            LogManager.GetInstance().ConfigureLogging(GlobalUtils.GetLoggerConfigFilePath());

            // Create loggers.
            string logDir = cfgMgr.AppSettings.LogFilesLocation;
            bool createExtensiveLogFiles = cfgMgr.AppSettings.CreateExtensiveLogFiles;

            // logDir is joined by plain concatenation, so LogFilesLocation must end with a path
            // separator. For example, "C:\Logs\" gives "C:\Logs\mup.log", while "C:\Logs" would
            // give "C:\Logsmup.log".
            RollingFileAppender mainLogAppender = new RollingFileAppender("MUPFileAppender", logDir + "mup.log", cfgMgr.AppSettings.LogFileSize);
            RollingFileAppender dbManagerLogAppender = new RollingFileAppender("DBManagerFileAppender", logDir + "uidbmanager.log", cfgMgr.AppSettings.LogFileSize);
            RollingFileAppender syncEngineLogAppender = new RollingFileAppender("SyncEngineFileAppender", logDir + "uisyncengine.log", cfgMgr.AppSettings.LogFileSize);

            // Each logger name is bound to its own file appender, and all three get the same
            // extensive-logging flag. "MUP" is the same name the Logger property requests.
            LoggerConfig config1 = new LoggerConfig("MUP", new RollingFileAppender[] { mainLogAppender }, createExtensiveLogFiles);
            LoggerConfig config2 = new LoggerConfig("DBManager", new RollingFileAppender[] { dbManagerLogAppender }, createExtensiveLogFiles);
            LoggerConfig config3 = new LoggerConfig("SyncEngine", new RollingFileAppender[] { syncEngineLogAppender }, createExtensiveLogFiles);

            LogManager.CreateLoggers(new LoggerConfig[] { config1, config2, config3 });
        }

        /// <summary>
        /// Fills the resource template with the exception's message and shows it in an error box
        /// titled with AppName. It then logs the same text at fatal level together with the full
        /// exception.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            // Display error message.
            string message = String.Format(Shared.Resources.ResourceMgr.getResourceString("warn.mainform.unhandled.exception"), ex.Message);

            GlobalUtils.Message(message, AppName, MessageBoxIcon.Error);

            // Log exception.
            Logger.Fatal(message, ex);
        }

        #endregion Methods

        #region Fields

        private static ILogger m_log = null;
        private static Mutex appStartMutex = null;
        private static MainController m_mainController = null;

        #endregion Fields
    }


    #region Installer

    /// <summary>
    /// Summary description for MUPInstaller.
    /// </summary>
    [RunInstaller(true)]
    public class MUPInstaller : Installer
    {
        #region Constructor

        /// <summary>
        /// RunInstaller(true) lets installation tools find this class. The constructor subscribes
        /// the two handlers that do the actual setup and cleanup work.
        /// </summary>
        public MUPInstaller()
        {
            // This call is required by the Designer.
            InitializeComponent();

            #region Handle 'after install' and 'before uninstall' events
            this.AfterInstall += new InstallEventHandler(onMUPInstaller_AfterInstall);
            this.BeforeUninstall += new InstallEventHandler(onMUPInstaller_BeforeUninstall);
            #endregion Handle 'after install' and 'before uninstall' events
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Before MUP uninstalling, must remove the settings file
        /// to avoid 'after-uninstalling' question messages from Windows OS.
        /// Namely, after successfully uninstalling, Windows OS asks you if you want to remove or keep certain folders/files.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onMUPInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            // The path comes from ConfigurationMgr so it matches the file the application uses.
            // Any error is written to the Windows Application event log instead of propagating out
            // of the handler.
            string settingsFile = ConfigurationMgr.GetSettingsFileName();
            try
            {
                if (File.Exists(settingsFile))
                    File.Delete(settingsFile);
            }
            catch (Exception ex)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIA Uninstaller Error: " + ex.Message, EventLogEntryType.Error);
            }
        }

        private void onMUPInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // Initialised so the registry writes below still run, with empty values, if reading
            // the assembly fails.
            string version = "";
            string appName = "";

            try
            {
                #region Read version and title of assembly
                Assembly aInfo = Assembly.GetExecutingAssembly();
                // Indexing [0] throws when the assembly has no title attribute. The catch below
                // then logs it, and both values stay empty because the title is read before the
                // version.
                AssemblyTitleAttribute atAttrib = (AssemblyTitleAttribute)aInfo.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0];
                version = aInfo.GetName().Version.ToString();
                appName = atAttrib.Title;
                #endregion Read version and title of assembly
            }
            catch (Exception ex)
            {
                String exMsg = "PELTERIA Installer - failed to read PELTERIA assembly properties. Error is:" + ex.Message;

                GlobalUtils.WriteToApplicationLog(exMsg, EventLogEntryType.Error);
            }

            try
            {
                // VersionAvailable is set to the installed version and PELTERIAMode to 0. This
                // block and the next are kept in separate try blocks so a failure in one does not
                // skip the other.
                GlobalUtils.setRegistryValue(RegistryKey, "Version", version);
                GlobalUtils.setRegistryValue(RegistryKey, "AppName", appName);
                GlobalUtils.setRegistryValue(RegistryKey, "PELTERIAMode", 0);
                GlobalUtils.setRegistryValue(RegistryKey, "VersionAvailable", version);
            }
            catch (Exception ex)
            {
                String exMsg = "PELTERIA Installer - failed to set version number32:" + ex.Message;
                GlobalUtils.WriteToApplicationLog(exMsg, EventLogEntryType.Error);
            }

            try
            {
                // Only Version and VersionAvailable are written through this second setter;
                // AppName and PELTERIAMode are not.
                GlobalUtils.setRegistryValue64(RegistryKey, "Version", version);
                GlobalUtils.setRegistryValue64(RegistryKey, "VersionAvailable", version);
            }
            catch (Exception ex)
            {
                String exMsg = "PELTERIA Installer - failed to set version number64:" + ex.Message;
                GlobalUtils.WriteToApplicationLog(exMsg, EventLogEntryType.Error);
            }
        }

        #endregion Methods

        #region Fields
        /// <summary>
        /// Subkey path passed to the GlobalUtils registry setters, which choose the root hive.
        /// </summary>
        private const string RegistryKey = "Software\\MelneBex\\PELTERIA";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

    }
    #endregion
}
