namespace MelneBex.PELTERIA.Shared.Exceptions
{
	/// <summary>The settings file does not exist.</summary>
	public class ConfigurationFileNotFoundException : PELTERIAException
	{
		/// <summary>
		/// Exceptions built from a message only keep empty DBName and DBUserName unless a catcher
		/// sets them.
		/// </summary>
		public ConfigurationFileNotFoundException(string message) : base(message) {}
	}

	/// <summary>The settings file could not be read.</summary>
	public class ConfigurationLoadingFailedException : PELTERIAException
	{
		public ConfigurationLoadingFailedException(string message) : base(message) {}
	}

	/// <summary>The settings are not usable (e.g. a database without users).</summary>
	public class InvalidConfigurationException : PELTERIAException
	{
		public InvalidConfigurationException(string message) : base(message) {}
	}

	/// <summary>A field-map file could not be read.</summary>
	public class FieldMappingLoadingFailedException : PELTERIAException
	{
		public FieldMappingLoadingFailedException(string message) : base(message) {}
	}

	/// <summary>A registry value could not be read.</summary>
	public class RegistryLookupFailedException : PELTERIAException
	{
		public RegistryLookupFailedException(string message) : base(message) {}
	}

	/// <summary>A password could not be encrypted, decrypted or compared.</summary>
	public class InvalidPasswordException : PELTERIAException
	{
		public InvalidPasswordException(string message) : base(message) {}
	}

	/// <summary>The sync was cancelled.</summary>
	public class SyncingCancelException : PELTERIAException
	{
		/// <summary>
		/// Derives from PELTERIAException, so a catch of the base type also catches a cancel. Put a
		/// SyncingCancelException catch first to handle it separately.
		/// </summary>
		public SyncingCancelException(string message) : base(message) {}
	}

	/// <summary>Logging on to an ACT! database failed.</summary>
	public class DBLogonFailedException : PELTERIAException
	{
		/// <summary>
		/// The only exception here that carries a SyncError and the recorded flag.
		/// </summary>
		public DBLogonFailedException(string message, string dbUserName, string dbName, SyncError syncError, bool isAddedToErrorList)
			: base(message, dbUserName, dbName, syncError, isAddedToErrorList) {}
	}

	/// <summary>A user's configuration data is larger than the handheld accepts.</summary>
	public class ConfigDataMaxSizeExceededException : PELTERIAException
	{
		/// <summary>
		/// Carries the database and user but no SyncError, and IsAddedToErrorList stays false.
		/// </summary>
		public ConfigDataMaxSizeExceededException(string message, string dbUserName, string dbName)
			: base(message, dbUserName, dbName) {}
	}

	/// <summary>A user would get more contacts than the account allows.</summary>
	public class MaxContactsLimitExceededException : PELTERIAException
	{
		public MaxContactsLimitExceededException(string message, string dbUserName, string dbName, int contactsCount, int maxContacts)
			: base(message, dbUserName, dbName) {}
	}
}
