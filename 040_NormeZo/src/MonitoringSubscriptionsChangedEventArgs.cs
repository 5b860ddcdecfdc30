using System;
using NormeZo.DataContract;

namespace NormeZo
{
    /// <summary>
    /// The broker's subscription snapshot sent to a monitor connection.
    /// </summary>
    public class MonitoringSubscriptionsChangedEventArgs : EventArgs
    {
        public MonitoringSubscriptionsChangedEventArgs(SubscriptionsMonitor subscriptions)
        {
            Subscriptions = subscriptions;
        }

        public SubscriptionsMonitor Subscriptions { get; private set; }
    }
}
