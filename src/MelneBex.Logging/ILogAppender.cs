namespace MelneBex.Logging
{
    /// <summary>
    /// Logger calls InitializeAppender for each appender in a LoggerConfig, after setting the
    /// level.
    /// </summary>
    public interface ILogAppender
    {
        /// <summary>
        /// Returns the name of the appender
        /// </summary>
        string Name{ get; }

        /// <summary>
        /// Used to configure specific appender for a specific logger
        /// </summary>
        /// <param name="logger"></param>
        void InitializeAppender(log4net.ILog logger);
    }
}
