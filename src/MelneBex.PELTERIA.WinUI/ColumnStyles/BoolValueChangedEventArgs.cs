using System;

namespace MelneBex.PELTERIA.WinUI.ColumnStyles
{
	public delegate void BoolValueChangedEventHandler(object sender, BoolValueChangedEventArgs e);

	/// <summary>
	/// A FormattableBooleanColumn cell was switched by the user: its row and its new value.
	/// </summary>
	public class BoolValueChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Row is the rowNum the column was written at within its CurrencyManager.
		/// </summary>
		private int m_row;
		private bool m_boolValue;

		public BoolValueChangedEventArgs(int row, bool boolValue)
		{
			m_row = row;
			m_boolValue = boolValue;
		}

		public int Row
		{
			get { return m_row; }
		}

		public bool BoolValue
		{
			get { return m_boolValue; }
		}
	}
}
