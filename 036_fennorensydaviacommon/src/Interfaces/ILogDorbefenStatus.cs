namespace fennoren.sydavia.common.Interfaces
{
    /// <summary>
    /// Sink for Dorbefen status messages of a service.
    /// </summary>
    public interface ILogDorbefenStatus
    {
        void LogInfo(string activity, string extraData = null);
        void LogWarning(string activity, string extraData = null);
        void LogError(string activity, string extraData = null);
    }
}
