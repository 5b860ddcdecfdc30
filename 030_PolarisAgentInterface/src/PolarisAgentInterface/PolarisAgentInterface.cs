using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonData;
using static CommonData.PolarisImports;
using NormeZo;
using log4net;
using Newtonsoft.Json;
using Polaris.DataContract;
using PolarisAgentInterface.Messages;

namespace PolarisAgentInterface
{
    /// <summary>
    /// Loopback TCP front end for the sensor library. Each connection is a subscriber. Requests
    /// from all connections funnel through one queue and one worker, and replies go out through a
    /// second queue and worker.
    /// </summary>
    public class PolarisAgentInterface
    {
        public const string PluginName = "DevicePlugins.PolarisSensors";

        private static readonly ILog Log = LogManager.GetLogger(typeof(PolarisAgentInterface));
        public const int DefaultPort = 9100;

        private TcpListener _listener;

        private string _calibrationPath = string.Empty;

        private string _configBasePath = string.Empty;

        private string _logBasePath = string.Empty;

        public static RequestedImage ReqImage { get; set; }

        public static AutoResetEvent _responseAvailable = new AutoResetEvent(false);
        private readonly AutoResetEvent _requestAvailable = new AutoResetEvent(false);
        private readonly ManualResetEvent _serviceShutdown = new ManualResetEvent(false);

        /// <summary>
        /// Starts signalled. ProcessRequests resets it while a command runs and sets it again
        /// afterwards, including on an exception, so requests execute one at a time.
        /// </summary>
        public ManualResetEvent _requestReady = new ManualResetEvent(true);
        private static readonly ManualResetEvent _powerSuspended = new ManualResetEvent(false);
        /// <summary>
        /// This stays POLARIS_STATUS_NOT_INIT until APIInitialize gets a non-empty licensee. Later
        /// calls with an empty licensee return this cached value without touching the library.
        /// </summary>
        private static ErrorCode _apiReady = ErrorCode.POLARIS_STATUS_NOT_INIT;
        public static MotionDispatcher MotionDispatcher = new MotionDispatcher();

        public static string AppLicensee { get; set; } = string.Empty;
        public static string AppLicense { get; set; } = string.Empty;
        /// <summary>
        /// Shared by all requests. The image commands overwrite it with -1 before parsing their own
        /// parameters.
        /// </summary>
        public static BinningMode Binning { get; set; } = BinningMode.BinningMode2x2;

        private readonly PolarisAgentSubscriber _polarisAgentSubscriber;

        /// <summary>
        /// Filled by each connection's ProcessClient and drained only by ProcessRequests.
        /// </summary>
        public ConcurrentQueue<SensorRequest> _requestQueue;
        /// <summary>
        /// Holds SensorResponse objects, sent to one client, and any other object, broadcast to all
        /// subscribers.
        /// </summary>
        public static ConcurrentQueue<object> _responseQueue = new ConcurrentQueue<object>();

        /// <summary>
        /// Guarded by locking on the set itself.
        /// </summary>
        private readonly HashSet<Subscriber> _subscribers;

        public class Subscriber : IDisposable
        {
            public TcpClient Client;
            private bool IsDisposed = false;

            public void Dispose()
            {
                Dispose(true);
            }

            private void Dispose(bool disposing)
            {
                if (!this.IsDisposed)
                {
                    if (disposing)
                    {
                        if (Client != null)
                        {
                            Client.LingerState = new LingerOption(true, 0);
                            Client.GetStream().FlushAsync();
                            Client.Client?.Shutdown(SocketShutdown.Both);
                            Client.Close();
                            Client.Dispose();
                            // Nulling the client makes the Client != null checks skip this
                            // subscriber once it is disposed.
                            Client = null;
                        }
                    }
                    this.IsDisposed = true;
                }
            }
        }

        public PolarisAgentInterface()
        {
            _polarisAgentSubscriber = new PolarisAgentSubscriber(1);
            _requestQueue = new ConcurrentQueue<SensorRequest>();
            _subscribers = new HashSet<Subscriber>();
        }

        ~PolarisAgentInterface() { }

        /// <summary>
        /// Initializes the library with the built-in license before opening the listener. On
        /// failure it reports through the automation agent and returns false, and no server task
        /// starts.
        /// </summary>
        public bool Start()
        {
            // An empty setting falls back to the default calibration path.
            string calibrationPath = PolarisImports.Settings.GetSetting("BasePath/Calibration");
            if (calibrationPath == string.Empty)
            {
                calibrationPath = PolarisImports.DefaultCalibrationPath;
            }

            _polarisAgentSubscriber.Start();

            var agent = new AutomationAgent();
            // init polaris api
            ErrorCode ec = APIInitialize(calibrationPath, PolarisImports.LicenseeSydavia, PolarisImports.LicenseSydavia);
            if (ec != ErrorCode.POLARIS_SUCCESS)
            {
                lock (PolarisImports.SensorList)
                {
                    agent.Error("", ProductId.ProductIdUnknown, ExceptionType.ExceptionError, ec, DetectorEvent.DetectorEventDeviceNotReady, -1, PolarisImports.SensorList.ToList());
                }

                Log.Error($"Initialization Error: {ec}");
                return false;
            }

            // Loopback only, so only processes on this machine can connect.
            var address = IPAddress.Loopback;
            var port = GetPort();

            // LongRunning gives each blocking loop its own thread instead of holding a thread-pool
            // worker.
            new Task( () => {
                Listener(address, port);
            }, TaskCreationOptions.LongRunning).Start(TaskScheduler.Default);

            new Task(ProcessRequests, TaskCreationOptions.LongRunning).Start(TaskScheduler.Default);
            new Task(ProcessResponses, TaskCreationOptions.LongRunning).Start(TaskScheduler.Default);

            agent.ServiceActive();
            Log.Info("PolarisAgentInterface started.");
            return true;
        }

