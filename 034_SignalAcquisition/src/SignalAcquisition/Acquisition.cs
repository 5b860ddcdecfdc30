/*
 * Streams nine-axis sensor readings from a serial device to subscribers of NewDataAcquired. Start
 * initializes the port once, then runs two background threads. GetMeasurement polls the device
 * with "*single" and waits for a reply. ReadMeasurementQueue drains a queue of complete lines and
 * parses each one into three vectors. OnDataReceived fills that queue by joining incoming chunks
 * until a newline arrives, and it signals both threads. The queue is guarded by a lock, both loops
 * end once AcquisitionStarted is false, and Stop sets both events so that any waiting thread wakes
 * and exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Media.Media3D;

namespace SignalAcquisition
{
    public class Acquisition
    {
        private SerialPortInterface _serialPort;
        /// <summary>
        /// Set after Initialize succeeds and cleared by Stop, so a Start after Stop reopens and
        /// reconfigures the port.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Both worker loops check this flag on each pass, so clearing it ends them after their
        /// current wait.
        /// </summary>
        public bool AcquisitionStarted = false;
        /// <summary>
        /// OnDataReceived sets this on every chunk and Stop also sets it. GetMeasurement resets it
        /// before each poll and then waits on it.
        /// </summary>
        private readonly ManualResetEvent _busy = new ManualResetEvent(false);
        private readonly Queue<string> _queueDataString = new Queue<string>();
        /// <summary>
        /// Holds partial chunks until one containing a newline completes the message. It is created
        /// in Initialize.
        /// </summary>
        private StringBuilder _9DDataString;
        private readonly object _queueDataStringSync = new object();
        /// <summary>
        /// Auto-reset, so each Set releases a single wait in ReadMeasurementQueue.
        /// </summary>
        private readonly AutoResetEvent _dataAvilablEvent = new AutoResetEvent(false);

        /// <summary>
        /// Created on the first access of Instance. The public constructor still allows separate
        /// instances.
        /// </summary>
        private static Acquisition _acquisition;

        public Acquisition()
        {
        }

        private Acquisition(Acquisition source)
        {
        }

        /// <summary>
        /// Clearing PortName lets SelectComPort assign the last matching port. If no port matches,
        /// Open receives an empty name, which SerialPort rejects, so Initialize returns false.
        /// </summary>
        private bool Initialize()
        {
            _9DDataString = new StringBuilder();
            _serialPort = SerialPortInterface.Instance;
            _serialPort.PortName = "";
            _serialPort.BaudRate = 115200;
            _serialPort.SelectComPort();
            if (!_serialPort.Open(_serialPort.PortName))
                return false;
            // Removing the handler before adding it keeps a single subscription when Initialize
            // runs again after Stop.
            _serialPort.DataReceived -= OnDataReceived;
            _serialPort.DataReceived += OnDataReceived;
            _serialPort.Send("*setdb159V1");
            _serialPort.Send("*dev");
            _serialPort.Send("*Zoff");

            // Any exception during sensor setup closes the port and returns false, so Start clears
            // AcquisitionStarted and a later call can retry.
            try
            {
                Settings9D.init(_serialPort);

                Settings9D.accel.sampleRate = 50;
                Settings9D.accel.scale = 2;

                Settings9D.gyro.sampleRate = 245;
                Settings9D.gyro.scale = 0;

                Settings9D.mag.sampleRate = 80;
                Settings9D.mag.scale = 4;

                Setup9D();
            }
            catch (Exception)
            {
                _serialPort.Close();
                return false;
            }
            return true; 
        }

        /// <summary>
        /// Runs on the serial port's receive thread. A chunk containing "\r\n\0" is discarded but
        /// still sets _busy. Other chunks are appended, and the whole buffered text becomes one
        /// message once a chunk contains "\n". For example, "1 2 3" followed by " 4\r\n" is queued
        /// as "1 2 3 4\r\n".
        /// </summary>
        private void OnDataReceived(object sender, SerialPortEventArgs arg)
        {
            try
            {
                string data = (string)Encoding.UTF8.GetString(arg.Buffer, 0, arg.BufferSize).Clone();
                if (data.IndexOf("\r\n\0", StringComparison.Ordinal) == -1)
                {
                    _9DDataString.Append(data);
                    if (!data.Contains("\n")) return;
                    lock (_queueDataStringSync)
                    {
                        _queueDataString.Enqueue(_9DDataString.ToString());
                    }

                    _dataAvilablEvent.Set();
                    _9DDataString.Clear();
                }
                // Any chunk, even a partial one, releases GetMeasurement so it can send the next
                // poll.
                _busy.Set();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// The flag is set before Initialize and cleared again if the call fails, so a later call
        /// retries.
        /// </summary>
        public bool Start()
        {
            if (AcquisitionStarted)
                return true;
            if (!AcquisitionStarted)
                AcquisitionStarted = true;

            try
            {
                if (!_initialized)
                {
                    if (!Initialize())
                    {
                        AcquisitionStarted = false;
                        return false;
                    }
                    _initialized = true;
                }

                // Each successful Start launches a new pair of threads.
                var main = new Thread(GetMeasurement) { IsBackground = true };
                main.Start();
                var filter = new Thread(ReadMeasurementQueue) { IsBackground = true };
                filter.Start();

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            // Reached only after an exception in the try block. Clearing the flag lets a later
            // Start retry.
            AcquisitionStarted = false;
            return false;
        }

        /// <summary>
        /// Consumer loop, which raises NewDataAcquired on this thread.
        /// </summary>
        private void ReadMeasurementQueue()
        {
            while (AcquisitionStarted)
            {
                try
                {
                    _dataAvilablEvent.WaitOne();
                    string message;
                    lock (_queueDataStringSync)
                    {
                        // The event can be set when the queue is empty; the loop then waits again.
                        if (_queueDataString.Count == 0)
                            continue;
                        message = _queueDataString.Dequeue();
                        // The auto-reset event collapses several Sets into one. Re-setting it
                        // while lines remain stops a second queued line from waiting for the next
                        // arrival.
                        if (_queueDataString.Count > 0)
                            _dataAvilablEvent.Set();
                    }

                    if (string.IsNullOrEmpty(message))
                        continue;

                    // Takes every integer token in the message, so "1.5" yields 1 and 5. Fewer
                    // than nine numbers throws, and the exception is logged and the line dropped.
                    // Extra numbers are ignored. For example, "-12 34 1000 5 -6 7 80 90 -100"
                    // gives accelerometer (-12,34,1000), gyroscope (5,-6,7) and magnetometer
                    // (80,90,-100).
                    var numbers = Regex.Matches(message, @"-?\d+")
                        .Cast<Match>()
                        .Select(x => double.Parse(x.Value))
                        .ToArray();

                    var accelerometer = new Vector3D(numbers[0], numbers[1], numbers[2]);
                    var gyroscope = new Vector3D(numbers[3], numbers[4], numbers[5]);
                    var magnetometer = new Vector3D(numbers[6], numbers[7], numbers[8]);
                    NewDataAcquired?.Invoke(this, accelerometer, gyroscope, magnetometer);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        public event NewDataAcquired NewDataAcquired;

        public static Acquisition Instance => _acquisition ?? (_acquisition = new Acquisition());

        /// <summary>
        /// Requires Initialize to have run, since _serialPort is assigned only there. Setting both
        /// events wakes any waiting thread, which then sees the cleared flag and exits.
        /// </summary>
        public void Stop()
        {
            _serialPort.Send("*stop");
            _serialPort.Send("*Zon");
            _serialPort.Close();
            AcquisitionStarted = false;
            _initialized = false;
            _busy.Set();
            _dataAvilablEvent.Set();
        }

        /// <summary>
        /// Producer poll loop. A reply that never arrives only delays the next poll by the timeout.
        /// </summary>
        private void GetMeasurement()
        {
            try
            {
                while (AcquisitionStarted)
                {
                    // Resetting before the send stops an earlier chunk's Set from satisfying this
                    // wait.
                    _busy.Reset();

                    _serialPort.Send("*single");
                    // Waits at most a second; a lost reply is polled again.
                    _busy.WaitOne(1000);

                    // Keeps polls at least 10 ms apart, even when replies arrive at once.
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// When the register file exists, its first line is skipped. Each remaining line is sent by
        /// its two-character prefix, with characters 3–4 as the register and 6–7 as the value. For
        /// example, "Ac 20 C0" is sent as "*w20C0". Other prefixes are ignored. A line shorter than
        /// eight characters throws, which stops processing of the rest.
        /// </summary>
        private void Setup9D()
        {
            try
            {
                if (File.Exists("9D.ucf"))
                    {
                        var registers = File.ReadAllLines("9D.ucf").ToList();
                    registers.RemoveAt(0);
                        foreach (string current in registers.ToArray())
                        {
                            string prefix = current.Substring(0, 2);
                            switch (prefix)
                            {
                                case "Ac":
                                    _serialPort.Send("*w" + current.Substring(3, 2) + current.Substring(6, 2));
                                    if (byte.Parse(current.Substring(3, 2), System.Globalization.NumberStyles.HexNumber) == _9D.Registers.CTRL_REG6_XL)
                                    {
                                        int accelScaleIndex = Convert.ToByte(current.Substring(6, 2), 16) >> 3 & 3;
                                        switch (accelScaleIndex)
                                        {
                                            case 0:
                                                accelScaleIndex = 0;
                                                break;
                                            case 2:
                                                accelScaleIndex = 1;
                                                break;
                                            case 1:
                                                accelScaleIndex = 3;
                                                break;
                                            case 3:
                                                accelScaleIndex = 2;
                                                break;
                                        }
                                    }

                                    if (byte.Parse(current.Substring(3, 2), System.Globalization.NumberStyles.HexNumber) == _9D.Registers.CTRL_REG1_G)
                                    {
                                        // An "Ac" line naming this register is sent a second time
                                        // with "*gw".
                                        _serialPort.Send("*gw" + current.Substring(3, 2) + current.Substring(6, 2));

                                        int gyroScaleIndex = Convert.ToByte(current.Substring(6, 2), 16) >> 3 & 3;
                                        switch (gyroScaleIndex)
                                        {
                                            default:
                                                gyroScaleIndex = 0;
                                                break;
                                            case 1:
                                                gyroScaleIndex = 1;
                                                break;
                                            case 3:
                                                gyroScaleIndex = 2;
                                                break;
                                        }
                                    }

                                    break;
                                case "Ma":
                                    _serialPort.Send("*mw" + current.Substring(3, 2) + current.Substring(6, 2));
                                    byte magonf = byte.Parse(current.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Without the register file, the device is set up through Settings9D's
                            // init calls instead.
                            Settings9D.init(_serialPort);
                            Settings9D.initGyro();
                            Settings9D.initAccel();
                            Settings9D.initMag();
                            _serialPort.Send("*Zon");
                        }
                    }
                catch (Exception ex)
                {
                        Console.WriteLine(ex);
                }
            }
        }
}
