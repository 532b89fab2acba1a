using System;
using System.Collections;

namespace MelneBex.ControlLib
{
    /// <summary>
    /// Orders the mapping options of a DataGridComboBoxColumn by the name shown, ignoring case.
    /// </summary>
    public class mySort : IComparer
    {
        public int Compare(object x, object y)
        {
            return String.Compare(((ComboMapOptionsDataSource)x).DisplayName, ((ComboMapOptionsDataSource)y).DisplayName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
