/*
 * One notice with a name, an optional version and a file location.
 */
namespace GarreNo.Model
{
    public class NoticeInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }

        public string FileLocation { get; set; }
    }
}
