/*
 * Holds the path of one file named in an upload message.
 */
namespace fennoren.connect.jobs.Model
{
    using Newtonsoft.Json;

    [JsonObject]
    class FileInfo
    {
        [JsonProperty]
        public string Source { get; set; }
    }
}
