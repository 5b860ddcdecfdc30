using System;
using System.IO;
using System.Linq;
using System.Reflection;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.contract.v1;
using fennoren.asdu.jobs;
using fennoren.historian.contract.Messaging.v1;
using fennoren.scheduler.servicehost;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Xunit;

namespace SoftwareManager.Tests
{
    /// <summary>
    /// All facts share one ServiceFixture, so one running service and its recorded UI messages
    /// persist across tests; xUnit does not fix the order of facts, so assertions must hold
    /// whichever tests ran first.
    /// </summary>
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fx;

        public ServiceTests(ServiceFixture fx)
        {
            _fx = fx;
        }

        [Fact]
        public void Service_StartsWithItsTaskStoreAndAgent()
        {
            // The path is spelled out here rather than taken from ASDUConstants, so moving the
            // task store in the service means changing this line too.
            var store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JalroTra", "Software Manager", "data", "SchedulerTaskStore.db");
            Assert.True(File.Exists(store));
            // the agent answers on the hub
            _fx.Ui.Next<GetFullComponentsListResponseMsgV1>();
        }

        [Fact]
        public void UpdateCheck_DownloadsProductMatrixAndWritesEvent()
        {
            // No request is sent, so this event must come from the update check the service runs
            // by itself.
            _fx.Ui.Next<AddEventMsgV1>(e => e.Category == "Update Check" && e.Summary == "Update check complete");
            Assert.True(File.Exists(Path.Combine(ASDUConstants.ASDUDataPath, "ProductMatrix.db")));
            // the install check that follows announces the available software
            var notification = _fx.Ui.Next<NotificationMsgV1>(n => n.NotificationType == SoftwareNotificationType.NewInstallOptions);
            Assert.Equal(SoftwareTaskTypes.InstallAll, notification.NextTask);
        }

        [Fact]
        public void InstallCheck_SendsComponentListToRequester()
        {
            _fx.Ui.Next<AddEventMsgV1>(e => e.Category == "Update Check");
            // Count before sending, so that a list received earlier, for instance on connect, is
            // not taken as the reply to this request.
            var before = _fx.Ui.All<GetFullComponentsListResponseMsgV1>().Count;
            _fx.Ui.Send(new GetFullComponentsListMsgV1());
            ServiceFixture.Wait(() => _fx.Ui.All<GetFullComponentsListResponseMsgV1>().Count > before, "component list");
            // Last() picks the newest list, which is the reply to the request above.
            var list = _fx.Ui.All<GetFullComponentsListResponseMsgV1>().Last().Components.ToDictionary(c => c.Title);
            // an update, downloaded or not (another test may have downloaded it)
            Assert.Contains(list["Alpha"].State, new[] { SoftwareStates.UpdateAvailable, SoftwareStates.ApplicationUpdateAvailableDownloadComplete });
            // The id joins the product id and the version with an underscore, e.g. A and "10.0"
            // give "{A}_10.0".
            Assert.Equal($"{ProductMatrix.A}_10.0", list["Alpha"].Id);
            Assert.Equal(SoftwareStates.Installed, list["Delta"].State);
        }

        [Fact]
        public void Download_FetchesInstallerWithProgress_ThenInstallSendsRunInstallation()
        {
            _fx.Ui.Send(new BeginSoftwareActionMsgV1 { ActionType = SoftwareTaskTypes.Download, ComponentId = ProductMatrix.A, ComponentVersion = "10.0" });
            _fx.Ui.Next<SoftwareStateChangedMsgV1>(m => m.ComponentId == ProductMatrix.A && m.State == SoftwareStates.Downloaded);
            Assert.Contains(_fx.Ui.All<SoftwareStateChangedMsgV1>(m => m.ComponentId == ProductMatrix.A), m => m.State == SoftwareStates.Downloading);
            // Progress is checked at an intermediate value, not only through the final Downloaded
            // state.
            Assert.Contains(_fx.Ui.All<SoftwareProgressMsgV1>(m => m.ComponentId == ProductMatrix.A), m => m.Percent == 99);
            var installer = Path.Combine(ASDUConstants.ASDUDownloadPath, "Alpha", "10.0", "setup.exe");
            // The installer is stored as download path, title, version, setup.exe, and its content
            // must be exactly the three bytes served for Alpha 10.0.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(installer));

            // the UI's "install or repair" reaches the install job
            _fx.Ui.Send(new BeginSoftwareActionMsgV1 { ActionType = SoftwareTaskTypes.InstallOrRepair, ComponentId = ProductMatrix.A, ComponentVersion = "10.0" });
            var run = _fx.Ui.Next<RunInstallationCommandMsgV1>(m => m.ComponentId == ProductMatrix.A);
            // The run command points at the file just downloaded, so installation uses the
            // download folder.
            Assert.Equal(installer, run.File);
            Assert.Equal("/install", run.Arguments);
        }

