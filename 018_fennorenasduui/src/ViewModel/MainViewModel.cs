/*
 * Top-level view model that keeps the main navigation on the Package page while the package
 * installer reports InstallingPackage, and on the Software page otherwise. It does this both when
 * Load runs and whenever that flag changes. It also toggles the Configuration page and runs a
 * manual update check that logs any failure and reports it in a dialog. The PropertyChanged
 * subscription made in the constructor is removed in Cleanup.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using fennoren.asdu.ui.Model;
using fennoren.asdu.ui.View;
using fennoren.sydavia.common.ui.Model;
using MessageHubCommon;

namespace fennoren.asdu.ui.ViewModel
{
    public class MainViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly ISoftwareProvider _provider;
        private readonly ILogger _log;
        private IPackageInstaller _packageInstaller;

        public MainViewModel(ISoftwareProvider provider, IPackageInstaller packageInstaller, INavigationService navigationService, Func<string, ILogger> loggerFactory)
        {
            _provider = provider;
            _navigationService = navigationService;
            // The logger is named after the runtime type, for example "MainViewModel".
            _log = loggerFactory.Invoke(GetType().Name);
            _packageInstaller = packageInstaller;
            // The handler is subscribed to the package installer, not to the software provider.
            _packageInstaller.PropertyChanged += PackageInstallerOnPropertyChanged;


            _navigationService = navigationService;
            LoadCommand = new RelayCommand(Load);
            SettingsCommand = new RelayCommand(Settings);
            CheckForUpdatesCommand = new RelayCommand(UpdateCheck);
        }

        private void PackageInstallerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to InstallingPackage trigger navigation; all other property names are
            // ignored.
            if (e.PropertyName.Equals(nameof(IPackageInstaller.InstallingPackage)))
            {
                // Invoke runs the action synchronously on the UI thread, whichever thread raised
                // the event.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // A fresh ViewModelLocator is used to reach the notify icon's open command. A
                    // null NotifyIcon, or a command that cannot execute, skips opening, but
                    // navigation still happens.
                    var openCommand = new ViewModelLocator().NotifyIcon?.OpenCommand;
                    if (openCommand != null && openCommand.CanExecute(null))
                    {
                        openCommand.Execute(null);
                    }

                    // The flag is read again inside the dispatched action, so the current value
                    // decides the page.
                    _navigationService.NavigateTo(_packageInstaller.InstallingPackage
                        ? NavigationConstants.Package
                        : NavigationConstants.Software);
                });
            }
        }

        private void UpdateCheck()
        {
            try
            {
                _provider.CheckForUpdates(false);
            }
            catch (Exception e)
            {
                // Any exception is caught. Its message and stack trace are logged when a logger
                // exists, and then an error dialog is shown.
                _log?.Error("Error checking for updates:  " + e.Message + " " + e.StackTrace);
                MessageBox.Show(Properties.Resources.SoftwarePageViewModel_UpdateCheckFailed,
                    Properties.Resources.SoftwarePageViewModel_UpdateCheckFailed_Caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Settings()
        {
            // The same toggle as the configuration view: from Configuration it goes to Software,
            // and from anything else it goes to Configuration.
            var page = _navigationService.CurrentPageKey == NavigationConstants.Configuration ? NavigationConstants.Software : NavigationConstants.Configuration;
            _navigationService.NavigateTo(page);
        }

        private void Load()
        {
            // The initial page follows the same rule as the installer handler: Package while
            // installing, Software otherwise.
            _navigationService.NavigateTo(_packageInstaller.InstallingPackage ? NavigationConstants.Package : NavigationConstants.Software);
        }

        public override void Cleanup()
        {
            // Unsubscribing means the installer no longer holds this instance through the handler
            // and stops triggering navigation.
            _packageInstaller.PropertyChanged -= PackageInstallerOnPropertyChanged;
            base.Cleanup();
        }

        public RelayCommand LoadCommand { get; }
        public RelayCommand SettingsCommand { get; set; }
        public RelayCommand CheckForUpdatesCommand { get; set; }
        public MainWindow Window { get; set; }
    }
}
