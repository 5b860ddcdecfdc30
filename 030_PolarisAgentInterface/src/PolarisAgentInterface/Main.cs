using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using CommonData;
using static CommonData.PolarisImports;
using NormeZo;
using NormeZo.DataContract;
using Signal.Processing;
using PolarisErrorRequest = Polaris.DataContract.PolarisErrorRequest;
using PolarisStateRequest = Polaris.DataContract.PolarisStateRequest;
using PolarisStatusRequest = Polaris.DataContract.PolarisStatusRequest;

namespace PolarisAgentInterface
{
    using System.Net;
    using log4net;

    /// <summary>
    /// Automation agent to send events to QtianInterface
    /// </summary>
    public class AutomationAgent
    {
        /// <summary>
        /// API key to use with Automation
        /// </summary>
        public const string ApiKey = "<API_KEY>";

        /// <summary>
        /// Automation client
        /// </summary>
        private readonly AutomationClient _client = new AutomationClient(IPAddress.Loopback);

        /// <summary>
        /// Initiates workflow
        /// </summary>
        /// <param name="pluginName"></param>
        /// <param name="sensor"></param>
        /// <param name="resolution"></param>
        /// <param name="activity"></param>
        /// <param name="sender"></param>
        public void InitiateWorkflow(string pluginName,
            PolarisSensor sensor,
            string resolution,
            ActivityType activity,
            string sender)
        {
            // Each activity maps to exactly one acquisition workflow; any activity value without a
            // case here is sent with the Null workflow rather than rejected.
            AcquireImageRequest.AcquisitionWorkflow workflow;
            switch (activity)
            {
                case ActivityType.Xray:
                    workflow = AcquireImageRequest.AcquisitionWorkflow.TilesOnly;
                    break;

                case ActivityType.Gesture:
                    workflow = AcquireImageRequest.AcquisitionWorkflow.FreeRun;
                    break;

                case ActivityType.Unknown:
                    workflow = AcquireImageRequest.AcquisitionWorkflow.BufferTilesOnly;
                    break;

                default:
                    workflow = AcquireImageRequest.AcquisitionWorkflow.Null;
                    break;
            }

            // The sensor is dereferenced for its serial number, so a null sensor throws here
            // before any request is sent.
            var request = new AcquireImageRequest(
                ApiKey,
                pluginName,
                sensor.SerialNumber,
                resolution,
                workflow,
                sender
            );
            // The IoT log below runs only after the request call returns, so a throw from the
            // request skips the gesture telemetry.
            _client.Request(request);
            // A new IOTLog is built per call, which reads the registry each time; logging blocks
            // this thread for about one second per message.
            IOTLog iOT = new IOTLog();
            iOT.LogGestureMessage(sensor, workflow.ToString(), "Gesture");
        }

        /// <summary>
        /// Intiate Motion detetion status
        /// </summary>
        /// <param name="status"></param>
        public void InitiateMotionStatus(bool status)
        {
            // Unlike the voice and workflow requests, motion status carries a machine-specific
            // sender and sets the API key through the initializer.
            var request = new PolarisDataContract.PolarisMotionStatusRequest(status)
            {
                Sender = "PolarisAgent_" + Environment.MachineName,
                APIKey = ApiKey
            };
            _client.Request(request);
        }

        /// <summary>
        /// Send voice commands to Polaris Sensor Agent
        /// </summary>
        /// <param name="sensor"></param>
        public void CancelWorkflow(PolarisSensor sensor)
        {
            // Voice command requests set no Sender, unlike the status, state and error requests.
            var request = new VoiceCommandRequest(ApiKey)
            {
                VoiceParameters = "cancel"
            };
            _client.Request(request);
            IOTLog iOT = new IOTLog();
            // The logged gesture text is the voice parameter itself, "cancel" here.
            iOT.LogGestureMessage(sensor, request.VoiceParameters, "Gesture");
        }

        /// <summary>
        /// Send voice commands to Polaris Sensor Agent
        /// </summary>
        /// <param name="sensor"></param>
        public void Backward(PolarisSensor sensor)
        {
            var request = new VoiceCommandRequest(ApiKey)
            {
                VoiceParameters = "previousseriesframe"
            };

            _client.Request(request);
            IOTLog iOT = new IOTLog();
            iOT.LogGestureMessage(sensor, request.VoiceParameters, "Gesture");
        }

        /// <summary>
        /// Send voice commands to Polaris Sensor Agent
        /// </summary>
        /// <param name="sensor"></param>
        public void Forward(PolarisSensor sensor)
        {
            var request = new VoiceCommandRequest(ApiKey)
            {
                VoiceParameters = "nextseriesframe"
            };

            _client.Request(request);
            IOTLog iOT = new IOTLog();
            iOT.LogGestureMessage(sensor, request.VoiceParameters, "Gesture");
        }

