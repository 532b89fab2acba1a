/*
 * Holds the state of the user wizard: the sync filter being edited, which may be a user or a sync
 * profile, and the database settings it belongs to. A factory creates instances for an existing
 * user or profile.
 */
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.CommunicationManager;

namespace MelneBex.PELTERIA.Controllers
{
	public class DTOUserWizardData 
    {
        public ISyncFilter CurrentFilter;
        public HHCDBSettings CurrentDBSetting = null;
        
        /// <summary>
        /// The public constructor starts with a new PELTERIAUser and no database settings.
        /// </summary>
        public DTOUserWizardData()
		{
            CurrentFilter = new PELTERIAUser();
        }

        /// <summary>
        /// Internal, so code outside this assembly reaches it only through
        /// DTOUserWizardDataFactory.
        /// </summary>
        internal DTOUserWizardData( ISyncFilter syncFilter, HHCDBSettings dbSetting)
        {
            CurrentDBSetting = dbSetting;
            CurrentFilter = syncFilter;
        }
    }

    /// <summary>
    /// A static-only factory. The private constructor prevents instances from being created.
    /// </summary>
    public sealed class DTOUserWizardDataFactory
    {
        private DTOUserWizardDataFactory () {}

        public static DTOUserWizardData GetDTOUserWizardDataForUser(PELTERIAUser pelteriaUser, HHCDBSettings dbSettings)
        {
            return new DTOUserWizardData(pelteriaUser, dbSettings);
        }

        /// <summary>
        /// With a profile as the filter, UserWizardController.GetNewUser returns null, because the
        /// filter is not a PELTERIAUser.
        /// </summary>
        public static DTOUserWizardData GetDTOUserWizardDataForProfile(SyncProfile profile, HHCDBSettings dbSettings)
        {
            return new DTOUserWizardData(profile, dbSettings);
        }        
    }
}
