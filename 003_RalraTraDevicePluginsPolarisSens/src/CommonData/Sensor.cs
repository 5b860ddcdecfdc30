/*
 * Plain data record for one sensor, holding its numeric id, name, serial number, product type and
 * detector state.
 */
namespace RalraTra.DevicePlugins.PolarisSensors.CommonData
{
    public class Sensor
    {
        public ulong SensorID { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public ProductId ProductID { get; set; }
        public DetectorState State { get; set; }
    }
}
