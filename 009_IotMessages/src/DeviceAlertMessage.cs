/*
 * A device alert message carrying the device identity, an alert code, a tag, the alert text and an
 * alert Guid, each under the JSON name on its attribute.
 */
using System;
using Newtonsoft.Json;

namespace IotMessages
{
    public class DeviceAlertMessage : IotMessageBase
    {

        [JsonProperty("manufactName")]
        public string ManufacturerName { get; set; }

        /// <summary>
        /// This property has no JsonProperty attribute, so it serializes as "ModelName" rather than
        /// as a short key.
        /// </summary>
        public string ModelName { get; set; }

        [JsonProperty("modelId")]
        public string ModelId { get; set; }

        [JsonProperty("serialNum")]
        public string SerialNumber { get; set; }

        [JsonProperty("manufactDate")]
        public DateTime ManufactureDate { get; set; }

        [JsonProperty("code")] 
        public int Code { get; set; }

        [JsonProperty("tag")] 
        public string Tag { get; set; }

        [JsonProperty("alertMsg")] 
        public string AlertMessage { get; set; }

        [JsonProperty("alertId")]
        public Guid AlertId { get; set; }

        public DeviceAlertMessage():base(IotMessageVersion.Ver2, IotMessageTypeNames.DeviceAlert)
        {
            // Replaces whatever MessageId the base constructor assigned, so every alert carries
            // "N/A"; AlertId is the per-alert identity.
            MessageId = "N/A";
        }
    }
}
