/*
 * Sends sensor status messages as single JSON lines to an external helper program whose path is
 * read from the 32-bit view of the local machine registry. The constructor only prepares the
 * Process settings. LogGestureMessage builds a GestureMessage, and its base constructor pulls
 * sensor, resource and health data through PolarisImports. The object is serialized with
 * Newtonsoft.Json, and Logging starts the helper and writes the line to its standard input. Any
 * exception raised while starting or writing is swallowed, so the caller never sees a logging
 * failure.
 */
namespace PolarisAgentInterface {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.ServiceProcess;
    using System.Threading;
    using CommonData;
    using static CommonData.PolarisImports;
    using NormeZo;
    using Microsoft.Win32;
    using PolarisInterface;
    using Signal.Processing;

    public class IOTLog
    {
        private readonly Process IOTProcess;

        public enum MessagePriority
        {
            None = 0,
            Normal = 1
        }
        public enum MessageSeverity
        {
            Info = 0,
            Warning = 1,
            Error = 2,
            Critical = 3
        }

        /// <summary>
        /// Maps a product to the GUID string sent as productId. Products not listed leave productId
        /// null, and null fields are left out of the serialized JSON.
        /// </summary>
        private static readonly IDictionary<ProductId, Guid> ProductGUID = new Dictionary<ProductId, Guid>()
        {
            {ProductId.Titan, new Guid("CE7479E4-5373-460F-861D-61140C0C9BCA")},
            {ProductId.Phosphor2, new Guid("28786B78-D8EE-4EA0-ACAB-7BDE9867414F")},
            {ProductId.Cesium2, new Guid("5E1B394E-99F2-4C70-8A38-1322504FEEC4")}
        };

        private const string JalroTraConnectSubKey = "SOFTWARE\\JalroTra Jallador\\JalroTraConnect";
        private const string IOTValue = "IotInteropExeLocation";
        public IOTLog()
        {
            // When the subkey is absent no Process is created and IOTProcess stays null.
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(JalroTraConnectSubKey))
            {
                if (key != null)
                {
                    // GetValue falls back to an empty string when the value is missing, so the
                    // file name is never null.
                    string IOTpath = key.GetValue(IOTValue, string.Empty).ToString();
                    IOTProcess = new Process();
                    IOTProcess.StartInfo.FileName = IOTpath;
                    IOTProcess.StartInfo.Arguments = "-verbose";
                    // Standard input must be redirected so Logging can write the message to the
                    // helper. .NET also requires UseShellExecute to be false for any redirection.
                    IOTProcess.StartInfo.RedirectStandardInput = true;
                    IOTProcess.StartInfo.RedirectStandardOutput = false;
                    IOTProcess.StartInfo.UseShellExecute = false;
                    IOTProcess.StartInfo.CreateNoWindow = true;
                    IOTProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
            }
        }

        private const string imageMessage = "iot_2.status_2.2dintraoral_1.config_1.image_1";

        private const string gestureMessage = "iot_2.status_2.2dintraoral_1.gestures_1";

        private const string configMessage = "iot_2.status_2.2dintraoral_1.config_1";

        public void LogGestureMessage(PolarisSensor sensor, string workflow, string description)
        {
            var logMessage = new GestureMessage(
                sensor,
                workflow,
                description,
                MessageSeverity.Info,
                MessagePriority.Normal,
                gestureMessage
            );

            // Ignoring nulls drops every property the message constructor left unset. For a
            // gesture message this covers all the config-only fields. Invariant culture keeps
            // number and date formatting independent of machine settings.
            var jsonMessage = Newtonsoft.Json.JsonConvert.SerializeObject(logMessage, new Newtonsoft.Json.JsonSerializerSettings()
            {
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                Culture = System.Globalization.CultureInfo.InvariantCulture
            });
            Logging(jsonMessage);
        }

