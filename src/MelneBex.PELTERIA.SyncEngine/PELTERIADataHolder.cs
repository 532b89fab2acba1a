/*
 * Holds a batch of contacts, counts of items still remaining, and plugin and environment details.
 * These are exposed as lower-case public properties for Newtonsoft.Json serialization, with
 * accountTypeName excluded by JsonIgnore. The full constructor fills every field and builds a
 * PELTERIASyncRemaining from the same five counts, while the parameterless one leaves defaults.
 * The count and size methods walk each contact's child arrays through the contacts property and
 * skip null arrays.
 */
using System;
using System.Collections;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using Newtonsoft.Json;

namespace MelneBex.PELTERIA.SyncEngine
{
	public class PELTERIADataHolder
	{
		private PELTERIAContact[] m_contactsList;

		private string m_databaseName;
		private string m_pluginName;
		private string m_pluginVersion;
		private string m_desktopOS;
		private string m_deviceType;
		private int m_contactCnt;
		private bool m_flush = false;
		private bool m_flushActivities = false;

		private int m_remainingContacts = 0;
		private int m_remainingActivities = 0;
		private int m_remainingNH = 0;
		private int m_remainingOpportunities = 0;
		private int m_remainingSecondaryContacts = 0;

		/// <summary>
		/// Starts as an empty PELTERIASyncRemaining; the full constructor replaces it with one
		/// built from the remaining counts.
		/// </summary>
		private PELTERIASyncRemaining m_syncRemaining = new PELTERIASyncRemaining();
		private AccountTypeName m_accTypeName = AccountTypeName.None;
		private bool m_securityPurchased = false;

		private bool m_isSetForSendAllData = false;
		private bool m_isSetForSendAllActivities = false;

		/// <summary>
		/// Leaves contacts null, which the contacts getter turns into an empty array. Counts stay
		/// at zero and the string fields stay null.
		/// </summary>
		public PELTERIADataHolder()
		{

		}

		/// <summary>
		/// contactList must not be null, since its Length is read at the end. contactCount is a
		/// snapshot, so changing contacts later does not update it.
		/// </summary>
		public PELTERIADataHolder (PELTERIAContact[] contactList, bool isFlush, int remainingContacts, int remainingActivities, int remainingNH,
							  AccountTypeName accTypeName, bool securityPurchased, int remainingOpps, int remainingSecondaryContacts,
							  bool isSetForSendAllData, bool isFlushActivities, bool isSetForSendAllActivities)
		{
			m_contactsList = contactList;
			m_flush = isFlush;
			m_flushActivities = isFlushActivities;

			m_remainingContacts = remainingContacts;
			m_remainingActivities = remainingActivities;
			m_remainingNH = remainingNH;
			m_remainingOpportunities = remainingOpps;
			m_remainingSecondaryContacts = remainingSecondaryContacts;
			m_accTypeName = accTypeName;
			m_securityPurchased = securityPurchased;

			m_isSetForSendAllData = isSetForSendAllData;
			m_isSetForSendAllActivities = isSetForSendAllActivities;

			// The remaining counts are now held twice, in the m_remaining fields and in
			// m_syncRemaining. Replacing syncRemaining later leaves the GetRemaining methods
			// unchanged.
			m_syncRemaining = new PELTERIASyncRemaining(remainingContacts,remainingActivities, remainingNH, remainingOpps, remainingSecondaryContacts);
			m_pluginName = "MUP";
            m_pluginVersion = SyncConfig.GetPluginVersion();
            m_desktopOS = SyncConfig.GetOSName();
            // databaseName is filled from SyncConfig.GetActVersion.
            m_databaseName = SyncConfig.GetActVersion();
            m_deviceType = "MWare";
            m_contactCnt = contactList.Length;
		}

		/// <summary>
		/// A null array is replaced by an empty one on first read and stored, so the loops below
		/// never see a null array.
		/// </summary>
		public PELTERIAContact[] contacts
		{
			get
			{
				if(m_contactsList == null)
					m_contactsList = new PELTERIAContact[0];
				return m_contactsList;
			}
			set
			{
				m_contactsList = value;
			}
		}

