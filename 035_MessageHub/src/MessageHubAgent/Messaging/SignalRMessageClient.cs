using System;
using System.Threading;
using System.Threading.Tasks;
using MessageHubAgent.Interfaces;
using MessageHubCommon;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;

namespace MessageHubAgent.Messaging
{
    /// <summary>
    /// Hub connection over SignalR. Messages go out through the hub method "Send" and come in
    /// through "Receive", each as the JSON of a MessageParams.
    /// </summary>
    public class SignalRMessageClient : IMessageClient
    {
        /// <summary>
        /// Used both between failed start attempts and by automatic reconnect: one second each
        /// time, with no attempt limit.
        /// </summary>
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);
        private readonly AgentConfiguration _configuration;
        private readonly object _sync = new object();
        private HubConnection _connection;
        private CancellationTokenSource _running;

        public SignalRMessageClient(AgentConfiguration configuration)
        {
            _configuration = configuration;
            Name = configuration.Name;
        }

        public string Name { get; set; }

        public AgentStatus Status { get; private set; } = AgentStatus.Disconnected;

        public event EventHandler<MessageParams> MessageReceived;
        public event EventHandler Connected;
        public event EventHandler Reconnected;
        public event EventHandler Disconnected;

        public void Start()
        {
            lock (_sync)
            {
                // Start is a no-op while running; after Stop it builds a fresh connection.
                if (_running != null) return;
                _running = new CancellationTokenSource();
                _connection = new HubConnectionBuilder()
                    .WithUrl(_configuration.HubUrl)
                    .WithAutomaticReconnect(new RetryForever())
                    .Build();
                _connection.On<string>("Receive", OnReceive);
                _connection.Reconnecting += _ => Lost();
                _connection.Reconnected += _ => Up(Reconnected);
                // Captured so this connection's handlers keep their own connection and token after
                // Stop clears the fields.
                HubConnection connection = _connection;
                CancellationToken token = _running.Token;
                // A close after Stop is ignored because Stop cancels the token first; any other
                // close starts a new connect loop that raises Reconnected.
                _connection.Closed += error =>
                {
                    if (!token.IsCancellationRequested)
                    {
                        Lost();
                        _ = ConnectLoop(connection, token, Reconnected);
                    }
                    return Task.CompletedTask;
                };
                Status = AgentStatus.Connecting;
                // Not awaited: Start returns at once and Connected is raised on the first
                // successful start.
                _ = ConnectLoop(connection, token, Connected);
            }
        }

        public void Stop()
        {
            HubConnection connection;
            lock (_sync)
            {
                if (_running == null) return;
                // Cancelling before disposal keeps the Closed handler from starting another
                // connect loop.
                _running.Cancel();
                _running = null;
                connection = _connection;
                _connection = null;
            }
            Status = AgentStatus.Disconnected;
            // Blocks the caller until the connection is disposed.
            connection.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Send(MessageParams message)
        {
            HubConnection connection = _connection;
            // Send throws while connecting or after Stop; nothing is queued.
            if (Status != AgentStatus.Connected || connection == null)
            {
                throw new InvalidOperationException($"{Name} is not connected to the message hub at {_configuration.HubUrl}.");
            }
            message.Header ??= new MessageHeader();
            // Blocks until the hub call completes; the message goes as its ToString text.
            connection.SendAsync("Send", message.ToString()).GetAwaiter().GetResult();
        }

        public void Dispose() => Stop();

        private async Task ConnectLoop(HubConnection connection, CancellationToken token, EventHandler raised)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await connection.StartAsync(token);
                    await Up(raised);
                    return;
                }
                catch (Exception) when (!token.IsCancellationRequested)
                {
                    // Cancellation during the wait also ends the loop.
                    try { await Task.Delay(RetryDelay, token); } catch (OperationCanceledException) { return; }
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private Task Up(EventHandler raised)
        {
            Status = AgentStatus.Connected;
            raised?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        private Task Lost()
        {
            Status = AgentStatus.Connecting;
            Disconnected?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        private void OnReceive(string json)
        {
            // Malformed JSON throws here, before any subscriber is called.
            MessageReceived?.Invoke(this, JsonConvert.DeserializeObject<MessageParams>(json));
        }

        private class RetryForever : IRetryPolicy
        {
            /// <summary>
            /// Never returns null, so automatic reconnect does not give up on its own.
            /// </summary>
            public TimeSpan? NextRetryDelay(RetryContext retryContext) => RetryDelay;
        }
    }
}
