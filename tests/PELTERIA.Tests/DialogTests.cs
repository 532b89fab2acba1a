using System;
using System.Reflection;
using System.Windows.Forms;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.WinUI;
using MelneBex.PELTERIA.WinUI.Forms;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>The console's dialogs, shown modally on real settings: they refuse harmless mistakes and save what they edit.</summary>
    public class DialogTests
    {
        // Shows the dialog modally and runs one step per timer tick (the application goes idle in between).
        static DialogResult RunModal(Form form, params Func<bool>[] steps)
        {
            int step = 0, ticks = 0;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (++ticks > 200) { timer.Stop(); form.Close(); return; }
                if (step < steps.Length && steps[step]()) step++;
            };
            form.Shown += (s, e) => timer.Start();
            try { return form.ShowDialog(); } finally { timer.Dispose(); form.Dispose(); }
        }

        // A control (or other field) of the form, private or inherited.
        static T F<T>(object o, string name)
        {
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
            return () => { Button ok = F<Button>(form, "btnOKNext"); if (!ok.Enabled) return false; ok.PerformClick(); return true; };
        }

        static string Error(Form form, Control control) { return F<ErrorProvider>(form, "epDialogErrorProvider").GetError(control); }

        static PELTERIAAppSettingsMUP Settings()
        {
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
            Assert.Equal(WinUIUtils.getResourceString("warn.scheduling.empty"), error);
            Assert.True(app.SyncSchedule.DailySchedule[1][9]);
            Assert.False(app.SyncSchedule.DailySchedule[0][9]);
            Assert.Equal(2, app.SyncSchedule.Hours);

            var schedule = new HHSyncSchedule();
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

        [Fact]
        public void MaintenanceWaitsForATickedUserAndMarksOnlyThoseForResend()
        {
            HHCDBSettings db = new HHCDBSettings(PELTERIAPluginMode.MUP);
            db.DatabaseFileName = "/data/Example.pad";
            foreach (string name in new[] { "Chris", "Dana" })
                db.AddPELTERIAUser(new PELTERIAUser { DBUserName = name, PELTERIAUserName = name + "@example.com" });
            var form = new MaintenanceForm("SendAll", new[] { db });
            ListView users = F<ListView>(form, "lvMaintenance");
            bool okWithNoUser = true;
            Assert.Equal(DialogResult.OK, RunModal(form,
                () => { okWithNoUser = F<Button>(form, "btnOKNext").Enabled; users.Items[1].Checked = true; return true; },
                ClickOK(form)));
            Assert.False(okWithNoUser);
            Assert.Equal(new object[] { "Dana@example.com" }, form.GetSelectedPELTERIAUserNamesList().ToArray());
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
            Assert.True(app.MUPPassword.Equals("secret1"));

            var security = new SecurityForm(app);
            Assert.Equal(DialogResult.OK, RunModal(security,
                () => { F<NumericUpDown>(security, "nudDisableAfter").Value = 5; F<CheckBox>(security, "cbWipeData").Checked = true; return true; },
                ClickOK(security)));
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
            string user = "p8-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (var wc = new System.Net.WebClient())
                wc.UploadString("http://127.0.0.1:8444/accounts", "{\"userName\":\"" + user + "\",\"password\":\"pw1\"}");
            foreach (string pwd in new[] { "pw1", "wrong" })
            {
                var form = new UserStatisticsForm("https://mware.example/ws2007/servlet/SubscriberLoginServlet",
                    System.Text.Encoding.UTF8.GetBytes("Username=" + Uri.EscapeDataString(user) + "&Password=" + pwd),
                    "Content-Type: application/x-www-form-urlencoded\n\r");
                form.Show();
                string text = F<TextBox>(form, "tbStatistics").Text;
                form.Dispose();
                Assert.Contains(pwd == "pw1" ? "User: " + user + "\r\nSubscription status: Expired" : "Login failed", text);
            }
        }
    }
}
