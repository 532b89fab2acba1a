// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
// The databases this machine has opened, by name: what a host log-on (host + database name) finds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Act.Framework.StandIn
{
    internal static class DatabaseList
    {
        static string File_
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ActStandIn", "databases.txt"); }
        }

        static Dictionary<string, string> Read()
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(File_))
                foreach (string line in File.ReadAllLines(File_))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) map[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            return map;
        }

        internal static void Register(string name, string path)
        {
            try
            {
                Dictionary<string, string> map = Read();
                string known;
                if (map.TryGetValue(name, out known) && known == path) return;
                map[name] = path;
                Directory.CreateDirectory(Path.GetDirectoryName(File_));
                File.WriteAllLines(File_, map.Select(kv => kv.Key + "\t" + kv.Value).ToArray());
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        internal static string Find(string name)
        {
            string path;
            return Read().TryGetValue(name ?? "", out path) ? path : null;
        }

        internal static bool IsLocalHost(string host)
        {
            string h = (host ?? "").Trim();
            return h == "" || h == "." || h == "127.0.0.1" || h == "::1" || h.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || h.Equals("(local)", StringComparison.OrdinalIgnoreCase) || h.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
