namespace MessageHubCommon
{
    /// <summary>
    /// Routing data of one hub message. The hub fills in Sender; a message without a Target goes to
    /// every other agent, one with a Target only to that agent.
    /// </summary>
    public class MessageHeader
    {
        public string Sender { get; set; }

        public string Target { get; set; }

        /// <summary>
        /// Header of a reply: addressed to this message's sender only.
        /// </summary>
        public MessageHeader CreateResponseHeader()
        {
            return new MessageHeader { Target = Sender };
        }
    }
}
