using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using fennoren.historian.contract;
using fennoren.historian.contract.Messaging.v1;
using fennoren.historianclient;
using fennoren.historianservice;
using MessageHubAgent;
using MessageHubAgent.Interfaces;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using MessageHubServer;
using Microsoft.AspNetCore.Builder;
using Ninject;
using Xunit;

namespace Historian.Tests
{
    /// <summary>
    /// The hub stand-in on a free port, the event manager service started as Topshelf starts it,
    /// and a publisher and a subscriber bound as 028 and 018 bind them.
    /// </summary>
    public sealed class HistorianFixture : IDisposable
    {
        /// <summary>
        /// This one limit applies to every wait in the fixture and in SubscriberProbe.
        /// </summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
        private readonly WebApplication _hub;
        private readonly ServiceClass _service = new ServiceClass();
        private readonly StandardKernel _kernel = new StandardKernel();
        private readonly TrackingClientFactory _factory = new TrackingClientFactory();

        public HistorianFixture()
        {
            // Port 0 lets the OS pick a free port. HubUrl reads back the address actually bound,
            // and it is put in the environment before the service starts so the service connects
            // there.
            _hub = HubServer.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable(AgentConfiguration.HubUrlSetting, HubServer.HubUrl(_hub));
            _service.Start(null);

            // Every client goes through this factory, so the constructor can wait until all of
            // them report Connected.
            _kernel.Bind<IMessageClientFactory>().ToMethod(c => _factory).InSingletonScope();
            _kernel.Bind<IHistorianPublisher>().To<HistorianPublisher>().InSingletonScope()
                .WithConstructorArgument(typeof(string), "HistorianPublisher");
            // The subscriber has no singleton scope, so each NewSubscriber gets a separate agent.
            _kernel.Bind<IHistorianSubscriber>().To<HistorianSubscriber>().WithConstructorArgument(typeof(string), "HistorianDataAgent");

            Publisher = _kernel.Get<IHistorianPublisher>();
            Publisher.Start();
            Subscriber = NewSubscriber();
            // The wait is registered before Start, so a batch that arrives while the agent starts
            // is still counted.
            var firstPage = Subscriber.Collect(1);
            Subscriber.Agent.Start();
            firstPage.Wait();
            Wait(() => _factory.Clients.All(c => c.Status == AgentStatus.Connected), "agents connect");
        }

        public IHistorianPublisher Publisher { get; }

        public SubscriberProbe Subscriber { get; }

        public SubscriberProbe NewSubscriber() => new SubscriberProbe(_kernel.Get<IHistorianSubscriber>());

        public static void Wait(Func<bool> condition, string what)
        {
            // The condition is polled every 20 ms. A TimeoutException names what was awaited.
            var deadline = DateTime.UtcNow + Timeout;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) throw new TimeoutException(what);
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // The agents go first, then the service, then the hub that both of them connect to.
            _kernel.Dispose();
            _service.Stop(null);
            _hub.StopAsync().GetAwaiter().GetResult();
        }

        private class TrackingClientFactory : IMessageClientFactory
        {
            private readonly SignalRMessageClientFactory _inner = new SignalRMessageClientFactory();
            public readonly List<IMessageClient> Clients = new List<IMessageClient>();

            public IMessageClient CreateClient(AgentConfiguration configuration)
            {
                var client = _inner.CreateClient(configuration);
                lock (Clients) Clients.Add(client);
                return client;
            }
        }
    }

    /// <summary>Collects what a subscriber's OnEventsReceived delivers.</summary>
    public sealed class SubscriberProbe
    {
        private readonly List<List<HistorianEventV1>> _batches = new List<List<HistorianEventV1>>();

        public SubscriberProbe(IHistorianSubscriber agent)
        {
            Agent = agent;
            // Batches may arrive on another thread, so every access to _batches is locked.
            agent.OnEventsReceived += (s, e) => { lock (_batches) _batches.Add(e.Events.ToList()); };
        }

        public IHistorianSubscriber Agent { get; }

        /// <summary>Starts waiting for the next count batches.</summary>
        public Pending Collect(int count)
        {
            // Only batches that arrive after this call count, because the current count becomes
            // the starting index.
            lock (_batches) return new Pending(this, _batches.Count, count);
        }

        /// <summary>Sends a request and returns the one batch that answers it.</summary>
        public List<HistorianEventV1> Request(Action send)
        {
            var pending = Collect(1);
            send();
            // Single throws if the request is answered by more than one batch before the wait
            // returns.
            return pending.Wait().Single();
        }

        public sealed class Pending
        {
            private readonly SubscriberProbe _probe;
            private readonly int _from, _count;

            internal Pending(SubscriberProbe probe, int from, int count) { _probe = probe; _from = from; _count = count; }

            public List<List<HistorianEventV1>> Wait()
            {
                HistorianFixture.Wait(() => { lock (_probe._batches) return _probe._batches.Count >= _from + _count; }, "events received");
                // This returns exactly count batches, even if more have arrived since.
                lock (_probe._batches) return _probe._batches.Skip(_from).Take(_count).ToList();
            }
        }
    }

    /// <summary>
    /// All tests in the "historian" collection share one HistorianFixture, and with it one hub and
    /// one service.
    /// </summary>
    [CollectionDefinition("historian")]
    public class HistorianCollection : ICollectionFixture<HistorianFixture>
    {
    }
}
