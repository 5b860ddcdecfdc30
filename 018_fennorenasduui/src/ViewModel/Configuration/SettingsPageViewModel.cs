/*
 * Exposes scheduler settings for the settings page as bindable properties that read and write
 * straight through to the configuration service's update-check, download, install and
 * install-check sections; no copy is kept here. When the service reports it has read updated
 * settings, every property is announced as changed so the view reloads them. A command opens the
 * download folder in the shell, creating it first if it does not exist.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.ui.Model;
using fennoren.sydavia.common.ui.Model;
using MessageHubCommon;
using fennoren.asdu.ui.Properties;
using fennoren.scheduler.common;

namespace fennoren.asdu.ui.ViewModel.Configuration
{
    public class SettingsPageViewModel : ViewModelBase
    {
        private readonly ISoftwareProvider _softwareProvider;
        private readonly ISchedulerConfigurationService _configurationService;
        private readonly ILogger _log;

        public SettingsPageViewModel(ISchedulerConfigurationService configurationService, ISoftwareProvider softwareProvider, Func<string, ILogger> loggerFactory)
        {
            _configurationService = configurationService;
            _configurationService.UpdatesReadHandler += UpdatesReadHandler;
            _softwareProvider = softwareProvider;
            // The factory is optional; with none, _log stays null and the logging calls are
            // skipped.
            _log = loggerFactory?.Invoke(GetType().Name);
            OpenDownloadsFolderCommand = new RelayCommand(ExecuteOpenDownloadsFolder);
            ChangeDownloadsFolderCommand = new RelayCommand(ExecuteChangeDownloadsFolder);

        }

        private void ExecuteChangeDownloadsFolder()
        {

        }

        private void ExecuteOpenDownloadsFolder()
        {
            // Creating the folder first lets the shell open a path that did not exist yet.
            if (!System.IO.Directory.Exists(DownloadLocation))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(DownloadLocation);
                }
                catch (Exception ex)
                {
                    // The failure is logged and shown, then the method returns, so the shell is
                    // never asked to open a folder that could not be created.
                    _log?.Error("Error creating download location " + DownloadLocation + " - " + ex.Message + " " + ex.StackTrace);
                    MessageBox.Show(Resources.SettingsPageViewModel_ExecuteOpenDownloadsFolder_Error_creating_download_location,
                        Resources.SettingsPageViewModel_ExecuteOpenDownloadsFolder_Configuration_Error, MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
            };
            // Passing a directory to the shell opens it.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(DownloadLocation) { UseShellExecute = true });
        }

        private void UpdatesReadHandler(object sender, EventArgs eventArgs)
        {
            // A null property name tells WPF bindings that all properties changed, so every value
            // is re-read from the service.
            RaisePropertyChanged(null);
        }

        public ICommand OpenDownloadsFolderCommand { get; }
        public ICommand ChangeDownloadsFolderCommand { get; }
        public bool AutoUpdateCheck
        {
            get { return _configurationService.UpdateCheckConfiguration.AutoExecute; }
            set
            {
                _configurationService.UpdateCheckConfiguration.AutoExecute = value;
                // Turning the update check off also turns automatic download off, and
                // AutoDownload's setter raises its own change.
                if (value == false)
                {
                    AutoDownload = false;
                }

                RaisePropertyChanged();
            }
        }

        public bool ShowAllProductLines
        {
            get { return _configurationService.InstallCheckConfiguration.ShowAllProductLines; }
            set { _configurationService.InstallCheckConfiguration.ShowAllProductLines = value; }
        }

        public DateTime UpdateTime
        {
            // Only the time of day is stored; the getter pins it to today's date. For example, a
            // stored 02:30 reads back as today at 02:30, and setting any date at 18:00 stores
            // 18:00.
            get { return DateTime.Now.Date + _configurationService.UpdateCheckConfiguration.StartTime; }
            set { _configurationService.UpdateCheckConfiguration.StartTime = value.TimeOfDay; }
        }
        public bool AutoDownload
        {
            get { return _configurationService.DownloadConfiguration.AutoExecute; }
            set
            {
                _configurationService.DownloadConfiguration.AutoExecute = value;
                RaisePropertyChanged();
            }
        }

        public string DownloadLocation
        {
            get { return _configurationService.DownloadConfiguration.DownloadLocation; }
            set
            {
                _configurationService.DownloadConfiguration.DownloadLocation = value;
                RaisePropertyChanged();
            }
        }
        public bool AutoInstall
        {
            get { return _configurationService.InstallConfiguration.AutoExecute; }
            set
            {
                _configurationService.InstallConfiguration.AutoExecute = value;
                RaisePropertyChanged();
            }
        }
        public DateTime InstallTime
        {
            get { return DateTime.Now.Date + _configurationService.InstallConfiguration.StartTime; }
            // As with UpdateTime, the date part of the value is dropped.
            set { _configurationService.InstallConfiguration.StartTime = value.TimeOfDay; }
        }
    }
}
