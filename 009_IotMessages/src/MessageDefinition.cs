/*
 * Per-message-type settings that pick delivery priority, archive age, daily upload cap, alert file
 * naming, and property validation rules.
 */
using Newtonsoft.Json;

namespace IotMessages
{
    public class MessageDefinition
    {
        public string Priority { get;set; }

        public int? MaxArchiveDays { get;set; }

        public int? MaxDailyUploadMb { get;set; }

        public string FileNameTemplate { get;set; }

        [JsonProperty("properties")]
        public ValidationProperty[] Properties {get;set;}
    }
}
