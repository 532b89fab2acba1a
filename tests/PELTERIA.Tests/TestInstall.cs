using System;
using System.IO;
using System.Reflection;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Shared;
using Microsoft.Win32;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>
    /// Points the registry's InstallDir at a temporary folder holding the shipped data files
    /// (copied from the test output folder), as an installation would.
    /// </summary>
    public static class TestInstall
    {
        static string dir;

        public static string Dir
        {
            get
            {
                if (dir != null) return dir;
                string d = Path.Combine(Path.GetTempPath(), "pelteria-test-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(d);
                string bin = AppDomain.CurrentDomain.BaseDirectory;
                foreach (string f in Directory.GetFiles(bin, "*.config"))
                    if (Path.GetFileName(f) == "pelteriaLogger.config" || f.EndsWith("fieldmap.config"))
                        File.Copy(f, d + Path.GetFileName(f));
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey("Software\\MelneBex\\PELTERIA"))
                    k.SetValue("InstallDir", d);
                // the install dir and the settings file names are read once and kept in statics
                Reset(typeof(GlobalUtils), "m_pelteriaInstallDir");
                Reset(typeof(ConfigurationMgr), "m_settingsFileName");
                Reset(typeof(ConfigurationMgr), "m_reviewSettingsFileName");
                return dir = d;
            }
        }

        static void Reset(Type t, string field)
        {
            t.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
