/*
 * Adds to the hub agent contract a call that stages every device's current logs.
 */
namespace fennoren.connect.jobs.Interfaces
{
    public interface IJalrotraConnectSchedulerAgent : ISchedulerHubAgent
    {
        void StageAllCurrentLogs();
    }
}
