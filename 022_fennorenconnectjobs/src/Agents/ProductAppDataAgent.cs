/*
 * Keeps one Quartz job per product, in a dedicated group, matched to the registration events
 * raised by an app-data monitor. An add creates a durable downloader job named by the product id,
 * gives it a cron or 24-hour trigger and fires it at once. A change refreshes the stored contact
 * key and replaces the trigger; a remove deletes the job and schedules a cleanup of the product's
 * folder two hours later. Add and change hand off to each other depending on whether the job
 * exists. A nested job listener starts the monitor only after a definitions download job has run.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IotMessages;
using fennoren.common.AppData;
using fennoren.connect.jobs.Interfaces;
using fennoren.sydavia.common;
using Ninject;
using Quartz;
using Quartz.Impl.Matchers;
using Quartz.Listener;
using System.IO;

namespace fennoren.connect.jobs.Agents
{
    public class ProductAppDataAgent : ISchedulerHubAgent
    {
        /// <summary>
        /// Group that holds every per-product job and trigger; both jobs and triggers are named by
        /// the product id.
        /// </summary>
        public const string GroupName = "appdata_{B8316613-FE11-4A93-A4A3-A8D92B5DAB6A}";
        private readonly IAppDataMonitor _appDataMonitor;
        private readonly IContactDataSerializer _contactDataSerializer;
        private TriggerDependentJobOnJobCompletionListener _jobListener;

        public IScheduler Scheduler { get; }

        [Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }

        /// <summary>
        /// Asks the factory for a new logger on every access, and is null when the factory has not
        /// been injected.
        /// </summary>
        private ILogger Log => LoggerFactory?.Invoke(GetType().Name);

        public ProductAppDataAgent(IScheduler scheduler, IAppDataMonitor appDataMonitor, IContactDataSerializer contactDataSerializer)
        {
            Scheduler = scheduler;
            _appDataMonitor = appDataMonitor;
            _contactDataSerializer = contactDataSerializer;
            // Subscribed in the constructor, so events raised once the monitor starts reach this
            // instance.
            _appDataMonitor.RegistrationChanged += Changed;
            _appDataMonitor.RegistrationAdd += Added;
            _appDataMonitor.RegistrationRemove += Removed;

            // The listener registers itself with the scheduler in its own constructor; this field
            // only keeps a reference to it.
            _jobListener = new TriggerDependentJobOnJobCompletionListener(scheduler, Log, appDataMonitor);
        }

        public void TriggerJobs()
        {
            // .Result blocks until Quartz returns the keys. Every job in the group then fires once
            // now, outside its schedule, including any cleanup jobs still waiting to run.
            foreach (JobKey jk in Scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals(GroupName)).Result)
            {
                Scheduler.TriggerJob(jk);
            }
        }

        public void Start()
        {
        }

        private void Removed(object sender, AppDataEvent e)
        {
            Log.Info($"AppData configuration removal request for:{e.ProductId}");
            var jk = GetJobKey(e);
            // A remove for a product that has no job does nothing.
            if (jk != null)
            {
                Scheduler.DeleteJob(jk);

                // The random name keeps repeated removals of the same product from colliding. The
                // job is not durable, so Quartz drops it after its single trigger fires.
                var appDataCleanup = JobBuilder.Create<IoTProductAppDataCleanupJob>()
                                                        .WithIdentity(Guid.NewGuid().ToString(), GroupName)
                                                        .Build();
                // The folder is the IoT app-data root plus the product id, for example root\42 for
                // product 42.
                appDataCleanup.JobDataMap["appdataFolder"] = Path.Combine(LoggingConstants.IotAppDataRootFolder, e.ProductId.ToString());
                var appDataCleanupTrigger = TriggerBuilder.Create()
                                                      .StartAt(DateBuilder.FutureDate(2, IntervalUnit.Hour))
                                                      .Build();
                Scheduler.ScheduleJob(appDataCleanup, appDataCleanupTrigger);
            }
        }

        private void Added(object sender, AppDataScheduleEvent e)
        {
            Log.Info($"AppData configuration add request for: {e.ProductId}, with: {e.CronSchedule}");
            var jk = GetJobKey(e);
            // If the job already exists, the add is handled as a change.
            if (jk == null)
            {
                JobKey newJobkey = new JobKey(e.ProductId.ToString(), GroupName);
                ITrigger newTrigger = BuildTrigger(e, newJobkey);
                // StoreDurably keeps the job stored even when it has no trigger, which Changed
                // relies on when it schedules a trigger against the existing job.
                IJobDetail job = JobBuilder.Create<IoTProductAppDataDownloaderJob>()
                                           .StoreDurably()
                                           .WithIdentity(newJobkey)
                                           .Build();
                job.JobDataMap["productId"] = e.ProductId.ToString();
                // The contact key is null when the serializer returns nothing.
                job.JobDataMap["contactkey"] = _contactDataSerializer.Read()?.ContactKey;

                Scheduler.ScheduleJob(job, newTrigger);
                // Runs the download once immediately instead of waiting for the first scheduled
                // time.
                Scheduler.TriggerJob(newJobkey);
            }
            else
            {
                Changed(sender, e);
            }
        }

        private void Changed(object sender, AppDataScheduleEvent e)
        {
            Log.Info($"AppData configuration change request for: {e.ProductId}, with: {e.CronSchedule}");
            var jk = GetJobKey(e);
            if (jk != null)
            {
                IJobDetail job = Scheduler.GetJobDetail(jk).Result;
                string contactKey = _contactDataSerializer.Read()?.ContactKey;
                // The stored job is rewritten only when the key differs; AddJob with replace set
                // to true overwrites the stored detail.
                if (job.JobDataMap["contactkey"]?.ToString() != contactKey)
                {
                    job.JobDataMap["contactkey"] = contactKey;
                    Scheduler.AddJob(job, true);
                }

                // Triggers share the product-id name within the group, so the existing trigger is
                // looked up by that key.
                ITrigger oldTrigger = Scheduler.GetTrigger(new TriggerKey(e.ProductId.ToString(), GroupName)).Result;
                ITrigger newTrigger = BuildTrigger(e, jk);
                // RescheduleJob swaps the old trigger for the new one; without an old trigger, the
                // new one is attached to the existing job through its ForJob key.
                if (oldTrigger != null)
                    Scheduler.RescheduleJob(oldTrigger.Key, newTrigger);
                else
                    Scheduler.ScheduleJob(newTrigger);
                Scheduler.TriggerJob(jk);
            }
            else
            {
                // The two handlers redirect to each other based on whether the job exists.
                Added(sender, e);
            }
        }

        private ITrigger BuildTrigger(AppDataScheduleEvent e, JobKey jobKey)
        {
            // The default trigger is built first so it stays the result when the cron expression
            // is null or fails to parse.
            ITrigger retval = BuildDefaultTrigger(e, jobKey);
            try
            {
                if (e.CronSchedule != null)
                {
                    retval = TriggerBuilder.Create()
                                           .WithIdentity(e.ProductId.ToString(), GroupName)
                                           .WithCronSchedule(e.CronSchedule, x => { x.WithMisfireHandlingInstructionFireAndProceed(); })
                                           .ForJob(jobKey)
                                           .Build();
                }
                else
                {
                    Log.Info($"Using default trigger for {e.ProductId}");
                }
            }
            catch (Exception ex)
            {
                // Invalid cron text throws from the builder, and catching it here leaves the
                // 24-hour default in place.
                Log.Error($"Error with cron syntax {e.CronSchedule}, using default schedule.\r\n{ex}");
            }

            return retval;
        }

        private static ITrigger BuildDefaultTrigger(AppDataScheduleEvent e, JobKey jobKey)
        {
            // Starts now and repeats every 24 hours with no end, using the same identity as a cron
            // trigger would.
            return TriggerBuilder.Create()
                                 .StartAt(DateTime.Now)
                                 .WithSimpleSchedule(x => x.WithIntervalInHours(24).RepeatForever())
                                 .WithIdentity(e.ProductId.ToString(), GroupName)
                                 .ForJob(jobKey)
                                 .Build();
        }

        private JobKey GetJobKey(AppDataEvent appDataEvent)
        {
            // Matches the product id by name; the group comparison repeats the matcher's filter.
            return Scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals(GroupName))
                .Result
                .FirstOrDefault(jk => jk.Name == appDataEvent.ProductId.ToString() && jk.Group == GroupName);
        }

        private class TriggerDependentJobOnJobCompletionListener : JobListenerSupport
        {
            private readonly IScheduler Scheduler;
            private readonly ILogger Log;
            private readonly IAppDataMonitor AppDataMonitor;
            public override string Name => "ProductAppDataJobListener";

            public TriggerDependentJobOnJobCompletionListener(IScheduler scheduler, ILogger log, IAppDataMonitor appDataMonitor)
            {
                Scheduler = scheduler;
                Log = log;
                AppDataMonitor = appDataMonitor;

                // Listens only to jobs whose group name is the full type name of
                // IoTDefinitionsDownloaderJob.
                Scheduler.ListenerManager.AddJobListener(this, GroupMatcher<JobKey>.GroupEquals(typeof(IoTDefinitionsDownloaderJob).FullName));
            }

            public override Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = new CancellationToken())
            {
                // The type check further narrows the reaction to that job type within the group.
                if (context.JobDetail.JobType == typeof(IoTDefinitionsDownloaderJob))
                {
                    Log?.Info("IoTDefinitionsDownloaderJob job finished, starting AppData Monitoring");
                    // Runs after every completion of that job, whether or not the job threw.
                    AppDataMonitor.Start();
                }

                return base.JobWasExecuted(context, jobException, cancellationToken);
            }
        }
    }
}
