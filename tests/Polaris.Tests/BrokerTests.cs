using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using NormeZo;
using NormeZo.DataContract;
using SymeNex;
using Xunit;

namespace Polaris.Tests
{
    // 012 broker and 040 client on 127.0.0.1; the broker publishes its port to the test's setter
    // (the registry publishing is Windows-only).
    public class BrokerTests
    {
        // A key that APILicenseKeys lists (the debug key).
        private const string LicensedKey = "00000000-0000-0000-0000-000000000003";

        private class PortHolder : IPortSetter, IPortResolver
        {
            private volatile int port;
            public int Port { get { return port; } set { port = value; } }
        }

        private sealed class Broker : IDisposable
        {
            public readonly JalrotraMessageBroker Instance;

            public Broker(PortHolder port)
            {
                port.Port = 0;
                Instance = new JalrotraMessageBroker { DynamicPortResolver = port };
                new Thread(() => Instance.Start(null, IPAddress.Loopback)) { IsBackground = true }.Start();
                Assert.True(SpinWait.SpinUntil(() => port.Port != 0, 5000));
            }

            public void Dispose()
            {
                Instance.Stop();
            }
        }

        private sealed class Received
        {
            private readonly BlockingCollection<IRequest> requests = new BlockingCollection<IRequest>();
            public void Handler(object sender, RequestEventArgs e) { requests.Add(e.Request); }
            public IRequest Next(int timeout = 5000)
            {
                Assert.True(requests.TryTake(out var request, timeout), "nothing received");
                return request;
            }
            public bool Any(int timeout) { return TryNext(timeout, out _); }
            public bool TryNext(int timeout, out IRequest request) { return requests.TryTake(out request, timeout); }
        }

        private static AutomationSubscriber Subscribe(PortHolder port, Received received, int heartbeat = 5000)
        {
            var subscriber = new AutomationSubscriber(IPAddress.Loopback, 0, port) { HeartbeatInterval = heartbeat, ReconnectInterval = 100 };
            subscriber.CommandRequested += received.Handler;
            // The filter does not limit what is delivered.
            Assert.True(subscriber.Subscribe("test", new[] { "other tag" }));
            return subscriber;
        }

        // The broker registers a subscription on its own task: resend until the first one arrives.
        private static IRequest SendUntilReceived(AutomationClient client, IRequest request, Received received)
        {
            for (int i = 0; i < 20; i++)
            {
                Assert.True(client.Request(request));
                if (received.TryNext(250, out var first))
                    return first;
            }
            throw new TimeoutException("the subscriber got nothing");
        }

        private static VoiceCommandRequest Voice(string key, string words)
        {
            return new VoiceCommandRequest(key) { VoiceParameters = words, Sender = "client" };
        }

        [Fact]
        public void Subscriber_ReceivesRequestWithLicensedKey()
        {
            var port = new PortHolder();
            using (new Broker(port))
            {
                var received = new Received();
                var subscriber = Subscribe(port, received);
                var client = new AutomationClient(IPAddress.Loopback, 0, port);

                var request = SendUntilReceived(client, Voice(LicensedKey, "cancel"), received);
                Assert.IsType<Request>(request);
                Assert.Equal("cancel", VoiceCommandRequest.Parse(request).VoiceParameters);
                Assert.Equal("client", request.Sender);

                // Placeholder keys (the senders' own constants) are dropped by the broker.
                Assert.True(client.Request(Voice("<API_KEY>", "dropped")));
                Assert.True(client.Request(Voice(PolarisDataContract.Data.ApiKey, "dropped")));
                Assert.True(client.Request(Voice(LicensedKey, "after")));
                Assert.Equal("after", VoiceCommandRequest.Parse(received.Next()).VoiceParameters);
                Assert.False(received.Any(300));

                subscriber.UnSubscribe();
            }
        }

        private static void WriteFrame(NetworkStream stream, object message)
        {
            var payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            stream.Write(BitConverter.GetBytes(payload.Length), 0, 4);
            stream.Write(payload, 0, payload.Length);
        }

        private static IMonitorMessageType ReadMonitorFrame(NetworkStream stream)
        {
            var header = new byte[4];
            stream.ReadExactly(header, 0, 4);
            var payload = new byte[BitConverter.ToInt32(header, 0)];
            stream.ReadExactly(payload, 0, payload.Length);
            return JsonConvert.DeserializeObject<IMonitorMessageType>(Encoding.UTF8.GetString(payload), new MonitorMessageConverter());
        }

        private static T ReadUntil<T>(NetworkStream stream, Func<T, bool> match) where T : class, IMonitorMessageType
        {
            for (int i = 0; i < 50; i++)
            {
                if (ReadMonitorFrame(stream) is T message && match(message))
                    return message;
            }
            throw new InvalidOperationException("no matching monitor message");
        }

