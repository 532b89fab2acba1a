namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// The culture of a database: its culture name (e.g. en-US) and the ISO code of its currency (e.g. USD).
	/// </summary>
	public class DBCultureInfo
	{
		/// <summary>
		/// Both start as empty strings, not null, until a caller sets them.
		/// </summary>
		public string CultureInfoName = "";
		public string CurrencyISO = "";

		public DBCultureInfo()
		{
		}
	}
}
