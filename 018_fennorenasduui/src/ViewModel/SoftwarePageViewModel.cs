/*
 * Presents the provider's software split into two lists, one per mode: Installed and AddFeature.
 * PopulateSoftware rebuilds both lists from scratch on Load and on provider updates of an
 * unhandled type. Updates of type State instead move items between the lists in place, scanning
 * only the list of the selected filter. Provider events are marshalled through IOnUiThread, and
 * they also drive the Updating and IsOffline flags. Both provider subscriptions made in the
 * constructor are removed in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using fennoren.asdu.common.Enums;
using fennoren.asdu.ui.Model;
using fennoren.asdu.ui.Properties;
using fennoren.sydavia.common.ui.Model;
using MessageHubCommon;

namespace fennoren.asdu.ui.ViewModel
{
    public class SoftwarePageViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Exactly one entry per mode is added in the constructor. The sync methods key a
        /// dictionary on Mode, so a second entry with the same mode would make ToDictionary throw.
        /// </summary>
        public ObservableCollection<SoftwareModeViewModel> ModeFilters { get; }

        private SoftwareModeViewModel _selectedModeFilter;
        public SoftwareModeViewModel SelectedModeFilter
        {
            get { return _selectedModeFilter; }
            set { Set(ref _selectedModeFilter, value); }
        }

        public ICommand LoadCommand { get; }
        public ICommand UpdateCheckCommand { get; }

        private readonly INavigationService _navigationService;
        private readonly IOnUiThread _onUiThread;
        private bool _updating;
        private readonly ISoftwareProvider _provider;
        private readonly ILogger _log;

        public SoftwarePageViewModel(ISoftwareProvider provider, INavigationService navigationService, IOnUiThread onUiThread, Func<string, ILogger> loggerFactory)
        {
            // The logger factory may be null. In that case errors are not logged, which the ?.
            // calls allow for.
            _log = loggerFactory?.Invoke(GetType().Name);
            _navigationService = navigationService;
            _provider = provider;
            _provider.PropertyChanged += ProviderOnPropertyChanged;
            _provider.SoftwareUpdatedEventHandler += SoftwareUpdatedEventHandler;

            _onUiThread = onUiThread;

            ModeFilters = new ObservableCollection<SoftwareModeViewModel>();
            ModeFilters.Add(new SoftwareModeViewModel(SoftwareMode.Installed));
            ModeFilters.Add(new SoftwareModeViewModel(SoftwareMode.AddFeature));

            // The field is assigned directly, so no change notification is raised during
            // construction.
            _selectedModeFilter = ModeFilters.FirstOrDefault();

            UpdateCheckCommand = new RelayCommand(UpdateCheck);
            LoadCommand = new RelayCommand(Load);

            RunDesignerInitialization();
        }

        private void RunDesignerInitialization()
        {
            if (IsInDesignMode)
            {
                PopulateSoftware();
            }
        }

        /// <summary>
        /// Null means no IsAvailable change has been seen yet, and the getter reads it as online.
        /// </summary>
        private bool? _isOffline;

        public bool IsOffline
        {
            get { return _isOffline.GetValueOrDefault(false); }
            set { Set(ref _isOffline, value); }
        }

        private void ProviderOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the provider's IsAvailable change is handled; every other property name returns
            // early.
            if (e.PropertyName != "IsAvailable")
            {
                return;
            }

            IsOffline = !_provider.IsAvailable;
        }

        private void Load()
        {
            PopulateSoftware();
            // After a rebuild, the filter is reset to the first mode, Installed.
            SelectedModeFilter = ModeFilters.FirstOrDefault();
        }

        private void UpdateCheck()
        {
            try
            {
                // The busy flag is raised before the call. It is cleared later, by
                // PopulateSoftware after a refresh or by NotifyUserUpdateCheckFailed, and not here
                // on success.
                Updating = true;
                _provider.CheckForUpdates(false);
            }
            catch (Exception e)
            {
                _log?.Error("Error checking for updates:  " + e.Message + " " + e.StackTrace);
                NotifyUserUpdateCheckFailed();
            }
        }

        private void NotifyUserUpdateCheckFailed()
        {
            MessageBox.Show(Resources.SoftwarePageViewModel_UpdateCheckFailed,
                Resources.SoftwarePageViewModel_UpdateCheckFailed_Caption, MessageBoxButton.OK, MessageBoxImage.Error);
            // MessageBox.Show blocks, so the busy flag clears only after the user closes the
            // dialog.
            Updating = false;
        }

        private void PopulateSoftware()
        {
            // Both lists are emptied before refilling, so repeated calls do not duplicate entries.
            var map = ModeFilters.ToDictionary(i => i.Mode);
            foreach (var modeModelPair in map)
            {
                modeModelPair.Value.Software.Clear();
            }

            var model = _provider.GetSoftware();
            // Items are appended in descending title order, for example "Zeta" before "Alpha".
            foreach (var item in model.OrderByDescending(i => i.Title))
            {
                // Items default to Installed. Only Available, Installing, Downloading and
                // Downloaded go to AddFeature, so UpdateAvailable, for example, lands under
                // Installed.
                var mode = SoftwareMode.Installed;
                var viewModel = new SoftwareViewModel(item, _navigationService);
                switch (item.State)
                {
                    case SoftwareStates.Available:
                    case SoftwareStates.Installing:
                    case SoftwareStates.Downloading:
                    case SoftwareStates.Downloaded:
                        mode = SoftwareMode.AddFeature;
                        break;
                }
                map[mode].Software.Add(viewModel);
            }

            Updating = false;
        }

        private void SoftwareUpdatedEventHandler(object sender, SoftwareListUpdateEventArg eventArgs)
        {
            _onUiThread.Run(() =>
                {
                    // State updates move items in place, UpdateCheck marks the page busy, and
                    // UpdateCheckFailed shows the error dialog. Any other update type rebuilds
                    // both lists through the dispatcher.
                    switch (eventArgs.UpdateType)
                    {
                        case SoftwareListUpdateType.State:
                            UpdateSoftwareModes();
                            break;
                        case SoftwareListUpdateType.UpdateCheck:
                            Updating = true;
                            break;
                        case SoftwareListUpdateType.UpdateCheckFailed:
                            NotifyUserUpdateCheckFailed();
                            break;
                        default:
                            Application.Current.Dispatcher.Invoke(PopulateSoftware);
                            break;
                    }
                }
            );
        }

        private void UpdateSoftwareModes()
        {
            // Only the selected filter's list is scanned. An item in the other list whose state
            // changed stays there until that filter is selected and another State update arrives,
            // or until a rebuild.
            switch (SelectedModeFilter.Mode)
            {
                case SoftwareMode.Installed:
                    SyncModeInstalled();
                    break;
                case SoftwareMode.AddFeature:
                    SyncModeAddFeature();
                    break;
            }
        }

        private void SyncModeAddFeature()
        {
            var map = ModeFilters.ToDictionary(i => i.Mode);

            // Enumerable.Reverse buffers the collection, so removing items during the loop does
            // not break the enumeration.
            foreach (var softwareViewModel in map[SoftwareMode.AddFeature].Software.Reverse())
            {
                // The states kept here are the same four that PopulateSoftware assigns to
                // AddFeature. Moved items are appended at the end of Installed, so title order is
                // not kept.
                if (softwareViewModel.State != SoftwareStates.Available &&
                    softwareViewModel.State != SoftwareStates.Downloading && softwareViewModel.State != SoftwareStates.Downloaded && softwareViewModel.State != SoftwareStates.Installing)
                {
                    map[SoftwareMode.AddFeature].Software.Remove(softwareViewModel);
                    map[SoftwareMode.Installed].Software.Add(softwareViewModel);
                }
            }
        }

        private void SyncModeInstalled()
        {
            var map = ModeFilters.ToDictionary(i => i.Mode);

            foreach (var softwareViewModel in map[SoftwareMode.Installed].Software.Reverse())
            {
                // Five states stay under Installed. Any item in a state outside this list moves to
                // AddFeature, even if a full rebuild would have put it under Installed.
                if (softwareViewModel.State != SoftwareStates.Installed &&
                    softwareViewModel.State != SoftwareStates.UpdateAvailable && softwareViewModel.State != SoftwareStates.Updating && softwareViewModel.State != SoftwareStates.RemovalAvailable && softwareViewModel.State != SoftwareStates.Removing)
                {
                    map[SoftwareMode.Installed].Software.Remove(softwareViewModel);
                    map[SoftwareMode.AddFeature].Software.Add(softwareViewModel);
                }
            }
        }

        /// <summary>
        /// Busy flag for an update check in progress; the value written is kept separately from the
        /// offline override applied on read.
        /// </summary>
        public bool Updating
        {
            // Reads false while offline, whatever the stored flag holds.
            get { return !IsOffline && _updating; }
            set { Set(ref _updating, value); }
        }

        public override void Cleanup()
        {
            _provider.PropertyChanged -= ProviderOnPropertyChanged;
            _provider.SoftwareUpdatedEventHandler -= SoftwareUpdatedEventHandler;
            base.Cleanup();
        }
    }
}
