// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
// The tables and columns an ACT! database knows (standard ones here, custom ones in the file),
// and the conversion of column values between the file and the typed values callers see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Act.Framework.Fields;
using Act.Framework.Phones;

namespace Act.Framework.StandIn
{
    internal sealed class ColumnDef
    {
        public string Table;
        public string Column;
        public string Display;
        public FieldDataType Type;
        public int Length;
        public bool Custom;
        public bool ReadOnly;
        public string[] DropDown;
        public bool LimitToList;

        internal string RealName { get { return Table + "." + Column; } }
    }

    internal static class Schema
    {
        internal const string Contact = "TBL_CONTACT", Group = "TBL_GROUP", Activity = "TBL_ACTIVITY", Note = "TBL_NOTE",
            History = "TBL_HISTORY", Opportunity = "TBL_OPPORTUNITY", OpportunityProduct = "TBL_OPPORTUNITYPRODUCT", Product = "TBL_PRODUCT";

        static readonly Dictionary<string, string> tableDisplay = new Dictionary<string, string>
        {
            { Contact, "Contact" }, { Group, "Group" }, { Activity, "Activity" }, { Note, "Note" }, { History, "History" },
            { Opportunity, "Opportunity" }, { OpportunityProduct, "Opportunity Product" }, { Product, "Product" }
        };

        static readonly List<ColumnDef> standard = new List<ColumnDef>();

