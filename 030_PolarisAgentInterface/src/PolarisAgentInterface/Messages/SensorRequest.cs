using System.Collections.Generic;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace PolarisAgentInterface.Messages
{
    /// <summary>
    /// One request frame of a TCP client; Client and Subscriber are the connection it came on.
    /// </summary>
    public class SensorRequest
    {
        public string Command { get; set; }

        public string Sender { get; set; }

        /// <summary>
        /// Copied to the response so the client can match it.
        /// </summary>
        public object Id { get; set; }

        public ulong DeviceId { get; set; }

        public ushort ProductId { get; set; }

        public string SerialNumber { get; set; }

        public IDictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

        [JsonIgnore]
        public TcpClient Client { get; set; }

        [JsonIgnore]
        public PolarisAgentInterface.Subscriber Subscriber { get; set; }
    }
}
