using System.Threading.Tasks;
using GarreNo.Interface;
using Quartz;

namespace GarreNo.Jobs
{
    /// <summary>
    /// Pulls the newest shared account into the local copy; built by NinjectJobFactory, so the
    /// account service is the application's singleton.
    /// </summary>
    [DisallowConcurrentExecution]
    public class SyncContactJob : IJob
    {
        private readonly IAccountServiceProvider _accountServiceProvider;

        public SyncContactJob(IAccountServiceProvider accountServiceProvider)
        {
            _accountServiceProvider = accountServiceProvider;
        }

        public Task Execute(IJobExecutionContext context)
        {
            return Task.Run(() => _accountServiceProvider.SyncAccountSettings());
        }
    }
}
