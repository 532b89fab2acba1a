using System;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.ColumnStyles
{
	/// <summary>
	/// Check box column that tells (BoolValueChanged) when the user switches one of its cells.
	/// </summary>
	public class FormattableBooleanColumn : DataGridBoolColumn
	{
		public event BoolValueChangedEventHandler BoolValueChanged;

		protected override void SetColumnValueAtRow(CurrencyManager source, int rowNum, object value)
		{
			// The old value is read before the write, so the event fires only when a bool value
			// actually changes; null or DBNull writes raise nothing.
			object oldValue = GetColumnValueAtRow(source, rowNum);
			base.SetColumnValueAtRow(source, rowNum, value);

			if (value is bool && !value.Equals(oldValue) && BoolValueChanged != null)
				BoolValueChanged(this, new BoolValueChangedEventArgs(rowNum, (bool)value));
		}
	}
}