        static Schema()
        {
            const FieldDataType C = FieldDataType.Character, M = FieldDataType.Memo, N = FieldDataType.Number, D = FieldDataType.Decimal,
                Cu = FieldDataType.Currency, DT = FieldDataType.DateTime, Da = FieldDataType.Date, Y = FieldDataType.YesNo,
                P = FieldDataType.Phone, E = FieldDataType.Email, U = FieldDataType.URL, Us = FieldDataType.User;
            string[] common = { "CREATEDATE:Create Date", "EDITDATE:Edit Date", "CREATEUSERNAME:Record Creator", "EDITUSERNAME:Last Edited By" };
            Add(Contact, C, 128, "FULLNAME:Contact", "FIRSTNAME:First Name", "MIDDLENAME:Middle Name", "LASTNAME:Last Name", "SALUTATION:Salutation",
                "JOBTITLE:Title", "COMPANYNAME:Company", "DEPARTMENT:Department", "BUSINESS_SUFFIX:Phone Extension",
                "BUSINESS_LINE1:Address 1", "BUSINESS_LINE2:Address 2", "BUSINESS_LINE3:Address 3", "BUSINESS_CITY:City",
                "BUSINESS_STATE:State", "BUSINESS_POSTALCODE:ZIP Code", "BUSINESS_COUNTRYNAME:Country", "REFERREDBY:Referred By");
            Add(Contact, P, 32, "BUSINESS_PHONE:Phone", "MOBILE_PHONE:Mobile Phone", "FAX_PHONE:Fax", "HOME_PHONE:Home Phone");
            Add(Contact, E, 128, "BUSINESS_EMAIL:E-mail");
            Add(Contact, U, 256, "CONTACTWEBADDRESS:Web Site");
            Add(Contact, C, 64, "CATEGORY:ID/Status")[0].DropDown = new[] { "Customer", "Prospect", "Vendor", "Partner" };
            Add(Contact, Y, 0, "ISPRIVATE:Private");
            Add(Contact, Us, 0, "RECORDMANAGERID:Record Manager");
            AddCommon(Contact, common);
            Add(Group, C, 128, "NAME:Group Name");
            Add(Group, M, 0, "DESCRIPTION:Description");
            Add(Group, Us, 0, "RECORDMANAGERID:Record Manager");
            AddCommon(Group, common);
            Add(Activity, N, 0, "ACTIVITYTYPEID:Type", "PRIORITYID:Priority", "LEADMINUTES:Lead Time", "RECURFREQUENCY:Recur Every");
            Add(Activity, C, 256, "REGARDING:Regarding", "LOCATION:Location");
            Add(Activity, C, 16, "RECURTYPE:Recurrence");
            Add(Activity, M, 0, "DETAILS:Details");
            Add(Activity, DT, 0, "STARTDATETIME:Start Date", "ENDDATETIME:End Date");
            Add(Activity, Da, 0, "RECURENDDATE:Recur Until");
            Add(Activity, Y, 0, "ISTIMELESS:Timeless", "ISALARMED:Alarm", "ISCLEARED:Cleared", "ISPRIVATE:Private");
            Add(Activity, Us, 0, "SCHEDULEDFORID:Scheduled For", "SCHEDULEDBYID:Scheduled By");
            AddCommon(Activity, common);
            Add(Note, M, 0, "NOTETEXT:Regarding");
            Add(Note, DT, 0, "DISPLAYDATE:Date");
            Add(Note, Y, 0, "ISPRIVATE:Private");
            Add(Note, Us, 0, "RECORDMANAGERID:Record Manager");
            AddCommon(Note, common);
            Add(History, N, 0, "HISTORYTYPEID:Type");
            Add(History, C, 256, "REGARDING:Regarding", "RESULT:Result");
            Add(History, M, 0, "DETAILS:Details");
            Add(History, DT, 0, "STARTDATETIME:Date", "ENDDATETIME:End Date");
            Add(History, Y, 0, "ISPRIVATE:Private");
            Add(History, Us, 0, "RECORDMANAGERID:Record Manager");
            AddCommon(History, common);
            Add(Opportunity, C, 128, "NAME:Opportunity Name", "COMPETITOR:Competitor", "REASON:Reason");
            Add(Opportunity, N, 0, "STATUSNUM:Status", "PROBABILITY:Probability");
            Add(Opportunity, FieldDataType.Guid, 0, "STAGEID:Stage");
            Add(Opportunity, C, 128, "PROCESSNAME:Process", "STAGENAME:Stage Name").ForEach(c => c.ReadOnly = true);
            Add(Opportunity, Da, 0, "OPENDATE:Open Date", "ESTIMATEDCLOSEDATE:Estimated Close Date", "ACTUALCLOSEDATE:Actual Close Date");
            Add(Opportunity, Y, 0, "ISPRIVATE:Private");
            Add(Opportunity, Us, 0, "RECORDMANAGERID:Record Manager");
            AddCommon(Opportunity, common);
            Add(OpportunityProduct, C, 128, "NAME:Name", "ITEMNUMBER:Item Number");
            Add(OpportunityProduct, FieldDataType.Guid, 0, "PRODUCTID:Product");
            Add(OpportunityProduct, D, 0, "QUANTITY:Quantity", "DISCOUNT:Discount %");
            Add(OpportunityProduct, Cu, 0, "COST:Cost", "PRICE:Price");
            AddCommon(OpportunityProduct, common);
            Add(Product, C, 128, "NAME:Name", "ITEMNUMBER:Item Number");
            Add(Product, Cu, 0, "COST:Cost", "PRICE:Price");
            AddCommon(Product, common);
        }

        static void AddCommon(string table, string[] common)
        {
            Add(table, DT, 0, common[0], common[1]);
            Add(table, FieldDataType.Character, 128, common[2], common[3]);
        }

        const FieldDataType DT = FieldDataType.DateTime;

        static List<ColumnDef> Add(string table, FieldDataType type, int length, params string[] columns)
        {
            var added = new List<ColumnDef>();
            foreach (string c in columns)
            {
                string[] p = c.Split(':');
                var def = new ColumnDef { Table = table, Column = p[0], Display = p[1], Type = type, Length = length };
                standard.Add(def);
                added.Add(def);
            }
            return added;
        }

        internal static string TableDisplay(string table)
        {
            string d;
            return tableDisplay.TryGetValue(table, out d) ? d : table;
        }

