/*
 * Exposes the type name that MonitorMessageConverter resolves to choose the concrete class.
 */
namespace NormeZo.DataContract
{
    public interface IMonitorMessageType
    {
        string MessageType { get; }
    }
}
