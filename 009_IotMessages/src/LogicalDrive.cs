/*
 * Hardware description of one logical drive for JSON serialization, with free and total space in
 * gigabytes, and drive type and file system as strings.
 */
using Newtonsoft.Json;

namespace IotMessages
{
    public class LogicalDrive: CommonHwInfo
    {
        [JsonProperty("driveType")]
        public string DriveType { get; set; }

        [JsonProperty("fileSystem")]
        public string FileSystem { get; set; }

        [JsonProperty("freeGb")]
        public double FreeSpaceGb { get; set; }
        
        [JsonProperty("sizeGb")]
        public double SizeGb { get; set; }
    }
}
