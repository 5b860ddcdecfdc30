/*
 * Connection lifecycle states, with Unknown as the zero default.
 */
using CommonData;

namespace PolarisAdmin
{
    public enum SubscriptionState
    {
        Unknown = 0,
        Connected,
        Connecting,
        Disconnected,
        Stopped,
    };
}
