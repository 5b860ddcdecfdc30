/*
 * Drives the main window's three states, key signup, full account signup and completed, together
 * with close, minimize and the full signup command. The three boolean setters keep the states
 * exclusive: setting one to true forces the other two to false. The starting state comes from
 * whether the account service says signup is needed. In command-line execution, minimizing is
 * disabled and closing shuts down the whole application.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GarreNo.Enum;
using GarreNo.Interface;
using System.Windows;
using System.Windows.Input;

namespace GarreNo.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        private bool _isKeycodeSignupVisible;
        private bool _isFullAccountSigningUpVisible;
        private readonly IExecutionMode _executionMode;

        public MainViewModel(IAccountServiceProvider accountServiceProvider, IWindowLauncher windowLauncher, IExecutionMode accessMode)
        {
            _accountServiceProvider = accountServiceProvider;
            _windowLauncher = windowLauncher;
            _executionMode = accessMode;
            SignupCommand = new RelayCommand(Signup);
            if (accountServiceProvider.IsSignUpNeeded)
            {
                IsKeycodeSignupVisible = true;
            }
            else
            {
                IsFullAccountSignupVisible = true;
            }
        }

        public ICommand SignupCommand { get; }

        public ICommand CloseWindowCommand => new RelayCommand(Close);

        public ICommand MinimizeWindowCommand => new RelayCommand(Minimize, CanMinimize);

        private bool CanMinimize()
        {
            return !_executionMode.IsCommandLineExecution;
        }

        public bool DisableWindowMinimizing => _executionMode.IsCommandLineExecution;

        private void Minimize()
        {
            _windowLauncher.MinimizeMainWindow();
        }

        public ICommand ClosingWindowCommand => new RelayCommand(Closing);

        private void Close()
        {
            _windowLauncher.CloseMainWindow();
            // Outside command-line mode only the main window is closed, and the application keeps
            // running.
            if (_executionMode.IsCommandLineExecution)
            {
                Application.Current.Shutdown();
            }
        }

        private void Closing()
        {
            ViewModelLocator locator = new ViewModelLocator();
            locator.AccountView.ClearValidationErrors();
        }

        public bool IsKeycodeSignupVisible
        {
            get => _isKeycodeSignupVisible;
            set
            {
                // Set returns true only when the value changed, which ends the cascade. For
                // example, setting IsCompleted to true sets this flag to false; this setter then
                // skips the block because value is false, so nothing loops back.
                if (Set(ref _isKeycodeSignupVisible, value) && value)
                {
                    IsFullAccountSignupVisible = false;
                    IsCompleted = false;
                }
            }
        }

        private bool _isCompleted;

        public bool IsCompleted
        {
            get => _isCompleted;
            set
            {
                if (Set(ref _isCompleted, value) && value)
                {
                    IsKeycodeSignupVisible = false;
                    IsFullAccountSignupVisible = false;
                }
            }
        }

        public bool IsFullAccountSignupVisible
        {
            get => _isFullAccountSigningUpVisible;
            set
            {
                if (Set(ref _isFullAccountSigningUpVisible, value) && value)
                {
                    IsCompleted = false;
                    IsKeycodeSignupVisible = false;
                }
            }
        }

        private readonly IAccountServiceProvider _accountServiceProvider;
        private readonly IWindowLauncher _windowLauncher;

        private void Signup()
        {
            var locator = new ViewModelLocator();
            var accountViewModel = locator.AccountView;
            // The account view's save runs with true as its parameter, and success is judged
            // afterwards by IsReadOnly. Only on success is the window marked completed, signup
            // flagged as no longer needed, the displayed key refreshed and home navigation re-run.
            accountViewModel.SaveCommand.Execute(true);
            if (accountViewModel.IsReadOnly)
            {
                IsCompleted = true;
                _accountServiceProvider.IsSignUpNeeded = false;

                ViewModelLocator refreshLocator = new ViewModelLocator();
                refreshLocator.KeycodeView.RefreshBinding();
                refreshLocator.ControlView.NavigateToHomeCommand.Execute(null);
            }
        }
    }

}
