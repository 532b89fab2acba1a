using System;

namespace MelneBex.PELTERIA.SyncEngine
{
	/// <summary>
	/// What is still to come after a data chunk: the numbers of contacts, activities, notes/histories,
	/// opportunities and secondary contacts in the chunks that follow (all 0 in the last chunk).
	/// </summary>
	public class PELTERIASyncRemaining
	{
		/// <summary>
		/// All counts start at 0, so the parameterless constructor describes the last chunk. Values
		/// are stored as given, with no range check.
		/// </summary>
		private int m_contacts = 0;
		private int m_activities = 0;
		private int m_notesHistory = 0;
		private int m_opportunities = 0;
		private int m_secondaryContacts = 0;

		public PELTERIASyncRemaining()
		{
		}

		public PELTERIASyncRemaining(int remainingContacts, int remainingActivities, int remainingNH, int remainingOpportunities, int remainingSecondaryContacts)
		{
			m_contacts = remainingContacts;
			m_activities = remainingActivities;
			m_notesHistory = remainingNH;
			m_opportunities = remainingOpportunities;
			m_secondaryContacts = remainingSecondaryContacts;
		}

		/// <summary>
		/// These property names are the element names that WriteSyncRemainingDataInfo writes under
		/// syncRemaining.
		/// </summary>
		public int contacts
		{
			get { return m_contacts; }
			set { m_contacts = value; }
		}

		public int activities
		{
			get { return m_activities; }
			set { m_activities = value; }
		}

		public int notesHistory
		{
			get { return m_notesHistory; }
			set { m_notesHistory = value; }
		}

		public int opportunities
		{
			get { return m_opportunities; }
			set { m_opportunities = value; }
		}

		public int secondaryContacts
		{
			get { return m_secondaryContacts; }
			set { m_secondaryContacts = value; }
		}
	}
}
