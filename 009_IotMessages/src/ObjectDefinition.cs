/*
 * Holds an array of validation properties under the JSON key "properties".
 */
using Newtonsoft.Json;

namespace IotMessages
{
    public class ObjectDefinition
    {
        [JsonProperty("properties")]
        public ValidationProperty[] Properties { get; set; }
    }
}
