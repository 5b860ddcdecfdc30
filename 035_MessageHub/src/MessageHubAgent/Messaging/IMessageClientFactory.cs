using MessageHubAgent.Interfaces;

namespace MessageHubAgent.Messaging
{
    /// <summary>
    /// The point through which AgentBase gets its client, so agents do not depend on SignalR
    /// directly.
    /// </summary>
    public interface IMessageClientFactory
    {
        IMessageClient CreateClient(AgentConfiguration configuration);
    }

    public class SignalRMessageClientFactory : IMessageClientFactory
    {
        public IMessageClient CreateClient(AgentConfiguration configuration)
        {
            // Each call creates a new client that is not yet started.
            return new SignalRMessageClient(configuration);
        }
    }
}
