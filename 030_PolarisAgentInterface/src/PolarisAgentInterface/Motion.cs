/*
 * Polls one motion sensor about every 15 ms on the calling thread and feeds each successful
 * reading to a gesture recognizer, which raises events that this class turns into automation-agent
 * calls. MotionData copies the descriptor into _sensor before starting the recognizer, and both
 * event handlers read that shared field. Polling ends when the descriptor's or the dispatcher's
 * shutdown event is signaled, or when a read fails with one of three errors and no last-error id;
 * errors are logged, and the descriptor's event references are then cleared.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Media.Media3D;
using CommonData;
using log4net;
using Microsoft.Win32;
using Signal.Processing;
using Gesture_Recognition;
using System.Text.RegularExpressions;

namespace PolarisAgentInterface
{
    public class Motion
    {
        #region Constants and Fields

        private const string SydaviaKey = @"SOFTWARE\SYDAVIA";
        private const string SydaviaVersion = "DisVersion";
        private const int IdleTimeInterval = 15;

        private static readonly ILog _log = LogManager.GetLogger(typeof(Motion));

        /// <summary>
        /// Built from the descriptor at the start of MotionData and read by the gesture handler, so
        /// handlers act on the sensor currently being polled.
        /// </summary>
        private PolarisImports.PolarisSensor _sensor;
        /// <summary>
        /// Counters used only by IfDebug to measure slow polling intervals over windows of 1000
        /// samples.
        /// </summary>
        private int outliers = 0;
        private int sampleCount = 0;

        #endregion Constants and Fields

        #region Properties

        /// <summary>
        /// Target length of one loop iteration in milliseconds, set to 15 each time MotionData
        /// starts.
        /// </summary>
        private long PollIntervalMs { get; set; }

        #endregion Properties

        #region Methods

        public void MotionData(MotionDescriptor md)
        {
            PollIntervalMs = 15;
            // Signaling either the per-sensor or the global shutdown handle stops the loop.
            var waitHandles = new WaitHandle[] { md.MotionShutdown, MotionDispatcher.MotionShutdown };
            _log.Info("Collecting motion data for serial number: " + md.SerialNumber + ")");

            Stopwatch stopwatch = new Stopwatch();

            _sensor = new PolarisImports.PolarisSensor
            {
                SerialNumber = md.SerialNumber,
                ProductId = md.ProductId,
                SensorId = md.SensorId,
                DetectorState = md.State,
                ModelName = md.ModelName,
            };

            // Handlers are attached before Start so no early events are missed, and the using
            // block disposes the recognizer however the loop ends.
            using (GestureRecognition gestureRecognition = new GestureRecognition())
            {
                gestureRecognition.SensorMotionStatusChanged += OnSensorMotionStatusChanged;
                gestureRecognition.GestureDetected += OnGestureDetected;
                gestureRecognition.Start();

                try
                {
                    // A zero timeout makes WaitAny a non-blocking check that returns WaitTimeout
                    // only while neither handle is signaled.
                    while (WaitHandle.WaitAny(waitHandles, 0) == WaitHandle.WaitTimeout)
                    {
                        stopwatch.Restart();

                        // A signaled suspend event skips the read but still waits out the
                        // interval; shutdown is checked again so a late shutdown skips the read.
                        if (!md.MotionSuspend.WaitOne(0, false) && WaitHandle.WaitAny(waitHandles, 0) == WaitHandle.WaitTimeout)
                        {
                            ErrorCode error;
                            PolarisImports.PositionInfo pi;

                            if ((error = CommonData.PolarisImports.GetPosition(md.SensorId, out pi)) != ErrorCode.Success)
                            {

                                int errorId, errorType;
                                CommonData.PolarisImports.GetLastErrorEvent(md.SensorId, out errorId, out errorType);

                                // Only these three errors, with an error id of 0, end polling
                                // through the throw caught below; any other failure just drops
                                // this sample.
                                if (errorId == 0 && (error == ErrorCode.NoTransmission || error == ErrorCode.MotionTimeout || error == ErrorCode.NoResponse))
                                {
                                    throw new Exception(error.ToString());
                                }
                            }
                            else
                            {
                                // Builds three vectors from the reading's a, g and m components,
                                // in the order FeedData takes them.
                                Vector3D A = new Vector3D(pi.ax, pi.ay, pi.az);
                                Vector3D G = new Vector3D(pi.gx, pi.gy, pi.gz);
                                Vector3D M = new Vector3D(pi.mx, pi.my, pi.mz);

                                gestureRecognition.FeedData(A, G, M);
                            }
                        }

                        // Busy-waits until PollIntervalMs milliseconds have passed since the restart,
                        // giving about one sample per 15 ms, while checking shutdown every
                        // millisecond.
                        do
                        { }

                        while (stopwatch.ElapsedMilliseconds < PollIntervalMs && WaitHandle.WaitAny(waitHandles, 1) == WaitHandle.WaitTimeout);
                    }
                }

                catch (ThreadAbortException e)
                {
                    // The finally block still runs after this log, so the descriptor is cleared
                    // either way.
                    _log.Error(e);
                }
                catch (Exception e)
                {
                    _log.Error(e);
                }
                finally
                {
                    stopwatch.Stop();

                    // Polling has ended, so the descriptor's event references are dropped here;
                    // the events are neither signaled nor disposed at this point.
                    md.MotionShutdown = null;
                    md.MotionSuspend = null;

                    md.StopRecognition = null;
                }
            }
        }

        /// <summary>
        /// Creates a new agent for each event; activity types without a case do nothing but are
        /// still logged, and exceptions are logged rather than passed back to the recognizer.
        /// </summary>
        private void OnGestureDetected(object sender, ActivityType activityType)
        {
            try
            {
                var agent = new AutomationAgent();
                switch (activityType)
                {
                    case ActivityType.DoubleTap:
                        agent.CancelWorkflow(_sensor);
                        break;
                    case ActivityType.ShakeBackward:
                        agent.Backward(_sensor);
                        break;
                    case ActivityType.TapMix:
                    case ActivityType.Quadruple_Tap:
                    case ActivityType.Triple_Tap:
                        // The same workflow is started for two plugin names in turn; if the first
                        // call throws, the second call and the log line are skipped.
                        agent.InitiateWorkflow("DevicePlugins.PolarisSensors", _sensor, "High Resolution Mode", activityType, Environment.MachineName);

                        // Call IO Hub temporarily
                        agent.InitiateWorkflow("DevicePlugins.MiriRex", _sensor, "High Resolution Mode", activityType, Environment.MachineName);
                        break;
                }
                _log.InfoFormat(string.Format("Serial Number {0}. Gesture detected: {1}", _sensor.SerialNumber, activityType));
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Forwards the recognizer's in-motion flag to a new agent, logging any failure.
        /// </summary>
        private void OnSensorMotionStatusChanged(object sender, bool sensorInMotion)
        {
            try
            {
                var agent = new AutomationAgent();
                agent.InitiateMotionStatus(sensorInMotion);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Calls are compiled out unless DEBUG is defined; it logs when over 100 of 1000 intervals
        /// (over 10%) exceed 17 ms, then resets both counters.
        /// </summary>
        [Conditional("DEBUG")]
        private void IfDebug(long interval)
        {
             
            if (interval > 17)
            {
                outliers++;
            }

            if (++sampleCount >= 1000)
            {
                if (outliers > 100)
                {
                    _log.InfoFormat(string.Format("9D Polling Outliers (> 17ms): {0}. Serial Number: {1}.", outliers, _sensor.SerialNumber));
                }

                outliers = 0;
                sampleCount = 0;
            }
           
        }
        private string GetPluginName()
        {
            string pluginName = string.Empty;

            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey subKey = baseKey.OpenSubKey(SydaviaKey))
                {
                    int sydaviaVersion;
                    if (subKey != null && int.TryParse(Regex.Replace(subKey.GetValue(SydaviaVersion).ToString(), "[.]", string.Empty), out sydaviaVersion))
                    {
                        if (sydaviaVersion >= 1020)
                        {
                            pluginName = "DevicePlugins.PolarisSensors";
                        }
                        else if (sydaviaVersion > 1000)
                        {
                            pluginName = "DevicePlugins.MiriRex";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing value makes ToString throw, landing here; values of 1000 or below, or
                // non-numeric ones, also return an empty name.
                pluginName = string.Empty;
                _log.Error(ex);
            }
            return pluginName;
        }

        #endregion Methods
    }
}
