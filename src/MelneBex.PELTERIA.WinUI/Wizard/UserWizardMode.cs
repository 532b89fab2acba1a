namespace MelneBex.PELTERIA.WinUI.Wizard
{
	/// <summary>
	/// The page of a sync profile that the user wizard shows as a dialog.
	/// </summary>
	public enum UserWizardMode
	{
		/// <summary>
		/// Profiles_Groups is the default case in WizardHelper and opens SelectContactsToSync.
		/// </summary>
		Profiles_Groups,
		Profiles_Activities,
		Profiles_NHs,
		Profiles_Opportunities
	}
}
