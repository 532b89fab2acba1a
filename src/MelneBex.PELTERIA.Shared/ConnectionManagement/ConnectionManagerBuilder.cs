namespace MelneBex.PELTERIA.Shared.ConnectionManagement
{
	/// <summary>
	/// Makes the console's ConnectionManager and starts and stops it.
	/// </summary>
	public class ConnectionManagerBuilder
	{
		private ConnectionManager m_connectionManager;

		/// <summary>
		/// Each builder makes exactly one ConnectionManager here; Start and Stop pass straight
		/// through to it.
		/// </summary>
		public ConnectionManagerBuilder()
		{
			m_connectionManager = new ConnectionManager();
		}

		public ConnectionManager ConnectionManager
		{
			get { return m_connectionManager; }
		}

		public void Start()
		{
			m_connectionManager.Start();
		}

		public void Stop()
		{
			m_connectionManager.Stop();
		}
	}
}
