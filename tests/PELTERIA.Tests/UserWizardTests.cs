/*
 * Drives the user wizard and the main window through their real controls, against the example
 * database the class fixture provides and a local HTTP service on which NewAccount creates
 * handheld accounts. Run shows the form under test and feeds it one step per timer tick. Message
 * boxes are recorded into messages and closed first, clicks are posted so a modal form they open
 * does not stall the tick, and exceptions land in the static errors list. SeedDatabase and
 * SeedUser put the example database, and a user, into the shared MainController's settings, and
 * Dispose empties them again. Tests that need a new controller reset the singleton field through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using MelneBex.CommandManagement;
using MelneBex.ControlLib;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.WinUI;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.WinUI.Forms;
using MelneBex.PELTERIA.WinUI.Wizard;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>The user wizard over the example ACT! database and the PELTERIA server stand-in, driven through its controls.</summary>
    public class UserWizardTests : IClassFixture<global::PELTERIA.Tests.ExampleDatabaseFixture>, IDisposable
    {
        /// <summary>
        /// Taken from the singleton when the test class is built; the tests that reset the
        /// singleton work on their own controller instead of this field.
        /// </summary>
        readonly MainController mc = MainController.GetInstance();
        readonly string pad;
        /// <summary>
        /// Texts of the message boxes seen during Run, in order; Said consumes them one at a time,
        /// and tests expect the list to be empty at the end.
        /// </summary>
        readonly List<string> messages = new List<string>();

        public UserWizardTests(global::PELTERIA.Tests.ExampleDatabaseFixture db)
        {
            pad = db.PadPath;
            // Fixes the UI culture so that the resource strings the assertions look up match the
            // ones the forms show.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
        }

        // the console (one per process) is left without databases, as the other tests expect it
        public void Dispose()
        {
            // An empty list plus a rebuilt cache registry drops the seeded example database, so
            // later tests start without one.
            mc.ConfigurationManager.DBSettingsList = new HHCDBSettings[0];
            mc.CreateDatabaseCacheRegistry();
        }

        // ---- driving the forms: one step per timer tick; clicks are posted, message boxes are read and closed ----

        T Run<T>(Func<T> show, params Func<bool>[] steps)
        {
            // step is the next step to try; ticks caps the run at 1200 ticks, about two minutes at
            // 100 ms.
            int step = 0, ticks = 0;
            // Once set, every later tick closes all open forms again until show() returns.
            bool giveUp = false;
            // errors is static, so exceptions left from an earlier run must not count against this
            // one.
            errors.Clear();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Message boxes are found by type name; while one is open, this tick handles only
                // the box and runs no step.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    // The box's text is kept so that a later step can check, with Said or
                    // messages.Count, that it appeared.
                    messages.Add(BoxText(box));
                    Button yes = box.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == DialogResult.Yes);
                    // Normally the box is just closed; while giving up, a box that has a Yes
                    // button is answered Yes instead.
                    if (giveUp && yes != null) yes.PerformClick(); else box.Close();
                    return;
                }
                // Gives up on timeout or on the first recorded error, closing forms newest first
                // so that dialogs shut before the windows that opened them.
                if (giveUp || ++ticks > 1200 || errors.Count > 0) { giveUp = true; foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToArray()) f.Close(); return; }
                // A step that throws is recorded rather than rethrown, and the next tick then
                // gives up.
                try { if (step < steps.Length && steps[step]()) step++; } catch (Exception x) { errors.Add(x); }
            };
            timer.Start();
            // show() blocks in its modal loop; afterwards the run passes only if nothing failed
            // and every step returned true once.
            try { return show(); } finally { timer.Dispose(); Assert.Empty(errors); Assert.Equal(steps.Length, step); }
        }

        static string BoxText(Form box)
        {
            // The box's own text field is preferred; if its type has no msgbox_text field, the
            // window caption is used.
            FieldInfo f = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return f != null ? (string)f.GetValue(box) : box.Text;
        }

        static F Open<F>() where F : Form { return Application.OpenForms.OfType<F>().FirstOrDefault(f => f.Visible); }
        /// <summary>
        /// Searches nested controls too; a missing name throws, and inside a step that is recorded
        /// as an error.
        /// </summary>
        static C Ctl<C>(Form f, string name) where C : Control { return (C)f.Controls.Find(name, true)[0]; }
        // an exception in a posted click would be kept in its async result: note it instead
        static readonly List<Exception> errors = new List<Exception>();
        static void Post(Form f, Action a)
        {
            // BeginInvoke lets the tick handler return before the action runs, so an action that
            // opens a modal form does not block further ticks.
            f.BeginInvoke((Action)(() => { try { a(); } catch (Exception e) { errors.Add(e); } }));
        }
        static bool Click(Form f, string button)
        {
            Button b = Ctl<Button>(f, button);
            // A disabled or hidden button gives false, so the step is retried on the next tick
            // instead of failing.
            if (!b.Enabled || !b.Visible) return false;
            Post(f, () => b.PerformClick());
            return true;
        }
        static void Link(Form f, string name)
        {
            LinkLabel l = Ctl<LinkLabel>(f, name);
            // OnLinkClicked is protected, so it is called through reflection with the label's
            // first link to raise LinkClicked as a real click would.
            Post(f, () => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(l, new object[] { new LinkLabelLinkClickedEventArgs(l.Links[0]) }));
        }
        /// <summary>
        /// The wizard's page number, from 0 for the first page up to 8 for the last one these tests
        /// reach.
        /// </summary>
        static int Page(UserWizardForm w) { return w.Controller.CurrentState.ID; }
        /// <summary>
        /// True only if that exact resource text was shown; one matching entry is removed, so each
        /// message is consumed once.
        /// </summary>
        bool Said(string resourceKey) { return messages.Remove(WinUIUtils.getResourceString(resourceKey)); }

        // ---- the example database in the settings, with one user whose PELTERIA name is taken ----

        HHCDBSettings SeedDatabase(string takenName)
        {
            // Settings for the example database file, built as the database wizard would build
            // them from the admin login.
            HHCDBSettings db = new DTODBWizardData { DatabaseFileName = pad, AdminUserName = "Admin", AdminPassword = new Password("Admin123") }.CreateDBSettings();
            // Dana holds the taken PELTERIA name, so a wizard that tries that name must be
            // refused.
            db.AddPELTERIAUser(new PELTERIAUser { DBUserName = "Dana", DBPassword = new Password("dana1"), PELTERIAUserName = takenName, PELTERIAPassword = new Password("x") });
            mc.ConfigurationManager.DBSettingsList = new[] { db };
            mc.ConfigurationManager.AppSettings.PELTERIAServer = "https://mware.example/ws2007/";
            // Rebuilding the registry makes GetDBCache("Example") and the wizard's lookups see the
            // new settings.
            mc.CreateDatabaseCacheRegistry();
            return db;
        }

        static string NewAccount()
        {
            // A new name on each call, "wiz" plus the first 8 hex digits of a new GUID (11
            // characters), so runs do not collide.
            string name = "wiz" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var web = new WebClient())
                web.UploadString("http://127.0.0.1:8444/accounts", "{\"userName\":\"" + name + "\",\"password\":\"pw\"}");
            return name;
        }

        [Fact]
        public void WizardWalksEveryPageRefusingEachPagesMistakesAndSavesTheUser()
        {
            // Both names are unique per run: taken goes to Dana, and account is the new one the
            // wizard should accept.
            string taken = "taken" + Guid.NewGuid().ToString("N").Substring(0, 6), account = NewAccount();
            SeedDatabase(taken);
            UserWizardForm w = null;
            bool emptyAdminRefused = false, wrongPasswordStays = false, takenNameStays = false, noGroupStays = false;

            // Each of pages 0 to 3 is first tried with a mistake, the step checks the page stayed
            // put, and then the input is corrected and sent; pages 4 to 8 are accepted as they
            // are.
            HHCDBSettings saved = Run(() => WizardHelper.RunUserWizard(new DTOUserWizardData(), mc),
                () => (w = Open<UserWizardForm>()) != null && Page(w) == 0,
                () => { Ctl<TextBox>(w, "tbDBAdmin").Text = ""; return true; },
                () => emptyAdminRefused = !Ctl<Button>(w, "btnOKNext").Enabled,
                () => { Ctl<TextBox>(w, "tbDBAdmin").Text = "Admin"; Ctl<TextBox>(w, "tbAdminPassword").Text = "Admin123"; return true; },
                () => Click(w, "btnOKNext"),
                // ACT! user: a wrong password is refused with the ACT! login's message
                () => Page(w) == 1,
                () => { Ctl<TextBox>(w, "tbDBUserName").Text = "Chris"; Ctl<TextBox>(w, "tbDBPassword").Text = "wrong"; return true; },
                () => Click(w, "btnOKNext"),
                () => messages.Count > 0 && (wrongPasswordStays = Page(w) == 1),
                () => { messages.Clear(); Ctl<TextBox>(w, "tbDBPassword").Text = "chris1"; return true; },
                () => Click(w, "btnOKNext"),
                // PELTERIA account: a name another user has is refused
                () => Page(w) == 2,
                () => { Ctl<TextBox>(w, "tbPELTERIAUserName").Text = taken; Ctl<TextBox>(w, "tbPELTERIAPassword").Text = "pw"; return true; },
                () => Click(w, "btnOKNext"),
                () => Said("userwizard.validation.userexist") && (takenNameStays = Page(w) == 2),
                () => { messages.Clear(); Ctl<TextBox>(w, "tbPELTERIAUserName").Text = account; return true; },
                () => Click(w, "btnOKNext"),
                // contacts: groups without a ticked group are refused
                () => Page(w) == 3,
                () => { Ctl<RadioButton>(w, "rbSyncContactsInGroups").Checked = true; Uncheck(Ctl<TriStateTreeView>(w, "tstvGroups")); return true; },
                () => Click(w, "btnOKNext"),
                () => Said("userwizard.validation.group") && (noGroupStays = Page(w) == 3),
                () => { var tv = Ctl<TriStateTreeView>(w, "tstvGroups"); TickGroup(tv, tv.Nodes, "Key Accounts"); return true; },
                () => Click(w, "btnOKNext"),
                () => Page(w) == 4 && Next(w),
                () => Page(w) == 5 && Next(w),
                () => Page(w) == 6 && Next(w),
                () => Page(w) == 7 && Next(w),
                () => Page(w) == 8 && Next(w));

            // All four refusals must have been seen.
            Assert.True(emptyAdminRefused && wrongPasswordStays && takenNameStays && noGroupStays);
            // Every message shown was consumed by Said or cleared by a step, so no unexpected box
            // appeared.
            Assert.Empty(messages);
            PELTERIAUser user = saved.UserList.Single(u => u.PELTERIAUserName == account);
            Assert.Equal("Chris", user.DBUserName);
            Assert.False(user.SyncAllContacts);
            // Syncing by groups stores the GUID of the ticked Key Accounts group, taken from the
            // example database's cache.
            Assert.Contains(mc.GetDBCache("Example").AllGroupList.First(g => g.Name == "Key Accounts").id, user.GroupsToSyncGUIDs);

            // what the console does with the wizard's settings: they are saved
            mc.ConfigurationUpdated += (s, e) => { };
            // Mirrors the console: the wizard's result becomes the settings list and the update is
            // raised.
            mc.ConfigurationManager.DBSettingsList = new[] { saved };
            mc.OnConfigurationUpdated(new ControllerDataUpdatedArgs("adduser"));
            // Saving must write the new account name into the settings file.
            Assert.Contains(account, File.ReadAllText(ConfigurationMgr.GetSettingsFileName()));
        }

        /// <summary>
        /// A fresh install, no database set up yet, started as HHCMUP.Main does: the login lets the console in, the wizard
        /// opens, its PELTERIA account page refuses a wrong password (no progress form left) and takes the right one, and
        /// the first user is saved and shown in the main window.
        /// </summary>
        [Fact]
        public void FirstUserOnAFreshInstallIsSavedAndShownInTheMainWindow()
        {
            string account = NewAccount();
            // The singleton field is reset so that GetInstance builds a controller the way a first
            // start would.
            FieldInfo single = typeof(MainController).GetField("mcSingleInstance", BindingFlags.NonPublic | BindingFlags.Static);
            ((MainController)single.GetValue(null))?.Dispose();     // a controller left by other tests listens on the console's queue
            single.SetValue(null, null);
            MainController main = MainController.GetInstance();
            // No database is configured, as on a fresh install.
            main.ConfigurationManager.DBSettingsList = new HHCDBSettings[0];
            ((PELTERIAAppSettingsMUP)main.ConfigurationManager.AppSettings).UsePassword = false;
            ((PELTERIAAppSettingsMUP)main.ConfigurationManager.AppSettings).MUPPassword = new Password("");
            MainForm form = null;
            UserWizardForm w = null;
            DataView users = null;
            bool wrongPasswordStays = false;
            try
            {
                // The main window is expected to open the wizard by itself; the steps fill the
                // database, user and account pages, pass pages 3 to 8, and wait for the grid to
                // list the new user.
                Run(() => (form = new MainForm(main)).ShowDialog(),
                    () => (w = Open<UserWizardForm>()) != null && Page(w) == 0,
                    () => { Ctl<TextBox>(w, "tbDatabase").Text = pad; Ctl<TextBox>(w, "tbDBAdmin").Text = "Admin"; Ctl<TextBox>(w, "tbAdminPassword").Text = "Admin123"; return Next(w); },
                    () => Page(w) == 1,
                    () => { Ctl<TextBox>(w, "tbDBUserName").Text = "Chris"; Ctl<TextBox>(w, "tbDBPassword").Text = "chris1"; return Next(w); },
                    () => Page(w) == 2,
                    () => { Ctl<TextBox>(w, "tbPELTERIAUserName").Text = account; Ctl<TextBox>(w, "tbPELTERIAPassword").Text = "wrong"; return Next(w); },
                    () => messages.Count > 0 && (wrongPasswordStays = Page(w) == 2 && !Application.OpenForms.OfType<WinUI.Forms.ProgressForm>().Any(f => f.Visible)),
                    () => { messages.Clear(); Ctl<TextBox>(w, "tbPELTERIAPassword").Text = "pw"; return Next(w); },
                    () => Page(w) == 3 && Next(w),
                    () => Page(w) == 4 && Next(w),
                    () => Page(w) == 5 && Next(w),
                    () => Page(w) == 6 && Next(w),
                    () => Page(w) == 7 && Next(w),
                    () => Page(w) == 8 && Next(w),
                    () => (users = ConsoleTests.F<DataGrid>(form, "dgUserAccounts").DataSource as DataView) != null && users.Count > 0,
                    () => { form.Close(); return true; });
                // The wrong account password kept page 2 open and left no progress form visible.
                Assert.True(wrongPasswordStays);
                Assert.Empty(messages);
                // The first row of the user grid carries the new account name.
                Assert.Equal(account, users[0]["PELTERIAUserName"]);
                Assert.Contains(account, File.ReadAllText(ConfigurationMgr.GetSettingsFileName()));
            }
            finally
            {
                // Saving an empty list keeps this test's user out of the settings file for other
                // tests, then the controller is disposed and the singleton cleared.
                main.ConfigurationManager.DBSettingsList = new HHCDBSettings[0];
                main.ConfigurationManager.SaveConfigurationFromUI(false);
                main.Dispose();
                single.SetValue(null, null);
            }
        }

        /// <summary>The main window's delete command on the only user: it asks, and Yes leaves an empty grid and settings without the user.</summary>
        [Fact]
        public void DeletingTheOnlyUserLeavesAnEmptyGridAndSavesIt()
        {
            FieldInfo single = typeof(MainController).GetField("mcSingleInstance", BindingFlags.NonPublic | BindingFlags.Static);
            ((MainController)single.GetValue(null))?.Dispose();     // a controller left by other tests listens on the console's queue
            single.SetValue(null, null);
            MainController main = MainController.GetInstance();
            // Unique per run so that the file check below cannot be misled by another test's user.
            string account = "only" + Guid.NewGuid().ToString("N").Substring(0, 8);
            HHCDBSettings db = new DTODBWizardData { DatabaseFileName = pad, AdminUserName = "Admin", AdminPassword = new Password("Admin123") }.CreateDBSettings();
            db.AddPELTERIAUser(new PELTERIAUser { DBUserName = "Dana", DBPassword = new Password("dana1"), PELTERIAUserName = account, PELTERIAPassword = new Password("x") });
            main.ConfigurationManager.DBSettingsList = new[] { db };
            ((PELTERIAAppSettingsMUP)main.ConfigurationManager.AppSettings).UsePassword = false;
            // Saved before the window opens so the settings file does contain the user, which
            // gives the DoesNotContain check below its meaning.
            main.ConfigurationManager.SaveConfigurationFromUI(false);
            var form = new MainForm(main);
            DataGrid grid = ConsoleTests.F<DataGrid>(form, "dgUserAccounts");
            Func<Form> box = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            string asked = null;
            // This test runs through ConsoleTests.RunModal rather than Run, so it clears the
            // shared errors list itself for Post to fill.
            errors.Clear();
            try
            {
                // Steps: wait for one row, run DeleteUser, answer the prompt with its first
                // button, wait for an empty grid and close the window; the last step answers No to
                // any further box and never returns true.
                ConsoleTests.RunModal(form, 600,
                    () => grid.DataSource is DataView && ((DataView)grid.DataSource).Count == 1,
                    () => { Command delete = ConsoleTests.F<CommandManager>(form, "m_cmdMgr").Commands["DeleteUser"]; delete.ProcessUpdates(); Post(form, delete.Execute); return true; },
                    () => { Form b = box(); if (b == null) return false; asked = BoxText(b); ((Button[])b.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b))[0].PerformClick(); return true; },
                    () => box() == null && ((DataView)grid.DataSource).Count == 0,
                    () => { form.BeginInvoke((Action)form.Close); return true; },
                    () => { Form b = box(); if (b != null) { b.DialogResult = DialogResult.No; b.Close(); } return false; });
            }
            finally { single.SetValue(null, null); }
            // The prompt named the account through the msg.delete.user format.
            Assert.Equal(string.Format(WinUIUtils.getResourceString("msg.delete.user"), account), asked);
            Assert.Empty(errors);
            // The deletion must also have been saved to the settings file.
            Assert.DoesNotContain(account, File.ReadAllText(ConfigurationMgr.GetSettingsFileName()));
        }

        // an existing handheld user: Chris, with the field mappings the console made for him
        PELTERIAUser SeedUser(out HHCDBSettings db)
        {
            db = SeedDatabase("other" + Guid.NewGuid().ToString("N").Substring(0, 6));
            DTODBCache cache = mc.GetDBCache("Example");
            // Builds Chris's field mappings in the cache as the console does for a user.
            mc.CreateFieldInfoListDataForUser(db, "Chris", "chris1", cache, false, AccountTypeName.MelneBex);
            PELTERIAUser c = cache.UserList.First(u => u.DBUserName == "Chris");
            // Copies those mappings, the id and the full name into a user with a new account, so
            // the wizard reopens on a complete existing user.
            var user = new PELTERIAUser { DBUserName = "Chris", DBPassword = new Password("chris1"), PELTERIAUserName = NewAccount(), PELTERIAPassword = new Password("pw"),
                FieldInfoList = c.FieldInfoList, DTOFieldInfoList = c.DTOFieldInfoList, OpportunityFieldInfoList = c.OpportunityFieldInfoList,
                DTOOpportunityFieldInfoList = c.DTOOpportunityFieldInfoList, id = c.id, FullName = c.FullName };
            db.AddPELTERIAUser(user);
            return user;
        }

        HHCDBSettings RunPage(PELTERIAUser user, HHCDBSettings db, UserWizardState page, params Func<UserWizardForm, bool>[] steps)
        {
            UserWizardForm w = null;
            // The first step waits for the wizard to show on the requested page and captures it in
            // w.
            var all = new List<Func<bool>> { () => (w = Open<UserWizardForm>()) != null && Page(w) == (int)page };
            // Each page step receives the captured form; w is read when the step runs, after the
            // first step has set it.
            all.AddRange(steps.Select(st => (Func<bool>)(() => st(w))));
            // Opens the wizard as a dialog on that one page, with its data built from the existing
            // user and database.
            return Run(() => WizardHelper.RunUserWizardAsDialog(DTOUserWizardDataFactory.GetDTOUserWizardDataForUser(user, db), (int)page, mc), all.ToArray());
        }

        /// <summary>
        /// Marks the dialog as changed, since edits made straight to the mapping list pass through
        /// no control.
        /// </summary>
        static void SetDirty(Form f) { typeof(BaseDialogForm).GetProperty("IsFormDirty", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, true); }

        [Fact]
        public void PageReopenedAsADialogChangesTheUserAndRefusesNoActivityType()
        {
            HHCDBSettings db;
            PELTERIAUser user = SeedUser(out db);
            CheckedListBox types = null;
            // Ticks cleared activities and unticks every activity type; OK is then refused with
            // the activity message, and ticking the first type lets it through.
            HHCDBSettings saved = RunPage(user, db, UserWizardState.SelectActivitiesToSync,
                w => { Ctl<CheckBox>(w, "cbSyncClearedActivities").Checked = true; types = Ctl<CheckedListBox>(w, "clbActivities");
                       for (int i = 0; i < types.Items.Count; i++) types.SetItemChecked(i, false); return true; },
                w => Click(w, "btnOKNext"),
                w => Said("userwizard.validation.activity") && w.Visible,
                w => { types.SetItemChecked(0, true); return Click(w, "btnOKNext"); });

            PELTERIAUser changed = saved.UserList.Single(u => u.PELTERIAUserName == user.PELTERIAUserName);
            Assert.True(changed.SyncClearedActivities);
            // Only the first type was ticked, so exactly one type is saved, under its name.
            Assert.Equal(((PELTERIAActivityType)types.Items[0]).name, changed.ActivityTypesToSync.Single().name);
            Assert.Empty(messages);
        }

        [Fact]
        public void FieldMappingAndOpportunityMappingChangeTheUsersMapping()
        {
            HHCDBSettings db;
            PELTERIAUser user = SeedUser(out db);
            FieldMappingForm fm = null;
            string refused = null, firstName = null;
            // Unmapping firstName must be refused with an error on the grid; restoring it and
            // renaming company to Firm is accepted, and then the wizard page is confirmed.
            HHCDBSettings saved = RunPage(user, db, UserWizardState.FieldMapping,
                w => { Link(w, "llblChangeFieldMap"); return true; },
                w => (fm = Open<FieldMappingForm>()) != null,
                w => { firstName = fm.GetDTOFieldInfoList().First(r => r.HHName == "firstName").DBName;
                       fm.GetDTOFieldInfoList().First(r => r.HHName == "firstName").DBName = MelneBex.PELTERIA.Shared.Resources.ResourceUtils.getDoNotMapString();
                       SetDirty(fm); return Click(fm, "btnOKNext"); },
                w => (refused = ErrorOf(fm)) != "" && fm.Visible,
                w => { fm.GetDTOFieldInfoList().First(r => r.HHName == "firstName").DBName = firstName;
                       fm.GetDTOFieldInfoList().First(r => r.HHName == "company").UserDefinedName = "Firm"; return Click(fm, "btnOKNext"); },
                w => !fm.Visible && Click(w, "btnOKNext"));
            // The refusal text is the empty-mapping warning formatted with the database file name.
            Assert.Equal(string.Format(WinUIUtils.getResourceString("warn.fieldmapping.empty"), mc.GetDBCache("Example").DatabaseFileName), refused);
            PELTERIAUser changed = saved.UserList.Single(u => u.PELTERIAUserName == user.PELTERIAUserName);
            Assert.Equal("Firm", changed.DTOFieldInfoList.First(r => r.HHName == "company").UserDefinedName);

            OpportunityFieldMappingForm om = null;
            string hhName = null, oldField = null, newField = null;
            saved = RunPage(changed, saved, UserWizardState.OpportunityFieldMapping,
                w => { Link(w, "llblChangeOppFieldMapping"); return true; },
                w => (om = Open<OpportunityFieldMappingForm>()) != null,
                w =>
                {
                    ComboBox actField = Ctl<ComboBox>(om, "cmbActField");
                    hhName = om.GetDTOOpportunityFieldInfoList()[0].HHName;
                    oldField = om.GetDTOOpportunityFieldInfoList()[0].DBName;
                    // Picks index 2 when 1 is selected and 1 otherwise, so the chosen field always
                    // changes.
                    actField.SelectedIndex = actField.SelectedIndex == 1 ? 2 : 1;  // another Act! field
                    // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so it
                    // is raised through reflection to make the form take the new field.
                    typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(actField, new object[] { EventArgs.Empty });
                    newField = om.GetDTOOpportunityFieldInfoList()[0].DBName;
                    return Click(om, "btnOKNext");
                },
                w => !om.Visible && Click(w, "btnOKNext"));
            changed = saved.UserList.Single(u => u.PELTERIAUserName == user.PELTERIAUserName);
            // The saved mapping for that handheld field points at the newly chosen database field.
            Assert.Equal(newField, changed.OpportunityFieldInfoList.First(f => f.bbName == hhName).dbName);
            Assert.NotEqual(oldField, newField);
        }

        static string ErrorOf(FieldMappingForm fm)
        {
            // The error provider is a non-public field of BaseDialogForm, so it is read through
            // reflection.
            var ep = (ErrorProvider)typeof(BaseDialogForm).GetField("epDialogErrorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fm);
            return ep.GetError(Ctl<DataGrid>(fm, "dgFieldMapping"));
        }

        static bool Next(UserWizardForm w) { return Click(w, "btnOKNext"); }

        static void Uncheck(TriStateTreeView tv)
        {
            foreach (TreeNode n in tv.Nodes) tv.SetChecked(n, MelneBex.ControlLib.CheckState.Unchecked);
        }

        static void TickGroup(TriStateTreeView tv, TreeNodeCollection nodes, string name)
        {
            foreach (TreeNode n in nodes)
            {
                // Every node with that text is ticked, at any depth, and the search still
                // continues into its children.
                if (n.Text == name) tv.SetChecked(n, MelneBex.ControlLib.CheckState.Checked);
                TickGroup(tv, n.Nodes, name);
            }
        }
    }
}
