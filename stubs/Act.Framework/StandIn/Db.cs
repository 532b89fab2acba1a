// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
// One open ACT! database per .pad path: read from its JSON file, every change written back at once.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Act.Framework.StandIn
{
    internal sealed class Db
    {
        static readonly Dictionary<string, Db> open = new Dictionary<string, Db>();
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy { ProcessDictionaryKeys = false } },
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Decimal,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() }
        };

        internal readonly string Path;
        DbFile data;
        DateTime stamp;
        long size;

        Db(string path) { Path = path; }

        internal static Db Open(string path)
        {
            lock (open)
            {
                Db db;
                if (!open.TryGetValue(path, out db))
                    open[path] = db = new Db(path);
                db.Refresh();
                return db;
            }
        }

        /// <summary>Name of the database: the .pad file name without extension.</summary>
        internal string Name { get { return System.IO.Path.GetFileNameWithoutExtension(Path); } }

        internal DbFile Data
        {
            get { lock (this) { Refresh(); return data; } }
        }

        internal void Change(Action<DbFile> change)
        {
            lock (this)
            {
                Refresh();
                try
                {
                    change(data);
                    Save();
                }
                catch
                {
                    data = null;   // drop a half-made change: the file is read again
                    throw;
                }
            }
        }

        void Refresh()
        {
            var fi = new FileInfo(Path);
            if (!fi.Exists)
                throw new FileNotFoundException("ACT! database not found: " + Path, Path);
            if (data != null && fi.LastWriteTimeUtc == stamp && fi.Length == size)
                return;
            string text = File.ReadAllText(Path);
            DbFile d = JsonConvert.DeserializeObject<DbFile>(text, settings);
            if (d == null)
                throw new InvalidDataException("Not an ACT! database: " + Path);
            d.Normalize();
            data = d;
            stamp = fi.LastWriteTimeUtc;
            size = fi.Length;
        }

        void Save()
        {
            string tmp = Path + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(data, settings));
            if (File.Exists(Path))
                File.Replace(tmp, Path, null);
            else
                File.Move(tmp, Path);
            var fi = new FileInfo(Path);
            stamp = fi.LastWriteTimeUtc;
            size = fi.Length;
        }
    }
}
