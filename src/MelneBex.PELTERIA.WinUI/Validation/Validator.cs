namespace MelneBex.PELTERIA.WinUI.Validation
{
	/// <summary>
	/// The form validator under the name the admin client's forms import (FormValidator=Validator).
	/// </summary>
	public class Validator : MelneBex.PELTERIA.WinUI.Forms.FormValidator
	{
		/// <summary>
		/// With a private constructor there are no instances; the class only carries the
		/// FormValidator type under this name.
		/// </summary>
		private Validator()
		{
		}
	}
}
