/*
 * View model for an about window, offering a list of pages whose controls are built only when
 * selected. Changing SelectedIndex raises PropertyChanged, and the view model's own handler
 * rebuilds AboutContent from that item's factory. In command-line execution the list omits the
 * third-party page, the EULA is preselected, and closing the window shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GarreNo.Interface;
using GarreNo.Model;
using GarreNo.Properties;
using GarreNo.View;

namespace GarreNo.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        private List<AboutListItem> _aboutItems;
        private int _selectedIndex;
        private UserControl _aboutContent;
        private readonly IExecutionMode _executionMode;

        public string Copyright
        {
            get
            {
                var attributes = Assembly.GetEntryAssembly()?.GetCustomAttributes(typeof(AssemblyCopyrightAttribute),
                    false);
                if (attributes == null || attributes.Length == 0)
                {
                    return string.Empty;
                }

                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public List<AboutListItem> AboutItems
        {
            get => _aboutItems;
            private set => Set(ref _aboutItems, value);
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => Set(ref _selectedIndex, value);
        }

        public UserControl AboutContent
        {
            get => _aboutContent;
            private set => Set(ref _aboutContent, value);
        }

        public ICommand CloseCommand { get; }
        /// <summary>
        /// Each read of this property creates a new command instance.
        /// </summary>
        public ICommand ClosingCommand => new RelayCommand(ClosingWindow);

        public bool IsEmbeddedEnvironmentMode { get; set; }

        public AboutViewModel(IExecutionMode accessMode)
        {
            _executionMode = accessMode;
            // Subscribed before SelectedIndex is set, so a changed index in the constructor
            // already loads its page.
            PropertyChanged += OnPropertyChanged;
            CloseCommand = new RelayCommand<Window>(Close);

            if (accessMode.IsCommandLineExecution)
            {
                LoadEmbeddedItems();
                // In the embedded list the EULA entry is second, giving index 1.
                SelectedIndex = AboutItems.IndexOf(
                    AboutItems.FirstOrDefault(i => i.Name == Resources.EULA_txt));
            }
            else
            {
                LoadDefaultItems();
                SelectedIndex = 0;
            }

            // Still needed because setting SelectedIndex to 0 over its default 0 raises no change
            // and would leave AboutContent empty.
            SetCurrentPage();
        }

        private void LoadDefaultItems()
        {
            AboutItems = new List<AboutListItem>
            {
                new AboutListItem(Resources.About, () => new ApplicationInformation()),
                new AboutListItem(Resources.ThirdPartySoftware, () => new NoticesControl()),
                new AboutListItem(Resources.EULA_txt, () => new EulaControl())
            };
        }

        private void LoadEmbeddedItems()
        {
            AboutItems = new List<AboutListItem>
            {
                new AboutListItem(Resources.About, () => new ApplicationInformation()),
                new AboutListItem(Resources.EULA_txt, () => new EulaControl())
            };
        }

        private void OnPropertyChanged(object s, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedIndex))
            {
                SetCurrentPage();
            }
        }

        private void SetCurrentPage()
        {
            // Each selection change calls the factory again, so returning to a page creates a
            // fresh control; a null factory gives null content.
            AboutContent = AboutItems[SelectedIndex].Page?.Invoke();
        }

        private void Close(Window window)
        {
            // The window arrives as the command parameter; a null parameter is ignored.
            window?.Close();
        }

        private void ClosingWindow()
        {
            // Outside command-line execution, closing only closes this window and the application
            // keeps running.
            if (_executionMode.IsCommandLineExecution)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
