/*
 * Adds the address width to the shared hardware fields; CpuStatus has no JSON name attribute, so
 * it serializes under its own name.
 */
using Newtonsoft.Json;

namespace IotMessages
{
    public class CpuInfo : CommonHwInfo
    {
        [JsonProperty("addressWidth")]
        public ushort AddressWidth { get; set; }

        public string CpuStatus { get; set; }

    }
}
