/*
 * Quartz job that applies a product app data configuration message taken from its job data. A
 * schedule of "now" triggers the product's download job at once through the injected scheduler.
 * Any other schedule is saved verbatim as schedule.json in the product's subfolder of the app data
 * folder; that is the file whose presence stops IoTProductAppDataCleanupJob from deleting a
 * folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Ninject;
using Quartz;
using fennoren.sydavia.common;
using Newtonsoft.Json.Linq;

namespace fennoren.connect.jobs
{
    public class IoTProductAppDataConfigJob : IJob
    {
        [Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }

        [Inject]
        public IScheduler Scheduler { get; set; }

        public async Task Execute(IJobExecutionContext context)
        {
            await Task.Run(() =>
            {
                var log = LoggerFactory.Invoke(GetType().Name);

                try
                {
                    var message = (string)context.JobDetail.JobDataMap[JobParamKey.ProductAppConfigMessage];
                    var appdataFolder = (string)context.JobDetail.JobDataMap["appdataFolder"];

                    log.Info($"config update started");

                    var configObj = JObject.Parse(message);

                    // Passing the ID through Guid normalises it to lowercase hyphenated form; a
                    // malformed ID throws, and the catch logs it.
                    var productId = new Guid(configObj["productId"].ToString()).ToString();

                    if (configObj["schedule"].ToString() == "now")
                    {
                        log.Info($"Triggering app data download for {productId}");

                        // The key is the product ID inside a fixed group name, so it must match
                        // how the download job was registered.
                        var jobKey = new JobKey(productId, "appdata_{B8316613-FE11-4A93-A4A3-A8D92B5DAB6A}");

                        Scheduler.TriggerJob(jobKey);
                    }
                    else
                    {
                        var outFolder = new DirectoryInfo(Path.Combine(appdataFolder, productId));

                        outFolder.Create();

                        log.Info($"Updating schedule for {productId}");

                        log.Debug(message);

                        File.WriteAllText(Path.Combine(outFolder.FullName, "schedule.json"), message);
                    }
                }
                catch (Exception error)
                {
                    log.Error($"Config update error:\r\n{error}");
                }
            });
        }
    }
}
