/*
 * Runs the device log and alert upload side of the service on a Quartz scheduler. Start registers
 * three recurring jobs. It builds a DeviceLogger for each device the scanner finds and for each
 * device announced later, and wires their alert and log-ready events to handlers that turn each
 * event into a one-off upload job. A remote schedule file is read again on Start and on every
 * staged-log request; it can replace the log collection schedule or turn uploading off through the
 * shared _allowedToUpload flag. A nested job listener chains the workstation status, definitions
 * download and log request jobs, so that each completion fires the next, and TriggerJobs starts
 * that chain.
 */
namespace fennoren.connect.jobs.Agents
{
    using IotDevice;
    using IotMessages;
    using Ninject;
    using fennoren.sydavia.common;
    using fennoren.sydavia.common.EventArgs;
    using fennoren.sydavia.common.Interfaces;
    using fennoren.sydavia.common.Utilities;
    using fennoren.connect.jobs.Interfaces;
    using Quartz;
    using Quartz.Listener;
    using Quartz.Util;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using fennoren.cloud.common;

    /// <summary>
    /// Dispose releases the device loggers and the scanner but never touches the scheduler.
    /// </summary>
    public class JalrotraConnectAgent : IJalrotraConnectSchedulerAgent, IDisposable
    {
        private ContactInfoWatcherForIcatJob _contactInfoWatcherForIcatJob;
        private readonly ICloudServiceProvider _serviceProvider;
        private readonly IJalrotraConnectConfigurationService _config;
        /// <summary>
        /// Name of the remote file that CheckForUploadScheduleChange reads; its JSON text is
        /// deserialized into a JalrotraConnectJobConfiguration.
        /// </summary>
        private const string RemoteScheduleConfig = @"UploadConfig.json";
        private readonly Guid _environmentDataJobId = new Guid("633EB33A-D685-4AF6-9D41-5781C744A38A");
        /// <summary>
        /// Static, like the configuration download id, because the nested listener has no agent
        /// instance and builds its job keys from these ids.
        /// </summary>
        private static readonly Guid _logCollectionJobId = new Guid("E250CA91-EB9C-4699-AC3B-355B3D67E71C");
        private static readonly Guid _configurationDownloadJobId = new Guid("C2A56FA3-7E2A-4894-998B-BB3A348B75D8");
        private IotLoggingScanner _loggingScanner;
        /// <summary>
        /// Starts true and is changed only by CheckForUploadScheduleChange; both upload handlers
        /// and RequestStagedLogs check it before doing anything.
        /// </summary>
        private bool _allowedToUpload = true;
        /// <summary>
        /// Kept so the agent holds a reference to the listener, which registers itself with the
        /// scheduler in its own constructor.
        /// </summary>
        private TriggerDependentJobOnJobCompletionListener _jobListener;
        private readonly IKernel _kernel;
        private readonly IContactDataSerializer _contactDataSerializer;
        /// <summary>
        /// The comparer decides what counts as a duplicate, so Add returns false for a logger it
        /// matches to one already in the set.
        /// </summary>
        private HashSet<DeviceLogger> _deviceAgents = new HashSet<DeviceLogger>(new DeviceLoggerComparer());

        [Inject]
        public Func<string, ILogger> LoggerFactory { get; set; }

        /// <summary>
        /// Calls the factory on every access and gives null until the factory is injected, which is
        /// why every log call uses ?.
        /// </summary>
        protected ILogger Log => LoggerFactory?.Invoke(GetType().Name);

        public JalrotraConnectAgent(IScheduler scheduler, ICloudServiceProvider serviceProvider, IJalrotraConnectConfigurationService configService, IKernel kernel, IContactDataSerializer contactDataSerializer)
        {
            _serviceProvider = serviceProvider;
            _config = configService;
            Scheduler = scheduler;
            _kernel = kernel;
            _contactDataSerializer = contactDataSerializer;
        }

        public IScheduler Scheduler { get; set; }

        /// <summary>
        /// Handler for a logger's LogsReadyForUpload event; the remote upload gate is checked
        /// before any job is queued.
        /// </summary>
        private void UploadLogFile(object sender, UploadFilesEventArgs e)
        {
            Log?.Info($"Upload log file requested for {e.ProductId} - {e.SerialNum}");
            if (!_allowedToUpload)
            {
                Log?.Info($"Attempted to upload log file but prevented by remote configuration");
                return;
            }
            ScheduleJsonFileUpload(GetFileParameters(e));
        }

