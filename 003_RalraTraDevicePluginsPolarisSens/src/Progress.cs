/*
 * Shows a modal progress window while a background thread advances it on a timer until the Startup
 * event is set or the bar fills, then closes it. Start blocks in ShowDialog until that thread
 * posts ForceClose, and every progress step runs on the window's dispatcher.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using RalraTra.DevicePlugins.PolarisSensors.CommonData;
using RalraTra.DevicePlugins.PolarisSensors.Views;
using RalraTra.DevicePlugins.PolarisSensors.Properties;

namespace RalraTra.DevicePlugins.PolarisSensors
{
    public class Progress
    {
        public readonly ManualResetEvent Startup = new ManualResetEvent(false);
        public readonly ManualResetEvent SensorsFound = new ManualResetEvent(false);
        private ProgressWindow _window;
        public ErrorCode ErrorCode;

        private readonly object _completeLock = new object();
        private double _complete;

        public readonly int calibTimeout = 360000; // six minutes to recalibrate
        public readonly int HwinitTimeout = 60000; // number of milliseconds to wait on hardware initialization
        public readonly int SwinitTimeout = 15000; // number of milliseconds to wait after software initialization

        public void Start(double tm)
        {
            ErrorCode = ErrorCode.SUCCESS;
            if (tm <= 0) // don't wait if zero or less
                return;

            _window = new ProgressWindow
            {
                Title = Resources.StringInitializing,
                Footer = Resources.StringInitializing,
                Header = Resources.StringWait,
                Topmost = true
            };

            if (_window == null) return;

            // The boxed tm becomes the thread argument that Wait4InitialUpload reads as its total
            // duration.
            var startThread = new Thread(Wait4InitialUpload);
            startThread.Start(tm);
            _window.Dispatcher.Invoke(new Action(_window.ShowWindow));
            // Blocks until the worker thread calls ForceClose on the dispatcher.
            _window.ShowDialog();
        }

        public double Complete
        {
            get => _complete;
            // Writes are serialized by _completeLock, while the worker loop reads _complete
            // directly.
            set
            {
                lock (_completeLock)
                {
                    _complete = value;
                }
            }
        }

        private void Wait4InitialUpload(object obj)
        {
            Complete = 0;
            var waitTime = obj is double time ? time : HwinitTimeout;

            // Tick interval: 360000 / 1000 = 360 ms; with tm = 60000 each step is 0.006, so the
            // bar fills after about 167 ticks, roughly tm milliseconds.
            var msWaitTime = calibTimeout / 1000;
            var step = msWaitTime / waitTime;

            // Stops early once another thread sets Startup; steps are queued with BeginInvoke, so
            // Complete may lag the loop check by a few ticks.
            while ((_complete < 1) && (!Startup.WaitOne(msWaitTime, false)))
            {
                _window?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        lock (obj)
                        {
                            Complete += step;

                            if (_window.IsLoaded)
                                _window.PercentComplete = Complete <= 1 ? Complete : 1;
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e);
                    }
                }));
            }

            _window?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_window.IsLoaded)
                    _window.PercentComplete = 0;

                _window.ForceClose();
            }));
        }
    }
}
