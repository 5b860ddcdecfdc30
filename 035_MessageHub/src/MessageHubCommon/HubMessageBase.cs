namespace MessageHubCommon
{
    /// <summary>
    /// Base of every message sent through the hub. Message is the name that receivers dispatch on
    /// (for example "getevents"); each message class sets it in its constructor.
    /// </summary>
    public class HubMessageBase
    {
        public HubMessageBase()
        {
        }

        protected HubMessageBase(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