		public bool flush
		{
			get
			{
				return m_flush;
			}
			set
			{
				m_flush = value;
			}
		}

		public bool flushActivities
		{
			get
			{
				return m_flushActivities;
			}
			set
			{
				m_flushActivities = value;
			}
		}
		
		public int GetContactsCount()
		{
			return contacts.Length;
		}

		/// <summary>
		/// Counts distinct activity ids across all contacts with a linear ArrayList search, but an
		/// empty id is added every time it appears. For example, contacts with ids {"1","2"},
		/// {"2",""} and {""} collect "1","2","","", for a count of 4.
		/// </summary>
		public int GetActivitiesCount()
		{
			int cnt = 0;
			ArrayList activityIds = new ArrayList();
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				if (contact.activities != null)
				{
					for (int j = 0; j < contact.activities.Length; j++)
					{
						if(!activityIds.Contains(contact.activities[j].id) || contact.activities[j].id =="")
						{
							activityIds.Add(contact.activities[j].id);
						}
					}
				}
			}
			cnt = activityIds.Count;
			return cnt;
		}

		/// <summary>
		/// Same rule as GetActivitiesCount for notesHistory items: ids are distinct, except that
		/// every empty id counts.
		/// </summary>
		public int GetNHistoriesCount()
		{
			int cnt = 0;
			ArrayList nHistoryIds = new ArrayList();
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				if (contact.notesHistory != null)
				{
					for (int j = 0; j < contact.notesHistory.Length; j++)
					{
						if(!nHistoryIds.Contains(contact.notesHistory[j].id) || contact.notesHistory[j].id =="")
						{
							nHistoryIds.Add(contact.notesHistory[j].id);
						}
					}
				}
			}
			cnt = nHistoryIds.Count;
			return cnt;
		}

		/// <summary>
		/// Same distinct-id rule for opportunities.
		/// </summary>
		public int GetOpportunitiesCount()
		{
			int cnt = 0;
			ArrayList opportunityIds = new ArrayList();
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				if (contact.opportunities != null)
				{
					for (int j = 0; j < contact.opportunities.Length; j++)
					{
						if(!opportunityIds.Contains(contact.opportunities[j].id) || contact.opportunities[j].id =="")
						{
							opportunityIds.Add(contact.opportunities[j].id);
						}
					}
				}
			}
			cnt = opportunityIds.Count;
			return cnt;
		}

		/// <summary>
		/// No de-duplication here: lengths are summed, so two contacts listing the same secondary
		/// contact give 2.
		/// </summary>
		public int GetSecondaryContactsCount()
		{
			int cnt = 0;
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				if (contact.secondaryContacts != null)
					cnt = cnt + contact.secondaryContacts.Length;
			}
			return cnt;
		}

		/// <summary>
		/// Sums getSize over the contacts alone; child sizes come from the separate size methods.
		/// </summary>
		public int GetContactsSize()
		{
			int size =0;
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				size = size + contact.getSize();
			}
			
			return size;
		}

		/// <summary>
		/// Sums every activity, duplicates included. An activity shared by two contacts adds its
		/// size twice, though GetActivitiesCount counts it once.
		/// </summary>
		public int GetActivitiesSize()
		{
			int size =0;
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				if (contact.activities != null)
				{
					for (int j = 0; j < contact.activities.Length; j++)
					{
						size = size + contact.activities[j].getSize();
					}
				}
			}
			
			return size;

		}

		public int GetNHistoriesSize()
		{
			int size =0;
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				if (contact.notesHistory != null)
				{
					for (int j = 0; j < contact.notesHistory.Length; j++)
					{
						size = size + contact.notesHistory[j].getSize();
					}
				}
			}
			
			return size;

		}

		public int GetOpportunitiesSize()
		{
			int size =0;
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				if (contact.opportunities != null)
				{
					for (int j = 0; j < contact.opportunities.Length; j++)
					{
						size = size + contact.opportunities[j].getSize();
					}
				}
			}
			
			return size;
		}

		/// <summary>
		/// As in the other size methods, a shared entry is summed once for each contact that holds
		/// it.
		/// </summary>
		public int GetSecondaryContactsSize()
		{
			int size =0;
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				if (contact.secondaryContacts != null)
				{
					for (int j = 0; j < contact.secondaryContacts.Length; j++)
					{
						size = size + contact.secondaryContacts[j].getSize();
					}
				}
			}
			
			return size;
		}


		


		/// <summary>
		/// Keys activities by id and keeps the first occurrence. Unlike GetActivitiesCount, several
		/// empty-id activities collapse into one entry, so this table's Count can be lower.
		/// </summary>
		public Hashtable getAllActivitiesFromContacts()
		{
			Hashtable activities = new Hashtable();
			
			for (int i = 0; i < contacts.Length; i++)
			{
				PELTERIAContact contact = contacts[i];
				if (contact.activities != null)
				{
					for (int j = 0; j < contact.activities.Length; j++)
					{
                        if(!activities.ContainsKey(contact.activities[j].id))
							activities.Add(contact.activities[j].id,contact.activities[j]);
					}
				}
			}

			return activities;
		}

		/// <summary>
		/// Returns the value given to the constructor, or zero after the parameterless constructor;
		/// it is not derived from contacts.
		/// </summary>
		public int GetRemainingContactsCount()
		{
			return m_remainingContacts;
		}

		public int GetRemainingActivitiesCount()
		{
			return m_remainingActivities;
		}

		public int GetRemainingNHCount()
		{
			return m_remainingNH;
		}

		public int GetRemainingOpportunitiesCount()
		{
			return m_remainingOpportunities;
		}

		public int GetRemainingSecondaryContactsCount()
		{
			return m_remainingSecondaryContacts;
		}

        /// <summary>
        /// Excluded from Json.NET output; the other public properties are serialized under their
        /// lower-case names.
        /// </summary>
        [JsonIgnore]
		public AccountTypeName accountTypeName
		{
			get
			{
				return m_accTypeName;
			}
			set
			{
				m_accTypeName = value;
			}
		}

		public bool securityPurchased
		{
			get
			{
				return m_securityPurchased;
			}
			set
			{
				m_securityPurchased = value;
			}
		}

		public bool setForSendAllData
		{
			get
			{
				return m_isSetForSendAllData;
			}
			set
			{
				m_isSetForSendAllData = value;
			}
		}

		public bool setForSendAllActivities
		{
			get
			{
				return m_isSetForSendAllActivities;
			}
			set
			{
				m_isSetForSendAllActivities = value;
			}
		}

		public PELTERIASyncRemaining syncRemaining
		{
			get
			{
				return m_syncRemaining;
			}
			set
			{
				m_syncRemaining = value;
			}
		}

		public string pluginName
		{
			get
			{
				return m_pluginName;
			}
			set
			{
				m_pluginName = value;
			}
		}

		public string pluginVersion
		{
			get
			{
				return m_pluginVersion;
			}
			set
			{
				m_pluginVersion = value;
			}
		}

		public string databaseName
		{
			get
			{
				return m_databaseName;
			}
			set
			{
				m_databaseName = value;
			}
		}

		public string deviceType
		{
			get
			{
				return m_deviceType;
			}
			set
			{
				m_deviceType = value;
			}
		}

		public string desktopOs
		{
			get
			{
				return m_desktopOS;
			}
			set
			{
				m_desktopOS = value;
			}
		}
	
		/// <summary>
		/// Set by the full constructor from contactList.Length, and independent of contacts after
		/// construction.
		/// </summary>
		public int contactCount
		{
			get
			{
				return m_contactCnt;
			}
			set
			{
				m_contactCnt = value;
			}
		}
	}
}
