using System.Collections;

namespace MelneBex.PELTERIA.DBManager.GMSDK
{
	/// <summary>
	/// Holds the name, session ID, attributes and data entries from which GMAPIProxy.Execute builds
	/// one request.
	/// </summary>
	public class GMCommand
	{
		private string m_name;
		private string m_value;
		private Hashtable m_attributesTable;
		private Hashtable m_dataTable;
		/// <summary>
		/// -1 means no session; Execute omits the SessionID attribute for it.
		/// </summary>
		private int m_sessionID = -1;

		public GMCommand(string commandName)
		{
			m_name = commandName;
		}

		public GMCommand(string commandName, int sessionID)
		{
			m_name = commandName;
			m_sessionID = sessionID;
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Adds an entry to the attributes hash table. No duplicate entries are allowed
		/// </summary>
		/// <param name="name">Key name</param>
		/// <param name="value">associated value</param>
		public void AddCommandAttribute(string name, string value)
		{
			if (m_attributesTable == null)
				m_attributesTable = new Hashtable();

			// Hashtable.Add throws on a duplicate name or a null name.
			m_attributesTable.Add(name, value);
		}

		/// <summary>
		/// Adds an entry to the data hash table. No duplicate entries are allowed
		/// </summary>
		/// <param name="name">Key name</param>
		/// <param name="value">associated value</param>
		public void AddCommandData(string name, string value)
		{
			if (m_dataTable == null)
				m_dataTable = new Hashtable();

			m_dataTable.Add(name, value);
		}

		public string Value
		{
			get 
			{
				// Never returns null, so callers can test Length directly.
				if (m_value == null) 
					m_value = "";
				return m_value; 
			}
		}

		public int SessionID
		{
			get { return m_sessionID; }
		}

		public Hashtable Attributes
		{
			get 
			{
				// Created on first read so callers can enumerate without a null check.
				if (m_attributesTable == null)
					m_attributesTable = new Hashtable();

				return m_attributesTable; 
			}
		}

		public Hashtable Data
		{
			get 
			{
				if (m_dataTable == null)
					m_dataTable = new Hashtable();
				
				return m_dataTable; 
			}
		}
	}
}
