/*
 * Topshelf service that, on start, wires a Ninject container, prepares a SQLite task database and
 * starts the historian publisher and every scheduler hub agent. The container is filled partly by
 * hand and partly by scanning assemblies in the executable's folder for attributed service
 * providers and ISchedulerHubAgent classes. Quartz scheduling is reached through the container,
 * and the job factory resolves jobs from the same kernel. Custom service-control commands either
 * trigger jobs on the agents or log the current job schedule. Stop shuts down the publisher and
 * disposes the kernel.
 */
using Ninject;
using Ninject.Extensions.Conventions;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using fennoren.asdu.common;
using fennoren.asdu.common.Interfaces;
using fennoren.cloud.common;
using fennoren.filesystem.common.configuration;
using fennoren.historianclient;
using fennoren.scheduler.common;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Topshelf;
using System.Linq;
using fennoren.sydavia.common;

namespace fennoren.scheduler.servicehost
{
    public class ServiceClass : ServiceControl, ServiceCustomCommand
    {
        /// <summary>
        /// The path ends with a directory separator because the connection string below appends the
        /// file name directly, for example "...\data\" + "SchedulerTaskStore.db".
        /// </summary>
        private static readonly string SchedulerDataPath = System.IO.Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
        "JalroTra", "Software Manager", "data") + System.IO.Path.DirectorySeparatorChar;

        private static readonly string SchedulerTaskConnection = $"Data Source={SchedulerDataPath}SchedulerTaskStore.db;Version=3;";
        /// <summary>
        /// Manifest resource name of the SQL script that creates the schema, read only when the
        /// database file is missing.
        /// </summary>
        private const string SchedulerTaskDatabaseScript = "fennoren.scheduler.servicehost.tables_sqlite.sql";
        private const string SchedulerTaskDatabase = "SchedulerTaskStore.db";

        /// <summary>
        /// Stays null until Start runs, which is why CustomCommand checks it before use.
        /// </summary>
        private IEnumerable<ISchedulerHubAgent> _hubAgents;
        private StandardKernel _kernel;

        public bool Start(HostControl hostControl)
        {
            _kernel = new StandardKernel();

            // The legacy folder is removed before anything else runs. Any failure is swallowed so
            // that it cannot stop the service from starting.
            CleanupOldConfigurations();
            // The database and its folder are created before the container is configured and
            // before any agent starts.
            CreateTaskDatabase();

            ConfigureKernel(_kernel);

            // IHistorianPublisher is a singleton, so Stop resolves this same instance to stop it.
            var historianPublisher = _kernel.Get<IHistorianPublisher>();
            historianPublisher.Start();

            // GetAll returns every binding made by the ISchedulerHubAgent scan in ConfigureKernel;
            // with no matching classes the loop starts nothing.
            _hubAgents = _kernel.GetAll<ISchedulerHubAgent>();
            foreach (var agent in _hubAgents)
            {
                agent.Start();
            }

            return true;
        }

