using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using NormeZo.DataContract;
using NormeZo.ServiceContract;

namespace NormeZo
{
    /// <summary>
    /// Sends single requests to the broker: one connection per request, as the broker closes the
    /// connection after a request that is not a subscription.
    /// </summary>
    public class AutomationClient : IAutomationService
    {
        private readonly IPAddress address;
        private readonly int port;
        private readonly IPortResolver portResolver;

        public AutomationClient(IPAddress address)
            : this(address, 0, null)
        {
        }

        /// <summary>
        /// Port 0 takes the broker's published port from the resolver (the default resolver when
        /// none is given).
        /// </summary>
        public AutomationClient(IPAddress address, int port, IPortResolver portResolver)
        {
            this.address = address;
            this.port = port;
            this.portResolver = portResolver;
        }

        /// <summary>
        /// Returns true once the broker has read the request and closed the connection; the broker
        /// relays it only when its API key is licensed.
        /// </summary>
        public bool Request(IRequest request)
        {
            try
            {
                using (var client = BrokerConnection.Connect(address, port, portResolver))
                {
                    var stream = client.GetStream();
                    BrokerConnection.Write(stream, request);
                    client.Client.Shutdown(SocketShutdown.Send);
                    client.ReceiveTimeout = BrokerConnection.ConnectTimeout;
                    BrokerConnection.Read(stream);
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return false;
            }
        }
    }
}
