/*
 * Tests the configuration manager: building a configuration, saving it to XML and loading it back,
 * reading a profile in an older format, failing on missing or broken files, and deciding when a
 * sync is due. Sample builds a configuration with values set across app settings, proxy, mail,
 * schedule and one database with two users. Xml turns a whole configuration into one string, so a
 * round trip is checked in a single comparison. Files go into the fixture's directory, which the
 * tests also expect to hold the manager's settings file and its backup.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Exceptions;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    public class ConfigurationTests
    {
        static ConfigurationMgr Sample()
        {
            // Create is given MUP mode, which is why AppSettings can be cast to the MUP settings
            // type.
            ConfigurationMgr cfg = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "7.0");
            PELTERIAAppSettingsMUP app = (PELTERIAAppSettingsMUP)cfg.AppSettings;
            app.PELTERIAServer = "https://127.0.0.1:8443/ws2007/";
            app.UsePassword = true;
            app.MUPPassword = new Password("console");
            app.Proxy.ProxyPassword = new Password("proxypwd");
            app.Proxy.ProtocolVersion = HttpProtocolVersion.V1_0;
            app.EmailSettings.AuthenticationMode = SMTPAuthenticationMode.Ntlm;
            // DailySchedule is indexed by day of week, then hour, as the schedule test below uses
            // it, so [0][3] switches off Sunday 03:00.
            app.SyncSchedule.DailySchedule[0][3] = false;
            HHCDBSettings db = new HHCDBSettings(PELTERIAPluginMode.MUP);
            db.DatabaseFileName = "/data/Example.pad";
            db.AdminUserName = "Admin";
            db.AdminPassword = new Password("Admin123");
            db.SyncConfig.HHSyncSchedule.setWeekend(120);
            foreach (string name in new[] { "Chris", "Dana" })
            {
                PELTERIAUser u = new PELTERIAUser();
                u.DBUserName = name;
                u.DBPassword = new Password(name.ToLower() + "1");
                u.PELTERIAUserName = name.ToLower() + "@example.com";
                u.PELTERIAPassword = new Password("hh-" + name);
                db.AddPELTERIAUser(u);
            }
            cfg.DBSettingsList = new[] { db };
            return cfg;
        }

        /// <summary>
        /// Comparing these strings compares every member XmlSerializer writes, so a member it skips
        /// is not covered by the round trip.
        /// </summary>
        static string Xml(ConfigurationMgr cfg)
        {
            StringWriter w = new StringWriter();
            new XmlSerializer(typeof(ConfigurationMgr)).Serialize(w, cfg);
            return w.ToString();
        }

        static string Temp(string name) { return Path.Combine(InstallDirFixture.Dir, name); }

        [Fact]
        public void FreshInstallCreatesEmptyMUPConfiguration()
        {
            // The settings file is deleted first so GetConfiguration cannot read an earlier one.
            // The expected result is an empty MUP configuration whose settings path is that file
            // in the fixture directory.
            string settings = Temp("settings.pelteria");
            if (File.Exists(settings)) File.Delete(settings);
            ConfigurationMgr cfg = ConfigurationMgr.GetConfiguration();
            Assert.Equal(PELTERIAPluginMode.MUP, cfg.PluginMode);
            Assert.Empty(cfg.DBSettingsList);
            Assert.IsType<PELTERIAAppSettingsMUP>(cfg.AppSettings);
            Assert.Equal(settings, ConfigurationMgr.GetSettingsFileName());
        }

        [Fact]
        public void SavesAndLoadsBackEqual()
        {
            ConfigurationMgr cfg = Sample();
            string file = Temp("roundtrip.pelteria");
            Assert.True(cfg.SaveConfigurationToXML(file));
            ConfigurationMgr loaded = ConfigurationMgr.loadConfigurationFromXML(file);
            // Besides matching XML, decrypted passwords and the weekend interval must come back,
            // and user order must hold, so index 1 is Dana.
            Assert.Equal(Xml(cfg), Xml(loaded));
            Assert.Equal("dana1", loaded.DBSettingsList[0].UserList[1].DBPassword.getDecryptedText());
            Assert.Equal(120, loaded.DBSettingsList[0].SyncConfig.HHSyncSchedule.weekend);
        }

        [Fact]
        public void LoadSettingsReadsOldNamesAndPlainTextPasswords()
        {
            string file = Temp("profile.pelteria");
            Sample().SaveConfigurationToXML(file);
            string xml = File.ReadAllText(file);
            // an older version: misspelt admin password element in plain text, SyncConfig, capitalised schedule names
            int a = xml.IndexOf("<AdminPassword>"), b = xml.IndexOf("</AdminPassword>") + "</AdminPassword>".Length;
            xml = xml.Substring(0, a) + "<AdminPasword>OldAdmin</AdminPasword>" + xml.Substring(b);
            // Replace changes every occurrence, so each SyncConfigMUP name and weekend tag in the
            // file is renamed, not only the first.
            xml = xml.Replace("SyncConfigMUP", "SyncConfig").Replace("<weekend>", "<Weekend>").Replace("</weekend>", "</Weekend>");
            File.WriteAllText(file, xml);

            // loadProfile must accept the renamed elements and the plain text password; the
            // asserts after it check that the rest still loads as saved.
            ConfigurationMgr cfg = ConfigurationMgr.loadProfile(file);
            HHCDBSettings db = cfg.DBSettingsList[0];
            Assert.Equal("OldAdmin", db.AdminPassword.getDecryptedText());
            Assert.Equal(120, db.SyncConfig.HHSyncSchedule.weekend);
            Assert.Equal(new[] { "chris@example.com", "dana@example.com" }, Array.ConvertAll(db.UserList, u => u.PELTERIAUserName));
            Assert.Equal("hh-Dana", db.UserList[1].PELTERIAPassword.getDecryptedText());
            PELTERIAAppSettingsMUP app = (PELTERIAAppSettingsMUP)cfg.AppSettings;
            Assert.Equal("https://127.0.0.1:8443/ws2007/", app.PELTERIAServer);
            // The MUP password is checked with Equals against the plain string rather than by
            // decrypting it.
            Assert.True(app.MUPPassword.Equals("console"));
            Assert.Equal("proxypwd", app.Proxy.ProxyPassword.getDecryptedText());
            Assert.Equal(HttpProtocolVersion.V1_0, app.Proxy.ProtocolVersion);
            Assert.Equal(SMTPAuthenticationMode.Ntlm, app.EmailSettings.AuthenticationMode);
            Assert.False(app.SyncSchedule.DailySchedule[0][3]);
            Assert.NotEmpty(db.UserList[0].OpportunityFieldInfoList); // from the shipped default field map
        }

        [Fact]
        public void LoadSettingsGivesBackWhatSaveAsSaved()
        {
            ConfigurationMgr cfg = Sample();
            PELTERIAUser u = cfg.DBSettingsList[0].UserList[0];
            // Sample leaves every per-user setting set here unassigned, so the test covers what
            // Save As and Load keep beyond the sample.
            u.AccountTypeName = AccountTypeName.iPhonePro;
            u.NHTypesToSync = new[] { new PELTERIANoteHistoryType { name = "Note", id = 0 }, new PELTERIANoteHistoryType { name = "Call", id = 1 } };
            u.NumberNToSync = NumberNToSync.Zero;       // as Add Multiple Users sets it
            u.NumberHToSync = NumberHToSync.ALLH;
            u.PELTERIAPlusType = PELTERIAPlusType.None;
            u.ProcessesToSync = new[] { new PELTERIAProcess { id = "p1", process = "Sales" }, new PELTERIAProcess { id = "p2", process = "Renewal", active = false,
                processDescription = "Yearly", stages = new[] { new PELTERIAStage { id = "s1", name = "Quote", ordinal = 1, probability = 40 } } } };
            u.SyncActivitiesFor = SyncActivitiesFor.UserAndGroups;
            u.SyncActivitiesStarting = SyncStartBefore.OneMonth;
            u.SyncActivitiesEnding = SyncEndAfter.Immediately;
            u.FieldInfoList = new[] { new PELTERIAFieldInfo("TBL_CONTACT.COMPANYNAME", "company", "Company", false, FieldSecurityAccess.ReadWrite, true, false),
                new PELTERIAFieldInfo("TBL_CONTACT.JOBTITLE", "title", "Title", false, FieldSecurityAccess.Edit, true, false) };
            // The database-level lists hold only inactive entries, so the assert below fails if
            // either comes back active.
            cfg.DBSettingsList[0].ProcessList = new[] { new PELTERIAProcess { id = "p3", process = "Old", active = false } };
            cfg.DBSettingsList[0].ActivityTypeList = new[] { new PELTERIAActivityType { id = 5, name = "Marketing Call", active = false } };
            string file = Temp("saveas.pelteria");
            Assert.True(cfg.SaveConfigurationToXML(file));   // File > Save As

            HHCDBSettings d = ConfigurationMgr.loadProfile(file).DBSettingsList[0];   // File > Load
            PELTERIAUser l = d.UserList[0];
            Assert.False(d.ProcessList[0].active || d.ActivityTypeList[0].active);
            Assert.Equal(AccountTypeName.iPhonePro, l.AccountTypeName);
            Assert.Equal(new[] { "Note", "Call" }, Array.ConvertAll(l.NHTypesToSync, t => t.name));
            Assert.Equal(NumberNToSync.Zero, l.NumberNToSync);
            Assert.Equal(NumberHToSync.ALLH, l.NumberHToSync);
            Assert.Equal(PELTERIAPlusType.None, l.PELTERIAPlusType);
            // Each process is reduced to "id process active stageCount", with a missing stage list
            // counting as 0. p1, whose active was never set, is expected True with 0 stages, and
            // p2 False with its one stage.
            Assert.Equal(new[] { "p1 Sales True 0", "p2 Renewal False 1" }, Array.ConvertAll(l.ProcessesToSync, p => p.id + " " + p.process + " " + p.active + " " + (p.stages ?? new PELTERIAStage[0]).Length));
            Assert.Equal("Yearly Quote 40", l.ProcessesToSync[1].processDescription + " " + l.ProcessesToSync[1].stages[0].name + " " + l.ProcessesToSync[1].stages[0].probability);
            Assert.Equal(SyncActivitiesFor.UserAndGroups, l.SyncActivitiesFor);
            Assert.Equal(SyncStartBefore.OneMonth, l.SyncActivitiesStarting);
            Assert.Equal(SyncEndAfter.Immediately, l.SyncActivitiesEnding);
            Assert.Equal(Array.ConvertAll(u.FieldInfoList, f => f.bbName + " " + f.fieldAccess + " " + f.dataType), Array.ConvertAll(l.FieldInfoList, f => f.bbName + " " + f.fieldAccess + " " + f.dataType));
        }

        [Fact]
        public void MissingFileAndBackupGiveFileNotFound()
        {
            // The backup is deleted first so the missing file has no fallback; File.Delete does
            // not throw when the file is absent.
            File.Delete(Temp("settings.pelteria.bkp"));
            Assert.Throws<ConfigurationFileNotFoundException>(() => ConfigurationMgr.loadConfigurationFromXML(Temp("missing.pelteria")));
            // With both the backup and the file broken, the expected error changes to a loading
            // failure. finally removes the backup so other tests do not find it.
            File.WriteAllText(Temp("settings.pelteria.bkp"), "<broken");
            File.WriteAllText(Temp("broken.pelteria"), "<broken");
            try { Assert.Throws<ConfigurationLoadingFailedException>(() => ConfigurationMgr.loadConfigurationFromXML(Temp("broken.pelteria"))); }
            finally { File.Delete(Temp("settings.pelteria.bkp")); }
        }

        [Fact]
        public void MUPSyncFollowsIntervalAndDailySchedule()
        {
            ConfigurationMgr cfg = Sample();
            PELTERIAAppSettingsMUP app = (PELTERIAAppSettingsMUP)cfg.AppSettings;
            DateTime now = DateTime.Now;
            // With a one-hour interval, 90 minutes since the last sync is due and 30 minutes is
            // not.
            app.SyncSchedule.Hours = 1;
            cfg.LastTimeSynced = now.AddMinutes(-90);
            Assert.True(cfg.IsMUPSyncScheduled());
            cfg.LastTimeSynced = now.AddMinutes(-30);
            Assert.False(cfg.IsMUPSyncScheduled());
            cfg.LastTimeSynced = now.AddMinutes(-90);
            // Switching off the current day and hour stops a sync that the 90-minute gap would
            // otherwise make due.
            app.SyncSchedule.DailySchedule[(int)now.DayOfWeek][now.Hour] = false;
            Assert.False(cfg.IsMUPSyncScheduled());
        }

        [Fact]
        public void DatabaseSyncUsesTheIntervalOfThePartOfTheWeek()
        {
            HHCDBSettings db = Sample().DBSettingsList[0];
            HHSyncSchedule s = db.SyncConfig.HHSyncSchedule;
            // Only the part of the week that now falls in gets a 30-minute interval and the others
            // get 0; for example, if now is in the weekend part, weekend is 30. Then 45 minutes
            // since the last sync end is due and 10 minutes is not.
            SyncSchedule part = GlobalUtils.CheckSyncSchedule(DateTime.Now);
            s.weekdayMorn = part == SyncSchedule.WeekdayDay ? 30 : 0;
            s.weekdayEve = part == SyncSchedule.WeekdayNight ? 30 : 0;
            s.weekend = part == SyncSchedule.Weekend ? 30 : 0;
            db.SyncStatus.LastTimeSyncEnd = DateTime.Now.AddMinutes(-45);
            Assert.True(db.IsSUPSyncScheduled());
            db.SyncStatus.LastTimeSyncEnd = DateTime.Now.AddMinutes(-10);
            Assert.False(db.IsSUPSyncScheduled());
        }
    }
}
