/*
 * Opens the console's smaller dialogs modally over real settings objects. RunModal runs one step
 * per 50 ms timer tick inside the dialog's message loop and closes the form after 200 ticks. Most
 * tests make one harmless mistake, click OK, read the validation error from the base dialog's
 * error provider, correct the mistake and click OK again; asserts then check what the dialog wrote
 * back. F reads private fields through base types. CloseMessageBox dismisses a message box and
 * returns its text. The login tests change the shared MainController's settings and restore them
 * afterwards.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.WinUI;
using MelneBex.PELTERIA.WinUI.ColumnStyles;
using MelneBex.PELTERIA.WinUI.Forms;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>The console's dialogs, shown modally on real settings: they refuse harmless mistakes and save what they edit.</summary>
    public class DialogTests : IClassFixture<global::PELTERIA.Tests.ExampleDatabaseFixture>
    {
        /// <summary>
        /// Path of the example database from the shared fixture.
        /// </summary>
        readonly string pad;

        public DialogTests(global::PELTERIA.Tests.ExampleDatabaseFixture db)
        {
            pad = db.PadPath;
            // Resource strings and label texts are compared in en-US.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
        }

        // Shows the dialog modally and runs one step per timer tick (the application goes idle in between).
        static DialogResult RunModal(Form form, params Func<bool>[] steps)
        {
            // 200 ticks at 50 ms is about 10 s. After that the form is closed, so a stuck test
            // ends and its assertion on OK fails.
            int step = 0, ticks = 0;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (++ticks > 200) { timer.Stop(); form.Close(); return; }
                // A step returning false is retried on the next tick.
                if (step < steps.Length && steps[step]()) step++;
            };
            // Started on Shown, so the first step runs with the form's controls created and
            // visible.
            form.Shown += (s, e) => timer.Start();
            // The form is disposed afterwards; tests still read the values of controls they looked
            // up.
            try { return form.ShowDialog(); } finally { timer.Dispose(); form.Dispose(); }
        }

        // A control (or other field) of the form, private or inherited.
        static T F<T>(object o, string name)
        {
            // GetField without FlattenHierarchy never returns a base class's private fields, so
            // each type in the chain is searched in turn.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        // Clicks OK once it is enabled; then, when refused, the form stays open showing the error.
        static Func<bool> ClickOK(Form form)
        {
            // Returns false while OK is disabled, so RunModal retries on a later tick.
            return () => { Button ok = F<Button>(form, "btnOKNext"); if (!ok.Enabled) return false; ok.PerformClick(); return true; };
        }

        // The same, after the timer tick (a message box it opens runs its own loop, where the next steps tick).
        static Func<bool> ClickOKLater(Form form)
        {
            // The posted click runs after the tick handler returns. A message box it opens runs
            // its own loop, where the timer keeps ticking and later steps can close it.
            return () => { Button ok = F<Button>(form, "btnOKNext"); if (!ok.Enabled) return false; form.BeginInvoke((Action)ok.PerformClick); return true; };
        }

        /// <summary>
        /// An empty string when the control has no error.
        /// </summary>
        static string Error(Form form, Control control) { return F<ErrorProvider>(form, "epDialogErrorProvider").GetError(control); }

        // Closes the message box shown over the dialog and tells its text.
        static string CloseMessageBox()
        {
            // Matched by type name. Returns null until a box is open, which makes a step that uses
            // it wait.
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null) return null;
            string text = F<string>(box, "msgbox_text");
            // Closes the box without clicking any of its buttons.
            box.Close();
            return text;
        }

        /// <summary>
        /// MUP-mode settings whose users' server names are built from their database names plus a
        /// fixed suffix.
        /// </summary>
        static HHCDBSettings Users(params string[] names)
        {
            HHCDBSettings db = new HHCDBSettings(PELTERIAPluginMode.MUP);
            db.DatabaseFileName = "/data/Example.pad";
            foreach (string name in names)
                db.AddPELTERIAUser(new PELTERIAUser { DBUserName = name, PELTERIAUserName = name + "@example.com" });
            return db;
        }

        static PELTERIAAppSettingsMUP Settings()
        {
            // The install-directory fixture must have set its directory before the configuration
            // is read.
            Assert.NotNull(InstallDirFixture.Dir);
            return (PELTERIAAppSettingsMUP)ConfigurationMgr.GetConfiguration().AppSettings;
        }

        [Fact]
        public void SchedulesRefuseNoSyncAtAllAndSaveTheHoursAndIntervals()
        {
            PELTERIAAppSettingsMUP app = Settings();
            var form = new SchedulingForm(app);
            DataGrid grid = F<DataGrid>(form, "dgSchedule");
            string error = null;
            Assert.Equal(DialogResult.OK, RunModal(form,
                () => { for (int d = 0; d < 7; d++) for (int h = 0; h < 24; h++) grid[d, h + 1] = false;
                        F<NumericUpDown>(form, "nudWaitHours").Value = 2; return true; },
                ClickOK(form),
                () => { error = Error(form, grid); grid[1, 10] = true; return true; },   // Monday 9:00
                ClickOK(form)));
            // The error shown for the empty grid is the empty-schedule warning; after the fix-up,
            // only Monday at hour 9 is on.
            Assert.Equal(WinUIUtils.getResourceString("warn.scheduling.empty"), error);
            Assert.True(app.SyncSchedule.DailySchedule[1][9]);
            Assert.False(app.SyncSchedule.DailySchedule[0][9]);
            Assert.Equal(2, app.SyncSchedule.Hours);

            var schedule = new HHSyncSchedule();
            // The handheld schedule dialog edits the schedule object it was given.
            var handheld = new SyncScheduleForm(schedule);
            ComboBox weekdays = F<ComboBox>(handheld, "cmbWeekdays");
            Assert.Equal(DialogResult.OK, RunModal(handheld,
                () => { weekdays.SelectedValue = 0; F<ComboBox>(handheld, "cmbWeeknights").SelectedValue = 0;
                        F<ComboBox>(handheld, "cmbWeekends").SelectedValue = 0; return true; },
                ClickOK(handheld),
                () => { error = Error(handheld, weekdays); weekdays.SelectedValue = 60; return true; },
                ClickOK(handheld)));
            Assert.Equal(WinUIUtils.getResourceString("warn.settings.nosync"), error);
            Assert.Equal(60, schedule.weekdayMorn);
            Assert.Equal(0, schedule.weekend);
        }

        // Clicks a cell of the grid as the mouse does: the pointer over it, then the button's down and up messages.
        static void ClickCell(DataGrid grid, int row, int column)
        {
            // The centre of the cell in grid client coordinates.
            System.Drawing.Rectangle cell = grid.GetCellBounds(row, column);
            System.Drawing.Point p = new System.Drawing.Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2);
            // The pointer is moved as well, in case the grid reads the cursor position on a click.
            Cursor.Position = grid.PointToScreen(p);
            // Calls Control.WndProc directly through reflection with each message. A wParam of 1
            // on the button-down message flags the left button as down. lParam packs y in the high
            // word and x in the low word; for example, point (40, 12) gives 12 << 16 | 40 =
            // 786472.
            foreach (int msg in new[] { 0x201, 0x202 })   // WM_LBUTTONDOWN, WM_LBUTTONUP
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid,
                    new object[] { Message.Create(grid.Handle, msg, (IntPtr)(msg == 0x201 ? 1 : 0), (IntPtr)((p.Y << 16) | p.X)) });
        }

        [Fact]
        public void ScheduleSavesTheHoursClickedOff()
        {
            PELTERIAAppSettingsMUP app = Settings();
            // Both hours start on, so each click should turn its hour off.
            app.SyncSchedule.DailySchedule[2][9] = app.SyncSchedule.DailySchedule[3][9] = true;
            var form = new SchedulingForm(app);
            DataGrid grid = F<DataGrid>(form, "dgSchedule");
            Assert.Equal(DialogResult.OK, RunModal(form,
                () => { ClickCell(grid, 2, 10); return true; },   // Tuesday 9:00
                () => { ClickCell(grid, 3, 10); return true; },   // then Wednesday 9:00
                ClickOK(form)));
            Assert.False(app.SyncSchedule.DailySchedule[2][9]);
            Assert.False(app.SyncSchedule.DailySchedule[3][9]);
        }

        [Fact]
        public void MaintenanceWaitsForATickedUserAndMarksOnlyThoseForResend()
        {
            HHCDBSettings db = Users("Chris", "Dana");
            // Maintenance in "SendAll" mode for one database with two users.
            var form = new MaintenanceForm("SendAll", new[] { db });
            ListView users = F<ListView>(form, "lvMaintenance");
            bool okWithNoUser = true;
            Assert.Equal(DialogResult.OK, RunModal(form,
                () => { okWithNoUser = F<Button>(form, "btnOKNext").Enabled; users.Items[1].Checked = true; return true; },
                ClickOK(form)));
            Assert.False(okWithNoUser);
            // Only the ticked row's server name is returned.
            Assert.Equal(new object[] { "Dana@example.com" }, form.GetSelectedPELTERIAUserNamesList().ToArray());
            // Only the ticked user is marked for a full resend; the unticked user keeps another
            // request.
            Assert.Equal(SyncModeUIRequest.Submit_RebuildAll, db.UserList[1].SyncModeUIRequest);
            Assert.NotEqual(SyncModeUIRequest.Submit_RebuildAll, db.UserList[0].SyncModeUIRequest);
        }

        [Fact]
        public void OptionsRefuseAnEmptyServerUrlAndSaveTheServerAndProxyPicked()
        {
            PELTERIAAppSettingsMUP app = Settings();
            var select = new SelectSyncServerForm(app.PELTERIAServer);
            TextBox url = F<TextBox>(select, "tbOtherServerUrl");
            string error = null;
            Assert.Equal(DialogResult.OK, RunModal(select,
                () => { F<ComboBox>(select, "cmbSelectServer").SelectedIndex = 1; url.Text = " "; return true; },
                ClickOK(select),
                () => { error = Error(select, url); url.Text = "https://sync.example/server"; return true; },
                ClickOK(select)));
            Assert.Equal(WinUIUtils.getResourceString("warn.serverurl.empty"), error);
            // The URL is handed back with a trailing slash added.
            Assert.Equal("https://sync.example/server/", select.ServerUrl);

            var proxy = new MUPSyncProxySettinsForm(app.Proxy);
            Assert.Equal(DialogResult.OK, RunModal(proxy,
                () => { F<CheckBox>(proxy, "cbUseProxy").Checked = true; F<TextBox>(proxy, "tbAddress").Text = "127.0.0.1"; F<TextBox>(proxy, "tbPort").Text = "80a"; return true; },
                ClickOK(proxy),
                () => { error = Error(proxy, F<TextBox>(proxy, "tbPort")); F<TextBox>(proxy, "tbPort").Text = "3128"; return true; },
                ClickOK(proxy)));
            Assert.Equal(WinUIUtils.getResourceString("msg.proxy.port.data.invalid"), error);
            Assert.True(proxy.ProxySettings.Enabled);
            Assert.Equal("3128", proxy.ProxySettings.Port);

            var options = new OptionsForm(app);
            TextBox server = F<TextBox>(options, "tbServerURL");
            Assert.Equal(DialogResult.OK, RunModal(options,
                () => { server.Text = ""; return true; },
                ClickOK(options),
                () => { error = Error(options, server); server.Text = select.ServerUrl; return true; },
                ClickOK(options)));
            Assert.Equal(WinUIUtils.getResourceString("warn.serverurl.empty"), error);
            Assert.Equal("https://sync.example/server/", app.PELTERIAServer);
        }

        [Fact]
        public void AdminSecurityTakesAConfirmedPasswordAndTurnsOffOnlyWithIt()
        {
            // A fresh settings object, so this test shares no admin-security state with the
            // others.
            var app = new PELTERIAAppSettingsMUP();
            var enable = new EnableAdminSecurityForm(app, true);
            TextBox confirm = F<TextBox>(enable, "tbConfirmPassword");
            string error = null;
            Assert.Equal(DialogResult.OK, RunModal(enable,
                () => { F<TextBox>(enable, "tbNewPassword").Text = "secret1"; confirm.Text = "secret2"; return true; },
                ClickOK(enable),
                () => { error = Error(enable, confirm); confirm.Text = "secret1"; return true; },
                ClickOK(enable)));
            Assert.Equal(WinUIUtils.getResourceString("msg.newpassword.confirm"), error);
            Assert.True(app.UsePassword && app.IsAdminSecurityChanged);
            // The stored Password compares equal to the plain text that was typed.
            Assert.True(app.MUPPassword.Equals("secret1"));

            var security = new SecurityForm(app);
            Assert.Equal(DialogResult.OK, RunModal(security,
                () => { F<NumericUpDown>(security, "nudDisableAfter").Value = 5; F<CheckBox>(security, "cbWipeData").Checked = true; return true; },
                ClickOK(security)));
            // The security dialog writes the lock-after count and the wipe flag into the settings.
            Assert.Equal(5, app.PELTERIASecurity.disableAfter);
            Assert.True(app.PELTERIASecurity.wipeData);

            var disable = new DisableAdminSecurityForm(app, true);
            TextBox pwd = F<TextBox>(disable, "tbPassword");
            Assert.Equal(DialogResult.OK, RunModal(disable,
                () => { pwd.Text = "secret2"; return true; },
                ClickOK(disable),
                () => { error = Error(disable, pwd); Assert.True(app.UsePassword); pwd.Text = "secret1"; return true; },
                ClickOK(disable)));
            Assert.Equal(WinUIUtils.getResourceString("msg.currentpassword.incorect"), error);
            Assert.False(app.UsePassword);
        }

        [Fact]
        public void UserStatisticsShowsTheServersPageForTheUser()
        {
            // Creates a fresh account on the local test server, as ServerAccount does in the other
            // test class.
            string user = "p8-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (var wc = new System.Net.WebClient())
                wc.UploadString("http://127.0.0.1:8444/accounts", "{\"userName\":\"" + user + "\",\"password\":\"pw1\"}");
            // One pass with the account's password and one with a wrong password.
            foreach (string pwd in new[] { "pw1", "wrong" })
            {
                var form = new UserStatisticsForm("https://mware.example/ws2007/servlet/SubscriberLoginServlet",
                    System.Text.Encoding.UTF8.GetBytes("Username=" + Uri.EscapeDataString(user) + "&Password=" + pwd),
                    "Content-Type: application/x-www-form-urlencoded\n\r");
                // The text box is read right after Show, so the form must have filled it by the
                // time Show returns.
                form.Show();
                string text = F<TextBox>(form, "tbStatistics").Text;
                form.Dispose();
                // With the right password the server page reports the user and an expired
                // subscription; with the wrong one it reports a failed login.
                Assert.Contains(pwd == "pw1" ? "User: " + user + "\r\nSubscription status: Expired" : "Login failed", text);
            }
        }

        [Fact]
        public void LoginRefusesAWrongAdminPasswordThenReadsTheACTDatabasesAndSavesTheSettings()
        {
            MainController mc = MainController.GetInstance();
            var app = (PELTERIAAppSettingsMUP)mc.ConfigurationManager.AppSettings;
            // Turns on the console's admin password and configures the example database, so the
            // login dialog asks for the password and then loads that database.
            app.UsePassword = true;
            app.MUPPassword = new Password("console");
            mc.ConfigurationManager.DBSettingsList = new[] { new DTODBWizardData { DatabaseFileName = pad, AdminUserName = "Admin", AdminPassword = new Password("Admin123") }.CreateDBSettings() };
            var form = new MUPLoginForm(mc);
            TextBox pwd = F<TextBox>(form, "txtPassword");
            string message = null;
            bool stillAsking = false;
            // Attached so that the controller's notifications reach the form; detached in the
            // finally block.
            mc.AttachSubscriber(form);
            try
            {
                Assert.Equal(DialogResult.OK, RunModal(form,
                    () => { pwd.Text = "Console"; return true; },
                    ClickOKLater(form),
                    () => (message = CloseMessageBox()) != null,
                    () => { stillAsking = pwd.Visible; pwd.Text = "console"; return true; },
                    ClickOK(form)));
                Assert.Contains(WinUIUtils.getResourceString("warn.settings.login.incorrect").Trim(), message);
                Assert.True(stillAsking);
                // After login, the form labels the loaded database, and the cache holds its users.
                Assert.Equal("Database: Example", F<Label>(form, "lblDbName").Text);
                Assert.NotEmpty(mc.GetDBCache("Example").UserList);
                // The login has saved the settings, and they name the database file.
                Assert.Contains("Example.pad", System.IO.File.ReadAllText(ConfigurationMgr.GetSettingsFileName()));
            }
            finally
            {
                // Restores a console with no password and no databases, and saves it, so later
                // tests start their login from that state.
                mc.DetachSubscriber(form);
                app.UsePassword = false;
                mc.ConfigurationManager.DBSettingsList = new HHCDBSettings[0];
                mc.ConfigurationManager.SaveConfigurationFromUI(false);
            }
        }

        /// <summary>Admin security turned off in its dialog: the next start's login lets the console in without asking.</summary>
        [Fact]
        public void DisabledAdminSecurityStartsWithoutTheAdminLogin()
        {
            MainController mc = MainController.GetInstance();
            var app = (PELTERIAAppSettingsMUP)mc.ConfigurationManager.AppSettings;
            app.UsePassword = true;
            app.MUPPassword = new Password("console");
            // Turns admin security off with the right password, then saves and reloads the
            // configuration, as the next start would.
            var disable = new DisableAdminSecurityForm(app, true);
            Assert.Equal(DialogResult.OK, RunModal(disable,
                () => { F<TextBox>(disable, "tbPassword").Text = "console"; return true; },
                ClickOK(disable)));
            mc.ConfigurationManager.SaveConfigurationFromUI(false);
            mc.ReloadConfigurationManager();        // the next start reads settings.pelteria
            var login = new MUPLoginForm(mc);
            mc.AttachSubscriber(login);
            try
            {
                Assert.Equal(DialogResult.OK, RunModal(login));     // no step: it loads and closes by itself
            }
            finally
            {
                mc.DetachSubscriber(login);
            }
            // The reloaded settings keep the password off.
            Assert.False(((PELTERIAAppSettingsMUP)mc.ConfigurationManager.AppSettings).UsePassword);
        }

        [Fact]
        public void FindUserRefusesABadCharacterAndFindsTheGridsUsers()
        {
            // The grid's users table, built from two users.
            var table = MainFormDgStyle.CreateUsersAccountsDataTable(new[] { Users("Chris", "Dana") }, false);
            var form = new FindUserForm(table);
            TextBox query = F<TextBox>(form, "txtQuery");
            ListView results = F<ListView>(form, "lvResults");
            string message = null;
            bool valid = true;
            Assert.Equal(DialogResult.OK, RunModal(form,
                () => { query.Text = "dan'a"; form.BeginInvoke((Action)(() => valid = form.ValidateChildren())); return true; },
                () => (message = CloseMessageBox()) != null || !valid,
                () => { query.Text = "DAN"; F<Button>(form, "btnSearch").PerformClick(); return results.Items.Count == 1; },
                () => { results.Items[0].Selected = true; return true; },
                ClickOK(form)));
            Assert.False(valid);
            Assert.Contains(WinUIUtils.getResourceString("findusers.validate").Trim(), message);
            // The selected result is the table's second row.
            Assert.Equal(1, form.SelectedUserIndex);
        }

        [Fact]
        public void CustomizeColumnsHidesARemovedColumnAndKeepsOrder()
        {
            var grid = new DataGrid();
            // The main form's user-accounts style; the form receives the grid by ref and changes
            // its columns.
            grid.TableStyles.Add(MainFormDgStyle.CreateUserAccountsTableStyle(false));
            var form = new CustomizeColumnsForm(ref grid, false);
            ListBox shown = F<ListBox>(form, "lbDisplayed");
            Assert.Equal(DialogResult.OK, RunModal(form,
                () => { shown.SelectedIndex = 1; return true; },
                () => { Button remove = F<Button>(form, "btnRemove"); if (!remove.Enabled) return false; remove.PerformClick(); return true; },
                ClickOK(form)));
            var columns = grid.TableStyles["PELTERIAUsers"].GridColumnStyles.Cast<DataGridColumnStyle>().ToList();
            // The first two column names keep their order, and the removed column stays in the
            // style with width 0, which the test expects of DBName.
            Assert.Equal(new[] { "SyncStatus", "DBUserName" }, columns.Take(2).Select(c => c.MappingName));
            Assert.Equal(0, columns.Single(c => c.MappingName == "DBName").Width);
        }

        [Fact]
        public void ResetPasswordWantsSixOrMoreCharactersTypedTwiceAndChangesItOnTheServer()
        {
            string user = "p19-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (var wc = new System.Net.WebClient())
                wc.UploadString("http://127.0.0.1:8444/accounts", "{\"userName\":\"" + user + "\",\"password\":\"pw1\"}");
            // The account starts with a wrong current password, so the first accepted OK fails on
            // the server.
            var account = new PELTERIAUser { PELTERIAUserName = user, PELTERIAPassword = new Password("wrong1") };
            MainController.GetInstance().ConfigurationManager.AppSettings.PELTERIAServer = "https://mware.example/ws2007/";
            var form = new ResetPasswordForm(MainController.GetInstance(), account);
            TextBox pwd = F<TextBox>(form, "tbNewPassword");
            string error = null, message = null;
            Assert.Equal(DialogResult.OK, RunModal(form,
                () => { pwd.Text = "abc12"; F<TextBox>(form, "tbConfirmPassword").Text = "abc12"; return true; },
                ClickOK(form),
                () => { error = Error(form, pwd); pwd.Text = F<TextBox>(form, "tbConfirmPassword").Text = "abc123"; return true; },
                ClickOKLater(form),
                () => (message = CloseMessageBox()) != null,
                () => { account.PELTERIAPassword = new Password("pw1"); return true; },   // the server's current one
                ClickOK(form)));
            Assert.Equal(WinUIUtils.getResourceString("msg.newpasswordreset.length"), error);
            Assert.Equal("Invalid user name or password.", message);
            Assert.Equal("abc123", form.NewUserPassword);
            var http = new PELTERIAHttpManager();
            string server = MainController.GetInstance().ConfigurationManager.AppSettings.PELTERIAServer;
            // The server now accepts the new password and refuses the old one.
            Assert.True(http.TestLoginRequest(server, user, "abc123"));
            Assert.Throws<AuthorizationFailedException>(() => http.TestLoginRequest(server, user, "pw1"));
        }

        [Fact]
        public void MoveUserToProfileHandsBackTheProfilePicked()
        {
            var profiles = new SyncProfilesList();
            profiles.Add(new SyncProfile { Name = "Sales" });
            profiles.Add(new SyncProfile { Name = "Service" });
            // The dialog lists the given profiles; the second one is picked.
            var form = new MoveUserToProfileForm(profiles);
            Assert.Equal(DialogResult.OK, RunModal(form,
                () => { F<ListBox>(form, "lbProfiles").SelectedIndex = 1; return true; },
                ClickOK(form)));
            // Hands back the very object from the list, not a copy.
            Assert.Same(profiles[1], form.SelectedProfile);
        }

        [Fact]
        public void DataInfoShowsTheLastReviewsCountsSizesAndShares()
        {
            HHCDBSettings db = Users("Dana");
            // Totals expected from these numbers: 120 + 30 = 150 items, 48000 + 12000 = 60000 in
            // size (shown as 60.00), and contacts' 48000 of 60000 = 80.00 %.
            var summary = new SyncSummary { ContactCount = 120, ContactSize = 48000, ActivityCount = 30, ActivitySize = 12000 };
            var form = new DBDetailsForm(false, summary, MainController.GetInstance(), "Dana@example.com", db);
            // The only step closes the form once shown; the labels are read afterwards.
            RunModal(form, () => { form.Close(); return true; });
            Assert.Equal("150", F<Label>(form, "lblTotalNo").Text);
            Assert.Equal("60.00", F<Label>(form, "lblTotalSize").Text);
            Assert.Equal("80.00 %", F<Label>(form, "lblContactsTotal").Text);
        }
    }
}
