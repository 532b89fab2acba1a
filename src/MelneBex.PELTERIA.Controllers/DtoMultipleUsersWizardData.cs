/*
 * Carries the state of the multiple-users wizard: a sync filter, the database admin credentials
 * and the database settings being edited.
 */
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;

namespace MelneBex.PELTERIA.Controllers
{
	public class DTOMultipleUsersWizardData
	{
        public ISyncFilter CurrentFilter;
        public string DBAdminUserName = "";
        public Password DBAdminPassword = new Password("");
        public HHCDBSettings CurrentDBSetting = null;
        
        /// <summary>
        /// Only this constructor creates a default filter, a new PELTERIAUser.
        /// </summary>
        public DTOMultipleUsersWizardData()
		{
            CurrentFilter = new PELTERIAUser();
		}
        /// <summary>
        /// This overload leaves CurrentFilter null and CurrentDBSetting null, so the caller must
        /// supply both before anything reads them.
        /// </summary>
        public DTOMultipleUsersWizardData(string dbUserName, Password dbPassword)
        {
            DBAdminUserName = dbUserName;
            DBAdminPassword = dbPassword;
        }
    }
}
