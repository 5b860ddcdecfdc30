/*
 * Handler contract: test whether a JSON message fits, then act on it.
 */
namespace fennoren.connect.jobs.MessageHandlers
{
    using Newtonsoft.Json.Linq;

    public interface IMessageHandler
    {
        bool CanHandleMessage(JObject jObject);

        void HandleMessage(JObject message);
    }
}