        [Fact]
        public void Monitor_GetsSubscriptionSnapshotEveryRequestAndHeartbeats()
        {
            var port = new PortHolder();
            using (new Broker(port))
            {
                var received = new Received();
                var subscriber = Subscribe(port, received, heartbeat: 200);
                var client = new AutomationClient(IPAddress.Loopback, 0, port);
                SendUntilReceived(client, Voice(LicensedKey, "ready"), received);

                using (var monitor = new TcpClient())
                {
                    monitor.Connect(IPAddress.Loopback, port.Port);
                    monitor.ReceiveTimeout = 5000;
                    var stream = monitor.GetStream();
                    WriteFrame(stream, new MonitorRequest());

                    var snapshot = Assert.IsType<SubscriptionsMonitor>(ReadMonitorFrame(stream));
                    Assert.Equal("test", snapshot.ActiveSubscribers.Single().Sender);

                    // Every request is shown, a dropped one too, and the subscriber's heartbeats.
                    Assert.True(client.Request(Voice("<API_KEY>", "seen")));
                    ReadUntil<RequestMonitor>(stream, m => m.Request.Command == VoiceCommandRequest.CommandToken && m.Request.Parameters["VoiceParameters"] == "seen");
                    ReadUntil<RequestMonitor>(stream, m => m.Request.Command == HeartbeatRequest.CommandToken && m.Request.Sender == "test");
                    ReadUntil<RequestMonitor>(stream, m => m.Request.Command == HeartbeatRequest.CommandToken && m.Request.Sender == "test");

                    // The heartbeats leave the subscription working.
                    Assert.True(client.Request(Voice(LicensedKey, "still there")));
                    Assert.Equal("still there", VoiceCommandRequest.Parse(received.Next()).VoiceParameters);

                    subscriber.UnSubscribe();
                    var removed = ReadUntil<SubscriptionsMonitor>(stream, m => m.RemovedSubscribers?.Count > 0);
                    Assert.Equal("test", removed.RemovedSubscribers.Single().Sender);
                    Assert.Empty(removed.ActiveSubscribers);
                }
            }
        }

        [Fact]
        public void Shutdown_DisconnectsAndSubscriberReconnects()
        {
            var port = new PortHolder();
            var received = new Received();
            var disconnected = new AutoResetEvent(false);
            var connected = new AutoResetEvent(false);
            AutomationSubscriber subscriber;
            using (new Broker(port))
            {
                subscriber = Subscribe(port, received);
                subscriber.OnDisconnected += (s, e) => disconnected.Set();
                subscriber.OnConnected += (s, e) => connected.Set();
                SendUntilReceived(new AutomationClient(IPAddress.Loopback, 0, port), Voice(LicensedKey, "first"), received);
            }
            Assert.True(disconnected.WaitOne(5000));

            // A new broker on a new port: the subscriber finds it through the resolver.
            using (new Broker(port))
            {
                Assert.True(connected.WaitOne(5000));
                var request = SendUntilReceived(new AutomationClient(IPAddress.Loopback, 0, port), Voice(LicensedKey, "second"), received);
                Assert.Equal("second", VoiceCommandRequest.Parse(request).VoiceParameters);
                subscriber.UnSubscribe();
                Assert.True(disconnected.WaitOne(0));
            }

            // The service wrapper starts again after a stop, and its debug log still takes lines.
            var service = new DraraVan.BrokerServiceWrapper();
            service.Start(null, true, IPAddress.Loopback);
            service.Stop();
            var marker = Guid.NewGuid().ToString();
            const string debugLog = @"C:\AutomationLog\Log.txt";
            service.Start(marker, true, IPAddress.Loopback);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(debugLog) && File.ReadAllText(debugLog).Contains(marker), 5000));
            NormeZo.Logging.DebugLogger.Instance.WriteLine("after " + marker, "test");
            Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(debugLog).Contains("after " + marker), 5000));
            service.Stop();
        }

        [Fact]
        public void Subscribe_FailsWithoutBroker()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = new PortHolder { Port = ((IPEndPoint)listener.LocalEndpoint).Port };
            listener.Stop();

            var subscriber = new AutomationSubscriber(IPAddress.Loopback, 0, port) { ReconnectInterval = 10 };
            int reconnecting = 0, disconnected = 0;
            subscriber.OnReconnecting += (s, e) => reconnecting++;
            subscriber.OnDisconnected += (s, e) => disconnected++;
            Assert.False(subscriber.Subscribe("test"));
            Assert.Equal(4, reconnecting);
            Assert.Equal(1, disconnected);
            Assert.False(new AutomationClient(IPAddress.Loopback, 0, port).Request(Voice(LicensedKey, "x")));
        }
    }
}
