/*
 * Links the software-manager jobs to the message hub and to the job scheduler. Incoming hub
 * requests become immediately scheduled jobs. The notification, state, list, progress, error and
 * run-installer senders turn job results into hub messages, replying to the original request when
 * a MessageParams context is passed and broadcasting otherwise. Start starts the scheduler,
 * registers the cleanup, update-check and IoT app data jobs, and then watches the update-check
 * configuration so the update-check job follows changes to AutoExecute and StartTime. Every
 * connect and reconnect queues an immediate update check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.contract.v1;
using fennoren.scheduler.common;
using MessageHubAgent;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using Newtonsoft.Json;
using Quartz;

namespace fennoren.asdu.jobs
{
    public class SoftwareManagerSchedulerHubAgent : MessageAgentBase, IASDUSchedulerAgent, ISchedulerHubAgent
    {
        #region Declarations

        /// <summary>
        /// Assigned in Initialize and read by Start and the update-check configuration methods.
        /// </summary>
        private ISchedulerConfigurationService _configService;

        #endregion

        #region MessageAgentBase Overrides

        /// <summary>
        /// The map starts empty and no entries are added in this class.
        /// </summary>
        protected override Dictionary<string, Func<MessageParams, HubMessageBase>> Messages { get; } = new Dictionary<string, Func<MessageParams, HubMessageBase>>();

        public override string Name { get; }

        public SoftwareManagerSchedulerHubAgent(IMessageClientFactory clientFactory, IJobScheduler scheduler, ISchedulerConfigurationService configService) : base(clientFactory, new AgentConfiguration("SoftwareManagerSchedulerHubAgent"), new Logger(typeof(SoftwareManagerSchedulerHubAgent)))
        {
            Name = "SoftwareManagerSchedulerHubAgent";
            Initialize(scheduler, configService);
        }

        /// <summary>
        /// Unlike the other constructor, this one uses a caller-chosen name and loads the agent
        /// configuration from the ASDU config file.
        /// </summary>
        public SoftwareManagerSchedulerHubAgent(IMessageClientFactory clientFactory, string name, IJobScheduler scheduler, ISchedulerConfigurationService configService) : base(clientFactory, new AgentConfiguration(name, ASDUConstants.ASDUConfigFile), new Logger(typeof(SoftwareManagerSchedulerHubAgent)))
        {
            Name = name;
            Initialize(scheduler, configService);
        }

        /// <summary>
        /// Scheduler is assigned before ConnectAsync because OnConnected schedules a job through
        /// it. The constructors only connect; Start must be called separately to run the scheduler.
        /// </summary>
        private void Initialize(IJobScheduler scheduler, ISchedulerConfigurationService configService)
        {
            _configService = configService;
            Scheduler = scheduler;
            ConnectAsync();
        }
        #endregion

        #region Routines

        public event EventHandler<EventArgs> Disconnected;
        public event EventHandler<EventArgs> Connected;
        public event EventHandler<EventArgs> ReConnected;

        /// <summary>
        /// Builds the same three job-data keys that the jobs read back. A null nextState becomes an
        /// empty string. The request is serialised under "message" so the job can reply to it.
        /// Install and InstallAll both run InstallJob, and an action type not listed in the switch
        /// schedules nothing.
        /// </summary>
        private void ScheduleImmediateTask(SoftwareTaskTypes actionType, Guid componentId, string componentVersion, SoftwareStates? nextState = null, MessageParams msg = null)
        {
            var jobClassParams = new Dictionary<string, object>
            {
                {"componentId", componentId.ToString()},
                {"componentVersion", componentVersion},
                {"nextSoftwareState", nextState?.ToString() ?? string.Empty }
            };
            if (msg != null) jobClassParams["message"] = JsonConvert.SerializeObject(msg);

            switch (actionType)
            {
                case SoftwareTaskTypes.UpdateCheck:
                    Scheduler.AddJob<UpdateCheckJob>(jobClassParams);
                    break;

                case SoftwareTaskTypes.Download:
                    Scheduler.AddJob<DownloadJob>(jobClassParams);
                    break;

                case SoftwareTaskTypes.Install:
                case SoftwareTaskTypes.InstallAll:
                    Scheduler.AddJob<InstallJob>(jobClassParams);
                    break;

                case SoftwareTaskTypes.InstallCheck:
                    Scheduler.AddJob<InstallCheckJob>(jobClassParams);
                    break;
            }
        }

        protected override void ReceivedMessage(MessageParams msg)
        {
            // Unknown message names schedule nothing but still raise MessageReceived below.
            switch (msg.MsgBase.Message)
            {
                case "beginsoftwareaction":
                    var begin = msg.GetMessage<BeginSoftwareActionMsgV1>();
                    ScheduleImmediateTask(begin.ActionType, begin.ComponentId, begin.ComponentVersion, begin.NextSoftwareState, msg);
                    break;

                case "getfullcomponentlist":
                    // The install check's component list returns to the requester through
                    // SendComponentList, using this msg as its context.
                    ScheduleImmediateTask(SoftwareTaskTypes.InstallCheck, Guid.Empty, string.Empty, null, msg);
                    break;
            }
            MessageReceived?.Invoke(this, GetJobMessageArgs(msg));
        }
        #endregion

        #region Message Sending

        public void SendNotification(string componentId, string componentVersion, SoftwareNotificationType type, string notification, string title, SoftwareTaskTypes nextTask, object context)
        {
            // An empty id is replaced by a fresh random GUID. A non-GUID string makes the Guid
            // constructor throw FormatException.
            var cid = string.IsNullOrEmpty(componentId) ? Guid.NewGuid() : new Guid(componentId);
            var msg = new NotificationMsgV1
            {
                ComponentId = cid, ComponentVersion = componentVersion, NotificationType = type, NotificationMessage = notification, Title = title, NextTask = nextTask
            };
            // Replies reuse the request's header via CreateResponseHeader and its context; any
            // other context object, including null, sends an unsolicited message.
            if (context is MessageParams header) SendMessage(header.Header.CreateResponseHeader(), msg, header.Context);
            else SendMessage(msg);
        }

        /// <summary>
        /// componentId must be a GUID string, because the Guid constructor throws on null or
        /// malformed input.
        /// </summary>
        public void SoftwareStateChanged(string componentId, string componentVersion, SoftwareStates state, object context)
        {
            var msg = new SoftwareStateChangedMsgV1
            {
                ComponentId = new Guid(componentId), ComponentVersion = componentVersion, State = state
            };
            if (context is MessageParams header) SendMessage(header.Header.CreateResponseHeader(), msg, header.Context);
            else SendMessage(msg);
        }

        public void SendComponentList(IEnumerable<ISoftwareComponent> installList, object context)
        {
            // Cast throws InvalidCastException if any element is not the contract
            // SoftwareComponent type.
            var msg = new GetFullComponentsListResponseMsgV1 { Components = installList.Cast<fennoren.asdu.contract.SoftwareComponent>().ToList() };
            if (context is MessageParams header) SendMessage(header.Header.CreateResponseHeader(), msg, header.Context);
            else SendMessage(msg);
        }

        /// <summary>
        /// jobId becomes the ActionId. Note the argument order, version before componentId, which
        /// is the reverse of Error's.
        /// </summary>
        public void Progress(string jobId, string version, string componentId, int ePercentComplete, object context)
        {
            var msg = new SoftwareProgressMsgV1
            {
                ActionId = new Guid(jobId), ComponentVersion = version, ComponentId = new Guid(componentId), Percent = ePercentComplete
            };
            if (context is MessageParams header) SendMessage(header.Header.CreateResponseHeader(), msg, header.Context);
            else SendMessage(msg);
        }

        public void Error(string jobId, string componentId, string version, string eErrorMessage, object context)
        {
            var msg = new SoftwareActionErrorMessageV1
            {
                ActionId = new Guid(jobId), ComponentId = new Guid(componentId), ComponentVersion = version, ErrorMessage = eErrorMessage
            };
            if (context is MessageParams header) SendMessage(header.Header.CreateResponseHeader(), msg, header.Context);
            else SendMessage(msg);
        }

        public void SendRunInstaller(Guid componentId, string componentVersion, string filePath, string arguments, object context)
        {
            var msg = new RunInstallationCommandMsgV1 { File = filePath, Arguments = arguments, ComponentId = componentId, ComponentVersion = componentVersion };
            if (context is MessageParams header) SendMessage(header.Header.CreateResponseHeader(), msg, header.Context);
            else SendMessage(msg);
        }

        #endregion

        #region Scheduler Controls

        public IJobScheduler Scheduler { get; set; }

        /// <summary>
        /// Fixed ids let the same scheduled job be found, removed and re-added instead of
        /// duplicated.
        /// </summary>
        private readonly Guid _updateCheckGuid = new Guid("9B0FF55B-FC84-46DB-975C-02710CE7FCE2");
        private readonly Guid _cleanupGuid = new Guid("3A1F6640-8FA6-421A-B473-E3364804B447");
        private readonly Guid _iotAppDataRegisterGuid = new Guid("7E34C1CB-7009-4F9E-88A4-7D9D332799DE");

        private void AddBackgroundCleanup()
        {
            var jobId = _cleanupGuid.ToString();
            var jobClassParms = _configService.CleanupConfiguration;
            Scheduler.AddJob<CleanupJob>(jobId, jobClassParms);
        }

        /// <summary>
        /// There are four cases. If the job exists and AutoExecute is on, it is removed and
        /// re-added so the current configuration, such as a new StartTime, takes effect. If it
        /// exists and AutoExecute is off, it is removed. If it is missing and AutoExecute is on, it
        /// is added. Otherwise nothing happens.
        /// </summary>
        private void ConfigureAutoUpdateJob()
        {
            if (Scheduler.JobExists(_updateCheckGuid))
            {
                if (_configService.UpdateCheckConfiguration.AutoExecute)
                {
                    Scheduler.RemoveJob(_updateCheckGuid);
                    Scheduler.AddJob<UpdateCheckJob>(_updateCheckGuid.ToString(), _configService.UpdateCheckConfiguration);
                }
                else
                {
                    Scheduler.RemoveJob(_updateCheckGuid);
                }
            }
            else
            {
                if (_configService.UpdateCheckConfiguration.AutoExecute)
                {
                    Scheduler.AddJob<UpdateCheckJob>(_updateCheckGuid.ToString(), _configService.UpdateCheckConfiguration);
                }
            }
        }

        private void UpdateCheckConfigurationOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only AutoExecute and StartTime changes reschedule; other properties are ignored.
            if (!args.PropertyName.Equals("AutoExecute") && !args.PropertyName.Equals("StartTime")) return;
            ConfigureAutoUpdateJob();
        }

        protected override void OnConnected()
        {
            base.OnConnected();
            Connected?.Invoke(this, null);
            // An empty id and version with no message, so the update check's results are broadcast
            // rather than sent as replies.
            ScheduleImmediateTask(SoftwareTaskTypes.UpdateCheck, Guid.Empty, string.Empty);
        }

        protected override void OnReconnected()
        {
            base.OnReconnected();
            ReConnected?.Invoke(this, null);
            ScheduleImmediateTask(SoftwareTaskTypes.UpdateCheck ,Guid.Empty, string.Empty);
        }

        protected override void OnShutdown()
        {
            base.OnShutdown();
            // Stops the scheduler after the base shutdown, so no further jobs run.
            Scheduler.Stop();
        }

        protected override void OnDisconnected()
        {
            base.OnDisconnected();
            Disconnected?.Invoke(this, null);
        }

        public void Start()
        {
            Scheduler.Start();
            AddBackgroundCleanup();
            ConfigureAutoUpdateJob();
            ConfigureIoTAppData();
            ConfigureTestingJob();
            // Attached after the initial configuration, so only later changes reach
            // ConfigureAutoUpdateJob.
            _configService.UpdateCheckConfiguration.PropertyChanged += UpdateCheckConfigurationOnPropertyChanged;
        }

        public void TriggerJobs()
        {
            // Fires every registered job at once, regardless of its own schedule.
            foreach (var job in Scheduler.GetJobKeys())
            {
                Scheduler.TriggerJob(job);
            }
        }

        private void ConfigureIoTAppData()
        {
            // Removing first means repeated calls to Start leave a single registration, with a
            // 30-second TimeSpan.
            Scheduler.RemoveJob(_iotAppDataRegisterGuid);
            Scheduler.AddJob<IoTAppDataRegisterJob>(null, TimeSpan.FromSeconds(30), _iotAppDataRegisterGuid);
        }

        private void ConfigureTestingJob()
        {
            // Only removes any CreateTestEventJob; nothing is added.
            RemoveTestingJobs();
        }

        private void RemoveTestingJobs()
        {
            Scheduler.RemoveJob<CreateTestEventJob>(CreateTestEventJob.JobID);
        }

        public event EventHandler<ReceivedMsgEventArgs> MessageReceived;

        /// <summary>
        /// Only cancelsoftwareaction carries a job id, its ActionId; every other message yields a
        /// null id.
        /// </summary>
        private ReceivedMsgEventArgs GetJobMessageArgs(MessageParams msg)
        {
            Guid? jobId = null;

            switch (msg.MsgBase.Message)
            {
                case "cancelsoftwareaction":
                {
                    var message = msg.GetMessage<CancelSoftwareActionMsgV1>();
                    jobId = message.ActionId;
                    break;
                }
            }
            return new ReceivedMsgEventArgs(msg.MsgBase.Message, jobId?.ToString());
        }

        #endregion
    }
}
