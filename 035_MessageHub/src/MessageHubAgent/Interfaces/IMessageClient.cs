using System;
using MessageHubCommon;

namespace MessageHubAgent.Interfaces
{
    /// <summary>
    /// An agent's connection to the hub. Start connects in the background (and again after a
    /// lost connection) until Stop.
    /// </summary>
    public interface IMessageClient : IDisposable
    {
        string Name { get; set; }
        AgentStatus Status { get; }
        void Start();
        void Stop();

        /// <summary>Sends the message; throws when not connected.</summary>
        void Send(MessageParams message);

        event EventHandler<MessageParams> MessageReceived;
        event EventHandler Connected;
        event EventHandler Reconnected;
        event EventHandler Disconnected;
    }
}
