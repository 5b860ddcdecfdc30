namespace fennoren.sydavia.common
{
    /// <summary>
    /// The logging surface agents use; AgentBase also accepts a null logger and then skips logging.
    /// </summary>
    public interface ILogger
    {
        void Debug(string msg);
        void Info(string msg);
        void Warn(string msg);
        void Error(string msg);
    }
}
