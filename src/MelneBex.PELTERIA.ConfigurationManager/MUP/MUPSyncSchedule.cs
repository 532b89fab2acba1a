namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// When the sync engine syncs all users: at least Hours:Minutes after the last sync, and only in
	/// the hours allowed in DailySchedule[day of week (0 = Sunday)][hour].
	/// </summary>
	public class MUPSyncSchedule
	{
		/// <summary>
		/// The default minimum gap between syncs is 1:00.
		/// </summary>
		private int m_hours = 1;
		private int m_minutes = 0;
		private bool[][] m_dailySchedule;

		public MUPSyncSchedule()
		{
			// Seven days by 24 hours, all true, so a new schedule allows every hour. An array
			// assigned later is not checked for size.
			m_dailySchedule = new bool[7][];
			for (int i = 0; i < 7; i++)
			{
				m_dailySchedule[i] = new bool[24];
				for (int k = 0; k < 24; k++)
					m_dailySchedule[i][k] = true;
			}
		}

		public int Hours
		{
			get {return m_hours;}
			set {m_hours = value;}
		}

		public int Minutes
		{
			get {return m_minutes;}
			set {m_minutes = value;}
		}

		public bool[][] DailySchedule
		{
			get {return m_dailySchedule;}
			set {m_dailySchedule = value;}
		}
	}
}
