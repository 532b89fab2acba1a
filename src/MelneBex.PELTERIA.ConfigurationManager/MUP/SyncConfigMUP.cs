namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// Sync configuration of a database of the multiple user (admin console) mode.
	/// </summary>
	public class SyncConfigMUP : SyncConfig
	{
		public SyncConfigMUP()
		{
			// The base constructor runs first, so this value replaces any plugin name it set.
			pluginName = "MUP";
		}
	}
}
