using System.Collections;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// What the console read from one ACT! database at login (groups, activity and note/history types,
	/// processes, products, users, fields and their mapping), kept by DatabaseCacheRegistry under the database name.
	/// </summary>
	public class DTODBCache
	{
        /// <summary>
        /// Strings start empty. Arrays, lists and tables start null until filled, so readers must
        /// check for null before use.
        /// </summary>
        public string DatabaseFileName = "";
        public string CurrentHost = "";
        public string CultureInfoName = "";
        public string CurrencyISO = "";
        public PELTERIAGroup[] GroupList = null;
        public PELTERIAGroup[] AllGroupList = null;
        public PELTERIAActivityType[] ActivityTypeList = null;
        public PELTERIAPriority[] Priorities = null;
        public PELTERIANoteHistoryType[] NHTypeList = null;
        public PELTERIAProcess[] ProcessList = null;
        public PELTERIAProduct[] Products = null;
        public PELTERIAUser[] UserList = null;
        public DBUserInfo[] DBUserInfoList = null;
        public DBOpportunityUserInfo[] DBOpportunityUserInfoList = null;
        /// <summary>
        /// 0 until the contact count is read.
        /// </summary>
        public int DBContactsNumber = 0;
        public ArrayList CustomFields = null;
        public ArrayList CustomOpportunityFields = null;
        /// <summary>
        /// Untyped Hashtables: the key and value types are whatever the code filling them puts in.
        /// </summary>
        public Hashtable FieldStructTable = null;
        public Hashtable OpportunityFieldStructTable = null;
        public Hashtable QSalesFields = null;
        public PELTERIAFieldInfo[] FieldInfoList = null;
        public DTOFieldInfo[] DTOFieldInfoList = null;
        public PELTERIAOpportunityFieldInfo[] OpportunityFieldInfoList = null;
        public DTOOpportunityFieldInfo[] DTOOpportunityFieldInfoList = null;

		public DTODBCache()
		{
		}
	}
}
