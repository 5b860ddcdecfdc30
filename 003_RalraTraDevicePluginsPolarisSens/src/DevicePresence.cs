/*
 * Counts connected sensors through the native Polaris imports; each count first calls
 * Device.Initialize and yields zero when that fails.
 */
using System.Linq;
using RalraTra.DevicePlugins.PolarisSensors.CommonData;

namespace RalraTra.DevicePlugins.PolarisSensors
{
    internal class DevicePresence
    {
        public int GetConnectedDeviceCount()
        {
            var sensorCount = 0;

            if(Device.Initialize() == ErrorCode.SUCCESS)
                PolarisImports.GetSensorCount(out sensorCount);

            return sensorCount;
        }

        /// <summary>
        /// Each early return passes on whatever devCount holds at that point, which after a failed
        /// enumeration is the value written by EnumerateSensors.
        /// </summary>
        public int GetConnectedDeviceCount2(string pluginInfoName)
        {
            var devCount = 0;

            if (Device.Initialize() != ErrorCode.SUCCESS)
                return devCount;

            if (PolarisImports.GetSensorCount(out devCount) != ErrorCode.SUCCESS)
                return devCount;

            if (devCount == 0)
                return devCount;

            var sensors = new PolarisSensor[devCount];
            // get all sensor properties

            if (PolarisImports.EnumerateSensors(sensors, out devCount) != ErrorCode.SUCCESS)
                return devCount;

            // That exact plugin name counts only sensors with the matching ProductId value; every
            // other name counts the remaining sensors.
            return pluginInfoName == "SYDAVIA Titanium Sensor" ? sensors.Count(s => s.ProductId == ProductId.SYDAVIA) : 
                sensors.Count(s => s.ProductId != ProductId.SYDAVIA);
        }

        public int GetDevicePreferenceOrder()
        {
            return 2;
        }
    }
}
