namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// An ACT! user whose records a handheld user syncs (id and name as ACT! gives them).
	/// </summary>
	public class DBUserInfo
	{
		/// <summary>
		/// Both default to empty strings, so id and name return null only if null is assigned.
		/// </summary>
		private string m_id = "";
		private string m_name = "";

		public DBUserInfo()
		{
		}

		public string id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string name
		{
			get { return m_name; }
			set { m_name = value; }
		}
	}

	/// <summary>
	/// An ACT! user whose opportunities a handheld user syncs.
	/// </summary>
	public class DBOpportunityUserInfo
	{
		/// <summary>
		/// Same shape as DBUserInfo but a distinct type, so opportunity users and contact users
		/// cannot be passed one for the other.
		/// </summary>
		private string m_id = "";
		private string m_name = "";

		public DBOpportunityUserInfo()
		{
		}

		public string id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string name
		{
			get { return m_name; }
			set { m_name = value; }
		}
	}
}
