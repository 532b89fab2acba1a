/*
 * Pairs a display name with a minute count for an automatic sync interval, both fixed at
 * construction.
 */
namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Auto Sync Interval.
	/// </summary>
	public class SyncInterval
	{
		private string	m_Name;
		private int		m_Mins;
		
		public SyncInterval(string n, int d)
		{
			m_Name = n;
			m_Mins = d;
		}
		
		public string Name
		{
			get { return m_Name;}
		}
		
		public int Minutes
		{
			get { return m_Mins;}
		}
	}
}
