using System;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Checks a form's fields and marks the wrong ones on the form's error provider.
	/// </summary>
	public class FormValidator
	{
		/// <summary>
		/// Tells whether a control holds valid input.
		/// </summary>
		public delegate bool ControlValidator(Control control);

		/// <summary>
		/// All members are static; the protected constructor stops plain callers from creating an
		/// instance while still letting a subclass derive from it.
		/// </summary>
		protected FormValidator()
		{
		}

		/// <summary>
		/// Checks the control: when it is invalid the error provider shows the message beside it, otherwise its error is cleared.
		/// </summary>
		public static bool FieldIsValid(ErrorProvider errorProvider, Control control, string errorMessage, ControlValidator validator)
		{
			// The validator runs before SetError, so the mark always matches this call's result;
			// the empty string clears any error left from an earlier check.
			bool valid = validator(control);
			errorProvider.SetError(control, valid ? "" : errorMessage);
			return valid;
		}

		/// <summary>
		/// The control has some text other than blanks.
		/// </summary>
		public static bool HasTextValidator(Control control)
		{
			// Text made only of blanks, such as "   ", counts as empty.
			return control.Text != null && control.Text.Trim().Length > 0;
		}

		/// <summary>
		/// The list holds at least one item.
		/// </summary>
		public static bool HasItemsValidator(Control control)
		{
			if (control is ListBox) return ((ListBox)control).Items.Count > 0;
			if (control is ComboBox) return ((ComboBox)control).Items.Count > 0;
			if (control is ListView) return ((ListView)control).Items.Count > 0;
			if (control is TreeView) return ((TreeView)control).Nodes.Count > 0;
			// Any other control type counts as having no items, so this always fails for a
			// TextBox.
			return false;
		}

		/// <summary>
		/// At least one item of the list is ticked.
		/// </summary>
		public static bool HasCheckedItemsValidator(Control control)
		{
			if (control is CheckedListBox) return ((CheckedListBox)control).CheckedItems.Count > 0;
			if (control is ListView) return ((ListView)control).CheckedItems.Count > 0;
			if (control is TreeView) return HasCheckedNode(((TreeView)control).Nodes);
			return false;
		}

		/// <summary>
		/// The form worked out the control's validity and left it in the control's Tag (true when valid).
		/// </summary>
		public static bool IsDataValid(Control control)
		{
			// A Tag that is null or not a bool counts as invalid, so the form must store the
			// result in Tag right before this check.
			return control.Tag is bool && (bool)control.Tag;
		}

		/// <summary>
		/// The control's text is a whole number.
		/// </summary>
		public static bool IsNumericValidator(Control control)
		{
			long number;
			// A leading sign is accepted, so "-5" passes; "4.2", "1e3" and values beyond the range
			// of long fail.
			return control.Text != null && long.TryParse(control.Text.Trim(), out number);
		}

		private static bool HasCheckedNode(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				// Walks the tree depth-first; a ticked node at any depth counts, and the first one
				// found ends the search.
				if (node.Checked || HasCheckedNode(node.Nodes)) return true;
			}
			return false;
		}
	}
}
