using System.Collections.Generic;
using System.Net.Sockets;
using CommonData;
using Newtonsoft.Json;

namespace PolarisAgentInterface.Messages
{
    /// <summary>
    /// The reply to one SensorRequest, sent only to the requesting client. Pixels follow the JSON
    /// as a separate length-prefixed block.
    /// </summary>
    public class SensorResponse
    {
        public string Command { get; set; }

        public string Sender { get; set; }

        public object Id { get; set; }

        public ErrorCode Result { get; set; }

        public IDictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

        public ReplyType ReplyType { get; set; } = ReplyType.Command;

        [JsonIgnore]
        public byte[] Pixels { get; set; }

        [JsonIgnore]
        public TcpClient Client { get; set; }
    }
}
