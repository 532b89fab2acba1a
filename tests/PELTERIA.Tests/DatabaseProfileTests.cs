/*
 * Tests of the console's WinForms dialogs that drive each modal dialog through its real message
 * loop while the test thread stays blocked in ShowDialog. Drive opens the dialog and uses a timer
 * to post small step functions one at a time. It answers every message box and records its text,
 * and it collects any exception a step or a UI handler throws. The reflection helpers find
 * controls by name, click buttons, run commands and call non-public handlers. Every test shares
 * the one MainController of the process: Example configures it, Saved writes its settings file,
 * and Dispose empties it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.WinUI.Forms;
using MelneBex.PELTERIA.WinUI.Wizard;
using PELTERIA.Tests;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using ProgressForm = MelneBex.PELTERIA.WinUI.Forms.ProgressForm;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>The console's database, multiple users and profile dialogs, driven as the user would, over the example ACT! database.</summary>
    public class DatabaseProfileTests : IClassFixture<ExampleDatabaseFixture>, IDisposable
    {
        readonly ExampleDatabaseFixture db;
        /// <summary>
        /// One instance per process, so settings and caches left by one test are seen by the next
        /// unless Dispose resets them.
        /// </summary>
        readonly MainController main = MainController.GetInstance();
        /// <summary>
        /// Filled by Drive with the text of each message box it answers; the tests assert on how
        /// many refusals it holds and what they say.
        /// </summary>
        readonly List<string> messages = new List<string>();
        /// <summary>
        /// Set by a failing step, by an action posted with Later, or by a timer tick that picks up
        /// uiFailure; Drive rethrows it once show() returns.
        /// </summary>
        Exception failure;
        /// <summary>
        /// Static because the ThreadException handler is attached once for the whole class; the
        /// next timer tick moves it into failure.
        /// </summary>
        static Exception uiFailure;

        // an exception a dialog's event handler lets out fails the test (instead of Mono's exception dialog)
        static DatabaseProfileTests() { Application.ThreadException += (s, e) => uiFailure = e.Exception; }

        public DatabaseProfileTests(ExampleDatabaseFixture db)
        {
            this.db = db;
            // Fixes the message language, and the culture the database wizard stores, which the
            // first test expects to be en-US.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            main.ConfigurationUpdated -= OnSaved;       // the console's main form listens to every change
            // Removing the handler first keeps exactly one subscription, although every test
            // builds a new instance around the same controller.
            main.ConfigurationUpdated += OnSaved;
            main.ConfigurationManager.AppSettings.PELTERIAServer = "https://mware.example/ws2007/";
        }

        static void OnSaved(object sender, ControllerDataUpdatedArgs e) { }

        /// <summary>
        /// xUnit calls this after each test method, because each test runs on a fresh instance of
        /// the class.
        /// </summary>
        public void Dispose()       // the MainController is one per process: leave it without databases
        {
            main.ConfigurationManager.DBSettingsList = new HHCDBSettings[0];
            // Rebuilding the registry from the empty list drops the cache of the example database
            // that the last test loaded.
            main.CreateDatabaseCacheRegistry();
        }

        /// <summary>The example database as the only one configured, its cache loaded (as after the console's login).</summary>
        HHCDBSettings Example()
        {
            // The settings come from the database wizard's own data object, so they match what the
            // wizard would produce for the fixture's file and admin login.
            var settings = new DTODBWizardData { DatabaseFileName = db.PadPath, AdminUserName = "Admin", AdminPassword = new Password("Admin123") }.CreateDBSettings();
            main.ConfigurationManager.DBSettingsList = new[] { settings };
            // Without this step GetDBCache has no entry for the database, and dialogs that list
            // its users or fields would have nothing to show.
            main.CreateDatabaseCacheRegistry();
            return settings;
        }

        /// <summary>What the console's main form does after a dialog's OK: settings.pelteria is saved; returns its text.</summary>
        string Saved(string change)
        {
            // Raising the event runs the same save that follows a dialog's OK, with the change
            // name passed through as the event argument.
            main.OnConfigurationUpdated(new ControllerDataUpdatedArgs(change));
            // The file is read back from the install directory the fixture set up, so a test can
            // check what was really written.
            return File.ReadAllText(Path.Combine(InstallDirFixture.Dir, "settings.pelteria"));
        }

        // Runs show() (it opens a modal dialog) and, from the message loop, one step at a time; a step returns false
        // to be tried again. Message boxes are answered Yes/OK and their text kept in messages.
        T Drive<T>(Func<T> show, params Func<bool>[] steps)
        {
            // ticks only advances on ticks when no message box is open; at 50 ms a tick, 600 of
            // them is about 30 seconds before the driver gives up.
            int step = 0, ticks = 0;
            // True while a step or an abort has been posted but has not run yet, so at most one of
            // them is waiting in the queue at a time.
            bool busy = false;
            failure = null;
            var pump = new Control();
            // Creating the handle on the test thread lets pump.BeginInvoke post work to this
            // thread's message loop, which ShowDialog keeps running.
            pump.CreateControl();
            // A WinForms timer ticks on the creating thread's message loop, so it keeps firing
            // inside the modal loop that show() enters.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (uiFailure != null) { failure = uiFailure; uiFailure = null; }
                // Message boxes are found by the type name of the framework's internal form, and
                // the last one opened is answered first.
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    // The text and buttons are read from private fields of that form, because it
                    // exposes no public API for them.
                    messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    ((Button[])box.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box))[0].PerformClick();
                }
                else if (++ticks > 600 || failure != null)
                {
                    if (!busy)      // closed from the message loop: a dialog asking on its way out is answered here
                    {
                        busy = true;
                        // Any progress form is closed first, since it is shown on a thread of its
                        // own and is not one of the modal forms aborted below.
                        ProgressForm.CloseForm();
                        Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !(f is ProgressForm));
                        // busy is cleared only after the abort has run, so one nested modal form
                        // closes per tick; with no modal form left busy stays true and nothing
                        // more is posted.
                        if (top != null) pump.BeginInvoke(new MethodInvoker(() => { top.DialogResult = DialogResult.Abort; busy = false; }));
                    }
                }
                else if (!busy && step < steps.Length)
                {
                    busy = true;
                    // Posting the step makes it run after this tick handler returns, so a step
                    // never runs inside the handler while it is still scanning forms.
                    pump.BeginInvoke(new MethodInvoker(() =>
                    {
                        // A step that returns false is tried again on a later tick, which makes it
                        // a wait; an exception sets failure, and the next tick starts aborting the
                        // dialogs.
                        try { if (steps[step]()) step++; }
                        catch (Exception ex) { failure = ex; }
                        finally { busy = false; }
                    }));
                }
            };
            timer.Start();
            try
            {
                // Blocks until the outermost dialog closes; every step runs from inside this call.
                T result = show();
                // The step index and the collected message texts go into the exception, so a
                // failed run shows how far it got.
                if (failure != null) throw new Exception("step " + step + " failed; messages: " + string.Join(" | ", messages), failure);
                // Catches a dialog that closed before all its steps ran, for example after a
                // button closed it too early.
                Assert.True(step == steps.Length, "stopped at step " + step + "; messages: " + string.Join(" | ", messages));
                return result;
            }
            finally { timer.Dispose(); pump.Dispose(); }
        }

        /// <summary>Runs an action that opens a modal dialog once the current step has returned.</summary>
        bool Later(Control form, Action action)
        {
            // The action runs after the current step has returned and cleared busy; opening a
            // modal dialog straight from a step would leave busy set until that dialog closed, and
            // no later step could run.
            form.BeginInvoke(new MethodInvoker(() => { try { action(); } catch (Exception ex) { failure = ex; } }));
            return true;
        }

        static F Open<F>() where F : Form
        {
            // Only visible forms count, so a null result also means the dialog has closed; the
            // step that waits on it retries until then.
            return Application.OpenForms.OfType<F>().LastOrDefault(f => f.Visible);
        }

        static C Get<C>(Control form, string name) where C : Control
        {
            // Find searches nested containers too, and Single throws on zero or several matches,
            // so a renamed control fails loudly.
            return (C)form.Controls.Find(name, true).Single();
        }

        static object Call(object target, string method, params object[] args)
        {
            // GetMethod never returns private methods declared on a base type, so each type in the
            // chain is searched with DeclaredOnly.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                // The first type in the chain that declares a method with this name wins;
                // overloads in that one type would make GetMethod throw.
                if (m != null) return m.Invoke(target, args);
            }
            throw new MissingMethodException(method);
        }

        static bool Click(Control form, string button)
        {
            Button b = Get<Button>(form, button);
            // Returning false on a disabled or hidden button makes Drive retry, so a click also
            // waits until the button becomes usable.
            if (!b.Enabled || !b.Visible) return false;
            b.PerformClick();
            return true;
        }

        static void Command(Form form, string tag)
        {
            // The command manager is a non-public property declared on BaseDialogForm, so it is
            // read through that type and not through the form's own type.
            var commands = (MelneBex.CommandManagement.CommandManager)typeof(MelneBex.PELTERIA.WinUI.BaseForms.BaseDialogForm)
                .GetProperty("CommandManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form, null);
            // Running a command by its tag does what the matching menu or toolbar item would do.
            commands.Commands[tag].Execute();
        }

        static string ErrorOf(Form form, string control)
        {
            var ep = (ErrorProvider)typeof(MelneBex.PELTERIA.WinUI.BaseForms.BaseDialogForm).GetField("epDialogErrorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            // GetError returns the text set for that control; the tests expect it to be non-empty
            // when the dialog refuses the value.
            return ep.GetError(form.Controls.Find(control, true).Single());
        }

        [Fact]
        public void DatabaseWizardAddsDatabaseRefusingEmptyFieldsAndWrongPassword()
        {
            // Starts with no configured databases, so the wizard adds the example database as the
            // only one.
            main.ConfigurationManager.DBSettingsList = new HHCDBSettings[0];
            DatabaseWizardForm w = null;
            HHCDBSettings added = Drive(() => WizardHelper.RunDatabaseWizard(new DTODBWizardData(), main),
                () => (w = Open<DatabaseWizardForm>()) != null && Click(w, "btnOKNext"),   // welcome
                () => !Get<Button>(w, "btnOKNext").Enabled,                                // no database, no login: Next waits
                () => { Get<TextBox>(w, "tbDatabase").Text = db.PadPath; Get<TextBox>(w, "tbDBUserName").Text = "Admin"; Get<TextBox>(w, "tbDBPassword").Text = "wrong"; return true; },
                () => Click(w, "btnOKNext"),
                () => { Assert.True(Get<Panel>(w, "pnlAddDatabase").Visible); Assert.NotEqual("", ErrorOf(w, "tbDBPassword")); return true; },
                () => { Get<TextBox>(w, "tbDBPassword").Text = "Admin123"; return Click(w, "btnOKNext"); },
                () => Get<TextBox>(w, "tbDBSummaryUserName").Text == "Admin" && Click(w, "btnOKNext"));

            // The returned settings must hold the file name and the password that was corrected in
            // the last step, not the wrong one.
            Assert.Equal(db.PadPath, added.DatabaseFileName);
            Assert.Equal("Admin123", added.AdminPassword.getDecryptedText());
            // A non-empty field list shows that adding the database also loaded its cache under
            // the name Example.
            Assert.NotEmpty(main.GetDBCache("Example").DTOFieldInfoList);
            Assert.Equal("en-US", added.CultureInfoName);
        }

        [Fact]
        public void DatabaseSummaryEditsScheduleAndEmailAccountThenTheDatabaseIsRemoved()
        {
            Example();
            // The form is built before Drive so its list can be fetched; it is only shown inside
            // Drive.
            var form = new SelectDatabaseForm(main);
            var list = Get<ListView>(form, "lvDatabases");
            DatabaseWizardForm w = null;
            SyncScheduleForm schedule = null;
            MUPEmailSettingsForm email = null;
            DialogResult result = Drive(() => form.ShowDialog(),
                () => { if (!form.Visible) return false; list.Items[0].Selected = true; return true; },
                () => Get<Button>(form, "btnEdit").Enabled && Later(form, () => Click(form, "btnEdit")),
                () => (w = Open<DatabaseWizardForm>()) != null && Later(w, () => Call(w, "OnSyncScheduleChange_LinkClicked", null, null)),
                () => (schedule = Open<SyncScheduleForm>()) != null,
                () => { Get<ComboBox>(schedule, "cmbWeekends").SelectedValue = 720; return Click(schedule, "btnOKNext"); },
                () => Open<SyncScheduleForm>() == null && Later(w, () => Call(w, "llDbEmailSettings_LinkClicked", null, null)),
                () => (email = Open<MUPEmailSettingsForm>()) != null,
                () =>
                {
                    Get<TextBox>(email, "txtSMTPServer").Text = "127.0.0.1";
                    Get<TextBox>(email, "txtSMTPPort").Text = "2525";     // the local SMTP server (.ci/run)
                    Get<TextBox>(email, "txtUsername").Text = "alerts";
                    Get<TextBox>(email, "txtPassword").Text = "secret";
                    Get<TextBox>(email, "txtFromName").Text = "PELTERIA Admin";
                    Get<TextBox>(email, "txtFromEMail").Text = "admin@example.com";
                    return Click(email, "btnTestEMail");       // sends the test e-mail; OK waits for it
                },
                () => Click(email, "btnOKNext"),
                () => Open<MUPEmailSettingsForm>() == null && Click(w, "btnOKNext"),
                () => Open<DatabaseWizardForm>() == null && Click(form, "btnOKNext"));

            // OK only comes from the last step, after both nested dialogs and the wizard have
            // closed.
            Assert.Equal(DialogResult.OK, result);
            HHCDBSettings edited = main.ConfigurationManager.DBSettingsList.Single();
            // 720 is the value the schedule step put into the weekend combo box, and it must reach
            // the stored sync schedule.
            Assert.Equal(720, edited.SyncConfig.HHSyncSchedule.weekend);
            Assert.Equal("127.0.0.1", edited.EmailSettings.SmtpServer);
            // The check on the saved text shows that the e-mail settings reach the file and not
            // only the object in memory.
            string saved = Saved("ManageDatabases");
            Assert.Contains("PELTERIA Admin", saved);

            // A fresh form is needed, because the first one has already closed with OK.
            form = new SelectDatabaseForm(main);
            list = Get<ListView>(form, "lvDatabases");
            result = Drive(() => form.ShowDialog(),
                () => { if (!form.Visible) return false; list.Items[0].Selected = true; return true; },
                () => Click(form, "btnDelete"),    // confirmed Yes
                () => list.Items.Count == 0 && Click(form, "btnOKNext"));
            Assert.Equal(DialogResult.OK, result);
            // Deleting in the dialog and pressing OK must remove the database from the controller,
            // and from the file written afterwards.
            Assert.Empty(main.ConfigurationManager.DBSettingsList);
            Assert.DoesNotContain(db.PadPath, Saved("ManageDatabases"));
        }

        [Fact]
        public void AdminLoginChangesOnlyWithTheRightPassword()
        {
            Example();
            DatabaseWizardForm w = null;
            // Opens the wizard straight on its admin login page instead of its welcome page.
            HHCDBSettings changed = Drive(() => WizardHelper.RunDatabaseWizardAsDialog(new DTODBWizardData(), (int)DBWizardState.ChangeDBAdminLogin, main),
                () => (w = Open<DatabaseWizardForm>()) != null && Get<Panel>(w, "pnlChangeDBAdmin").Visible,
                () => { Get<TextBox>(w, "tbAdmin").Text = "Chris"; Get<TextBox>(w, "tbAdminPassword").Text = "wrong"; return Click(w, "btnTestLogin"); },
                () => Click(w, "btnOKNext"),
                () => { Assert.NotEqual("", ErrorOf(w, "tbAdmin")); Get<TextBox>(w, "tbAdminPassword").Text = "chris1"; return Click(w, "btnOKNext"); });

            // The name must be changed both in the returned settings and in the controller's
            // configured database list.
            Assert.Equal("Chris", changed.AdminUserName);
            Assert.Equal("Chris", main.ConfigurationManager.DBSettingsList[0].AdminUserName);
            Assert.Contains("<AdminUserName>Chris</AdminUserName>", Saved("DBUserInfoChanged"));
        }
        static string ServerAccount()
        {
            // Guid format N is 32 hex digits, so the name is unique for each call, and all its
            // characters are safe inside the hand-built JSON.
            string user = "p10-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var wc = new System.Net.WebClient())
            {
                wc.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                // UploadString sends a POST, creating the account on the local sync server so the
                // wizard's checks against the server can accept it.
                wc.UploadString("http://127.0.0.1:8444/accounts", "{\"userName\":\"" + user + "\",\"password\":\"pw1\"}");
            }
            return user;
        }

        [Fact]
        public void MultipleUsersWizardAddsThreeUsersWithDefaultsAndAProfileRefusingDuplicateSyncNames()
        {
            // The Sales profile and an already configured user are added before the wizard runs,
            // so both refusals and the profile choice can be exercised.
            HHCDBSettings example = Example();
            var sales = new SyncProfile { id = Guid.NewGuid().ToString(), Name = "Sales" };
            example.SyncProfilesList.Add(sales);
            string taken = ServerAccount();
            example.AddPELTERIAUser(new PELTERIAUser { DBUserName = "Terry", PELTERIAUserName = taken, PELTERIAPassword = new Password("pw1"), DBPassword = new Password("terry1") });
            string[] accounts = { ServerAccount(), ServerAccount(), ServerAccount() };

            MultipleUsersWizardForm w = null;
            ListView users = null;
            Func<string, string, string, bool> add = (dbUser, pwd, account) =>
            {
                var combo = Get<ComboBox>(w, "cmbDBUserName");
                // FindIndex gives -1 for an unknown database user, and setting SelectedIndex to -1
                // leaves the combo box with no selection.
                combo.SelectedIndex = combo.Items.Cast<PELTERIAUser>().ToList().FindIndex(u => u.DBUserName == dbUser);
                Get<TextBox>(w, "tbDBPassword").Text = pwd;
                Get<TextBox>(w, "tbPELTERIAUserName").Text = account;
                Get<TextBox>(w, "tbPELTERIAPassword").Text = "pw1";
                return true;
            };
            HHCDBSettings result = Drive(() => WizardHelper.RunMultipleUsersWizard(new DTOMultipleUsersWizardData(), main),
                () => (w = Open<MultipleUsersWizardForm>()) != null && Click(w, "btnOKNext"),    // welcome
                () => { Get<TextBox>(w, "tbDatabase").Text = db.PadPath; Get<TextBox>(w, "tbDBAdminUserName").Text = "Admin"; Get<TextBox>(w, "tbDBAdminPassword").Text = "Admin123"; return Click(w, "btnOKNext"); },
                () => (users = Get<ListView>(w, "lvUsers")).Visible && add("Admin", "Admin123", accounts[0]),
                () => Click(w, "btnAdd"),
                () => users.Items.Count == 1,
                () => add("Chris", "chris1", accounts[1]),
                () => Click(w, "btnAdd"),
                () => users.Items.Count == 2,
                () => add("Dana", "dana1", accounts[1]),
                () => Click(w, "btnAdd") && users.Items.Count == 2,     // the sync name is in the list already
                () => add("Dana", "dana1", taken),
                () => Click(w, "btnAdd") && users.Items.Count == 2,      // a configured user has it
                () => add("Dana", "dana1", accounts[2]),
                () => Click(w, "btnAdd"),
                () => users.Items.Count == 3,
                () => Click(w, "btnOKNext"),
                () =>
                {
                    // The grid is filled asynchronously relative to the step, so the step waits
                    // until it holds all three new users.
                    var rows = (DTOUserProfileInfo[])Get<DataGrid>(w, "dgUserProfiles").DataSource;
                    if (rows == null || rows.Length != 3) return false;
                    // Only the third row is moved off default settings and onto the Sales profile;
                    // the first two keep their defaults.
                    rows[2].DefaultSettings = false;
                    rows[2].Profile = "Sales";
                    return Click(w, "btnOKNext");                         // finish
                });

            // The wizard must update the configured settings object in place rather than return a
            // copy.
            Assert.Same(example, result);
            Assert.Contains(messages, m => m.Contains("already set for synchronization"));
            // All four sync names must end up as users: the three new ones plus the one configured
            // before the wizard ran.
            Assert.Equal(accounts.Concat(new[] { taken }).OrderBy(n => n), result.UserList.Select(u => u.PELTERIAUserName).OrderBy(n => n));
            PELTERIAUser dana = result.UserList.Single(u => u.PELTERIAUserName == accounts[2]);
            Assert.True(dana.UseProfile);
            Assert.Equal(sales.id, dana.SyncProfileID);
            // The second new user kept default settings in the grid, so no profile is applied to
            // it.
            Assert.False(result.UserList.Single(u => u.PELTERIAUserName == accounts[1]).UseProfile);
            string saved = Saved("adduser");
            Assert.All(accounts, a => Assert.Contains(a, saved));
        }
        [Fact]
        public void LoadSettingsGivesNoteHistoryTypesWithoutIdTheDatabasesIds()
        {
            HHCDBSettings example = Example();
            // Each note history type has only a name, and its id keeps the default value until the
            // method below runs.
            var chris = new PELTERIAUser { DBUserName = "Chris", PELTERIAUserName = "chris@example.com", GroupsToSyncGUIDs = new string[0],
                NHTypesToSync = new[] { new PELTERIANoteHistoryType { name = "Note" }, new PELTERIANoteHistoryType { name = "Meeting Held" } } };
            example.AddPELTERIAUser(chris);
            // File > Load, once the loaded settings' database caches are made (its form's own state is not used)
            Call(System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainForm)), "UpdateNoteHistoriesWithNHTypeID", main);
            // The ids must be those the example database gives the two names, in the same order as
            // the list.
            Assert.Equal(new[] { 0, 2 }, Array.ConvertAll(chris.NHTypesToSync, t => t.id));
        }

        [Fact]
        public void ProfileMadeFromAUserIsRenamedGetsAMovedUserLosesAnotherAndIsRemoved()
        {
            HHCDBSettings example = Example();
            var sales = new SyncProfile { id = Guid.NewGuid().ToString(), Name = "Sales", GroupsToSyncGUIDs = new string[0], AllowExport = false };
            example.SyncProfilesList.Add(sales);
            var chris = new PELTERIAUser { DBUserName = "Chris", PELTERIAUserName = "chris@example.com", GroupsToSyncGUIDs = new string[0] };
            var dana = new PELTERIAUser { DBUserName = "Dana", PELTERIAUserName = "dana@example.com", UseProfile = true, SyncProfileID = sales.id };
            example.AddPELTERIAUser(chris);
            example.AddPELTERIAUser(dana);

            // Opening the editor for a user makes a new profile from that user's settings and
            // selects it.
            var form = new ProfileEditorForm(main, chris, "Example");       // the main form's "create profile from this user"
            var tree = Get<TreeView>(form, "tvProfiles");
            Func<string, bool> rename = name =>       // the label edit of the profile's tree node
            {
                // The rename goes through the tree's label edit box, as a user would type it, so
                // the editor's label-edit checks run.
                tree.SelectedNode.BeginEdit();
                tree.Controls.OfType<TextBox>().Single().Text = name;
                tree.SelectedNode.EndEdit(false);
                return true;
            };
            SyncProfile created = null;
            Drive(() => form.ShowDialog(),
                () => form.Visible && (created = tree.SelectedNode.Tag as SyncProfile) != null && created != sales,
                () => rename(""),
                () => rename("SALES"),
                () => rename("Field team"),
                () => Click(form, "btnOKNext"));
            // The empty name and one differing from Sales only in case are each refused with a
            // message box, so exactly two texts are collected.
            Assert.Equal(2, messages.Count);                                  // empty and repeated names refused
            Assert.Equal("Field team", created.Name);
            // The user the profile was made from must be linked to the new profile.
            Assert.Equal(created.id, chris.SyncProfileID);
            Assert.Contains("<Name>Field team</Name>", Saved("ChangeProfile"));

            form = new ProfileEditorForm(main);
            tree = Get<TreeView>(form, "tvProfiles");
            var users = Get<ListView>(form, "lvUsersProfiles");
            MoveUserToProfileForm move = null;
            AddUsersToProfileForm pick = null;
            Drive(() => form.ShowDialog(),
                () => { if (!form.Visible) return false; tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Sales"); return true; },
                () => { users.Items[0].Selected = true; return true; },
                () => Later(form, () => Command(form, "MoveUserToProfile")),
                () => (move = Open<MoveUserToProfileForm>()) != null,
                () => { var list = Get<ListBox>(move, "lbProfiles"); list.SelectedItem = list.Items.Cast<SyncProfile>().Single(p => p.Name == "Field team"); return Click(move, "btnOKNext"); },
                () => Open<MoveUserToProfileForm>() == null && users.Items.Count == 0,
                () => { tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Field team"); return users.Items.Count == 2; },
                () => Later(form, () => Command(form, "RemoveUserFromProfile")),
                () => (pick = Open<AddUsersToProfileForm>()) != null,
                () => { var list = Get<CheckedListBox>(pick, "clbUsers"); list.SetItemChecked(list.Items.IndexOf(chris), true); return true; },
                () => Click(pick, "btnOKNext"),
                () => Open<AddUsersToProfileForm>() == null && users.Items.Count == 1 && !chris.UseProfile,
                () => { Command(form, "RemoveProfile"); return true; },          // confirmed OK
                () => tree.Nodes[0].Nodes.Count == 1 && Click(form, "btnOKNext"));

            // After the second dialog's OK only the Sales profile may remain, and its settings
            // must survive the editing.
            HHCDBSettings saved = main.ConfigurationManager.DBSettingsList.Single();
            Assert.Equal("Sales", saved.SyncProfilesList.Cast<SyncProfile>().Single().Name);
            Assert.False(saved.SyncProfilesList.Cast<SyncProfile>().Single().AllowExport);    // the editor's copy keeps its restrictions
            Assert.All(saved.UserList, u => Assert.False(u.UseProfile));     // the users of the removed profile keep their own settings
            Assert.DoesNotContain("<Name>Field team</Name>", Saved("ChangeProfile"));
        }
    }
}
