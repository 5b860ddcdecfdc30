/*
 * Queues messages and sends them to every registered SslTcpClient as length-prefixed JSON. Add
 * registers a subscriber and starts a single long-running worker that waits on the stop and
 * request-available events. AddRequest and AddMessage enqueue only while a subscriber exists. The
 * worker dequeues each message and calls BroadcastMessage, which frames it and hands it to
 * SendMessage. The subscriber set is guarded by subscribersSync, and SendMessage drops any
 * subscriber whose write throws.
 */
using NormeZo;
using NormeZo.DataContract;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SymeNex
{
    public class Broadcaster
    {

        public Broadcaster()
        {
        }

        public event EventHandler<MessageBroadcastedEventArgs> OnMessageBroadcasted;

        public bool IsSubscribersAvailable { get { return (subscribers.Count > 0); } }

        public virtual bool AddRequest(IRequest request)
        {
            Guid apiKeyGuid = Guid.Empty;

            // The checks short-circuit left to right: a key that fails to parse as a GUID, or is
            // not in APILicenseKeys.APIKeys, returns false before anything is queued.
            return Guid.TryParse(request.APIKey, out apiKeyGuid) && APILicenseKeys.APIKeys.Contains(apiKeyGuid) && AddMessage(request);
        }

        protected bool AddMessage(object message)
        {
            bool result = false;
            // A null message, or one that arrives while no one is subscribed, is dropped and
            // reported as false rather than queued.
            if (message != null && IsSubscribersAvailable)
            {
                this.messageQueue.Enqueue(message);
                requestAvailable.Set();
                result = true;
            }
            return result;
        }

        private void ProcessRequests()
        {
            // WaitAny returns 0 only for stopBroadcasting. A signal on requestAvailable returns 1,
            // and the 500 ms timeout returns WaitHandle.WaitTimeout, so the loop keeps polling
            // until Stop is called.
            var waiter = new WaitHandle[] { stopBroadcasting, requestAvailable };

            Console.WriteLine("Waiting for Requests...");
            while (WaitHandle.WaitAny(waiter, 500) != 0)
            {
                try
                {
                    object message;
                    // At most one message is sent per wake-up. The auto-reset event can fold
                    // several enqueues into one signal, so the rest are picked up on later passes
                    // driven by the 500 ms timeout.
                    if (!this.messageQueue.IsEmpty && subscribers.Count > 0)
                    {
                        if (messageQueue.TryDequeue(out message))
                        {
                            Console.WriteLine("Broadcasting Request");
                            BroadcastMessage(message);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        private Task processRequestTask = null;

        protected HashSet<SslTcpClient> subscribers = new HashSet<SslTcpClient>();

        protected readonly object subscribersSync = new object();

        protected ConcurrentQueue<object> messageQueue = new ConcurrentQueue<object>();

        private AutoResetEvent requestAvailable = new AutoResetEvent(false);

        private ManualResetEvent stopBroadcasting = new ManualResetEvent(false);

        private void Start()
        {
            // A worker is started only when none exists. The stop event is reset first so that a
            // worker started after Stop does not exit at once.
            if (processRequestTask == null)
            {
                stopBroadcasting.Reset();
                processRequestTask = new Task(() => ProcessRequests(), TaskCreationOptions.LongRunning);
                processRequestTask.Start(TaskScheduler.Default);
            }
        }


        internal void Stop()
        {
            // Signals the worker to leave its loop. Clearing the task reference lets the next Add
            // start a fresh worker.
            stopBroadcasting.Set();
            processRequestTask = null;
        }

        internal void Add(SslTcpClient sClient)
        {
            if(sClient != null)
            {
                lock (subscribersSync)
                {
                    subscribers.Add(sClient);
                    // Start is called on every add, but it does nothing while a worker already
                    // exists.
                    Start();
                }
            }
        }

        internal void Remove(SslTcpClient client)
        {
            if (client != null)
            {
                // Subscribers are keyed by GetHashCode, the same value the broker uses as
                // SubscriberID.
                Remove(client.GetHashCode());
            }
        }

        public void Remove(int subscriptionKey)
        {
            lock (subscribersSync)
            {
                // The worker is stopped and the queue is replaced only when a subscriber was
                // actually removed, the queue still held messages, and no subscribers remain.
                if (subscribers.RemoveWhere(i => i.GetHashCode() == subscriptionKey) > 0 && !messageQueue.IsEmpty && subscribers.Count == 0)
                {
                    this.Stop();
                    this.messageQueue = new ConcurrentQueue<object>();
                }

            }
        }

        internal virtual void BroadcastMessage(object d)
        {
            var responseString = JsonConvert.SerializeObject(d);
            var responseByteCount = Encoding.UTF8.GetByteCount(responseString);
            // The frame is a 4-byte length followed by the UTF-8 JSON. For the JSON {} the length
            // is 2 and the buffer is 6 bytes. BitConverter writes the length in the machine's byte
            // order, which the broker reads back the same way.
            var outBuffer = new byte[responseByteCount + 4];
            Buffer.BlockCopy(BitConverter.GetBytes(responseByteCount), 0, outBuffer, 0, 4);
            Buffer.BlockCopy(Encoding.UTF8.GetBytes(responseString), 0, outBuffer, 4, responseByteCount);

            SendMessage(outBuffer);
        }

        private void NotifyMessageBroadcasted(object d)
        {
            this.OnMessageBroadcasted?.Invoke(this, new MessageBroadcastedEventArgs(d));
        }

        protected void SendMessage(byte[] message)
        {
            // Collects subscribers whose write throws. It is locked separately because the send
            // tasks add to it concurrently.
            HashSet<SslTcpClient> failed = new HashSet<SslTcpClient>();

            lock (subscribersSync)
            {
                if (subscribers.Count > 0)
                {
                    HashSet<Task> taskSends = new HashSet<Task>();
                    //Send Task for Each Subscriber
                    foreach (var subscriber in subscribers)
                    {
                        // Each subscriber gets its own send task, so writes run in parallel.
                        // WaitAll keeps subscribersSync held until every send finishes, which
                        // blocks Add and Remove during a broadcast.
                        taskSends.Add(Task.Run(() =>
                        {
                            try
                            {
                                subscriber.Write(message, 0, message.Length);
                            }
                            catch (Exception ex)
                            {
                                lock (failed)
                                {
                                    failed.Add(subscriber);
                                }
                                Console.WriteLine(ex);
                            }
                        }));
                    }
                    Task.WaitAll(taskSends.ToArray());

                    //Remove All the failed
                    if (failed.Count > 0)
                    {
                        // Failed subscribers are only removed from the set; their connections are
                        // not closed here.
                        subscribers.ExceptWith(failed);
                    }
                }
            }
        }
    }
}
