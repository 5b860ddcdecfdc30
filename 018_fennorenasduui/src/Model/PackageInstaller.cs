using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using fennoren.asdu.common.Enums;
using fennoren.asdu.common.Interfaces;

namespace fennoren.asdu.ui.Model
{
    /// <summary>
    /// Installs a package: a folder that holds component installers under the same relative paths
    /// the service downloads them to. The installers are copied into the download location and
    /// each one is then installed through the service.
    /// </summary>
    public class PackageInstaller : IPackageInstaller
    {
        private readonly ISoftwareProvider _provider;
        private readonly ISchedulerConfigurationService _configurationService;
        private bool _installingPackage;

        public PackageInstaller(ISoftwareProvider provider, ISchedulerConfigurationService configurationService)
        {
            _provider = provider;
            _configurationService = configurationService;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool InstallingPackage
        {
            get => _installingPackage;
            private set
            {
                // Notifies only on an actual change.
                if (_installingPackage == value) return;
                _installingPackage = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<SoftwareModel> PackageComponents { get; private set; } = new List<SoftwareModel>();
        public EventHandler<PackageStatusEventArg> PackageStatusEventHandler { get; set; }
        public EventHandler PackageListUpdatedEventHandler { get; set; }

        public async Task InstallPackageAsync(string packageLocation)
        {
            InstallingPackage = true;
            try
            {
                // Selects components that are not installed, have an Executable and exist in the
                // package. ToList fixes the set, so copying and installing see the same list.
                var components = _provider.GetSoftware()
                    .Where(s => s.State != SoftwareStates.Installed && !string.IsNullOrEmpty(s.Executable) &&
                                File.Exists(Path.Combine(packageLocation, s.Executable)))
                    .ToList();
                PackageComponents = components;
                // Listeners get the component list before any copying starts.
                PackageListUpdatedEventHandler?.Invoke(this, EventArgs.Empty);

                // Read once, on the calling thread, before the worker starts.
                var downloadLocation = _configurationService.DownloadConfiguration.DownloadLocation;
                // Only the file copies run on the thread pool. The installs after the await run on
                // the caller's context.
                await Task.Run(() =>
                {
                    foreach (var component in components)
                    {
                        // Raised from the worker thread, so status handlers must marshal to the UI
                        // themselves.
                        Status(component.Title);
                        var target = Path.Combine(downloadLocation, component.Executable);
                        // GetDirectoryName returns null for a root path, hence the fallback.
                        Directory.CreateDirectory(Path.GetDirectoryName(target) ?? downloadLocation);
                        // Overwrites an installer already in the download location.
                        File.Copy(Path.Combine(packageLocation, component.Executable), target, true);
                    }
                });

                // Installs start only after every copy succeeded. One failed copy skips all
                // installs.
                foreach (var component in components)
                {
                    _provider.BeginSoftwareAction(component.ComponentId, component.Version, SoftwareTaskTypes.Install);
                }
            }
            catch (Exception e)
            {
                // The error becomes a status message, so the returned task still completes
                // normally.
                Status(e.Message);
            }
            finally
            {
                // Cleared on success and on failure alike.
                InstallingPackage = false;
            }
        }

        private void Status(string status)
        {
            PackageStatusEventHandler?.Invoke(this, new PackageStatusEventArg { Status = status });
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
