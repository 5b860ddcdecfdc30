namespace PolarisAgentInterface
{
    /// <summary>
    /// State of the agent's broker subscription (as PolarisAdmin's SubscriptionState).
    /// </summary>
    public enum SubscriptionState
    {
        Unknown = 0,
        Connected,
        Connecting,
        Disconnected,
        Stopped,
    };
}
