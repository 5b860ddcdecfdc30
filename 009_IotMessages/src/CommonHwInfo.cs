/*
 * Shared name and status fields for hardware description types, written under the JSON keys "name"
 * and "status".
 */
using Newtonsoft.Json;

namespace IotMessages
{
    public abstract class CommonHwInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
