/*
 * Common contract exposing a sensor's name and reported data dimensionality.
 */
namespace Sensor
{
    internal interface ISensor
    {
        Datatypes SensorDataType { get; }
        string Name { get; }
    }
}
