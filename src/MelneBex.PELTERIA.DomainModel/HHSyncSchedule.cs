using System;
using System.Xml.Serialization;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Minutes between the syncs of a database's users on weekday mornings (daytime), weekday evenings
	/// and weekends; 0 means no sync. ETime is when the schedule was last changed.
	/// </summary>
	public class HHSyncSchedule
	{
		private int m_weekdayMorn = 15;
		private int m_weekdayEve = 15;
		private int m_weekend = 15;
		private DateTime m_eTime = DateTime.Now;

		public HHSyncSchedule()
		{
		}

		/// <summary>
		/// XML deserialization writes through the properties, so the stored ETime is restored
		/// rather than reset to the load time.
		/// </summary>
		[XmlAttribute]
		public DateTime ETime
		{
			get {return m_eTime;}
			set {m_eTime = value;}
		}

		public int weekdayMorn
		{
			get {return m_weekdayMorn;}
			set {m_weekdayMorn = value;}
		}

		public int weekdayEve
		{
			get {return m_weekdayEve;}
			set {m_weekdayEve = value;}
		}

		public int weekend
		{
			get {return m_weekend;}
			set {m_weekend = value;}
		}

		/// <summary>
		/// Unlike the property setters, these record the change time, and only when the value
		/// differs: setting 15 over 15 leaves ETime alone.
		/// </summary>
		public void setWeekdayMorn(int minutes)
		{
			if (m_weekdayMorn != minutes) { m_weekdayMorn = minutes; m_eTime = DateTime.Now; }
		}

		public void setWeekdayEve(int minutes)
		{
			if (m_weekdayEve != minutes) { m_weekdayEve = minutes; m_eTime = DateTime.Now; }
		}

		public void setWeekend(int minutes)
		{
			if (m_weekend != minutes) { m_weekend = minutes; m_eTime = DateTime.Now; }
		}
	}
}
