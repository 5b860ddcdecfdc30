using NormeZo.DataContract;

namespace NormeZo.ServiceContract
{
    /// <summary>
    /// Sends one request to the broker.
    /// </summary>
    public interface IAutomationService
    {
        bool Request(IRequest request);
    }
}
