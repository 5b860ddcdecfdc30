using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.contract;
using fennoren.asdu.contract.v1;
using fennoren.asdu.ui.Model;
using fennoren.asdu.ui.Properties;
using fennoren.asdu.ui.ViewModel;
using MessageHubAgent.Messaging;
using Ninject;
using Xunit;

namespace SoftwareManagerUi.Tests
{
    /// <summary>
    /// The software manager UI's SoftwareProvider against a service agent through the hub stand-in.
    /// </summary>
    [Collection("hub")]
    public class SoftwareProviderTests : IClassFixture<HubFixture>, IDisposable
    {
        /// <summary>
        /// New ids each run, so a component can only match the lists this class sends.
        /// </summary>
        private static readonly Guid AppId = Guid.NewGuid();
        private static readonly Guid ToolId = Guid.NewGuid();
        private readonly ServiceAgent _service;
        private readonly SoftwareProvider _provider;
        /// <summary>
        /// Added to from the provider's event thread and read by the tests, so every access takes
        /// the lock.
        /// </summary>
        private readonly List<SoftwareListUpdateType> _updates = new List<SoftwareListUpdateType>();

        public SoftwareProviderTests(HubFixture hub)
        {
            _service = new ServiceAgent
            {
                Components = new List<SoftwareComponent>
                {
                    new SoftwareComponent { ComponentId = AppId, Version = "2.1", Title = "App", State = SoftwareStates.Available, FileName = "app/setup.exe", Modifiable = true },
                    new SoftwareComponent { ComponentId = ToolId, Version = "1.0", Title = "Tool", State = SoftwareStates.Installed }
                }
            };
            // Created after the agent, so the list request the provider sends on connect finds the
            // agent already answering.
            _provider = new SoftwareProvider(new SignalRMessageClientFactory(), "SoftwareProviderAgent");
            _provider.SoftwareUpdatedEventHandler += (s, e) => { lock (_updates) _updates.Add(e.UpdateType); };
            // Every test starts only after the connect-time list of two components has arrived.
            Until(() => _provider.GetSoftware().Count() == 2, "the component list asked for on connect");
        }

        public void Dispose()
        {
            _provider.Dispose();
            _service.Dispose();
        }

