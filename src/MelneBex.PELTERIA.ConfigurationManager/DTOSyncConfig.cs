using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// The configuration sent to a user's handheld: which ACT! database and user, the mapped fields,
	/// and whether the handheld's data is to be rebuilt (flush) before the update.
	/// </summary>
	public class DTOSyncConfig
	{
		/// <summary>
		/// None by default, so a newly built config requests no update until the sender sets a
		/// type.
		/// </summary>
		public ConfigUpdateType updateType = ConfigUpdateType.None;
		public bool flush = false;
		public bool flushActivities = false;
		public string actUserId = "";
		public string actMyRecordId = "";
		public string actDbFileName = "";
		public string cultureInfoName = "";
		public string currencyIso = "";
		/// <summary>
		/// Both field arrays stay null until filled, so a reader must cope with a config that
		/// carries no mapped fields.
		/// </summary>
		public PELTERIAFieldInfo[] fieldInfo = null;
		public PELTERIAOpportunityFieldInfo[] opportunityFieldInfo = null;

		public DTOSyncConfig()
		{
		}
	}
}
