// Stand-in for Topshelf's service contracts: ServiceControl, ServiceCustomCommand, HostControl
// and the exit code that HostFactory.Run returns.
namespace Topshelf
{
    /// <summary>The running host, handed to the service's Start, Stop and CustomCommand.</summary>
    public interface HostControl
    {
    }

    public interface ServiceControl
    {
        bool Start(HostControl hostControl);
        bool Stop(HostControl hostControl);
    }

    public interface ServiceCustomCommand
    {
        void CustomCommand(HostControl hostControl, int command);
    }

    public enum TopshelfExitCode
    {
        Ok = 0,
        AbnormalExit = 1,
        StartServiceFailed = 6,
        StopServiceFailed = 7,
    }
}
