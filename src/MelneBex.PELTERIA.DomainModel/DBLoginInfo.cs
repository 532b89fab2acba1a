namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Who is logged on to which database: host, database name and file, user, and the user's own record ("my record").
	/// </summary>
	public class DBLoginInfo
	{
		/// <summary>
		/// All fields start as empty strings rather than null, so reading an unset value yields "".
		/// </summary>
		public string CurrentHost = "";
		public string CurrentDatabase = "";
		public string CurrentDBFileName = "";
		public string CurrentUserName = "";
		public string MyRecordID = "";
		public string MyRecordFullName = "";

		public DBLoginInfo()
		{
		}
	}
}
