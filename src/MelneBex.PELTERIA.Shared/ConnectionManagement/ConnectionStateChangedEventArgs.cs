/*
 * Carries the new ConnectionState to handlers of a state-change event; CurrentState is a public
 * field, so any handler can overwrite it.
 */
using System;

namespace MelneBex.PELTERIA.Shared.ConnectionManagement
{
	public delegate void ConnectionStateChangedEventHandler(object sender, ConnectionStateChangedEventArgs args);

	public class ConnectionStateChangedEventArgs : EventArgs
	{
		public ConnectionState CurrentState;

		public ConnectionStateChangedEventArgs(ConnectionState currentState)
		{
			CurrentState = currentState;
		}
	}
}
