using Newtonsoft.Json;

namespace IotMessages
{
    /// <summary>
    /// Serialized as the lower-case names given in the attributes.
    /// </summary>
    public enum MessageSeverity
    {
        [JsonProperty("info")]
        Info,
        [JsonProperty("warn")]
        Warning,
        [JsonProperty("error")]
        Error,
        [JsonProperty("critical")]
        Critical
    }
}
