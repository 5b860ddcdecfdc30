/*
 * Lets the user type a key code and checks it with the account service. If the key is accepted, it
 * saves an opt-in message and moves the rest of the UI to the completed state. Validation results
 * are kept per property name and exposed through INotifyDataErrorInfo, so bound controls can show
 * the error text and clear it through the reset command. A separate command opens the full
 * registration window instead.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using IotMessages;
using GarreNo.Interface;
using GarreNo.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace GarreNo.ViewModel
{
    public class KeycodeEntryViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        private string _keycode;
        private readonly IAccountServiceProvider _accountInfoService;
        private readonly IWindowLauncher _windowLauncher;
        public string Keycode
        {
            get => _keycode;
            set => Set(ref _keycode, value);
        }

        /// <summary>
        /// Each command property builds a new RelayCommand on every read rather than caching one.
        /// </summary>
        public ICommand OpenJoinWindowCommand => new RelayCommand(OpenJoinWindow);

        public ICommand JoinCommand => new RelayCommand(Join);
        public ICommand ResetValidationErrorsCommand => new RelayCommand<string>(ClearValidationErrors);

        /// <summary>
        /// Maps a property name to its error messages. Only "Keycode" is written here, and
        /// HasErrors stays true while any entry remains.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>>
            _validationErrors = new Dictionary<string, ICollection<string>>();

        public KeycodeEntryViewModel(IAccountServiceProvider accountInfoService, IWindowLauncher windowLauncher)
        {
            _accountInfoService = accountInfoService;
            _windowLauncher = windowLauncher;
        }

        /// <summary>
        /// Only a failed check writes an entry; entries are removed only by ClearValidationErrors.
        /// ErrorsChanged is raised in both outcomes, so bindings query GetErrors again.
        /// </summary>
        private bool IsValidKeycode()
        {
            bool valid = true;
            if (!_accountInfoService.IsContactKeyValid(Keycode))
            {
                _validationErrors["Keycode"] = new List<string>() { Resources.InvalidCode };
                valid = false;
            }
            RaiseErrorsChanged("Keycode");
            return valid;
        }

        private void Join()
        {
            // After saving, the order is: mark the main view completed, make the key display
            // re-read CurrentAccountInfo, then re-run home navigation. Home navigation picks the
            // key display view once the account holds a non-blank key.
            if (IsValidKeycode())
            {
                _accountInfoService.Save(new OptInMessage()
                {
                    ContactKey = Keycode
                });

                ViewModelLocator locator = new ViewModelLocator();
                locator.MainView.IsCompleted = true;
                locator.KeycodeView.RefreshBinding();
                locator.ControlView.NavigateToHomeCommand.Execute(null);
            }
        }

        private void OpenJoinWindow()
        {
            ViewModelLocator locator = new ViewModelLocator();
            // Setting this flag to true also clears the key signup and completed flags through
            // MainViewModel's setters.
            locator.MainView.IsFullAccountSignupVisible = true;
            _windowLauncher.TryLaunchRegistration();
        }

        /// <summary>
        /// Raised when the validation errors of a property change
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns null rather than an empty sequence for a null or empty name, or for a property
        /// with no recorded errors.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (String.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
            {
                return null;
            }

            return _validationErrors[propertyName];
        }

        /// <summary>
        /// Method to clear the validation error for a property
        /// </summary>
        /// <param name="propertyName"></param>
        public void ClearValidationErrors(string propertyName)
        {
            // A null name is ignored without raising ErrorsChanged. Removing a name that has no
            // entry still raises it.
            if (propertyName != null)
            {
                _validationErrors.Remove(propertyName);
                RaiseErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// Property denoting if this viewmodel has any validation errors
        /// </summary>
        public bool HasErrors => _validationErrors.Count > 0;
    }
}
