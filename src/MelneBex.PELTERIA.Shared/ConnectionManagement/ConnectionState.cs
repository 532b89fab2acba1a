namespace MelneBex.PELTERIA.Shared.ConnectionManagement
{
	/// <summary>
	/// Whether the PELTERIA server set in the settings answers. The controller names the two states
	/// Connected/Disconnected, the console's forms ConnectingToServer/Offline: one state, two names.
	/// </summary>
	public enum ConnectionState : int
	{
		Initiliazing,
		Connected,
		Disconnected,
		/// <summary>
		/// The aliases share values with Connected and Disconnected, so a switch may name only one
		/// of each pair.
		/// </summary>
		ConnectingToServer = Connected,
		Offline = Disconnected
	}
}
