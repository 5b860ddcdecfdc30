/*
 * Hosts the content area of a control window and swaps it between home, settings and support views
 * through three commands. The home view depends on the account service: with no non-blank contact
 * key it shows the key entry view, otherwise the key display view. The constructor runs home
 * navigation once, so a view is set from the start.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GarreNo.Interface;
using GarreNo.View;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarreNo.ViewModel
{
    public class ControlViewModel : ViewModelBase
    {
        private UserControl currentView;
        private readonly IAccountServiceProvider accountInfoService;

        public UserControl CurrentView
        {
            get
            {
                return currentView;
            }
            set
            {
                Set(ref currentView, value);
            }
        }

        public ICommand NavigateToSettingsCommand { get; }

        public ICommand NavigateToSupportCommand { get; }

        public ICommand NavigateToHomeCommand { get; }

        public ControlViewModel(IAccountServiceProvider accountInfoService)
        {
            this.accountInfoService = accountInfoService;
            NavigateToHomeCommand = new RelayCommand(NavigateToHome);
            NavigateToSettingsCommand = new RelayCommand(NavigateToSettings);
            NavigateToSupportCommand = new RelayCommand(NavigateToSupport);
            NavigateToHome();
        }

        private void NavigateToSupport()
        {
            CurrentView = new SupportView();
        }

        private void NavigateToSettings()
        {
            CurrentView = new SettingsView();
        }

        private void NavigateToHome()
        {
            // The null-conditional treats missing account info the same as an empty or
            // whitespace-only key, and both lead to the entry view.
            if (string.IsNullOrWhiteSpace(accountInfoService.CurrentAccountInfo?.ContactKey))
            {
                CurrentView = new KeyCodeEntryView();
            }
            else
            {
                CurrentView = new KeyCodeView();
            }
        }
    }
}
