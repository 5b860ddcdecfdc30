/*
 * Listens on a local automation bus as "PolarisMonitor" and turns each incoming command request
 * into changes to a list of sensors. The list is pushed to MonitorInformationViewModel, and
 * matching WPF elements on MonitorInformation are shown, hidden or updated. Connection events from
 * AutomationSubscriber drive CurrentState, and detector reports drive DetectorState; both raise
 * OnStateChanged. The caller constructs the monitor, then calls Start to subscribe and begin a
 * one-second check, and calls Stop to unsubscribe. sensorArray, VersionInfoDict and StatusDict are
 * shared between the bus callbacks and UI-thread work under locks on those objects, and per-sensor
 * timers advance a progress bar after an image exposure.
 */
using NormeZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NormeZo.DataContract;
using System.Net;
using System.Net.Sockets;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using Polaris.DataContract;
using System.Linq;
using Newtonsoft.Json;
using System.Globalization;
using System.Threading;
using CommonData;
using static CommonData.PolarisImports;
using Castle.Core.Internal;
using System.Windows;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using MileDex.ViewModel;
using MileDex.Utilities;
using MileDex.View;
using MileDex.Properties;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MileDex
{
    /// <summary>
    /// The monitoring client.
    /// </summary>
    internal class PolarisMonitor : INotifyPropertyChanged
    {
        /// <summary>
        /// The API key for request messages sent to the monitor
        /// </summary>
        public const string ApiKey = "<api-key>";

        private int _id;
        /// <summary>
        /// The timer to send monitor alive.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// The subscriber
        /// </summary>
        private AutomationSubscriber _subscriber;

        /// <summary>
        /// The current state
        /// </summary>
        private SubscriptionState _currentState;

        /// <summary>
        /// The detector state
        /// </summary>
        private DetectorState _detectorState;

        /// <summary>
        /// The icon source
        /// </summary>
        private Uri _iconSource;

        /// <summary>
        /// The tool tip display text
        /// </summary>
        private string _toolTipDisplayText;

        /// <summary>
        /// Gets the ip address.
        /// </summary>
        private static IPAddress GetIpAddress()
        {
            // Resolves "localhost" through DNS and takes the first IPv4 address, or null if there
            // is none; it is static so that the static RequestInfo can use it without an instance.
            return Dns.GetHostEntry("localhost").AddressList.FirstOrDefault(i => i.AddressFamily.Equals(AddressFamily.InterNetwork));
        }

        #region ICLient members
        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when [on state changed].
        /// </summary>
        public event EventHandler OnStateChanged;
        #endregion

        /// <summary>
        /// Holds the newest sensor list decoded from a "status" or "state" message; each such
        /// message replaces the whole collection with a new deserialized one, while shutdown and
        /// disconnect clear it in place, and it is what OnSensorList receives.
        /// </summary>
        public ObservableCollection<MonitorInformationViewModel.SensorMonitor> sensorArray = new ObservableCollection<MonitorInformationViewModel.SensorMonitor>();

        /// <summary>
        /// Holds version details per serial number, filled from the JSON "VersionInfo" parameter of
        /// status messages and dropped when a sensor reports StartSelfCalNoCar; it goes to
        /// OnSensorList together with the sensor list.
        /// </summary>
        private IDictionary<string, VersionInfo> VersionInfoDict = new Dictionary<string, VersionInfo>();

        /// <summary>
        /// Holds the last DetectorEvent per serial number; after every new list is decoded, these
        /// values are copied back onto the matching sensors, so a reported status survives the list
        /// being replaced.
        /// </summary>
        private IDictionary<string, DetectorEvent> StatusDict = new Dictionary<string, DetectorEvent>();

        /// <summary>
        /// Static, so one flag is shared by every instance; "status", "state" and "error" messages
        /// set it, and "service_shutdown" resets it.
        /// </summary>
        private static ManualResetEvent ServiceUp = new ManualResetEvent(false);

        /// <summary>
        /// Attempt number shown while reconnecting; the text takes the value before the increment,
        /// so a first reconnect before any connection reads "Attempt 10", and after a connection
        /// resets it to 1 the next one reads "Attempt 1".
        /// </summary>
        private int retry = 10;

        /// <summary>
        /// Initializes a new instance of the <see cref="PolarisMonitor" /> class.
        /// </summary>
        public PolarisMonitor(int id)
        {
            _id = id;
            if (_subscriber == null)
            {
                // The subscriber is bound to the local IPv4 address and its four handlers are
                // attached here but nothing is subscribed yet; Start subscribes, and Stop or a
                // failed Start detaches the same handlers.
                _subscriber = new AutomationSubscriber(GetIPAddress());
                _subscriber.OnConnected += SubscriberOnConnected;
                _subscriber.OnDisconnected += SubscriberOnDisconnected;
                _subscriber.OnReconnecting += SubscriberOnReconnecting;
                _subscriber.CommandRequested += SubscriberCommandRequested;
            }
        }

        /// <summary>
        /// Runs on the finalizer thread, not the dispatcher, and disposes the progress timer of
        /// every sensor in the shared view-model list under the lock on that list, so no tick keeps
        /// firing for a monitor that is gone.
        /// </summary>
        ~PolarisMonitor()
        {
            lock (MonitorInformationViewModel.Sensors)
            {
                foreach (var sensor in MonitorInformationViewModel.Sensors)
                {
                    sensor.Timer?.Dispose();
                    sensor.Timer = null;
                }
            }
        }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <value>The current state.</value>
        public SubscriptionState CurrentState
        {
            get
            {
                return _currentState;
            }

            private set
            {
                // OnStateChanged fires only when the value really changes; the same event is
                // raised for DetectorState, so a listener must read both properties to learn which
                // one moved.
                if (_currentState != value)
                {
                    _currentState = value;
                    if (OnStateChanged != null)
                    {
                        OnStateChanged.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the detector state.
        /// </summary>
        public DetectorState DetectorState
        {
            get
            {
                return _detectorState;
            }
            private set
            {
                // Same change-only rule as CurrentState; handlers that set Stopped repeatedly
                // raise the event just once.
                if (_detectorState != value)
                {
                    _detectorState = value;
                    if (OnStateChanged != null)
                    {
                        OnStateChanged.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            // OnDisconnected stays attached until after UnSubscribe, so if UnSubscribe raises a
            // disconnect, SubscriberOnDisconnected still runs and clears the sensor list; the
            // other handlers are removed first so no new data arrives meanwhile.
            if (_subscriber != null)
            {
                _subscriber.OnConnected -= SubscriberOnConnected;
                _subscriber.OnReconnecting -= SubscriberOnReconnecting;
                _subscriber.CommandRequested -= SubscriberCommandRequested;
                _subscriber.UnSubscribe();
                _subscriber.OnDisconnected -= SubscriberOnDisconnected;
                _subscriber = null;
            }
            // Set even when there was no subscriber, so calling Stop again, or calling it after a
            // failed Start, still reports Stopped.
            CurrentState = SubscriptionState.Stopped;
        }

        /// <summary>
        /// Gets the ip address.
        /// </summary>
        private IPAddress GetIPAddress()
        {
            // Same lookup as the static GetIpAddress: first IPv4 entry for "localhost", or null.
            return Dns.GetHostEntry("localhost").AddressList.FirstOrDefault(i => i.AddressFamily == AddressFamily.InterNetwork);
        }

        /// <summary>
        /// Starts this instance for the AUI.
        /// </summary>
        public void Start()
        {
            // The state goes to Unknown before the subscribe attempt; the subscriber's own connect
            // events move it on from there.
            CurrentState = SubscriptionState.Unknown;
            if (_subscriber != null)
            {
                // If Subscribe returns false, the handlers are detached and the subscriber is
                // dropped, so a later Start skips subscribing and Stop has nothing to release.
                if (!_subscriber.Subscribe("PolarisMonitor"))
                {
                    _subscriber.OnConnected -= SubscriberOnConnected;
                    _subscriber.OnReconnecting -= SubscriberOnReconnecting;
                    _subscriber.CommandRequested -= SubscriberCommandRequested;
                    _subscriber.OnDisconnected -= SubscriberOnDisconnected;
                    _subscriber = null;
                }
            }
            // The check timer is started whether or not subscribing worked; its first tick comes
            // after one second, then one every second.
            _timer = new Timer(OnTimer, null, 1000, 1000);
        }

        /// <summary>
        /// Sends one request through a new AutomationClient to the local IPv4 address, naming this
        /// machine in Sender and carrying ApiKey, and returns the result of Request;
        /// SubscriberOnConnected uses it to send "monitor_up".
        /// </summary>
        public static bool RequestInfo(string command)
        {
            var req = new NormeZo.DataContract.Request
            {
                Sender = "PolarisMonitor_" + Environment.MachineName,
                APIKey = ApiKey,
                Command = command
            };

            var client = new AutomationClient(GetIpAddress(), 0, null);
            return client.Request(req);
        }

        /// <summary>
        /// Gets the request info.
        /// </summary>
        /// <param name="monitoringRequest">The monitoring request.</param>
        private string GetRequestDisplayInfo(RequestMonitor monitoringRequest)
        {
            // Joins the current local time, the request's own TimeStamp and its DebugInfo into one
            // line.
            return $"{DateTime.Now}: {monitoringRequest.TimeStamp} - {monitoringRequest.Request.DebugInfo}";
        }

        /// <summary>
        /// Handles the OnMonitoringSubscriptionsChanged event of the Monitor.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MonitoringSubscriptionsChangedEventArgs"/> instance containing the event data.</param>
        private void Monitor_OnMonitoringSubscriptionsChanged(object sender, MonitoringSubscriptionsChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the CommandRequested event of the _subscriber controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="RequestEventArgs" /> instance containing the event data.</param>
        private void SubscriberCommandRequested(object sender, RequestEventArgs eventArgs)
        {
            // We are only interested in data requests
            if (!(eventArgs.Request is NormeZo.DataContract.Request req))
                return;

            // Parameters are read by indexer, so a missing key throws and ends the handling of
            // that message at that point; any step already done, such as a list already replaced,
            // stays in effect.
            try
            {
                // Commands are matched in lower case, so "Status" and "STATUS" both take the
                // "status" branch; a null Command throws and the message is dropped.
                switch (req.Command.ToLowerInvariant())
                {
                    case "service_active":
                        // When the service reports it is active and the view model still has no
                        // sensors, the message text block shows the NoSensors resource text; this
                        // runs on the UI thread that owns the element.
                        Application.Current?.Dispatcher?.Invoke(new Action(() =>
                        {
                            lock (MonitorInformationViewModel.Sensors)
                            {
                                if (MonitorInformationViewModel.Sensors.Count == 0 && MonitorInformation._Message != null)
                                {
                                    MonitorInformation._Message.Text = MileDex.Properties.Resources.NoSensors;
                                }
                            }
                        }));
                        break;
                    // Hides the calibration message, empties the list, marks the detector Stopped,
                    // publishes the empty list and clears ServiceUp until the next status, state
                    // or error message.
                    case "service_shutdown":
                        Application.Current?.Dispatcher?.Invoke(new Action(() =>
                        {
                            if (MonitorInformation._CalibrationMessage != null)
                            {
                                MonitorInformation._CalibrationMessage.Visibility = Visibility.Hidden;
                            }
                        }));
                        lock (sensorArray)
                        {
                            sensorArray.Clear();
                        }
                        Thread.Sleep(100);
                        DetectorState = CommonData.DetectorState.Stopped;
                        MonitorInformationViewModel.OnSensorList(this, sensorArray);
                        ServiceUp.Reset();
                        break;
                    // Both "Workflow" and "SerialNumber" are required; only the first sensor with
                    // that serial gets the workflow, and the list is then published with version
                    // data.
                    case "acquire image":
                        string workflow = req.Parameters["Workflow"];
                        string serialNum = req.Parameters["SerialNumber"];

                        lock (sensorArray)
                        {
                            foreach (MonitorInformationViewModel.SensorMonitor sensor in sensorArray)
                            {
                                if (sensor.SerialNumber == serialNum)
                                {
                                    sensor.Workflow = workflow;
                                    break;
                                }
                            }
                        }
                        MonitorInformationViewModel.OnSensorList(this, sensorArray, VersionInfoDict);
                        break;

                    // The voice parameter replaces the Workflow of the first sensor that already
                    // has one, which is the sensor an earlier "acquire image" tagged; sensors
                    // without a workflow are passed over.
                    case "voicecommand":
                        string voiceParam = req.Parameters["VoiceParameters"];

                        lock (sensorArray)
                        {
                            foreach (MonitorInformationViewModel.SensorMonitor sensor in sensorArray)
                            {
                                // The cast lets the IsNullOrEmpty extension for IEnumerable take
                                // the string, so null and "" both count as empty.
                                if (!((System.Collections.IEnumerable)sensor.Workflow).IsNullOrEmpty())
                                {
                                    sensor.Workflow = voiceParam;
                                    break;
                                }
                            }
                        }

                        MonitorInformationViewModel.OnSensorList(this, sensorArray, VersionInfoDict);
                        break;
                    case "status":
                        ServiceUp.Set();
                        var status = Polaris.DataContract.PolarisStatusRequest.Parse(req);
                        ExceptionType tempException = ExceptionType.AngleTimeOut;
                        FileType tempParam = FileType.Calibration;
                        // The four parses are joined with &&, so the first failure skips the rest;
                        // any failure, or a Status of None, drops the whole message at the next
                        // line. Enum.TryParse also accepts numeric text, so "0" parses as well as
                        // a name.
                        bool EventParse = (Enum.TryParse(status.Parameters["Status"], out DetectorEvent tempDetectorStatus) &&
                                          Enum.TryParse(status.Parameters["Exception"], out tempException) &&
                                          Enum.TryParse(status.Parameters["Error"], out ErrorCode tempError) &&
                                          Enum.TryParse(status.Parameters["Param"], out tempParam));

                        if (EventParse == false || tempDetectorStatus == DetectorEvent.None) break;

                        try
                        {
                            if (EventParse)
                            {
                                lock (StatusDict)
                                {
                                    // A status is stored only for a non-empty serial number;
                                    // otherwise the dictionary stays as it was.
                                    if (!((System.Collections.IEnumerable)status.SerialNumber).IsNullOrEmpty())
                                    {
                                        StatusDict[status.SerialNumber] = tempDetectorStatus;
                                    }
                                }
                            }
                        }
                        catch (Exception) { }

                        // "SensorList" is read before anything else changes, so a message without
                        // it ends here and leaves the list untouched.
                        string sensorList = status.Parameters["SensorList"];

                        if (status.Parameters.ContainsKey("Status") && status.Parameters.ContainsKey("VersionInfo"))
                        {
                            // The version entry is keyed by the SerialNumber inside the JSON, not
                            // by the message's own SerialNumber parameter, and a newer entry
                            // overwrites an older one.
                            var info = JsonConvert.DeserializeObject<VersionInfo>(status.Parameters["VersionInfo"], new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture });
                            lock (VersionInfoDict)
                            {
                                VersionInfoDict[info.SerialNumber] = info;
                            }
                        }
                        if (status.Parameters.ContainsKey("Status"))
                        {
                            // A sensor reporting StartSelfCalNoCar leaves the view-model list: its
                            // version and status entries are dropped, its progress timer is
                            // disposed, its progress goes to 0 and DetectorState becomes Stopped.
                            if (status.Parameters["Status"] == DetectorEvent.StartSelfCalNoCar.ToString())
                            {
                                if (status.Parameters.ContainsKey("SerialNumber"))
                                {
                                    Application.Current?.Dispatcher?.Invoke(new Action(() =>
                                    {
                                        lock (MonitorInformationViewModel.Sensors)
                                        {
                                            // m starts as a new placeholder so that Remove always
                                            // gets an argument even when no serial matches; the
                                            // removal comes after the loop because changing an
                                            // ObservableCollection while a foreach walks it throws
                                            // InvalidOperationException.
                                            var m = new MonitorInformationViewModel.SensorMonitor();
                                            foreach (var s in MonitorInformationViewModel.Sensors)
                                            {
                                                if (s.SerialNumber == status.Parameters["SerialNumber"])
                                                {
                                                    lock (VersionInfoDict)
                                                    {
                                                        if (!((System.Collections.IEnumerable)s.SerialNumber).IsNullOrEmpty())
                                                        {
                                                            VersionInfoDict.Remove(s.SerialNumber);
                                                        }
                                                    }
                                                    lock (StatusDict)
                                                    {
                                                        StatusDict.Remove(s.SerialNumber);
                                                    }
                                                    s.Timer?.Dispose();
                                                    s.Timer = null;
                                                    s.ProgressValue = 0;
                                                    DetectorState = CommonData.DetectorState.Stopped;
                                                    m = s;
                                                    break;
                                                }
                                            }
                                            MonitorInformationViewModel.Sensors.Remove(m);
                                        }
                                    }));
                                }
                            }
                        }

                        // The view-model list is copied on the UI thread before the new list is
                        // decoded; without a dispatcher the copy stays empty and nothing is
                        // carried over.
                        MonitorInformationViewModel.SensorMonitor[] sensorArrayBackup = new MonitorInformationViewModel.SensorMonitor[0];

                        Application.Current?.Dispatcher?.Invoke(new Action(() =>
                        {
                            lock (MonitorInformationViewModel.Sensors)
                            {
                                sensorArrayBackup = MonitorInformationViewModel.Sensors.ToArray();
                            }
                        }));

                        lock (sensorArray) { 
                            // The decoded collection replaces sensorArray; the nested loops then
                            // copy Timer and ProgressValue over by serial. For example, if the
                            // copy holds "A" at progress 40 and the new list holds "A" and "B",
                            // "A" keeps 40 and its timer while "B" keeps its decoded values.
                            sensorArray = JsonConvert.DeserializeObject<ObservableCollection<MonitorInformationViewModel.SensorMonitor>>(sensorList, new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture });

                            foreach (MonitorInformationViewModel.SensorMonitor sensorBackup in sensorArrayBackup)
                            {
                                foreach (MonitorInformationViewModel.SensorMonitor sensor in sensorArray)
                                {
                                    if(sensor.SerialNumber == sensorBackup.SerialNumber)
                                    {
                                        sensor.Timer = sensorBackup.Timer;
                                        sensor.ProgressValue = sensorBackup.ProgressValue;
                                    }
                                }
                            }

                            // Each sensor is updated inside its own try, so a failure for one
                            // sensor, such as a missing "SerialNumber" key, skips only that sensor
                            // and the loop goes on.
                            foreach (var sensor in sensorArray)
                            {
                                try
                                { 
                                    if (sensor.SerialNumber == status.Parameters["SerialNumber"])
                                    {
                                        sensor.StatusParam = tempParam;
                                    }
                                
                                    lock (StatusDict)
                                    {
                                        if (StatusDict.ContainsKey(sensor.SerialNumber))
                                        {
                                            sensor.DetectorStatus = StatusDict[sensor.SerialNumber];
                                        }
                                    }

                                    // Array.Find returns the matching member for a defined state
                                    // and default(DetectorState) when the value is not a defined
                                    // member, so undefined numbers are mapped to the default.
                                    sensor.DetectorState = Array.Find((DetectorState[])Enum.GetValues(typeof(DetectorState)), st => st.Equals(sensor.DetectorState));
                                }
                                catch (Exception) { }
                            }
                        }
                        // After an Exposed event whose Param parses as Image, the UI runs the
                        // "parameter" command and shows the calibration list and message.
                        if (status.Parameters.ContainsKey("Status"))
                        {
                            if (status.Parameters["Status"] == DetectorEvent.Exposed.ToString())
                            {
                                if (status.Parameters.ContainsKey("Param"))
                                {
                                    EventParse = Enum.TryParse(status.Parameters["Param"], out tempParam);
                                    if (EventParse && tempParam == FileType.Image)
                                    {
                                        Application.Current?.Dispatcher?.Invoke(new Action(() =>
                                        {
                                            AutomationBridgeViewModel.MonitorCommand.Execute("parameter");
                                            if(MonitorInformation._CalibrationList != null)
                                            {
                                                MonitorInformation._CalibrationList.Visibility = Visibility.Visible;
                                                MonitorInformation._CalibrationMessage.Visibility = Visibility.Visible;
                                            }
                                        }));
                                        lock (sensorArray)
                                        {
                                            foreach (var sensor in sensorArray)
                                            {
                                                try
                                                {
                                                    if (sensor.SerialNumber == status.Parameters["SerialNumber"])
                                                    {
                                                        // The reporting sensor gets a progress timer that
                                                        // ticks at once and then every second, with its
                                                        // serial as the timer state, and the loop stops at
                                                        // the first match.
                                                        sensor.Timer = new Timer(OnGDMTimer, status.Parameters["SerialNumber"], 0, 1000);
                                                        break;
                                                    }
                                                }
                                                catch (Exception) { }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        MonitorInformationViewModel.OnSensorList(this, sensorArray, VersionInfoDict);

                        // The query is built on the UI thread, but Where is lazy, so Count and
                        // First enumerate Sensors only when they run on this thread.
                        IEnumerable<MonitorInformationViewModel.SensorMonitor> sensors = null;
                        Application.Current?.Dispatcher?.Invoke(new Action(() =>
                        {
                            lock (MonitorInformationViewModel.Sensors)
                            {
                                sensors = MonitorInformationViewModel.Sensors.Where(sensor => sensor.DetectorState == CommonData.DetectorState.Ready || sensor.DetectorState == CommonData.DetectorState.SteadyState || sensor.DetectorState == CommonData.DetectorState.Exposed);
                            }
                        }));
                        // If any sensor is Ready, SteadyState or Exposed, DetectorState takes the
                        // first such sensor's state, that sensor's progress is set to 100, and the
                        // "parameter" command runs on the UI thread.
                        if (sensors?.Count() > 0)
                        {
                            DetectorState = sensors.First().DetectorState;
                            sensors.First().ProgressValue = 100;
                            if (Application.Current?.Dispatcher != null)
                                Application.Current?.Dispatcher.Invoke(new Action(() =>
                                {
                                    AutomationBridgeViewModel.MonitorCommand.Execute("parameter");
                                }));
                        }

                        break;
                    case "state":
                        ServiceUp.Set();
                        var state = PolarisStateRequest.Parse(req);
                        string stateSensorList = state.Parameters["SensorList"];

                        // A State that does not parse, or that is Stopped, ends the message before
                        // the sensor list is touched.
                        if (!Enum.TryParse(state.Parameters["State"], out DetectorState tempDetectorState) || tempDetectorState == DetectorState.Stopped)  break;

                        // Idle and Connected change nothing here; any other state ends the
                        // progress display of the reporting sensor if its progress is above 0.
                        switch (tempDetectorState)
                        {
                            case DetectorState.Idle:
                                break;
                            case DetectorState.Connected:
                                break;
                            default:
                                Application.Current?.Dispatcher?.Invoke(new Action(() =>
                                {
                                    lock (MonitorInformationViewModel.Sensors)
                                    {
                                        MonitorInformationViewModel.SensorMonitor sensorStart = MonitorInformationViewModel.Sensors.FirstOrDefault(sl => sl.SerialNumber == state.Parameters["SerialNumber"] && sl.ProgressValue > 0);
                                        if (sensorStart != null)
                                        {

                                            // ContainerFromItem yields null when the calibration
                                            // list is missing or the row has no generated
                                            // container; FindByName then returns null and only the
                                            // timer and value are reset.
                                            ListViewItem container = MonitorInformation._CalibrationList?.ItemContainerGenerator.ContainerFromItem(sensorStart) as ListViewItem;
                                            var progressBar = FindByName("Progress", container) as ProgressBar;
                                            if (progressBar != null)
                                            {
                                                progressBar.Visibility = Visibility.Hidden;
                                            }

                                            sensorStart.Timer?.Dispose();
                                            sensorStart.Timer = null;
                                            sensorStart.ProgressValue = 0;
                                            // The panels hide only when no sensor is still between
                                            // 0 and 100 exclusive. For example, if A at 50 reports
                                            // Ready and is reset to 0 while B sits at 100, the
                                            // panels hide; if B were at 20, they would stay
                                            // visible.
                                            sensorStart = MonitorInformationViewModel.Sensors.FirstOrDefault(sl => sl.ProgressValue > 0 && sl.ProgressValue < 100);
                                            if (sensorStart == null && MonitorInformation._CalibrationList != null && MonitorInformation._CalibrationMessage != null)
                                            {
                                                MonitorInformation._CalibrationList.Visibility = Visibility.Hidden;
                                                MonitorInformation._CalibrationMessage.Visibility = Visibility.Hidden;
                                            }
                                        }
                                    }
                                }));
                                break;
                        }

                        // Same copy-and-carry-over step as in "status": view-model timers and
                        // progress values are moved onto the newly decoded list by serial.
                        MonitorInformationViewModel.SensorMonitor[] stateSensorBackup = new MonitorInformationViewModel.SensorMonitor[0];

                        Application.Current?.Dispatcher?.Invoke(new Action(() =>
                        {
                            lock (MonitorInformationViewModel.Sensors)
                            {
                                stateSensorBackup = MonitorInformationViewModel.Sensors.ToArray();
                            }
                        }));

                        lock (sensorArray)
                        {
                            sensorArray = JsonConvert.DeserializeObject<ObservableCollection<MonitorInformationViewModel.SensorMonitor>>(stateSensorList, new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture });

                            foreach (MonitorInformationViewModel.SensorMonitor sensorBackup in stateSensorBackup)
                            {
                                foreach (MonitorInformationViewModel.SensorMonitor sensor in sensorArray)
                                {
                                    if (sensor.SerialNumber == sensorBackup.SerialNumber)
                                    {
                                        sensor.Timer = sensorBackup.Timer;
                                        sensor.ProgressValue = sensorBackup.ProgressValue;
                                    }
                                }
                            }
                        }

                        // Enum.TryParse always writes its out value, setting it to the enum
                        // default when parsing fails, so these preset values survive only for
                        // parses that the && chain never reaches; a missing "Status" key throws
                        // first and leaves all four presets as they are.
                        DetectorEvent statusParse = DetectorEvent.None;
                        ExceptionType exceptionParse = ExceptionType.AngleTimeOut;
                        ErrorCode errorParse = ErrorCode.None;
                        FileType fileTypeParse = FileType.Calibration;

                        try
                        { 
                            if (Enum.TryParse(state.Parameters["Status"], out statusParse) && 
                                Enum.TryParse(state.Parameters["Exception"], out exceptionParse) &&
                                Enum.TryParse(state.Parameters["Error"], out errorParse) && 
                                Enum.TryParse(state.Parameters["StatusParam"], out fileTypeParse))
                            { 
                            }
                        }
                        catch (Exception) { }

                        // Only the sensor whose serial matches the message gets the parsed status,
                        // exception, error, file type and the new state.
                        lock (sensorArray)
                        {
                            foreach (var sensor in sensorArray)
                            {
                                try
                                {
                                    if (sensor.SerialNumber == state.Parameters["SerialNumber"])
                                    {
                                        sensor.StatusParam = fileTypeParse;
                                        sensor.DetectorStatus = statusParse;
                                        sensor.Exception = exceptionParse;
                                        sensor.Error = errorParse;
                                        sensor.DetectorState = tempDetectorState;
                                    }
                                }
                                catch (Exception) {}
                            }
                        }
                        
                        // The list is published, then the view-model sensors are ranked on the UI
                        // thread: Ready, SteadyState and Exposed first, then Developed, then Idle
                        // and Connected, then Unconfigure and Error; sensors in other states are
                        // left out.
                        MonitorInformationViewModel.OnSensorList(this, sensorArray, VersionInfoDict);
                        List<MonitorInformationViewModel.SensorMonitor> rankedSensors = new List<MonitorInformationViewModel.SensorMonitor>();
                        Application.Current?.Dispatcher?.Invoke(new Action(() =>
                        {
                            lock (MonitorInformationViewModel.Sensors)
                            {
                                rankedSensors = MonitorInformationViewModel.Sensors.Where(sensor => sensor.DetectorState == CommonData.DetectorState.Ready || sensor.DetectorState == CommonData.DetectorState.SteadyState || sensor.DetectorState == CommonData.DetectorState.Exposed).ToList();
                                rankedSensors.AddRange(MonitorInformationViewModel.Sensors.Where(sensor => sensor.DetectorState == CommonData.DetectorState.Developed));
                                rankedSensors.AddRange(MonitorInformationViewModel.Sensors.Where(sensor => sensor.DetectorState == CommonData.DetectorState.Idle || sensor.DetectorState == CommonData.DetectorState.Connected));
                                rankedSensors.AddRange(MonitorInformationViewModel.Sensors.Where(sensor => sensor.DetectorState == CommonData.DetectorState.Unconfigure || sensor.DetectorState == CommonData.DetectorState.Error));
                            }

                            // DetectorState takes the top-ranked sensor's state, and the
                            // "parameter" command runs only when that state is an active one. For
                            // example, with one sensor in Error and one Developed, DetectorState
                            // becomes Developed and no command runs.
                            if (rankedSensors?.Count > 0)
                            {
                                DetectorState = rankedSensors.First().DetectorState;
                                if (rankedSensors.First().DetectorState == CommonData.DetectorState.Ready || rankedSensors.First().DetectorState == CommonData.DetectorState.SteadyState || rankedSensors.First().DetectorState == CommonData.DetectorState.Exposed)
                                {
                                    AutomationBridgeViewModel.MonitorCommand.Execute("parameter");
                                }
                            }
                        }));
                        break;

                    case "error":
                        ServiceUp.Set();
                        // All four parameters are required; a missing key throws and the message
                        // is dropped before anything changes.
                        var errorStatusText = req.Parameters["Status"];
                        var param = req.Parameters["Param"];
                        var exceptionType = req.Parameters["ExceptionType"];
                        var errorCode = req.Parameters["ErrorCode"];
                        ErrorCode tempErrorCode = ErrorCode.NotDef;
                        DetectorEvent tempStatus = DetectorEvent.None;
                        // errorParsed is true only when both the error code and the status parse;
                        // a failed error-code parse leaves tempErrorCode at the enum default.
                        bool errorParsed = Enum.TryParse(errorCode, out tempErrorCode) &&
                                          Enum.TryParse(errorStatusText, out tempStatus);

                        // Only a SensorError exception type, low battery or high temperature is
                        // acted on; other errors are ignored.
                        if (exceptionType == ExceptionType.SensorError.ToString() || tempErrorCode == ErrorCode.NotEnoughBattery || tempErrorCode == ErrorCode.HighTemperature)
                        {
                            var errorSerialNum = req.Parameters["SerialNumber"];
                            if (!((System.Collections.IEnumerable)errorSerialNum).IsNullOrEmpty())
                            {
                                lock (sensorArray)
                                {
                                    foreach (MonitorInformationViewModel.SensorMonitor sensor in sensorArray)
                                    {
                                        // A sensor is changed only when both values parsed, but
                                        // the list is published afterwards either way.
                                        if (errorParsed && sensor.SerialNumber == errorSerialNum)
                                        {
                                            sensor.Error = tempErrorCode;
                                            sensor.DetectorStatus = tempStatus;
                                            break;
                                        }
                                    }
                                }

                                MonitorInformationViewModel.OnSensorList(this, sensorArray, VersionInfoDict);
                            }
                            else
                            {
                                // An error with no serial number cannot be tied to a sensor, so a
                                // fixed text is shown instead, on the UI thread that owns it.
                                Application.Current?.Dispatcher?.Invoke(new Action(() =>
                                {
                                    MonitorInformation._Message.Text = "Fatal Error";
                                }));
                            }
                        }
                        break;
                    case "log":
                        break;
                    case "motionstatus":
                        // The agent reports whether the sensor moves; the gesture practice waits
                        // for it to rest before it shows Go.
                        var motionStatus = PolarisDataContract.PolarisMotionStatusRequest.Parse(req);
                        // A null parse result is skipped, so the gesture tool only ever sees a
                        // status that parsed.
                        if (motionStatus != null)
                        {
                            ViewModelLocator.GestureTool.UpdateMotionStatus(motionStatus.MotionStatus);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // In case we get some data with invalid format
            }
        }

        /// <summary>
        /// Handles the OnReconnecting event of the Subscriber controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void SubscriberOnReconnecting(object sender, EventArgs e)
        {
            // The attempt text is shown first and the counter goes up afterwards; then the state
            // becomes Connecting.
            UpdateConnectionStatus($"Reconnecting...Attempt {retry++}");
            CurrentState = SubscriptionState.Connecting;
        }

        /// <summary>
        /// Handles the OnConnected event of the Subscriber controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void SubscriberOnConnected(object sender, EventArgs e)
        {
            // The counter goes back to 1 so that the next run of reconnect attempts is numbered
            // from the start.
            retry = 1;
            UpdateConnectionStatus("Connected");
            CurrentState = SubscriptionState.Connected;

            // Handle non-existing producers (ie. AUI restart withouth restarting monitors)
            Thread.Sleep(1500);
            // The pause blocks whichever thread raised OnConnected for 1.5 seconds, and then
            // "monitor_up" is sent through a separate one-off client rather than through the
            // subscriber.
            RequestInfo("monitor_up");
        }

        /// <summary>
        /// Handles the OnDisconnected event of the Subscriber controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void SubscriberOnDisconnected(object sender, EventArgs e)
        {
            // A disconnect empties the list, publishes the empty list and sets the state to
            // Stopped, so the view no longer shows sensors from a lost connection.
            UpdateConnectionStatus("Disconnected");
            CurrentState = SubscriptionState.Disconnected;
            lock (sensorArray)
            {
                sensorArray.Clear();
            }  
            MonitorInformationViewModel.OnSensorList(this, sensorArray);
            DetectorState = CommonData.DetectorState.Stopped;
            // Raised once more without any check, so listeners are told even when both states
            // already held these values and the setters raised nothing.
            OnStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <param name="logInfo">The log information.</param>
        private void UpdateConnectionStatus(string logInfo)
        {
        }

        /// <summary>
        /// Gets the source for the status icon
        /// </summary>
        public Uri IconSource
        {
            get
            {
                return _iconSource;
            }
            set
            {
                // Unlike the state properties, this raises PropertyChanged on every set, even when
                // the value is the same.
                _iconSource = value;
                OnPropertyChanged("IconSource");
            }
        }

        /// <summary>
        /// Gets or sets the tool tip display text.
        /// </summary>
        public string ToolTipDisplayText
        {
            get
            {
                return _toolTipDisplayText;
            }
            set
            {
                _toolTipDisplayText = value;
                OnPropertyChanged("ToolTipDisplayText");
            }
        }

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Runs on a thread-pool thread for each System.Threading.Timer tick, with the serial
        /// number as its state; a null or empty serial makes the tick do nothing.
        /// </summary>
        private void OnGDMTimer(object serNum)
        {
            string serialNumber = null;
            // Each tick adds 1/1.8, about 0.556; at one tick per second, progress climbs from 0 to
            // 100 in 180 ticks, about three minutes.
            double step = 1.0 / 1.8;
            try
            {

                serialNumber = serNum as string;
                if (((System.Collections.IEnumerable)serialNumber).IsNullOrEmpty())
                {
                    return;
                }

                // The sensor lookup and the progress-bar update run on the UI thread because the
                // ListViewItem and its ProgressBar belong to it; a sensor no longer in the list
                // makes the tick do nothing.
                Application.Current?.Dispatcher?.Invoke(new Action(delegate
                {
                    lock (MonitorInformationViewModel.Sensors)
                    {
                        var s = MonitorInformationViewModel.Sensors.FirstOrDefault(sl => sl.SerialNumber == serialNumber);
                        if (s != null)
                        {
                            s.ProgressValue = s.ProgressValue + step;
                            ListViewItem container = MonitorInformation._CalibrationList?.ItemContainerGenerator.ContainerFromItem(s) as ListViewItem;
                            var progressBar = FindByName("Progress", container) as ProgressBar;
                            if (progressBar != null)
                            {
                                progressBar.Value = s.ProgressValue;
                            }
                        }
                    }
                }));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each second the check is queued to the UI thread without waiting for it: when the view
        /// model says the service is not running, DetectorState is forced to Stopped, which raises
        /// OnStateChanged only the first time.
        /// </summary>
        private void OnTimer(object state)
        {
            try
            { 
                Application.Current?.Dispatcher?.InvokeAsync(new Action(() =>
                {
                    if (!MonitorInformationViewModel.IsServiceRunning && DetectorState != CommonData.DetectorState.Stopped)
                    {
                        DetectorState = CommonData.DetectorState.Stopped;
                    }
                }));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Searches the visual tree depth-first with an explicit stack and returns the first
        /// FrameworkElement whose Name matches, the start element included; children are pushed in
        /// index order, so the last child is searched first, and children that are not
        /// FrameworkElements are not searched into.
        /// </summary>
        private FrameworkElement FindByName(string name, FrameworkElement element)
        {
            if (element == null)
                return null;

            var stack = new Stack<FrameworkElement>();
            stack.Push(element);

            while (stack.Count > 0)
            {
                var current = stack.Pop();

                if (current.Name == name)
                {
                    return current;
                }

                var count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is FrameworkElement childElement)
                        stack.Push(childElement);
                }
            }

            return null;
        }
        /// <summary>
        /// Static, so it can be called without a monitor instance; on the UI thread it creates a
        /// MainWindow if the application has none, then shows and activates it.
        /// </summary>
        internal static void BringWindow()
        {
            Application.Current?.Dispatcher?.Invoke(new Action(() =>
            {
                if (Application.Current.MainWindow == null)
                {
                    Application.Current.MainWindow = new MainWindow();
                }
                Application.Current.MainWindow.Show();
                Application.Current.MainWindow.Activate();
            }));
        }
    }
}
