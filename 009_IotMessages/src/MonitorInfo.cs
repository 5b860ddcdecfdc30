/*
 * Monitor color depth and resolution, serialized under the JSON names "Bpp", "Width" and "Height".
 */
using Newtonsoft.Json;

namespace IotMessages
{
    public class MonitorInfo
    {
        [JsonProperty("Bpp")]
        public int Bpp { get; set; }

        [JsonProperty("Width")]
        public int HorizontalResolution { get; set; }

        [JsonProperty("Height")]
        public int VerticalResolution { get; set; }
    }
}
