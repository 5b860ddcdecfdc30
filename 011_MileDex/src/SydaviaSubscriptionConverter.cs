/*
 * Bridges automation command requests received on the loopback address into string messages sent
 * to other windows. The constructor creates the subscriber, registers three command tags and wires
 * its events. Start subscribes under a name built from the id, and Stop unsubscribes. Connection
 * events drive CurrentState, which raises OnStateChanged only on a real transition. Each incoming
 * request becomes a text command; it is reported to the gesture tool, sent to the first receiver
 * window found, and copied to a monitor window when one exists.
 */
namespace MileDex
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using NormeZo;
    using NormeZo.DataContract;
    using MileDex.Utilities;

    public class SydaviaSubscriptionConverter
    {
        private SubscriptionState _currentState;
        private int _id;
        /// <summary>
        /// Static, so each constructor call replaces it, and Start and Stop on any instance act on
        /// whichever subscriber was created last.
        /// </summary>
        private static AutomationSubscriber automationSubscriber;
        /// <summary>
        /// The tags passed to Subscribe are the same strings that
        /// AutomationSubscriber_CommandRequested switches on, including the spelling of the cancel
        /// tag.
        /// </summary>
        private readonly HashSet<string> commandTagFilters = new HashSet<string>();

        public SydaviaSubscriptionConverter(int id)
        {
            this._id = id;
            automationSubscriber = new AutomationSubscriber(IPAddress.Loopback);
            this.commandTagFilters.Add("acquire image");
            this.commandTagFilters.Add("voiceCommand");
            this.commandTagFilters.Add("CancelAcquistionRequest");
            // The request handler is static and uses no instance state; only the three connection
            // events feed CurrentState.
            automationSubscriber.CommandRequested += new EventHandler<RequestEventArgs>(AutomationSubscriber_CommandRequested);
            automationSubscriber.OnConnected += new EventHandler(this.AutomationSubscriber_OnConnected);
            automationSubscriber.OnReconnecting += new EventHandler(this.AutomationSubscriber_OnReconnecting);
            automationSubscriber.OnDisconnected += new EventHandler(this.AutomationSubscriber_OnDisconnected);
        }

        public event EventHandler OnStateChanged;

        public SubscriptionState CurrentState
        {
            get => this._currentState;
            private set
            {
                // Repeated equal assignments are ignored, so two OnConnected events in a row raise
                // OnStateChanged once.
                if (this._currentState != value)
                {
                    this._currentState = value;
                    this.OnStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void AutomationSubscriber_OnDisconnected(object sender, EventArgs e)
        {
            this.CurrentState = SubscriptionState.Disconnected;
        }

        private void AutomationSubscriber_OnReconnecting(object sender, EventArgs e)
        {
            this.CurrentState = SubscriptionState.Connecting;
        }

        private void AutomationSubscriber_OnConnected(object sender, EventArgs e)
        {
            this.CurrentState = SubscriptionState.Connected;
        }

        public void Start()
        {
            // The state stays Unknown until the subscriber reports a connection, reconnect or
            // disconnect.
            this.CurrentState = SubscriptionState.Unknown;
            // The subscriber name embeds the id, e.g. id 3 gives "MileDex-3".
            automationSubscriber.Subscribe($"MileDex-{this._id}", this.commandTagFilters);
        }

        public void Stop()
        {
            automationSubscriber.UnSubscribe();
            this.CurrentState = SubscriptionState.Stopped;
        }

        /// <summary>
        /// Translates one request into a text command. A command outside the three handled cases
        /// leaves newRequest empty, and nothing is sent.
        /// </summary>
        private static void AutomationSubscriber_CommandRequested(object sender, RequestEventArgs e)
        {
            var newRequest = string.Empty;

            switch (e.Request.Command)
            {
            case "acquire image":
            {
                // The workflow only selects the series name; every branch builds the rest of the
                // command the same way, parsing the request again at each use.
                switch (AcquireImageRequest.Parse(e.Request).Workflow)
                {
                case AcquireImageRequest.AcquisitionWorkflow.FullSeries:
                    {
                        var workflow = "full mouth series";
                        var resolutionMode = string.Empty;
                        if (!string.IsNullOrWhiteSpace(AcquireImageRequest.Parse(e.Request).ResolutionMode))
                        {
                            // Spaces become "/." so the value carries no spaces inside the quoted
                            // device string; for example "high res" yields "
                            // resolutionMode=high/.res".
                            resolutionMode = " resolutionMode=" + AcquireImageRequest.Parse(e.Request).ResolutionMode.Replace(" ", "/.");
                        }

                        // Example: sensor type "Size 2", serial "123" and no resolution mode give:
                        // acquire x-ray full mouth series device "sensorType=Size/.2
                        // serialNumber=123".
                        newRequest = $"acquire x-ray " + workflow + " device \"sensorType=" + AcquireImageRequest.Parse(e.Request).SensorType.Replace(" ", "/.") + " serialNumber=" + AcquireImageRequest.Parse(e.Request).SerialNumber + resolutionMode + "\"";
                        break;
                    }

                case AcquireImageRequest.AcquisitionWorkflow.BitewingHorizontal:
                    {
                        var workflow = "horizontal bitewing series";
                        var resolutionMode = string.Empty;
                        if (!string.IsNullOrWhiteSpace(AcquireImageRequest.Parse(e.Request).ResolutionMode))
                        {
                            resolutionMode = " resolutionMode=" + AcquireImageRequest.Parse(e.Request).ResolutionMode.Replace(" ", "/.");
                        }

                        newRequest = $"acquire x-ray " + workflow + " device \"sensorType=" + AcquireImageRequest.Parse(e.Request).SensorType.Replace(" ", "/.") + " serialNumber=" + AcquireImageRequest.Parse(e.Request).SerialNumber + resolutionMode + "\"";
                        break;
                    }

                case AcquireImageRequest.AcquisitionWorkflow.BitewingVertical:
                    {
                        var workflow = "vertical bitewing series";
                        var resolutionMode = string.Empty;
                        if (!string.IsNullOrWhiteSpace(AcquireImageRequest.Parse(e.Request).ResolutionMode))
                        {
                            resolutionMode = " resolutionMode=" + AcquireImageRequest.Parse(e.Request).ResolutionMode.Replace(" ", "/.");
                        }

                        newRequest = $"acquire x-ray " + workflow + " device \"sensorType=" + AcquireImageRequest.Parse(e.Request).SensorType.Replace(" ", "/.") + " serialNumber=" + AcquireImageRequest.Parse(e.Request).SerialNumber + resolutionMode + "\"";
                        break;
                    }

                // Any other workflow value falls back to the generic name "series".
                default:
                    {
                        var workflow = "series";
                        var resolutionMode = string.Empty;
                        if (!string.IsNullOrWhiteSpace(AcquireImageRequest.Parse(e.Request).ResolutionMode))
                        {
                            resolutionMode = " resolutionMode=" + AcquireImageRequest.Parse(e.Request).ResolutionMode.Replace(" ", "/.");
                        }

                        newRequest = $"acquire x-ray " + workflow + " device \"sensorType=" + AcquireImageRequest.Parse(e.Request).SensorType.Replace(" ", "/.") + " serialNumber=" + AcquireImageRequest.Parse(e.Request).SerialNumber + resolutionMode + "\"";
                        break;
                    }
                }

                break;
            }

            case "CancelAcquistionRequest":
                {
                    newRequest = "cancel";
                    break;
                }

            case "voiceCommand":
                {
                    // The voice parameters are passed through unchanged; if they are null or
                    // empty, nothing is sent.
                    newRequest = VoiceCommandRequest.Parse(e.Request).VoiceParameters;
                    break;
                }
            }


            if (!string.IsNullOrEmpty(newRequest))
            {
                // The gesture practice judges the command a gesture produced.
                ViewModelLocator.GestureTool.UpdateGestureActivity(newRequest);

                var messageHelper = new MessageHelper();
                // The integrator window takes priority; the sydavia window is tried only when it
                // is absent.
                var foundReceiver = "INTEGRATOR";
                var windowHwnd = messageHelper.GetWindowId("GATE_Integra");
                if(windowHwnd == 0)
                {
                    foundReceiver = "SYDAVIA";
                    windowHwnd = messageHelper.GetWindowId("GATE_sydavia");
                }
                // With neither window present, the receiver is labelled UNDEFINED and only the
                // monitor, if there is one, gets a message.
                if(windowHwnd == 0)
                {
                    foundReceiver = "UNDEFINED";
                }
                // The monitor gets a trace copy that names the receiver, for example
                // "BRIDGE|SYDAVIA-> cancel", even when no receiver window was found.
                var windowHwndMonitor = messageHelper.GetWindowId("GATE_JalrotraMonitor");
                if(windowHwndMonitor != 0)
                    messageHelper.SendWindowsStringMessage(windowHwndMonitor, 0, "BRIDGE|"+foundReceiver+"-> "+ newRequest);
                
                // A zero handle means no receiver window, so the command is dropped after the
                // trace.
                if (windowHwnd != 0)
                {
                    messageHelper.SendWindowsStringMessage(windowHwnd, 0, newRequest);
                }
            }
        }
    }
}
