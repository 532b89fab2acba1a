using System;

namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// Limits and switches of the sync engine. Defaults apply unless the PELTERIA registry key
	/// (Software\MelneBex\PELTERIA) holds a value of the same name; LoadConfigDataValues reads them.
	/// </summary>
	public sealed class ConfigDataValues
	{
		private const string RegistryKey = "Software\\MelneBex\\PELTERIA";

		/// <summary>
		/// These defaults hold until LoadConfigDataValues runs, and afterwards for any value the
		/// registry lacks.
		/// </summary>
		public static int MaxConfigDataSize = 500000;
		public static int KeepFilesNDays = 30;
		public static int MaxSQLiteConnectionTimeout = 30;
		public static int MaxSQLitePoolConnectionsNo = 100;
		public static bool SyncRtfAsReadOnly = false;

		private ConfigDataValues()
		{}

		public static void LoadConfigDataValues()
		{
			MaxConfigDataSize = getInt("MaxConfigDataSize", MaxConfigDataSize);
			KeepFilesNDays = getInt("KeepFilesNDays", KeepFilesNDays);
			MaxSQLiteConnectionTimeout = getInt("MaxSQLiteConnectionTimeout", MaxSQLiteConnectionTimeout);
			MaxSQLitePoolConnectionsNo = getInt("MaxSQLitePoolConnectionsNo", MaxSQLitePoolConnectionsNo);
			// Any non-zero registry number turns it on, so 2 counts as true.
			SyncRtfAsReadOnly = getInt("SyncRtfAsReadOnly", SyncRtfAsReadOnly ? 1 : 0) != 0;
		}

		/// <summary>
		/// Tells whether configuration data of the given size may be sent to a handheld.
		/// </summary>
		public static bool IsValidConfigDataSize(int size)
		{
			// The limit itself is allowed: with the default, 500000 passes and 500001 fails.
			return size <= MaxConfigDataSize;
		}

		/// <summary>
		/// A missing value, an unreadable key or a value that Convert.ToInt32 rejects all give
		/// defaultValue.
		/// </summary>
		private static int getInt(string valueName, int defaultValue)
		{
			try
			{
				object value = GlobalUtils.getRegistryValue(RegistryKey, valueName);
				if (value != null)
					return Convert.ToInt32(value);
			}
			catch (Exception)
			{
			}
			return defaultValue;
		}
	}
}
