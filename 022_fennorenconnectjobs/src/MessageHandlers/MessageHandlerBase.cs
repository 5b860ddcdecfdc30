/*
 * Base check for message handlers: passes unless messageType is present with a null value;
 * subclasses then test its prefix.
 */
namespace fennoren.connect.jobs.MessageHandlers
{
    using Newtonsoft.Json.Linq;

    public abstract class MessageHandlerBase
    {
        protected const string MessageTypeKey = "messageType";

        public virtual bool CanHandleMessage(JObject jObject)
        {
            return !jObject.ContainsKey(MessageTypeKey) || jObject[MessageTypeKey] != null;
        }
    }
}
