/*
 * Wraps one SoftwareModel for display. It forwards every model property change under the same name
 * and recomputes the texts, visibility flags and command availability that depend on State and
 * Progress. ShowProgress is stored on the model, and the execute and modify commands stay disabled
 * while progress is shown and below 100. Release notes and the find-out-more text control a
 * details section that is absent, collapsed or expanded. It can also cancel the model's work and
 * navigate to the event viewer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using fennoren.asdu.common.Enums;
using fennoren.asdu.ui.Model;
using fennoren.asdu.ui.Properties;
using fennoren.sydavia.common.ui.Model;

namespace fennoren.asdu.ui.ViewModel
{
    public class SoftwareViewModel : ViewModelBase
    {
        private readonly SoftwareModel _model;

        public RelayCommand ExecuteCommand { get; }
        public RelayCommand ModifyCommand { get; }
        public RelayCommand CancelCommand { get; }
        public RelayCommand ViewEventsCommand { get; }

        public RelayCommand ExpandMoreDetailsCommand { get; }

        public SoftwareViewModel(SoftwareModel model, INavigationService navigationService)
        {
            _navigationService = navigationService;
            // With a null model, only the navigation service is stored; _model and every command
            // stay null.
            if (null == model)
            {
                return;
            }

            _model = model;
            _model.PropertyChanged += ModelOnPropertyChanged;
            ReleaseNotes = _model.ReleaseNotes;
            FindOutMore = _model.FindOutMoreContent;
            // Computed once here, so later State changes do not reorder the item.
            PrioritySortOrder = DeterminePrioritySortOrder();
            ModifyCommand = new RelayCommand(Modify, CanModify);
            ExecuteCommand = new RelayCommand(Execute, CanExecute);

            CancelCommand = new RelayCommand(Cancel);
            ViewEventsCommand = new RelayCommand(ViewEvents);
            ExpandMoreDetailsCommand = new RelayCommand(ExpandMoreDetails, CanExpandMoreDetails);
            // Progress is shown from the start if the model already reports some, for example 35
            // gives true and 0 gives false.
            ShowProgress = _model.Progress > 0;
        }

        /// <summary>
        /// Installed items get int.MaxValue and one fixed component id, compared
        /// case-insensitively, gets 0. Everything else gets 1000, so in an ascending sort that
        /// component comes first and installed items come last.
        /// </summary>
        private int DeterminePrioritySortOrder()
        {
            var ret = 1000;
            if (_model.State == SoftwareStates.Installed)
            {
                ret = int.MaxValue;
            }
            else if (_model.ComponentId.ToString().Equals("85b17352-82e5-46e9-9119-b0ffeb0c7df6", StringComparison.OrdinalIgnoreCase))
            {
                ret = 0;
            }

            return ret;
        }

        private bool _visible = true;
        private string _releaseNotes;
        private string _findOutMore;

        /// <summary>
        /// Null means there is nothing to expand. Any other call collapses the section to false, so
        /// setting either text folds an open section. Whitespace-only release notes count as empty,
        /// but whitespace-only find-out-more text does not.
        /// </summary>
        private void UpdateExpandFullDetaisView()
        {
            if (string.IsNullOrWhiteSpace(_releaseNotes) &&
                string.IsNullOrEmpty(_findOutMore))
            {
                ExpandFullDetailsView = null;
                return;
            }

            ExpandFullDetailsView = false;
        }

        /// <summary>
        /// Also requires non-blank release notes on the model itself, so find-out-more text alone
        /// does not enable expanding.
        /// </summary>
        public bool CanExpandMoreDetails => ExpandFullDetailsView != null && !string.IsNullOrWhiteSpace(_model.ReleaseNotes);

        private void ExpandMoreDetails()
        {
            if (ExpandFullDetailsView == null)
            {
                return;
            }

            // Toggles between false and true; the null state is never left through this method.
            ExpandFullDetailsView = !ExpandFullDetailsView.Value;
        }

        private void ViewEvents()
        {
            // Cancels first, then opens Configuration with the ViewEvents parameter, which the
            // configuration view's LoadedCommand uses to choose its starting page.
            Cancel();
            _navigationService.NavigateTo(NavigationConstants.Configuration, NavigationConstants.ViewEvents);
        }

        private bool CanExecute()
        {
            // The cast truncates, so 99.9 becomes 99 and the command stays disabled until progress
            // reaches a full 100.
            return (!ShowProgress || (int) _model.Progress == 100);
        }

        private bool CanModify()
        {
            return (!ShowProgress || (int) _model.Progress == 100);
        }

        private void Modify()
        {
            _model.Modify();
            // Re-queries the command and the Modifiable flag after the model acts.
            ModifyCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Modifiable));
        }

        private void Cancel()
        {
            _model.Cancel();
            // Hiding progress re-enables both commands, so both are re-queried.
            ShowProgress = false;
            ExecuteCommand.RaiseCanExecuteChanged();
            ModifyCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Modifiable));
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every model change is forwarded first under its own name, before any special
            // handling.
            RaisePropertyChanged(e.PropertyName);
            if (e.PropertyName.Equals(nameof(_model.Progress)))
            {
                // Below 100, the state is corrected. At 100 or more, progress hides unless error
                // text is present, so the progress area stays while an error shows.
                if (_model.Progress < 100)
                {
                    VerifyCorrectState(_model.Progress);
                    return;
                }

                if (!ShowErrorText)
                {
                    ShowProgress = false;
                }
                return;
            }

            if (e.PropertyName.Equals(nameof(_model.State)))
            {
                // Every flag and text derived from State is refreshed here.
                RaisePropertyChanged(nameof(State));
                RaisePropertyChanged(nameof(ActionText));
                RaisePropertyChanged(nameof(StatusText));
                RaisePropertyChanged(nameof(ActionAvailable));
                RaisePropertyChanged(nameof(Modifiable));
                RaisePropertyChanged(nameof(ShowStatus));
                RaisePropertyChanged(nameof(ShowActionStatus));
                RaisePropertyChanged(nameof(ShowErrorText));
                // CanExecuteChanged is raised on the UI thread, because this handler may run from
                // whichever thread changed the model.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ExecuteCommand.RaiseCanExecuteChanged();
                    ModifyCommand.RaiseCanExecuteChanged();
                });
                return;
            }

            // The model's ErrorText change also refreshes the derived ShowErrorText flag.
            if (e.PropertyName.Equals(nameof(ErrorText)))
            {
                RaisePropertyChanged(nameof(ShowErrorText));
            }
        }

        private void VerifyCorrectState(double currentProgress)
        {
            //This catches the rare case where we don't get all the needed update signals.
            switch (State)
            {
                // Progress below 100 while in Available or UpdateAvailable means work has started,
                // so the state is moved to Downloading or Updating and progress is shown. If the
                // model raises events for these writes, the handler runs again with a state that
                // matches neither case.
                case SoftwareStates.Available:
                    _model.State = SoftwareStates.Downloading;
                    ShowProgress = true;
                    _model.Progress =currentProgress;
                    break;
                case SoftwareStates.UpdateAvailable:
                    _model.State = SoftwareStates.Updating;
                    ShowProgress = true;
                    _model.Progress =currentProgress;
                    break;
            }
        }

        public Guid Id => _model.ComponentId;
        public string Title => _model.Title;
        public string Description => _model.Description;
        /// <summary>
        /// True only for an installed item the model marks modifiable, with no progress showing.
        /// </summary>
        public bool Modifiable => _model.Modifiable && State == SoftwareStates.Installed && !ShowProgress;
        public SoftwareStates State => _model.State;
        public string SoftwareType => _model.SoftwareType;
        public double Progress => _model.Progress;
        public string ErrorText => _model.ErrorText;
        /// <summary>
        /// Blank or whitespace error text counts as no error.
        /// </summary>
        public bool ShowErrorText => !string.IsNullOrWhiteSpace(_model.ErrorText);

        public string ReleaseNotes
        {
            get { return _releaseNotes; }
            set
            {
                // Set runs first, so the expand state is recomputed from the new text.
                Set(ref _releaseNotes, value);
                UpdateExpandFullDetaisView();
            }
        }

        public string FindOutMore
        {
            get { return _findOutMore; }
            set
            {
                Set(ref _findOutMore, value);
                UpdateExpandFullDetaisView();
            }
        }
        public string Company => _model.Company;
        public string Version => _model.Version;

        public bool Visible
        {
            get { return _visible; }
            set { Set(ref _visible, value); }
        }

        private bool? _expandFullDetailsView;
        private readonly INavigationService _navigationService;

        public bool? ExpandFullDetailsView
        {
            get { return _expandFullDetailsView; }
            set { Set(ref _expandFullDetailsView, value); }
        }

        public bool ShowProgress
        {
            // The flag lives on the model, and this setter raises no notification of its own.
            get { return _model.ShowProgress; }
            set { _model.ShowProgress = value; }
        }

        /// <summary>
        /// These four states offer a direct action; any other state hides the action.
        /// </summary>
        public bool ActionAvailable => State == SoftwareStates.Available || State == SoftwareStates.UpdateAvailable || State == SoftwareStates.RemovalAvailable || State == SoftwareStates.Downloaded;

        public string ActionText
        {
            get
            {
                // Available and every state not listed fall to the download text.
                switch (State)
                {
                    case SoftwareStates.UpdateAvailable:
                        return Resources.SoftwareViewModel_ActionText_Update;
                    case SoftwareStates.Downloaded:
                        return Resources.SoftwareViewModel_ActionText_Install;
                    case SoftwareStates.Installed:
                        return Resources.SoftwareViewModel_ActionText_Run;
                    default:
                        return Resources.SoftwareViewModel_ActionText_Download;
                }
            }
        }

        public string StatusText
        {
            get
            {
                // Updating shares the downloading text and Removing shares the installing text.
                // Other states return the literal "Unavailable" rather than a resource.
                switch (State)
                {
                    case SoftwareStates.Installed:
                        return Resources.SoftwarePageViewModel_StatusText_Installed;
                    case SoftwareStates.Updating:
                    case SoftwareStates.Downloading:
                        return Resources.SoftwarePageViewModel_StatusText_Downloading;
                    case SoftwareStates.Installing:
                    case SoftwareStates.Removing:
                        return Resources.SoftwarePageViewModel_StatusText_Installing;
                    default:
                        return "Unavailable";
                }
            }
        }

        /// <summary>
        /// The two flags differ only on State. For example, Downloading gives ActionAvailable false
        /// and Modifiable false, so ShowActionStatus is true. An installed, modifiable item shows
        /// neither.
        /// </summary>
        public bool ShowActionStatus => !ActionAvailable && !Modifiable && State != SoftwareStates.Installed;

        public bool ShowStatus => !ActionAvailable && !Modifiable && State == SoftwareStates.Installed;

        private void Execute()
        {
            // After the model runs, the command and the status text are refreshed.
            _model.Execute();
            ExecuteCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(StatusText));
        }

        /// <summary>
        /// Set once in the constructor from DeterminePrioritySortOrder.
        /// </summary>
        public int PrioritySortOrder { get; }
    }
}
