using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using fennoren.asdu.common.Enums;
using fennoren.asdu.contract;
using fennoren.asdu.contract.v1;
using MessageHubAgent;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using Microsoft.AspNetCore.Builder;
using MessageHubServer;
using Xunit;

namespace SoftwareManagerUi.Tests
{
    /// <summary>
    /// The hub stand-in on a free port of 127.0.0.1; MESSAGEHUB_URL points every agent at it.
    /// </summary>
    public sealed class HubFixture : IDisposable
    {
        private readonly WebApplication _hub;

        public HubFixture()
        {
            _hub = HubServer.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable(AgentConfiguration.HubUrlSetting, HubServer.HubUrl(_hub));
        }

        public void Dispose() => _hub.StopAsync().Wait();
    }

    /// <summary>
    /// Plays the service's agent the way 017's SoftwareManagerSchedulerHubAgent answers the UI: a
    /// component list request, and the check-installed and update-check actions (whose jobs end in
    /// the install check), get the component list back as a reply to the requester. Every message
    /// it receives is recorded.
    /// </summary>
    internal sealed class ServiceAgent : MessageAgentBase
    {
        private readonly BlockingCollection<MessageParams> _received = new BlockingCollection<MessageParams>();
        private readonly ManualResetEventSlim _connected = new ManualResetEventSlim();

        public ServiceAgent() : base(new SignalRMessageClientFactory(), new AgentConfiguration("SoftwareManagerSchedulerHubAgent"), null)
        {
            ConnectAsync();
            Assert.True(_connected.Wait(TimeSpan.FromSeconds(20)), "service agent did not reach the hub");
        }

        public List<SoftwareComponent> Components { get; set; } = new List<SoftwareComponent>();

        public override string Name => "SoftwareManagerSchedulerHubAgent";

        protected override Dictionary<string, Func<MessageParams, HubMessageBase>> Messages { get; } = new Dictionary<string, Func<MessageParams, HubMessageBase>>();

        protected override void OnConnected()
        {
            base.OnConnected();
            _connected.Set();
        }

        protected override void ReceivedMessage(MessageParams msg)
        {
            _received.Add(msg);
            var begin = msg.GetMessage<BeginSoftwareActionMsgV1>();
            if (msg.MsgBase.Message == "getfullcomponentlist" ||
                begin?.ActionType == SoftwareTaskTypes.InstallCheck || begin?.ActionType == SoftwareTaskTypes.UpdateCheck)
                SendMessage(msg.Header.CreateResponseHeader(), new GetFullComponentsListResponseMsgV1 { Components = Components }, msg.Context);
        }

        public void Send(HubMessageBase message) => SendMessage(message);

        /// <summary>
        /// The next recorded message of that name; messages of other names before it are skipped.
        /// </summary>
        public T Next<T>(string name) where T : HubMessageBase
        {
            while (_received.TryTake(out var msg, TimeSpan.FromSeconds(20)))
            {
                if (msg.MsgBase.Message == name)
                    return msg.GetMessage<T>();
            }

            throw new TimeoutException("no " + name + " message");
        }
    }
}
