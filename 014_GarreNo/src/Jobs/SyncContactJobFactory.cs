using System;
using GarreNo.Interface;
using GarreNo.Model;
using IotMessages;

namespace GarreNo.Jobs
{
    /// <summary>
    /// Decides when the shared account is pulled into the local copy (SyncTo.Local).
    /// </summary>
    public static class SyncContactJobFactory
    {
        /// <summary>
        /// How often the tray keeps the local copy in step with the shares.
        /// </summary>
        public static readonly TimeSpan SyncInterval = TimeSpan.FromMinutes(10);

        /// <summary>
        /// The tray syncs at once and then on every interval for as long as it runs. A command-line
        /// run lives only long enough for one pull, made when a share holds a valid account and
        /// the local copy holds no valid key (WaitForSync waits for it). False when nothing was
        /// scheduled.
        /// </summary>
        public static bool ScheduleSyncJob(IJobScheduler scheduler, IContactDataSerializer serializer, bool remoteAccountFound, IExecutionMode mode)
        {
            if (!mode.IsCommandLineExecution)
            {
                return scheduler.AddRepeatingJob<SyncContactJob>(SyncInterval);
            }

            if (remoteAccountFound && !new IotConsent.ContactCode(serializer.Read()?.ContactKey).IsValid)
            {
                return scheduler.AddJob<SyncContactJob>(DateTime.Now);
            }

            return false;
        }
    }
}
