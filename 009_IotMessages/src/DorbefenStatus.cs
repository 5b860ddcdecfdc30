/*
 * A status message with product line, product version, an activity string, extra data and private
 * key/value pairs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IotMessages
{
    public class DorbefenStatus : IotMessageBase
    {
        public DorbefenStatus() : base(IotMessageVersion.Ver2, IotMessageTypeNames.DorbefenStatus)
        {
        }

        [JsonProperty("prodLine")]
        public string ProductLine { get; set; }

        [JsonProperty("prodVer")]
        public string ProductVersion { get; set; }

        /// <summary>
        /// No initializer, unlike DeviceStatus2D, so the list is null until it is assigned; assign
        /// it before calling any PrivateDataExtensions helper.
        /// </summary>
        [JsonProperty("private")]
        public List<KeyValPair> PrivateData { get; set; }

        [JsonProperty("activity")]
        public string Activity { get; set; }

        [JsonProperty("extraData")]
        public string ExtraData { get; set; }
    }
}
