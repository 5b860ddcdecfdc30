/*
 * Keeps the UI's software list in step with a service reached through the message hub, and turns
 * UI requests into hub messages. Incoming messages are dispatched by name through the Messages
 * table to handlers that update SoftwareModel entries in _software and raise
 * SoftwareUpdatedEventHandler. Connecting or reconnecting asks for the full component list, and
 * disconnecting clears IsAvailable. Notifications become taskbar balloons on the WPF dispatcher,
 * and clicking one sends a follow-up action. An update check can block on _updateCheckEvent until
 * the next full list arrives, and run-installation commands launch a certificate-checked installer
 * elevated, then send a CheckInstalled request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using H.NotifyIcon;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.contract;
using fennoren.asdu.contract.v1;
using fennoren.asdu.ui.Properties;
using fennoren.asdu.ui.View;
using fennoren.asdu.ui.ViewModel;
using fennoren.sydavia.common;
using MessageHubAgent;
using MessageHubAgent.Interfaces;
using MessageHubAgent.Messaging;
using MessageHubCommon;

namespace fennoren.asdu.ui.Model
{
    public class SoftwareProvider : MessageAgentBase, ISoftwareProvider
    {
        /// <summary>
        /// The handlers index this dictionary directly, so a message whose Id is not present makes
        /// the indexer throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, SoftwareModel> _software;
        private readonly CertificateChecker _certChecker = new CertificateChecker();
        /// <summary>
        /// Looked up from the application resource "NotifyIcon" the first time a balloon is shown,
        /// and used again by balloon clicks for Updater notifications.
        /// </summary>
        private TaskbarIcon _notifyIcon;

        public bool IsAvailable
        {
            get => _isAvailable;
            // Raises PropertyChanged only when the value actually changes, so repeated connects or
            // notifications cause no extra change events.
            private set
            {
                if (_isAvailable == value) return;
                _isAvailable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When false, NotificationMessage returns before decoding anything, so no balloon appears
        /// and IsAvailable is not touched.
        /// </summary>
        public bool SendNotifications { get; set; } = true;

        public EventHandler<SoftwareListUpdateEventArg> SoftwareUpdatedEventHandler { get; set; }

        protected override Dictionary<string, Func<MessageParams, HubMessageBase>> Messages { get; }

        /// <summary>
        /// Set by FullComponentListReceived and waited on by CheckForUpdates when it is asked to
        /// wait.
        /// </summary>
        private readonly AutoResetEvent _updateCheckEvent;
        private bool _isAvailable;

        public SoftwareProvider(IMessageClientFactory clientFactory, string name) :
            base(clientFactory, new AgentConfiguration(name), new Logger(typeof(SoftwareProvider)))
        {
            _software = new Dictionary<string, SoftwareModel>();
            Name = name;
            // Starts signalled. CheckForUpdates resets it before sending, so only a list that
            // arrives after the request releases the wait.
            _updateCheckEvent = new AutoResetEvent(true);

            // Maps each incoming hub message name to its handler. Every handler decodes its own
            // message and returns null.
            Messages = new Dictionary<string, Func<MessageParams, HubMessageBase>>
            {
                { "getfullcomponentlistresponse", FullComponentListReceived },
                { "componentlistupdated", ComponentListUpdated },
                { "beginsoftwareactionresponse", SoftwareActionResponse },
                { "softwareprogress", SoftwareProgress },
                { "softwarestatechanged", SoftwareStateChanged },
                { "softwareactionerror", SoftwareActionError },
                { "notificationmessage", NotificationMessage },
                { "runinstallation", RunInstaller },
            };

            // Called last, after the handler table is filled, so the table is in place when the
            // connection starts. OnConnected then requests the full list.
            ConnectAsync();
        }

        /// <summary>
        /// Starts the file named in the command through the shell with the "runas" verb, which
        /// requests elevation. If the certificate check fails or the start throws, the catch block
        /// still sends a CheckInstalled request for the component and then logs the error.
        /// </summary>
        private HubMessageBase RunInstaller(MessageParams mp)
        {
            var msg = mp.GetMessage<RunInstallationCommandMsgV1>();
            var p = new Process
            {
                StartInfo = {
                    UseShellExecute = true,
                    Verb = "runas",
                    Arguments = msg.Arguments,
                    WorkingDirectory = Path.GetDirectoryName(msg.File) ?? "",
                    FileName = msg.File,
                },
                EnableRaisingEvents = true
            };
            try
            {
                // The check runs before Start, and an invalid certificate is raised as an
                // exception so that it follows the same catch path as a failed launch.
                if (!_certChecker.IsCertificateValid(new[] { msg.File }))
                    throw new Exception(Resources.SoftwareProvider_RunInstaller_Invalid_signing_certificate_);

                Logger.Info("Running installer " + p.StartInfo.FileName + " " + p.StartInfo.Arguments);
                p.Start();
                // Blocks this handler until the installer exits, then WaitForInstaller sends the
                // CheckInstalled request itself.
                WaitForInstaller(msg);
            }
            catch (Exception e)
            {
                CheckForComponentInstalled(msg.ComponentId, msg.ComponentVersion);
                Logger.Error(e.Message + "\r\n" + e.StackTrace);
            }
            return null;
        }

        public override string Name { get; }

        #region Message Handlers

        /// <summary>
        /// Handles the reply to GetFullComponentsListMsgV1. Besides merging the list, it signals
        /// _updateCheckEvent, which is the only thing that ends a waiting CheckForUpdates call.
        /// </summary>
        private HubMessageBase FullComponentListReceived(MessageParams mp)
        {
            UpdateSoftwareList(mp.GetMessage<GetFullComponentsListResponseMsgV1>().Components);
            _updateCheckEvent.Set();
            return null;
        }

        /// <summary>
        /// Pushed updates go through the same merge as a full list, but they leave
        /// _updateCheckEvent untouched.
        /// </summary>
        private HubMessageBase ComponentListUpdated(MessageParams mp)
        {
            UpdateSoftwareList(mp.GetMessage<ComponentListUpdateMsgV1>().Components);
            return null;
        }

        /// <summary>
        /// Stores the action id the service assigned, turns on the progress display and copies any
        /// error text from the response.
        /// </summary>
        private HubMessageBase SoftwareActionResponse(MessageParams mp)
        {
            var m = mp.GetMessage<BeginSoftwareActionResponseMsgV1>();
            _software[m.Id].ActionId = m.ActionId;
            _software[m.Id].ShowProgress = true;
            _software[m.Id].ErrorText = m.ErrorMessage;
            return null;
        }

        /// <summary>
        /// Every progress report also clears ErrorText, so an earlier error disappears once
        /// progress arrives.
        /// </summary>
        private HubMessageBase SoftwareProgress(MessageParams mp)
        {
            var m = mp.GetMessage<SoftwareProgressMsgV1>();
            _software[m.Id].ActionId = m.ActionId;
            _software[m.Id].ShowProgress = true;
            _software[m.Id].Progress = m.Percent;
            _software[m.Id].ErrorText = string.Empty;
            return null;
        }

        /// <summary>
        /// This is the only per-component handler that raises SoftwareUpdatedEventHandler. The
        /// action, progress and error handlers change SoftwareModel properties without raising it.
        /// </summary>
        private HubMessageBase SoftwareStateChanged(MessageParams mp)
        {
            var msg = mp.GetMessage<SoftwareStateChangedMsgV1>();
            _software[msg.Id].State = msg.State;
            NotifySoftwareUpdated(SoftwareListUpdateType.State);
            return null;
        }

        private void NotifySoftwareUpdated(SoftwareListUpdateType updateType)
        {
            SoftwareUpdatedEventHandler?.Invoke(this, new SoftwareListUpdateEventArg { UpdateType = updateType });
        }

        /// <summary>
        /// Appends the resource text to the service's message before storing the result as
        /// ErrorText.
        /// </summary>
        private HubMessageBase SoftwareActionError(MessageParams mp)
        {
            var msg = mp.GetMessage<SoftwareActionErrorMessageV1>();
            _software[msg.Id].ErrorText = msg.ErrorMessage + Resources.SoftwareProvider_SoftwareActionError____see_event_viewer_for_details;
            return null;
        }

        /// <summary>
        /// An UpdateCheckFailed notification only raises the matching event and shows no balloon.
        /// </summary>
        private HubMessageBase NotificationMessage(MessageParams mp)
        {
            if (!SendNotifications)
                return null;

            var notification = mp.GetMessage<NotificationMsgV1>();

            // Dispatcher.Invoke runs the block synchronously on the UI thread, which is required
            // because it creates WPF controls and uses the notify icon. Any notification that
            // reaches this point also sets IsAvailable.
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsAvailable = true;
                if (notification.NextTask == SoftwareTaskTypes.UpdateCheckFailed)
                {
                    NotifySoftwareUpdated(SoftwareListUpdateType.UpdateCheckFailed);
                    return;
                }

                var vm = new NotificationControlViewModel
                {
                    Title = notification.Title,
                    Message = notification.NotificationMessage,
                    Type = notification.NotificationType
                };
                var notif = new NotificationControl { DataContext = vm };
                // A click on an Updater notification runs the notify icon's double-click command.
                // Any other notification sends a BeginSoftwareAction for its component, using
                // NextTask as the action.
                notif.MouseLeftButtonUp += (o, args) =>
                {
                    if (notification.NextTask == SoftwareTaskTypes.Updater)
                    {
                        _notifyIcon.DoubleClickCommand?.Execute(null);
                        return;
                    }

                    var message = new BeginSoftwareActionMsgV1
                    {
                        ComponentId = notification.ComponentId,
                        ComponentVersion = notification.ComponentVersion,
                        ActionType = notification.NextTask
                    };

                    // For InstallOrRepair the next state depends on the current one:
                    // AvailableForDownload leads to UpdateReadyToInstall, and Downloaded leads to
                    // ReadyToInstall. Any other state leaves NextSoftwareState unset.
                    if (notification.NextTask == SoftwareTaskTypes.InstallOrRepair)
                    {
                        switch (_software[message.Id].State)
                        {
                            case SoftwareStates.AvailableForDownload:
                                message.NextSoftwareState = SoftwareStates.UpdateReadyToInstall;
                                break;
                            case SoftwareStates.Downloaded:
                                message.NextSoftwareState = SoftwareStates.ReadyToInstall;
                                break;
                        }
                    }
                    SendMessage(message);
                };

                if (_notifyIcon == null)
                    _notifyIcon = (TaskbarIcon)Application.Current.FindResource("NotifyIcon");
                // Shows the balloon with a fade animation and a 4000 millisecond timeout.
                _notifyIcon?.ShowCustomBalloon(notif, System.Windows.Controls.Primitives.PopupAnimation.Fade, 4000);
            });
            return null;
        }
        #endregion

        /// <summary>
        /// Every new connection asks for the full list, and the reply is handled by
        /// FullComponentListReceived.
        /// </summary>
        protected override void OnConnected()
        {
            base.OnConnected();

            SendMessage(new GetFullComponentsListMsgV1());
            IsAvailable = true;
        }

        /// <summary>
        /// Does the same as OnConnected, so the list is rebuilt after a dropped connection.
        /// </summary>
        protected override void OnReconnected()
        {
            base.OnReconnected();

            SendMessage(new GetFullComponentsListMsgV1());
            IsAvailable = true;
        }

        protected override void OnDisconnected()
        {
            base.OnDisconnected();
            IsAvailable = false;
        }

        /// <summary>
        /// Existing entries are updated in place, which keeps the same SoftwareModel instances. New
        /// entries are created with this provider as owner, and null strings become empty strings.
        /// </summary>
        private void UpdateSoftwareList(IEnumerable<SoftwareComponent> components)
        {
            // Materialised once because the components are walked twice, first by the merge loop
            // and then by the removal check.
            var componentList = components.ToList();
            foreach (var comp in componentList)
            {
                if (_software.ContainsKey($"{comp.ComponentId}_{comp.Version}"))
                {
                    _software[comp.Id].ComponentId = comp.ComponentId;
                    _software[comp.Id].Title = comp.Title ?? string.Empty;
                    _software[comp.Id].Description = comp.Description ?? string.Empty;
                    _software[comp.Id].Executable = comp.FileName ?? string.Empty;
                    _software[comp.Id].State = comp.State;
                    _software[comp.Id].SoftwareType = comp.Type;
                    _software[comp.Id].FindOutMoreContent = comp.FindOutMore;
                    _software[comp.Id].ReleaseNotes = comp.ReleaseNotes;
                    _software[comp.Id].Company = comp.Company ?? string.Empty;
                    _software[comp.Id].Version = comp.Version ?? string.Empty;
                    _software[comp.Id].Modifiable = comp.Modifiable;
                }
                else
                {
                    _software[comp.Id] = new SoftwareModel(this)
                    {
                        ComponentId = comp.ComponentId,
                        Title = comp.Title ?? string.Empty,
                        Description = comp.Description ?? string.Empty,
                        Executable = comp.FileName ?? string.Empty,
                        State = comp.State,
                        SoftwareType = comp.Type,
                        FindOutMoreContent = comp.FindOutMore,
                        ReleaseNotes = comp.ReleaseNotes,
                        Company = comp.Company ?? string.Empty,
                        Version = comp.Version ?? string.Empty,
                        Modifiable = comp.Modifiable,
                    };
                }
            }

            // Keys to drop are collected first and removed in a separate loop, so the Keys
            // collection is not changed while it is being enumerated.
            var removeList = new List<string>();
            foreach (var key in _software.Keys)
            {
                // A key is kept only if some incoming component formats to the same string of
                // ComponentId, underscore and Version. For example, a component with Version 2.0
                // keeps the key built from its id followed by "_2.0". An empty incoming list
                // removes every entry.
                if (componentList.All(c => $"{c.ComponentId}_{c.Version}" != key))
                    removeList.Add(key);
            }

            foreach (var removeKey in removeList)
            {
                _software.Remove(removeKey);
            }

            // Raised after every merge, even when entries were only updated or removed.
            NotifySoftwareUpdated(SoftwareListUpdateType.Add);
        }

        public IEnumerable<SoftwareModel> GetSoftware()
        {
            // Returns the dictionary's live Values view rather than a copy, so later merges show
            // through it.
            return _software.Values;
        }

        /// <summary>
        /// With waitOnResponse false, IsAvailable is first refreshed from whether the service
        /// process is running; with true, the current value is used as it stands. If unavailable,
        /// only UpdateCheckFailed is raised and nothing is sent. Otherwise UpdateCheck is raised, a
        /// CheckForUpdates action is sent, and in waiting mode the call blocks until a full list
        /// arrives or 30000 ms pass, which throws TimeoutException.
        /// </summary>
        public void CheckForUpdates(bool waitOnResponse)
        {
            if (!waitOnResponse)
                IsAvailable = CheckServiceRunning();
            if (IsAvailable)
            {
                NotifySoftwareUpdated(SoftwareListUpdateType.UpdateCheck);

                // Reset before sending, so that a response arriving at once is not lost.
                _updateCheckEvent.Reset();
                SendMessage(new BeginSoftwareActionMsgV1
                {
                    ActionType = SoftwareTaskTypes.CheckForUpdates
                });
                if (waitOnResponse)
                {
                    // wait for a response from the service
                    if (!_updateCheckEvent.WaitOne(30000))
                    {
                        throw new TimeoutException("Update Check Response not received within 30 seconds.  Aborting.");
                    }
                }
            }
            else
            {
                NotifySoftwareUpdated(SoftwareListUpdateType.UpdateCheckFailed);
            }

        }

        public void BeginSoftwareAction(Guid componentId, string componentVersion, SoftwareTaskTypes actionType)
        {
            SendMessage(new BeginSoftwareActionMsgV1 { ActionType = actionType, ComponentId = componentId, ComponentVersion = componentVersion });
        }

        public void CancelSoftwareAction(Guid actionId)
        {
            SendMessage(new CancelSoftwareActionMsgV1 { ActionId = actionId });
        }

        /// <summary>
        /// True when at least one process with exactly this name is running on the local machine.
        /// </summary>
        public bool CheckServiceRunning()
        {
            var procs = Process.GetProcessesByName("fennoren.scheduler.servicehost");

            return procs.Length > 0;
        }

        public EventHandler<string> PackageStatusEventHandler { get; set; }

        /// <summary>
        /// Asks the service to check again whether this component version is installed. It is sent
        /// after every installer run, whether the run succeeded or failed.
        /// </summary>
        private void CheckForComponentInstalled(Guid componentId, string componentVersion)
        {
            var m = new BeginSoftwareActionMsgV1 { ActionType = SoftwareTaskTypes.CheckInstalled, ComponentId = componentId, ComponentVersion = componentVersion };
            SendMessage(m);
        }

        /// <summary>
        /// Sleeps 2000 ms, then looks the installer up by its file name without the extension and
        /// waits for the first match to exit. For File "setup.exe" it looks for processes named
        /// "setup", and if none is found the check is sent at once.
        /// </summary>
        private void WaitForInstaller(RunInstallationCommandMsgV1 msg)
        {
            Thread.Sleep(2000);
            var installProc = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(new FileInfo(msg.File).FullName))
                .FirstOrDefault();
            installProc?.WaitForExit();
            CheckForComponentInstalled(msg.ComponentId, msg.ComponentVersion);
        }
    }    
}
