/*
 * Lets Quartz build jobs through a Ninject kernel so job classes receive their constructor
 * dependencies. NewJob resolves the job detail's type from the kernel and wraps any resolution
 * failure in a SchedulerException that names the job key.
 */
using Ninject;
using Quartz;
using Quartz.Spi;
using System;
using System.Linq;

namespace GarreNo.Services
{
    public class NinjectJobFactory : Quartz.Simpl.SimpleJobFactory
    {
        private readonly IKernel _kernel;

        public NinjectJobFactory(IKernel kernel)
        {
            _kernel = kernel;
        }

        public override IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            try
            {
                return (IJob)_kernel.Get(bundle.JobDetail.JobType);
            }
            catch (Exception e)
            {
                throw new SchedulerException($"Problem while instantiating job '{bundle.JobDetail.Key}' from the NinjectJobFactory.", e);
            }
        }
    }
}
