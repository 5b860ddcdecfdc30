/*
 * Quartz job that removes the product app data folder named in its job data unless that folder
 * still holds a schedule.json. Each outcome and any error are only logged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using IotMessages;
using fennoren.sydavia.common;
using Ninject;
using Quartz;

namespace fennoren.connect.jobs
{
    public class IoTProductAppDataCleanupJob : IJob
    {
        [Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }

        public async Task Execute(IJobExecutionContext context)
        {
            await Task.Run(() =>
            {
                var log = LoggerFactory.Invoke(GetType().Name);
                string appdataFolder = (string)context.JobDetail.JobDataMap["appdataFolder"];

                try
                {
                    log.Info($"Cleanup started: {appdataFolder}");

                    // The folder is deleted recursively, and only when schedule.json is absent. A
                    // missing folder makes Directory.Delete throw, which is logged as a clean
                    // error.
                    if (!File.Exists(Path.Combine(appdataFolder, "schedule.json")))
                    {
                        Directory.Delete(appdataFolder, true);

                        log.Info($"Cleanup complete: {appdataFolder}");
                    }
                    else
                    {
                        log.Info($"Cleanup aborted: {appdataFolder}");
                    }
                }
                catch(Exception error)
                {
                    log.Error($"Clean error: {appdataFolder}\r\n{error}");
                }
            });
        }
    }
}