        /// <summary>
        /// Send status event to QtianInterface
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="productId"></param>
        /// <param name="detectorEvent"></param>
        /// <param name="param"></param>
        /// <param name="exception"></param>
        /// <param name="error"></param>
        /// <param name="sensorList"></param>
        /// <param name="versionInfo"></param>
        public void Status(String serialNumber, ProductId productId, DetectorEvent detectorEvent, int param, ExceptionType exception, ErrorCode error, List<PolarisSensor> sensorList, VersionInfo versionInfo)
        {
            // The sensor list is passed through as given; callers snapshot it under a lock first.
            var request = new PolarisStatusRequest(serialNumber, productId, detectorEvent, param, exception, error, sensorList, versionInfo)
            {
                Sender = "PolarisAgent_" + Environment.MachineName,
                APIKey = ApiKey
            };

            _client.Request(request);
        }

        /// <summary>
        /// Send state event to QtianInterface
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="productId">The product identifier.</param>
        /// <param name="detectorState">State of the detector.</param>
        /// <param name="sensorList">The sensor list.</param>
        /// <param name="status">The current detector event.</param>
        /// <param name="statusParam">The status parameter.</param>
        /// <param name="exception">The exception type of the detector current state.</param>
        /// <param name="error">The error code of the detector current exception type.</param>
        public void State(string serialNumber, ProductId productId, DetectorState detectorState, List<PolarisSensor> sensorList, DetectorEvent status, int statusParam, ExceptionType exception, ErrorCode error)
        {
            var request = new PolarisStateRequest(serialNumber, productId, detectorState, sensorList, status, statusParam, exception, error)
            {
                Sender = "PolarisAgent_" + Environment.MachineName,
                APIKey = ApiKey
            };

            _client.Request(request);
        }

        /// <summary>
        /// Send error event to QtianInterface
        /// </summary>
        /// <param name="serialNumber">Sensors serial number</param>
        /// <param name="productId">Sensors product id</param>
        /// <param name="exceptionType">Current exception type of detector</param>
        /// <param name="errorCode">Current error code of detector</param>
        /// <param name="status">Event type of the previous exception and error cods</param>
        /// <param name="param">Param of the Status event</param>
        /// <param name="sensorList">List of sensors</param>
        public void Error(string serialNumber, ProductId productId, ExceptionType exceptionType, ErrorCode errorCode, DetectorEvent status, int param, List<PolarisSensor> sensorList)
        {
            // The productId parameter is accepted but not passed to the error request.
            var request = new PolarisErrorRequest(serialNumber, exceptionType, errorCode, status, param, sensorList)
            {
                Sender = "PolarisAgent_" + Environment.MachineName,
                APIKey = ApiKey
            };

            _client.Request(request);
        }

        public void ServiceActive()
        {
            // A plain Request with only a command string; the receiver tells this apart from the
            // typed requests by the command name.
            var request = new Request
            {
                Sender = "PolarisAgent_" + Environment.MachineName,
                APIKey = ApiKey,
                Command = "service_active"
            };

            _client.Request(request);
        }

        public void ServiceShutdown()
        {
            var request = new Request
            {
                Sender = "PolarisAgent_" + Environment.MachineName,
                APIKey = ApiKey,
                Command = "service_shutdown"
            };

            _client.Request(request);
        }
    }

    /// <summary>
    /// Subscribes to events from QtianInterface
    /// </summary>
    public class PolarisAgentSubscriber : IDisposable
    {
        /// <summary>
        /// Automation subscriber
        /// </summary>
        private AutomationSubscriber _subscriber;

        /// <summary>
        /// Command tag filters
        /// </summary>
        private readonly HashSet<string> _commandTagFilters = new HashSet<string>();

        /// <summary>
        /// ID of the application subscriber to uniqly identify this subscriber.
        /// </summary>
        private readonly int _id;

        public event EventHandler OnStateChanged;

