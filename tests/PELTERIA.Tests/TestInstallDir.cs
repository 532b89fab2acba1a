using System;
using System.IO;
using MelneBex.PELTERIA.Shared;
using Microsoft.Win32;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>
    /// Points the registry's InstallDir (HKCU Software\MelneBex\PELTERIA) at a new temp directory holding the
    /// install's data files, once per test run.
    /// </summary>
    internal static class InstallDirFixture
    {
        private static readonly string dir = Init();

        public static string Dir { get { return dir; } }

        private static string Init()
        {
            string d = Path.Combine(Path.GetTempPath(), "pelteria-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(d);
            // the data files an install ships (settings templates, field maps, DBManager.dll.config)
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.config"))
                File.Copy(f, d + Path.GetFileName(f), true);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MelneBex\PELTERIA"))
                key.SetValue("InstallDir", d);
            return GlobalUtils.getInstallDir();
        }
    }
}
