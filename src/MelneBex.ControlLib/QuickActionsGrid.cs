using System.Windows.Forms;

namespace MelneBex.ControlLib
{
    /// <summary>
    /// Grid of the console's quick actions (the console's BaseForm names the type; nothing uses members of it).
    /// </summary>
    public class QuickActionsGrid : DataGrid
    {
    }
}
