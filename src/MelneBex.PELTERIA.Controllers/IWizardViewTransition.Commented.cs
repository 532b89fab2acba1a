namespace MelneBex.PELTERIA.Controllers
{
	/// <summary>
	/// Wizard buttons map onto the Do methods below.
	/// </summary>
	public interface IWizardViewTransition
	{
		#region Properties

		/// <summary>
		/// Get-only, so only the implementer decides this value; callers cannot set it.
		/// </summary>
		bool IsWizardMode
		{ get; }

		#endregion

		/// <summary>
		/// Handles for view when the view is activated.
		/// </summary>
		void WizardActivated();

		/// <summary>
		/// When Next button is clicked.
		/// </summary>
		bool DoNext();

		/// <summary>
		/// When back button is clicked.
		/// </summary>
		bool DoBack();

		/// <summary>
		/// When cancel button is clicked.
		/// </summary>
		bool DoCancel();

		/// <summary>
		/// Wizard finished.
		/// </summary>
		bool DoFinish();

		/// <summary>
		/// Gets started what view given a state.
		/// </summary>
		void Navigate(int state);
	}
}
