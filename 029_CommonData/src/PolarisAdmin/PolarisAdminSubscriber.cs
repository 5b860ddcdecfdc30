/*
 * Keeps a loopback subscription to the automation service so that remote commands can start or
 * stop the local Windows service named in PolarisServiceName. The constructor wires the
 * subscriber's connection events to CurrentState, whose setter raises OnStateChanged on each
 * change. Start resets the state and subscribes under an id-based name. Stop unsubscribes and
 * marks the state Stopped. Requests reach StartService or StopService, which wait on the service
 * controller with timeouts and swallow failures.
 */
using System;
using System.Net;
using NormeZo;
using NormeZo.DataContract;
using System.Collections.Generic;
using System.ServiceProcess;

namespace PolarisAdmin
{
    /// <summary>
    /// Class to create and manage the persistent subscription
    /// to the Automation Service.
    /// </summary>
    public class PolarisAdminSubscriber
    {
        /// <summary>
        /// Per instance, so each instance manages its own subscriber.
        /// </summary>
        private AutomationSubscriber subscriber;

        /// <summary>
        /// No member of this class adds to the set, so it reaches Subscribe empty.
        /// </summary>
        private readonly HashSet<string> commandTagFilters = new HashSet<string>();

        private SubscriptionState _currentState;
        private int _id;

        #region Constructors
        public PolarisAdminSubscriber(int id)
        {
            _id = id;
            subscriber = new AutomationSubscriber(IPAddress.Loopback);
            subscriber.CommandRequested += this.CommandRequested;
            subscriber.OnConnected += OnConnected;
            subscriber.OnReconnecting += OnReconnecting;
            subscriber.OnDisconnected += OnDisconnected;
        }
        #endregion Constructors

        public string PolarisServiceName = "PolarisAgent";

        #region EventHandlers
        public event EventHandler OnStateChanged;
        #endregion EventHandlers

        #region ConnectionState
        public SubscriptionState CurrentState {
            get { return  _currentState; }
            private set
            {
                // Listeners fire only on a transition, so a repeated Connected event raises
                // nothing.
                if(_currentState != value)
                    {
                        _currentState = value;
                        OnStateChanged?.Invoke(this, EventArgs.Empty);
                    }
            }
        }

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
        #endregion ConnectionState

        /// <summary>
        /// Start the Automation Service Subscription
        /// </summary>
        public void Start()
        {
            // The state stays Unknown until the subscriber raises one of its connection events.
            CurrentState = SubscriptionState.Unknown;

            // With id 1, as the service creates it, the subscription name is PolarisAdmin-1.
            subscriber.Subscribe(string.Format("PolarisAdmin-{0}", _id), commandTagFilters);
        }

        /// <summary>
        /// Stop the Automation Service Subscription
        /// </summary>
        public void Stop()
        {
            subscriber.UnSubscribe();
            // This is assigned after UnSubscribe, so any Disconnected raised during that call is
            // replaced by Stopped.
            CurrentState = SubscriptionState.Stopped;
        }

        /// <summary>
        /// Automation Service Request Handler: Recieves command requests
        /// from the Automation Service.
        /// </summary>
        /// <param name="sender">Event Source (AutomationService)</param>
        /// <param name="eventArgs">Event Arguments. Contains the request</param>
        private void CommandRequested( object sender, RequestEventArgs eventArgs )
        {
            if (!(eventArgs.Request is Request))         // ignore any replies
                return;

            try
            {
                // Commands match case-insensitively, so START and Stop both work. Other commands
                // do nothing, the bool results are discarded, and a null Command throws inside the
                // try and is swallowed.
                switch (eventArgs.Request.Command.ToLowerInvariant())
                {
                    case "start":
                        StartService();
                        break;
                    case "stop":
                        StopService();
                        break;
                }
            }
            catch (Exception)
            {
            }
        }


        // If the Polaris Service is running
        public bool IsServiceRunning 
        { 
            get
            {
                // A new controller is created for the local machine (".") on each read, so the
                // status is current.
                ServiceController sc = new ServiceController(this.PolarisServiceName, ".");

                return sc.Status == ServiceControllerStatus.Running;
            }
        }

        // Start polaris service
        private bool StartService()
        {
            bool result = false;
            // This check runs outside the try, so an error reading the status propagates to
            // CommandRequested's empty catch.
            if (IsServiceRunning)
                return true; // Already running

            ServiceController sc = new ServiceController(this.PolarisServiceName, ".");
            try
            {
                // It first waits up to 30 s for Stopped, so a service in a pending state is not
                // started mid-transition. A timeout skips Start and returns false.
                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                result = true;
            }
            catch (System.TimeoutException)
            {
                // Timeout on start/stop is ignored
            }
            catch (Exception)
            {
            }

            return result;
        }

        // Stop Polaris Service
        private bool StopService()
        {
            bool result = false;
            if (!IsServiceRunning)
                return true; // Already stopped

            ServiceController sc = new ServiceController(this.PolarisServiceName, ".");
            try
            {
                // It waits for Running first, then allows up to 100 s for Stopped. That is longer
                // than the 30 s given to a start.
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                sc.Stop();
                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(100));
                result = true;
            }
            catch (System.TimeoutException)
            {
                // Timeout on start/stop is ignored
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
