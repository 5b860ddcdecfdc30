/*
 * Common envelope for every IoT message. It holds severity, timestamp, time zone, product Guid,
 * workstation and OS details, contact key, version, message type name and message id. The
 * versioned constructor stores the version and type name and derives MessageId from the version.
 */
using System;
using Newtonsoft.Json;

namespace IotMessages
{
    public abstract class IotMessageBase
    {
        [JsonProperty("severity")]
        public MessageSeverity Severity { get; set; }

        [JsonProperty("date")]
        public DateTime DateTime { get; set; }

        [JsonProperty("timeZone")]
        public string TimeZone { get; set; }

        [JsonProperty("daylightSavings")]
        public bool DaylightSavingsEnabled { get; set; }

        /// <summary>
        /// Guid.Empty stands for a message with no product assigned.
        /// </summary>
        [JsonProperty("productId")]
        public Guid ProductId { get; set; } = Guid.Empty;

        /// <summary>
        /// Typed as object, so the context serializes according to whatever runtime value is stored
        /// here.
        /// </summary>
        [JsonProperty("context")]
        public object Context { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("wkName")]
        public string WorkstationName { get; set; }

        [JsonProperty("wkAddr")]
        public string WorkstationMacAddress { get; set; }

        [JsonProperty("osType")]
        public string OsType { get; set; }

        [JsonProperty("osVer")]
        public string OsVersion { get; set; }

        [JsonProperty("contactKey")]
        public string ContactKey { get; set; }

        [JsonProperty("v")]
        public int Version { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        protected IotMessageBase()
        {
        }

        protected IotMessageBase(int version, string message)
        {
            Version = version;
            Message = message;
            // Versions above 1 get a fresh Guid id; version 1 gets "N/A". For example, version 2
            // yields a value like "3f2b…" while version 1 yields "N/A".
            MessageId = Version > 1 ? Guid.NewGuid().ToString() : "N/A";
        }
    }
}
