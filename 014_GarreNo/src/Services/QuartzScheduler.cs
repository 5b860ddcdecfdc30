/*
 * Wraps a Quartz scheduler created at construction. The constructor blocks until the standard
 * factory yields the scheduler, installs a job factory built from the Ninject kernel so job
 * classes are resolved through it, and starts the scheduler. If creation fails, the error is
 * logged and the scheduler field stays null; after that, every Add method returns false, and Stop
 * and RemoveJob leave the scheduler untouched. Each Add method builds a fresh job with a generated
 * key and a matching trigger, schedules it, and logs the next fire time. Stop shuts the scheduler
 * down.
 */
using System;
using System.Threading.Tasks;
using fennoren.sydavia.common;
using GarreNo.Model;
using Ninject;
using Quartz;
using Quartz.Impl;

namespace GarreNo.Services
{
    public class QuartzScheduler : IJobScheduler
    {
        private readonly IScheduler         _scheduler;
        private readonly ILogger            _logger;

        public QuartzScheduler(IKernel kernel, ILogger logger)
        {
            _logger = logger;
            var schedulerTask = new StdSchedulerFactory().GetScheduler();
            ((IAsyncResult)schedulerTask).AsyncWaitHandle.WaitOne();
            if (schedulerTask.IsFaulted)
            {
                // The scheduler stays null here; the class keeps working but schedules nothing.
                logger?.Error(schedulerTask.Exception.ToString());
            }
            else
            {
                _scheduler = schedulerTask.Result;
                _scheduler.JobFactory = new NinjectJobFactory(kernel);
                _scheduler.Start();
            }
        }

        public void Stop()
        {
            // Shuts down only when a scheduler exists and is not already shut down. With null, the
            // condition holds, but the null-conditional call does nothing.
            if ( _scheduler?.IsShutdown != true )
            {
                _scheduler?.Shutdown();
            }
        }

        public bool AddRepeatingJob<T>(TimeSpan interval) where T : IJob
        {
            if (_scheduler == null)
            {
                return false;
            }

            var job = JobBuilder.Create<T>()
                                .Build();
            // StartNow plus RepeatForever fires the job at once and then after every interval; for
            // example, a 10-minute interval fires immediately and every 10 minutes after that.
            var trigger = TriggerBuilder.Create()
                                        .StartNow()
                                        .WithSimpleSchedule(x =>
                                                                {
                                                                    x.RepeatForever()
                                                                     .WithInterval(interval);
                                                                })
                                        .Build();

            _scheduler.ScheduleJob(job, trigger);
            _logger.Info($"Scheduled Repeating Job {job.JobType.Name}[{job.Key}] with trigger[{trigger.GetNextFireTimeUtc()}] on interval {interval}.");
            return true;
        }

        public bool AddDailyJob<T>(TimeSpan time) where T : IJob
        {
            if (_scheduler == null)
            {
                return false;
            }

            var job = JobBuilder.Create<T>()
                                .Build();
            var trigger = TriggerBuilder.Create()
                                        .StartAt(DateTime.Now.Date + time)
                                        .WithSimpleSchedule(x =>
                                                                {
                                                                    x.RepeatForever()
                                                                     .WithInterval(TimeSpan.FromDays(1));
                                                                })
                                        .Build();

            _scheduler.ScheduleJob(job, trigger);
            _logger.Info($"Scheduled Daily Job {job.JobType.Name}[{job.Key}] with trigger[{trigger.GetNextFireTimeUtc()}].");
            return true;
        }

        public bool AddJob<T>(DateTime runWhen) where T : IJob
        {
            if (_scheduler == null)
            {
                return false;
            }

            var job = JobBuilder.Create<T>()
                                .Build();
            // A trigger with no schedule fires once, at runWhen.
            var trigger = TriggerBuilder.Create()
                                        .StartAt(runWhen)
                                        .Build();
            _scheduler.ScheduleJob(job, trigger);
            _logger.Info($"Scheduled Job {job.JobType.Name}[{job.Key}] with trigger[{trigger.GetNextFireTimeUtc()}].");
            return true;
        }

        public bool RemoveJob(JobKey key)
        {
            // Logs and returns true whether or not a job was deleted, and even when no scheduler
            // exists.
            _scheduler?.DeleteJob(key);
            _logger.Info($"Removed Job [{key}]");
            return true;
        }

        #region Test Jobs

        /// <summary>
        /// These jobs write one line to the console when run, and can be passed to the Add methods
        /// to check scheduling.
        /// </summary>
        public class TestJob1 : IJob
        {
            public Task Execute(IJobExecutionContext context)
            {
                return Task.Run(() =>
                                    {
                                        Console.WriteLine("Test Job 1 Executed.");
                                    });
            }
        }

        public class TestJob2 : IJob
        {
            public Task Execute(IJobExecutionContext context)
            {
                return Task.Run(() =>
                                    {
                                        Console.WriteLine("Test Job 2 Executed.");
                                    });
            }
        }

        #endregion
    }
}
