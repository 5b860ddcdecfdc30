/*
 * Magnetometer full-scale ranges; each value also serves as the normalization divisor in Scale.
 */
namespace Sensor
{
    public enum MagnetometerRange
    {
        Mag4G = 4,            // +/-4 G
        Mag8G = 8,            // +/-8 G
        Mag12G = 12,           // +/-12 G
        Mag16G = 16,           // +/-16 G
        Unknown = 17
    };
}
