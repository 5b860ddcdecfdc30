/*
 * Plain holder that pairs a licensee name with its license text.
 */
namespace RalraTra.DevicePlugins.PolarisSensors.CommonData
{
    public class LicenseInfo
    {
        public string Licensee;
        public string License;
    }
}
