using System;
using System.IO.Ports;

namespace SignalAcquisition
{
    /// <summary>
    /// Single shared serial port wrapper. Events of the underlying port arrive on a thread-pool
    /// thread, not on the caller's thread.
    /// </summary>
    public class SerialPortInterface
    {
        #region Properties

        /// <summary>
        /// Gets or sets the serial port's baud rate.
        /// </summary>
        public int BaudRate { get; set; } = 9600;

        /// <summary>
        /// Gets or sets the serial port's data bits.
        /// </summary>
        public int DataBits { get; set; } = 8;

        /// <summary>
        /// Gets or serial port's handshake protocol.
        /// </summary>
        public Handshake Handshake { get; set; }

        /// <summary>
        /// Gets or sets the serial port's parity.
        /// </summary>
        public Parity Parity { get; set; }

        /// <summary>
        /// Gets or sets the serial port's name.
        /// </summary>
        public string PortName { get; set; } = "COM3";

        /// <summary>
        /// Gets or sets the serial port's stop bits.
        /// </summary>
        public StopBits StopBits { get; set; } = StopBits.One;
        public bool IsPortFound { get; set; }
        #endregion

        public bool Open(string comPort)
        {
            try
            {
                _serialPort.BaudRate = BaudRate;
                _serialPort.DataBits = DataBits;
                _serialPort.Handshake = Handshake;
                _serialPort.Parity = Parity;
                _serialPort.PortName = comPort;
                _serialPort.StopBits = StopBits;
                // Overrides the Handshake property set above, so handshaking is always off.
                _serialPort.Handshake = Handshake.None;
            }
            catch
            {
                return false;
            }

            try
            {
                _serialPort.DtrEnable = true;
            }
            catch
            {
            }

            try
            {
                _serialPort.RtsEnable = true;
            }
            catch
            {
            }

            try
            {
                _serialPort.Open();
                // Added after every successful Open, so a second Open without Close would add a
                // second handler.
                _serialPort.DataReceived += _serialPort_DataReceived;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// With several matching devices, the last one listed wins; with none, PortName is left
        /// unchanged.
        /// </summary>
        public void SelectComPort()
        {
            foreach (_9D.EnumerateComPorts.DeviceInfo deviceInfo in _9D.EnumerateComPorts.GetAllCOMPorts())
            {
                if (deviceInfo.decsription.Contains("STMicroelectronics"))
                {
                    PortName = deviceInfo.name;
                }
            }
        }

        private static SerialPortInterface _serialPortInterfaceInstance;
        private readonly SerialPort _serialPort = new SerialPort();

        private SerialPortInterface()
        {
        }
        /// <summary>
        /// Gets the instance of the SerialPortInterface.
        /// </summary>
        public static SerialPortInterface Instance => _serialPortInterfaceInstance ?? (_serialPortInterfaceInstance = new SerialPortInterface());

        /// <summary>
        /// Notifies that data has been received on the serial port.
        /// </summary>
        public event DataReceived DataReceived;

        /// <summary>
        /// Sends a buffer of bytes to the serial port, the port must be opened
        /// otherwise this method will return false.
        /// </summary>
        /// <param name="data">A byte[] containing the data to send.</param>
        public bool Send(byte[] data)
        {
            try
            {
                _serialPort.Write(data, 0, data.Length);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a string to the serial port, the port must be opened
        /// otherwise this method will return false.
        /// </summary>
        /// <param name="data">A string containing the data to send.</param>
        public bool Send(string data)
        {
            try
            {
                // WriteLine adds the port's NewLine, which by default is "\n", so each command
                // ends with a line break.
                _serialPort.WriteLine(data);
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // A new buffer sized to the whole read buffer is allocated for each event; only the
            // first size bytes are valid.
            var buffer = new byte[_serialPort.ReadBufferSize];
            int size = _serialPort.Read(buffer, 0, buffer.Length);

            if (DataReceived == null)
                return;

            var args = new SerialPortEventArgs(buffer, size);
            DataReceived(this, args);
        }
        /// <summary>
        /// Closes the serial port.
        /// </summary>
        public bool Close()
        {
            _serialPort.DataReceived -= _serialPort_DataReceived;
            _serialPort.Close();

            return !_serialPort.IsOpen;
        }
        /// <summary>
        /// Uses '&amp;' rather than '&amp;&amp;', so every command is sent even if Open fails.
        /// </summary>
        public bool Reset()
        {
            return Open(PortName)
                & Send("*setdb159V1")
                & Send("*dev")
                & Send("*Zoff");
        }
    }
}
