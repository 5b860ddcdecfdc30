/*
 * Keeps the monitor page's sensor list in a static ObservableCollection shared with the
 * converters, and tracks the background service named by PolarisServiceName. OnSensorList rebuilds
 * the whole collection on the UI dispatcher from a supplied list, adding version details looked up
 * by serial number. Each instance starts a one-second timer that empties the collection when the
 * service is neither running nor starting. It also subscribes a change handler that, once the list
 * is empty, writes a no-sensors or service-stopped message into static text fields of two views.
 * Code here changes Sensors on the dispatcher while holding a lock on the collection itself.
 */
using CommonData;
using MileDex.BridgeResources;
using MileDex.Model;
using MileDex.Properties;
using MileDex.Utilities;
using PolarisDataContract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Input;


namespace MileDex.ViewModel
{
    public class MonitorInformationViewModel : NavigableViewModel
    {
        /// <summary>
        /// Plain data for one sensor row. OnSensorList copies these into new objects, and the
        /// converters read DetectorState, Error, StatusParam and ProgressValue from them.
        /// </summary>
        public class SensorMonitor
        {
            public UInt64 SensorId { get; set; }
            public string ModelName { get; set; }
            public string SerialNumber { get; set; }
            public DetectorState DetectorState { get; set; }
            public DetectorEvent DetectorStatus { get; set; }
            public FileType StatusParam { get; set; }
            public ExceptionType Exception { get; set; }
            public ErrorCode Error { get; set; }
            public string Workflow { get; set; }
            public string FirmwareVersion { get; set; }
            public string APIVersion { get; set; }
            public string DriverVersion { get; set; }
            public string LibraryVersion { get; set; }
            public string HardwareVersion { get; set; }
            public string ManufacturerName { get; set; }
            public string V { get; set; }
            public string mA { get; set; }
            public string Temp { get; set; }
            public string GestureCap { get; set; }
            public double ProgressValue { get; set; }
            /// <summary>
            /// OnSensorList copies this reference, not the timer, so the source item and its copy
            /// share one timer.
            /// </summary>
            public Timer Timer { get; set; }
            public Uri IconSource { get; set; }
        }

        private ICommand _supportHyperLinkCommand;
        private BridgeUserConfigurationManager _userConfigManager;
        private Timer _timer;

        public event EventHandler OnStateChanged;
        /// <summary>
        /// A single static collection serves every instance and converter, and the code that reads
        /// or changes it locks on this object.
        /// </summary>
        public static ObservableCollection<SensorMonitor> Sensors { get; } = new ObservableCollection<SensorMonitor>();
        public string CurrentCulture
        {
            get { return Thread.CurrentThread.CurrentCulture.DisplayName; }
        }

        public ICommand SupportHyperLinkCommand
        {
            get { return _supportHyperLinkCommand ?? (_supportHyperLinkCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(OnHyperlinkClicked)); }
        }

        public MonitorInformationViewModel()
        {
            // The event belongs to the static collection, so each constructed instance adds one
            // more handler to it.
            Sensors.CollectionChanged += new NotifyCollectionChangedEventHandler(SensorsChanged);
            // The callback first runs after one second and then every second on a thread-pool
            // thread. Keeping the timer in a field keeps it alive for as long as the instance is
            // alive.
            _timer = new Timer(OnTimer, null, 1000, 1000);
        }

        public void OnHyperlinkClicked(string hyperlinkAddress)
        {
            Process.Start(new ProcessStartInfo(hyperlinkAddress) { UseShellExecute = true });
        }

