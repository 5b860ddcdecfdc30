using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using fennoren.asdu.common.Enums;

namespace fennoren.asdu.ui.Model
{
    /// <summary>
    /// One software component as the service reports it. Execute, Modify and Cancel go to the
    /// service through the provider's hub messages; an installed component is run instead.
    /// </summary>
    public class SoftwareModel : INotifyPropertyChanged
    {
        private readonly ISoftwareProvider _provider;
        private string _title;
        private string _description;
        private string _releaseNotes;
        private string _findOutMoreContent;
        private SoftwareStates _state;
        private Guid _componentId;
        private string _executable;
        private string _softwareType;
        private string _company;
        private string _version;
        private bool _modifiable;
        private Guid _actionId;
        private bool _showProgress;
        private string _errorText;
        private double _progress;

        public SoftwareModel(ISoftwareProvider provider)
        {
            _provider = provider;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get => _title; set => Set(ref _title, value); }
        public string Description { get => _description; set => Set(ref _description, value); }
        public string ReleaseNotes { get => _releaseNotes; set => Set(ref _releaseNotes, value); }
        public string FindOutMoreContent { get => _findOutMoreContent; set => Set(ref _findOutMoreContent, value); }
        public SoftwareStates State { get => _state; set => Set(ref _state, value); }
        public Guid ComponentId { get => _componentId; set => Set(ref _componentId, value); }
        public string Executable { get => _executable; set => Set(ref _executable, value); }
        public string SoftwareType { get => _softwareType; set => Set(ref _softwareType, value); }
        public string Company { get => _company; set => Set(ref _company, value); }
        public string Version { get => _version; set => Set(ref _version, value); }
        public bool Modifiable { get => _modifiable; set => Set(ref _modifiable, value); }
        public Guid ActionId { get => _actionId; set => Set(ref _actionId, value); }
        public bool ShowProgress { get => _showProgress; set => Set(ref _showProgress, value); }
        public string ErrorText { get => _errorText; set => Set(ref _errorText, value); }
        public double Progress { get => _progress; set => Set(ref _progress, value); }

        /// <summary>
        /// Installed runs the executable; Downloaded asks for the install; any other state asks
        /// for the download.
        /// </summary>
        public void Execute()
        {
            switch (State)
            {
                case SoftwareStates.Installed:
                    try
                    {
                        // UseShellExecute lets the shell open the path. The working directory is
                        // the executable's own folder, so relative paths it uses resolve there.
                        // GetDirectoryName gives null for a root path, and the empty fallback then
                        // means the current directory.
                        Process.Start(new ProcessStartInfo(Executable) { UseShellExecute = true, WorkingDirectory = Path.GetDirectoryName(Executable) ?? "" });
                    }
                    catch (Exception e)
                    {
                        // A start that fails, such as a missing file or no program to open it, is
                        // shown through ErrorText and not thrown to the UI caller.
                        ErrorText = e.Message;
                    }
                    break;
                case SoftwareStates.Downloaded:
                    // With no provider, Execute does nothing for this state and for the default
                    // one.
                    _provider?.BeginSoftwareAction(ComponentId, Version, SoftwareTaskTypes.Install);
                    break;
                // Every state other than Installed and Downloaded starts a download, including any
                // state added to SoftwareStates later.
                default:
                    _provider?.BeginSoftwareAction(ComponentId, Version, SoftwareTaskTypes.Download);
                    break;
            }
        }

        /// <summary>
        /// Runs the installer of an installed component again, which offers its modify options.
        /// </summary>
        public void Modify()
        {
            _provider?.BeginSoftwareAction(ComponentId, Version, SoftwareTaskTypes.Install);
        }

        /// <summary>
        /// Cancels the running action; without one there is nothing to cancel.
        /// </summary>
        public void Cancel()
        {
            // Guid.Empty means no action is running, so nothing is sent to the provider.
            if (ActionId == Guid.Empty)
                return;
            _provider?.CancelSoftwareAction(ActionId);
            // Cleared right after the request, so a second Cancel sends nothing.
            ActionId = Guid.Empty;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values raise no PropertyChanged. The static Equals also treats two null
            // strings as equal.
            if (Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
