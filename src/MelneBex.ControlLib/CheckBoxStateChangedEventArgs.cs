using System;

namespace MelneBex.ControlLib
{
    public delegate void CheckBoxStateChangedEventHandler(object sender, CheckBoxStateChangedEventArgs e);

    /// <summary>
    /// A DataGridCheckBoxColumn cell was switched: its row, its column and its new state.
    /// </summary>
    public class CheckBoxStateChangedEventArgs : EventArgs
    {
        private int m_row;
        private int m_column;
        private bool m_checked;

        public CheckBoxStateChangedEventArgs(int row, int column, bool isChecked)
        {
            m_row = row;
            m_column = column;
            m_checked = isChecked;
        }

        public int Row
        {
            get { return m_row; }
        }

        public int Column
        {
            get { return m_column; }
        }

        public bool Checked
        {
            get { return m_checked; }
        }
    }
}
