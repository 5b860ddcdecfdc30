/*
 * Handles iot_2.iotApplicationConfig_1 messages by scheduling an IoTProductAppDataConfigJob that
 * runs at once. The job receives the whole message text and the app data root folder through its
 * JobDataMap.
 */
namespace fennoren.connect.jobs.MessageHandlers
{
    using IotMessages;
    using fennoren.sydavia.common;
    using Quartz;
    using Newtonsoft.Json.Linq;
    using System;

    public class IotApplicationConfigMessageHandler : MessageHandlerBase, IMessageHandler
    {
        private readonly IScheduler _scheduler;
        private readonly ILogger _log;

        public IotApplicationConfigMessageHandler(IScheduler scheduler, Func<string, ILogger> loggerFactory)
        {
            _scheduler = scheduler;
            _log = loggerFactory?.Invoke(GetType().Name);
        }

        public override bool CanHandleMessage(JObject jObject)
        {
            try
            {
                // A missing messageType makes the indexer return null, and the exception that
                // follows is caught as false.
                return base.CanHandleMessage(jObject) && jObject[MessageTypeKey].ToString().StartsWith("iot_2.iotApplicationConfig_1");
            }
            catch
            {
                return false;
            }
        }

        public void HandleMessage(JObject message)
        {
            // No identity is set, so Quartz generates a key for each job and repeated messages do
            // not clash.
            var job = JobBuilder.Create<IoTProductAppDataConfigJob>().Build();
            job.JobDataMap[JobParamKey.ProductAppConfigMessage] = message.ToString();
            job.JobDataMap["appdataFolder"] = LoggingConstants.IotAppDataRootFolder;
            var trigger = TriggerBuilder.Create().StartNow().Build();
            _log.Info($@"Scheduling config file update");
            _scheduler.ScheduleJob(job, trigger);
        }
    }
}
