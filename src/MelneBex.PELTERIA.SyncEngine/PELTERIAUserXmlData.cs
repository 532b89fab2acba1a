using System;

namespace MelneBex.PELTERIA.SyncEngine
{
	/// <summary>
	/// One request to the PELTERIA server as the sync manager queues it for PELTERIADataSender (over MSMQ):
	/// where to (URL), as whom (PELTERIA user name and password), the JSON body (UserXmlData, named from the
	/// times the body was XML), the ACT! user and database it belongs to and the sync mode that made it.
	/// </summary>
	[Serializable()]
	public class PELTERIAUserXmlData
	{
		/// <summary>
		/// Every field starts as an empty string, so a field that was never set reads as empty
		/// rather than null.
		/// </summary>
		private string m_url = "";
		private string m_userName = "";
		private string m_userPassword = "";
		private string m_userXmlData = "";
		private string m_dbUserName = "";
		private string m_databaseName = "";
		private string m_executeSyncMode = "";

		public PELTERIAUserXmlData()
		{
		}

		public string URL
		{
			get { return m_url; }
			set { m_url = value; }
		}

		public string UserName
		{
			get { return m_userName; }
			set { m_userName = value; }
		}

		public string UserPassword
		{
			get { return m_userPassword; }
			set { m_userPassword = value; }
		}

		/// <summary>
		/// PELTERIAXmlManager's Format methods put the text of an XML document here.
		/// </summary>
		public string UserXmlData
		{
			get { return m_userXmlData; }
			set { m_userXmlData = value; }
		}

		public string DBUserName
		{
			get { return m_dbUserName; }
			set { m_dbUserName = value; }
		}

		public string DatabaseName
		{
			get { return m_databaseName; }
			set { m_databaseName = value; }
		}

		/// <summary>
		/// SyncMode name (SENDALLDATA, SYNCNOW ...) the data was made in; PELTERIADataSender tells the UI by it.
		/// </summary>
		public string ExecuteSyncMode
		{
			get { return m_executeSyncMode; }
			set { m_executeSyncMode = value; }
		}
	}
}
