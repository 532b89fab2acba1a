using System;

namespace MelneBex.PELTERIA.Shared.Publisher
{
	/// <summary>
	/// State a <see cref="ProgressEvent"/> reports: of the operation, or what the progress form is to do.
	/// </summary>
	public enum ProgressFormState
	{
		/// <summary>
		/// Values count up from zero, so adding a value anywhere but the end renumbers those after
		/// it.
		/// </summary>
		InProgress,
		Success,
		CreateFailed,
		TerminateProgress,
		FormInUpdate,
		FormInCancel,
		FormInClose,
		FormInEnd
	}

	/// <summary>
	/// Updates the labels of the progress form (args: first line, second line).
	/// </summary>
	public delegate void UpdateProgressFormDelegate(string[] args);

	/// <summary>
	/// Raised when the user pushes Cancel on the progress form.
	/// </summary>
	public delegate void CancelButtonPushedEventHandler(object sender, EventArgs e);
}
