/*
 * Runs the service lifetime. Start opens a status log, creates the SQLite task store on first run
 * and wires the Ninject container by scanning assemblies. It then starts each scheduler hub agent
 * and logs the job schedule. Stop shuts down the agents' schedulers in reverse order and disposes
 * the container. The container binds a singleton IScheduler, built lazily from quartz.config plus
 * the task-store connection string, whose job factory resolves jobs from that same container. The
 * class is also the ILogDorbefenStatus implementation, writing through one LogFileWriter. Custom
 * command 200 fires the agents' jobs, and 201 logs the schedule.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using fennoren.common;
using fennoren.common.AppData;
using fennoren.connect.jobs.Interfaces;
using fennoren.connect.jobs.MessageHandlers;
using fennoren.sydavia.common;
using fennoren.sydavia.common.Interfaces;
using Ninject;
using Ninject.Extensions.Conventions;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Quartz.Spi;
using Topshelf;
using IotMessages;
using IotMessages.IotManagement;

namespace fennoren.connect.servicehost
{
    /// <summary>
    /// Topshelf service entry point. It builds the Ninject container, starts every scheduler hub
    /// agent, and is also the ILogDorbefenStatus sink handed to injected components.
    /// </summary>
    public class ServiceClass : ServiceControl, ServiceCustomCommand, fennoren.sydavia.common.Interfaces.ILogDorbefenStatus
    {
        /// <summary>
        /// This fixed identifier is passed to LogFileWriter together with the machine's first MAC
        /// address.
        /// </summary>
        private readonly Guid _dorbefenId = new Guid("3BA149AE-ED4B-4BFF-B72E-40023BC67203");
        private IEnumerable<ISchedulerHubAgent> _hubAgents;
        private LogFileWriter _dorbefenLogger;
        /// <summary>
        /// This is the manifest resource name of the embedded SQL script that creates the scheduler
        /// tables.
        /// </summary>
        private const string SchedulerTaskDatabaseScript = "fennoren.connect.servicehost.tables_sqlite.sql";
        private const string SchedulerTaskDatabase = "JalrotraConnectTaskStore-1.4.0.db";

        /// <summary>
        /// CreateTaskDatabase creates this file, and Scheduler hands the same string to Quartz as
        /// the SchedulerTaskStore data source, so both use one database.
        /// </summary>
        private static readonly string SchedulerTaskConnection = 
            $"Data Source={Path.Combine(LoggingConstants.SchedulerDataFolder, SchedulerTaskDatabase)};Version=3;";

        private StandardKernel _kernel;

        public bool Start(HostControl hostControl)
        {
            string macAddress = MacAddrUtil.GetFirstMacAddress();

            // The writer is created before the first LogInfo call, because LogStatus drops
            // messages while it is null.
            _dorbefenLogger = new LogFileWriter(_dorbefenId,macAddress, null);
            LogInfo("Service Start");
            _kernel = new StandardKernel();

            // The database has to exist before anything resolves IScheduler, whose data source
            // opens this file.
            CreateTaskDatabase();
            
            ConfigureKernel(_kernel);

            // The agents are singletons, so when Stop and command 200 enumerate this sequence
            // again they reach the same instances.
            _hubAgents = _kernel.GetAll<ISchedulerHubAgent>();
            foreach (ISchedulerHubAgent agent in _hubAgents)
            {
                agent.Start();
            }

            // This logs the job schedule once at startup, through the same path as custom command
            // 201.
            CustomCommand(null, 201);

            return true;
        }

        private static void CreateTaskDatabase()
        {
            string schedDataFolder = LoggingConstants.SchedulerDataFolder;
            if (!Directory.Exists(schedDataFolder))
            {
                Directory.CreateDirectory(schedDataFolder);
            }

            string schedDatabasePath = Path.Combine(schedDataFolder, SchedulerTaskDatabase);
            // The script runs only when the file is absent, so an existing database is kept as it
            // is.
            if (File.Exists(schedDatabasePath)) return;

            using (Stream schedDatabaseScriptStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(SchedulerTaskDatabaseScript))
            {
                // If the resource is missing, no database is created here.
                if (schedDatabaseScriptStream == null) return;
                using (StreamReader schedDatabaseScriptReader = new StreamReader(schedDatabaseScriptStream))
                {
                    string createDatabaseScript = schedDatabaseScriptReader.ReadToEnd();
                    SQLiteConnection schedDatabaseConnection = new SQLiteConnection(SchedulerTaskConnection);
                    schedDatabaseConnection.Open();
                    // Opening the connection creates the file, and the whole script is then passed
                    // as a single command text.
                    SQLiteCommand createTaskDatabaseCommand = new SQLiteCommand(createDatabaseScript, schedDatabaseConnection);
                    createTaskDatabaseCommand.ExecuteNonQuery();
                    schedDatabaseConnection.Close();
                }
            }
        }

        public bool Stop(HostControl hostControl)
        {
            // An agent whose Scheduler is null is skipped.
            foreach (ISchedulerHubAgent agent in _hubAgents.Reverse())
            {
                agent.Scheduler?.Shutdown();
            }

            var dorbefenStatus = IotMessageFactory.CreateDorbefenStatusMessage();
            dorbefenStatus.Activity = "Service Stop";

            // This entry is written directly rather than through LogStatus. Clearing the writer
            // afterwards turns later LogStatus calls into no-ops.
            _dorbefenLogger?.AddMessage(DateTime.Now, dorbefenStatus);
            _dorbefenLogger = null;

            _kernel?.Dispose();
            return true;
        }

        private void ConfigureKernel(IKernel kernel)
        {
            // Scans every assembly in the executable's folder and binds each class marked with
            // ServiceProviderAttribute to all of its interfaces as a singleton.
            kernel.Bind(c => c.FromAssembliesInPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                .SelectAllClasses()
                .WithAttribute(typeof(ServiceProviderAttribute))
                .BindAllInterfaces().Configure(b => b.InSingletonScope()));

            // The scheduler is built on first resolution by blocking on the async Scheduler
            // method, and every later request gets that instance.
            kernel.Bind<IScheduler>().ToMethod((x) => Scheduler(kernel).Result).InSingletonScope();

            // Components asking for ILogDorbefenStatus receive this service object, so their
            // messages share its writer.
            kernel.Bind<ILogDorbefenStatus>().ToMethod(c => this);
            kernel.Bind<IContactDataSerializer>().To<JsonContactDataSerializer>().InSingletonScope();
            // Ninject matches monitorChanges and folder by name to constructor parameters.
            kernel.Bind<IDorbefenProductRegistry>().To<IotDefinitionsManager>().InSingletonScope().WithConstructorArgument("monitorChanges", true);
            kernel.Bind<IAppDataMonitor>().To<AppDataFolderMonitor>()
                .InSingletonScope().WithConstructorArgument("folder", LoggingConstants.IotAppDataRootFolder);

            // These singletons are what GetAll in Start returns.
            kernel.Bind(c => c.FromAssembliesInPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                .SelectAllClasses()
                .InheritedFrom<ISchedulerHubAgent>()
                .BindAllInterfaces().Configure(b => b.InSingletonScope()));

            kernel.Bind(c => c.FromAssembliesInPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                .SelectAllClasses()
                .InheritedFrom<IMessageHandler>()
                .BindAllInterfaces().Configure(b => b.InSingletonScope()));

            // Each call of the resolved factory creates a new Logger with the given name, for
            // example "Control" in command 201.
            kernel.Bind<Func<string, ILogger>>()
                .ToMethod((s) => name => new Logger(name));

        }

        private static async Task<IScheduler> Scheduler(IKernel kernel)
        {
            NameValueCollection props = new NameValueCollection
            {
                { "quartz.dataSource.SchedulerTaskStore.connectionString", SchedulerTaskConnection ?? ""}
            };

            // The file name is relative, so it resolves against the process working directory.
            string[] quartzConfig = File.ReadAllLines("quartz.config");
            foreach (string l in quartzConfig)
            {
                string[] split = l.Split('=');
                // Only lines that split into exactly two parts are used. For example, "a = b"
                // becomes key "a" and value "b", while "a=b=c", blank lines and lines without '='
                // are ignored.
                if (split.Length == 2)
                {
                    // NameValueCollection.Add appends rather than replaces, so a repeated key
                    // yields comma-joined values.
                    props.Add(split[0].Trim(), split[1].Trim());
                }
            }

            StdSchedulerFactory sf = new StdSchedulerFactory(props);
            var scheduler = await sf.GetScheduler();
            // With this factory, Quartz creates job instances through NinjectJobFactory using this
            // kernel.
            scheduler.JobFactory = new NinjectJobFactory(kernel);
            return scheduler;
        }

        public void LogInfo(string activity, string extraData = null)
        {
            LogStatus(MessageSeverity.Info, activity, extraData);
        }

        public void LogWarning(string activity, string extraData = null)
        {
            LogStatus(MessageSeverity.Warning, activity, extraData);
        }

        public void LogError(string activity, string extraData = null)
        {
            LogStatus(MessageSeverity.Error, activity, extraData);
        }

        private void LogStatus(MessageSeverity severity, string activity, string extraData)
        {
            var dorbefenStatus = IotMessageFactory.CreateDorbefenStatusMessage();
            dorbefenStatus.Severity = severity;
            dorbefenStatus.Activity = activity;
            // Null extra data is stored as an empty string.
            dorbefenStatus.ExtraData = extraData ?? string.Empty;
            _dorbefenLogger?.AddMessage(DateTime.Now, dorbefenStatus);
        }
        public void CustomCommand(HostControl hostControl, int command)
        {
            // for user generated events, the command code needs to be in the range of
            // 128 - 255
            if (command == 200)
            {
                // This stays null until Start resolves the agents, so the command does nothing
                // before then.
                if (_hubAgents != null)
                {
                    foreach (ISchedulerHubAgent agent in _hubAgents)
                    {
                        agent.TriggerJobs();
                    }
                }
            }
            else if (command == 201)
            {
                // The report lists each job's name, group, type and data-map entries, followed by
                // each trigger's next UTC fire time, all in one Info entry.
                var displayLog =_kernel.Get<Func<string, ILogger>>().Invoke("Control");
                try
                {
                    IScheduler scheduler = _kernel.Get<IScheduler>();

                    StringBuilder jobInfo = new StringBuilder("---Job Schedule---\r\n");

                    foreach (JobKey jobKey in scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()).Result)
                    {
                        var detail = scheduler.GetJobDetail(jobKey).Result;
                        jobInfo.AppendLine($"Job Name:{detail.Key.Name} Group:{detail.Key.Group} Type:{detail.JobType}");
                        foreach (string key in detail.JobDataMap.Keys)
                        {
                            jobInfo.AppendLine($"  {key}={detail.JobDataMap[key]}");
                        }

                        IReadOnlyCollection<ITrigger> triggers = scheduler.GetTriggersOfJob(jobKey).Result;
                        foreach (ITrigger trigger in triggers)
                        {
                            jobInfo.AppendLine($"  Trigger next fire UTC: {trigger.GetNextFireTimeUtc()}");
                        }
                    }
                    displayLog?.Info(jobInfo.ToString());
                }
                catch (Exception ex)
                {
                    // A failure while building the report is logged with the full exception text
                    // instead of leaving the command handler.
                    displayLog?.Error($"{ex}");
                }
            }
        }
    }
}
