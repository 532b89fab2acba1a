/*
 * Runs the sync engine in process against a copy of the example database, a local server reached
 * over HTTP and an in-test SMTP listener. EngineFixture is shared by all SyncEngineTests through
 * IClassFixture. It writes a settings file, starts the sync manager, data sender and daily summary
 * singletons, and gives helpers to add server accounts and settings users, to wait for the engine,
 * and to read what the server stored. Tests ask for work through ConsoleSide's message dispatcher,
 * through Actions or through the console's forms. They then check notifications, bodies stored
 * under the server's data folder, the sync log, mails and the database file. Shared settings and
 * database changes are undone in finally blocks; Dispose stops the engine and puts back the
 * earlier settings file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MelneBex.CommandManagement;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.SyncEngine;
using MelneBex.PELTERIA.WinUI.Forms;
using MelneBex.PELTERIA.WinUI.Wizard;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>
    /// The sync engine as the service starts it (PELTERIA7Service.OnStart), with a copy of the example ACT!
    /// database, the PELTERIA server stand-in and a local SMTP sink; the console side is Actions or, where
    /// Actions passes nothing on, a console-side MessageDispatcher.
    /// </summary>
    public class EngineFixture : IDisposable
    {
        /// <summary>
        /// Server goes into the settings as the sync server address; Chris is the id of the
        /// database user that every added account syncs for, and the id under which the sync log is
        /// queried.
        /// </summary>
        public const string Server = "https://mware.example/ws2007/", Chris = "5e1e0000-0000-4000-8000-000000000002";
        /// <summary>
        /// Pad is the full path of this fixture's copy of the database file; Db is its base name,
        /// used as the database name in requests and sync-log lookups.
        /// </summary>
        public readonly string Pad, Db;
        /// <summary>
        /// Full text of each SMTP session; the SMTP thread adds to it and tests read it, so every
        /// access locks the list.
        /// </summary>
        public readonly List<string> Mails = new List<string>();
        /// <summary>
        /// Port 0 lets the system choose a free port, which is read back from LocalEndpoint when
        /// the mail settings are written.
        /// </summary>
        readonly TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
        readonly string settingsBefore;     // the install's settings, given back when the engine's tests end

        public EngineFixture()
        {
            // Chooses a messaging provider for the process's message queues only when the
            // environment has not set one already.
            if (Environment.GetEnvironmentVariable("MONO_MESSAGING_PROVIDER") == null)
                Environment.SetEnvironmentVariable("MONO_MESSAGING_PROVIDER", "Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ");
            // Eight random hex characters give each fixture run its own database name and file, so
            // sync-log entries and files from earlier runs do not match.
            Db = "sync" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Pad = InstallDirFixture.Dir + Db + ".pad";
            // Read before the settings file is overwritten below, so Dispose can restore it or
            // delete it when there was none.
            settingsBefore = File.Exists(ConfigurationMgr.GetSettingsFileName()) ? File.ReadAllText(ConfigurationMgr.GetSettingsFileName()) : null;
            // The example database is found relative to the test binaries' folder and copied, so
            // tests can change the copy freely.
            File.Copy(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/Act.Framework/ExampleDB/Example.pad")), Pad);
            smtp.Start();
            // The listener loops forever, so it runs on a background thread that does not keep the
            // process alive.
            new Thread(Smtp) { IsBackground = true }.Start();

            ConfigurationMgr cfg = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "7");
            var app = (PELTERIAAppSettingsMUP)cfg.AppSettings;
            app.PELTERIAServer = Server;
            // A very large interval keeps the timer from starting scheduled syncs while tests run;
            // the scheduled-sync test lowers it and sets it back.
            app.SyncSchedule.Hours = 100000;
            // Mail goes to the local listener on the chosen port, with SMTP as the provider.
            app.EmailSettings = new EMailSettings("127.0.0.1", ((IPEndPoint)smtp.LocalEndpoint).Port.ToString(), "", "", "PELTERIA", "engine@example.com", 20, false, false,
                "", "", "", "", false, "", "", "", "", "", "", "", "", "", "", EmailProviderType.SMTP, new Token());
            app.ErrorAlerts.SendAlerts = app.StatusAlerts.SendAlerts = true;
            app.ErrorAlerts.SendToList = app.StatusAlerts.SendToList = new[] { "admin@example.com" };
            // The database starts with no users; AddUser appends one per test.
            var dbs = new HHCDBSettings { DatabaseFileName = Pad, AdminUserName = "Admin", AdminPassword = new Password("Admin123"), SyncConfig = new SyncConfigMUP(), SyncStatus = new SyncStatus() };
            dbs.UserList = new PELTERIAUser[0];
            cfg.DBSettingsList = new[] { dbs };
            // Saved before the engine starts below, because the engine reads its settings from
            // this file.
            cfg.SaveConfigurationToXML(ConfigurationMgr.GetSettingsFileName());
            // Clears the SyncInProcess registry value so the engine starts from a not-in-process
            // state.
            GlobalUtils.setRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess", 0);

            // Started in the same order as the service start.
            SyncManager.GetInstance().Start();          // as PELTERIA7Service.OnStart
            PELTERIADataSender.GetInstance().Start();
            PELTERIADailySummary.GetInstance().Start();
        }

        /// <summary>A new PELTERIA account (unpaid) for ACT! user Chris, syncing Customers and Prospects.</summary>
        public string AddUser(Action<PELTERIAUser> change = null)
        {
            // A random name keeps accounts from different tests apart, both on the server and in
            // the settings.
            string name = "p7-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Creates the server account with the same password the settings user gets below; the
            // account stays unpaid until Active is called.
            Admin("/accounts", "{\"userName\":\"" + name + "\",\"password\":\"pw1\"}");
            // Syncs two groups, with new contacts from the handheld placed in the second; three
            // handheld fields are mapped to contact columns; auto-sync is off so only requests
            // start a sync.
            var user = new PELTERIAUser
            {
                id = Chris, DBUserName = "Chris", DBPassword = new Password("chris1"), PELTERIAUserName = name, PELTERIAPassword = new Password("pw1"),
                SyncON = false, GroupsToSyncGUIDs = new[] { "5e1e0000-0000-4000-8000-00000000012d", "5e1e0000-0000-4000-8000-00000000012f" },
                GroupForNewContactsGUID = "5e1e0000-0000-4000-8000-00000000012f", SyncActivitiesFor = SyncActivitiesFor.AllActivities,
                FieldInfoList = new[] { Field("firstName", "TBL_CONTACT.FIRSTNAME"), Field("lastName", "TBL_CONTACT.LASTNAME"), Field("company", "TBL_CONTACT.COMPANYNAME") },
            };
            // Applied before saving, so callers can turn on auto-sync or alerts for the new user.
            change?.Invoke(user);
            // Goes through Settings, which rereads the file, so changes the engine saved in the
            // meantime are kept.
            Settings(cfg => { var d = cfg.DBSettingsList[0]; d.UserList = d.UserList.Concat(new[] { user }).ToArray(); });
            return name;
        }

        /// <summary>
        /// A field that is not a drop-down and has access None.
        /// </summary>
        static PELTERIAFieldInfo Field(string hh, string db) { return new PELTERIAFieldInfo(db, hh, hh, false, FieldSecurityAccess.None, true, false); }

        /// <summary>
        /// Rereads the settings file, applies the change and writes it back; the engine picks the
        /// change up from the file.
        /// </summary>
        public void Settings(Action<ConfigurationMgr> change)
        {
            ConfigurationMgr cfg = ConfigurationMgr.loadConfigurationFromXML(false);
            change(cfg);
            cfg.SaveConfigurationToXML(ConfigurationMgr.GetSettingsFileName());
        }

        /// <summary>
        /// Reads the file each time, so it shows what the engine has saved since.
        /// </summary>
        public PELTERIAUser User(string name) { return ConfigurationMgr.loadConfigurationFromXML(false).DBSettingsList[0].GetUserByPELTERIAName(name); }

        /// <summary>
        /// GET when no body is given, otherwise UploadString sends the JSON as a POST to the
        /// server's admin interface on the loopback port.
        /// </summary>
        public static string Admin(string path, string json = null)
        {
            using (var wc = new WebClient())
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                return json == null ? wc.DownloadString("http://127.0.0.1:8444" + path) : wc.UploadString("http://127.0.0.1:8444" + path, json);
            }
        }

        /// <summary>The bodies of the given kind (update, config, receive) the server keeps for the account, oldest first.</summary>
        public static string[] Received(string user, string kind)
        {
            // PELTERIA_DATA overrides the server's data folder; without a folder for the account
            // the result is empty, which tests treat as nothing sent.
            string dir = Path.Combine(Environment.GetEnvironmentVariable("PELTERIA_DATA") ?? "/tmp/pelteria-server", "users", user);
            return !Directory.Exists(dir) ? new string[0] : Directory.GetFiles(dir, "*-" + kind + ".json").OrderBy(f => f).Select(File.ReadAllText).ToArray();
        }

        /// <summary>Waits until the engine is done with a request (a sync, or a review when review is true).</summary>
        public static void WaitEngine(bool review = false)
        {
            // Requests reach the engine asynchronously, so it first waits up to 10 s for work to
            // begin, then up to 120 s for it to end.
            SyncManager sm = SyncManager.GetInstance();
            Func<bool> busy = () => review ? sm.ReviewInProcess : sm.SyncInProcess;
            for (int i = 0; i < 100 && !busy(); i++) Thread.Sleep(100);
            for (int i = 0; i < 1200 && busy(); i++) Thread.Sleep(100);
            // Fails if the engine is still busy after the second wait; if the work never started,
            // it passes at once.
            Assert.False(busy());
        }

        /// <summary>
        /// Polls every 100 ms, seconds × 10 times; returns the first mail containing the text, or
        /// null when time runs out.
        /// </summary>
        public string WaitMail(string text, int seconds = 30)
        {
            for (int i = 0; i < seconds * 10; i++, Thread.Sleep(100))
                lock (Mails) { string m = Mails.FirstOrDefault(x => x.Contains(text)); if (m != null) return m; }
            return null;
        }

        /// <summary>
        /// A minimal SMTP server: it greets with 220, answers 250 to each command and keeps the
        /// command lines in the mail text, so tests can check RCPT TO. DATA switches to collecting
        /// lines until a lone ".", and QUIT ends the session.
        /// </summary>
        void Smtp()
        {
            while (true)
            {
                using (TcpClient client = smtp.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    var mail = new StringBuilder();
                    writer.WriteLine("220 localhost");
                    string line;
                    bool data = false;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Only a full message stores the text; a session that ends without "."
                        // stores nothing.
                        if (data) { if (line == ".") { data = false; writer.WriteLine("250 queued"); lock (Mails) Mails.Add(mail.ToString()); } else mail.AppendLine(line); continue; }
                        string verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "DATA") { data = true; writer.WriteLine("354 go on"); }
                        else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                        else { mail.AppendLine(line); writer.WriteLine("250 OK"); }
                    }
                }
            }
        }

        /// <summary>
        /// The timer is stopped before the managers are finalized so no scheduled sync starts
        /// during shutdown.
        /// </summary>
        public void Dispose()
        {
            SyncManager.GetInstance().SyncTimer.stopSyncTimer();
            SyncManager.GetInstance().FinalizeSyncManager();
            PELTERIADataSender.GetInstance().FinalizeDataSender();
            smtp.Stop();
            // Puts back the settings that were there before, or removes the file this fixture
            // created.
            if (settingsBefore != null) File.WriteAllText(ConfigurationMgr.GetSettingsFileName(), settingsBefore); else File.Delete(ConfigurationMgr.GetSettingsFileName());
            // The console's controller is a private static singleton, so it is reached by
            // reflection, disposed and set to null so that a later GetInstance makes a new one.
            FieldInfo single = typeof(MainController).GetField("mcSingleInstance", BindingFlags.NonPublic | BindingFlags.Static);
            ((MainController)single.GetValue(null))?.Dispose();     // the console's controller made on the engine's settings
            single.SetValue(null, null);
        }
    }

    /// <summary>Records what the engine tells the console.</summary>
    public class ConsoleSide : IDisposable
    {
        /// <summary>
        /// Pairs each callback's action name with its message, in arrival order; locked because
        /// callbacks and readers run on different threads.
        /// </summary>
        public readonly List<KeyValuePair<string, UIMessage>> Messages = new List<KeyValuePair<string, UIMessage>>();
        readonly MessageDispatcher mup;
        string action;

        public ConsoleSide()
        {
            // Registers this object as the target of the console-side dispatcher.
            mup = new MessageDispatcher(SenderType.MUP, this, true);
            // Each action is bound to the method named "On" + action, so the method names below
            // must match these strings exactly.
            foreach (string a in new[] { "SyncStatusInfo", "SyncFailed", "SyncInProcess", "ReviewData", "ReviewInProcess", "ReviewFailed", "SyncNow", "SendAllData", "EraseAllData" })
                mup.AddCallBackMethod(a, "On" + a);
        }

        void Add(string a, UIMessage m) { lock (Messages) Messages.Add(new KeyValuePair<string, UIMessage>(a, m)); }
        public void OnSyncStatusInfo(UIMessage m) { Add("SyncStatusInfo", m); }
        public void OnSyncFailed(UIMessage m) { Add("SyncFailed", m); }
        public void OnSyncInProcess(UIMessage m) { Add("SyncInProcess", m); }
        public void OnReviewData(UIMessage m) { Add("ReviewData", m); }
        public void OnReviewInProcess(UIMessage m) { Add("ReviewInProcess", m); }
        public void OnReviewFailed(UIMessage m) { Add("ReviewFailed", m); }
        public void OnSyncNow(UIMessage m) { Add("SyncNow", m); }
        public void OnSendAllData(UIMessage m) { Add("SendAllData", m); }
        public void OnEraseAllData(UIMessage m) { Add("EraseAllData", m); }

        /// <summary>Asks the engine as Actions does (action MUPSyncNow, MUPSendAllData ... with its SyncParams).</summary>
        public void Ask(string request, string db, string user)
        {
            // The request carries one database and one user.
            var p = new SyncParams { DatabaseNamesList = new ArrayList { db }, PELTERIAUserNamesList = new ArrayList { user } };
            // Sender and Receiver address the message to the sync manager as the console does;
            // Action is the request name, such as MUPSyncNow.
            mup.Send(new IPCMessage { Action = request, Body = p, Sender = "HHCMUP", Receiver = "PELTERIASyncManager", SentTime = DateTime.Now });
        }

        public void Dispose() { mup.Dispose(); }
    }

    public class SyncEngineTests : IClassFixture<EngineFixture>
    {
        /// <summary>
        /// The shared fixture; tests add their own users so they do not depend on each other's
        /// accounts.
        /// </summary>
        readonly EngineFixture engine;

        public SyncEngineTests(EngineFixture engine) { this.engine = engine; }

        /// <summary>
        /// Ids of three contacts in the example database, used to check which contacts a sync sends
        /// and how.
        /// </summary>
        const string Maria = "5e1e0000-0000-4000-8000-000000000065", John = "5e1e0000-0000-4000-8000-000000000066", Aiko = "5e1e0000-0000-4000-8000-000000000067";

        /// <summary>
        /// Asks the engine for a user's sync (request MUPSyncNow ...) and returns what the console was told about it,
        /// up to the last message of the run (success or errors).
        /// </summary>
        static List<KeyValuePair<string, UIMessage>> Run(EngineFixture engine, string request, string user)
        {
            // Notifications that can end a sync or a review.
            var end = new[] { ProcessingType.SyncSuccess, ProcessingType.SyncHasErrors, ProcessingType.SyncFailed, ProcessingType.ReviewSuccess, ProcessingType.ReviewHasErrors };
            using (var console = new ConsoleSide())
            {
                console.Ask(request, engine.Db, user);
                // Waits on the review flag for review requests and on the sync flag otherwise.
                EngineFixture.WaitEngine(request == "MUPReviewData");
                // Then polls for up to 90 s for the end message, because notifications can arrive
                // after the in-process flag clears.
                for (int i = 0; i < 900; i++, Thread.Sleep(100))
                    lock (console.Messages)
                    {
                        // Drops the messages that come before the first one whose summary names
                        // this user, such as messages from other users' runs.
                        var mine = console.Messages.SkipWhile(m => m.Value.SyncSummary == null || m.Value.SyncSummary.UserName != user).ToList();
                        // Only a message under an action other than SyncStatusInfo counts as the
                        // end, even when a status message carries an end notification.
                        if (mine.Any(m => end.Contains(m.Value.Notification) && m.Key != "SyncStatusInfo"))
                            return mine;
                    }
                // No end message within the polling time fails the test.
                throw new TimeoutException("no end of the run for " + user);
            }
        }

        /// <summary>
        /// Setting the server status to Active makes the account paid, so a sync passes the
        /// subscription check.
        /// </summary>
        static string Active(string user)
        {
            EngineFixture.Admin("/accounts/" + user + "/status", "{\"status\":\"Active\"}");
            return user;
        }

        /// <summary>Changes the ACT! database file (the stand-in rereads it).</summary>
        void Act(Action<Newtonsoft.Json.Linq.JObject> change)
        {
            // The database file is JSON that the engine reads again on each access; callers save
            // the original text and write it back afterward.
            var pad = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(engine.Pad));
            change(pad);
            File.WriteAllText(engine.Pad, pad.ToString());
        }

        /// <summary>The console's Sync Now (Actions) of a user: what its delegates were told, up to the end of the run.</summary>
        static List<UIMessage> ConsoleSyncNow(EngineFixture engine, string user)
        {
            // The first delegate collects progress messages; the second also collects the final
            // message and signals the end.
            var told = new List<UIMessage>();
            var finished = new ManualResetEvent(false);
            var actions = new Actions(m => { lock (told) told.Add(m); }, m => { lock (told) told.Add(m); finished.Set(); });
            try
            {
                actions.SyncNow(new ArrayList { engine.Db }, new ArrayList { user });
                // Waits up to two minutes for the final message.
                Assert.True(finished.WaitOne(120000));
                // Waits up to 10 s more for the engine to leave the in-process state, so the next
                // test starts with the engine idle.
                for (int i = 0; i < 100 && SyncManager.GetInstance().SyncInProcess; i++) Thread.Sleep(100);
                lock (told) return told.ToList();
            }
            finally { actions.CancelSync(true); actions.FinalizeMessageDispatcher(); }
        }

        [Fact]
        public void SyncNowOfAnUnpaidAccountStopsAtTheSubscriptionCheckAndSaysSo()
        {
            string user = engine.AddUser();
            UIMessage failed = ConsoleSyncNow(engine, user).Last();
            Assert.Equal(ProcessingType.SyncHasErrors, failed.Notification);
            Assert.Contains("SubscriptionExpiration", failed.FormattedErrorDescription);
            Assert.NotNull(engine.WaitMail("SubscriptionExpiration"));
            Assert.Empty(EngineFixture.Received(user, "update"));
            Assert.Empty(EngineFixture.Received(user, "config"));
        }

        /// <summary>
        /// A sync on settings with no user yet (the timer's first sync on a fresh install) does not keep later syncs
        /// with errors from telling the console they ended.
        /// </summary>
        [Fact]
        public void SyncWithErrorsAfterASyncOfSettingsWithoutUsersStillEndsInTheConsole()
        {
            // Keeps the current users, syncs with an empty user list as the timer would, then
            // restores them.
            PELTERIAUser[] users = null;
            engine.Settings(cfg => { users = cfg.DBSettingsList[0].UserList; cfg.DBSettingsList[0].UserList = new PELTERIAUser[0]; });
            SyncManager.GetInstance().SyncNow();     // as the sync timer does
            EngineFixture.WaitEngine();
            engine.Settings(cfg => cfg.DBSettingsList[0].UserList = users);
            // A new unpaid user's sync with errors must still deliver its final SyncHasErrors
            // message to the console.
            Assert.Equal(ProcessingType.SyncHasErrors, ConsoleSyncNow(engine, engine.AddUser()).Last().Notification);
        }

        [Fact]
        public void SyncNowOfAPaidAccountRunsTheWholeSyncAndAppliesTheHandheldUpdates()
        {
            // The pending list holds one new contact ("N") and one change to an existing contact
            // ("M") given an edit time one minute in the future; both are expected in the database
            // afterward.
            string user = Active(engine.AddUser());
            string now = DateTime.UtcNow.AddMinutes(1).ToString("o");
            EngineFixture.Admin("/accounts/" + user + "/pending", "{\"contacts\":[{\"bbid\":\"N7\",\"firstName\":\"Hana\",\"lastName\":\"Held\",\"company\":\"Held GmbH\",\"updateType\":\"N\"}," +
                "{\"id\":\"" + John + "\",\"bbid\":\"3\",\"company\":\"Smith Changed\",\"editTime\":\"" + now + "\",\"updateType\":\"M\"}]}");
            var ui = ConsoleSyncNow(engine, user);

            Assert.Equal(ProcessingType.SyncSuccess, ui.Last().Notification);
            // The received count of 2 matches the two pending updates.
            Assert.Contains(ui, m => m.Notification == ProcessingType.SyncStatusInfoDataReceived && m.SyncSummary.ContactReceivedCount == 2);
            Assert.Contains(ui, m => m.Notification == ProcessingType.SyncStatusInfoConfigDataSendingFinished);
            Assert.Single(EngineFixture.Received(user, "config"));
            string data = string.Join("", EngineFixture.Received(user, "update"));
            // The first sync of an account sends a full rebuild, marked by flush.
            Assert.Contains("\"flush\": true", data);
            foreach (string name in new[] { "Maria", "Aiko", "Hana" })
                Assert.Contains(name, data);
            // After the sync the server's pending list is empty, so the engine acknowledged what
            // it took.
            Assert.Contains("\"contacts\": []", EngineFixture.Admin("/accounts/" + user));   // acknowledged
            string act = File.ReadAllText(engine.Pad);
            Assert.Contains("Held GmbH", act);
            Assert.Contains("Smith Changed", act);

            // The sync log records which contacts the handheld holds for this user, keyed by user
            // id, database name and account name.
            SyncLogger log = SyncLoggerFactory.CreateSyncLogger();
            log.Connect();
            string[] logged = log.GetContactGUIDs(EngineFixture.Chris, engine.Db, user);
            Assert.Contains(John, logged);
            Assert.Equal(4, logged.Length);   // Maria, Aiko, John and Hana
            // The engine also records in the settings that the config was sent.
            Assert.True(engine.User(user).IsConfigSent);
        }

        [Fact]
        public void NextSyncNowSendsOnlyWhatChangedAndDeletesWhatLeftTheScope()
        {
            // The original database text is kept so the finally block can undo the changes below.
            string user = Active(engine.AddUser()), pad = File.ReadAllText(engine.Pad);
            // The first sync sends the full rebuild; the number of bodies after it is the
            // baseline.
            Run(engine, "MUPSyncNow", user);
            int sent = EngineFixture.Received(user, "update").Length;
            try
            {
                Act(act =>
                {
                    var john = act["contacts"].First(c => (string)c["id"] == John)["fields"];
                    // Changing the company and moving the edit date to now makes the contact count
                    // as modified.
                    john["COMPANYNAME"] = "Smith Trading"; john["EDITDATE"] = DateTime.Now.ToString("s");
                    foreach (var g in act["groups"])
                        ((Newtonsoft.Json.Linq.JArray)g["contacts"]).Where(c => (string)c == Maria).ToList().ForEach(c => c.Remove());
                });
                Run(engine, "MUPSyncNow", user);
            }
            finally { File.WriteAllText(engine.Pad, pad); }

            string[] updates = EngineFixture.Received(user, "update");
            var chunk = Newtonsoft.Json.Linq.JObject.Parse(updates.Last());
            // The second sync adds exactly one body: an incremental one, with flush false.
            Assert.Equal(sent + 1, updates.Length);
            Assert.False((bool)chunk["flush"]);
            var contacts = chunk["contacts"].ToDictionary(c => (string)c["id"], c => (string)c["updateType"]);
            // Modified contacts come as "M", contacts that left the scope as "D", and unchanged
            // contacts not at all.
            Assert.Equal("M", contacts[John]);
            Assert.Equal("D", contacts[Maria]);
            Assert.False(contacts.ContainsKey(Aiko));
            Assert.Contains("Smith Trading", updates.Last());
        }

        [Fact]
        public void ReviewReportsCountsAndSizesToTheConsole()
        {
            // A review does not need a paid account, so the user stays unpaid.
            string user = engine.AddUser();
            // Puts a copy of the current settings under review.pelteria in the install folder.
            File.Copy(ConfigurationMgr.GetSettingsFileName(), InstallDirFixture.Dir + "review.pelteria", true);
            // The counts come from the summary of the first ReviewData message.
            var review = Run(engine, "MUPReviewData", user).First(m => m.Key == "ReviewData").Value.SyncSummary;
            Assert.True(review.ContactCount >= 3);
            Assert.True(review.ContactSize > 0 && review.ActivityCount > 0);
            // A review only measures; it sends no update to the server.
            Assert.Empty(EngineFixture.Received(user, "update"));
        }

        [Fact]
        public void SendAllDataRebuildsTheHandheld()
        {
            string user = Active(engine.AddUser());
            // A send-all on a fresh account gives a single body that rebuilds the handheld: flush
            // is set and every contact is new ("N").
            Run(engine, "MUPSendAllData", user);
            var chunk = Newtonsoft.Json.Linq.JObject.Parse(EngineFixture.Received(user, "update").Single());
            Assert.True((bool)chunk["flush"]);
            Assert.All(chunk["contacts"], c => Assert.Equal("N", (string)c["updateType"]));
            Assert.Contains(chunk["contacts"], c => (string)c["id"] == Maria && (string)c["company"] != null);
        }

        [Fact]
        public void SendAllActivitiesSendsTheActivitiesOfTheContactsAgain()
        {
            string user = Active(engine.AddUser());
            // The sync comes first so the account has contacts, whose activities are then sent
            // again.
            Run(engine, "MUPSyncNow", user);
            Run(engine, "MUPSendAllActivities", user);
            var chunk = Newtonsoft.Json.Linq.JObject.Parse(EngineFixture.Received(user, "update").Last());
            // flushActivities marks a rebuild of activities; each contact carries its activities
            // again, marked new.
            Assert.True((bool)chunk["flushActivities"]);
            Assert.All(chunk["contacts"], c => Assert.NotEmpty(c["activities"]));
            Assert.Contains(chunk["contacts"].SelectMany(c => c["activities"]), a => (string)a["regarding"] == "Product demo" && (string)a["updateType"] == "N");
        }

        [Fact]
        public void EraseDataOnHandheldSendsAnEmptyRebuildAndForgetsTheUser()
        {
            string user = Active(engine.AddUser());
            Run(engine, "MUPSyncNow", user);
            // The erase request is set in the settings, as the console would, and is carried out
            // by the next Sync Now.
            engine.Settings(cfg => cfg.DBSettingsList[0].GetUserByPELTERIAName(user).SyncModeUIRequest = SyncModeUIRequest.EraseDataOnHandheld);
            Assert.Contains(Run(engine, "MUPSyncNow", user), m => m.Value.Notification == ProcessingType.SyncStatusInfoDataEraseRequestSending);

            var chunk = Newtonsoft.Json.Linq.JObject.Parse(EngineFixture.Received(user, "update").Last());
            // The erase is sent as a flush with no contacts; the engine also clears the user's
            // sync-log entries and turns auto-sync off.
            Assert.True((bool)chunk["flush"]);
            Assert.Empty(chunk["contacts"]);
            SyncLogger log = SyncLoggerFactory.CreateSyncLogger();
            log.Connect();
            Assert.Empty(log.GetContactGUIDs(EngineFixture.Chris, engine.Db, user));
            Assert.False(engine.User(user).SyncON);
        }

        /// <summary>
        /// The console's Erase Data on Handheld: the maintenance form marks the ticked user, the console saves and asks
        /// for a Sync Now (MainController.EraseData), and the engine sends the erase.
        /// </summary>
        [Fact]
        public void ConsolesEraseDataOnHandheldReachesTheServerAsAnEmptyRebuild()
        {
            // The first sync gives the handheld data to erase.
            string user = Active(engine.AddUser());
            Run(engine, "MUPSyncNow", user);
            ConfigurationMgr cfg = ConfigurationMgr.loadConfigurationFromXML(false);
            // The maintenance form edits the user objects of the loaded settings in memory; they
            // are saved below before the Sync Now.
            var form = new MaintenanceForm("EraseData", cfg.DBSettingsList);
            ListView users = ConsoleTests.F<ListView>(form, "lvMaintenance");
            // Each step is retried until it returns true: first tick the user's row, then press OK
            // once it is enabled.
            Assert.Equal(DialogResult.OK, ConsoleTests.RunModal(form,
                () => { users.Items.Cast<ListViewItem>().Single(i => ((PELTERIAUser)i.Tag).PELTERIAUserName == user).Checked = true; return true; },
                () => { Button ok = ConsoleTests.F<Button>(form, "btnOKNext"); if (!ok.Enabled) return false; ok.PerformClick(); return true; }));
            cfg.SaveConfigurationToXML(ConfigurationMgr.GetSettingsFileName());
            Assert.Contains(ConsoleSyncNow(engine, user), m => m.Notification == ProcessingType.SyncStatusInfoDataEraseRequestSending);

            var chunk = Newtonsoft.Json.Linq.JObject.Parse(EngineFixture.Received(user, "update").Last());
            Assert.True((bool)chunk["flush"]);
            Assert.Empty(chunk["contacts"]);
        }

        [Fact]
        public void ScheduledSyncRunsFromTheTimerForUsersOnAutoSync()
        {
            // Auto-sync is on for this user; an interval of 0 lets the timer start a sync without
            // waiting.
            string user = Active(engine.AddUser(u => u.SyncON = true));
            engine.Settings(cfg => ((PELTERIAAppSettingsMUP)cfg.AppSettings).SyncSchedule.Hours = 0);
            try
            {
                // Polls for up to 90 s for the first update body from the timed sync.
                for (int i = 0; i < 900 && EngineFixture.Received(user, "update").Length == 0; i++) Thread.Sleep(100);
                Assert.NotEmpty(EngineFixture.Received(user, "update"));
            }
            finally
            {
                // Lets the running sync finish, then restores the interval and turns auto-sync off
                // so the timer leaves other tests alone.
                EngineFixture.WaitEngine();
                engine.Settings(cfg => { ((PELTERIAAppSettingsMUP)cfg.AppSettings).SyncSchedule.Hours = 100000; cfg.DBSettingsList[0].GetUserByPELTERIAName(user).SyncON = false; });
            }
        }

        [Fact]
        public void DailySummaryIsMailedToTheUsersList()
        {
            // The daily summary goes to the user's own address list, which AddUser saves before
            // the summary timer runs.
            string user = engine.AddUser(u =>
            {
                u.EnableDailyAlerts = true;
                u.DailyAlerts = new EmailDailyAlerts { SendAlerts = true, SendToList = new[] { "chris@example.com" } };
            });
            // Both copies are loaded before the mail is sent, so neither holds the send time the
            // engine records.
            ConfigurationMgr console = ConfigurationMgr.GetConfiguration();     // the console's settings, read before the summary went
            ConfigurationMgr sync = ConfigurationMgr.GetConfiguration();        // and a sync's, ending after it
            string mail = engine.WaitMail("Daily summary of " + user, 90);
            Assert.NotNull(mail);
            Assert.Contains("RCPT TO:<chris@example.com>", mail);
            Assert.Contains("Activities today", mail);
            // The engine records the send time after mailing; waits up to 5 s for it to reach the
            // file.
            for (int i = 0; i < 50 && engine.User(user).DailyAlerts.LastTimeDailyAlertSent.Date != DateTime.Today; i++) Thread.Sleep(100);
            Assert.Equal(DateTime.Today, engine.User(user).DailyAlerts.LastTimeDailyAlertSent.Date);
            // Writes the older copy to the .tmp file and saves it the way the engine does when a
            // user's sync ends.
            sync.SaveConfigurationToXML(ConfigurationMgr.GetSettingsFileName() + ".tmp");    // as the sync manager's user sync ends
            sync.SaveConfigurationFromSE(false, false, PELTERIAPlusType.None, false, false, false);
            // Then saves the console's older copy; neither save may put back an earlier send time,
            // so the summary is not due again today.
            console.SaveConfigurationFromUI(false);     // a console save later that day keeps the send time: not due again
            Assert.Equal(DateTime.Today, engine.User(user).DailyAlerts.LastTimeDailyAlertSent.Date);
            Assert.False(PELTERIADailyAlertTimer.IsUserDailyAlertsScheduled(engine.User(user)));
        }

        /// <summary>
        /// The user wizard's daily summary link (the Act! user page, as the console's task panel opens it) adds an
        /// address; the console saves it and the engine mails the user's daily summary there.
        /// </summary>
        [Fact]
        public void DailySummaryAddressAddedInTheUserWizardIsMailed()
        {
            // Runs the user wizard on the console's controller with fresh settings; the
            // controller's settings and cache are restored in the finally block.
            string user = engine.AddUser();
            MainController mc = MainController.GetInstance();
            ConfigurationMgr console = mc.ConfigurationManager;
            mc.ConfigurationManager = ConfigurationMgr.GetConfiguration();
            mc.CreateDatabaseCacheRegistry();
            HHCDBSettings db = mc.ConfigurationManager.DBSettingsList[0], saved;
            UserWizardForm w = null;
            MUPAddEmailForm add = null;
            int step = 0, ticks = 0;
            // Steps run in order from a form timer while the wizard is modal; each is retried
            // until it returns true.
            Func<bool>[] steps =
            {
                () => (w = Application.OpenForms.OfType<UserWizardForm>().FirstOrDefault(f => f.Visible)) != null,
                () => { ConsoleTests.F<CheckBox>(w, "cbEnableDailyAlerts").Checked = true; LinkLabel l = ConsoleTests.F<LinkLabel>(w, "llDailyAlerts");
                        // The protected OnLinkClicked is called through reflection and posted with
                        // BeginInvoke, so the modal dialog it opens does not block this timer
                        // tick.
                        w.BeginInvoke((Action)(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(l, new object[] { new LinkLabelLinkClickedEventArgs(l.Links[0]) }))); return true; },
                () => (add = Application.OpenForms.OfType<MUPAddEmailForm>().FirstOrDefault(f => f.Visible)) != null,
                () => { ConsoleTests.F<TextBox>(add, "tbEmailAddress").Text = "summary@example.com"; return true; },
                () => { Button ok = ConsoleTests.F<Button>(add, "btnOKNext"); if (!ok.Enabled) return false; add.BeginInvoke((Action)ok.PerformClick); return true; },
                () => { Button ok = ConsoleTests.F<Button>(w, "btnOKNext"); if (add.Visible || !ok.Enabled) return false; w.BeginInvoke((Action)ok.PerformClick); return true; },
            };
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // After 600 ticks, about a minute, every open form is closed, newest first, so a
                // stuck wizard ends and the test fails instead of hanging.
                if (++ticks > 600) foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToArray()) f.Close();
                else if (step < steps.Length && steps[step]()) step++;
            };
            timer.Start();
            try
            {
                // The wizard opens on the database-account page; it returns the changed database
                // settings, or null when cancelled.
                saved = WizardHelper.RunUserWizardAsDialog(DTOUserWizardDataFactory.GetDTOUserWizardDataForUser(db.GetUserByPELTERIAName(user), db), (int)UserWizardState.DBAccount, mc);
                Assert.NotNull(saved);
                // The console replaces the database list and raises ConfigurationUpdated; an empty
                // handler is attached first so the event has a subscriber.
                mc.ConfigurationManager.DBSettingsList = new[] { saved };   // as the console's Act! user link does
                mc.ConfigurationUpdated += (s, e) => { };
                mc.OnConfigurationUpdated(new ControllerDataUpdatedArgs("DBUserInfoChanged"));
            }
            finally { timer.Dispose(); mc.ConfigurationManager = console; mc.CreateDatabaseCacheRegistry(); }

            // The address added in the wizard must have reached the settings file the engine
            // reads.
            Assert.Equal(new[] { "summary@example.com" }, engine.User(user).DailyAlerts.SendToList);
            string mail = engine.WaitMail("Daily summary of " + user, 90);
            Assert.NotNull(mail);
            Assert.Contains("RCPT TO:<summary@example.com>", mail);
        }

        [Fact]
        public void StatusAlertIsMailedAfterASyncWhenDue()
        {
            // A minimum-value last send time makes the status alert due at once.
            engine.Settings(cfg => ((PELTERIAAppSettingsMUP)cfg.AppSettings).StatusAlerts.LastTimeStatusAlertSent = DateTime.MinValue);
            // Clears earlier mails so only a mail from this sync can match.
            lock (engine.Mails) engine.Mails.Clear();
            Run(engine, "MUPSyncNow", engine.AddUser());
            string mail = engine.WaitMail("PELTERIA status alert");
            Assert.NotNull(mail);
            Assert.Contains(engine.Db, mail);
            // After sending, the engine stores today's date as the last status-alert time.
            Assert.Equal(DateTime.Today, ((PELTERIAAppSettingsMUP)ConfigurationMgr.loadConfigurationFromXML(false).AppSettings).StatusAlerts.LastTimeStatusAlertSent.Date);
        }

        /// <summary>
        /// The console's main window on the shared MainController, as HHCMUP.Main starts it: Sync Now of the selected
        /// user reaches the engine and the grid shows the result; data info shows the engine's review of that user.
        /// </summary>
        [Fact]
        public void MainWindowSyncsTheSelectedUserAndReviewsItsDataThroughTheEngine()
        {
            string user = Active(engine.AddUser());
            // Disposes any controller left by an earlier test and clears the singleton, so the
            // window gets a new controller listening on the console's queue.
            FieldInfo single = typeof(MainController).GetField("mcSingleInstance", BindingFlags.NonPublic | BindingFlags.Static);
            ((MainController)single.GetValue(null))?.Dispose();     // a controller left by other tests listens on the console's queue
            single.SetValue(null, null);
            MainController.GetInstance().StartConnectionManager();
            var form = new MainForm(MainController.GetInstance());
            DataGrid grid = ConsoleTests.F<DataGrid>(form, "dgUserAccounts");
            DataRow row = null;
            // Finds the grid row of this user, selects it so commands act on it, and keeps the
            // DataRow for the checks after the window closes.
            Func<DataRow> find = () => { var view = (DataView)grid.DataSource; int i = Enumerable.Range(0, view.Count).Single(n => user.Equals(view[n]["PELTERIAUserName"])); grid.CurrentRowIndex = i; return row = view[i].Row; };
            int reviewed = 0;
            // Refreshes a command's enabled state and runs it on the window's thread when enabled;
            // returning the state makes the step retry until the command is available.
            Func<string, Func<bool>> command = tag => () =>
            {
                Command c = ConsoleTests.F<CommandManager>(form, "m_cmdMgr").Commands[tag];
                c.ProcessUpdates();
                if (c.Enabled) form.BeginInvoke((Action)c.Execute);
                return c.Enabled;
            };
            try
            {
                // Steps: wait for the data to load, select the user, Sync Now, wait for Success,
                // open data info, read the reviewed contact count once progress is gone, then
                // close the window.
                ConsoleTests.RunModal(form, 2400,
                    () => grid.DataSource is DataView,     // the login form loads the database and closes (no console password)
                    () => find() != null,
                    command("UserSyncNow"),
                    () => "Success".Equals(find()["LastSyncResult"]),
                    command("SyncDataInfo"),
                    () => { Form d = Application.OpenForms.OfType<DBDetailsForm>().FirstOrDefault(); if (d == null || WinUI.Forms.ProgressForm.progressForm != null || !int.TryParse(ConsoleTests.F<Label>(d, "lblContactsNo").Text, out reviewed) || reviewed == 0) return false; d.Close(); return true; },
                    () => { form.BeginInvoke((Action)form.Close); return true; },
                    () => { Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"); if (box != null) { box.DialogResult = DialogResult.No; box.Close(); } return false; });
            }
            finally { single.SetValue(null, null); }
            // The sync display text is shown if the result is not Success.
            Assert.True("Success".Equals(row["LastSyncResult"]), ConsoleTests.F<TextBox>(form, "tbSyncDisplay").Text);
            Assert.NotEqual("Not Set", row["LastTimeSynced"]);
            Assert.NotEmpty(EngineFixture.Received(user, "update"));
            Assert.True(reviewed >= 3);
        }

        /// <summary>
        /// Cancel Sync of the main window while the console's controller has a sync in process (Sync Now was sent) and
        /// the engine's SyncInProcess registry value reads 0, as the console's process sees it under Mono: the console
        /// asks, and Yes sends the cancel to the engine instead of answering "Syncing is not in process.".
        /// </summary>
        [Fact]
        public void CancelSyncWhileTheConsoleSyncsAsksAndSendsTheCancel()
        {
            engine.AddUser();
            // Disposes any controller left by an earlier test so this window's controller is the
            // one listening on the console's queue.
            FieldInfo single = typeof(MainController).GetField("mcSingleInstance", BindingFlags.NonPublic | BindingFlags.Static);
            ((MainController)single.GetValue(null))?.Dispose();     // a controller left by other tests listens on the console's queue
            single.SetValue(null, null);
            MainController controller = MainController.GetInstance();
            controller.StartConnectionManager();
            var form = new MainForm(controller);
            string asked = null;
            // Waits for a message box whose text contains the given words, records the text and
            // presses its first button, which is Yes.
            Func<string, bool> answer = text =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null || !ConsoleTests.F<string>(box, "msgbox_text").Contains(text)) return false;
                asked = ConsoleTests.F<string>(box, "msgbox_text");
                ((Button[])box.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box))[0].PerformClick();
                return true;
            };
            try
            {
                // Steps: wait for data, set the registry value to 0 while the controller marks a
                // sync in process, choose Cancel Sync, answer the prompt, close the window, then
                // decline any later boxes.
                ConsoleTests.RunModal(form, 600,
                    () => ConsoleTests.F<DataGrid>(form, "dgUserAccounts").DataSource is DataView,
                    () => { GlobalUtils.setRegistryValue("Software\\MelneBex\\PELTERIA", "SyncInProcess", 0); controller.SetSyncInProcess(true); return true; },
                    () => { form.BeginInvoke((Action)ConsoleTests.F<ToolStripMenuItem>(form, "cancelSyncToolStripMenuItem").PerformClick); return true; },
                    () => answer("in process") || answer("cancel the sync"),
                    () => { form.BeginInvoke((Action)form.Close); return true; },
                    () => { Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"); if (box != null) { box.DialogResult = DialogResult.No; box.Close(); } return false; });
            }
            finally { single.SetValue(null, null); }
            // The recorded text must be the cancel question; had the console said syncing is not
            // in process, that text would be recorded and the check would fail.
            Assert.Equal("Do you really want to cancel the sync process? Some data may be lost.", asked);
            // Answering Yes leaves the controller's sync no longer in process.
            Assert.False(controller.IsSyncInProcess);
        }
    }
}
