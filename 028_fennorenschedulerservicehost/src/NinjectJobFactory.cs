/*
 * Quartz job factory that builds each job through the Ninject kernel, so a job's constructor
 * dependencies come from the container instead of a parameterless constructor.
 */
using Ninject;
using Quartz;
using Quartz.Simpl;
using Quartz.Spi;
using System;

namespace fennoren.scheduler.servicehost
{
    public class NinjectJobFactory : SimpleJobFactory
    {
        readonly IKernel _kernel;

        public NinjectJobFactory(IKernel kernel)
        {
            _kernel = kernel;
        }

        /// <summary>
        /// Quartz calls this each time a trigger fires. Any resolution failure is rethrown as a
        /// SchedulerException that names the job key, with the original error kept as the inner
        /// exception.
        /// </summary>
        public override IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            try
            {
                return (IJob)_kernel.Get(bundle.JobDetail.JobType);
            }
            catch (Exception e)
            {
                throw new SchedulerException(
                    string.Format("Problem while instantiating job '{0}' from the NinjectJobFactory.", bundle.JobDetail.Key), e);
            }
        }
    }
}