        public static bool IsServiceRunning
        {
            get
            {
                // The lock serializes service queries coming from the timer thread and from
                // dispatcher callbacks. Running and StartPending count as running; every other
                // status counts as not running.
                lock (_serviceCheckLock)
                {
                    try
                    {
                        // A new controller is created on each query, so the status is read fresh
                        // every time.
                        ServiceController sc = new ServiceController(PolarisServiceName);
                        return sc.Status == ServiceControllerStatus.Running || sc.Status == ServiceControllerStatus.StartPending;
                    }
                    catch (InvalidOperationException)
                    {
                        // The agent is not installed: the timers poll this every second.
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// This is a public mutable field; changing it redirects both IsServiceRunning and
        /// ServiceStatus.
        /// </summary>
        public static string PolarisServiceName = "PolarisAgent";

        private static readonly object _serviceCheckLock = new object();
        /// <summary>
        /// Unlike IsServiceRunning, this takes no lock and catches nothing, so a missing service
        /// lets the controller's InvalidOperationException reach the caller.
        /// </summary>
        public static ServiceControllerStatus ServiceStatus
        {
            get
            {
                ServiceController sc = new ServiceController(PolarisServiceName, ".");
                return sc.Status;
            }

        }

        private void SensorsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // The handler can run on whichever thread changed the collection, so the work moves to
            // the UI dispatcher. The message is chosen from the service state at the moment the
            // dispatcher runs it.
            App.Current?.Dispatcher?.InvokeAsync(() =>
            {
                lock (Sensors)
                {
                    if (Sensors.Count == 0)
                    {
                        // These static view fields are checked for null before use.
                        if (MileDex.View.MonitorInformation._Message != null)
                            MileDex.View.MonitorInformation._Message.Text = IsServiceRunning ? Properties.Resources.NoSensors : Properties.Resources.ServiceStopped;
                        if (MileDex.View.Tooltip._Message != null)
                            MileDex.View.Tooltip._Message.Text = IsServiceRunning ? Properties.Resources.NoSensors : Properties.Resources.ServiceStopped;
                    }
                }
            });
        }

        /// <summary>
        /// The service check runs on the timer thread, and only the clear runs on the dispatcher.
        /// </summary>
        private void OnTimer(Object state)
        {
            if (!IsServiceRunning)
            {
                App.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    lock (Sensors)
                    {
                        // Clearing only a non-empty list avoids raising a Reset, and so re-running
                        // SensorsChanged, on every tick while the service is down.
                        if (Sensors.Count > 0)
                        {
                            Sensors.Clear();
                        }
                    }
                });
            }
        }

        public static void OnSensorList(object sender, ObservableCollection<SensorMonitor> sensorList, IDictionary<string, CommonData.PolarisImports.VersionInfo> versionInfoDict = null)
        {
            // The rebuild runs synchronously on the dispatcher, so this method returns only after
            // Sensors holds the new items.
            App.Current?.Dispatcher?.Invoke(() =>
            {

                // The selection is read before Clear because emptying the list drops the current
                // selection.
                int index = MileDex.View.MonitorInformation.GetSelectedIndex();

                lock (Sensors)
                {
                    Sensors.Clear();
                }

                lock (sensorList)
                {
                    if (sensorList.Count > 0)
                    {
                        foreach (SensorMonitor sensor in sensorList)
                        {
                            try
                            {
                                string APIVersion = string.Empty, DriverVersion = string.Empty, LibraryVersion = string.Empty, FirmwareVersion = string.Empty, HardwareVersion = string.Empty, ManufacturerName = string.Empty, Gesture = string.Empty;
                                // A null versionInfoDict makes this lock throw, and the outer
                                // catch then skips the sensor. Callers must therefore pass a
                                // dictionary for any sensor to appear.
                                lock (versionInfoDict)
                                {
                                    try
                                    {
                                        // An empty dictionary leaves every version string empty. A
                                        // serial number that is missing throws
                                        // KeyNotFoundException, which the inner catch swallows.
                                        // Because APIVersion is read first, all the fields then
                                        // stay empty.
                                        APIVersion = versionInfoDict.Count > 0 ? versionInfoDict[sensor.SerialNumber].APIVersion : string.Empty;
                                        DriverVersion = versionInfoDict.Count > 0 ? versionInfoDict[sensor.SerialNumber].DriverVersion : string.Empty;
                                        LibraryVersion = versionInfoDict.Count > 0 ? versionInfoDict[sensor.SerialNumber].LibraryVersion : string.Empty;
                                        FirmwareVersion = versionInfoDict.Count > 0 ? versionInfoDict[sensor.SerialNumber].FirmwareVersion : string.Empty;
                                        HardwareVersion = versionInfoDict.Count > 0 ? versionInfoDict[sensor.SerialNumber].HardwareVersion : string.Empty;
                                        ManufacturerName = versionInfoDict.Count > 0 ? versionInfoDict[sensor.SerialNumber].ManufacturerName : string.Empty;
                                        // Gesture text is set only when a firmware version was
                                        // found: GestureYes when GestureCap is true, GestureNo
                                        // otherwise.
                                        if (!string.IsNullOrEmpty(FirmwareVersion))
                                        {
                                            Gesture = versionInfoDict[sensor.SerialNumber].GestureCap == true ? Resources.GestureYes : Resources.GestureNo;
                                        }
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }

                                // Fresh objects are built so the shared collection never holds the
                                // caller's items. The version fields come from the dictionary
                                // rather than the source sensor, and the icon is derived from the
                                // detector state.
                                SensorMonitor s = new SensorMonitor
                                {
                                    SensorId = sensor.SensorId,
                                    SerialNumber = sensor.SerialNumber,
                                    ModelName = sensor.ModelName,
                                    DetectorState = sensor.DetectorState,
                                    DetectorStatus = sensor.DetectorStatus,
                                    StatusParam = sensor.StatusParam,
                                    Exception = sensor.Exception,
                                    Error = sensor.Error,
                                    ManufacturerName = ManufacturerName,
                                    Workflow = sensor.Workflow,

                                    APIVersion = APIVersion,
                                    DriverVersion = DriverVersion,
                                    LibraryVersion = LibraryVersion,
                                    FirmwareVersion = FirmwareVersion,
                                    HardwareVersion = HardwareVersion,
                                    GestureCap = Gesture,
                                    ProgressValue = sensor.ProgressValue,
                                    Timer = sensor.Timer,
                                    IconSource = sensor.DetectorState.ToResourceUri()
                                };
                                lock (Sensors)
                                {
                                    Sensors.Add(s);
                                }
                            }
                            catch (Exception)
                            {
                            }
                            // This runs once per sensor, even when adding that sensor failed. A
                            // saved index of -1, meaning nothing was selected, is replaced by 0.
                            MileDex.View.MonitorInformation.SetSelectedIndex(index > -1 ? index : 0);
                        }
                    }
                }
            });
        }
    }
}
