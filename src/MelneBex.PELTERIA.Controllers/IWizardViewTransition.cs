/*
 * Lets a wizard host drive a view through its next, back, cancel and finish steps, activate it,
 * ask whether it is in wizard mode and jump to a state by id.
 */
namespace MelneBex.PELTERIA.Controllers
{
    public interface IWizardViewTransition
    {
        bool DoNext();
        bool DoBack();
        bool DoCancel();
        bool DoFinish();
        bool IsWizardMode
        {
            get;
        }
        void WizardActivated();
        void Navigate(int state);
    }
}
