using System.Windows.Forms;

using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.WinUI.Forms;

namespace MelneBex.PELTERIA.WinUI.Wizard
{
	/// <summary>
	/// Runs the console's wizards: builds the states of each wizard and its controller, shows the form
	/// (walking every page, or one page as a dialog) and returns the database settings it made,
	/// or null when the user cancelled.
	/// </summary>
	public sealed class WizardHelper
	{
		/// <summary>
		/// Only static members, so there are no instances.
		/// </summary>
		private WizardHelper() {}

		#region User wizard

		public static HHCDBSettings RunUserWizard(DTOUserWizardData data, MainController mainController)
		{
			// The full wizard walks every page from the first state.
			UserWizardController controller = new UserWizardController(data, CreateUserWizardNavigator(), mainController);
			return RunUserWizard(controller, true);
		}

		/// <summary>
		/// Shows one page of the user wizard (a UserWizardState value) to change an existing user or profile.
		/// </summary>
		public static HHCDBSettings RunUserWizardAsDialog(DTOUserWizardData data, int page, MainController mainController)
		{
			// The controller starts on the given page, and the form runs outside wizard mode.
			UserWizardController controller = new UserWizardController(data, CreateUserWizardNavigator(), page, mainController);
			return RunUserWizard(controller, false);
		}

		/// <summary>
		/// Shows the page of a sync profile's groups, activities, notes/histories or opportunities.
		/// </summary>
		public static HHCDBSettings RunUserWizardAsDialog(DTOUserWizardData data, UserWizardMode mode, MainController mainController)
		{
			UserWizardState page;
			// Profiles_Groups, and any value not listed, open the contacts page.
			switch (mode)
			{
				case UserWizardMode.Profiles_Activities: page = UserWizardState.SelectActivitiesToSync; break;
				case UserWizardMode.Profiles_NHs: page = UserWizardState.SelectNHToSync; break;
				case UserWizardMode.Profiles_Opportunities: page = UserWizardState.SelectOpportunitiesToSync; break;
				default: page = UserWizardState.SelectContactsToSync; break;
			}
			// The page goes on as its int value, which must be the id of a state in
			// CreateUserWizardNavigator.
			return RunUserWizardAsDialog(data, (int)page, mainController);
		}

		private static HHCDBSettings RunUserWizard(UserWizardController controller, bool isInWizardMode)
		{
			// The using block disposes the form before the settings are read. The controller lives
			// on, so GetNewDBSettings still works afterwards.
			using (UserWizardForm form = new UserWizardForm())
			{
				form.Controller = controller;
				form.IsInWizardMode = isInWizardMode;
				// Any result but OK, including closing the window, returns null, and the
				// controller's settings are not read.
				if (form.ShowDialog() != DialogResult.OK)
					return null;
			}
			return controller.GetNewDBSettings();
		}

		private static Navigator CreateUserWizardNavigator()
		{
			// Each name's index becomes its state id, so "Act! database" is 0, "Contacts" is 3 and
			// "Opportunity field mapping" is 8. Reordering the names moves the ids.
			string[] names = { "Act! database", "Act! user", "PELTERIA account", "Contacts", "Activities",
								 "Notes/Histories", "Field mapping", "Opportunities", "Opportunity field mapping" };
			return CreateNavigator(names);
		}

		#endregion

		#region Multiple users wizard

		public static HHCDBSettings RunMultipleUsersWizard(DTOMultipleUsersWizardData data, MainController mainController)
		{
			// Here "Welcome" is state 0 and "Sync profiles" is state 3, the last one, with no
			// next.
			string[] names = { "Welcome", "Act! database", "Users", "Sync profiles" };
			MultipleUsersWizardController controller = new MultipleUsersWizardController(data, CreateNavigator(names), mainController);
			using (MultipleUsersWizardForm form = new MultipleUsersWizardForm())
			{
				form.Controller = controller;
				form.IsInWizardMode = true;
				if (form.ShowDialog() != DialogResult.OK)
					return null;
			}
			return controller.GetNewDBSettings();
		}

		#endregion

		#region Database wizard

		public static HHCDBSettings RunDatabaseWizard(DTODBWizardData data, MainController mainController)
		{
			DBWizardController controller = new DBWizardController(data, CreateDBWizardNavigator(), mainController);
			return RunDatabaseWizard(controller, true);
		}

		/// <summary>
		/// Shows one page of the database wizard (a DBWizardState value): the summary to edit a database,
		/// or the change of its administrator login.
		/// </summary>
		public static HHCDBSettings RunDatabaseWizardAsDialog(DTODBWizardData data, int page, MainController mainController)
		{
			DBWizardController controller = new DBWizardController(data, CreateDBWizardNavigator(), page, mainController);
			return RunDatabaseWizard(controller, false);
		}

		private static HHCDBSettings RunDatabaseWizard(DBWizardController controller, bool isInWizardMode)
		{
			using (DatabaseWizardForm form = new DatabaseWizardForm())
			{
				form.Controller = controller;
				form.IsInWizardMode = isInWizardMode;
				if (form.ShowDialog() != DialogResult.OK)
					return null;
			}
			return controller.GetNewDBSettings();
		}

		private static Navigator CreateDBWizardNavigator()
		{
			Navigator navigator = new Navigator();
			// -1 marks no neighbour: Welcome has no previous state.
			navigator.AddState(new State((int)DBWizardState.Welcome, "Welcome", -1, (int)DBWizardState.AddDatabase));
			navigator.AddState(new State((int)DBWizardState.AddDatabase, "Act! database", (int)DBWizardState.Welcome, (int)DBWizardState.DatabaseSummary));
			// DatabaseSummary has no next, so the walk ends on it.
			navigator.AddState(new State((int)DBWizardState.DatabaseSummary, "Database summary", (int)DBWizardState.AddDatabase, -1));
			// reached only as a dialog; it has a previous state so that Welcome stays the only first state
			navigator.AddState(new State((int)DBWizardState.ChangeDBAdminLogin, "Act! administrator login", (int)DBWizardState.DatabaseSummary, -1));
			return navigator;
		}

		#endregion

		/// <summary>
		/// States 0..n-1 in a row: each one's previous and next are its neighbours (-1 at the ends).
		/// </summary>
		private static Navigator CreateNavigator(string[] names)
		{
			Navigator navigator = new Navigator();
			for (int i = 0; i < names.Length; i++)
				navigator.AddState(new State(i, names[i], i - 1, i == names.Length - 1 ? -1 : i + 1));
			return navigator;
		}
	}
}
