/*
 * A monitor message listing active and removed subscribers. IsDataAvailable treats a null list
 * like an empty one, because a null Count compares false, and is true when either list has an
 * entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NormeZo.DataContract
{
    public class SubscriptionsMonitor : IMonitorMessageType
    {
        [JsonIgnore]
        public bool IsDataAvailable { get { return this.ActiveSubscribers?.Count > 0 || this.RemovedSubscribers?.Count > 0; } }
        public List<SubscriberInfo> ActiveSubscribers { get; set; }
        public List<SubscriberInfo> RemovedSubscribers { get; set; }

        public string MessageType
        {
            get { return GetType().FullName; }
        }
    }
}
