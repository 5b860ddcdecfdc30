using CommonData;
using Jalrotra.Expose.Diagnostics;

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