        /// <summary>
        /// Current subscriber status
        /// </summary>
        private SubscriptionState _currentState;
        /// <summary>
        /// Setting the same state twice raises no event; OnStateChanged fires only on a real
        /// change.
        /// </summary>
        public SubscriptionState CurrentState
        {
            get
            {
                return _currentState;
            }

            private set
            {
                if (_currentState != value)
                {
                    _currentState = value;
                    OnStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PolarisAgentSubscriber" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public PolarisAgentSubscriber(int id)
        {
            _id = id;

            // The subscriber always connects to the loopback address, so the automation service
            // must run on this machine.
            _subscriber = new AutomationSubscriber(IPAddress.Loopback);
            // These tags decide which commands reach CommandRequested; CommandRequested only acts
            // on "monitor_up".
            _commandTagFilters.Add("acquire image");
            _commandTagFilters.Add("voiceCommand");
            _commandTagFilters.Add("CancelAcquistionRequest");
            _commandTagFilters.Add("monitor_up");
            _subscriber.CommandRequested += CommandRequested;
            _subscriber.OnConnected += OnConnected;
            _subscriber.OnReconnecting += OnReconnecting;
            _subscriber.OnDisconnected += OnDisconnected;
        }

        #region Subscriber Events

        private void OnDisconnected(object sender, EventArgs e)
        {
            CurrentState = SubscriptionState.Disconnected;
        }

        private void OnReconnecting(object sender, EventArgs e)
        {
            CurrentState = SubscriptionState.Connecting;
        }

        private void OnConnected(object sender, EventArgs e)
        {
            CurrentState = SubscriptionState.Connected;
        }

        #endregion

        /// <summary>
        /// Start the subscriber
        /// </summary>
        public void Start()
        {
            // State is reset to Unknown before subscribing so that the first Connected callback
            // counts as a change and raises OnStateChanged.
            CurrentState = SubscriptionState.Unknown;
            // The subscription name includes the id, so two subscribers built with the same id
            // share one name.
            _subscriber.Subscribe(string.Format("MileDex-{0}", _id), _commandTagFilters);
        }

        /// <summary>
        /// Stop the subscriber
        /// </summary>
        public void Stop()
        {
            // Handlers are removed before unsubscribing so no command arrives mid-teardown;
            // OnDisconnected is removed only after UnSubscribe.
            _subscriber.CommandRequested -= CommandRequested;
            _subscriber.OnConnected -= OnConnected;
            _subscriber.OnReconnecting -= OnReconnecting;
            _subscriber.UnSubscribe();
            _subscriber.OnDisconnected -= OnDisconnected;
            // After Stop the subscriber field is null, so calling Start or Stop again throws.
            _subscriber = null;
            // Stopped is set last and raises OnStateChanged even though the disconnect handler was
            // already removed.
            CurrentState = SubscriptionState.Stopped;
        }

        #region Tilescout Events and methods

        /// <summary>
        /// Command event requested
        /// </summary>
        /// <param name="sender">That sent the command requested event</param>
        /// <param name="eventArgs">Event arguments</param>
        private void CommandRequested(object sender, RequestEventArgs eventArgs)
        {
            // Only requests of the base Request type are handled; anything else is ignored.
            var request = eventArgs.Request as Request;

            if (request == null)
                return;

            try
            {
                // A null Command throws here and is caught and logged below.
                if (request.Command.ToLowerInvariant() == "monitor_up")
                {
                    // The outer lock holds SensorList for the whole reply loop, which makes each
                    // inner lock on the same object re-entrant.
                    lock(SensorList)
                    {
                        var version = new VersionInfo();
                        foreach (var item in SensorList)
                        {
                            // Sensors without an entry in VersionInfoDic get no reply at all.
                            if (PolarisAgentEvents.VersionInfoDic.TryGetValue(item.SensorId, out version))
                            {
                                var agent = new AutomationAgent();
                                int detectorEvent;
                                int status;
                                CommonData.PolarisImports.GetLastStatusEvent(item.SensorId, out detectorEvent, out status);
                                int exception;
                                int error;
                                CommonData.PolarisImports.GetLastErrorEvent(item.SensorId, out exception, out error);
                                DetectorState detectorState;
                                CommonData.PolarisImports.GetSensorState(item.SensorId, out detectorState);
                                lock (CommonData.PolarisImports.SensorList)
                                {
                                    // Each call sends a fresh copy of the sensor list taken under
                                    // the lock, so later changes to the list do not alter a
                                    // request already built.
                                    agent.Status(item.SerialNumber, item.ProductId, (DetectorEvent)detectorEvent, status, (ExceptionType)exception, (ErrorCode)error, CommonData.PolarisImports.SensorList.ToList(), version);
                                }
                                lock (CommonData.PolarisImports.SensorList)
                                {
                                    // Status, error and state are sent in that order for every
                                    // sensor, all built from the same last status and error
                                    // values.
                                    agent.Error(item.SerialNumber, item.ProductId, (ExceptionType)exception, (ErrorCode)error, (DetectorEvent)detectorEvent, status, CommonData.PolarisImports.SensorList.ToList());
                                }
                                lock (CommonData.PolarisImports.SensorList)
                                {
                                    agent.State(item.SerialNumber, item.ProductId, detectorState, CommonData.PolarisImports.SensorList.ToList(), (DetectorEvent)detectorEvent, status, (ExceptionType)exception, (ErrorCode)error);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the whole reply loop; sensors after the failing one get no
                // reply.
                _log.Error(ex);
            }
        }
        #endregion

        private bool IsDisposed;

        public void Dispose()
        {
            Dispose(true);
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(PolarisAgentSubscriber));

        /// <summary>
        /// Disposing stops and unsubscribes the subscriber if it is still running, then sets the flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing && _subscriber != null)
                    Stop();
                IsDisposed = true;
            }
        }
    }
}
