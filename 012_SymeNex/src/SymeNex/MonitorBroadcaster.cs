/*
 * Broadcaster for monitor connections that also tracks the connected subscribers. AddRequest skips
 * the API key check and wraps each request with a timestamp. Adding or removing subscriber info
 * queues a SubscriptionsMonitor holding the current list, and InitializeMonitor sends one at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeZo.DataContract;

namespace SymeNex
{
    public class MonitorBroadcaster : Broadcaster
    {
        HashSet<SubscriberInfo> subscriptions = new HashSet<SubscriberInfo>();
        public override bool AddRequest(IRequest request)
        {
            RequestMonitor monitor = new RequestMonitor { Request = new Request(request), TimeStamp = DateTime.Now };

            return AddMessage(monitor);
        }
        internal void AddSubscriberInfo(SubscriberInfo subscription)
        {
            subscriptions.Add(subscription);
            subscription.ConnectedDate = DateTime.Now;
            this.AddMessage(new SubscriptionsMonitor { ActiveSubscribers = subscriptions.ToList() });

        }
        internal void InitializeMonitor()
        {
            this.BroadcastMessage(new SubscriptionsMonitor { ActiveSubscribers = subscriptions.ToList() });
        }


        internal void RemoveSubscriberInfo(int subscriberID)
        {
            // Removed entries get a disconnect time and are reported next to the remaining list.
            // An unknown ID still queues a snapshot, with an empty removed list.
            var removed = subscriptions.Where(i => i.SubscriberID == subscriberID).ToList();
            removed.ForEach(i => i.DisconnectedDateTime = DateTime.Now);
            subscriptions.ExceptWith(removed);
            this.AddMessage(new SubscriptionsMonitor { ActiveSubscribers = subscriptions?.ToList(), RemovedSubscribers = removed?.ToList() });
        }
    }
}
