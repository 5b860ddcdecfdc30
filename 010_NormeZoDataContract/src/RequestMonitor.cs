/*
 * A monitor message that wraps a request with a timestamp; MessageType gives the full type name
 * MonitorMessageConverter resolves.
 */
using System;

namespace NormeZo.DataContract
{
    public class RequestMonitor : IMonitorMessageType
    {
        public Request Request { get; set; }
        public DateTime TimeStamp { get; set;  }
        public string MessageType
        {
            get { return GetType().FullName; }
        }
    }
}
