using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using NormeZo.DataContract;

namespace NormeZo
{
    /// <summary>
    /// Keeps one subscription at the broker: every request the broker relays raises
    /// CommandRequested (the broker applies no command-tag filter, and neither does this class).
    /// Heartbeats keep the connection inside the broker's read timeout; a lost connection or a
    /// broker shutdown is followed by reconnecting until UnSubscribe.
    /// </summary>
    public class AutomationSubscriber
    {
        /// <summary>
        /// Number of failed connects before Subscribe gives up. With the 5 s connect timeout and
        /// ReconnectInterval 1000, the worst case is about 5 × 5 s + 4 × 1 s = 29 s.
        /// </summary>
        private const int FirstConnectAttempts = 5;

        private readonly IPAddress address;
        private readonly int port;
        private readonly IPortResolver portResolver;
        private readonly object sync = new object();
        /// <summary>
        /// Serializes frame writes from the heartbeat timer and from UnSubscribe, so two frames
        /// never interleave on one stream.
        /// </summary>
        private readonly object writeSync = new object();
        /// <summary>
        /// UnSubscribe sets this to cut short the waits between connect attempts.
        /// </summary>
        private readonly ManualResetEvent stopped = new ManualResetEvent(false);

        private string name;
        private ICollection<string> filters;
        private TcpClient client;
        private Timer heartbeat;
        private Thread worker;
        /// <summary>
        /// The worker and the connect loop read this without the lock.
        /// </summary>
        private volatile bool stopping;

        public AutomationSubscriber(IPAddress address)
            : this(address, 0, null)
        {
        }

        /// <summary>
        /// Port 0 takes the broker's published port from the resolver (the default resolver when
        /// none is given) at every connect.
        /// </summary>
        public AutomationSubscriber(IPAddress address, int port, IPortResolver portResolver)
        {
            this.address = address;
            this.port = port;
            this.portResolver = portResolver;
        }

        public event EventHandler<RequestEventArgs> CommandRequested;
        public event EventHandler OnConnected;
        public event EventHandler OnReconnecting;
        public event EventHandler OnDisconnected;

        /// <summary>
        /// Milliseconds between heartbeats; the broker drops a subscriber that is silent for 20 s.
        /// </summary>
        public int HeartbeatInterval { get; set; } = 5000;

        /// <summary>
        /// Milliseconds between connect attempts, used both in Subscribe and after a lost
        /// connection.
        /// </summary>
        public int ReconnectInterval { get; set; } = 1000;

        public bool Subscribe(string name)
        {
            return Subscribe(name, null);
        }

        /// <summary>
        /// Connects and subscribes, trying a few times; false when the broker cannot be reached
        /// (nothing keeps running then) or a subscription is already running.
        /// </summary>
        public bool Subscribe(string name, ICollection<string> filters)
        {
            lock (sync)
            {
                // One subscription per instance: while a worker is running, a second Subscribe
                // fails.
                if (worker != null)
                    return false;
                stopping = false;
                stopped.Reset();
            }
            this.name = name;
            this.filters = filters;

            // attempt counts failed connects. The wait happens only between failures, never after
            // the last one.
            for (int attempt = 1; !TryConnect(); attempt++)
            {
                if (attempt == FirstConnectAttempts || stopping)
                {
                    OnDisconnected?.Invoke(this, EventArgs.Empty);
                    return false;
                }
                OnReconnecting?.Invoke(this, EventArgs.Empty);
                // Returns early once UnSubscribe sets the event. The next failed or discarded
                // attempt then sees stopping and gives up.
                stopped.WaitOne(ReconnectInterval);
            }

            lock (sync)
            {
                // The worker starts only after the first connect succeeds. It is a background
                // thread, so it does not keep the process alive.
                worker = new Thread(Run) { IsBackground = true, Name = "AutomationSubscriber " + name };
                worker.Start();
            }
            return true;
        }

