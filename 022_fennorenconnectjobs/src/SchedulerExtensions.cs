/*
 * Extension methods on a Quartz IScheduler that add, reschedule, find and remove jobs, and block
 * on each async scheduler call so callers stay synchronous. Jobs added by type are keyed by a name
 * (a fresh GUID or a caller-supplied id) in a group equal to the job type's full name. That name
 * is also stored under "actionId" in the job's data map and returned to the caller. Removal and
 * lookup work either from that exact key or by searching every group for the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quartz;
using Quartz.Impl.Matchers;

namespace fennoren.connect.jobs
{
    public static class SchedulerExtensions
    {
        /// <summary>
        /// Copies every caller parameter into the job's data map, then sets "actionId" last, so a
        /// caller entry with that key is always replaced by the new GUID.
        /// </summary>
        public static string AddJob<T>(this IScheduler Scheduler, IDictionary<string, object> jobParams,
            JobConfiguration configuration) where T : IJob
        {
            var actionId = Guid.NewGuid().ToString();

            var job = JobBuilder.Create<T>()
                .WithIdentity(new JobKey(actionId, typeof(T).FullName))
                .Build();

            var trigger = CreateTrigger(configuration);

            if (jobParams != null)
            {
                foreach (string key in jobParams.Keys)
                {
                    job.JobDataMap[key] = jobParams[key];
                }
            }

            job.JobDataMap["actionId"] = actionId;

            // Blocks until the scheduler has stored both the job and its trigger.
            Scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();

            return actionId;
        }

        /// <summary>
        /// Same as the overload above, but fires on a trigger built by the caller.
        /// </summary>
        public static string AddJob<T>(this IScheduler Scheduler, IDictionary<string, object> jobParams,
            ITrigger jobTrigger) where T : IJob
        {
            var actionId = Guid.NewGuid().ToString();

            var job = JobBuilder.Create<T>()
                .WithIdentity(new JobKey(actionId, typeof(T).FullName))
                .Build();

            if (jobParams != null)
            {
                foreach (string key in jobParams.Keys)
                {
                    job.JobDataMap[key] = jobParams[key];
                }
            }

            job.JobDataMap["actionId"] = actionId;

            Scheduler.ScheduleJob(job, jobTrigger).GetAwaiter().GetResult();

            return actionId;
        }


        /// <summary>
        /// Uses the caller's id as both the key name and "actionId" instead of a GUID, and adds no
        /// other job data.
        /// </summary>
        public static string AddJob<T>(this IScheduler Scheduler, string jobId,
            JobConfiguration configuration) where T : IJob
        {
            var job = JobBuilder.Create<T>()
                .WithIdentity(new JobKey(jobId, typeof(T).FullName))
                .Build();

            var trigger = CreateTrigger(configuration);

            job.JobDataMap["actionId"] = jobId;

            Scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();

            return jobId;
        }


        /// <summary>
        /// Adds a one-shot trigger to a job that already exists, so that stored job and its data
        /// run again after the delay, measured from local time. The returned task is not waited on,
        /// so this returns before the trigger is stored.
        /// </summary>
        public static void RescheduleJob(this IScheduler Scheduler, JobKey jobKey, TimeSpan delay)
        {
            var trigger = TriggerBuilder.Create()
                .StartAt(DateTime.Now + delay)
                .ForJob(jobKey)
                .Build();

            Scheduler.ScheduleJob(trigger);
        }

        /// <summary>
        /// One-shot job that fires once, the delay after now.
        /// </summary>
        public static string AddJob<T>(this IScheduler Scheduler, IDictionary<string, object> jobParams,
            TimeSpan delay) where T : IJob
        {
            var actionId = Guid.NewGuid().ToString();

            var job = JobBuilder.Create<T>()
                .WithIdentity(new JobKey(actionId, typeof(T).FullName))
                .Build();

            var trigger = TriggerBuilder.Create().StartAt(DateTime.Now + delay).Build();

            if (jobParams != null)
            {
                foreach (string key in jobParams.Keys)
                {
                    job.JobDataMap[key] = jobParams[key];
                }
            }

            job.JobDataMap["actionId"] = actionId;

            Scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();

            return actionId;
        }

        /// <summary>
        /// The start is always today's local midnight plus StartTime, even if that moment has
        /// passed. A RepeatInterval of zero or less gives a single firing; for example, StartTime
        /// 02:00 with interval 0 fires once at 02:00 today.
        /// </summary>
        private static ITrigger CreateTrigger(JobConfiguration config)
        {
            return config.RepeatInterval <= 0 ? TriggerBuilder.Create().StartAt(DateTime.Now.Date + config.StartTime).Build() : CreateTriggerWithRepeats(config);
        }

        /// <summary>
        /// RepeatInterval counts hours. A Quartz repeat count fires count + 1 times, so an interval
        /// of 6 with Repeats 3 fires 4 times, 6 hours apart; a negative Repeats repeats forever.
        /// </summary>
        private static ITrigger CreateTriggerWithRepeats(JobConfiguration config)
        {
            if (config.Repeats >= 0)
            {
                return TriggerBuilder.Create().StartAt(DateTime.Now.Date + config.StartTime).WithSimpleSchedule(x =>
                { x.WithIntervalInHours(config.RepeatInterval).WithRepeatCount(config.Repeats); }).Build();
            }

            return TriggerBuilder.Create().StartAt(DateTime.Now.Date + config.StartTime).WithSimpleSchedule(x =>
            { x.WithIntervalInHours(config.RepeatInterval).RepeatForever(); }).Build();
        }

        /// <summary>
        /// Searches every group for the GUID's text, because the caller does not give the job type.
        /// </summary>
        public static void RemoveJob(this IScheduler Scheduler, Guid guid)
        {
            RemoveJob(Scheduler, guid.ToString());
        }

        /// <summary>
        /// Builds the key directly in T's group, matching the keys made by AddJob&lt;T&gt;.
        /// </summary>
        public static void RemoveJob<T>(this IScheduler Scheduler, Guid guid)
        {
            var jobKey = new JobKey(guid.ToString(), typeof(T).FullName);
            if (Scheduler.DeleteJob(jobKey).Result)
            {
                Console.WriteLine($"Deleted {jobKey}");
            }
        }

        /// <summary>
        /// Does nothing if no group holds a job with this name.
        /// </summary>
        public static void RemoveJob(this IScheduler Scheduler, string taskId)
        {
            var jobKey = Scheduler.FindJob(taskId);
            if (jobKey == null) return;
            if (Scheduler.DeleteJob(jobKey).Result)
            {
                Console.WriteLine($"Deleted Job {jobKey}");
            }
        }

        private static JobKey FindJob(this IScheduler Scheduler, Guid taskId)
        {
            return Scheduler.FindJob(taskId.ToString());
        }

        /// <summary>
        /// Walks the group names in the order the scheduler returns them. It returns a key for the
        /// first group whose matched keys include the name, or null if none do.
        /// </summary>
        private static JobKey FindJob(this IScheduler Scheduler, string taskId)
        {
            foreach (var group in Scheduler.GetJobGroupNames().Result)
            {
                var matcher = GroupMatcher<JobKey>.GroupContains(group);

                if (Scheduler.GetJobKeys(matcher).Result.Any(jobKey => jobKey.Name.Equals(taskId)))
                {
                    return new JobKey(taskId, group);
                }
            }

            return null;
        }

        /// <summary>
        /// Checks every group, not only one job type's group.
        /// </summary>
        public static bool JobExists(this IScheduler Scheduler, Guid taskId)
        {
            return Scheduler.FindJob(taskId) != null;
        }


        /// <summary>
        /// Counts only the jobs this scheduler reports as executing at the moment of the call.
        /// </summary>
        public static int ActiveJobCount(this IScheduler Scheduler)
        {
            return Scheduler.GetCurrentlyExecutingJobs().Result.Count;
        }
    }
}
