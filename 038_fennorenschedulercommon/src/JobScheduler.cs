using System;
using System.Collections.Generic;
using System.Linq;
using Quartz;
using Quartz.Impl.Matchers;

namespace fennoren.scheduler.common
{
    /// <summary>
    /// IJobScheduler over a Quartz scheduler.
    /// </summary>
    public class JobScheduler : IJobScheduler
    {
        private readonly IScheduler _scheduler;

        public JobScheduler(IScheduler scheduler)
        {
            _scheduler = scheduler;
        }

        public void Start()
        {
            _scheduler.Start().GetAwaiter().GetResult();
        }

        public void Stop()
        {
            // A shut-down Quartz scheduler cannot be started again, so Stop is final. The check
            // skips a second shutdown.
            if (!_scheduler.IsShutdown) _scheduler.Shutdown().GetAwaiter().GetResult();
        }

        public string AddJob<T>(IDictionary<string, object> jobParams) where T : IJob
        {
            return AddJob<T>(jobParams, TimeSpan.Zero);
        }

        public string AddJob<T>(IDictionary<string, object> jobParams, TimeSpan delay) where T : IJob
        {
            var id = Guid.NewGuid().ToString();
            // Single-fire trigger that runs once, delay after now. The shorter overload passes
            // TimeSpan.Zero, which runs the job at once.
            Schedule<T>(id, jobParams, TriggerBuilder.Create().StartAt(DateTimeOffset.Now + delay).Build());
            return id;
        }

        public string AddJob<T>(IDictionary<string, object> jobParams, TimeSpan interval, Guid jobId) where T : IJob
        {
            // The first run is immediate, then the job repeats every interval until it is removed.
            // The caller's jobId lets JobExists and RemoveJob find it again.
            var trigger = TriggerBuilder.Create().StartNow()
                .WithSimpleSchedule(x => x.WithInterval(interval).RepeatForever()).Build();
            Schedule<T>(jobId.ToString(), jobParams, trigger);
            return jobId.ToString();
        }

        public string AddJob<T>(string jobId, JobConfiguration configuration) where T : IJob
        {
            Schedule<T>(jobId, null, CreateTrigger(configuration));
            return jobId;
        }

        /// <summary>
        /// A RepeatInterval of zero or less gives one run at StartTime today; otherwise the job
        /// runs from StartTime today every RepeatInterval hours, Repeats extra times (negative:
        /// forever). A start time already past counts as a misfire.
        /// </summary>
        private static ITrigger CreateTrigger(JobConfiguration config)
        {
            // Today's local date plus StartTime. A StartTime of 02:00 set at 14:00 therefore
            // starts in the past.
            var builder = TriggerBuilder.Create().StartAt(DateTime.Now.Date + config.StartTime);
            if (config.RepeatInterval <= 0) return builder.Build();
            return builder.WithSimpleSchedule(x =>
            {
                // Example: StartTime 02:00, RepeatInterval 6 and Repeats 3 give runs at 02:00,
                // 08:00, 14:00 and 20:00.
                x.WithIntervalInHours(config.RepeatInterval);
                if (config.Repeats >= 0) x.WithRepeatCount(config.Repeats);
                else x.RepeatForever();
            }).Build();
        }

        private void Schedule<T>(string id, IDictionary<string, object> jobParams, ITrigger trigger) where T : IJob
        {
            // The group is T's full name, so the same id can exist once per job type. FindJob
            // ignores the group and takes the first name match.
            var job = JobBuilder.Create<T>().WithIdentity(new JobKey(id, typeof(T).FullName)).Build();
            if (jobParams != null)
            {
                foreach (var p in jobParams) job.JobDataMap[p.Key] = p.Value;
            }
            // This is set after the caller's values, so an "actionId" entry in jobParams is always
            // overwritten by the id.
            job.JobDataMap["actionId"] = id;
            // With replace set to true, scheduling the same id under the same type again replaces
            // the stored job instead of failing.
            _scheduler.ScheduleJob(job, new[] { trigger }, true).GetAwaiter().GetResult();
        }

        private JobKey FindJob(string id)
        {
            return _scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()).GetAwaiter().GetResult()
                .FirstOrDefault(k => k.Name.Equals(id, StringComparison.OrdinalIgnoreCase));
        }

        public bool JobExists(Guid jobId)
        {
            return FindJob(jobId.ToString()) != null;
        }

        public void RemoveJob(Guid jobId)
        {
            var key = FindJob(jobId.ToString());
            if (key != null) _scheduler.DeleteJob(key).GetAwaiter().GetResult();
        }

        public void RemoveJob<T>(Guid jobId) where T : IJob
        {
            // Looks only in T's group and needs the exact id text. RemoveJob(Guid) instead
            // searches every group.
            _scheduler.DeleteJob(new JobKey(jobId.ToString(), typeof(T).FullName)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Counts jobs running at this moment, not jobs that are scheduled.
        /// </summary>
        public int ActiveJobCount => _scheduler.GetCurrentlyExecutingJobs().GetAwaiter().GetResult().Count;

        public IEnumerable<JobKey> GetJobKeys()
        {
            return _scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()).GetAwaiter().GetResult();
        }

        public void TriggerJob(JobKey jobKey)
        {
            _scheduler.TriggerJob(jobKey).GetAwaiter().GetResult();
        }
    }
}
