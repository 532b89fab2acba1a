using System;
using System.IO;
using System.Reflection;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Shared;
using Microsoft.Win32;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>
    /// Points the registry's InstallDir (HKCU Software\MelneBex\PELTERIA) at a new temp folder holding the
    /// install's data files (copied from the test output folder), once per test run, as an installation would.
    /// </summary>
    internal static class InstallDirFixture
    {
        /// <summary>
        /// Built on first use of Dir, so every test in the run shares one folder and one registry
        /// value.
        /// </summary>
        private static readonly string dir = Init();

        public static string Dir { get { return dir; } }

        private static string Init()
        {
            // The trailing separator lets a file name be appended directly below, and the registry
            // value keeps it too.
            string d = Path.Combine(Path.GetTempPath(), "pelteria-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(d);
            // Only *.config files are copied, and an existing copy is overwritten.
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.config"))
                File.Copy(f, d + Path.GetFileName(f), true);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MelneBex\PELTERIA"))
                key.SetValue("InstallDir", d);
            // the install dir and the settings file names are read once and kept in statics
            Reset(typeof(GlobalUtils), "m_pelteriaInstallDir");
            Reset(typeof(ConfigurationMgr), "m_settingsFileName");
            Reset(typeof(ConfigurationMgr), "m_reviewSettingsFileName");
            return d;
        }

        private static void Reset(Type t, string field)
        {
            // If a field is renamed, GetField returns null and this throws, so no test can get the
            // folder.
            t.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
