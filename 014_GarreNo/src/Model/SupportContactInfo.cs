/*
 * A support phone number for a region, bound from the JSON keys regionCode and phoneNumber.
 */
using Newtonsoft.Json;

namespace GarreNo.Model
{
    public class SupportContactInfo
    {
        [JsonProperty("regionCode")]
        public string Region { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }
    }
}
