using System;
using System.Collections.Generic;
using Quartz;

namespace fennoren.scheduler.common
{
    /// <summary>
    /// Schedules jobs by id. Every job is keyed by (id, full type name of the job class) and its
    /// id is also written into the job data as "actionId".
    /// </summary>
    public interface IJobScheduler
    {
        void Start();
        void Stop();

        /// <summary>Runs a job once, now, under a new id, which is returned.</summary>
        string AddJob<T>(IDictionary<string, object> jobParams) where T : IJob;

        /// <summary>Runs a job once after the delay, under a new id, which is returned.</summary>
        string AddJob<T>(IDictionary<string, object> jobParams, TimeSpan delay) where T : IJob;

        /// <summary>Runs a job now and then every interval, under the given id.</summary>
        string AddJob<T>(IDictionary<string, object> jobParams, TimeSpan interval, Guid jobId) where T : IJob;

        /// <summary>Runs a job as the configuration says, under the given id, replacing any job of
        /// that type stored under it.</summary>
        string AddJob<T>(string jobId, JobConfiguration configuration) where T : IJob;

        bool JobExists(Guid jobId);
        void RemoveJob(Guid jobId);
        void RemoveJob<T>(Guid jobId) where T : IJob;

        /// <summary>Number of jobs running at this moment.</summary>
        int ActiveJobCount { get; }

        IEnumerable<JobKey> GetJobKeys();
        void TriggerJob(JobKey jobKey);
    }
}
