/*
 * A status message for a 2D device. It carries device identity and version strings, the high, low
 * and close readings of current, voltage and temperature, exposure, calibration and connection
 * counters, defect counts and a free-form private key/value list. Every field except ModelName
 * starts at a sentinel: "N/A" for text, NaN for readings, -1 for counters and DateTime.MinValue
 * for dates. After serialization, a sender can leave any value unset and receivers can still tell
 * it apart from a genuine zero.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IotMessages
{
    public class DeviceStatus2D : IotMessageBase
    {
        /// <summary>
        /// Sentinel for text fields the device did not report.
        /// </summary>
        private const string NotApplicable = "N/A";

        [JsonProperty("manufactName")]
        public string ManufacturerName { get; set; } = NotApplicable;

        /// <summary>
        /// This property has no default and no JSON name, so it starts as null and serializes as
        /// "ModelName".
        /// </summary>
        public string ModelName { get; set; }

        [JsonProperty("modelId")]
        public string ModelId { get; set; } = NotApplicable;

        [JsonProperty("serialNum")]
        public string SerialNumber { get; set; } = NotApplicable;

        [JsonProperty("manufactDate")]
        public DateTime ManufactureDate { get; set; } = DateTime.MinValue;

        [JsonProperty("firmwareVer")]
        public string FirmwareVersion { get; set; } = NotApplicable;

        [JsonProperty("hardwareVer")]
        public string HardwareVersion { get; set; } = NotApplicable;

        [JsonProperty("driverVer")]
        public string DriverVersion { get; set; } = NotApplicable;

        [JsonProperty("libVer")]
        public string LibraryVersion { get; set; } = NotApplicable;

        [JsonProperty("apiVer")]
        public string ApiVersion { get; set; } = NotApplicable;

        [JsonProperty("prodLine")]
        public string ProductLine { get; set; } = NotApplicable;

        [JsonProperty("prodVer")]
        public string ProductVersion { get; set; } = NotApplicable;

        [JsonProperty("state")]
        public string State { get; set; } = NotApplicable;

        /// <summary>
        /// NaN marks a reading that was never filled in; it is not a zero measurement.
        /// </summary>
        [JsonProperty("currentHigh")]
        public double CurrentMaHigh { get; set; } = double.NaN;

        [JsonProperty("currentLow")]
        public double CurrentMaLow { get; set; } = double.NaN;

        [JsonProperty("currentClose")]
        public double CurrentMaClose { get; set; } = double.NaN;

        [JsonProperty("voltsHigh")]
        public double VoltageHigh { get; set; } = double.NaN;

        [JsonProperty("voltsLow")]
        public double VoltageLow { get; set; } = double.NaN;

        [JsonProperty("voltsClose")]
        public double VoltageClose { get; set; } = double.NaN;

        [JsonProperty("tempHigh")]
        public double TemperatureHigh { get; set; } = double.NaN;

        [JsonProperty("tempLow")]
        public double TemperatureLow { get; set; } = double.NaN;

        [JsonProperty("tempClose")]
        public double TemperatureClose { get; set; } = double.NaN;

        /// <summary>
        /// A value of -1 marks a counter that was not reported, so check for it before doing any
        /// arithmetic on the counter.
        /// </summary>
        [JsonProperty("exposures")]
        public int ExposureCounter { get; set; } = -1;

        /// <summary>
        /// DateTime.MinValue stands for a date that is not known.
        /// </summary>
        [JsonProperty("calDate")]
        public DateTime CalibrationDate { get; set; } = DateTime.MinValue;

        [JsonProperty("calCounter")]
        public int CalibrationCounter { get; set; } = -1;

        [JsonProperty("activateDate")]
        public DateTime ActivationDate { get; set; } = DateTime.MinValue;

        [JsonProperty("expSinceCal")]
        public int ExposuresSinceCal { get; set; } = -1;

        [JsonProperty("expSinceManu")]
        public int ExposuresSinceManufacture { get; set; } = -1;

        [JsonProperty("lastError")]
        public int LastErrorCode { get; set; } = -1;

        [JsonProperty("connections")]
        public int ConnectionCounter { get; set; } = -1;

        [JsonProperty("dose")]
        public double TotalDose { get; set; } = double.NaN;

        [JsonProperty("defectPixels")]
        public int DefectPixels { get; set; } = -1;

        [JsonProperty("defectRows")]
        public int DefectRows { get; set; } = -1;

        [JsonProperty("defectColumns")]
        public int DefectColumns { get; set; } = -1;

        /// <summary>
        /// Starts as an empty list, so the PrivateDataExtensions helpers can append to it right
        /// away.
        /// </summary>
        [JsonProperty("private")]
        public List<KeyValPair> PrivateData { get; set; } = new List<KeyValPair>();

        /// <summary>
        /// Passes the version and type name to the base constructor, which also assigns MessageId.
        /// </summary>
        public DeviceStatus2D() : base(IotMessageVersion.Ver2, IotMessageTypeNames.DeviceStatus2D)
        { }
    }
}
