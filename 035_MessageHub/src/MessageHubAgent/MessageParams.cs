using MessageHubCommon;
using Newtonsoft.Json;

namespace MessageHubAgent
{
    /// <summary>
    /// One message as it travels through the hub: routing header, the requester's context (handed
    /// back unchanged in replies) and the message itself as JSON.
    /// </summary>
    public class MessageParams
    {
        public MessageParams()
        {
        }

        public MessageParams(MessageHeader header, HubMessageBase message, object context)
        {
            Header = header;
            Context = context;
            Payload = JsonConvert.SerializeObject(message);
        }

        public MessageHeader Header { get; set; }

        public object Context { get; set; }

        public string Payload { get; set; }

        /// <summary>The message's common part; Message is its name.</summary>
        [JsonIgnore]
        public HubMessageBase MsgBase => Payload == null ? null : JsonConvert.DeserializeObject<HubMessageBase>(Payload);

        /// <summary>The message as a T, or null when it carries another message.</summary>
        public T GetMessage<T>() where T : HubMessageBase
        {
            T message = Payload == null ? null : JsonConvert.DeserializeObject<T>(Payload);
            return message != null && message.Message == NameOf<T>() ? message : null;
        }

        private static string NameOf<T>() where T : HubMessageBase
        {
            try
            {
                return ((HubMessageBase)System.Activator.CreateInstance(typeof(T), true)).Message;
            }
            catch (System.MissingMethodException)
            {
                return null;
            }
        }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
