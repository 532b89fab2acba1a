/*
 * Base window for the console's forms: its constructor ties the Load event to an overridable
 * OnForm_Load hook. It also supplies empty virtual handlers for the new, open and save commands,
 * and empty update checks for open and save. Derived forms override only the ones they need.
 */
using System.Windows.Forms;
using MelneBex.PELTERIA.Controllers;
using MelneBex.CommandManagement;
using QuickActionsGrid = MelneBex.ControlLib.QuickActionsGrid;

namespace MelneBex.PELTERIA.WinUI.BaseForms
{
    public class BaseForm : System.Windows.Forms.Form
    {
        /// <summary><persistentProperty/></summary>
        public MelneBex.CommandManagement.Manager cmdMgr;

        public BaseForm()
        {
            // Subscribing in the constructor means a derived form can handle loading just by
            // overriding OnForm_Load.
            this.Load += new System.EventHandler(this.OnForm_Load);
        }

        protected virtual void OnForm_Load(object sender, System.EventArgs e) { }

        #region Command event handlers
        protected virtual void OnCommandNew(Command cmd) { }
        protected virtual void OnCommandOpen(Command cmd) { }
        protected virtual void OnCommandSave(Command cmd) { }
        
        protected virtual void UpdateCommandOpen(Command cmd)
        {
        }

        protected virtual void UpdateCommandSave(Command cmd)
        {
        }

        #endregion
    }
}
