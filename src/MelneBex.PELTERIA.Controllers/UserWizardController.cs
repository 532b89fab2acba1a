/*
 * Controller for the user wizard. It reads the new user or the settings from its
 * DTOUserWizardData, and it forwards subscriber, cache lookup and cache-load calls to the shared
 * MainController. Both constructors require a main controller, and the second also jumps to an
 * initial state.
 */
using System;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Shared.Publisher;

namespace MelneBex.PELTERIA.Controllers
{
	public class UserWizardController : BaseController
	{
      private MainController m_mainController;
		public UserWizardController(DTOUserWizardData dtoViewData, Navigator navigator, MainController mainController) :base(dtoViewData, navigator)
		{
		   m_mainController = mainController;				
    }

        public UserWizardController(DTOUserWizardData dtoViewData, Navigator navigator, int initialStateId, MainController mainController) :base(dtoViewData, navigator)
        {
            m_mainController = mainController;
            // Runs after the main controller is stored, so state entry can use it.
            GotoState(initialStateId);
        }

        /// <summary>
        /// Throws when no wizard data exists. It returns the filter only when it is a PELTERIAUser,
        /// and returns null when the filter is a SyncProfile or another filter type.
        /// </summary>
        public PELTERIAUser GetNewUser()
        {
            DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)Data;
            if(dtoUserWizardData == null) throw new ApplicationException("User has not been created yet!!!");
            if(dtoUserWizardData.CurrentFilter is PELTERIAUser)return (PELTERIAUser)dtoUserWizardData.CurrentFilter;
            return null;
        }

        /// <summary>
        /// Returns the settings stored in the wizard data, which are null when the public
        /// constructor created it.
        /// </summary>
        public HHCDBSettings GetNewDBSettings()
        {
            DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)Data;
            return dtoUserWizardData.CurrentDBSetting;
        }

        public MainController GetMainController()
        {
            return m_mainController;
        }

        public void AttachSubscriber(ISubscriber subscriber)
        {
            m_mainController.AttachSubscriber(subscriber);
        }

        public void DetachSubscriber(ISubscriber subscriber)
        {
            m_mainController.DetachSubscriber(subscriber);
        }

        /// <summary>
        /// Returns null while the main controller has no cache registry.
        /// </summary>
        public DTODBCache GetDBCache(string dbName)
        {
            return m_mainController.GetDBCache(dbName);
        }

        /// <summary>
        /// Requires the main controller's cache registry to have been created before this is
        /// called.
        /// </summary>
        public void LoadDBCache(HHCDBSettings dbSettings)
        {
            m_mainController.LoadDatabaseCacheRegistry(dbSettings);
        }
	}
}
