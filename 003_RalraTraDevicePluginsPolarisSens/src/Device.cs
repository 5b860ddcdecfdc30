/*
 * Connects the host's digital sensor interface to an imported sensor API. The static constructor
 * builds four callbacks (status, state, error, log) once, and Initialize registers them with the
 * API. These callbacks then update shared static flags (x-ray detected, image ready, hardware
 * error, config mismatch, lock info), the sensor list, and the Progress and Download events that
 * track startup and calibration. The host calls OpenSensor, reads AvailableModes and sets
 * CurrentMode to pick a sensor and binning mode. It then calls WaitForImage to arm, polls
 * IsTriggered and IsSensorImageReady, and calls GetSensorImage, which fetches a 16-bit image, runs
 * its bytes through Authentication and derives display limits from the histogram. Sensor state is
 * static and shared by all instances; only the binning mode belongs to the instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RalraTra.DevicePlugins.PolarisSensors.CommonData;
using RalraTra.DevicePlugins.PolarisSensors.Properties;
using RalraTra.Unified_Device_Interface;
using Newtonsoft.Json;
using v1 = RalraTra.Unified_Device_Interface.v1;
using Application = System.Windows.Forms.Application;


namespace RalraTra.DevicePlugins.PolarisSensors
{
    /// <summary>
    /// Deriving from NativeWindow gives the plugin a window handle, which OpenSensor creates before
    /// initializing the API.
    /// </summary>
    public class Device : NativeWindow, v1.IDigitalSensorEx
    {
        #region Private Data
        /// <summary>
        /// Starts as None, so WaitForImage refuses to arm until the CurrentMode setter has been
        /// given a recognised mode string.
        /// </summary>
        private BinningMode _binningMode = BinningMode.None;
        /// <summary>
        /// UltraResolution and HighResolution are cast directly to CommonData.BinningMode for the
        /// API calls, so their numbers must match that enum; None only marks that no mode has been
        /// chosen.
        /// </summary>
        public enum BinningMode
        {
            None = -1,
            UltraResolution = 0,
            HighResolution = 1
        }
        /// <summary>
        /// Set by the CurrentMode setter. WaitForImage and CancelAcquisition treat an empty
        /// SerialNumber as meaning no sensor is selected.
        /// </summary>
        private static PolarisSensor _selectedSensor;
        /// <summary>
        /// Set by the status callback on DEVICE_EXPOSED_EVENT, cleared by WaitForImage after a
        /// successful arm, and returned by IsTriggered.
        /// </summary>
        private static bool _hasSensorDetectedXray;
        /// <summary>
        /// Set by the status callback on IMAGE_AVAILABLE_EVENT, cleared by WaitForImage after
        /// arming, and returned by IsSensorImageReady.
        /// </summary>
        private static bool _isImageReadyForTransfer;
        /// <summary>
        /// EnumerateBrand replaces the whole array, and a lost host connection empties it; every
        /// read and write goes through SensorListLock.
        /// </summary>
        private static PolarisSensor[] SensorList { get; set; } = new PolarisSensor[0];
        private static readonly object SensorListLock = new object();
        /// <summary>
        /// Filled by the count call and then rewritten by EnumerateSensors; it can exceed the array
        /// length once brand filtering drops entries.
        /// </summary>
        private static int _sensorCount;
        /// <summary>
        /// Set by the error callback, by IsTriggered when the selected sensor is gone, and by
        /// AvailableModes when Progress reports an error. It is cleared only after a successful
        /// arm, and while it is set IsTriggered and IsSensorImageReady throw.
        /// </summary>
        private static bool _hasHardwareErrorOccurred;
        /// <summary>
        /// Set when a fatal CONFIG_FILE_VERSION_MISMATCH arrives; OpenSensor reports it once and
        /// resets it.
        /// </summary>
        private static bool _configMismatch;
        /// <summary>
        /// Filled from the JSON in the log callback and kept only when its Error entry matches
        /// CONFIG_FILE_NOT_ACCESSIBLE. OpenSensor reads it to name who holds the configuration,
        /// then clears it.
        /// </summary>
        private static IDictionary<string,string> _lockInfo;
        /// <summary>
        /// Signalled by Initialize only on success. OpenSensor waits on it for 500 ms and
        /// AvailableModes for Progress.SwinitTimeout.
        /// </summary>
        private static readonly ManualResetEvent Initialized;
        /// <summary>
        /// Keeping the four callback delegates in static readonly fields holds references to them
        /// for as long as the type is loaded, after Initialize hands them to the API.
        /// </summary>
        private static readonly PolarisAPI.DetectorEventCallback StatusEventCb;
        private static readonly PolarisAPI.StateChangeCallback StateEventCb;
        private static readonly PolarisAPI.ErrorEventCallback ErrorEventCb;
        private static readonly PolarisAPI.LogCallback LogEventCb;
        /// <summary>
        /// Last result of ApiInitialize. It starts as not-initialized so the first Initialize calls
        /// the API; once it is SUCCESS, later calls return at once. OnExit skips ApiExit when it
        /// equals CONFIG_FILE_NOT_ACCESSIBLE.
        /// </summary>
        private static ErrorCode _initRes = ErrorCode.STATUS_API_NOT_INITIALIZED;
        /// <summary>
        /// Set by OpenSensorEx and used by EnumerateBrand as the brand filter. Left empty, it
        /// matches every brand, because any string contains the empty string.
        /// </summary>
        private static string _pluginName = string.Empty;

        // Load progress indicator Variables
        private readonly static ManualResetEvent Download = new ManualResetEvent(false);
        /// <summary>
        /// Created at the end of the static constructor. The callbacks can only fire after
        /// Initialize registers them, and by then it exists.
        /// </summary>
        private static readonly Progress Progress;
        #endregion

        /// <summary>
        /// Names advertised by PluginInformationEx, one entry per supported sensor family.
        /// </summary>
        public const string TitaniumPluginInfoName = "SYDAVIA Titanium Sensor";
        public const string IxsPluginInfoName = "JalroTra IXS Sensor";

        #region Constructor
        // Constructor
        static Device()
        {
            // Created unsignalled; only a successful Initialize sets it.
            Initialized = new ManualResetEvent(false);

            #region Sensor Callbacks
            // Status callback. Every exception is traced and swallowed so nothing propagates back
            // into the API that invoked it.
            StatusEventCb = delegate (ulong deviceId, DetectorEvent statusEvent, int param)
            {
                try
                {
                    switch (statusEvent)
                    {
                        case DetectorEvent.DEVICE_CONNECT_REQUEST_EVENT:
                        {
                            // A new connection begins, so the startup and download events are
                            // reset for the next AvailableModes wait.
                            Progress?.Startup.Reset();
                            Download.Reset();
                            break;
                        }
                        case DetectorEvent.DEVICE_DISCONNECT_REQUEST_EVENT:
                        {
                            // IsConnecting re-enumerates every brand. Startup is declared finished
                            // only when no sensor is still connecting or calibrating.
                            if (!IsConnecting)
                            {
                                Progress?.Startup.Set();
                                Download.Reset();
                            }
                            break;
                        }
                        case DetectorEvent.DEVICE_DOWNLOADFILE_START_EVENT:
                        {
                            // Only download starts with param 0 are handled. The first one, while
                            // Download is unset, sets Complete to 1 and signals Download; later
                            // ones set Complete back to 0.
                            if (param == 0)
                            {
                                if (!Download.WaitOne(0))
                                {
                                    Progress.Complete = 1;
                                    Download.Set();
                                }
                                else if (Progress != null)
                                {
                                    Progress.Complete = 0;
                                }
                            }
                            break;
                        }
                        case DetectorEvent.DEVICE_EXPOSED_EVENT:
                        {
                            _hasSensorDetectedXray = true;
                            break;
                        }
                        case DetectorEvent.IMAGE_AVAILABLE_EVENT:
                        {
                            _isImageReadyForTransfer = true;
                            break;
                        }
                        case DetectorEvent.DEVICE_CONNECTED_EVENT:
                        case DetectorEvent.DEVICE_CONNECT_REFUSED_EVENT:
                        case DetectorEvent.DEVICE_DISCONNECTED_EVENT:
                        case DetectorEvent.DEVICE_DOWNLOADFILE_COMPLETED_EVENT:
                        case DetectorEvent.DEVICE_UPLOADFILE_START_EVENT:
                        case DetectorEvent.DEVICE_UPLOADFILE_COMPLETED_EVENT:
                        case DetectorEvent.DEVICE_WAKEUP_EVENT:
                        case DetectorEvent.DEVICE_ARMED_EVENT:
                        case DetectorEvent.IMAGE_TRANSFERRED_EVENT:
                        // All other events need no action here; the state and error callbacks
                        // cover connection and transfer progress.
                        default:
                        {
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.Write(e);
                }
            };

            // State callback. Unlike the other callbacks it has no try/catch.
            StateEventCb = delegate (ulong deviceId, DetectorState stateEvent)
            {
                switch (stateEvent)
                {
                    case DetectorState.DETECTOR_CONNECTING_STATE:
                    {
                        // Refreshes the filtered list so the connecting sensor is listed. Startup
                        // is then reopened and SensorsFound signalled for the progress display.
                        EnumerateBrand();
                        Progress?.Startup.Reset();
                        Progress?.SensorsFound.Set();
                        break;
                    }
                    case DetectorState.DETECTOR_NO_STATE:
                    case DetectorState.DETECTOR_SHUTDOWN_STATE:
                    {
                        if (!IsConnecting)
                        {
                            Progress?.Startup.Set();
                            Download.Reset();
                        }
                        break;
                    }
                    case DetectorState.DETECTOR_IDLE_STATE:
                    {
                        // Idle ends startup only if Startup is not already set and no sensor is
                        // still connecting or calibrating.
                        if (!Progress.Startup.WaitOne(0, false))
                        {
                            if (!IsConnecting)
                            {
                                Progress?.Startup.Set();
                                Download.Reset();
                            }
                        }

                        break;
                    }
                    case DetectorState.DETECTOR_ERROR_STATE:
                    case DetectorState.DETECTOR_ARMED_STATE:
                    case DetectorState.DETECTOR_ACQUIRING_STATE:
                    case DetectorState.DETECTOR_FATAL_ERROR_STATE:
                    default:
                    {
                        break;
                    }
                }
            };

            // Error callback. It finds the reporting sensor by device id; an unknown id falls back
            // to a fresh PolarisSensor, so its serial number, product id and state are defaults.
            ErrorEventCb = delegate (ulong deviceId, ExceptionType errorEvent, ErrorCode errorCode)
            {
                var message = string.Empty;
                var prdName = string.Empty;
                var sensor = new PolarisSensor();
                lock (SensorListLock)
                {
                    for (var i = 0; i < SensorList?.Length; i++)
                    {
                        if (SensorList[i].SensorId == deviceId)
                        {
                            sensor = SensorList[i];
                            break;
                        }
                    }
                }

                // Forcing SensorId to the reported id lets the comparisons with _selectedSensor
                // below work even when the id was not in the list.
                sensor.SensorId = deviceId;
                // The product prefix only feeds the traced text; other product ids leave it empty.
                switch (sensor.ProductId)
                {
                    case ProductId.SYDAVIA:
                        prdName = "SYDAVIA sensor: ";
                    break;
                    case ProductId.KAVOS1:
                    case ProductId.KAVOS2:
                        prdName = "JalroTra Sensor: ";
                    break;
                }

                // The exceptions thrown inside this block never leave the callback. The catch
                // below sets _hasHardwareErrorOccurred and traces the exception with message and
                // prdName, so throwing is a way to flag and log.
                try
                {
                    switch (errorEvent)
                    {
                        case ExceptionType.FATAL_ERROR:
                        {
                            // The resource key is built from the numeric code, e.g. error code 5
                            // looks up "String5".
                            message = $"{sensor.SerialNumber}: {errorEvent}: {Resources.ResourceManager.GetString("String" + (int)errorCode)}";
                            prdName += Resources.StringFatalError;
                            if (errorCode == ErrorCode.CONFIG_FILE_VERSION_MISMATCH)
                            {
                                // Recorded so OpenSensor can report a configuration version
                                // mismatch in place of its general failure text.
                                _configMismatch = true;
                            }

                            _hasHardwareErrorOccurred = true;
                            // Progress.ErrorCode is checked by AvailableModes after its progress
                            // wait, which turns it into a hardware error.
                            Progress.ErrorCode = errorCode;
                            // As in the state callback, startup is only ended when no sensor is
                            // still connecting or calibrating.
                            if (!IsConnecting)
                            {
                                Progress?.Startup.Set();
                                Download.Reset();
                            }
                            throw new Exception($"Fatal Error {Resources.StringErrorCode} {(int)errorCode}");
                        }
                        case ExceptionType.VALIDATION_ERROR:
                        {
                            // Invalid image content flags the hardware whichever sensor reports
                            // it, before the selected-sensor test below.
                            if (errorCode == ErrorCode.INVALID_RAW_IMAGE_CONTENT || errorCode == ErrorCode.INVALID_IMAGE_CONTENT)
                            {
                                _hasHardwareErrorOccurred = true;
                            }

                            message = $"{sensor.SerialNumber}: {errorEvent}";
                            prdName += Resources.StringError;
                            switch (errorCode)
                            {
                                case ErrorCode.HARDWARE_ERROR:
                                case ErrorCode.DEVICE_NOT_AVAILABLE:
                                case ErrorCode.INVALID_STATE_COMMAND_REFUSED:
                                case ErrorCode.COMMAND_REFUSED_EVENT:
                                {
                                    // For these four codes, only the selected sensor's errors
                                    // throw and flag the hardware; errors from other sensors fall
                                    // through.
                                    if (_selectedSensor.SensorId == sensor.SensorId)
                                    {
                                        _hasHardwareErrorOccurred = true;
                                        throw new Exception(Resources.StringHardwareError);
                                    }
                                    break;
                                }
                            }

                            // Only another sensor's refusal gets here: it is traced without flagging
                            // the hardware.
                            if (errorCode == ErrorCode.COMMAND_REFUSED_EVENT)
                            {
                                Trace.WriteLine($"{Resources.StringErrorSensorInitialization} {Resources.StringErrorCode} {errorCode} {message} {prdName}");
                            }
                            break;
                        }
                        case ExceptionType.WARNING:
                        {
                            // Timeouts and busy disconnects count only for the selected sensor.
                            if (errorCode == ErrorCode.TIMEOUT || errorCode == ErrorCode.DEVICE_DISCONNECTED_WHILE_BUSY)
                            {
                                if (_selectedSensor.SensorId == sensor.SensorId)
                                {
                                    _hasHardwareErrorOccurred = true;
                                }
                            }

                            // DEVICE_NOT_AVAILABLE flags the hardware only while the reporting
                            // sensor is armed or acquiring, whichever sensor that is.
                            if (errorCode == ErrorCode.DEVICE_NOT_AVAILABLE)
                            {
                                if (sensor.DetectorState == DetectorState.DETECTOR_ARMED_STATE ||
                                    sensor.DetectorState == DetectorState.DETECTOR_ACQUIRING_STATE)
                                {
                                    _hasHardwareErrorOccurred = true;
                                }
                            }

                            // The plugin's own error enum is cast into ErrorCode so it can be
                            // compared with the code the API delivers.
                            if (errorCode == (ErrorCode)PluginSensorError.PLUGIN_HOST_CONNECTION_ERROR)
                            {
                                if (sensor.DetectorState == DetectorState.DETECTOR_ARMED_STATE ||
                                    sensor.DetectorState == DetectorState.DETECTOR_ACQUIRING_STATE)
                                {
                                    _hasHardwareErrorOccurred = true;
                                }
                                lock (SensorListLock)
                                {
                                    // Emptying the list makes WaitForImage report that no sensors
                                    // were found until something enumerates again. The throw that
                                    // follows happens before message is filled, so the trace
                                    // carries only the exception and prdName.
                                    SensorList = new PolarisSensor[0];
                                }
                                throw new Exception($"Connection to Polaris Agent has been lost {Resources.StringErrorCode} {errorCode}");
                            }
                            
                            message = $"{sensor.SerialNumber}: {errorEvent}";
                            prdName += Resources.StringWarning;
                            break;
                        }
                        // NORMAL_ERROR sets no message and flags nothing, apart from the timeout
                        // check after the switch.
                        case ExceptionType.NORMAL_ERROR:
                        {
                            break;
                        }
                        default:
                        {
                            // Unknown exception types replace the product prefix too, not only the
                            // message.
                            message = Resources.StringUndefined;
                            prdName = Resources.StringUndefined;
                            break;
                        }
                    }

                    // Runs for every exception type that did not throw above, including
                    // NORMAL_ERROR and unknown ones.
                    if (errorCode == ErrorCode.TIMEOUT || errorCode == ErrorCode.DEVICE_DISCONNECTED_WHILE_BUSY)
                    {
                        if (_selectedSensor.SensorId == sensor.SensorId)
                        {
                            _hasHardwareErrorOccurred = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    _hasHardwareErrorOccurred = true;
                    Trace.WriteLine($"{e} {message} {prdName}");
                }
            };

            // Log callback. The message is read as a JSON object of string pairs; a parse failure
            // is swallowed and leaves _lockInfo as it was.
            LogEventCb = delegate (ulong deviceId, string timeStamp, string logMessage)
            {
                try
                {
                    _lockInfo = JsonConvert.DeserializeObject<IDictionary<string, string>>(logMessage);
                    if (_lockInfo.TryGetValue("Error", out string error))
                    {
                        // Lock details are kept only when the Error entry is the decimal text of
                        // CONFIG_FILE_NOT_ACCESSIBLE; any other error, or none, empties the
                        // dictionary.
                        if (error != ((int)ErrorCode.CONFIG_FILE_NOT_ACCESSIBLE).ToString())
                        {
                            _lockInfo.Clear();
                        }
                    }
                    else
                    {
                        _lockInfo.Clear();
                    }
                }
                catch (Exception)
                {
                }
            };

            Progress = new Progress();
            #endregion
            // Registers the exit hook that shuts down the API when the process ends.
            AppDomain.CurrentDomain.ProcessExit += OnExit;
        }
        #endregion

        #region Interface IPluginEx
        /// <summary>
        /// Stores the plugin name before OpenSensor, so the brand filter applied by any enumeration
        /// sees it.
        /// </summary>
        public void OpenSensorEx(string pluginName, Modality modality, string configuration)
        {
            _pluginName = pluginName;
            OpenSensor(modality, configuration);
        }
        #endregion Interface IPluginEx

        #region OnExit
        private static void OnExit(object obj, EventArgs e)
        {
            // Unsubscribes first so the shutdown runs at most once.
            AppDomain.CurrentDomain.ProcessExit -= OnExit;
            // ApiExit is skipped when initialization failed because the configuration was not
            // accessible.
            if (_initRes != ErrorCode.CONFIG_FILE_NOT_ACCESSIBLE)
            {
                PolarisImports.ApiExit.Invoke();
            }
        }
        #endregion


        #region IDigitalSensorEx
        public bool SupportsConfiguration => false;

        public bool SupportsTriggered => true;

        /// <summary>
        /// Creates the window handle, initializes the API under a wait cursor, and turns a failure
        /// into an exception whose text depends on the cause.
        /// </summary>
        public void OpenSensor(Modality modality, string configuration)
        {
            // Resetting first means the 500 ms wait below reflects this call, not an earlier
            // success.
            Initialized.Reset();
            CreateParams createParams = new CreateParams();
            createParams.Caption = "Polaris USB";

            // Creates the handle only on the first call; later opens reuse it.
            if (this.Handle == IntPtr.Zero)
            {
                this.CreateHandle(createParams);
            }

            Application.UseWaitCursor = true;
            var result = Initialize();
            Application.UseWaitCursor = false;
            // Throws only when Initialize failed and Initialized is still unsignalled after 500
            // ms. Initialize sets it only on success, so a failure normally costs 500 ms before
            // the throw.
            if (result != ErrorCode.SUCCESS && !Initialized.WaitOne(500))
            {
                // A config version mismatch reported through the error callback takes precedence
                // over the returned code.
                if (_configMismatch)
                {
                    _configMismatch = false;
                    throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, (int)result, $"{Resources.StringFatalError} {Resources.StringErrorCode}"));
                }

                // For a configuration held by someone else, the message names the user and process
                // when both are known.
                if (result == ErrorCode.CONFIG_FILE_NOT_ACCESSIBLE)
                {
                    var lockOwnerDetails = string.Empty;
                // If the log callback did not supply User, Process and a matching Error, the lock
                // details are read from Settings.GetLockInfo instead.
                if (
                        !_lockInfo.TryGetValue("User", out var user) || 
                        !_lockInfo.TryGetValue("Process", out var process) || 
                        !_lockInfo.TryGetValue("Error", out var error) ||
                        error != ((int)ErrorCode.CONFIG_FILE_NOT_ACCESSIBLE).ToString() )
                    {
                        _lockInfo = Settings.GetLockInfo();
                        _lockInfo.TryGetValue("User", out user);
                        _lockInfo.TryGetValue("Process", out process);
                    }

                    // Cleared so a later failure does not show stale lock details.
                    _lockInfo.Clear();
                    // Details are added only when both user and process are non-blank; otherwise
                    // the message only says the configuration is in use.
                    if (!string.IsNullOrEmpty(user?.Trim()))
                    {
                        if (!string.IsNullOrEmpty(process?.Trim()))
                        {
                            lockOwnerDetails = $"{Environment.NewLine}{Environment.NewLine}{Resources.StringUser}: {user}{Environment.NewLine}{Resources.StringProcess}: {process}";
                        }
                    }

                    throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, (int)result, $"{Environment.NewLine}{Resources.StringInUse} {lockOwnerDetails}"));
                }

                // Any other failure gets the general initialization error text.
                throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, (int)result, $"{Environment.NewLine}{Resources.StringErrorSensorInitialization}"));
            }
        }

        /// <summary>
        /// Once initialization has succeeded, later calls only signal Initialized again. Exceptions
        /// from the API call are swallowed, so the previous _initRes is returned, which is
        /// STATUS_API_NOT_INITIALIZED on the first attempt.
        /// </summary>
        public static ErrorCode Initialize()
        {
            try
            {
                if (_initRes == ErrorCode.SUCCESS)
                {
                    Initialized.Set();
                    return _initRes;
                }

                // Registers the four callbacks with the API, along with the default calibration
                // path and two fixed strings.
                _initRes = PolarisImports.ApiInitialize.Invoke(StatusEventCb, StateEventCb, ErrorEventCb, LogEventCb, PolarisImports.DefaultCalibrationPath, "SYDAVIASensors", "YOUR_STANDALONE_KEY");

                if (_initRes == ErrorCode.SUCCESS)
                {
                    Initialized.Set();
                }
            }
            catch (Exception)
            {
            }

            return _initRes;
        }

        /// <summary>
        /// Nothing to do per sensor; the API is initialized in OpenSensor and sensors are chosen
        /// through CurrentMode.
        /// </summary>
        public void InitializeSensor()
        {
        }


        /// <summary>
        /// Checks, in order, that sensors are listed, a sensor is selected and a mode is set. It
        /// then arms the selected sensor and clears the acquisition flags.
        /// </summary>
        public void WaitForImage()
        {
            lock (SensorListLock)
            {
                if (SensorList.Length == 0)
                {
                    throw new Exception(Resources.StringNoSensorsFound);
                }
            }

            if (string.IsNullOrEmpty(_selectedSensor.SerialNumber))
            {
                throw new Exception(Resources.StringNoSensorSelected);
            }

            if (_binningMode == BinningMode.None)
            {
                throw new Exception(Resources.StringErrorBinningMode);
            }

            // A failed arm throws before the flags are cleared, so their earlier values remain.
            var result = PolarisImports.ArmSensor.Invoke(_selectedSensor.SensorId);
            if (result != ErrorCode.SUCCESS)
            {
                throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, (int)result, Resources.StringErrorArmSensor));
            }

            _hasSensorDetectedXray = false;
            _isImageReadyForTransfer = false;
            _hasHardwareErrorOccurred = false;
        }


        /// <summary>
        /// Each poll checks that the selected sensor is still enumerated. A missing sensor turns
        /// into a hardware error, which is reported before the trigger flag.
        /// </summary>
        public bool IsTriggered()
        {
            // IsSensorPresent enumerates every brand, so after this call SensorList holds
            // unfiltered sensors until the next filtered enumeration.
            if (!IsSensorPresent(_selectedSensor.SensorId))
            {
                _hasHardwareErrorOccurred = true;
            }

            if (_hasHardwareErrorOccurred)
            {
                throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, Resources.StringHardwareError));
            }

            return _hasSensorDetectedXray;
        }


        /// <summary>
        /// Unlike IsTriggered, this does not re-check that the sensor is present.
        /// </summary>
        public bool IsSensorImageReady()
        {
            if (_hasHardwareErrorOccurred)
            {
                throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, Resources.StringHardwareError));
            }

            return _isImageReadyForTransfer;
        }


        /// <summary>
        /// Reads the sensor info and image size for the current binning mode, then fetches the
        /// image and its histogram. The pixels are converted to bytes and passed through
        /// Authentication, and everything is wrapped in ImageData.
        /// </summary>
        public ImageData GetSensorImage()
        {
            unchecked
            {
                // Get current calibrated image dimensions
                int imageWidth = 0, imageHeight = 0;
                var result = PolarisImports.GetSensorInfo.Invoke(_selectedSensor.SensorId, out var sensorInfo);
                if (result != ErrorCode.SUCCESS)
                {
                    throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, (int)result, Resources.StringErrorGetSensorInfo));
                }
                result = PolarisImports.GetImageDimension.Invoke(_selectedSensor.SensorId, ref imageWidth, ref imageHeight, (CommonData.BinningMode)_binningMode);
                // A SUCCESS result with a zero or negative width or height is also rejected, since
                // the buffers are sized from these values.
                if (result != ErrorCode.SUCCESS || imageWidth <= 0 || imageHeight <= 0)
                {
                    throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, (int)result, Resources.StringErrorGetImageSize));
                }

                // Get calibrated image
                var image = new Image { data = new ushort[imageWidth * imageHeight], info = new ImageInfo() };
                // One bin per 16-bit pixel value (65536 bins), filled by GetImage16 and used below
                // for RawMin and RawMax.
                var histogram = new uint[1 << 16];
                result = PolarisImports.GetImage16.Invoke(_selectedSensor.SensorId, image.data, out image.info, (CommonData.BinningMode)_binningMode, 0, histogram);

                if (result != ErrorCode.SUCCESS)
                {
                    throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, (int)result, Resources.StringErrorGetImage));
                }

                // Decrypt received data
                var imageBuffer = new byte[2 * imageWidth * imageHeight];
                // Two bytes per pixel in the machine's byte order; e.g. a 1000 × 1300 image gives
                // 2,600,000 bytes.
                Buffer.BlockCopy(image.data, 0, imageBuffer, 0, image.data.Length * 2);
                // Authentication is given a fixed key and transforms the byte buffer in place
                // before the pixels are used.
                var authentication = new Authentication();
                authentication.SetKey(24803, "SYDAVIASensors");
                authentication.ImageEncryptDecrypt(imageBuffer, image.data.Length * 2);
                // After this copy back and the copy out again, imageBuffer holds the transformed
                // bytes that become ImageData.Data.
                Buffer.BlockCopy(imageBuffer, 0, image.data, 0, image.data.Length * 2);
                Buffer.BlockCopy(image.data, 0, imageBuffer, 0, image.data.Length * 2);
                // Drops the ushort array; only the byte buffer is kept.
                image.data = null;

                // Copy image to SYDAVIA acquisition data structure
                var imageData = new ImageData
                {
                    BitDepth = 16,
                    Data = imageBuffer,
                    DeviceFirmwareVersion = sensorInfo.FirmwareVersion,
                    DeviceManufacturer = sensorInfo.ManufacturerName,
                    DeviceModality = Modality.DIGITAL_INTRAORAL,
                    DeviceModelName = sensorInfo.ModelName,
                    DeviceSerialNumber = sensorInfo.SerialNumber,
                    DeviceSoftwareVersion = sensorInfo.APIVersion,
                    DeviceTechnology = Technology.CCD,
                    ExposureMicrograys = 0,
                    ExposureMilliamps = 0,
                    ExposureMilliseconds = 0,
                    ExposurePeakKilovoltage = 0,
                    Height = imageHeight,
                    Width = imageWidth,
                    IsGray = true,
                    IsStandardPhotometricInterpretation = true,
                    Orientation = ImageOrientation.LEFT_OF_IMAGE_IS_LEFT_OF_PATIENT,
                    PixelSizeX = ((_binningMode == BinningMode.HighResolution ? sensorInfo.PixelSpacingX * 2 : sensorInfo.PixelSpacingX) / 1000.0),
                    PixelSizeY = ((_binningMode == BinningMode.HighResolution ? sensorInfo.PixelSpacingY * 2 : sensorInfo.PixelSpacingY) / 1000.0)
                };

                // Calculate RawMin and RawMax
                var thresh = (int)Math.Round(imageWidth * imageHeight * 0.01);
                // thresh is 1% of the pixel count, rounded; e.g. 1000 × 1300 gives 13000. Below 50
                // pixels it rounds to 0, so the first bin examined qualifies at once.
                uint bincount = 0;
                // RawMin is the lowest value at which the running count from the bottom reaches
                // thresh, which ignores the darkest 1% of pixels.
                for (var i = 0; i < histogram.Length; i++)
                {
                    bincount += histogram[i];
                    if (bincount >= thresh)
                    {
                        imageData.RawMin = (ushort)i;
                        break;
                    }
                }

                bincount = 0;
                // RawMax mirrors RawMin from the top bin down, ignoring the brightest 1% of
                // pixels.
                for (var i = histogram.Length - 1; i >= 0; i--)
                {
                    bincount += histogram[i];
                    if (bincount >= thresh)
                    {
                        imageData.RawMax = (ushort)i;
                        break;
                    }
                }

                // Both limits are shifted left by one bit, which doubles them; e.g. 1200 becomes
                // 2400.
                imageData.RawMin <<= 1;
                imageData.RawMax <<= 1;
                

                return imageData;
            }
        }


        /// <summary>
        /// Does nothing when no sensor is selected; otherwise it aborts the selected sensor's
        /// command and throws if the abort fails.
        /// </summary>
        public void CancelAcquisition()
        {
            if (string.IsNullOrEmpty(_selectedSensor.SerialNumber))
            {
                return;
            }

            var result = PolarisImports.AbortCommand.Invoke(_selectedSensor.SensorId);
            if (result != ErrorCode.SUCCESS)
            {
                throw new Exception(ErrorInfo.GetErrorMessage(_selectedSensor.SensorId, (int)result, Resources.StringErrorSensorDisarm));
            }
        }
        /// <summary>
        /// Nothing is released per sensor; the API is shut down by OnExit when the process ends.
        /// </summary>
        public void CloseSensor()
        {
        }


        /// <summary>
        /// Shows a message box on the calling thread and always returns false, matching
        /// SupportsConfiguration.
        /// </summary>
        public bool ConfigureSensor(Modality modality, ref string configuration)
        {
            MessageBox.Show(Resources.StringDeviceConfigurationNotSupported);
            return false;
        }
        #endregion


        #region IMultipleDeviceModes

        public bool SupportsMultipleModes => true;

        /// <summary>
        /// Waits for initialization, refreshes the filtered sensor list and may show startup
        /// progress. It returns two mode names per sensor, or two plain names when no sensor is
        /// listed.
        /// </summary>
        public string[] AvailableModes
        {
            get
            {
                var names = new string[] { };
                Application.UseWaitCursor = true;
                // Fails with PLUGIN_INIT_ERROR if Initialized is not signalled within
                // Progress.SwinitTimeout.
                var init = Initialized.WaitOne(Progress.SwinitTimeout);
                Application.UseWaitCursor = false;
                var result = init ? ErrorCode.SUCCESS : ErrorCode.PLUGIN_INIT_ERROR;
                if (result != ErrorCode.SUCCESS)
                {
                    throw new Exception($"{Resources.StringErrorInitialization} {Resources.StringErrorCode} {(int)result}");
                }

                // Sensors are listed only when the host process is named SYDAVIA (compared
                // case-insensitively). Any other host receives an empty array.
                if (Process.GetCurrentProcess().ProcessName.ToUpper() == "SYDAVIA")
                {
                    // Refreshes the brand-filtered list so the names below reflect the sensors now
                    // attached.
                    if (EnumerateBrand() != ErrorCode.SUCCESS)
                    {
                        throw new Exception(Resources.StringErrorEnumerate);
                    }

                    // Progress is shown only when startup has not ended within 250 ms and sensors
                    // exist. The hardware-init timeout is used if no download has started within
                    // 100 ms, then the calibration timeout once Download is signalled.
                    if (!Progress.Startup.WaitOne(250))
                    {
                        int sensorListLength;
                        lock (SensorListLock)
                        {
                            sensorListLength = SensorList.Length;
                        }
                        if (sensorListLength > 0)
                        {
                            if (!Download.WaitOne(100))
                            {
                                Progress?.Start(Progress.HwinitTimeout);
                            }

                            if (Download.WaitOne(1))
                            {
                                Progress?.Start(Progress.calibTimeout);
                            }
                            // An error code recorded by the fatal error callback during startup
                            // becomes a hardware error for the next acquisition.
                            if (Progress.ErrorCode != ErrorCode.SUCCESS)
                            {
                                _hasHardwareErrorOccurred = true;
                            }
                        }
                    }

                    lock (SensorListLock)
                    {
                        // With no sensors, the generic names let a mode be chosen; the CurrentMode
                        // setter accepts them without a serial number.
                        if (SensorList.Length == 0)
                        {
                            return new string[] { "High Resolution Mode", "Ultra Resolution Mode" };
                        }

                        // Each sensor gives two entries, e.g. serial AB12 yields "AB12 - High
                        // Resolution Mode" followed by "AB12 - Ultra Resolution Mode".
                        names = new string[SensorList.Length * 2];
                        for (var i = 0; i < SensorList.Length; i++)
                        {
                            var index = i * 2;
                            names[index] = $"{SensorList[i].SerialNumber} - High Resolution Mode";
                            names[index + 1] = $"{SensorList[i].SerialNumber} - Ultra Resolution Mode";
                        }
                    }
                }
                // A host with another process name gets the empty array.
                return names;
            }
        }

        public string CurrentMode
        {
            get
            {
                // Builds the same strings AvailableModes offers, so the getter's value can be fed
                // back into the setter.
                switch (_binningMode)
                {
                    case BinningMode.UltraResolution:
                        lock (SensorListLock)
                        {
                            return SensorList.Length == 0
                                ? "Ultra Resolution Mode"
                                : $"{_selectedSensor.SerialNumber} - Ultra Resolution Mode";
                        }
                    case BinningMode.HighResolution:
                        lock (SensorListLock)
                        {
                            return SensorList.Length == 0
                                ? "High Resolution Mode"
                                : $"{_selectedSensor.SerialNumber} - High Resolution Mode";
                        }
                    default:
                        return string.Empty;
                }
            }
            set
            {
                string mode;

                // A name containing '-' is read as "serial - mode". E.g. "AB12 - High Resolution
                // Mode" selects serial AB12 and HighResolution. A serial that itself contains '-'
                // gives more than two parts and throws ArgumentException.
                if (value.Contains('-'))
                {
                    var values = value.Split('-');
                    if (values.Length != 2)
                    {
                        throw new ArgumentException();
                    }

                    var serialNumber = values[0].Trim();
                    mode = values[1].Trim();
                    lock (SensorListLock)
                    {
                        // An unknown serial leaves _selectedSensor as FirstOrDefault's default.
                        _selectedSensor = SensorList.FirstOrDefault(s => s.SerialNumber == serialNumber);
                    }
                }
                else
                {
                    // Without a serial, the first listed sensor is selected; with an empty list
                    // the previous selection stays.
                    lock (SensorListLock)
                    {
                        if (SensorList.Length != 0)
                        {
                            _selectedSensor = SensorList[0];
                        }
                    }

                    mode = value;
                }

                // Any unrecognised mode resets the binning to None, so WaitForImage will refuse to
                // arm.
                switch (mode)
                {
                    case "Ultra Resolution Mode":
                        _binningMode = BinningMode.UltraResolution;
                        break;
                    case "High Resolution Mode":
                        _binningMode = BinningMode.HighResolution;
                        break;
                    default:
                        _binningMode = BinningMode.None;
                        break;
                }
            }
        }

        /// <summary>
        /// If the count call fails, the list is left unchanged and the failing code is returned.
        /// Unless allBrands is set, only sensors of the plug-in's brand are kept.
        /// </summary>
        private static ErrorCode EnumerateBrand(bool allBrands = false)
        {
            ErrorCode result;
            // The count, fill and filter all run under the lock, so readers never see a partly
            // built list.
            lock (SensorListLock)
            {
                _sensorCount = 0;
                // _sensorCount is zeroed first and then written by the count call.
                result = PolarisImports.GetSensorCount.Invoke(out _sensorCount);
                if (result == ErrorCode.SUCCESS)
                {
                    if (_sensorCount > 0)
                    {
                        SensorList = new PolarisSensor[_sensorCount];
                        // The array is sized by the count and filled by the API, which also writes
                        // back the count. The returned code comes from the count call only.
                        PolarisImports.EnumerateSensors.Invoke(SensorList, out _sensorCount);
                        if (!allBrands)
                        {
                            var listSensorFiltered = new List<PolarisSensor>();
                            foreach (var sensor in SensorList)
                            {
                                // KAVOS sensors are the JalroTra brand; a SYDAVIA sensor is named by its product id.
                                var brand = sensor.ProductId == ProductId.KAVOS1 || sensor.ProductId == ProductId.KAVOS2 ? "JalroTra" : $"{sensor.ProductId}";
                                // A sensor is kept when its brand string contains the plugin name,
                                // ignoring case; KAVOS1 and KAVOS2 share one brand string.
                                if (ContainsBrand(new string[] { brand }, new string[] { _pluginName }))
                                {
                                    listSensorFiltered.Add(sensor);
                                }
                            }

                            SensorList = listSensorFiltered.ToArray();
                        }
                    }
                    else
                    {
                        // A successful count of zero empties the list, unlike a failed count,
                        // which leaves it as it was.
                        SensorList = new PolarisSensor[0];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true as soon as any entry of str contains any token, with both upper-cased so
        /// the match ignores case.
        /// </summary>
        private static bool ContainsBrand(string[] str, string[] token)
        {
            var found = false;
            foreach (var t in token)
            {
                foreach (var s in str)
                {
                    if (s.ToUpper().Contains(t.ToUpper()))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Lists every brand to see whether any sensor is connecting or calibrating, then restores
        /// the brand-filtered list. Each read therefore makes two rounds of enumeration calls.
        /// </summary>
        private static bool IsConnecting
        {
            get
            {
                EnumerateBrand(true);

                bool connecting;
                lock (SensorListLock)
                {
                    connecting = SensorList.Any(sensor =>
                        sensor.DetectorState == DetectorState.DETECTOR_CONNECTING_STATE ||
                        sensor.DetectorState == DetectorState.DETECTOR_CALIBRATING_STATE);
                }

                EnumerateBrand();
                return connecting;
            }
        }

        /// <summary>
        /// Lists every brand, so a sensor counts as present whatever its brand. SensorList stays
        /// unfiltered after this call.
        /// </summary>
        private static bool IsSensorPresent(ulong sensorId)
        {
            EnumerateBrand(true);
            bool found;
            lock (SensorListLock)
            {
                found = SensorList.Any(sensor => sensor.SensorId == sensorId);
            }
            return found;
        }
        #endregion


        #region IPlugin
        public string Description => "SYDAVIA Polaris Sensors Plug-in";
        /// <summary>
        /// Only the extended plugin information is supported; reading this throws with a message
        /// pointing to it.
        /// </summary>
        public PluginInformation[] PluginInformation => throw new NotImplementedException(Resources.StringUseIPluginEx);
        /// <summary>
        /// Two entries sharing this assembly's name, differing only in display name and InternalID.
        /// </summary>
        public PluginInformationEx[] PluginInformationEx =>
            new[]
            {
                new PluginInformationEx
                {
                    Name = TitaniumPluginInfoName, Assembly = Assembly.GetExecutingAssembly().GetName().Name,
                    PluginType = PluginType.DEVICE, Modality = Modality.DIGITAL_INTRAORAL,
                    LicenseType = LicenseType.UNLICENSED, InternalID = "SYDAVIA"
                },
                new PluginInformationEx
                {
                    Name = IxsPluginInfoName, Assembly = Assembly.GetExecutingAssembly().GetName().Name,
                    PluginType = PluginType.DEVICE, Modality = Modality.DIGITAL_INTRAORAL,
                    LicenseType = LicenseType.UNLICENSED, InternalID = "JalroTra"
                }
            };
        #endregion


        #region IPreview
        /// <summary>
        /// Never assigned, so it is always false; the preview members below all throw
        /// NotImplementedException.
        /// </summary>
        public bool SupportsPreview { get; }
        public v1.PreviewType PreviewType => throw new NotImplementedException();

        public bool IsPreviewReady()
        {
            throw new NotImplementedException();
        }

        public PreviewData GetPreviewData()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