        private void Logging(string message)
        {
            try
            {
                // Each message starts the helper process again and writes exactly one line to it.
                IOTProcess.Start();
                StreamWriter myStreamWriter = IOTProcess.StandardInput;
                myStreamWriter.WriteLine(message);
                // Blocks the calling thread for one second before closing standard input. Closing
                // the input gives the helper end-of-file.
                Thread.Sleep(1000);
                myStreamWriter.Close();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// The lower-case property names are serialized as they stand and become the JSON keys.
        /// </summary>
        private class BaseIotMessage
        {
            public string priority { get; set; }
            public string messageType { get; set; }

            public string serialNum { get; set; }

            public string productId { get; set; }

            public string severity { get; set; }

            public string manufactDate { get; set; }

            public string manufactName { get; set; }

            public string description { get; set; }

            public string firmwareVersion { get; set; }

            public string hardwareVersion { get; set; }

            public string driverVersion { get; set; }

            public string libraryVersion { get; set; }

            public string apiVersion { get; set; }

            public string activationDate { get; set; }

            public string calDate { get; set; }

            public string calCounter { get; set; }

            public string connections { get; set; }

            public string exposures { get; set; }

            public string expSinceCal { get; set; }

            public string expSinceManu { get; set; }

            public string currentClose { get; set; }

            public string voltsClose { get; set; }

            public string tempClose { get; set; }

            public string defectPixels { get; set; }

            public string defectColumns { get; set; }

            public string defectRows { get; set; }

            public string dose { get; set; }

            public string USBLocationInfo { get; set; }

            /// <summary>
            /// Queries three native info structures for the sensor's id, then copies the fields it
            /// needs into strings. Config-only fields are filled only when the message type names a
            /// config message.
            /// </summary>
            public BaseIotMessage(PolarisSensor sensor, string messageDescription, string locationInfo, MessageSeverity messageSeverity, MessagePriority messagePriority, string type)
            {
                PolarisSensorInfo sensorInfo;
                PolarisImports.GetSensorInfo(sensor.SensorId, out sensorInfo);

                PolarisSensorInfoRes sensorInfoRes;
                PolarisImports.GetSensorInfoRes(sensor.SensorId, out sensorInfoRes);

                PolarisSensorHealthInfo sensorHealthInfo;
                PolarisImports.GetSensorHealthInformation(sensor.SensorId, out sensorHealthInfo);

                serialNum = sensorInfo.SerialNumber;

                // The raw product number is cast to ProductId before the lookup. Unknown values
                // simply skip this assignment.
                if (ProductGUID.ContainsKey((ProductId)sensorInfo.ProductID))
                {
                    // Guid.ToString gives lower-case hex digits, which are upper-cased here.
                    productId = ProductGUID[(ProductId)sensorInfo.ProductID].ToString().ToUpper();
                }

                // Enum names are lower-cased, so MessageSeverity.Info becomes "info" and
                // MessagePriority.Normal becomes "normal".
                severity = messageSeverity.ToString().ToLower();
                priority = messagePriority.ToString().ToLower();
                messageType = type;

                // An empty manufacture date leaves manufactDate null, so it is omitted from the
                // JSON.
                if (sensorInfo.ManufactureDate.Length > 0)
                {
                    // Turns a date and time separated by a space into the ISO 8601 form with a T
                    // between them. It then appends a seven-digit zero fraction of a second.
                    manufactDate = System.Text.RegularExpressions.Regex.Replace(sensorInfo.ManufactureDate, " ", "T") + ".0000000";
                }

                manufactName = sensorInfo.ManufacturerName;
                description = messageDescription;

                // The image and config message types contain "config" and take this branch. The
                // gesture type does not, so gesture messages carry only the common fields.
                if (messageType.Contains("config"))
                {
                    firmwareVersion = sensorInfo.FirmwareVersion;
                    hardwareVersion = sensorInfo.HardwareVersion;
                    driverVersion = sensorInfo.DriverVersion;
                    libraryVersion = sensorInfo.LibraryVersion;
                    apiVersion = sensorInfo.APIVersion;

                    if (sensorInfo.ActivationDate.Length > 0)
                    {
                        activationDate = System.Text.RegularExpressions.Regex.Replace(sensorInfo.ActivationDate, " ", "T") + ".0000000";
                    }

                    if (sensorInfo.CalibrationDate.Length > 0)
                    {
                        calDate = System.Text.RegularExpressions.Regex.Replace(sensorInfo.CalibrationDate, " ", "T") + ".0000000";
                    }

                    calCounter = sensorInfo.CalibrationCounter.ToString();
                    connections = sensorInfoRes.ConnectionCycles.ToString();
                    // Both exposures and expSinceManu take the exposure count since manufacture.
                    exposures = sensorInfo.ExposuresSinceManufacture.ToString();

                    expSinceCal = sensorInfo.ExposuresSinceCalibration.ToString();
                    expSinceManu = sensorInfo.ExposuresSinceManufacture.ToString();

                    currentClose = sensorHealthInfo.Current.ToString();
                    voltsClose = sensorHealthInfo.Voltage.ToString();
                    tempClose = sensorHealthInfo.Temperature.ToString();

                    defectPixels = sensorInfoRes.DefectPixelCount.ToString();
                    defectColumns = sensorInfoRes.DefectColumnCount.ToString();
                    defectRows = sensorInfoRes.DefectRowCount.ToString();

                    dose = sensorInfoRes.TotalDose.ToString();

                    // GestureMessage passes string.Empty, so gesture messages never carry
                    // USBLocationInfo.
                    if (locationInfo != string.Empty)
                    {
                        USBLocationInfo = locationInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the gesture name to the common fields. For AutomationAgent callers this is the
        /// workflow name or voice command.
        /// </summary>
        private class GestureMessage : BaseIotMessage
        {
            public string gesture { get; set; }

            /// <summary>
            /// Always passes an empty location string to the base constructor.
            /// </summary>
            public GestureMessage(PolarisSensor sensor, string workflow, string messageDescription, MessageSeverity messageSeverity, MessagePriority messagePriority, string type) :
            base(sensor, messageDescription, string.Empty, messageSeverity, messagePriority, type)
            {
                gesture = workflow;
            }
        }
    }
}
