namespace MelneBex.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// Who saved settings.pelteria: the user interface or the sync engine.
	/// </summary>
	public enum ConfigurationSavedBy
	{
		/// <summary>
		/// Underlying values are implicit, UI = 0 and SE = 1. Reordering the members changes any
		/// stored or compared number.
		/// </summary>
		UI,
		SE
	}

	/// <summary>
	/// Raised by ConfigurationMgr after the settings were saved.
	/// </summary>
	public delegate void DelegateConfigurationSaved(object sender, ConfigurationSavedArgs e);
}
