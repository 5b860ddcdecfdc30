/*
 * Builds a second navigation service bound to the "SettingsContainer" region with two pages, and
 * keeps the selected list entry and that region's current page in step. The main navigation
 * service is used for two things: switching between the Configuration and Software pages, and
 * supplying the parameter that picks the first page when the view loads. LoadedCommand chooses a
 * location, and the SelectedLocation setter then drives the inner navigation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using fennoren.asdu.ui.View.Configuration;
using fennoren.sydavia.common.ui.Model;

namespace fennoren.asdu.ui.ViewModel
{
    public class ConfigurationViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// The list comes from the inner service, so it holds the pages registered in the
        /// constructor, in the order that service reports them.
        /// </summary>
        public IEnumerable<NavigationLocation> NavigableLocations => _configNavigationService.NavigableLocations;

        public ConfigurationViewModel(INavigationService navigationService)
        {
            SettingsCommand = new RelayCommand(Settings);
            _navigationService = navigationService;
            var configNavigationService = new NavigationService("SettingsContainer");
            // The LoadedCommand lookup matches a navigation parameter X against a SourceKey of X +
            // "Page", so page keys and incoming parameters must follow that pattern.
            configNavigationService.AddPage<SettingsPageView>("Settings", "");
            configNavigationService.AddPage<EventViewerPage>("Events", "");
            _configNavigationService = configNavigationService;
        }

        private void Settings()
        {
            // Toggles: from the Configuration page it goes to Software, and from any other page it
            // goes to Configuration.
            var page = _navigationService.CurrentPageKey == NavigationConstants.Configuration ? NavigationConstants.Software : NavigationConstants.Configuration;
            _navigationService.NavigateTo(page);
        }

        public ICommand SettingsCommand { get; }

        private readonly INavigationService _configNavigationService;
        private ICommand _loadedCommand;
        private ICommand _navigateCommand;
        private NavigationLocation _selectedLocation;

        public ICommand LoadedCommand
        {
            get
            {
                // The command is created on first read and then cached.
                return _loadedCommand ?? (_loadedCommand = new RelayCommand(
                           () =>
                           {
                               // A null, blank or non-string parameter selects the first location.
                               // Otherwise First throws InvalidOperationException when no
                               // SourceKey equals the parameter plus "Page".
                               var navParameter = _navigationService.Parameter as string;
                               if (string.IsNullOrWhiteSpace(navParameter))
                                   SelectedLocation = NavigableLocations.First();
                               else
                                   SelectedLocation = NavigableLocations
                                       .First(l =>
                                           l.SourceKey.Equals(navParameter + "Page"));
                           }));
            }
        }

        public ICommand NavigateCommand
        {
            get { return _navigateCommand ?? (_navigateCommand = new RelayCommand<string>(Navigate)); }
        }

        public NavigationLocation SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                Set(ref _selectedLocation, value);
                // Navigation runs on every assignment, including assignment of the same value,
                // because it comes after Set rather than depending on it.
                _configNavigationService.NavigateTo(_selectedLocation.SourceKey);
            }
        }

        private void Navigate(string to)
        {
            // This navigates by key directly and leaves SelectedLocation unchanged.
            _configNavigationService.NavigateTo(to);
        }
    }
}
