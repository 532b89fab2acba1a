namespace MelneBex.Logging
{
	/// <summary>
	/// This delegate is used by the LogRequestMoreInformation event
	/// </summary>
	public delegate void LogRequestMoreInformationEventHandler(object sender, LogRequestMoreInformationEventArgs e);
}