        private void CleanupOldConfigurations()
        {
            try
            {
                var dir = new DirectoryInfo(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    @"JalroTra\Scheduler"));

                if (dir.Exists)
                {
                    dir.Delete(true);
                }
            }
            catch
            {
                // Ignored
            }
        }

        private static void CreateTaskDatabase()
        {
            var path = SchedulerDataPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // The schema script runs only when the file is absent, so an existing database is
            // never re-created or altered.
            if (File.Exists(Path.Combine(path, SchedulerTaskDatabase)))
            {
                return;
            }

            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(SchedulerTaskDatabaseScript))
            {
                // If the script resource is not embedded, no database is created and startup
                // continues.
                if (stream == null)
                {
                    return;
                }

                using (var reader = new StreamReader(stream))
                {
                    var sql = reader.ReadToEnd();

                    // Opening a SQLite connection to a missing file creates it, and the single
                    // command then runs the whole script.
                    var conn = new SQLiteConnection(SchedulerTaskConnection);
                    conn.Open();

                    var command = new SQLiteCommand(sql, conn);
                    command.ExecuteNonQuery();

                    conn.Close();
                }
            }
        }

        public bool Stop(HostControl hostControl)
        {
            var historianPublisher = _kernel.Get<IHistorianPublisher>();
            historianPublisher.Stop();

            _kernel?.Dispose(true);

            return true;
        }

        private static void ConfigureKernel(IKernel kernel)
        {
            // The string constructor argument gives the publisher the name "HistorianPublisher".
            kernel.Bind<IHistorianPublisher>().To<HistorianPublisher>().InSingletonScope()
                .WithConstructorArgument(typeof(string), "HistorianPublisher");

            kernel.Bind<FileSystemConfiguration>().ToSelf();

            // This has no scope, so every resolution re-reads the settings through
            // ISchedulerConfigurationService, which must be bound by one of the assembly scans.
            // The result is null when DownloadConfiguration is null.
            kernel.Bind<DownloadConfiguration>().ToMethod(GetDownloadConfig);

            kernel.Bind<KsmIotAppDataProvider, IProductMatrixProvider>().To<KsmIotAppDataProvider>().InSingletonScope()
                .WithConstructorArgument("appDataRootFolder", GetAppDataRootFolder())
                .WithConstructorArgument("dorbefenProductId", "AABAA5FC-CF66-4A5A-AB0A-D2EAC23277FD");

            // The folder of the running assembly is the only place the conventions below scan for
            // plugin assemblies.
            var workspace = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Binds every attributed service-provider class except factories as a singleton under
            // all its interfaces; factories are handled separately so that only one namespace's
            // factory is bound.
            kernel.Bind(c =>
                c.FromAssembliesInPath(workspace)
                    .Select(cc => !cc.IsAbstract && cc.CustomAttributes.Any(ca => ca.AttributeType == typeof(ServiceProviderAttribute)) && !cc.GetInterfaces().Any(i => i == typeof(IServiceProviderFactory)))
                    .BindAllInterfaces()
                    .Configure(b => b.InSingletonScope()));

            // This call must come after the FileSystemConfiguration binding, because it resolves
            // that type to choose a namespace.
            BindIServiceProviderFactory(kernel, workspace);

            kernel.Bind<IMessageClientFactory>().To<SignalRMessageClientFactory>().InSingletonScope();
            // This binding has no scope, so every Get<IScheduler> runs Scheduler again and blocks
            // on its task. Each resulting scheduler uses NinjectJobFactory over this kernel.
            kernel.Bind<IScheduler>().ToMethod(x => Scheduler(kernel).Result);
            kernel.Bind<IJobScheduler>().To<JobScheduler>().InSingletonScope();

            kernel.Bind(c =>
                c.FromAssembliesInPath(workspace)
                    .SelectAllClasses()
                    .InheritedFrom<ISchedulerHubAgent>()
                    .BindAllInterfaces()
                    .Configure(b => b.InSingletonScope()));

            // Each call of the resolved delegate creates a new Logger with the given name.
            kernel.Bind<Func<string, ILogger>>().ToMethod(s => (name => new Logger(name)));
        }

        /// <summary>
        /// Reads from the 32-bit registry view of HKLM. It returns an empty string when the key is
        /// missing or any registry error occurs.
        /// </summary>
        private static string GetAppDataRootFolder()
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (var key = baseKey.OpenSubKey(@"Software\JalroTra Jallador\JalroTraConnect"))
                    {
                        if (key != null)
                        {
                            // A missing value gives the "" default, and a value that is not a
                            // string becomes null because of the "as" cast.
                            return (key.GetValue("IotAppDataRoot", "")) as string;
                        }
                    }
                }
            }
            catch
            {
                // nop
            }

            return string.Empty;
        }

        private static void BindIServiceProviderFactory(IKernel kernel, string workspace)
        {
            // Defaults to the S3 providers. When the file-system configuration is enabled, only
            // factories from the file-system provider namespace are bound instead.
            var bindingNamespace = "fennoren.aws.s3";

            if (kernel.Get<FileSystemConfiguration>().IsEnabled)
            {
                bindingNamespace = "fennoren.filesystem.serviceprovider";
            }

            kernel.Bind(c =>
                c.FromAssembliesInPath(workspace)
                    .Select(cc => !cc.IsAbstract && cc.Namespace == bindingNamespace && cc.CustomAttributes.Any(ca => ca.AttributeType == typeof(ServiceProviderAttribute)) && cc.GetInterfaces().Any(i => i == typeof(IServiceProviderFactory)))
                    .BindAllInterfaces()
                    .Configure(b => b.InSingletonScope()));
        }

        private static DownloadConfiguration GetDownloadConfig(Ninject.Activation.IContext arg)
        {
            var service = arg.Kernel.Get<ISchedulerConfigurationService>();
            return service.DownloadConfiguration?.DownloadSettings;
        }

        static async Task<IScheduler> Scheduler(IKernel kernel)
        {
            var scheduler = await new StdSchedulerFactory().GetScheduler();
            scheduler.JobFactory = new NinjectJobFactory(kernel);

            return scheduler;
        }

        /// <summary>
        /// Handles service custom commands: 200 asks each started hub agent to trigger its jobs,
        /// and 201 writes the job schedule to the log. Any other code is ignored.
        /// </summary>
        public void CustomCommand(HostControl hostControl, int command)
        {
            if (command == 200)
            {
                if (_hubAgents != null)
                {
                    foreach (var agent in _hubAgents)
                    {
                        agent.TriggerJobs();
                    }
                }
            }
            else if (command == 201)
            {
                // Builds one log entry with each job's name, group and type, then each JobDataMap
                // entry and next UTC fire time for each trigger, indented by two spaces.
                var logger = _kernel.Get<Func<string, ILogger>>()("Control");
                var scheduler = _kernel.Get<IScheduler>();
                var sb = new StringBuilder("---Job Schedule---\r\n");
                // The Quartz async calls are blocked on with .Result, because the command handler
                // is synchronous.
                foreach (var jobKey in scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()).Result)
                {
                    var jobDetail = scheduler.GetJobDetail(jobKey).Result;

                    sb.AppendLine($"Job Name:{jobDetail.Key.Name} Group:{jobDetail.Key.Group} Type:{jobDetail.JobType}");
                    foreach (var jobDataMapKey in jobDetail.JobDataMap.Keys)
                    {
                        sb.AppendLine($"  {jobDataMapKey}={jobDetail.JobDataMap[jobDataMapKey]}");
                    }

                    foreach (var jobTrigger in scheduler.GetTriggersOfJob(jobKey).Result)
                    {
                        sb.AppendLine($"  Trigger next fire UTC: {jobTrigger.GetNextFireTimeUtc()}");
                    }
                }

                logger.Info(sb.ToString());
            }
        }
    }
}
