/*
 * Lets Quartz build each fired job through the Ninject kernel, so job constructors receive their
 * dependencies from the container that the service configures.
 */
using System;
using Ninject;
using Quartz;
using Quartz.Simpl;
using Quartz.Spi;

namespace fennoren.connect.servicehost
{
    public class NinjectJobFactory : SimpleJobFactory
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
                // Any resolution failure reaches Quartz as a SchedulerException that names the job
                // key and keeps the original as its inner exception.
                throw new SchedulerException(string.Format("Problem while instantiating job '{0}' from the NinjectJobFactory.", bundle.JobDetail.Key), e);
            }
        }
    }
}
