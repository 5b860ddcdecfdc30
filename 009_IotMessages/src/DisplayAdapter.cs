/*
 * Display adapter details: RAM in gigabytes and the driver version, added to the shared name and
 * status fields.
 */
using Newtonsoft.Json;

namespace IotMessages
{
    public class DisplayAdapter : CommonHwInfo
    {
        [JsonProperty("ramGb")]
        public double RamGb { get; set; }

        [JsonProperty("driverVer")]
        public string DriverVersion { get; set; }
    }
}
