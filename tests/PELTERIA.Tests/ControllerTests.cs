/*
 * Exercises the process-wide MainController against a copied example database and message queues.
 * The constructor fixes the UI culture and, unless one is already set, picks a messaging provider.
 * Helpers build database settings from wizard data, load caches while recording the events they
 * publish, and poll the connection state. The tests cover fresh-install defaults, cache loading
 * with a failed login, per-user field mapping, wizard navigation, and SyncNow reaching the engine
 * queue only while the server can be reached. All tests share the one controller, so each sets up
 * the configuration it needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Threading;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.ConnectionManagement;
using MelneBex.PELTERIA.Shared.Publisher;
using Xunit;

// the tests share the registry's InstallDir (settings.pelteria), the MSMQ queues and singletons: one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>MainController (one per process) over the example ACT! database, MSMQ and the PELTERIA server stand-in.</summary>
    public class ControllerTests : IClassFixture<global::PELTERIA.Tests.ExampleDatabaseFixture>
    {
        /// <summary>
        /// GetInstance hands every test the same controller, as the fresh-install test asserts, so
        /// state left by one test is seen by the next.
        /// </summary>
        readonly MainController mc = MainController.GetInstance();
        readonly string pad;

        public ControllerTests(global::PELTERIA.Tests.ExampleDatabaseFixture db)
        {
            pad = db.PadPath;
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            // The variable is only set when it is unset, so the environment can name another
            // provider.
            if (Environment.GetEnvironmentVariable("MONO_MESSAGING_PROVIDER") == null)
                Environment.SetEnvironmentVariable("MONO_MESSAGING_PROVIDER",
                    "Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ");
        }

        /// <summary>Keeps, as each event comes, the login step or the progress state it reports.</summary>
        class Recorder : ISubscriber
        {
            public readonly List<string> Seen = new List<string>();
            public void EventRaise(PublisherEvent e)
            {
                // A LoginEvent contributes the ActionType of its DbCacheInfo. Any other event is
                // cast to ProgressEvent, so any other event type would throw InvalidCastException
                // here.
                Seen.Add(e is LoginEvent ? ((DbCacheInfo)e.Data).ActionType.ToString() : ((ProgressEvent)e).FormState.ToString());
            }
        }

        HHCDBSettings Database(string adminPassword)
        {
            var wizardData = new DTODBWizardData { DatabaseFileName = pad, AdminUserName = "Admin", AdminPassword = new Password(adminPassword), Weekend = 120 };
            return wizardData.CreateDBSettings();
        }

        /// <summary>
        /// The recorder is attached only around CreateDatabaseCacheRegistry, and its list is
        /// returned straight after. That means the registry build must publish its events before it
        /// returns.
        /// </summary>
        List<string> LoadCaches(params HHCDBSettings[] databases)
        {
            var recorder = new Recorder();
            mc.AttachSubscriber(recorder);
            mc.ConfigurationManager.DBSettingsList = databases;
            mc.CreateDatabaseCacheRegistry();
            mc.DetachSubscriber(recorder);
            return recorder.Seen;
        }

        [Fact]
        public void GetInstanceOnAFreshInstallHasNoDatabasesAndTheDefaultServer()
        {
            // Deleting the settings file and clearing ConfigurationManager makes the next
            // GetInstance reload the configuration from defaults.
            File.Delete(ConfigurationMgr.GetSettingsFileName());
            mc.ConfigurationManager = null;
            Assert.Same(mc, MainController.GetInstance());
            Assert.Empty(mc.ConfigurationManager.DBSettingsList);
            Assert.Equal("https://mware.example/ws2007/", mc.ConfigurationManager.AppSettings.PELTERIAServer);
        }

        [Fact]
        public void DatabaseCacheHoldsGroupsUsersAndFieldsAndABadLoginIsReported()
        {
            // Both settings point at the same file, and the second uses a wrong password. The
            // first database steps through each retrieval with InProgress between them and ends in
            // Success. The second goes LoggingOn, InProgress, LoginFailed and still ends in
            // Success.
            List<string> seen = LoadCaches(Database("Admin123"), Database("wrong"));
            Assert.Equal("LoggingOn,InProgress,RetrieveGroups,InProgress,RetrieveActivities,InProgress,RetrieveNoteHistories,InProgress,"
                + "RetrieveOpportunities,InProgress,RetrieveUsers,InProgress,Success,LoggingOn,InProgress,LoginFailed,Success", string.Join(",", seen));

            DTODBCache cache = mc.GetDBCache("Example");
            Assert.Contains(cache.AllGroupList, g => g.Name == "Key Accounts");
            Assert.Contains(cache.UserList, u => u.DBUserName == "Chris");
            Assert.Contains(cache.ActivityTypeList, t => t.name == "Meeting");
            // The cache holds one field entry for each field in the default contact field list.
            Assert.Equal(PELTERIAAppSettings.getInitFieldList(false, null, AccountTypeName.CONTACT).Length, cache.DTOFieldInfoList.Length);
            Assert.True(cache.DBContactsNumber > 0);
        }

        [Fact]
        public void FieldMappingOfAUserMapsHandheldFieldsToACTFields()
        {
            LoadCaches(Database("Admin123"));
            HHCDBSettings db = mc.ConfigurationManager.DBSettingsList[0];
            DTODBCache cache = mc.GetDBCache("Example");
            mc.CreateFieldInfoListDataForUser(db, "Chris", "chris1", cache, false, AccountTypeName.MelneBex);

            PELTERIAUser chris = cache.UserList.First(u => u.DBUserName == "Chris");
            // The user's DTO field list and field info list are expected to be the same length
            // after the mapping is built.
            Assert.Equal(chris.DTOFieldInfoList.Length, chris.FieldInfoList.Length);
            DTOFieldInfo company = chris.DTOFieldInfoList.First(f => f.HHName == "company");
            Assert.Contains(MelneBex.PELTERIA.Shared.Resources.ResourceUtils.getDoNotMapString(), company.getMappedOptions().Cast<string>());
            Assert.NotNull(company.GetFieldStruct());
            Assert.Equal(company.DBName, chris.FieldInfoList.First(f => f.bbName == "company").dbName);
        }

        [Fact]
        public void WizardsWalkTheirStatesAndMakeTheDatabaseSettings()
        {
            // Each state names its previous and next IDs, and -1 marks the end. Welcome therefore
            // has no previous state and DatabaseSummary has no next one.
            var navigator = new Navigator();
            navigator.AddState(new State((int)DBWizardState.Welcome, "Welcome", -1, (int)DBWizardState.AddDatabase));
            navigator.AddState(new State((int)DBWizardState.AddDatabase, "AddDatabase", (int)DBWizardState.Welcome, (int)DBWizardState.DatabaseSummary));
            navigator.AddState(new State((int)DBWizardState.DatabaseSummary, "DatabaseSummary", (int)DBWizardState.AddDatabase, -1));
            var wizardData = new DTODBWizardData { DatabaseFileName = pad, AdminUserName = "Admin", AdminPassword = new Password("Admin123"), WeekdayMorn = 30 };
            var dbWizard = new DBWizardController(wizardData, navigator, mc);

            // Traces Welcome, then AddDatabase, then DatabaseSummary, then back one step to
            // AddDatabase.
            Assert.True(dbWizard.CurrentState.IsFirst);
            dbWizard.GotoNextState();
            dbWizard.GotoNextState();
            Assert.Equal("DatabaseSummary", dbWizard.CurrentState.Name);
            Assert.True(dbWizard.CurrentState.IsLast);
            dbWizard.GotoPreviousState();
            Assert.Equal((int)DBWizardState.AddDatabase, dbWizard.CurrentState.ID);

            // The settings come from the wizard data. CurrentDatabase "Example" is the pad file's
            // name, and weekend is 360 because this wizard data sets only WeekdayMorn.
            HHCDBSettings db = dbWizard.GetNewDBSettings();
            Assert.Equal("Example", db.CurrentDatabase);
            Assert.Equal("Admin123", db.AdminPassword.getDecryptedText());
            Assert.IsType<SyncConfigMUP>(db.SyncConfig);
            Assert.Equal(30, db.SyncConfig.HHSyncSchedule.weekdayMorn);
            Assert.Equal(360, db.SyncConfig.HHSyncSchedule.weekend);

            var user = new PELTERIAUser();
            // The user wizard shares the navigator and starts at the DatabaseSummary state ID. It
            // hands back the same user and settings objects it was given.
            var userWizard = new UserWizardController(DTOUserWizardDataFactory.GetDTOUserWizardDataForUser(user, db), navigator,
                (int)DBWizardState.DatabaseSummary, mc);
            Assert.Equal("DatabaseSummary", userWizard.CurrentState.Name);
            Assert.Same(user, userWizard.GetNewUser());
            Assert.Same(db, userWizard.GetNewDBSettings());
        }

        /// <summary>
        /// Saves the server, restarts the connection manager, then polls up to 300 times 100 ms,
        /// about 30 seconds. The final assert reports the state actually reached if the wait runs
        /// out.
        /// </summary>
        void WaitForConnectionState(string server, ConnectionState state)
        {
            mc.ConfigurationManager.AppSettings.PELTERIAServer = server;
            mc.ConfigurationManager.SaveConfigurationFromUI(false);
            mc.StartConnectionManager();
            for (int i = 0; i < 300 && mc.CurrentState != state; i++)
                Thread.Sleep(100);
            Assert.Equal(state, mc.CurrentState);
        }

        /// <summary>The engine's next request for the handheld user, or null (other programs may use the queue too).</summary>
        static IPCMessage ReceiveFor(MessageQueue engineQueue, string user, int seconds)
        {
            try
            {
                for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; )
                {
                    var request = (IPCMessage)engineQueue.Receive(end - DateTime.Now).Body;
                    if (request.Body is SyncParams && ((SyncParams)request.Body).PELTERIAUserNamesList.Contains(user))
                        return request;
                }
            }
            catch (MessageQueueException) { }
            return null;
        }

        [Fact]
        public void SyncNowReachesTheEngineOnlyWhileTheServerAnswers()
        {
            var statuses = new List<UIMessage>();
            // A fresh user name per run, so ReceiveFor matches only the request this test caused.
            string user = Guid.NewGuid().ToString("N") + "@example.com";
            mc.InitializeActionManager(m => statuses.Add(m), m => { });
            try
            {
                using (var engineQueue = new MessageQueue(@".\private$\HHCUIIncoming") { Formatter = new BinaryMessageFormatter() })
                {
                    // With the reachable server the controller reaches ConnectingToServer, and
                    // SyncNow is accepted and queued to the engine.
                    WaitForConnectionState("https://mware.example/ws2007/", ConnectionState.ConnectingToServer);
                    mc.SyncNow(new ArrayList { "Example" }, new ArrayList { user });
                    Assert.True(mc.IsSyncInProcess);
                    IPCMessage request = ReceiveFor(engineQueue, user, 15);
                    Assert.Equal("MUPSyncNow", request.Action);
                    Assert.Equal("Example", ((SyncParams)request.Body).DatabaseNamesList[0]);

                    // Nothing answers on loopback port 1, so the state becomes Offline. SyncNow is
                    // then refused with a status message, and no request arrives within two
                    // seconds.
                    WaitForConnectionState("https://127.0.0.1:1/ws2007/", ConnectionState.Offline);
                    mc.SyncNow(new ArrayList { "Example" }, new ArrayList { user });
                    Assert.False(mc.IsSyncInProcess);
                    Assert.Equal("No Internet connection.", statuses.Last().FormattedErrorDescription);
                    Assert.Null(ReceiveFor(engineQueue, user, 2));
                }
            }
            finally
            {
                mc.Dispose();       // stops watching the server and leaves the console's queues to the other tests
            }
        }
    }
}
