namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// Handheld security: disable or lock the handheld after a number of failed logins, and wipe its data.
	/// </summary>
	public class PELTERIASecurity
	{
		/// <summary>
		/// Counts start at zero and wiping is off; the setters accept any value, negative counts
		/// included, with no checks here.
		/// </summary>
		private int m_disableAfter = 0;
		private int m_lockAfter = 0;
		private bool m_wipeData = false;

		public PELTERIASecurity()
		{
		}

		public int disableAfter
		{
			get {return m_disableAfter;}
			set {m_disableAfter = value;}
		}

		public int lockAfter
		{
			get {return m_lockAfter;}
			set {m_lockAfter = value;}
		}

		public bool wipeData
		{
			get {return m_wipeData;}
			set {m_wipeData = value;}
		}
	}
}
