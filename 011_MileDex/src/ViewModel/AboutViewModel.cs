using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MileDex.Model;
using MileDex.View;
using Microsoft.Win32;
using MileDex.Properties;

namespace MileDex.ViewModel
{
    /// <summary>
    /// The view-model representing the About window.
    /// </summary>
    public class AboutViewModel : NavigableViewModel
    {
        #region Private Members

        private readonly INavigationService _aboutNavigationService;
        private readonly INavigationService _navigationService;
        private ICommand _loadedCommand;

        private ICommand _navigateCommand;

        private ICommand _okCommand;

        private NavigationLocation _selectedLocation;
        #endregion

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutViewModel"/> class.
        /// </summary>
        public AboutViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            // The pages registered here, each with a localized header from Resources, are the ones
            // this view-model adds to the service that NavigableLocations later reads.
            var aboutService = new NavigationService("AboutContainer");
            aboutService.AddPage<ApplicationInformation>(
                Resources.AboutView_ui_AboutHeader );
            aboutService.AddPage<NoticesControl>(
                Resources.AboutView_ui_Notices );
            _aboutNavigationService = aboutService;
        }

        #endregion

        public ICommand LoadedCommand
        {
            get
            {
                return _loadedCommand ?? (_loadedCommand =
                    new RelayCommand(
                        () =>
                        {
                            // First throws InvalidOperationException if the service lists no
                            // locations. Assigning through the property, not the field, is what
                            // triggers navigation in the setter.
                            SelectedLocation = NavigableLocations.First();
                        }));
            }
        }

        public ICommand NavigateCommand
        {
            get
            {
                // Navigates by key directly, so SelectedLocation is left unchanged when this
                // command runs.
                return _navigateCommand ?? (_navigateCommand =
                    new RelayCommand<string>(Navigate));
            }
        }

        public ICommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand =
                    new RelayCommand(
                        () =>
                        {
                            Application.Current.MainWindow.Close();
                        }));
            }
        }



        public string Copyright
        {
            get
            {
                // Read from the entry assembly on every get, not cached; with no
                // AssemblyCopyrightAttribute present the result is an empty string.
                var copyrighAttributes =
                   Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

                return copyrighAttributes.Length == 0 ?
                    string.Empty :
                    ((AssemblyCopyrightAttribute)copyrighAttributes[0]).Copyright;
            }
        }

        public IEnumerable<NavigationLocation> NavigableLocations
        {
            get
            {
                return _aboutNavigationService.NavigableLocations;
            }
        }

        public NavigationLocation SelectedLocation
        {
            get
            {
                return _selectedLocation;
            }
            set
            {
                // NavigateTo runs after every assignment, even when the value is unchanged,
                // because the result of Set is ignored. It reads SourceKey, so the value must not
                // be null.
                base.Set<NavigationLocation>(ref _selectedLocation,
                    value, false, "SelectedLocation");
                _aboutNavigationService.NavigateTo(_selectedLocation.SourceKey);
            }
        }


        #region Private method(s)

        private void Navigate(string to)
        {
            _aboutNavigationService.NavigateTo(to);
        }

        #endregion
    }
}