        internal static bool IsTable(string table) { return tableDisplay.ContainsKey(table); }

        internal static IEnumerable<ColumnDef> Columns(DbFile db, string table)
        {
            return standard.Where(c => c.Table == table).Concat(db.CustomFields.Where(c => string.Equals(c.Table, table, StringComparison.OrdinalIgnoreCase)));
        }

        internal static IEnumerable<ColumnDef> AllColumns(DbFile db) { return standard.Concat(db.CustomFields); }

        /// <summary>Finds a column: real name "TABLE.COLUMN" (or "COLUMN" of the given table), or display name
        /// "Table.Display" / "Display". Throws when the field does not exist.</summary>
        internal static ColumnDef Find(DbFile db, string table, string name, bool realName)
        {
            ColumnDef def = TryFind(db, table, name, realName);
            if (def == null)
                throw new ArgumentException(string.Format("Field '{0}' does not exist in this database.", name));
            return def;
        }

        internal static ColumnDef TryFind(DbFile db, string table, string name, bool realName)
        {
            if (name == null) return null;
            IEnumerable<ColumnDef> cols = table == null ? AllColumns(db) : Columns(db, table);
            int dot = name.LastIndexOf('.');
            string prefix = dot < 0 ? null : name.Substring(0, dot), field = dot < 0 ? name : name.Substring(dot + 1);
            StringComparison ic = StringComparison.OrdinalIgnoreCase;
            if (realName)
                return cols.FirstOrDefault(c => string.Equals(c.Column, field, ic) && (prefix == null || string.Equals(c.Table, prefix, ic)));
            return cols.FirstOrDefault(c => string.Equals(c.Display, field, ic) && (prefix == null || string.Equals(TableDisplay(c.Table), prefix, ic)))
                ?? cols.FirstOrDefault(c => string.Equals(c.Display, name, ic));
        }

        internal static Type ClrType(FieldDataType t)
        {
            switch (t)
            {
                case FieldDataType.Number: return typeof(int);
                case FieldDataType.Decimal:
                case FieldDataType.Currency: return typeof(decimal);
                case FieldDataType.Date:
                case FieldDataType.DateTime: return typeof(DateTime);
                case FieldDataType.YesNo: return typeof(bool);
                case FieldDataType.Phone: return typeof(PhoneNumber);
                case FieldDataType.Guid:
                case FieldDataType.User: return typeof(Guid);
                default: return typeof(string);
            }
        }

        /// <summary>Typed value of a stored column value (strings are "" and yes/no is false when empty).</summary>
        internal static object FromStore(ColumnDef c, object v, DbFile db)
        {
            Type t = ClrType(c.Type);
            if (v == null || (v is string && (string)v == "" && t != typeof(string)))
                return t == typeof(string) ? "" : t == typeof(bool) ? (object)false : null;
            if (t == typeof(PhoneNumber))
                return PhoneNumber.FromStored(v.ToString(), PhoneManager.DefaultDialCode(db.Culture));
            return Values.ConvertTo(v, t);
        }

        /// <summary>JSON value to keep for a typed value; null means the column is emptied.</summary>
        internal static object ToStore(ColumnDef c, object v, DbFile db)
        {
            if (v == null || v is DBNull) return null;
            Type t = ClrType(c.Type);
            if (t == typeof(string))
            {
                string s = v.ToString();
                return s == "" ? null : s;
            }
            if (v is string && ((string)v).Trim() == "") return null;
            if (t == typeof(PhoneNumber))
                return (v as PhoneNumber ?? PhoneNumber.FromStored(v.ToString(), PhoneManager.DefaultDialCode(db.Culture))).ToString();
            object typed = Values.ConvertTo(v, t);
            if (typed is DateTime)
                return c.Type == FieldDataType.Date ? ((DateTime)typed).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    : ((DateTime)typed).ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
            if (typed is Guid) return ((Guid)typed).ToString();
            return typed;
        }
    }
}
