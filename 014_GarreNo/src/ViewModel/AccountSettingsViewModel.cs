/*
 * Backs an account settings form: it loads the account service's current message into bindable
 * fields, validates them through INotifyDataErrorInfo, and writes them back on save. Each field
 * setter runs the rules registered for its property name in _validationRules and stores failures
 * in _validationErrors. That dictionary also holds a separate opt-in benefits message under
 * "IsOptIn". IsReadOnly drives the flow. While it is true, setters skip validation, and the form
 * reloads when the service reports a new CurrentAccountInfo. EnableEdit clears IsReadOnly after a
 * sync, and Save sets it again once VerifySettings passes and the message is stored.
 */
namespace GarreNo.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using System.Windows.Threading;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using IotMessages;
    using GarreNo.Interface;
    using GarreNo.Model;
    using GarreNo.Properties;
    using GarreNo.Services;
    using GarreNo.ValidationRules;

    public class AccountSettingsViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        private string _firstName;

        private string _lastName;

        private string _practiceName;

        private string _emailAddress;

        private string _phoneNumber;

        private bool _isOptIn;

        private string _streetAddress;

        private string _city;

        private string _stateProvidence;

        private string _country;

        private CountryComboItem _countrySelection;

        /// <summary>
        /// Maps each item's IsoTwoLetterCode to the item, so a stored country code can be turned
        /// back into a combo selection.
        /// </summary>
        private readonly Dictionary<string, CountryComboItem> _countrySelectionCollectionReverseLookup;

        private string _postalCode;

        private bool _isReadOnly;

        private bool _isEditingAllowed;

        /// <summary>
        /// Error messages per property name. HasErrors is true whenever any key is present,
        /// including the "IsOptIn" benefits entry, which no rule owns.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();

        /// <summary>
        /// For each property: a getter that reads its current value, and the rules run against that
        /// value in list order.
        /// </summary>
        private readonly Dictionary<string, Tuple<Func<object>,
            ICollection<IValidationRule>>> _validationRules = new Dictionary<string, Tuple<Func<object>, ICollection<IValidationRule>>>();

        private readonly IAccountServiceProvider _accountServices;

        private readonly IOnUiThread _onUiThread;

        /// <summary>
        /// The message being edited. It is whatever CurrentAccountInfo returned on the last load,
        /// or a new message with OptIn set when there was none. SaveSettings writes into it.
        /// </summary>
        private OptInMessage _optInInfo;

        public AccountSettingsViewModel(IAccountServiceProvider accountServices, IOnUiThread onUiThread,
            CountryCodeProvider countryCodeProvider)
        {
            _onUiThread = onUiThread;
            _accountServices = accountServices;
            // Subscribed before the first load, so later account changes can trigger reloads.
            accountServices.PropertyChanged += AccountServices_PropertyChanged;
            CountrySelectionCollection = new System.Collections.ObjectModel.ObservableCollection<CountryComboItem>(countryCodeProvider.CountryComboItems);
            // ToDictionary throws if two items share an IsoTwoLetterCode.
            _countrySelectionCollectionReverseLookup = countryCodeProvider.CountryComboItems.ToDictionary(i => i.IsoTwoLetterCode);
            // Rules must exist before LoadSettings, because in the no-account branch the Country
            // setter runs validation.
            BuildValidationRules();
            LoadSettings();
        }

        public string FirstName
        {
            get => _firstName;
            set
            {
                // Set returns false when the value is unchanged, so validation runs only on real
                // changes. CallerMemberName supplies "FirstName" as the rule key; the other text
                // fields follow the same pattern.
                if (Set<string>(ref _firstName, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                if (Set<string>(ref _lastName, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        public string PracticeName
        {
            get => _practiceName;
            set
            {
                if (Set<string>(ref _practiceName, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        public string EmailAddress
        {
            get => _emailAddress;
            set
            {
                if (Set<string>(ref _emailAddress, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (Set<string>(ref _phoneNumber, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        public bool IsOptIn
        {
            get => _isOptIn;

            set
            {
                // Turning opt-in off takes two steps. The first false, with no benefits message
                // showing, stores that message and flips the value back to true. A second false
                // while the message shows keeps false. Setting true takes no extra step.
                if (Set<bool>(ref _isOptIn, value) && !value)
                {
                    Set<bool>(ref _isOptIn, ShowBenefits(false));
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the value IsOptIn should take. That is the requested value when the benefits
        /// message is already present; otherwise it stores the message and returns true.
        /// </summary>
        private bool ShowBenefits(bool value)
        {
            if (IsBenefitsErrorShowing)
            {
                return value;
            }
            else
            {
                _validationErrors["IsOptIn"] = new List<string> { Resources.BenefitsOfLoggingText };
                return true;
            }
        }

        /// <summary>
        /// Raises ErrorsChanged only when an entry was actually removed.
        /// </summary>
        private void ClearBenefitsError()
        {
            if (_validationErrors.Remove("IsOptIn"))
            {
                RaiseErrorsChanged("IsOptIn");
            }
        }

        public bool IsBenefitsErrorShowing => _validationErrors.ContainsKey("IsOptIn");

        public string StreetAddress
        {
            get => _streetAddress;
            set
            {
                if (Set<string>(ref _streetAddress, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        public string City
        {
            get => _city;
            set
            {
                if (Set<string>(ref _city, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        public string StateProvidence
        {
            get => _stateProvidence;
            set
            {
                if (Set<string>(ref _stateProvidence, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        public string Country
        {
            get => _country;
            set
            {
                if (Set<string>(ref _country, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<CountryComboItem> CountrySelectionCollection { get; private set; }

        public CountryComboItem CountrySelection
        {
            get => _countrySelection;
            set
            {
                // Country follows the selection, and its setter runs the Country rules; a null
                // selection clears Country.
                if (Set(ref _countrySelection, value))
                {
                    // Country setter validates the new code unless IsReadOnly is set.
                    Country = _countrySelection?.IsoTwoLetterCode;
                }
            }
        }

        public string PostalCode
        {
            get => _postalCode;
            set
            {
                if (Set<string>(ref _postalCode, value))
                {
                    ValidatePropertyRules();
                }
            }
        }

        /// <summary>
        /// Changing this runs no validation. While it is true, every field setter skips its rules.
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => Set<bool>(ref _isReadOnly, value);
        }

        /// <summary>
        /// Each read builds a new command instance; the same holds for the other commands here.
        /// </summary>
        public ICommand EnableEditCommand => new RelayCommand(EnableEdit);

        /// <summary>
        /// The parameter says whether the account is new, which adds keycode generation before
        /// storing. The command can run only while editing and with no errors, the benefits message
        /// included.
        /// </summary>
        public ICommand SaveCommand => new RelayCommand<bool>(Save, _ => !IsReadOnly && !HasErrors);

        public ICommand CancelCommand => new RelayCommand(CancelChanges, () => !IsReadOnly);

        public ICommand AllowDataCollectionCommand
        {
            get
            {
                return new RelayCommand<bool>(allow =>
                {
                    // The setter runs first, so a benefits message it stores for a first false is
                    // removed right after. For example, false with no message showing leaves
                    // IsOptIn true and no message.
                    IsOptIn = allow;
                    ClearBenefitsError();
                });
            }
        }

        public bool IsEditingAllowed
        {
            get => _isEditingAllowed;
            set => Set<bool>(ref _isEditingAllowed, value);
        }

        private void AccountServices_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reloads only in read-only mode, so an edit in progress is not overwritten. The
            // handler runs on whatever thread raised the event, so Run moves the reload onto the
            // UI thread.
            if (e.PropertyName == "CurrentAccountInfo" && IsReadOnly)
            {
                _onUiThread.Run(LoadSettings, DispatcherPriority.Normal);
            }
        }

        private void BuildValidationRules()
        {
            // Error labels come from UI resource strings, with underscores (WPF access-key
            // markers) removed and asterisks trimmed; for example, "_City*" becomes "City". The
            // first five entries trim only trailing asterisks. Dictionary.Add throws if a property
            // is registered twice.
            string fieldName = Resources.PracticeName.Replace("_", "").TrimEnd('*');
            _validationRules.Add(nameof(PracticeName),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => PracticeName,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 64 }
                }));

            fieldName = Resources.FirstNameLabel.Replace("_", "").TrimEnd('*');
            _validationRules.Add(nameof(FirstName),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => FirstName,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 256 }
                }));

            fieldName = Resources.LastNameLabel.Replace("_", "").TrimEnd('*');
            _validationRules.Add(nameof(LastName),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => LastName,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 256 }
                }));

            fieldName = Resources.EMailLabel.Replace("_", "").TrimEnd('*');
            _validationRules.Add(nameof(EmailAddress),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => EmailAddress,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 320 },
                    new EmailValidationRule()
                }));

            fieldName = Resources.PhoneLabel.Replace("_", "").TrimEnd('*');
            _validationRules.Add(nameof(PhoneNumber),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => PhoneNumber,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 17 },
                    new PhoneNumberValidationRule()
                }));

            fieldName = Resources.AddressLabel.Replace("_", "").Trim('*');
            _validationRules.Add(nameof(StreetAddress),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => StreetAddress,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 256 }
                }));

            fieldName = Resources.CityLabel.Replace("_", "").Trim('*');
            _validationRules.Add(nameof(City),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => City,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 256 }
                }));

            fieldName = Resources.PostalCodeLabel.Replace("_", "").Trim('*');
            _validationRules.Add(nameof(PostalCode),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => PostalCode,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 20 }
                }));

            fieldName = Resources.StateLabel.Replace("_", "").Trim('*');
            _validationRules.Add(nameof(StateProvidence),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => StateProvidence,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 256 }
                }));

            fieldName = Resources.CountryLabel.Replace("_", "").Trim('*');
            // Country holds the two-letter ISO code of the selected combo item, which matches the
            // length cap of 2.
            _validationRules.Add(nameof(Country),
                new Tuple<Func<object>, ICollection<IValidationRule>>(() => Country,
                new List<IValidationRule>
                {
                    new RequiredValidationRule { FieldName = fieldName },
                    new StringLengthValidationRule { FieldName = fieldName, MaxLength = 2 }
                }));
        }

        /// <summary>
        /// A read-only reload skips per-field validation, so VerifySettings afterwards recomputes
        /// every rule and raises ErrorsChanged for each. This replaces messages left over from
        /// editing.
        /// </summary>
        private void CancelChanges()
        {
            Keyboard.ClearFocus();
            ClearBenefitsError();
            LoadSettings();
            VerifySettings();
        }

        private void LoadSettings()
        {
            _optInInfo = _accountServices.CurrentAccountInfo;

            if (_optInInfo != null)
            {
                // Read-only is set before fields are assigned, so their setters skip validation
                // during the load.
                IsReadOnly = true;

                PracticeName = _optInInfo.PracticeName;

                FirstName = _optInInfo.ContactFirstName;
                LastName = _optInInfo.ContactLastName;

                // When both name parts are blank they are derived from ContactName, split at the
                // first space. For example, "Jo Van Dyke" gives "Jo" and "Van Dyke"; a single word
                // goes to LastName only.
                if (string.IsNullOrWhiteSpace(FirstName) && string.IsNullOrWhiteSpace(LastName) && !string.IsNullOrWhiteSpace(_optInInfo.ContactName))
                {
                    var words = _optInInfo.ContactName.Split(new[] { ' ' }, 2);

                    if (words.Length == 2)
                    {
                        FirstName = words[0];
                        LastName = words[1];
                    }
                    else
                    {
                        LastName = _optInInfo.ContactName;
                    }
                }

                EmailAddress = _optInInfo.ContactEmail;
                PhoneNumber = _optInInfo.ContactPhone;

                StreetAddress = _optInInfo.Address;
                City = _optInInfo.City;
                StateProvidence = _optInInfo.State;
                PostalCode = _optInInfo.Zip;

                TryCountrySelection(_optInInfo.Country);

                // Writes the field directly and raises IsOptIn's change. This bypasses the setter,
                // so a loaded false is not flipped back by the benefits logic.
                Set(ref _isOptIn, _optInInfo.OptIn, nameof(IsOptIn));

                IsEditingAllowed = AllowEditing();
            }
            else
            {
                // With no account yet, the form opens editable with opt-in on. Because IsReadOnly
                // is false here, the Country setter validates during TryCountrySelection.
                IsEditingAllowed = false;
                IsReadOnly = false;

                _optInInfo = new OptInMessage
                {
                    OptIn = true
                };

                // The setter receives true, so no benefits step applies.
                IsOptIn = _optInInfo.OptIn;

                TryCountrySelection(_optInInfo.Country);
            }
        }

        private void TryCountrySelection(string countryCode)
        {
            // Falls back to the current region's code; if that is also absent, selection stays
            // null. A null countryCode goes straight to the fallback.
            CountryComboItem selection = null;
            if (countryCode == null || !_countrySelectionCollectionReverseLookup.TryGetValue(countryCode, out selection))
            {
                _countrySelectionCollectionReverseLookup.TryGetValue(RegionInfo.CurrentRegion.TwoLetterISORegionName, out selection);
            }

            CountrySelection = selection;
        }

        /// <summary>
        /// Stores the settings only if every rule passes and no benefits message shows; otherwise
        /// the form stays editable. The wait cursor is cleared in finally even if a service call
        /// throws.
        /// </summary>
        private void Save(bool newAccount = false)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Clearing focus lets a field whose binding updates on lost focus push its text
                // before VerifySettings reads it.
                Keyboard.ClearFocus();

                if (VerifySettings())
                {
                    IsEditingAllowed = true;

                    // Fields are copied into _optInInfo before GenerateKeycode, so the keycode
                    // call sees the entered values.
                    SaveSettings();

                    if (newAccount)
                    {
                        _accountServices.GenerateKeycode(_optInInfo);
                    }

                    _accountServices.Save(_optInInfo);

                    // Reached only if the service calls returned without throwing.
                    IsReadOnly = true;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Rechecks every registered property, notifies each, then reports the overall result. The
        /// rules do not touch the "IsOptIn" entry, so a showing benefits message still makes this
        /// return false.
        /// </summary>
        public bool VerifySettings()
        {
            ValidateAllRules();

            RaiseErrorValidationChanges();

            return !HasErrors;
        }

        private void ValidatePropertyRules([CallerMemberName] string propertyName = null)
        {
            // No checks run while read-only, which covers loads from the account message.
            if (IsReadOnly || propertyName is null)
            {
                return;
            }

            if (_validationRules.TryGetValue(propertyName, out var rulesTuple))
            {
                ValidateProperty(propertyName, rulesTuple);

                // Raised even when the property's errors did not change.
                RaiseErrorsChanged(propertyName);

                ((RelayCommand<bool>)SaveCommand).RaiseCanExecuteChanged();
            }
        }

        private void ValidateAllRules()
        {
            foreach (KeyValuePair<string, Tuple<Func<object>, ICollection<IValidationRule>>> rule in _validationRules)
            {
                ValidateProperty(rule.Key, rule.Value);
            }
        }

        /// <summary>
        /// Drops the property's old errors, then runs every rule against the getter's value and
        /// collects each failure's message in rule order. A null result counts as passing.
        /// </summary>
        private void ValidateProperty(string propertyName, Tuple<Func<object>, ICollection<IValidationRule>> rulesTuple)
        {
            _ = _validationErrors.Remove(propertyName);

            foreach (IValidationRule item in rulesTuple.Item2)
            {
                var validationResult = item.Validate(rulesTuple.Item1(), CultureInfo.CurrentUICulture);

                if (validationResult?.IsValid == false)
                {
                    if (!_validationErrors.TryGetValue(propertyName, out var errors))
                    {
                        // ErrorContent that is not a string is stored as null.
                        _validationErrors[propertyName] = new List<string> { validationResult.ErrorContent as string };
                    }
                    else
                    {
                        errors.Add(validationResult.ErrorContent as string);
                    }
                }
            }
        }

        private void RaiseErrorValidationChanges()
        {
            // Only rule keys are notified. The "IsOptIn" entry is reported separately by
            // ClearBenefitsError.
            foreach (string propertyName in _validationRules.Keys)
            {
                RaiseErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// Copies every field into _optInInfo and stamps it with local time. ContactName joins the
        /// parts with one space, so "Jo" and "Van Dyke" give "Jo Van Dyke", which LegalRepName then
        /// copies.
        /// </summary>
        private void SaveSettings()
        {
            _optInInfo.Date = DateTime.Now;
            _optInInfo.PracticeName = PracticeName;
            _optInInfo.ContactName = FirstName + " " + LastName;
            _optInInfo.ContactFirstName = FirstName;
            _optInInfo.ContactLastName = LastName;
            _optInInfo.ContactEmail = EmailAddress;
            _optInInfo.ContactPhone = PhoneNumber;
            _optInInfo.Address = StreetAddress;
            _optInInfo.City = City;
            _optInInfo.State = StateProvidence;
            _optInInfo.Zip = PostalCode;
            _optInInfo.Country = Country;
            _optInInfo.OptIn = IsOptIn;
            _optInInfo.LegalRepName = _optInInfo.ContactName;
        }

        /// <summary>
        /// True when PracticeName and PhoneNumber are filled, and either both name parts are filled
        /// or ContactName equals LastName. The second case is the single-word name LoadSettings
        /// produces. &amp;&amp; binds tighter than ||, so the two name tests form one group.
        /// </summary>
        private bool AllowEditing()
        {
            return !string.IsNullOrWhiteSpace(PracticeName) &&
                (!string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName) || _optInInfo.ContactName == LastName) &&
                !string.IsNullOrWhiteSpace(PhoneNumber);
        }

        /// <summary>
        /// Syncs account settings on the UI thread, then leaves read-only mode in finally, so
        /// editing unlocks even when the sync throws. Does nothing when no UI-thread runner was
        /// given.
        /// </summary>
        public void EnableEdit()
        {
            _onUiThread?.Run(() =>
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    _accountServices.SyncAccountSettings();
                }
                finally
                {
                    IsReadOnly = false;
                    Mouse.OverrideCursor = null;
                }
            }, DispatcherPriority.Normal);
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            // Copying the delegate first keeps an unsubscribe between the null check and the call
            // from causing a null invoke.
            var handler = ErrorsChanged;
            handler?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns null for a null or empty name and for properties without errors; there are no
        /// object-level errors.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName)
                ? null
                : _validationErrors[propertyName];
        }

        /// <summary>
        /// Empties all errors, the benefits entry included, and notifies every rule key.
        /// </summary>
        public void ClearValidationErrors()
        {
            _validationErrors.Clear();
            foreach (var prop in _validationRules.Keys)
            {
                RaiseErrorsChanged(prop);
            }

            ClearBenefitsError();
        }

        public void ClearValidationErrors(string propertyName)
        {
            // A null name is ignored. Otherwise the property is notified even if it had no errors.
            if (propertyName != null)
            {
                _ = _validationErrors.Remove(propertyName);
                RaiseErrorsChanged(propertyName);
            }
        }

        public bool HasErrors => _validationErrors.Count > 0;
    }
}