        public void Stop()
        {
            // Shutdown is signalled first so every loop exits at its next wait. The library exit
            // comes last, after all clients are closed.
            _serviceShutdown?.Set();

            if (MotionDispatcher != null)
            {
                MotionDispatcher.MotionShutdown.Set();
                MotionDispatcher.Stop();
                MotionDispatcher.Dispose();
            }

            AutomationAgent agent = new AutomationAgent();
            agent.ServiceShutdown();
            
            _polarisAgentSubscriber.Stop();
            _polarisAgentSubscriber.Dispose();

            // The lock is held for the whole loop and the Clear. The finally block in
            // ProcessClient takes the same lock, so it cannot change the set while it is being
            // enumerated. Disposing each client makes its pending Read fail, which ends that
            // client's loop.
            lock (_subscribers)
            {
                foreach (Subscriber subscriber in _subscribers)
                {
                    subscriber.Dispose();
                }

                _subscribers.Clear();
            }

            _listener?.Stop();
            _listener = null;
            PolarisImports.APIExit();
        }

        private void ProcessResponses()
        {
            WaitHandle[] waitObjects =
            {
                this._serviceShutdown
            };

            Log.Info("Waiting for Responses...");
            // WaitAny returns 0 only once shutdown is signalled. Timeouts keep the loop polling
            // every 5 ms.
            while (WaitHandle.WaitAny(waitObjects, 5) != 0)
            {
                try
                {
                    var result = false;
                    object response = null;

                    if (!_responseQueue.IsEmpty)
                    {
                        result = _responseQueue.TryDequeue(out response);
                    }

                    if (result)
                    {
                        // A reply whose client has disconnected is dropped. It is neither sent nor
                        // broadcast.
                        var client = (response as SensorResponse)?.Client;
                        if (client!=null && client.Connected)
                        {
                            Response(client, response);
                        }
                        else if (!(response is SensorResponse))
                        {
                            // Any queued object that is not a SensorResponse is an event and goes
                            // to every connected subscriber.
                            lock (_subscribers)
                            {
                                foreach (var subscriber in this._subscribers
                                    .Where(subscriber => subscriber.Client != null && subscriber.Client.Connected)
                                    .Where(subscriber => subscriber.Client?.Connected == true))
                                {
                                    Response(subscriber.Client, response); ;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("ProcessResponses: " + ex?.ToString());
                }
            }
        }

        private void ProcessRequests()
        {
            // These persist across requests and are passed by ref to the library.
            var width = 0;
            var height = 0;

            var waitObjects = new WaitHandle[]
            {
                this._serviceShutdown, this._requestAvailable
            };

            Log.Info("Waiting for Requests...");
            while(WaitHandle.WaitAny(waitObjects, 5) != 0)
            {
                try
                {
                    // While the gate is closed this pass does nothing. The wait above still ends
                    // it within 5 ms.
                    if (!_requestReady.WaitOne(0))
                    {
                        continue;
                    }

                    if (!_requestQueue.IsEmpty && _requestQueue.TryDequeue(out var request))
                    {
                        // The gate closes before the command runs and reopens at the end of this
                        // pass or in the catch.
                        _requestReady.Reset();

                        if (Enum.TryParse(request.Command, out Requests cmd))
                        {
                            ushort[] imageData = null;
                            // Copying Id and Client lets the reply go only to the requester, and
                            // lets the requester match it to its request.
                            var response = new SensorResponse
                            {
                                Command = request.Command,
                                Sender = request.Sender,
                                Client = request.Client,
                                Id = request.Id
                            };

                            switch (cmd)
                            {
                                case Requests.Initialize:
                                    // Keys that are not sent keep the values stored by earlier
                                    // Initialize requests, because these are fields rather than
                                    // locals.
                                    foreach (var req in request.Parameters)
                                    {
                                        if (req.Key == "Licensee")
                                        {
                                            AppLicensee = req.Value;
                                        }

                                        if (req.Key == "License")
                                        {
                                            AppLicense = req.Value;
                                        }

                                        if (req.Key == "CalibrationPath")
                                        {
                                            _calibrationPath = req.Value;
                                        }

                                        if (req.Key == "ConfigBasePath")
                                        {
                                            _configBasePath = req.Value;
                                        }

                                        if (req.Key == "LogBasePath")
                                        {
                                            _logBasePath = req.Value;
                                        }
                                    }

                                    _calibrationPath = string.IsNullOrEmpty(_calibrationPath) ? PolarisImports.DefaultCalibrationPath : _calibrationPath;
                                    // If the request sent no Licensee and no earlier one was
                                    // stored, the library is not re-initialized and the cached
                                    // status becomes the result.
                                    response.Result = APIInitialize(_calibrationPath, AppLicensee, AppLicense);
                                    if (response.Result == ErrorCode.POLARIS_SUCCESS)
                                    {
                                        // After a successful init, any sensor still acquiring is
                                        // aborted. The list is then re-enumerated up to 100 times,
                                        // 10 ms apart (about one second plus enumeration time),
                                        // until every sensor reports Ready. If that never happens,
                                        // the reply still carries the init result.
                                        PolarisAgentEvents.EnumerateSensors();
                                        lock (PolarisImports.SensorList)
                                        {
                                            foreach (PolarisSensor detector in PolarisImports.SensorList)
                                            {
                                                if (detector.DetectorState == DetectorState.Acquire)
                                                {
                                                    PolarisImports.AbortCommand(detector.SensorId);
                                                }
                                            }

                                            var cnt = 0;
                                            while (cnt++ < 100)
                                            {
                                                PolarisAgentEvents.EnumerateSensors();
                                                // With an empty sensor list both counts are 0, so
                                                // the wait ends on the first pass.
                                                if (PolarisImports.SensorList.Where(sl => sl.DetectorState == DetectorState.Ready).Count() == PolarisImports.SensorList.Length)
                                                {
                                                    break;
                                                }
                                                Thread.Sleep(10);
                                            }
                                        }
                                    }

                                    // This runs whether initialization succeeded or failed.
                                    MotionDispatcher?.UpdateMotionListLicense(PolarisImports.SensorList);;
                                    break;
                                case Requests.Release:
                                    response.Result = APIRelease();
                                    break;
                                case Requests.EnumerateSensors:
                                    response.Result = PolarisAgentEvents.EnumerateSensors();
                                    if (PolarisImports.SensorList != null)
                                    {
                                        lock (PolarisImports.SensorList)
                                        {
                                            foreach (PolarisSensor detector in PolarisImports.SensorList)
                                            {
                                                response.Parameters[detector.SerialNumber] = JsonConvert.SerializeObject(detector, new JsonSerializerSettings()
                                                {
                                                    Culture = CultureInfo.InvariantCulture
                                                });
                                            }

                                            // Data holds the whole list as one JSON array, next to
                                            // the per-serial entries.
                                            response.Parameters["Data"] = JsonConvert.SerializeObject(PolarisImports.SensorList, new JsonSerializerSettings()
                                            {
                                                Culture = CultureInfo.InvariantCulture
                                            });
                                        }
                                    }
                                    break;
                                case Requests.GetSensorCount:
                                    response.Result = PolarisImports.GetSensorCount(out int nCount);
                                    response.Parameters["Count"] = nCount.ToString();
                                    // Doubled braces in an interpolated string are literal braces.
                                    // For example, a count of 3 gives {"Count":"3"}, with the
                                    // number as a string.
                                    response.Parameters["Data"] = $"{{\"Count\":\"{nCount}\"}}";
                                    break;
                                case Requests.GetSensorInformation:
                                    response.Result = PolarisImports.GetSensorInfo(request.DeviceId, out PolarisSensorInfo info);
                                    response.Parameters = info.Struct2Dict();
                                    response.Parameters["Data"] = JsonConvert.SerializeObject(info, new JsonSerializerSettings()
                                    {
                                        Culture = CultureInfo.InvariantCulture
                                    });
                                    break;
                                case Requests.GetSensorInformationRes:
                                    response.Result = PolarisImports.GetSensorInfoRes(request.DeviceId, out PolarisSensorInfoRes infoRes);
                                    response.Parameters = infoRes.Struct2Dict();
                                    response.Parameters["Data"] = JsonConvert.SerializeObject(infoRes, new JsonSerializerSettings()
                                    {
                                        Culture = CultureInfo.InvariantCulture
                                    });
                                    break;
                                case Requests.GetSensorHealthInformation:
                                    response.Result = PolarisImports.GetSensorHealthInformation(request.DeviceId, out PolarisSensorHealthInfo health);
                                    response.Parameters = health.Struct2Dict();
                                    response.Parameters["Data"] = JsonConvert.SerializeObject(health, new JsonSerializerSettings()
                                    {
                                        Culture = CultureInfo.InvariantCulture
                                    });
                                    break;
                                case Requests.GetSensorState:
                                    response.Result = PolarisImports.GetSensorState(request.DeviceId, out DetectorState state);
                                    response.Parameters["State"] = Convert.ToInt32(state).ToString();
                                    response.Parameters["Data"] = $"{{\"State\":\"{(int)state}\"}}";
                                    break;
                                case Requests.ArmSensor:
                                    response.Result = PolarisImports.ArmSensor(request.DeviceId);
                                    break;
                                // Disarm is carried out as an abort.
                                case Requests.DisarmSensor:
                                case Requests.AbortCommand:
                                    response.Result = PolarisImports.AbortCommand(request.DeviceId);
                                    break;
                                // Always reports success without calling the library.
                                case Requests.ErrorRecover:
                                    response.Result = ErrorCode.POLARIS_SUCCESS;
                                    break;
                                case Requests.GetImageDimension:
                                    // The first parseable Binning value wins. If the key is
                                    // present but no value parses, the previous Binning is used.
                                    // If the key is absent, the reply carries INVALID_PARAM with
                                    // no size.
                                    var binningListGetImageDimension = request.Parameters.Where(req => req.Key == "Binning").ToList();
                                    if (binningListGetImageDimension.ToList().Any())
                                    {
                                        foreach (var req in binningListGetImageDimension.ToList())
                                        {
                                            if (Enum.TryParse(req.Value, out BinningMode binningRequest))
                                            {
                                                Binning = binningRequest;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        response.Result = ErrorCode.POLARIS_INVALID_PARAM;
                                        // This break leaves the case, so the library is not
                                        // queried.
                                        break;
                                    }

                                    response.Result = PolarisImports.GetImageDimension(request.DeviceId, ref width, ref height, Binning);
                                    response.Parameters["Width"] = width.ToString();
                                    response.Parameters["Height"] = height.ToString();
                                    response.Parameters["Data"] = $"{{\"Width\":\"{width}\",\"Height\":\"{height}\"}}";
                                    break;
                                case Requests.NIMF_GetImageSize:
                                    var binningListNIMF_GetImageSize = request.Parameters.Where(req => req.Key == "Binning").ToList();
                                    if (binningListNIMF_GetImageSize.ToList().Any())
                                    {
                                        foreach (var req in binningListNIMF_GetImageSize.ToList())
                                        {
                                            if (Enum.TryParse(req.Value, out BinningMode binningRequest))
                                            {
                                                Binning = binningRequest;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        response.Result = ErrorCode.POLARIS_INVALID_PARAM;
                                        break;
                                    }

                                    response.Result = PolarisImports.NIMF_GetImageSize(request.DeviceId, ref width, ref height, Binning);
                                    response.Parameters["Width"] = width.ToString();
                                    response.Parameters["Height"] = height.ToString();
                                    response.Parameters["Data"] = $"{{\"Width\":\"{width}\",\"Height\":\"{height}\"}}";
                                    break;
                                case Requests.GetLastErrorEvent:
                                    response.Result = PolarisImports.GetLastErrorEvent(request.DeviceId, out int exceptionType, out int exceptionCode);
                                    response.Parameters["ExceptionType"] = exceptionType.ToString();
                                    response.Parameters["ExceptionCode"] = exceptionCode.ToString();
                                    response.Parameters["Data"] = $"{{\"ExceptionType\":\"{exceptionType}\",\"ExceptionCode\":\"{exceptionCode}\"}}";
                                    break;
                                case Requests.GetLastStatusEvent:
                                    response.Result = PolarisImports.GetLastStatusEvent(request.DeviceId, out int detectorEvent, out int param);
                                    response.Parameters["DetectorEvent"] = detectorEvent.ToString();
                                    response.Parameters["Param"] = param.ToString();
                                    response.Parameters["Data"] = $"{{\"DetectorEvent\":\"{detectorEvent}\",\"Param\":\"{param}\"}}";
                                    break;
                                case Requests.GetImage16:
                                    // -1 marks binning as not supplied, and only a parseable
                                    // Binning parameter replaces it. Unlike GetImageDimension, the
                                    // loop does not stop, so the last parseable value wins.
                                    Binning = (BinningMode)(-1);
                                    var gammaFactor = 0.0;
                                    var histogram = false;
                                    foreach (var req in request.Parameters)
                                    {
                                        switch (req.Key)
                                        {
                                            case "Binning":
                                                if (!Enum.TryParse(req.Value, out BinningMode binningRequest))
                                                {
                                                    break;
                                                }

                                                Binning = binningRequest;
                                                break;
                                            case "GammaFactor":
                                                var styles = NumberStyles.Float;
                                                // The invariant culture makes "1.5" parse the same
                                                // on every system locale. Unparseable text leaves
                                                // the factor at 0.0.
                                                if (!double.TryParse(req.Value, styles, CultureInfo.InvariantCulture, out gammaFactor))
                                                {
                                                    gammaFactor = 0.0;
                                                }

                                                break;
                                            case "Histogram":
                                                // bool.TryParse ignores case, so "True" and "true"
                                                // both enable the histogram.
                                                if (!bool.TryParse(req.Value, out histogram))
                                                {
                                                    histogram = false;
                                                }

                                                break;
                                        }
                                    }

                                    if (Binning == (BinningMode)(-1))
                                    {
                                        response.Result = ErrorCode.POLARIS_INVALID_PARAM;
                                        break;
                                    }

                                    // The size is queried with the same binning as the read below,
                                    // so the buffer matches the image.
                                    response.Result = PolarisImports.GetImageDimension(request.DeviceId, ref width, ref height, Binning);
                                    if (response.Result == ErrorCode.POLARIS_SUCCESS)
                                    {
                                        // One ushort per pixel. For example, 1000 x 1500 gives
                                        // 1,500,000 samples, and Pixels then needs 3,000,000
                                        // bytes.
                                        imageData = new ushort[width * height];
                                        ImageInfo imageInfo = new ImageInfo();
                                        uint[] hist = null;

                                        if (histogram)
                                        {
                                            // One bin for each possible 16-bit pixel value.
                                            hist = new uint[65536];
                                        }

                                        response.Result = PolarisImports.GetImage16(request.DeviceId, imageData, out imageInfo, Binning, gammaFactor, hist);
                                        // Struct2Dict replaces the whole dictionary, so Data and
                                        // Histogram must be added after it. The same holds in
                                        // every case that calls Struct2Dict.
                                        response.Parameters = imageInfo.Struct2Dict();
                                        response.Parameters["Data"] = JsonConvert.SerializeObject(imageInfo, new JsonSerializerSettings()
                                        {
                                            Culture = CultureInfo.InvariantCulture
                                        });

                                        response.Pixels = new byte[imageData.Length * 2];
                                        // BlockCopy copies raw memory, so each sample goes out in
                                        // host byte order.
                                        Buffer.BlockCopy(imageData, 0, response.Pixels, 0, response.Pixels.Length);
                                        _ = imageData.Min();
                                        _ = imageData.Max();
                                        if (histogram)
                                        {
                                            // 65536 four-byte bins make 262,144 bytes, which is
                                            // 349,528 characters in base64.
                                            var flatHistogram = new byte[hist.Length * 4];
                                            Buffer.BlockCopy(hist, 0, flatHistogram, 0, flatHistogram.Length);
                                            response.Parameters["Histogram"] = Convert.ToBase64String(flatHistogram);
                                        }
                                    }

                                    // This is set even when the size or image call failed. In that
                                    // case Pixels stays null and Response sends no pixel block.
                                    response.ReplyType = ReplyType.Image;
                                    break;
                                case Requests.NIMF_GetImage:
                                    Binning = (BinningMode)(-1);
                                    foreach (var req in request.Parameters)
                                    {
                                        switch (req.Key)
                                        {
                                            case "Binning":
                                                if (!Enum.TryParse(req.Value, out BinningMode binningRequest))
                                                {
                                                    break;
                                                }

                                                Binning = binningRequest;
                                                break;
                                            case "RequestedImage":
                                                // ReqImage is static, so an absent or unparseable
                                                // value reuses the one from an earlier request.
                                                if (Enum.TryParse(req.Value, out RequestedImage requestedImage))
                                                {
                                                    ReqImage = requestedImage;
                                                }

                                                break;
                                        }
                                    }

                                    if (Binning == (BinningMode)(-1))
                                    {
                                        response.Result = ErrorCode.POLARIS_INVALID_PARAM;
                                        break;
                                    }

                                    response.Result = PolarisImports.NIMF_GetImageSize(request.DeviceId, ref width, ref height, Binning);
                                    if (response.Result == ErrorCode.POLARIS_SUCCESS)
                                    {
                                        imageData = new ushort[width * height];
                                        ImageInfo imageInfo = new ImageInfo();

                                        response.Result = PolarisImports.NIMF_GetImage(request.DeviceId, ReqImage, imageData, out imageInfo, Binning);
                                        response.Parameters = imageInfo.Struct2Dict();
                                        response.Parameters["Data"] = JsonConvert.SerializeObject(imageInfo, new JsonSerializerSettings()
                                        {
                                            Culture = CultureInfo.InvariantCulture
                                        });
                                        response.Pixels = new byte[imageData.Length * 2];
                                        Buffer.BlockCopy(imageData, 0, response.Pixels, 0, response.Pixels.Length);

                                    }

                                    response.ReplyType = ReplyType.Image;
                                    break;
                                case Requests.GetImageSmartInformation:
                                    response.ReplyType = ReplyType.Command;
                                    response.Result = PolarisImports.GetImageSmartInformation(request.DeviceId, out ImageSmartInfo isInfo);
                                    response.Parameters = isInfo.Struct2Dict();
                                    response.Parameters["Data"] = JsonConvert.SerializeObject(isInfo, new JsonSerializerSettings()
                                    {
                                        Culture = CultureInfo.InvariantCulture
                                    });
                                    break;
                                case Requests.GetImageInformationRes:
                                    response.Result = PolarisImports.GetImageInfoRes(request.DeviceId, out ImageInfoRes imageInfoRes);
                                    response.Parameters = imageInfoRes.Struct2Dict();
                                    response.Parameters["Data"] = JsonConvert.SerializeObject(imageInfoRes, new JsonSerializerSettings()
                                    {
                                        Culture = CultureInfo.InvariantCulture
                                    });
                                    break;
                                // Aborts any acquisition and waits for Ready the same way
                                // Initialize does, then exits the library.
                                case Requests.APIExit:
                                    PolarisAgentEvents.EnumerateSensors();
                                    lock (PolarisImports.SensorList)
                                    {
                                        foreach (PolarisSensor detector in PolarisImports.SensorList)
                                        {
                                            if (detector.DetectorState == DetectorState.Acquire)
                                            {
                                                PolarisImports.AbortCommand(detector.SensorId);
                                            }
                                        }

                                        var cnt = 0;
                                        while (cnt++ < 100)
                                        {
                                            PolarisAgentEvents.EnumerateSensors();
                                            if (PolarisImports.SensorList.Where(sl => sl.DetectorState == DetectorState.Ready).Count() == PolarisImports.SensorList.Length)
                                            {
                                                break;
                                            }
                                            Thread.Sleep(10);
                                        }
                                    }

                                    response.Result = PolarisImports.APIExit();
                                    break;
                                case Requests.CreateSimulator:
                                    response.Result = PolarisImports.CreateSimulator(request.ProductId, request.SerialNumber);
                                    break;
                                case Requests.RemoveSimulator:
                                    response.Result = PolarisImports.RemoveSimulator(request.ProductId, request.SerialNumber);
                                    break;
                                case Requests.IsSimulator:
                                    var isSim = false;
                                    response.Result = PolarisImports.IsSimulator(request.DeviceId, out isSim);
                                    response.Parameters["Simulator"] = Convert.ToInt32(isSim).ToString();
                                    response.Parameters["Data"] = $"{{\"Simulator\":\"{(Convert.ToInt32(isSim))}\"}}";
                                    break;
                                case Requests.Heartbeat:
                                    response.Result = ErrorCode.POLARIS_SUCCESS;
                                    response.ReplyType = ReplyType.Heartbeat;
                                    break;
                                // Every connection is already a subscriber from the moment it is
                                // accepted. These commands only get a reply, and no Result is set
                                // here.
                                case Requests.Subscribe:
                                    break;
                                case Requests.Unsubscribe:
                                    break;

                                default:
                                    response.Result = ErrorCode.POLARIS_INVALID_CMD;
                                    break;
                            }

                            _responseQueue.Enqueue(response);
                            _responseAvailable.Set();

                            // The state event is raised only after a successful Initialize, and
                            // only once its reply is queued.
                            if (response.Result == ErrorCode.POLARIS_SUCCESS && cmd == Requests.Initialize)
                            {
                                PolarisAgentEvents.StatusEventCb(10, DetectorEvent.DetectorEventStateChange, -1);
                            }

                            string.Concat(response.Command, ": ", response.Result.ToString());

                            imageData = null;
                        }
                        else
                        {
                            Log.Warn("Undefined Request: " + request.Command);
                        }

                        // The gate also reopens when the command name does not parse. That request
                        // gets no reply.
                        _requestReady.Set();
                    }
                }
                catch (Exception ex)
                {
                    // Reopening the gate here keeps one failing command from blocking all later
                    // ones. No reply is queued for the failed command.
                    _requestReady.Set();
                    Log.Warn(ex);
                }
            }
        }

        // Not built: nothing calls it, and the 9D register tables it writes (Settings9D.Register,
        // SettingsXLG, SettingsMag) are not in the repository.
#if SETTINGS_9D_REGISTERS
        private static ErrorCode Setup9D(ulong deviceId)
        {
            ErrorCode response = ErrorCode.POLARIS_INVALID_PARAM;

            foreach (Settings9D.Register record in Settings9D.SettingsXLG)
            {
                byte[] data = { record.Value };
                response = PolarisImports.SetReg(deviceId, RegisterTarget.RegisterTarget_9D70_Electronics, record.Addr, data, 1);
                if (response != ErrorCode.POLARIS_SUCCESS)
                {
                    break;
                }
            }

            foreach (Settings9D.Register record in Settings9D.SettingsMag)
            {
                byte[] data = { record.Value };
                response = PolarisImports.SetReg(deviceId, RegisterTarget.RegisterTarget_9D70_Magnet, record.Addr, data, 1);
                if (response != ErrorCode.POLARIS_SUCCESS)
                {
                    break;
                }
            }

            return response;
        }
#endif

        /// <summary>
        /// The library is called only for a non-empty licensee. Otherwise the result of the last
        /// real initialization is returned.
        /// </summary>
        private static ErrorCode APIInitialize(string calibrationPath = "", string licensee = "", string license = "")
        {
            if (licensee != String.Empty)
            {
                _apiReady = PolarisImports.APIInitialize(PolarisAgentEvents.StatusEventCb, PolarisAgentEvents.StateEventCb, PolarisAgentEvents.ErrorEventCb, PolarisAgentEvents.LogEventCb, calibrationPath, licensee, license);
            }

            return _apiReady;
        }

        private static ErrorCode APIRelease()
        {
            return PolarisImports.APIExit();
        }

        /// <summary>
        /// This never returns null. If no sensor matches or the list is null, the result is a
        /// placeholder with id 0, Unknown product and an empty serial number. The first match wins.
        /// </summary>
        public static PolarisSensor PolarisId2PolarisSensor(ulong deviceId)
        {
            PolarisSensor detector = new PolarisSensor()
            {
                SensorId = 0,
                ProductId = ProductId.ProductIdUnknown,
                SerialNumber = String.Empty
            };

            if (PolarisImports.SensorList != null)
            {
                lock (PolarisImports.SensorList)
                {
                    for (int i = 0; i < PolarisImports.SensorList?.Length; i++)
                    {
                        if (PolarisImports.SensorList[i].SensorId == deviceId)
                        {
                            detector = PolarisImports.SensorList[i];
                            break;
                        }
                    }
                }
            }

            return detector;
        }

        /// <summary>
        /// Zero-pads to at least length digits and never truncates. For example, 42 with 6 gives
        /// "000042", and 123456 with 3 gives "123456". A negative length throws.
        /// </summary>
        public static string SerNum2String(ulong devId, int length)
        {
            string format = new string('0', length); //generate format string
            return devId.ToString(format);
        }

        /// <summary>
        /// A null setting converts to 0 rather than throwing. Only text that cannot be converted
        /// falls back to DefaultPort.
        /// </summary>
        internal int GetPort()
        {
            int port = DefaultPort;

            try
            {
                port = Convert.ToInt32(PolarisImports.Settings.GetSetting("TCP/Port"));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return port;
        }

        /// <summary>
        /// On suspend, motion processing stops and its list is emptied. On resume, leftover entries
        /// are removed before motion processing is re-enabled. Other statuses are ignored.
        /// </summary>
        public void OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            switch (powerStatus)
            {
                case PowerBroadcastStatus.Suspend:
                    _powerSuspended.Set();
                    if (MotionDispatcher != null)
                    {
                        MotionDispatcher.MotionShutdown.Set();
                        MotionDispatcher.RemoveAll();
                    }
                    break;
                case PowerBroadcastStatus.ResumeSuspend:
                    _powerSuspended.Reset();
                    if (MotionDispatcher != null)
                    {
                        if (MotionDispatcher.MotionListSize() > 0)
                        {
                            MotionDispatcher.RemoveAll();
                        }

                        MotionDispatcher.MotionShutdown.Reset();
                    }
                    break;
            }
        }
        /// <summary>
        /// True only when the position read succeeds and at least one of the nine readings differs
        /// from the fixed pattern below. A failed read gives false.
        /// </summary>
        public static bool Is9DPresent(ulong deviceId)
        {
            ErrorCode ec;
            bool motion9d = false;

            ec = PolarisImports.GetPosition(deviceId, out PositionInfo position);
            if (ec == ErrorCode.POLARIS_SUCCESS)
            {
                if (position.ax != 0 ||
                    position.ay != 0 ||
                    position.az != -23131 ||
                    position.gx != 0 ||
                    position.gy != 0 ||
                    position.gz != 0 ||
                    position.mx != -23131 ||
                    position.my != -23131 ||
                    position.mz != -23131)
                {
                    motion9d = true;
                }
            }

            return motion9d;
        }

        /// <summary>
        /// Runs the accept loop once per instance. A second call returns at once while _listener is
        /// set. Each accept blocks on Result until a client connects, and shutdown is checked
        /// between accepts.
        /// </summary>
        public void Listener(IPAddress address, int port = DefaultPort)
        {
            if (_listener == null)
            {
                _listener = new TcpListener(address, port);
                _listener.Start();

                while (this._listener != null && !_serviceShutdown.WaitOne(10))
                {
                    Log.Info("Waiting for client...");
                    try
                    {
                        Task<TcpClient> task = _listener?.AcceptTcpClientAsync();
                        if (task.Result!=null && task.Result.Connected)
                        {
                            TcpClient client = task.Result;
                            client.SendBufferSize = 65536;
                            // Keep-alive lets a vanished peer show up as a read error instead of
                            // an endless wait.
                            client.Client?.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);

                            var subscriber = new Subscriber
                            {
                                Client = client
                            };

                            // The subscriber is registered before its first read, so broadcasts
                            // reach it immediately.
                            Add(subscriber);

                            new Task(() => 
                            {
                                ProcessClient(subscriber);
                            }, TaskCreationOptions.LongRunning).Start(TaskScheduler.Default);
                            // After each accepted client the loop pauses one second before
                            // accepting the next.
                            Thread.Sleep(1000);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// One of these runs per connection. Each frame is a 4-byte length followed by a UTF-8 JSON
        /// request. Any exception ends the connection, and the finally block unregisters and
        /// disposes the subscriber.
        /// </summary>
        private void ProcessClient(Subscriber subscriber)
        {
            if (subscriber.Client == null)
            {
                return;
            }

            subscriber.Client.GetStream().FlushAsync();
            var readTimeout = subscriber.Client.GetStream().ReadTimeout;

            _requestReady.Set();
            Log.Info("Client connected.  Waiting for data.");
            try
            {
                var waitObjects = new WaitHandle[]
                {
                    this._serviceShutdown, this._requestAvailable
                };

                while (WaitHandle.WaitAny(waitObjects, 1) != 0)
                {
                    byte[] cmdLen = new byte[1024];
                    var cnt = 0;
                    int num;
                    var tryCnt = 0;

                    // A single Read can return fewer bytes than asked, so this loops until all
                    // four header bytes arrive. Each zero-byte read waits 10 ms, and the 102nd one
                    // throws, which ends the connection after roughly one second with no data.
                    while (cnt < 4)
                    {
                        cnt += num = subscriber.Client.GetStream().Read(cmdLen, cnt, 4 - cnt);
                        if (num == 0)
                        {
                            Thread.Sleep(10);
                            if (tryCnt++ > 100)
                            {
                                throw new Exception("Client disconnected");
                            }
                        }
                    }
                    // BitConverter reads the length in host byte order, which is little-endian on
                    // x86 and x64, so clients must send it that way. For example, 300 is sent as
                    // 2C 01 00 00.
                    var length = BitConverter.ToInt32(cmdLen, 0);
                    // A body is read only for lengths from 1 to 9,999,999 bytes.
                    if (length > 0 && length < 10000000)
                    {
                        cnt = 0;
                        var data = new byte[length];
                        tryCnt = 0;

                        // The body uses a tighter limit than the header: the 12th zero-byte read,
                        // 1 ms apart, counts as a disconnect.
                        while (cnt < length)
                        {
                            cnt += num = subscriber.Client.GetStream().Read(data, cnt, data.Length - cnt);
                            if (num == 0)
                            {
                                Thread.Sleep(1);
                                if (tryCnt++ > 10)
                                {
                                    throw new Exception("Client disconnected");
                                }
                            }
                        }

                        // If the body is the JSON literal null, deserialization yields null and
                        // the next line throws. The catch below then closes this connection.
                        SensorRequest request = JsonConvert.DeserializeObject<SensorRequest>(Encoding.UTF8.GetString(data), new JsonSerializerSettings()
                        {
                            Culture = CultureInfo.InvariantCulture
                        });

                        request.Client = subscriber.Client;
                        request.Subscriber = subscriber;

                        // A command that does not parse is dropped here and gets no reply.
                        if (Enum.TryParse(request.Command, out Requests cmd))
                        {
                            _requestQueue.Enqueue(request);
                            _requestAvailable.Set();
                        }
                    }
                }
            }
            catch (SocketException ex)
            {
                Log.Error(ex);
            }
            catch (IOException ex)
            {
                Log.Error(ex);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                try
                {
                    lock (_subscribers)
                    {
                        var remainingSubscribers = _subscribers.Where(item => item.Client != subscriber.Client).ToList();
                        _subscribers.Clear();
                        _subscribers.UnionWith(remainingSubscribers);
                    }
                    Log.Info("Closing connection.");
                    subscriber.Dispose();
                    subscriber.Client=null;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
        }

        /// <summary>
        /// A null subscriber is ignored. Subscriber does not override equality, so the set compares
        /// by reference.
        /// </summary>
        internal void Add(Subscriber subscriber)
        {
            if (subscriber != null)
            {
                lock (_subscribers)
                {
                    _subscribers.Add(subscriber);
                }
            }
        }

        /// <summary>
        /// Wire format: a 4-byte host-order length, then the UTF-8 JSON. When Pixels is non-null, a
        /// second 4-byte length and the raw pixel bytes follow. This is private and called only
        /// from the ProcessResponses thread, so frames from separate replies never interleave.
        /// </summary>
        private static void Response(TcpClient client, object obj)
        {
            if (client?.Connected == true)
            {
                string response = JsonConvert.SerializeObject(obj, new JsonSerializerSettings()
                {
                    Culture = CultureInfo.InvariantCulture
                });

                byte[] data = Encoding.UTF8.GetBytes(response);
                // The length is the UTF-8 byte count, which exceeds the character count when the
                // text has non-ASCII characters.
                byte[] count = BitConverter.GetBytes(data.Length);

                client.GetStream().Write(count, 0, count.Length);

                client.GetStream().Write(data, 0, data.Length);

                if (obj is SensorResponse sensorResponse)
                {
                    if (sensorResponse.Pixels != null)
                    {
                        count = BitConverter.GetBytes(sensorResponse.Pixels.Length);
                        client.GetStream().Write(count, 0, count.Length);
                        client.GetStream().Write(sensorResponse.Pixels, 0, sensorResponse.Pixels.Length);
                    }
                }
            }
        }
    }
}
