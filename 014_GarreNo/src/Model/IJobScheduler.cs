/*
 * Schedules Quartz jobs by type, either repeating, daily or once, and removes them by key; each
 * method returns success as a bool.
 */
using System;
using Quartz;

namespace GarreNo.Model
{
    public interface IJobScheduler
    {
        bool AddRepeatingJob<T>(TimeSpan interval) where T : IJob;
        bool AddDailyJob<T>(TimeSpan time) where T : IJob;
        bool AddJob<T>(DateTime runWhen) where T : IJob;
        bool RemoveJob(JobKey key);
    }
}