        private static void Until(Func<bool> condition, string what)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(20)), "timed out waiting for " + what);
        }

        /// <summary>
        /// Single throws if the component is listed twice or not at all.
        /// </summary>
        private SoftwareModel Model(Guid id) => _provider.GetSoftware().Single(s => s.ComponentId == id);

        [Fact]
        public void ComponentList_OnConnect_FillsSoftware_AndLaterListsReplaceIt()
        {
            Assert.True(_provider.IsAvailable);
            var app = Model(AppId);
            // The service's FileName shows up as Executable on the model.
            Assert.Equal(("App", "2.1", SoftwareStates.Available, "app/setup.exe", true), (app.Title, app.Version, app.State, app.Executable, app.Modifiable));
            lock (_updates) Assert.Contains(SoftwareListUpdateType.Add, _updates);

            // A later list updates the kept model and drops the component no longer listed.
            _service.Send(new GetFullComponentsListResponseMsgV1
            {
                Components = new List<SoftwareComponent> { new SoftwareComponent { ComponentId = AppId, Version = "2.1", Title = "App", State = SoftwareStates.Downloaded } }
            });
            Until(() => _provider.GetSoftware().Count() == 1 && app.State == SoftwareStates.Downloaded, "the second list");
            // Same instance: a later list updates the kept model instead of replacing it, so
            // references held elsewhere stay current.
            Assert.Same(app, Model(AppId));
        }

        [Fact]
        public void ProgressStateAndError_FromService_UpdateTheModel()
        {
            var app = Model(AppId);
            var actionId = Guid.NewGuid();
            _service.Send(new SoftwareProgressMsgV1 { ActionId = actionId, ComponentId = AppId, ComponentVersion = "2.1", Percent = 40 });
            Until(() => app.Progress == 40, "progress");
            Assert.True(app.ShowProgress);
            Assert.Equal(actionId, app.ActionId);

            _service.Send(new SoftwareStateChangedMsgV1 { ComponentId = AppId, ComponentVersion = "2.1", State = SoftwareStates.Downloading });
            Until(() => app.State == SoftwareStates.Downloading, "state");
            lock (_updates) Assert.Contains(SoftwareListUpdateType.State, _updates);

            _service.Send(new SoftwareActionErrorMessageV1 { ActionId = actionId, ComponentId = AppId, ComponentVersion = "2.1", ErrorMessage = "Disk full" });
            Until(() => app.ErrorText != null && app.ErrorText.StartsWith("Disk full"), "error text");
            // The shown text is the service's message followed by a resource suffix pointing to
            // the event viewer.
            Assert.Equal("Disk full" + Resources.SoftwareProvider_SoftwareActionError____see_event_viewer_for_details, app.ErrorText);
        }

        [Fact]
        public void SoftwareModel_ExecuteModifyCancel_ReachTheServiceAgent()
        {
            var app = Model(AppId);
            app.Execute();
            var begin = _service.Next<BeginSoftwareActionMsgV1>("beginsoftwareaction");
            // An Available component executes as Download; once Downloaded, Execute asks for
            // Install.
            Assert.Equal((SoftwareTaskTypes.Download, AppId, "2.1"), (begin.ActionType, begin.ComponentId, begin.ComponentVersion));

            app.State = SoftwareStates.Downloaded;
            app.Execute();
            Assert.Equal(SoftwareTaskTypes.Install, _service.Next<BeginSoftwareActionMsgV1>("beginsoftwareaction").ActionType);

            // An installed component runs its program (here it has none) and asks the service nothing.
            var tool = Model(ToolId);
            tool.Execute();
            // With no program to run, the installed component gets an error text instead of a
            // request.
            Assert.False(string.IsNullOrEmpty(tool.ErrorText));
            // Modify asks the service for an Install even though the component is installed.
            tool.Modify();
            begin = _service.Next<BeginSoftwareActionMsgV1>("beginsoftwareaction");
            Assert.Equal((SoftwareTaskTypes.Install, ToolId), (begin.ActionType, begin.ComponentId));

            var actionId = Guid.NewGuid();
            app.ActionId = actionId;
            app.Cancel();
            Assert.Equal(actionId, _service.Next<CancelSoftwareActionMsgV1>("cancelsoftwareaction").ActionId);

            // With no action running, Cancel sends nothing: the next message is the next request.
            app.Cancel();
            app.Execute();
            Assert.NotNull(_service.Next<BeginSoftwareActionMsgV1>("beginsoftwareaction"));
        }

        [Fact]
        public void RunInstallation_UnsignedInstaller_IsNotStarted_AndInstallIsRechecked()
        {
            var dir = Directory.CreateTempSubdirectory("swmui");
            var marker = Path.Combine(dir.FullName, "ran");
            var installer = Path.Combine(dir.FullName, "setup.exe");
            // An unsigned PE header, followed by a script that would leave the marker if it ran.
            File.WriteAllText(installer, "MZ\n#!/bin/sh\ntouch " + marker + "\n");
            // The execute bit is set so the script could run if it were started; a missing marker
            // proves it was not.
            File.SetUnixFileMode(installer, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            _service.Send(new RunInstallationCommandMsgV1 { File = installer, Arguments = "/quiet", ComponentId = AppId, ComponentVersion = "2.1" });
            // Refusing the installer still makes the provider ask the service to recheck that
            // component and version.
            var check = _service.Next<BeginSoftwareActionMsgV1>("beginsoftwareaction");
            Assert.Equal((SoftwareTaskTypes.CheckInstalled, AppId, "2.1"), (check.ActionType, check.ComponentId, check.ComponentVersion));
            Assert.False(File.Exists(marker));
            dir.Delete(true);
        }

        [Fact]
        public void CheckForUpdates_WaitsForTheServiceList_OrReportsFailureWithoutService()
        {
            // With a waiting caller the request goes straight to the service as CheckForUpdates.
            _provider.CheckForUpdates(true);
            Assert.Equal(SoftwareTaskTypes.CheckForUpdates, _service.Next<BeginSoftwareActionMsgV1>("beginsoftwareaction").ActionType);
            lock (_updates) Assert.Contains(SoftwareListUpdateType.UpdateCheck, _updates);

            // Without a waiting caller the service's process must be running; here it is not.
            _provider.CheckForUpdates(false);
            Assert.False(_provider.IsAvailable);
            // Last() because earlier entries hold the UpdateCheck from the first call.
            lock (_updates) Assert.Equal(SoftwareListUpdateType.UpdateCheckFailed, _updates.Last());
        }

        [Fact]
        public void PackageInstaller_CopiesThePackagesInstallers_AndAsksTheServiceToInstallThem()
        {
            var config = new IniSchedulerConfigurationService();
            var installer = new PackageInstaller(_provider, config);
            var package = Directory.CreateTempSubdirectory("swmui-package");
            Directory.CreateDirectory(Path.Combine(package.FullName, "app"));
            File.WriteAllText(Path.Combine(package.FullName, "app", "setup.exe"), "installer");
            // Installers are copied under the configured download location, keeping the package's
            // relative path.
            var copied = Path.Combine(config.DownloadConfiguration.DownloadLocation, "app", "setup.exe");
            var installing = new List<bool>();
            // Records InstallingPackage on each change: true while installing, then false.
            installer.PropertyChanged += (s, e) => installing.Add(installer.InstallingPackage);
            var status = new List<string>();
            installer.PackageStatusEventHandler += (s, e) => status.Add(e.Status);
            try
            {
                installer.InstallPackageAsync(package.FullName).Wait();

                // Tool is installed and App's installer is in the package: only App belongs to it.
                Assert.Equal(new[] { AppId }, installer.PackageComponents.Select(c => c.ComponentId));
                Assert.Equal(new[] { true, false }, installing);
                Assert.Equal(new[] { "App" }, status);
                Assert.Equal("installer", File.ReadAllText(copied));
                var begin = _service.Next<BeginSoftwareActionMsgV1>("beginsoftwareaction");
                Assert.Equal((SoftwareTaskTypes.Install, AppId, "2.1"), (begin.ActionType, begin.ComponentId, begin.ComponentVersion));
            }
            finally
            {
                // The copy lands in the shared download location, so it is removed even when an
                // assertion fails.
                File.Delete(copied);
                package.Delete(true);
                config.Dispose();
            }
        }

        [Fact]
        public void LocatorRuntimeBindings_MakeOneSoftwareProviderAgent_OnTheHub()
        {
            // Both modules are needed; the runtime bindings create the provider agent named
            // "SoftwareProviderAgent".
            var kernel = new StandardKernel(new ViewModelModules(), new RuntimeModules());
            var provider = kernel.Get<ISoftwareProvider>();
            try
            {
                Assert.Equal("SoftwareProviderAgent", Assert.IsType<SoftwareProvider>(provider).Name);
                // The kernel hands out the same provider each time.
                Assert.Same(provider, kernel.Get<ISoftwareProvider>());
                Until(() => provider.GetSoftware().Count() == 2, "the locator's provider to get the list");
            }
            finally
            {
                ((SoftwareProvider)provider).Dispose();
            }
        }
    }
}
