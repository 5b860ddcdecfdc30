using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using fennoren.asdu.ui.Model;
using fennoren.sydavia.common.ui.Model;

namespace fennoren.asdu.ui.ViewModel
{
    /// <summary>
    /// The package page: the components of the package being installed and its status lines.
    /// </summary>
    public class PackagePageViewModel : ViewModelBase
    {
        private readonly IPackageInstaller _packageInstaller;
        private readonly INavigationService _navigationService;
        private readonly IOnUiThread _onUiThread;

        public PackagePageViewModel(IPackageInstaller packageInstaller, INavigationService navigationService, IOnUiThread onUiThread)
        {
            _packageInstaller = packageInstaller;
            _navigationService = navigationService;
            _onUiThread = onUiThread;
            // These handlers keep this view model reachable from the installer until Cleanup
            // removes them.
            _packageInstaller.PackageListUpdatedEventHandler += PackageListUpdated;
            _packageInstaller.PackageStatusEventHandler += PackageStatus;
        }

        public ObservableCollection<SoftwareViewModel> Components { get; } = new ObservableCollection<SoftwareViewModel>();
        public ObservableCollection<string> StatusLines { get; } = new ObservableCollection<string>();

        private void PackageListUpdated(object sender, EventArgs e)
        {
            // The installer may raise its events off the UI thread. The bound collections must
            // only change on the UI thread.
            _onUiThread.Run(() =>
            {
                Components.Clear();
                // A new package list starts with empty status lines, so lines from the previous
                // package are not mixed in.
                StatusLines.Clear();
                foreach (var component in _packageInstaller.PackageComponents)
                    Components.Add(new SoftwareViewModel(component, _navigationService));
            });
        }

        private void PackageStatus(object sender, PackageStatusEventArg e)
        {
            // Status lines are appended in the order the UI thread runs them. They are removed
            // only when the package list is updated.
            _onUiThread.Run(() => StatusLines.Add(e.Status));
        }

        public override void Cleanup()
        {
            _packageInstaller.PackageListUpdatedEventHandler -= PackageListUpdated;
            _packageInstaller.PackageStatusEventHandler -= PackageStatus;
            base.Cleanup();
        }
    }
}
