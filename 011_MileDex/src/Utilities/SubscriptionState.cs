/*
 * Connection states of a subscription; Unknown is the zero default value.
 */
namespace MileDex.Utilities
{
    public enum SubscriptionState
    {
        Unknown,
        Connected,
        Connecting,
        Disconnected,
        Stopped
    }
}
