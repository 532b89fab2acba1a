using System;

using MelneBex.PELTERIA.Controllers;

namespace MelneBex.PELTERIA.WinUI.Forms
{
  /// <summary>
  /// The views of the database wizard: one per state of its controller (DBWizardState).
  /// </summary>
  public enum WIZARD_VIEW : int
  {
    /// <summary>
    /// Each view takes the value of its controller state, so a view and a state convert by a plain
    /// cast.
    /// </summary>
    WIZARD_WELCOME      = DBWizardState.Welcome,
    WIZARD_ADD_DB       = DBWizardState.AddDatabase,
    WIZARD_DB_SUMMARY   = DBWizardState.DatabaseSummary,
    WIZARD_CHANGE_ADMIN = DBWizardState.ChangeDBAdminLogin
  }
}
