/*
 * Controller for the multiple-users wizard. It exposes the settings held in its
 * DTOMultipleUsersWizardData and forwards subscriber and cache-load calls to a MainController. Two
 * constructors take no MainController and leave m_mainController null.
 */
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Shared.Publisher;
namespace MelneBex.PELTERIA.Controllers
{
	public class MultipleUsersWizardController : BaseController
	{
        private MainController m_mainController;
		/// <summary>
		/// With this overload and the one taking only initialStateId, AttachSubscriber,
		/// DetachSubscriber and LoadDBCache have no main controller to call.
		/// </summary>
		public MultipleUsersWizardController(DTOMultipleUsersWizardData data, Navigator navigator) :base(data, navigator)
		{			
		}

		public MultipleUsersWizardController(DTOMultipleUsersWizardData dtoViewData, Navigator navigator, MainController mainController) :base(dtoViewData, navigator)
		{
            m_mainController = mainController;
		}
        public MultipleUsersWizardController(DTOMultipleUsersWizardData dtoViewData, Navigator navigator, int initialStateId, MainController mainController) :base(dtoViewData, navigator)
        {
            m_mainController = mainController;
            // Assigned before GotoState, so the main controller is available to whatever runs for
            // the initial state.
            GotoState(initialStateId);
        }
        public MultipleUsersWizardController(DTOMultipleUsersWizardData data, Navigator navigator, int initialStateId) :base(data, navigator)
        {
            GotoState(initialStateId);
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
        /// Returns whatever CurrentDBSetting currently holds, which is null until it is assigned.
        /// </summary>
        public HHCDBSettings GetNewDBSettings()
        {
            DTOMultipleUsersWizardData dtoMultipleUsersWizardData = (DTOMultipleUsersWizardData)Data;
            return dtoMultipleUsersWizardData.CurrentDBSetting;
        }

        /// <summary>
        /// Requires the main controller's cache registry to exist already.
        /// </summary>
        public void LoadDBCache(HHCDBSettings dbSettings)
        {
            m_mainController.LoadDatabaseCacheRegistry(dbSettings);
        }
    }
}
