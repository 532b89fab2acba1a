using System;
using System.IO;
using MelneBex.PELTERIA.Shared;
using Microsoft.Win32;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>
    /// Points the registry's InstallDir (HKCU Software\MelneBex\PELTERIA) at a new temp directory, once per test run.
    /// </summary>
    internal static class InstallDirFixture
    {
        private static readonly string dir = Init();

        public static string Dir { get { return dir; } }

        private static string Init()
        {
            string d = Path.Combine(Path.GetTempPath(), "pelteria-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(d);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MelneBex\PELTERIA"))
                key.SetValue("InstallDir", d);
            return GlobalUtils.getInstallDir();
        }
    }
}
