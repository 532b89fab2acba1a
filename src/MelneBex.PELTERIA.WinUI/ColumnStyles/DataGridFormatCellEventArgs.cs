using System;
using System.Drawing;

namespace MelneBex.PELTERIA.WinUI.ColumnStyles
{
	/// <summary>
	/// Asks the handlers how to paint one cell of a FormattableTextBoxColumn.
	/// </summary>
	public delegate void FormatCellEventHandler(object sender, DataGridFormatCellEventArgs e);

	/// <summary>
	/// The cell being painted (row, column, value) and the brushes and font its handlers choose for it;
	/// the ...Dispose flags tell the column to dispose what a handler created for this cell only.
	/// </summary>
	public class DataGridFormatCellEventArgs : EventArgs
	{
		private int m_row;
		private int m_column;
		private object m_currentCellValue;

		/// <summary>
		/// A null brush or font means the handler chose none. Set a matching Dispose flag only for
		/// objects made for this one cell, and leave it false for shared ones.
		/// </summary>
		public Brush BackBrush = null;
		public Brush ForeBrush = null;
		public Font TextFont = null;
		public bool BackBrushDispose = false;
		public bool ForeBrushDispose = false;
		public bool TextFontDispose = false;
		public bool UseBaseClassDrawing = true;

		public DataGridFormatCellEventArgs(int row, int column, object currentCellValue)
		{
			m_row = row;
			m_column = column;
			m_currentCellValue = currentCellValue;
		}

		public int Row
		{
			get { return m_row; }
		}

		public int Column
		{
			get { return m_column; }
		}

		public object CurrentCellValue
		{
			get { return m_currentCellValue; }
		}
	}
}
