/*
 * Reads a Quartz job's merged data map, converts the notification type and next-task strings to
 * enums, optionally deserializes a JSON message, and forwards everything to
 * SchedulerHubAgent.SendNotification.
 */
using System;
using Quartz;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.common.Enums;

namespace fennoren.asdu.jobs
{
    public class NotifyJob : ASDUJob
    {
        public NotifyJob(IASDUSchedulerAgent schedulerAgent) : base(schedulerAgent,null)
        {
        }

        protected override void OnExecute(IJobExecutionContext context)
        {
            var jdm = context.MergedJobDataMap;
            ComponentId = jdm.GetString("componentId");
            Version = jdm.GetString("componentVersion");
            string type = jdm.GetString("type");
            string title = jdm.GetString("title");
            string nexttask = jdm.GetString("nexttask");
            SoftwareNotificationType notificationtype;
            // If the value is missing or unparsable, TryParse returns false and leaves the enum at
            // its default (zero) value, so the notification is still sent.
            Enum.TryParse<SoftwareNotificationType>(type,out notificationtype);
            SoftwareTaskTypes targettask;
            Enum.TryParse<SoftwareTaskTypes>(nexttask,out targettask);
            string notification = jdm.GetString("notification");
            MessageHubAgent.MessageParams message = null;
            // The message is optional; without the key, null is passed on.
            if (jdm.ContainsKey("message"))
            {
                message = Newtonsoft.Json.JsonConvert.DeserializeObject<MessageHubAgent.MessageParams>(jdm.GetString("message"));
            }

            SchedulerHubAgent.SendNotification(ComponentId, Version, notificationtype, notification, title, targettask,message);
        }
    }
}