        /// <summary>
        /// Handler for AlertGenerated: it queues the alert upload, then asks the same device's
        /// logger for staged logs, which reads the remote schedule again and may still refuse.
        /// </summary>
        private void UploadAlert(object sender, AlertEventArgs e)
        {
            Log?.Info($"Upload alert requested for {e.ProductId}");
            if (!_allowedToUpload)
            {
                Log?.Info($"Attempted to upload alert but prevented by remote configuration");
                return;
            }

            ScheduleAlertUpload(GetAlertParameters(e));
            this.RequestStagedLogs(e.ProductId);
        }

        private UploadParameters GetAlertParameters(AlertEventArgs args)
        {
            // Only DeviceAlertMessage alerts are uploaded; for any other type the null result
            // makes ScheduleAlertUpload return without queuing a job.
            if (!(args.Alert is DeviceAlertMessage deviceAlert))
            {
                return null;
            }

            var serializedAlert = JsonConvert.SerializeObject(deviceAlert, Formatting.None, IotJsonSerialization.Settings);

            // Example: an alert from day 45 of its year goes under
            // <productId>/Alerts/year=<year>/day=45, with the file named after its AlertId.
            var alertRoot = $"{args.ProductId}/Alerts/year={deviceAlert.DateTime.Year}/day={deviceAlert.DateTime.DayOfYear}";
            // Format "N" writes the id as 32 hex digits without hyphens.
            var alertFileName = deviceAlert.AlertId.ToString("N") + ".json";
            // The contact key is null when the serializer returns no data, and it is passed on as
            // it is.
            var contactKey = _contactDataSerializer.Read()?.ContactKey;
            // When the event carries the original alert text, that text is used in place of the
            // re-serialized copy.
            return new UploadParameters
            {
                Content = args.OriginalAlertString ?? serializedAlert, 
                Remote = alertRoot, 
                Key = alertFileName, 
                ContactKey = contactKey 
            };
        }

        private static UploadParameters GetFileParameters(UploadFilesEventArgs args)
        {
            // Example: a log dated day 120 for serial AB1 goes under
            // <productId>/Status/sernum=AB1/year=<year>/day=120.
            var remotePath = $"{args.ProductId}/Status/sernum={args.SerialNum}/year={args.LogFileDate.Year}/day={args.LogFileDate.DayOfYear}";
            // Content holds the local file path, not the file's text; the upload job receives it
            // under the localFile key.
            var localPath = args.Uri;
            // Drops the folder and extension and adds .json, so a path ending in status.log
            // becomes status.json.
            var fileName = Path.GetFileName(Path.GetFileNameWithoutExtension(args.Uri)) + ".json";
            var contactKey = args.ContactKey;
            return new UploadParameters
            {
                Content = localPath,
                Remote = remotePath,
                Key = fileName,
                ContactKey = contactKey
            };
        }

