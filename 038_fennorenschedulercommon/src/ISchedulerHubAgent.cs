namespace fennoren.scheduler.common
{
    /// <summary>
    /// A hub agent that the scheduler service host starts and asks to trigger its jobs.
    /// </summary>
    public interface ISchedulerHubAgent
    {
        void Start();
        void TriggerJobs();
    }
}
