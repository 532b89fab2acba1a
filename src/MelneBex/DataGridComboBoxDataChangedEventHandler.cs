namespace MelneBex
{
    /// <summary>
    /// Raised by a grid combo box column (ControlLib's and the console's ColumnStyles one) when the user picks another value.
    /// </summary>
    public delegate void DataGridComboBoxDataChangedEventHandler();
}