        private void ScheduleAlertUpload(UploadParameters alertParams)
        {
            if (alertParams == null)
            {
                return;
            }

            // The alert text goes under the key alert, while file uploads use localFile; each job
            // type reads its own key.
            var uploadFileParameters = new Dictionary<string, object>
            {
                ["alert"] = alertParams.Content,
                ["remotePath"] = alertParams.Remote,
                ["key"] = alertParams.Key,
                ["contenttype"] = "application/json",
                ["contactkey"] = alertParams.ContactKey
            };

            // Passed to the AddJob helper with a five-second span; file uploads below pass ten
            // seconds.
            Scheduler.AddJob<UploadAlertJob>(uploadFileParameters, TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Has no null check; GetFileParameters always returns an object.
        /// </summary>
        private void ScheduleJsonFileUpload(UploadParameters fileParams)
        {
            var uploadFileParameters = new Dictionary<string, object>
            {
                ["localFile"] = fileParams.Content,
                ["remotePath"] = fileParams.Remote,
                ["key"] = fileParams.Key,
                ["contenttype"] = "application/json",
                ["contactkey"] = fileParams.ContactKey
            };

            Scheduler.AddJob<UploadJsonFileJob>(uploadFileParameters, TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Registers jobs, device agents and the listener before Scheduler.Start, and fires the job
        /// chain only after the scheduler has started.
        /// </summary>
        public void Start()
        {
            _contactInfoWatcherForIcatJob = new ContactInfoWatcherForIcatJob(Log);
            // The log collection job is removed and added again, so the JobSchedule configured now
            // takes the place of any earlier registration.
            Scheduler.RemoveJob<RequestLogsJob>(_logCollectionJobId);

            Scheduler.AddJob<RequestLogsJob>(_logCollectionJobId.ToString(), _config.JobSchedule);

            // These two jobs are added only when missing, so an existing job and its schedule are
            // left as they are.
            if (!Scheduler.JobExists(_environmentDataJobId))
            {
                Scheduler.AddJob<WorkstationStatusCreateJob>(_environmentDataJobId.ToString(), JobConfiguration.DailyFromHour(8));
            }

            if (!Scheduler.JobExists(_configurationDownloadJobId))
            {
                Scheduler.AddJob<IoTDefinitionsDownloaderJob>(_configurationDownloadJobId.ToString(), JobConfiguration.DailyFromHour(10));
            }

            Log?.Info("JalrotraConnect scheduler started");

            _loggingScanner = new IotLoggingScanner();
            Log?.Info("Configuring JalrotraConnect device agents");

            // Each device the scanner finds gets a logger; one the comparer treats as a duplicate
            // is dropped and not logged.
            foreach (var productId in _loggingScanner.FindDevices())
            {
                var deviceAgent = CreateLogger(productId);
                if (_deviceAgents.Add(deviceAgent))
                {
                    Log?.Info($"Created Agent {deviceAgent.Device.ProductId}");
                }
            }
            Log?.Info("JalrotraConnect device agents configured");

            // Subscribed after the initial scan, so devices that appear later go through
            // NewDeviceCreated.
            _loggingScanner.NewDeviceCreated += NewDeviceCreated;

            // Read before the listener is made and the scheduler starts, so a remote schedule can
            // replace or remove the collection job registered above.
            CheckForUploadScheduleChange();

            // Its constructor registers it with the scheduler's listener manager.
            _jobListener = new TriggerDependentJobOnJobCompletionListener(Scheduler, Log);

            Scheduler.Start();

            // Starts the chain at the workstation status job as soon as the scheduler is running.
            TriggerJobs();
        }

        /// <summary>
        /// Builds a DynamicDevice named after its product id, sends its warning status to the
        /// status log, and subscribes the new logger's alert and log-ready events to this agent's
        /// upload handlers.
        /// </summary>
        private DeviceLogger CreateLogger(Guid productId)
        {
            var dev = new DynamicDevice(productId, productId.ToString());
            dev.DorbefenWarningStatusGenerated += DevOnDorbefenWarningStatusGenerated;
            var deviceAgent = new DeviceLogger(dev, _contactDataSerializer);
            deviceAgent.AlertGenerated += UploadAlert;
            deviceAgent.LogsReadyForUpload += UploadLogFile;
            return deviceAgent;
        }
        
        private void DevOnDorbefenWarningStatusGenerated(object sender, DorbefenWarningStatus e)
        {
            // Resolves the status logger from the kernel on each event rather than keeping one.
            _kernel.Get<ILogDorbefenStatus>().LogWarning(e.Activity, e.ExtraData);
        }

        private void DevOnDorbefenStatusGenerated(object s, DorbefenWarningStatus e)
        {
            _kernel.Get<ILogDorbefenStatus>().LogError(e.Activity, e.ExtraData);
        }

        /// <summary>
        /// Uses the same duplicate rule as the initial scan in Start.
        /// </summary>
        private void NewDeviceCreated(object sender, NewDeviceEventArgs e)
        {
            var deviceAgent = CreateLogger(e.ProductId);
            if (_deviceAgents.Add(deviceAgent))
            {
                Log?.Info($"Created New Agent {deviceAgent.Device.ProductId}");
            }
        }
        
        /// <summary>
        /// Reads the remote schedule first, so a remote disable blocks this request at once. It
        /// then needs a known device agent and a non-empty contact key before asking that agent to
        /// gather logs.
        /// </summary>
        public void RequestStagedLogs(Guid productId)
        {
            CheckForUploadScheduleChange();

            if (!_allowedToUpload)
            {
                return;
            }

            // Searches the agent set one by one for the product id.
            var deviceAgent = _deviceAgents.FirstOrDefault(i => i.Device.ProductId == productId);
            if (deviceAgent != null)
            {
                Log?.Info($"Requesting staged logs for productId[{productId}] device agent");
                if (string.IsNullOrEmpty(_contactDataSerializer.Read()?.ContactKey))
                {
                    Log?.Info("Request to stage all current logs denied, reason:  No contact key.");
                    return;
                }

                deviceAgent.GatherLogs();
                
            }
            else
            {
                Log?.Error($"Device agent not found for productId[{productId}]");
            }
        }

        /// <summary>
        /// Needs a non-empty contact key; each agent stages its current files first and then
        /// gathers logs.
        /// </summary>
        public void StageAllCurrentLogs()
        {
            if (string.IsNullOrEmpty(_contactDataSerializer.Read()?.ContactKey))
            {
                Log?.Info("Request to stage all current logs denied, reason:  No contact key.");
                return;
            }

            foreach (var deviceLogger in _deviceAgents)
            {
                deviceLogger.StageCurrentFiles();
                deviceLogger.GatherLogs();
            }
        }

        /// <summary>
        /// Blank remote content leaves both the schedule and the upload flag unchanged, and so does
        /// a schedule that Equals the current one.
        /// </summary>
        private void CheckForUploadScheduleChange()
        {
            var reader = _serviceProvider.CreateNewFileReader(RemoteScheduleConfig, _config.RemoteConfigurationSettings);
            var remoteSchedule = reader.GetStringValue();

            if (remoteSchedule.IsNullOrWhiteSpace())
            {
                return;
            }

            var remoteJobSchedule = JsonConvert.DeserializeObject<JalrotraConnectJobConfiguration>(remoteSchedule);
            if (remoteJobSchedule.Equals(_config.JobSchedule))
            {
                return;
            }

            Log?.Info("Upload schedule changed by remote configuration");
            // A StartTime of TimeSpan.MinValue in the remote schedule turns uploads off; any other
            // value turns them on again.
            _allowedToUpload = remoteJobSchedule.StartTime != TimeSpan.MinValue;
            _config.JobSchedule = remoteJobSchedule;
            // The collection job is always removed and is added back only when uploads are
            // allowed, so a disabled schedule leaves no collection job.
            Scheduler.RemoveJob<RequestLogsJob>(_logCollectionJobId);
            if (_allowedToUpload)
                Scheduler.AddJob<RequestLogsJob>(_logCollectionJobId.ToString(), _config.JobSchedule);
        }

        /// <summary>
        /// Disposes each logger with Dispose(true), then swaps in an empty set so later lookups
        /// find no agents. The scanner is disposed and cleared, and the ?. covers the case where
        /// Start never created one.
        /// </summary>
        public void Dispose()
        {
            foreach (var deviceLogger in _deviceAgents)
            {
                deviceLogger.Dispose(true);
            }

            _deviceAgents = new HashSet<DeviceLogger>(new DeviceLoggerComparer());
            _loggingScanner?.Dispose();
            _loggingScanner = null;
        }

        public void TriggerJobs()
        {
            // The key's group is the job type's full name, the same grouping that the listener
            // matches on.
            Scheduler.TriggerJob(new JobKey(_environmentDataJobId.ToString(), typeof(WorkstationStatusCreateJob).FullName));
        }

        /// <summary>
        /// Chains jobs by completion: the status job triggers the definitions download, and that
        /// job triggers the log request job.
        /// </summary>
        private class TriggerDependentJobOnJobCompletionListener: JobListenerSupport
        {
            private readonly IScheduler Scheduler;
            private readonly ILogger Log;

            public override string Name => "JalroTraConnectAgentJobListener";

            public TriggerDependentJobOnJobCompletionListener(IScheduler scheduler, ILogger log)
            {
                Scheduler = scheduler;
                Log = log;
                // The matchers are separate arguments, one OR matcher for the status and
                // definitions groups and one for the log request group, so all three groups reach
                // JobWasExecuted.
                Scheduler.ListenerManager.AddJobListener(this, 
                    (Quartz.Impl.Matchers.OrMatcher<JobKey>.Or(Quartz.Impl.Matchers.GroupMatcher<JobKey>.GroupEquals(typeof(WorkstationStatusCreateJob).FullName), Quartz.Impl.Matchers.GroupMatcher<JobKey>.GroupEquals(typeof(IoTDefinitionsDownloaderJob).FullName))),
                    Quartz.Impl.Matchers.GroupMatcher<JobKey>.GroupEquals(typeof(RequestLogsJob).FullName));
            }

            /// <summary>
            /// jobException is not inspected, so the next job in the chain is triggered whatever
            /// the outcome of the finished one.
            /// </summary>
            public override Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = new CancellationToken())
            {
                // Matches on the exact job type; RequestLogsJob ends the chain and is only logged.
                var type = context.JobDetail.JobType;
                if (type == typeof(WorkstationStatusCreateJob))
                {
                    //run job
                    Log?.Info("WorkstationStatusCreateJob job finished, triggering job IoTDefinitionsDownloaderJob");
                    Scheduler.TriggerJob(new JobKey(_configurationDownloadJobId.ToString(), typeof(IoTDefinitionsDownloaderJob).FullName));
                } else if (type == typeof(IoTDefinitionsDownloaderJob))
                {
                    //run job
                    Log?.Info("IoTDefinitionsDownloaderJob job finished, triggering job RequestLogsJob");
                    Scheduler.TriggerJob(new JobKey(_logCollectionJobId.ToString(), typeof(RequestLogsJob).FullName));
                }
                else if (type == typeof(RequestLogsJob))
                {
                    Log?.Info("RequestLogsJob job finished");
                }

                return base.JobWasExecuted(context, jobException, cancellationToken);
            }
        }

    }
}
