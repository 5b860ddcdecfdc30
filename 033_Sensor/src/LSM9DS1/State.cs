/*
 * Possible arming states of the device, with Unknown when undetermined.
 */
namespace Sensor.LSM9DS1
{
    public enum State
    {
        Armed,
        Unarmed,
        Unknown
    }
}
