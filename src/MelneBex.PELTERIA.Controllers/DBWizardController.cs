/*
 * Gives the database wizard its view of the shared MainController. It turns the wizard's collected
 * DTODBWizardData into new database settings, and it forwards subscriber, cache-load and
 * cache-lookup calls to that controller. The wizard state is chosen through the navigator passed
 * to the base class.
 */
using System;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Publisher;
namespace MelneBex.PELTERIA.Controllers
{
	public class DBWizardController : BaseController
	{
        private MainController m_mainController;

		public DBWizardController(DTODBWizardData wizardData, Navigator navigator, MainController mainController) :base(wizardData, navigator)
		{
            m_mainController = mainController;
		}
        public DBWizardController(DTODBWizardData wizardData, Navigator navigator, int initialStateId, MainController mainController) :base(wizardData, navigator)
        {
            m_mainController = mainController;
            // Runs after m_mainController is set, so any state logic reached from GotoState can
            // already use the main controller.
            GotoState(initialStateId);
        }
        /// <summary>
        /// Casts the base controller's Data to DTODBWizardData and throws when it is null. Each
        /// call builds a fresh HHCDBSettings object through CreateDBSettings.
        /// </summary>
        public HHCDBSettings GetNewDBSettings()
        {
            DTODBWizardData dtoDBWizardData = (DTODBWizardData)Data;
            if(dtoDBWizardData == null) throw new ApplicationException("DBSettings has not been created yet!!!");
            return dtoDBWizardData.CreateDBSettings();
        }

        public MainController GetMainController()
        {
            return m_mainController;
        }

        /// <summary>
        /// Subscribers go onto the main controller's single event channel, so every wizard shares
        /// the same publisher.
        /// </summary>
        public void AttachSubscriber(ISubscriber subscriber)
        {
            m_mainController.AttachSubscriber(subscriber);
        }

        public void DetachSubscriber(ISubscriber subscriber)
        {
            m_mainController.DetachSubscriber(subscriber);
        }

        /// <summary>
        /// Relies on the main controller's cache registry having been built by
        /// CreateDatabaseCacheRegistry or ReloadConfigurationManager before this call.
        /// </summary>
        public void LoadDBCache(HHCDBSettings dbSettings)
        {
            m_mainController.LoadDatabaseCacheRegistry(dbSettings);
        }

        /// <summary>
        /// Yields null while the main controller has no cache registry.
        /// </summary>
        public DTODBCache GetDBCache(string dbName)
        {
            return m_mainController.GetDBCache(dbName);
        }
    }
}
