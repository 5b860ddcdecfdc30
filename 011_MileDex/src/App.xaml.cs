using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using H.NotifyIcon;
using MileDex.BridgeResources;
using MileDex.ViewModel;

namespace MileDex
{
    /// <summary>
    /// Starts the two broker clients (the sensor monitor and the automation bridge to the imaging
    /// program) and the tray icon that shows the monitor's state.
    /// </summary>
    public partial class App : Application
    {
        private PolarisMonitor _monitor;
        private SydaviaSubscriptionConverter _converter;
        private TaskbarIcon _notifyIcon;

        /// <summary>
        /// The Windows session id tells the bridges of several logged-on users apart at the broker.
        /// </summary>
        private static int Id
        {
            get { return Process.GetCurrentProcess().SessionId; }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            _monitor = new PolarisMonitor(Id);
            _monitor.OnStateChanged += MonitorOnStateChanged;
            MonitorOnStateChanged(_monitor, EventArgs.Empty);

            _notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
            _notifyIcon.DataContext = _monitor;
            _notifyIcon.ForceCreate();

            // Subscribing waits for the broker (and the monitor pauses 1.5 s after connecting), so
            // it runs off the UI thread.
            _converter = new SydaviaSubscriptionConverter(Id);
            Task.Run(() => _monitor.Start());
            Task.Run(() => _converter.Start());

            ProcessCommandLineArgs(e.Args);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _converter?.Stop();
            _monitor?.Stop();
            _notifyIcon?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Runs for the first launch and, on the UI thread, for each later launch that the
        /// single-instance guard turned away: either way the user asked to see the monitor.
        /// </summary>
        public void ProcessCommandLineArgs(string[] args)
        {
            AutomationBridgeViewModel.MonitorCommand.Execute(args);
        }

        /// <summary>
        /// Keeps the tray icon and its text in step with the monitor's detector and connection
        /// state.
        /// </summary>
        private void MonitorOnStateChanged(object sender, EventArgs e)
        {
            var monitor = (PolarisMonitor)sender;
            monitor.IconSource = monitor.DetectorState.ToResourceUri();
            monitor.ToolTipDisplayText = $"{AssemblyInfoReader.AssemblyTitle}: {monitor.CurrentState}";
        }
    }
}
