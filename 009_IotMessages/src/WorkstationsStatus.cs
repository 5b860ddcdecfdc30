/*
 * Workstation inventory message serialized under short JSON names. Defaults are set on each
 * construction: this assembly's version, the fixed type "iot_2.workstation_1" and the first MAC
 * address as the serial number. The base constructor sets version 1 and the workstation-status
 * type name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using fennoren.common;
using Newtonsoft.Json;

namespace IotMessages
{
    public class WorkstationsStatus : IotMessageBase
    {
        [JsonProperty("prodVer")]
        public string ProductVersion { get; set; } = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        [JsonProperty("messageType")]
        public string MessageType { get; set; } = "iot_2.workstation_1";

        [JsonProperty("serialNum")]
        public string SerialNum { get; set; } = MacAddrUtil.GetFirstMacAddress();

        public WorkstationsStatus() : base(IotMessageVersion.Ver1, IotMessageTypeNames.WorkstationStatusMsg)
        {
        }

        [JsonProperty("private")]
        public List<KeyValPair> PrivateData { get; set; }

        [JsonProperty("cpuList")]
        public CpuInfo[] CpuList { get; set; }

        [JsonProperty("logicalDrives")]
        public LogicalDrive[] LogicalDrives { get; set; }

        [JsonProperty("totalRamGb")]
        public double TotalRamGb { get; set; }

        [JsonProperty("videoCards")]
        public DisplayAdapter[] VideoCards { get; set; }

        [JsonProperty("monitors")]
        public MonitorInfo[] Monitors { get; set; }

        [JsonProperty("softwares")]
        public SoftwareInfo[] Softwares { get; set; }

        [JsonProperty("prodLine")]
        public string ProductLine { get; set; }
    }
}
