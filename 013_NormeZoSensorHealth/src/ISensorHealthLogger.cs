using NormeZo.DataContract;

namespace NormeZo.SensorHealth
{
    /// <summary>
    /// Writes sensor health requests to a log.
    /// </summary>
    public interface ISensorHealthLogger
    {
        string CurrentDirectory { get; }

        void Log(IRequest request);
    }
}
