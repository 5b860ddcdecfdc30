using System;

namespace fennoren.common.AppData
{
    /// <summary>
    /// Notice about one product's app-data folder, carrying the cron schedule read from its schedule file.
    /// </summary>
    public class AppDataScheduleEvent : AppDataEvent
    {
        public string CronSchedule { get; }

        public AppDataScheduleEvent(string cronSchedule, Guid productId) : base(productId)
        {
            CronSchedule = cronSchedule;
        }
    }
}
