using System;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Values that stand for "not set" in the data exchanged with ACT! and the handheld.
	/// </summary>
	public sealed class DBConstants
	{
		/// <summary>
		/// Date of a record whose date is not set (the smallest date SQL Server's smalldatetime holds).
		/// </summary>
		public static readonly DateTime PLACEHOLDER_DATETIME = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Private constructor: the class only holds static values and is never instantiated.
		/// </summary>
		private DBConstants()
		{}
	}
}
