/*
 * Contract for an agent that owns a Quartz scheduler, starts it and triggers its jobs.
 */
namespace fennoren.connect.jobs.Interfaces
{
    using Quartz;

    public interface ISchedulerHubAgent
    {
        IScheduler Scheduler { get; }
        void TriggerJobs();
        void Start();
    }
}
