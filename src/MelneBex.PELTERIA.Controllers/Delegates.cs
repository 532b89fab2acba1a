/*
 * Declares the handler signatures for configuration updates, controller data updates and changes
 * in internet connection state.
 */
using MelneBex.PELTERIA.Shared.ConnectionManagement;

namespace MelneBex.PELTERIA.Controllers
{
    public delegate void DelegateConfigurationUpdated(object sender, ControllerDataUpdatedArgs e);
    public delegate void DelegateControllerDataUpdated(object sender, ControllerDataUpdatedArgs e);
    public delegate void DelegateDetectInternetConnection(object sender, ConnectionStateChangedEventArgs args);
}
