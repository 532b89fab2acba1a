/*
 * Declares the handler signature that receives a sender and a LogEventArgs.
 */
namespace MelneBex.Logging
{
	public delegate void LogEventHandler(object sender, LogEventArgs e);	
}