        public void UnSubscribe()
        {
            TcpClient current;
            Thread running;
            lock (sync)
            {
                // Taking client and worker under the lock means Run sees client != connection and
                // leaves OnDisconnected to this method.
                stopping = true;
                stopped.Set();
                current = client;
                client = null;
                heartbeat?.Dispose();
                heartbeat = null;
                running = worker;
                worker = null;
            }

            if (current != null)
            {
                try
                {
                    lock (writeSync)
                    {
                        BrokerConnection.Write(current.GetStream(), new UnsubscribeRequest(name));
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
                // Disposing the client makes the worker's blocking read fail, which ends Run.
                current.Dispose();
                OnDisconnected?.Invoke(this, EventArgs.Empty);
            }

            // UnSubscribe may run on the worker itself, from a CommandRequested handler, and
            // joining there would wait on itself. Other callers wait at most 2 s.
            if (running != null && running != Thread.CurrentThread)
                running.Join(2000);
        }

        private bool TryConnect()
        {
            TcpClient connection = null;
            try
            {
                connection = BrokerConnection.Connect(address, port, portResolver);
                BrokerConnection.Write(connection.GetStream(), new SubscribeRequest(name, filters));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                connection?.Dispose();
                return false;
            }

            lock (sync)
            {
                // The connect happened outside the lock. A connection made while UnSubscribe ran
                // is dropped here rather than stored.
                if (stopping)
                {
                    connection.Dispose();
                    return false;
                }
                client = connection;
                // The timer carries its own connection, so a late tick after a reconnect writes to
                // the old connection, not the new one. HeartbeatInterval is read here, so a change
                // applies from the next connect.
                heartbeat = new Timer(SendHeartbeat, connection, HeartbeatInterval, HeartbeatInterval);
            }
            OnConnected?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private void SendHeartbeat(object state)
        {
            var connection = (TcpClient)state;
            try
            {
                lock (writeSync)
                {
                    BrokerConnection.Write(connection.GetStream(), new HeartbeatRequest(name));
                }
            }
            catch (Exception ex)
            {
                // The reader then fails too and reconnects.
                Trace.WriteLine(ex);
                connection.Close();
            }
        }

        private void Run()
        {
            while (!stopping)
            {
                // May be null when UnSubscribe has already taken it; the read loop is then
                // skipped.
                TcpClient connection = client;
                try
                {
                    string frame;
                    while (connection != null && (frame = BrokerConnection.Read(connection.GetStream())) != null)
                    {
                        // A frame holding the JSON literal null yields no request and is skipped.
                        var request = JsonConvert.DeserializeObject<Request>(frame);
                        if (request == null)
                            continue;
                        // A broker shutdown leaves the read loop just as a closed connection does,
                        // so reconnecting follows.
                        if (request.Command == ShutdownRequest.CommandToken)
                            break;
                        try
                        {
                            // Handlers run on this thread and hold up reading. Their exceptions
                            // are only traced, so one failing handler does not drop the
                            // connection.
                            CommandRequested?.Invoke(this, new RequestEventArgs(request));
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An out-of-range frame length, bad JSON or a reset connection all end up here
                    // and lead to a reconnect.
                    Trace.WriteLine(ex);
                }

                lock (sync)
                {
                    // UnSubscribe took the connection: it raises OnDisconnected itself.
                    if (stopping || client != connection)
                        return;
                    client = null;
                    heartbeat?.Dispose();
                    heartbeat = null;
                }
                connection?.Dispose();
                OnDisconnected?.Invoke(this, EventArgs.Empty);

                while (!stopping)
                {
                    OnReconnecting?.Invoke(this, EventArgs.Empty);
                    // WaitOne returns true when UnSubscribe has run. A successful TryConnect
                    // stores the new client, which the outer loop reads next.
                    if (stopped.WaitOne(ReconnectInterval) || TryConnect())
                        break;
                }
            }
        }
    }
}
