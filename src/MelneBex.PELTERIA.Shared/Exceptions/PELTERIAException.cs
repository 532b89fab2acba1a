using System;

namespace MelneBex.PELTERIA.Shared.Exceptions
{
	/// <summary>
	/// Base of the PELTERIA exceptions. Carries the database and user a failure belongs to and the
	/// SyncError already recorded for it (IsAddedToErrorList), so that a catcher does not record it twice.
	/// </summary>
	public class PELTERIAException : Exception
	{
		/// <summary>
		/// The one-argument constructor keeps these defaults: empty names, no SyncError, and not
		/// recorded.
		/// </summary>
		private string m_dbUserName = "";
		private string m_dbName = "";
		private SyncError m_syncError = null;
		private bool m_isAddedToErrorList = false;

		public PELTERIAException(string message) : base(message)
		{
		}

		public PELTERIAException(string message, string dbUserName, string dbName) : base(message)
		{
			m_dbUserName = dbUserName;
			m_dbName = dbName;
		}

		/// <summary>
		/// Pass isAddedToErrorList as true when syncError has already been recorded, so catchers do
		/// not add it again.
		/// </summary>
		public PELTERIAException(string message, string dbUserName, string dbName, SyncError syncError, bool isAddedToErrorList)
			: this(message, dbUserName, dbName)
		{
			m_syncError = syncError;
			m_isAddedToErrorList = isAddedToErrorList;
		}

		/// <summary>
		/// The setters let a catcher fill in the database and user after the throw.
		/// </summary>
		public string DBUserName
		{
			get { return m_dbUserName; }
			set { m_dbUserName = value; }
		}

		public string DBName
		{
			get { return m_dbName; }
			set { m_dbName = value; }
		}

		public SyncError SyncError
		{
			get { return m_syncError; }
			set { m_syncError = value; }
		}

		public bool IsAddedToErrorList
		{
			get { return m_isAddedToErrorList; }
			set { m_isAddedToErrorList = value; }
		}
	}
}
