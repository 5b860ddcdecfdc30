using System;
using System.IO;
using System.Linq;
using System.Threading;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.ui.Model;
using fennoren.historian.contract.Messaging.v1;
using MessageHubAgent.Messaging;
using SoftwareManager.Tests;
using Xunit;

namespace SoftwareManagerUi.Tests
{
    /// <summary>
    /// SoftwareProvider against the software manager service 028 through the hub stand-in. The
    /// service, its hub and its S3 data come from the service's own test fixture (linked, with its
    /// ProductMatrixFixture.cs). The "hub" collection keeps this project's hubs from overlapping:
    /// each fixture points MESSAGEHUB_URL at its own.
    /// </summary>
    [Collection("hub")]
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fx;

        public ServiceTests(ServiceFixture fx)
        {
            _fx = fx;
        }

        private static void Until(Func<bool> condition, string what)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(60)), "timed out waiting for " + what);
        }

        [Fact]
        public void ServiceList_Download_AndRefusedInstall_RunThroughTheProvider()
        {
            // The UI comes after the service's first update check: an install check asked for while
            // that check replaces the product matrix can break the download.
            _fx.Ui.Next<AddEventMsgV1>(e => e.Category == "Update Check");
            using var provider = new SoftwareProvider(new SignalRMessageClientFactory(), "SoftwareProviderAgent");
            var lists = 0;
            provider.SoftwareUpdatedEventHandler += (s, e) => { if (e.UpdateType == SoftwareListUpdateType.Add) Interlocked.Increment(ref lists); };
            SoftwareModel alpha = null;
            Until(() => (alpha = provider.GetSoftware().FirstOrDefault(m => m.Title == "Alpha")) != null, "the service's component list");
            Assert.Equal((ProductMatrix.A, "10.0"), (alpha.ComponentId, alpha.Version));

            // Download: the service reports progress and the new state back to the same model.
            alpha.Execute();
            Until(() => alpha.State == SoftwareStates.Downloaded, "the download");
            Assert.True(alpha.Progress > 0);
            Assert.NotEqual(Guid.Empty, alpha.ActionId);

            // Install: the service asks the UI to run the installer; an unsigned program is refused
            // and the install check's list comes back: the update is downloaded, not installed.
            File.WriteAllText(Path.Combine(ASDUConstants.ASDUDownloadPath, "Alpha", "10.0", "setup.exe"), "MZ unsigned");
            var before = lists;
            alpha.Execute();
            Until(() => lists > before, "the list after the refused installer");
            Assert.Equal(SoftwareStates.ApplicationUpdateAvailableDownloadComplete, alpha.State);
        }
    }
}
