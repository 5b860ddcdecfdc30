using System.Threading.Tasks;
using fennoren.connect.jobs.Interfaces;
using Quartz;

namespace fennoren.connect.jobs
{
    /// <summary>
    /// Scheduled log collection: stages every device's current logs and hands them on for upload.
    /// </summary>
    [DisallowConcurrentExecution]
    public class RequestLogsJob : IJob
    {
        private readonly IJalrotraConnectSchedulerAgent _agent;

        public RequestLogsJob(IJalrotraConnectSchedulerAgent agent)
        {
            _agent = agent;
        }

        public Task Execute(IJobExecutionContext context)
        {
            return Task.Run(() => _agent.StageAllCurrentLogs());
        }
    }
}
