/*
 * Turns a stream of three-axis sensor samples into gesture events. Each sample passed to FeedData
 * while running is rectified, added to a rolling plot buffer, converted to a linear velocity and
 * recorded. The recorded velocities are turned into positions, and the analyzer classifies those.
 * Motion-status changes are checked only once the recorder is full, and a detected gesture clears
 * the recorder before GestureDetected fires. Start must be called before any sample is processed;
 * Stop and Dispose both only clear the running flag.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Media.Media3D;
using Sensor.LSM9DS1;
using Signal;
using Signal.Processing;
namespace Gesture_Recognition
{
    public delegate void GestureDetected(object sender, ActivityType activityType);
    public delegate void PlotDataReceived(object sender, Vector3D[] plotData);
    public delegate void SensorMotionStatusChanged(object sender, bool sensorInMotion);

    public class GestureRecognition : IDisposable
    {
        private readonly Recorder _velocityRecorder = new Recorder();
        private readonly Analyzer _signalAnalyzer = new Analyzer();
        private bool _sensorMotionStatus;
        private readonly object _syncObject = new object();
        private int PlotDataQueueSize { get; } = Basics.BufferLength/5;
        private readonly PreProcessor _preProcessor = new PreProcessor();
        private readonly ConcurrentQueue<Vector3D> _plotDataQueue = new ConcurrentQueue<Vector3D>();
        public bool IsRunning { get; set; }
        public event GestureDetected GestureDetected;
        public event PlotDataReceived PlotDataReceived;
        public event SensorMotionStatusChanged SensorMotionStatusChanged;

        ~GestureRecognition()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path does nothing, so only an explicit Dispose or Stop halts
            // processing.
            if (!disposing) return;
            this.IsRunning = false;
        }

        public bool Start() => this.IsRunning = true;

        public void Stop()
        {
            this.Dispose();
        }

        public void FeedData(Vector3D accelerometer, Vector3D gyroscope, Vector3D magnetometer)
        {
            if (!this.IsRunning) return;
            this.Analyze(accelerometer, gyroscope, magnetometer);
        }

        private void Analyze(Vector3D accelerometer, Vector3D gyroscope, Vector3D magnetometer)
        {
            // The lock makes concurrent callers take turns, so the recorder, preprocessor and
            // analyzer state is updated one sample at a time.
            lock (this._syncObject)
            {
                try
                {
                    var realData = new Lsm9Ds1(accelerometer, gyroscope, magnetometer);
                    realData.Rectify();

                    this.CollectSensorDataForPlotting(realData.Accelerometer);

                    var v = this._preProcessor.LinearVelocity(realData);
                    this._velocityRecorder?.Record(v);
                    var velocities = this._velocityRecorder?.ToArray();
                    var vectors = this._preProcessor.LinearPosition(velocities);
                    // A null position result ends this sample before analysis and before any
                    // motion-status check.
                    if (vectors == null) return;

                    var result = _signalAnalyzer.Analyze(vectors);

                    // Motion status is judged only on a full recorder, and the event fires only
                    // when the status differs from the last one reported, which starts as false.
                    if (this._velocityRecorder != null && this._velocityRecorder.IsFull())
                    {
                        var status = this._signalAnalyzer.IsSensorMoving();
                        if (this._sensorMotionStatus != status)
                        {
                            this._sensorMotionStatus = status;
                            SensorMotionStatusChanged?.Invoke(this, status);
                        }
                    }

                    if (result == ActivityType.None) return;
                    // Clearing the recorder means the next analysis starts from an empty velocity
                    // history.
                    this._velocityRecorder?.Clear();
                    GestureDetected?.Invoke(this, result);
                }
                catch (Exception ex)
                {
                    // Exceptions are written to the console and swallowed, so a failing sample
                    // does not stop later calls.
                    Console.WriteLine(ex);
                }
            }
        }

        private void CollectSensorDataForPlotting(Vector3D accelerometer)
        {
            // Trimming happens before the enqueue, so the queue can hold one more than the cap:
            // with a cap of 100 it is trimmed to 100, then grows to 101. Subscribers get a ToArray
            // snapshot rather than the queue itself.
            while (this._plotDataQueue.Count > this.PlotDataQueueSize)
                this._plotDataQueue.TryDequeue(out Vector3D _);

            this._plotDataQueue.Enqueue(accelerometer);
            this.PlotDataReceived?.Invoke(this, this._plotDataQueue.ToArray());
        }

        private static IPAddress GetIpAddress()
        {
            // Returns the first IPv4 address that localhost resolves to, or null if there is none.
            var host = Dns.GetHostEntry("localhost");
            var address = host.AddressList.FirstOrDefault
                (i => i.AddressFamily == AddressFamily.InterNetwork);
            return address;
        }
    }
}
