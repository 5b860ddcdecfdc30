/*
 * Maps one EULA file to a culture bound from the JSON key languageTag.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace GarreNo.Model
{
    public class EulaEntry
    {
        [JsonProperty("languageTag")]
        public CultureInfo Culture { get; set; }

        public string Filename { get; set; }
    }
}
