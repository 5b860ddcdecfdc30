using System;
using MessageHubAgent.Interfaces;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using fennoren.sydavia.common;

namespace MessageHubAgent
{
    /// <summary>
    /// A named participant of the message hub. Every message that reaches it goes to
    /// ProcessMessage; a non-null result is sent back to that message's sender only.
    /// </summary>
    public abstract class AgentBase : IDisposable
    {
        private bool _disposed;

        protected AgentBase(IMessageClientFactory clientFactory, AgentConfiguration configuration, ILogger logger)
        {
            Logger = logger;
            // Client events are wired before a derived constructor runs, so handlers must not rely
            // on derived fields until the client is started.
            MessageClient = clientFactory.CreateClient(configuration);
            MessageClient.Connected += (s, e) => OnConnected();
            MessageClient.Reconnected += (s, e) => OnReconnected();
            MessageClient.Disconnected += (s, e) => OnDisconnected();
            MessageClient.MessageReceived += (s, message) => HandleMessage(message);
        }

        protected IMessageClient MessageClient { get; }

        protected ILogger Logger { get; }

        public abstract string Name { get; }

        protected abstract HubMessageBase ProcessMessage(MessageParams messageParams);

        protected virtual void OnConnected() => Logger?.Info($"{Name} connected to the message hub.");

        protected virtual void OnReconnected() => Logger?.Info($"{Name} reconnected to the message hub.");

        protected virtual void OnDisconnected() => Logger?.Warn($"{Name} lost the message hub.");

        protected virtual void OnShutdown() => Logger?.Info($"{Name} shuts down.");

        /// <summary>Sends to every other agent.</summary>
        protected void SendMessage(HubMessageBase message) => SendMessage(message, null);

        protected void SendMessage(HubMessageBase message, object context) => SendMessage(new MessageHeader(), message, context);

        protected void SendMessage(MessageHeader header, HubMessageBase message, object context)
        {
            MessageClient.Send(new MessageParams(header, message, context));
        }

        /// <summary>
        /// Anything thrown while processing or sending the reply is logged and swallowed, so it
        /// never reaches the client's receive callback.
        /// </summary>
        private void HandleMessage(MessageParams message)
        {
            try
            {
                HubMessageBase reply = ProcessMessage(message);
                // The reply goes with the response header built from the request's header and
                // carries the request's context.
                if (reply != null) SendMessage(message.Header.CreateResponseHeader(), reply, message.Context);
            }
            catch (Exception ex)
            {
                // MsgBase may be null here, so the message name is read null-safely.
                Logger?.Error($"{Name}: handling {message.MsgBase?.Message} failed: {ex}");
            }
        }

        public void Dispose()
        {
            // A repeated Dispose does nothing. OnShutdown runs before the client is disposed, so
            // it can still use MessageClient.
            if (_disposed) return;
            _disposed = true;
            OnShutdown();
            MessageClient.Dispose();
        }
    }
}
