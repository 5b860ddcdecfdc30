/*
 * A string key and value pair, serialized as "key" and "value".
 */
using Newtonsoft.Json;

namespace IotMessages
{
    public class KeyValPair
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
