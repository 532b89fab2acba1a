// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Linq;
using System.Security;
using System.Text;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Fields
{
    /// <summary>The fields of each table; administrators and managers may add custom fields.</summary>
    public class FieldManager
    {
        readonly ActFramework fw;

        internal FieldManager(ActFramework fw) { this.fw = fw; }

        public MutableEntityFieldDescriptor[] GetFieldDescriptors(string tableName)
        {
            return Schema.Columns(fw.Session.Data, tableName).Select(MutableEntityFieldDescriptor.For).ToArray();
        }

        /// <summary>Adds a field to a table (TBL_CONTACT, TBL_OPPORTUNITY ...); its column is "CUST_" and the display name's letters.</summary>
        public MutableEntityFieldDescriptor CreateCustomField(string tableName, string displayName, FieldDataType type, int length)
        {
            Session s = fw.Session;
            if (!s.IsAdministrator)
                throw new SecurityException("Only an Administrator or a Manager can define fields.");
            string table = (tableName ?? "").ToUpperInvariant();
            if (!Schema.IsTable(table))
                throw new ArgumentException("Unknown table " + tableName);
            if (string.IsNullOrEmpty(displayName) || Schema.TryFind(s.Data, table, displayName, false) != null)
                throw new ArgumentException(string.Format("Field '{0}' already exists in {1}.", displayName, table));
            var sb = new StringBuilder("CUST_");
            foreach (char ch in displayName)
                if (char.IsLetterOrDigit(ch)) sb.Append(ch);
            string column = sb.ToString();
            for (int n = 2; Schema.TryFind(s.Data, table, column, true) != null; n++)
                column = sb.ToString() + "_" + n;
            var def = new ColumnDef { Table = table, Column = column, Display = displayName, Type = type, Length = length, Custom = true };
            s.Db.Change(f => f.CustomFields.Add(def));
            return MutableEntityFieldDescriptor.For(def);
        }
    }
}
