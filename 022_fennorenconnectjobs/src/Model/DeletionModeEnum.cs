/*
 * Deletion modes an upload message can request for its source files; Default is 0.
 */
namespace fennoren.connect.jobs.Model
{
    using Newtonsoft.Json;

    public enum DeletionModeEnum
    {
        [JsonProperty("default")]
        Default = 0,

        [JsonProperty("onUploadComplete")]
        OnUploadComplete,

        [JsonProperty("noDelete")]
        NoDelete,
    }
}
