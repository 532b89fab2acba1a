namespace MelneBex.PELTERIA.DBManager
{
	public enum DBGatewayType
	{
        /// <summary>
        /// ACT! SDK Gateway type. 
        /// </summary>
		ACTSDKGateway,
        /// <summary>
        /// Goldmine SDK Gateway type. 
        /// </summary>
        GMSDKGateway
	}

	/// <summary>
	/// Visibility enumeration values.
	/// </summary>
	public enum Visibility
	{
		All,
		Public
	}

	/// <summary>
	/// Members take integer values from zero in declared order, so reordering them changes those
	/// values.
	/// </summary>
	public enum EntityType
	{
		New,
		Modified,
		Unmodified,
		Deleted
	}
}
