using NormeZo.DataContract;

namespace NormeZo.SensorHealth
{
    /// <summary>
    /// Writes sensor health requests to a log.
    /// </summary>
    public interface ISensorHealthLogger
    {
        void Log(IRequest request);
    }
}