        [Fact]
        public void Install_MissingInstallerIsDownloadedAgain()
        {
            _fx.Ui.Send(new BeginSoftwareActionMsgV1 { ActionType = SoftwareTaskTypes.Install, ComponentId = ProductMatrix.C, ComponentVersion = "1.0" });
            // InstallerMissing must come before Downloaded: an Install without an installer on
            // disk starts a new download.
            _fx.Ui.Next<SoftwareStateChangedMsgV1>(m => m.ComponentId == ProductMatrix.C && m.State == SoftwareStates.InstallerMissing);
            _fx.Ui.Next<SoftwareStateChangedMsgV1>(m => m.ComponentId == ProductMatrix.C && m.State == SoftwareStates.Downloaded);
            Assert.True(File.Exists(Path.Combine(ASDUConstants.ASDUDownloadPath, "Gamma", "1.0", "setup.exe")));
        }

        [Fact]
        public void Download_CanBeCancelled()
        {
            // The appender is attached to the root logger only for this test and removed in
            // finally, so later tests in the shared process do not feed it.
            var memory = new MemoryAppender();
            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Logger).Assembly);
            hierarchy.Root.AddAppender(memory);
            try
            {
                _fx.Ui.Send(new BeginSoftwareActionMsgV1 { ActionType = SoftwareTaskTypes.Download, ComponentId = ProductMatrix.B, ComponentVersion = "1.0" });
                var progress = _fx.Ui.Next<SoftwareProgressMsgV1>(m => m.ComponentId == ProductMatrix.B);
                _fx.Ui.Send(new CancelSoftwareActionMsgV1 { ActionId = progress.ActionId });

                // the job ends (Cleanup) after the downloader stopped
                string Log() => string.Join("\n", memory.GetEvents().Select(e => e.RenderedMessage));
                // "Clean Job..." marks the end of the job; checking "Canceled..." only after it
                // avoids racing the downloader's own log line.
                ServiceFixture.Wait(() => Log().Contains("Clean Job..." + ProductMatrix.B), "download job ends");
                Assert.Contains("Canceled..." + ProductMatrix.B, Log());
            }
            finally
            {
                hierarchy.Root.RemoveAppender(memory);
            }
            var folder = Path.Combine(ASDUConstants.ASDUDownloadPath, "Beta", "1.0");
            // After a cancel neither the partial nor the final file may remain.
            Assert.False(File.Exists(Path.Combine(folder, "setup.part")));
            Assert.False(File.Exists(Path.Combine(folder, "setup.exe")));
            // Downloaded must never have been reported for the cancelled component.
            Assert.DoesNotContain(_fx.Ui.All<SoftwareStateChangedMsgV1>(m => m.ComponentId == ProductMatrix.B), m => m.State == SoftwareStates.Downloaded);
        }

        [Fact]
        public void CustomCommands_200TriggersJobsAnd201LogsSchedule()
        {
            var memory = new MemoryAppender();
            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Logger).Assembly);
            hierarchy.Root.AddAppender(memory);
            try
            {
                // The log is read right after the call, so command 201 must write the schedule
                // before CustomCommand returns.
                _fx.Service.CustomCommand(null, 201);
                var log = string.Join("\n", memory.GetEvents().Select(e => e.RenderedMessage));
                Assert.Contains("---Job Schedule---", log);
                Assert.Contains("Type:fennoren.asdu.jobs.CleanupJob", log);
                Assert.Contains("Type:fennoren.asdu.jobs.IoTAppDataRegisterJob", log);
            }
            finally
            {
                hierarchy.Root.RemoveAppender(memory);
            }

            // cleanup removes the folder of a failed download
            var failed = Path.Combine(ASDUConstants.ASDUDownloadPath, "Alpha", "2.0");
            // A setup.err file marks a failed download; cleanup has to remove the whole version
            // folder.
            Directory.CreateDirectory(failed);
            File.WriteAllText(Path.Combine(failed, "setup.err"), "");
            // Baseline, since update check events from earlier tests stay recorded.
            var updateChecks = _fx.Ui.All<AddEventMsgV1>(e => e.Category == "Update Check").Count;
            _fx.Service.CustomCommand(null, 200);
            _fx.Ui.Next<AddEventMsgV1>(e => e.Category == "Cleanup");
            Assert.False(Directory.Exists(failed));
            // Command 200 also starts an update check, seen as a new event beyond the baseline.
            ServiceFixture.Wait(() => _fx.Ui.All<AddEventMsgV1>(e => e.Category == "Update Check").Count > updateChecks, "update check triggered");
        }

        [Fact]
        public void ProdAwsArgument_DeletesDevelopmentConfiguration()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DevelopmentConfiguration.ini");
            File.WriteAllText(file, "[dev]");
            // CheckArgs is private and reached by reflection; renaming it or changing its
            // signature breaks this test only at run time.
            var checkArgs = typeof(ServiceClass).Assembly.GetType("fennoren.scheduler.servicehost.Program")
                .GetMethod("CheckArgs", BindingFlags.NonPublic | BindingFlags.Static);
            // An unrelated argument must leave the file in place.
            checkArgs.Invoke(null, new object[] { new[] { "-other" } });
            Assert.True(File.Exists(file));
            checkArgs.Invoke(null, new object[] { new[] { "-prodAWS" } });
            Assert.False(File.Exists(file));
        }
    }

    public class JobTests
    {
        [Fact]
        public void IniSchedulerConfigurationService_SharesSettingsThroughItsFile()
        {
            // Without the config file the defaults apply, such as AutoExecute being true.
            File.Delete(ASDUConstants.ASDUConfigFile);
            // Two instances on one file: a change written through one must reach the other,
            // raising UpdatesReadHandler and PropertyChanged.
            using (var ui = new IniSchedulerConfigurationService())
            using (var service = new IniSchedulerConfigurationService())
            {
                Assert.True(service.UpdateCheckConfiguration.AutoExecute);
                var changed = new System.Collections.Concurrent.ConcurrentQueue<string>();
                service.UpdateCheckConfiguration.PropertyChanged += (s, e) => changed.Enqueue(e.PropertyName);
                var read = 0;
                // Interlocked and a concurrent queue because the handlers can run on another
                // thread than the waiting test.
                service.UpdatesReadHandler += (s, e) => System.Threading.Interlocked.Increment(ref read);

                ui.UpdateCheckConfiguration.StartTime = TimeSpan.FromHours(5);
                ServiceFixture.Wait(() => read > 0 && service.UpdateCheckConfiguration.StartTime == TimeSpan.FromHours(5), "settings read again");
                Assert.Contains("StartTime", changed);

                // installers are run from where they are downloaded
                ui.DownloadConfiguration.DownloadLocation = "/srv/downloads";
            }
            // A fresh instance after both are disposed sees only what was saved; the download
            // location also becomes the installer directory.
            var again = new IniSchedulerConfigurationService();
            Assert.Equal("/srv/downloads", again.InstallConfiguration.InstallerDirectory);
            Assert.Equal("/srv/downloads", again.DownloadConfiguration.DownloadSettings.DownloadLocation);
            again.Dispose();
            // Removed again so later tests start from defaults.
            File.Delete(ASDUConstants.ASDUConfigFile);
        }

        [Fact]
        public void IoTAppDataRegisterJob_RegistersProductSchedule()
        {
            var root = Directory.CreateTempSubdirectory("appdata").FullName;
            new IoTAppDataRegisterJob(new KsmIotAppDataProvider(root, ServiceFixture.ProductId)).Execute(null).GetAwaiter().GetResult();
            // Only checks that root/ProductId/schedule.json was written and mentions "schedule".
            Assert.Contains("schedule", File.ReadAllText(Path.Combine(root, ServiceFixture.ProductId, "schedule.json")));
        }
    }
}
