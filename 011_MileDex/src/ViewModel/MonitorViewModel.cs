/*
 * Drives the tabbed monitor window. The constructor builds a separate navigation service for the
 * container named MonitorContainer and registers four pages whose headers come from resources.
 * NavigableLocations exposes that inner service's locations. Setting SelectedLocation stores the
 * value with change notification and then navigates the inner service to its key, and
 * LoadedCommand selects the first location through that setter. NavigateCommand goes to a key
 * directly, and OkCommand closes the application's main window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using NormeZo.DataContract;
using NormeZo.ServiceContract;
using MileDex.Model;
using MileDex.Properties;
using MileDex.View;
using GalaSoft.MvvmLight.Command;
using System.Windows.Threading;

namespace MileDex.ViewModel
{
    public class MonitorViewModel : NavigableViewModel
    {
        private readonly INavigationService _monitorNavigationService;
        private readonly INavigationService _navigationService;
        private ICommand _loadedCommand;
        private ICommand _navigateCommand;
        private ICommand _okCommand;
        private NavigationLocation _selectedLocation;

        public MonitorViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            // This inner service handles page switching inside the window and is separate from the
            // injected service.
            var monitorService = new NavigationService("MonitorContainer");

            monitorService.AddPage<MonitorInformation>(Resources.MonitorHeader, "");
            monitorService.AddPage<GestureToolInformation>(Resources.GestureToolHeader, "");
            monitorService.AddPage<NoticesControl>(Resources.AboutView_ui_Notices, "");
            monitorService.AddPage<ApplicationInformation>(Resources.AboutView_ui_AboutHeader, "");

            _monitorNavigationService = monitorService;
        }

        public ICommand LoadedCommand
        {
            get
            {
                return _loadedCommand ?? (_loadedCommand = new RelayCommand(() =>
                {                    
                    // Assigning through the property, not the field, makes the inner frame
                    // navigate when the view loads. First throws if no locations exist.
                    SelectedLocation = NavigableLocations.First();
                }));
            }
        }

        public ICommand NavigateCommand
        {
            get { return _navigateCommand ?? (_navigateCommand = new RelayCommand<string>(Navigate)); }
        }

        public ICommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(() =>
                {
                    System.Windows.Application.Current.MainWindow.Close();
                }));
            }
        }

        public string Copyright
        {
            get
            {
                var attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if(attributes.Length == 0)
                    return string.Empty;

                return ((AssemblyCopyrightAttribute) attributes[0]).Copyright;
            }
        }

        public IEnumerable<NavigationLocation> NavigableLocations
        {
            get { return _monitorNavigationService.NavigableLocations; }
        }

        public NavigationLocation SelectedLocation
        {
            get { return _selectedLocation; }

            set
            {
                Set(ref _selectedLocation, value);
                // Navigation follows the store, so setting null stores null and then throws a
                // NullReferenceException when SourceKey is read.
                _monitorNavigationService.NavigateTo(_selectedLocation.SourceKey);
            }
        }

        private void Navigate(string to)
        {
            // Navigating by key leaves SelectedLocation unchanged.
            _monitorNavigationService.NavigateTo(to);
        }
    }
}
