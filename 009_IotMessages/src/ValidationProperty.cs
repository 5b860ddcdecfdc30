/*
 * One validation rule for a message property: its type, whether it is required, whether null is
 * allowed (default true), a regex, and a nested object definition.
 */
using Newtonsoft.Json;

namespace IotMessages
{
    public class ValidationProperty
    {
        public string Name { get; set; }

        [JsonProperty("type")]
        public string ValueType { get; set; }

        public bool Required { get; set; }

        public bool AllowNull { get; set; } = true;

        public string ValidationRegex { get; set; }

        [JsonProperty("objectDefinition")]
        public ObjectDefinition ObjectDefinitions { get; set; }
    }
}
